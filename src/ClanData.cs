using System;

[Serializable]
public class ClanData
{
    // 0 = in no clan.
    public int clanID;
}
