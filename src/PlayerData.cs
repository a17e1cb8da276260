using System;

[Serializable]
public class PlayerData
{
    public int playerDataID;
    public int rating;
    public int level;
    public int levelProgress;
    public int arenaLevel;
    // 1 = new to the squad.
    public int newPlayer;
    // "Y" or "N".
    public string retired;
    public string countryDataID;
    public string positionDescription;
    public int positionID;
    public string playerPhotoFilename;
    public string playerName;
    // Unix seconds; transfer-list entries only.
    public int TransferTime;
}
