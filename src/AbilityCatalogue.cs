/// <summary>
/// The ability and power-card settings used in matches. One array serves both: abilities index it
/// by ability id (0-based) and legacy power cards by card id - 1 (card ids 1..8). Each setting has
/// one value per card level (5 levels); matches use level 0. abilityName is the suffix of the
/// text key "m-" + name.
/// </summary>
public static class AbilityCatalogue
{
    public static ConfigPowerCardData[] SetupAbilityConfig()
    {
        return new ConfigPowerCardData[] {
            Ability("sprint", new int[] { 3, 3, 3, 2, 2 }, new float[] { 6f, 7f, 8f, 9f, 10f }, 0.5f),
            Ability("power-shot", new int[] { 5, 5, 4, 4, 4 }, new float[] { 5f, 5.5f, 6f, 6.5f, 7f }, 1f),
            Ability("pinpoint-pass", new int[] { 4, 4, 4, 3, 3 }, new float[] { 6f, 7f, 8f, 9f, 10f }, 0.75f),
            Ability("iron-wall", new int[] { 5, 5, 5, 4, 4 }, new float[] { 8f, 9f, 10f, 11f, 12f }, 1f),
            Ability("second-wind", new int[] { 4, 4, 3, 3, 3 }, new float[] { 10f, 11f, 12f, 13f, 14f }, 0.5f),
            Ability("close-control", new int[] { 3, 3, 3, 3, 2 }, new float[] { 6f, 7f, 8f, 9f, 10f }, 0.5f),
            Ability("hard-tackle", new int[] { 4, 4, 4, 3, 3 }, new float[] { 5f, 6f, 7f, 8f, 9f }, 0.75f),
            Ability("safe-hands", new int[] { 6, 6, 5, 5, 5 }, new float[] { 8f, 9f, 10f, 11f, 12f }, 1f)
        };
    }

    // Deploying gets 10% quicker per level.
    static ConfigPowerCardData Ability(string name, int[] cost, float[] duration, float deployTime)
    {
        ConfigPowerCardData data = new ConfigPowerCardData();
        data.abilityName = name;
        data.powerCardCost = cost;
        data.powerCardDuration = duration;
        data.powerCardDeployTime = new float[cost.Length];
        for (int level = 0; level < cost.Length; level++)
        {
            data.powerCardDeployTime[level] = deployTime * (1f - 0.1f * level);
        }
        return data;
    }
}
