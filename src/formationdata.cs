/// <summary>
/// The team formations by formation id (0 to 3, as Tactics.changeFormation keeps them): five cells
/// {column, row}, the keeper first, on a grid over a half pitch of 6 columns across and 9 rows from the
/// goal line (row 0) to the halfway line (row 9).
/// </summary>
public class formationdata
{
	public int[][][] arenaFormations = new int[][][]
	{
		new int[][] { new int[] { 3, 1 }, new int[] { 1, 3 }, new int[] { 5, 3 }, new int[] { 2, 6 }, new int[] { 4, 6 } },
		new int[][] { new int[] { 3, 1 }, new int[] { 3, 3 }, new int[] { 1, 5 }, new int[] { 5, 5 }, new int[] { 3, 7 } },
		new int[][] { new int[] { 3, 1 }, new int[] { 2, 3 }, new int[] { 4, 3 }, new int[] { 3, 5 }, new int[] { 3, 7 } },
		new int[][] { new int[] { 3, 1 }, new int[] { 3, 3 }, new int[] { 3, 5 }, new int[] { 2, 7 }, new int[] { 4, 7 } }
	};
}
