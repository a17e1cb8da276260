/*
 * Holds one achievement's type with its achieved and claimed values, in a serializable form.
 */
using System;

[Serializable]
public class ServerAchievement
{
    public int achievementType;
    // 1 or 0.
    public int achieved;
    public int claimed;
}
