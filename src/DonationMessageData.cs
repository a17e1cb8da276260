/*
 * Player data IDs carried by a donation message, with one slot by default.
 */
using System;

[Serializable]
public class DonationMessageData
{
    public int[] dm_PlayerDataID = new int[1];
}
