/// <summary>
/// Declares no named values, so only casts give it values.
/// </summary>
public enum LeaguePackState
{
}
