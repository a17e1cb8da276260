using System;

/// <summary>
/// The match being played or just played; the match flow fills the end-of-match fields.
/// </summary>
[Serializable]
public class MatchLeagueOrFriendlyData
{
    public bool isRejoining;
    public bool isChallenge;
    public bool isTournament;
    public bool isFriendly;
    public bool isTraining;
    public bool isReplay;
    public bool isSpectating;
    public bool isInteractiveTutorial;
    public int cashWon;
    public int creditsWon;
    public int packSlot;
    public int packLevelWon;
    public int challengeID;
    // 0 failed, 1 no progress, 2 progress, 3 complete.
    public int challengeResult;
    public int replayArenaLevel;
    public int friendlyArenaLevel;
    public int finalHomeScore;
    public int finalAwayScore;
    public int gamePointsWon;
    public MatchResult result;
    public MatchStatsData matchStats = new MatchStatsData();
    public MPClubData homeClubData;
    public MPClubData awayClubData;
    // The user's club is the home side.
    public bool isHome;

    public MPClubData GetHomeClubData()
    {
        return homeClubData;
    }

    public MPClubData GetAwayClubData()
    {
        return awayClubData;
    }

    public MPClubData GetUserClubData()
    {
        return isHome ? homeClubData : awayClubData;
    }
}
