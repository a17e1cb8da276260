using System;

[Serializable]
public class KitData
{
    public int KitID;
    public int CoinAmount;
    // 1 = on sale in the shop.
    public int IsAvailableInShop;
    public string TextColour;
}
