/// <summary>
/// Kinds of game; Ladder is the only kind declared.
/// </summary>
public enum GameType
{
    Ladder
}
