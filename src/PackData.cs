using System;

[Serializable]
public class PackData
{
    public int[] addedPlayers;
    public int[] levelProgressPlayers;
    public int[] levelProgressPlayersCount;
    public int CashBonus;
    public int CreditBonus;
    // Counters kept by the client while the pack is opened.
    public int addedPlayersNum;
    public int levelProgressPlayersNum;
    public int rewardCount;
}
