/// <summary>
/// Outcome of a match, kept in MatchLeagueOrFriendlyData.result.
/// </summary>
public enum MatchResult
{
    Win,
    Loss,
    Draw
}
