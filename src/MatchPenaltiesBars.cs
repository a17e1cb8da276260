using UnityEngine;

public class MatchPenaltiesBars : MonoBehaviour
{
    // -1 until a coin toss decides a level match; 0 home won it, 1 away.
    public int coinFlipWinner = -1;

    // Penalties scored by home and away; set as the shoot-out's scores arrive.
    int[] penaltyScore = new int[2];
    bool wentToPenalties;

    public bool WentToPenalties()
    {
        return wentToPenalties;
    }

    public int[] GetHomeAndAwayScore()
    {
        return penaltyScore;
    }
}
