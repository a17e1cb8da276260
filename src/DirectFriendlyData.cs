/*
 * An open direct friendly request with its club, points, bet and room.
 */
using System;

[Serializable]
public class DirectFriendlyData
{
    public int customerID;
    public int gamePoints;
    public int betAmount;
    public int clubID;
    public string clubName;
    public string roomID;
}
