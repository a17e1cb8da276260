using System;

/// <summary>
/// Match settings per manager level, indexed [level - 1].
/// </summary>
[Serializable]
public class ConfigManagerLevelData
{
    public float[] goalWidth;
    public float[] goalHeight;
    public float[] fitnessRegain;
    public float[] abilityCooldown;
}
