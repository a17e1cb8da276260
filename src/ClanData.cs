/*
 * Serializable clan record with an ID, a name and members; members starts as an empty array.
 */
using System;

[Serializable]
public class ClanData
{
    // 0 = in no clan.
    public int clanID;
    public string clanName;
    public ClanMember[] members = new ClanMember[0];
}
