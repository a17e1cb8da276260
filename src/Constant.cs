/// <summary>
/// Card tiers by card type value: 0 bronze (good), 1 silver (superb), 2 gold (elite).
/// </summary>
public static class Constant
{
    public enum Card
    {
        Bronze,
        Silver,
        Gold
    }
}
