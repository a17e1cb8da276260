using System;

/// <summary>
/// Power-card levels, indexed [group id - 1].
/// </summary>
[Serializable]
public class PowercardData
{
    public int[] level;
    public int[] levelProgress;
}
