using System;

/// <summary>
/// A tournament type: the arena its matches are played in and the squad rules (JsonUtility target).
/// The defaults are a tournament without rules.
/// </summary>
[Serializable]
public class TournamentTypeData
{
    public int typeID;
    // Arena level of the tournament's matches; 0 = not set.
    public int ArenaLevel;
    // Highest player arena level allowed; 0 = off.
    public int ruleArenaLevel;
    // Only players of this country; "" = off.
    public string ruleCountry = "";
    // Only this card type + 1; 0 = off.
    public int ruleCardType;
    // Only this position; 0 = off.
    public int rulePosition;
    // Most players of each card type; negative = off.
    public int ruleMaxLegend = -1;
    public int ruleMaxElite = -1;
    public int ruleMaxSuperb = -1;
    public int ruleMaxStandard = -1;
    // The club's tournament (tournamentData): its draw, paired 1-2, 3-4, ..., and the rounds each club
    // of it has won.
    public string[] clubs = new string[0];
    public int[] roundsWon = new int[0];
}
