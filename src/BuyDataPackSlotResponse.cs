using System;

[Serializable]
public class BuyDataPackSlotResponse
{
    public int numPackEditSlots;
    // The club's credits after paying for the slot.
    public int credits;
}
