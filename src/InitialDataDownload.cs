using System;

/// <summary>
/// The reply to clubdataunity.
/// </summary>
[Serializable]
public class InitialDataDownload
{
    public ConfigData configData = new ConfigData();
    public GameData gameData = new GameData();
}
