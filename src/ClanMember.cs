using System;

/// <summary>
/// A club of the clan as the server lists it (JsonUtility target).
/// </summary>
[Serializable]
public class ClanMember
{
    public int customerID;
    public string clubName;
    public int gamePoints;
    // 1 = leader, 2 = member.
    public int clanRoleID;
}
