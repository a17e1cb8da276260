/*
 * Home and away statistics of a match, kept as MatchLeagueOrFriendlyData.matchStats, each figure
 * as a pair.
 */
using System;

[Serializable]
public class MatchStatsData
{
    public float homePossession;
    public float awayPossession;
    public int homeShots;
    public int awayShots;
    public int homeShotsOnTarget;
    public int awayShotsOnTarget;
    public int homeWonTackle;
    public int awayWonTackle;
}
