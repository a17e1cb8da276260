using UnityEngine;
using UnityEngine.UI;

/// <summary>On the "GameManager" object: formation choice and the tournament-rule wobble of cards.</summary>
public class Tactics : MonoBehaviour
{
	// The outfield players of each formation by row, from defence to attack; the left/right buttons
	// wrap around the list.
	static readonly int[][] formationRows = {
		new int[] { 2, 2, 1 },
		new int[] { 2, 1, 2 },
		new int[] { 1, 2, 2 },
		new int[] { 3, 1, 1 }
	};

	public static void TogglePlayerCardWobble(GameObject card, bool on)
	{
		card.GetComponent<Animator>().SetBool("Wobble", on);
	}

	/// <summary>
	/// Stores the formation and, on the squad screen's pitch, lays out the slots: the keeper
	/// (playerbox0) at the bottom, each row 150 units further up with its cards 125 apart.
	/// </summary>
	public void changeFormation(int formationID)
	{
		if (formationID < 0)
		{
			formationID = formationRows.Length - 1;
		}
		else if (formationID >= formationRows.Length)
		{
			formationID = 0;
		}
		GameManager.instance.gameData.tacticsData.formationID = formationID;

		Transform pitch = GameManager.instance.tacticsImage;
		if (pitch == null)
		{
			return;
		}
		int[] rows = formationRows[formationID];
		int slot = 1;
		for (int row = 0; row < rows.Length; row++)
		{
			for (int i = 0; i < rows[row]; i++)
			{
				pitch.Find("playerbox" + slot++).GetComponent<RectTransform>().anchoredPosition = new Vector2((i - (rows[row] - 1) / 2f) * 125f, (row + 1) * 150f);
			}
		}
		pitch.Find("FormationText").GetComponent<Text>().text = string.Join("-", rows);
	}
}
