/*
 * Server config with a token, power card settings for each ability and settings for each manager
 * level.
 */
using System;

[Serializable]
public class ConfigData
{
    public string configTok;
    public ConfigPowerCardData[] configPowerCards = new ConfigPowerCardData[0];
    public ConfigManagerLevelData configManagerLevel = new ConfigManagerLevelData();
}
