using System;

[Serializable]
public class BuyDataPackSlotResponse
{
    public int numPackEditSlots;
}
