using UnityEngine;

/// <summary>On the "GameManager" object: formation choice and the tournament-rule wobble of cards.</summary>
public class Tactics : MonoBehaviour
{
	// Formation ids run 0..3; the left/right buttons wrap around.
	const int formationCount = 4;

	public static void TogglePlayerCardWobble(GameObject card, bool on)
	{
		card.GetComponent<Animator>().SetBool("Wobble", on);
	}

	public void changeFormation(int formationID)
	{
		if (formationID < 0)
		{
			formationID = formationCount - 1;
		}
		else if (formationID >= formationCount)
		{
			formationID = 0;
		}
		GameManager.instance.gameData.tacticsData.formationID = formationID;
	}
}
