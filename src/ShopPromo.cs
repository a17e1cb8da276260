/// <summary>
/// The shop's special offer for an arena (from Util.GetShopPromotionData). promoStart (unix s) is
/// written back by the shop and kept in the player prefs.
/// </summary>
public class ShopPromo
{
    // 0 no offer, 1 the welcome offer, otherwise the arena whose name the offer carries.
    public int arenaToShow;
    public int promoStart;
    // The pack level is packRarity + 4.
    public int packRarity;
    // 1..6 credit bundle, 1..3 cash bundle, 1..3 price ("special_offer_" + pricePoint).
    public int coinLevel;
    public int cashLevel;
    public int pricePoint;
    public bool showStar;
    public int valueStar;
}
