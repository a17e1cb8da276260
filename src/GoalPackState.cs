public enum GoalPackState
{
    NeedMoreGoals
}
