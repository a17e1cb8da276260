using System;

[Serializable]
public class TacticsData
{
    public int formationID;
    // playerDataIDs by pitch slot.
    public int[] lineup;
    public int[] powerCards;
}
