/// <summary>
/// A player's attributes in five groups, in this order: pace, shooting, passing, defending,
/// goalkeeping, each 1..99. They follow the card's rating and level, shaped by the position.
/// </summary>
public class PlayerAttributes
{
    static PlayerAttributes instance;

    // Offsets from the rating per position (1 keeper, 2 defender, 3 midfielder, 4 forward).
    static readonly int[][] positionOffsets = {
        new int[] { 0, 0, 0, 0, 0 },
        new int[] { -15, -25, -10, -10, 8 },
        new int[] { -2, -12, -5, 6, -40 },
        new int[] { 0, -4, 6, -3, -40 },
        new int[] { 5, 7, -3, -15, -40 }
    };

    public static PlayerAttributes Instance()
    {
        if (instance == null)
        {
            instance = new PlayerAttributes();
        }
        return instance;
    }

    public int[] getGroupedPlayerAttributes(PlayerData playerData)
    {
        int position = playerData.positionID >= 1 && playerData.positionID <= 4 ? playerData.positionID : 0;
        int[] attributes = new int[5];
        for (int i = 0; i < attributes.Length; i++)
        {
            // Each level adds one point; a small spread per player keeps cards of one rating apart.
            int spread = (playerData.playerDataID * (i + 3)) % 7 - 3;
            int value = playerData.rating + positionOffsets[position][i] + (playerData.level - 1) + spread;
            attributes[i] = System.Math.Max(1, System.Math.Min(99, value));
        }
        return attributes;
    }
}
