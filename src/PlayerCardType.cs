/// <summary>
/// Card layouts; tactics and squad cards also fill the level bar.
/// </summary>
public enum PlayerCardType
{
    PackPlayer,
    SummaryCard,
    TacticsPlayer,
    SquadPlayer
}
