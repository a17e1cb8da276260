using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Shared helpers: logging, build switches, number and colour formatting, arena, pack and manager
/// level tables, and the start of the top-bar count-up animations.
/// </summary>
public static class Util
{
    // Trophies per arena: arena 1 starts at 0, each next arena 400 trophies later, up to arena 10.
    const int TROPHIES_PER_ARENA = 400;
    const int MAX_ARENA = 10;

    // Shop promotions, one per arena level. promoStart comes from the player prefs on every call
    // (GameManager keeps it there when it starts an offer).
    static readonly Dictionary<int, ShopPromo> shopPromotions = new Dictionary<int, ShopPromo>();

    public static void DebugLog(string message)
    {
        Debug.Log(message);
    }

    // Publisher and regional build switches; all off for a plain build.
    public static bool IsAlleVioPublished()
    {
        return false;
    }

    public static bool IsFenbeRoPublished()
    {
        return false;
    }

    public static bool IsGameLevelOnePublished()
    {
        return false;
    }

    public static bool IsRussiaPublished()
    {
        return false;
    }

    /// <summary>
    /// Rounds and groups thousands, e.g. 12345 gives "12,345".
    /// </summary>
    public static string NumberFormatter(float number)
    {
        return ((long)Math.Round(number)).ToString("N0", CultureInfo.InvariantCulture);
    }

    public static int GetArenaLevel(int gamePoints)
    {
        int level = 1 + Math.Max(0, gamePoints) / TROPHIES_PER_ARENA;
        return Math.Min(level, MAX_ARENA);
    }

    public static string GetArenaLevelName(int level)
    {
        return GetArenaLevelName() + " " + level;
    }

    public static string GetArenaLevelName()
    {
        return Translation.GetText("string-arena");
    }

    public static string GetArenaName(int arena)
    {
        return Translation.GetText("arenaName-" + arena);
    }

    /// <summary>
    /// Challenges cycle through the arenas by id, as the tournament fallback does with its id.
    /// </summary>
    public static int GetChallengeArenaLevel(int challengeID)
    {
        int level = challengeID % MAX_ARENA;
        if (level <= 0)
        {
            level = 1;
        }
        return level;
    }

    /// <summary>
    /// Manager points needed to go from this level to the next: 100 per level.
    /// </summary>
    public static int GetNextManagerLevelXP(int level)
    {
        return Math.Max(1, level) * 100;
    }

    public static string GetCashName(int cashLevel)
    {
        switch (cashLevel)
        {
            case 1:
                return "Pile of Cash";
            case 2:
                return "Bag of Cash";
            default:
                return "Case of Cash";
        }
    }

    /// <summary>
    /// Pack levels: 1 free, 2 goal, 3 bronze, 4 silver, 5 gold, 6 platinum, 7 diamond, 10 league.
    /// With withPackWord the name ends in "Pack".
    /// </summary>
    public static string GetPackName(int packLevel, bool withPackWord)
    {
        string name;
        switch (packLevel)
        {
            case 1:
                return Translation.GetText("pack-free-pack");
            case 2:
                return Translation.GetText("pack-goal-pack");
            case 3:
                name = "Bronze";
                break;
            case 4:
                name = "Silver";
                break;
            case 5:
                name = "Gold";
                break;
            case 6:
                name = "Platinum";
                break;
            case 7:
                name = "Diamond";
                break;
            case 10:
                name = "League";
                break;
            default:
                name = "Card";
                break;
        }
        return withPackWord ? name + " Pack" : name;
    }

    /// <summary>
    /// Credit price of a pack bought in the shop, by pack level. The second argument is 0 from every
    /// caller and does not change the price.
    /// </summary>
    public static int GetBuyPackAmount(int packLevel, int packSlot)
    {
        switch (packLevel)
        {
            case 3:
                return 20;
            case 4:
                return 30;
            case 5:
                return 50;
            case 6:
                return 120;
            case 7:
                return 250;
            default:
                return 0;
        }
    }

    public static string ChangeStringColour(string hexColour, string text)
    {
        return "<color=" + hexColour + ">" + text + "</color>";
    }

    public static ShopPromo GetShopPromotionData(int arenaLevel)
    {
        ShopPromo promo;
        if (!shopPromotions.TryGetValue(arenaLevel, out promo))
        {
            // Better packs, credits and cash come with higher arenas; 1..3 tiers, 1..6 credit bundles.
            int tier = Math.Min(3, 1 + (Math.Max(1, arenaLevel) - 1) / 3);
            promo = new ShopPromo();
            promo.arenaToShow = arenaLevel;
            promo.packRarity = tier;
            promo.coinLevel = Math.Min(6, Math.Max(1, arenaLevel));
            promo.cashLevel = tier;
            promo.pricePoint = tier;
            promo.showStar = true;
            promo.valueStar = 2 + tier;
            shopPromotions[arenaLevel] = promo;
        }
        promo.promoStart = PlayerPrefs.GetInt("shopPromoStart" + arenaLevel);
        return promo;
    }

    /// <summary>
    /// 1 goalkeeper, 2 defender, 3 midfielder, 4 forward; 0 when the description is unknown.
    /// </summary>
    public static int GetPlayerPosition(string positionDescription)
    {
        string p = (positionDescription ?? string.Empty).ToLowerInvariant();
        if (p.Contains("goal") || p.Contains("keeper") || p == "gk")
        {
            return 1;
        }
        if (p.StartsWith("def"))
        {
            return 2;
        }
        if (p.StartsWith("mid"))
        {
            return 3;
        }
        if (p.StartsWith("for") || p.StartsWith("att") || p.StartsWith("str") || p == "fw" || p == "fwd")
        {
            return 4;
        }
        return 0;
    }

    /// <summary>
    /// "551A8B" (opaque) or "000000FF" (with alpha); a leading '#' is allowed. Anything else is white.
    /// </summary>
    public static Color HexToColour(string hex)
    {
        Color colour;
        if (hex != null && ColorUtility.TryParseHtmlString("#" + hex.TrimStart('#'), out colour))
        {
            return colour;
        }
        return new Color(1f, 1f, 1f, 1f);
    }

    /// <summary>
    /// Whether text in this colour needs a dark outline to be read on the light popups: a perceived
    /// brightness (ITU-R 601 weights) above 0.7.
    /// </summary>
    public static bool IsColourTooBright(Color colour)
    {
        return 0.299f * colour.r + 0.587f * colour.g + 0.114f * colour.b > 0.7f;
    }

    /// <summary>
    /// How many times a player may use each of his abilities in a match: one more per card type above
    /// standard (0..4), and one more from level 5.
    /// </summary>
    public static int GetSpecialAbilitiesUses(int cardType, int level)
    {
        return 1 + cardType + (level >= 5 ? 1 : 0);
    }

    /// <summary>
    /// The text-key suffix of a legacy match card ("m-" + name): a power card's ability name (ids 1..8,
    /// config id - 1); "sub" for a player card (ids above 1000).
    /// </summary>
    public static string getPowerCardName(int id)
    {
        if (id > 1000)
        {
            return "sub";
        }
        return GameManager.instance.configData.configPowerCards[id - 1].abilityName;
    }

    public static string GetLoadingText()
    {
        return Translation.GetText("loading") + "...";
    }

    /// <summary>
    /// Draggable UI (objects tagged "Draggable") stops taking input while a modal is open.
    /// </summary>
    public static void ToggleDraggableElements(bool enabled)
    {
        foreach (GameObject draggable in GameObject.FindGameObjectsWithTag("Draggable"))
        {
            draggable.GetComponent<CanvasGroup>().interactable = enabled;
        }
    }

    // Both start a count-up that GameManager.Update draws each frame until t reaches 1.
    public static void updateIntTextAnimation(int startAmount, int endAmount, float seconds, GameObject textObject)
    {
        GameManager gm = GameManager.instance;
        gm.amountStartAnimation = startAmount;
        gm.amountEndAnimation = endAmount;
        gm.amountStartTime = seconds;
        gm.amountComponent = textObject;
        gm.tAnimation = 0f;
        gm.updateAmountAnimation = true;
    }

    public static void updateIntTextAnimationCoins(int startAmount, int endAmount, float seconds, GameObject textObject)
    {
        GameManager gm = GameManager.instance;
        gm.amountStartAnimationCoins = startAmount;
        gm.amountEndAnimationCoins = endAmount;
        gm.amountStartTimeCoins = seconds;
        gm.amountComponentCoins = textObject;
        gm.tAnimationCoins = 0f;
        gm.updateAmountAnimationCoins = true;
    }
}
