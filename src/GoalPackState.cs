/// <summary>
/// States of a goal pack, numbered 0 to 2 in declared order.
/// </summary>
public enum GoalPackState
{
    NeedMoreGoals,
    Open,
    CountDown
}
