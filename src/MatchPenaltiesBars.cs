using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On "MatchCanvas/PenaltiesHeader": the shoot-out's score of each side ("HomePanel/Score",
/// "AwayPanel/Score") and a mark per kick ("HomePanel/Kick1", ...: shown, green when scored).
/// </summary>
public class MatchPenaltiesBars : MonoBehaviour
{
	// -1 until a coin toss decides a level match; 0 home won it, 1 away.
	public int coinFlipWinner = -1;
	// Set once the goal of the last kick has been shown.
	public bool GoalPopupShown;

	// Penalties scored by home and away; set as the shoot-out's scores arrive.
	int[] penaltyScore = new int[2];
	bool wentToPenalties;
	int kicksShown;
	bool[] lastShot = new bool[2];

	public bool WentToPenalties()
	{
		return wentToPenalties;
	}

	public int[] GetHomeAndAwayScore()
	{
		return penaltyScore;
	}

	/// <summary>[0] the last kick scored, [1] it was home's.</summary>
	public bool[] GetLastShotResult()
	{
		return lastShot;
	}

	/// <summary>All kicks so far, in order; homeFirst: home took the first.</summary>
	public void UpdateScores(List<cMatch.PenaltyKick> kicks, bool homeFirst)
	{
		wentToPenalties = true;
		penaltyScore = new int[2];
		int[] taken = new int[2];
		foreach (cMatch.PenaltyKick kick in kicks)
		{
			int side = kick.home ? 0 : 1;
			taken[side]++;
			if (kick.scored)
			{
				penaltyScore[side]++;
			}
			Transform mark = transform.Find((kick.home ? "HomePanel" : "AwayPanel") + "/Kick" + taken[side]);
			mark.gameObject.SetActive(true);
			mark.GetComponent<Image>().color = kick.scored ? new Color(0f, 0.8f, 0f) : new Color(0.8f, 0f, 0f);
		}
		if (kicks.Count > kicksShown)
		{
			cMatch.PenaltyKick last = kicks[kicks.Count - 1];
			lastShot = new bool[] { last.scored, last.home };
			GoalPopupShown = false;
			kicksShown = kicks.Count;
		}
		transform.Find("HomePanel/Score").GetComponent<Text>().text = penaltyScore[0].ToString();
		transform.Find("AwayPanel/Score").GetComponent<Text>().text = penaltyScore[1].ToString();
	}
}
