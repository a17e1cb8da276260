using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>On the "GameManager" object: formation choice and the tournament-rule wobble of cards.</summary>
public class Tactics : MonoBehaviour
{
	public static void TogglePlayerCardWobble(GameObject card, bool on)
	{
		card.GetComponent<Animator>().SetBool("Wobble", on);
	}

	/// <summary>
	/// Stores the formation (a change is saved with the lineup) and, on the squad screen's pitch, lays out the
	/// slots as the match plays them (formationdata): lineup slot n (playerbox n) takes the formation's cell n,
	/// the keeper (playerbox0) at the bottom, 62.5 units a column from the middle one and 75 a row up. The sixth
	/// lineup card (playerbox5) starts the match as the substitute, beside the keeper off the pitch.
	/// </summary>
	public void changeFormation(int formationID)
	{
		int[][][] formations = new formationdata().arenaFormations;
		if (formationID < 0)
		{
			formationID = formations.Length - 1;
		}
		else if (formationID >= formations.Length)
		{
			formationID = 0;
		}
		if (formationID != GameManager.instance.gameData.tacticsData.formationID)
		{
			GameManager.instance.gameData.tacticsData.formationID = formationID;
			GameManager.instance.SaveTactics();
		}

		Transform pitch = GameManager.instance.tacticsImage;
		if (pitch == null)
		{
			return;
		}
		int[][] cells = formations[formationID];
		for (int slot = 0; slot < cells.Length; slot++)
		{
			pitch.Find("playerbox" + slot).GetComponent<RectTransform>().anchoredPosition = new Vector2((cells[slot][0] - 3) * 62.5f, (cells[slot][1] - 1) * 75f);
		}
		pitch.Find("playerbox" + cells.Length).GetComponent<RectTransform>().anchoredPosition = new Vector2(250f, 0f);
		// Named by the outfield rows from defence to attack, e.g. "1-2-1".
		pitch.Find("FormationText").GetComponent<Text>().text = string.Join("-", cells.Skip(1).GroupBy(cell => cell[1]).Select(row => row.Count()));
	}
}
