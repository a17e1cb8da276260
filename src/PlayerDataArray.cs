using System;

/// <summary>
/// The reply to getTransferList.
/// </summary>
[Serializable]
public class PlayerDataArray
{
    public PlayerData[] PlayerData;
}
