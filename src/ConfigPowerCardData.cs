/*
 * One ability's power card cost, duration and deploy time arrays.
 */
using System;

[Serializable]
public class ConfigPowerCardData
{
    public int[] powerCardCost;
    public float[] powerCardDuration;
    public float[] powerCardDeployTime;
    public string abilityName;
}
