/// <summary>
/// What a player is doing; the match engine stores it as a float.
/// </summary>
public enum AssignedAction
{
    DEFAULT = 0,
    Pass = 1,
    Dribble = 2,
    Tackle = 3,
    Shot = 6,
    Interception = 9,
    Header = 11,
    ToePoke = 12,
    Volley = 15,
    BicycleKick = 17
}
