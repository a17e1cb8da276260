using System;

/// <summary>
/// The reply to packstart: every field is copied into the club data.
/// </summary>
[Serializable]
public class PackSlotDataDownload
{
    public int playerRequestTime;
    public int freePackDate;
    public int goalPackLevel;
    public int goalPackDate;
    public int slot1PackDate;
    public int slot1PackLevel;
    public int slot1PackArena;
    public int slot2PackDate;
    public int slot2PackLevel;
    public int slot2PackArena;
    public int slot3PackDate;
    public int slot3PackLevel;
    public int slot3PackArena;
    public int slot4PackDate;
    public int slot4PackLevel;
    public int slot4PackArena;
}
