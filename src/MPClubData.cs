/*
 * One club in a match, held as its home or away side.
 */
using System;

[Serializable]
public class MPClubData
{
    public string clubName;
    public int kitID;
    public int score;
    public int gamePoints;
}
