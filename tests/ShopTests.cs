/*
 * Drives the shop from a signed-in menu: each test loads the menu scene, then calls GameManager's
 * buy methods, taps shop buttons or completes a FakeStore purchase, and checks the club data, the
 * top-bar texts, the open modal and the engine log. Posted counts the logged requests for one
 * action, which lets a test tell a refusal made before sending from one the server answered.
 * FakeStore.CompletePurchase delivers a paid purchase and returns its transaction id, which one
 * test hands back to replay the same purchase. One test reloads the engine and menu to read the
 * club as it is fetched again at sign-in.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

// The shop's jobs from the menu, through the game's own buttons and methods, against the backend stand-in.
public class ShopTests : ServerTest
{
	/// <summary>
	/// Prefix of the top bar's texts, read through Shown.
	/// </summary>
	const string TopBar = "OverlayCanvas/TopBar2(Clone)/TopBarLayer2/";

	/// <summary>
	/// Read through GameManager.instance on every use, so after EngineLoop.Reset and Menu the tests
	/// see the new scene's manager.
	/// </summary>
	static GameManager Gm => GameManager.instance;
	static ClubData Club => Gm.gameData.clubData;

	static string Shown(string path) => GameObject.Find(path).GetComponent<Text>().text;

	/// <summary>
	/// Joins every Text under the modal panel with " | ", so a Contains check finds a message
	/// wherever it sits in the modal.
	/// </summary>
	static string Modal() => string.Join(" | ", EngineLoop.FindExisting("OverlayCanvas/ModalPanel(Clone)").GetComponentsInChildren<Text>().Select(t => t.text));

	static void Tap(string path) => GameObject.Find(path).GetComponent<Button>().onClick.Invoke();

	/// <summary>
	/// The trailing " -&gt;" keeps a longer action name that begins with the same letters from
	/// being counted.
	/// </summary>
	static int Posted(string action) => EngineLoop.Log.Count(l => l.StartsWith("AjaxRequest " + action + " ->"));

	// The menu signed in and drawn (the club: 5000 cash, 100 credits, kits 1 and 2).
	void Menu()
	{
		EngineLoop.LoadScene("GeneratedMenu");
		// RunUntil returns false when its condition is not met in time, so the assert fails
		// instead of the test hanging.
		Assert.True(RunUntil(() => Gm != null && Gm.initialScreensDrawn && EngineLoop.FindExisting("InitScreen") == null));
	}

	[Fact]
	public void CashIsBoughtWithCreditsAndTooFewCreditsOfferTheShop()
	{
		Menu();
		// Cash slot 1 turns 100 credits into 40 and 5000 cash into 6000, so it costs 60 credits
		// for 1000 cash.
		Gm.buyCash(1);
		Assert.True(RunUntil(() => Club.cash == 6000));
		Assert.Equal(40, Club.credits);
		Assert.Equal("40", Shown(TopBar + "TopBarCoinsText"));
		// The cash text takes a thousands separator and is checked with RunUntil, because it can
		// reach its final value frames after the club data.
		Assert.True(RunUntil(() => Shown(TopBar + "TopBarCashText") == "6,000"));
		Assert.Equal("+1000", Shown("Shop-CashSlot1/CashTextToast"));

		// With 40 credits left, slot 2 is refused on the client: the buycash count stays at the
		// one request from slot 1.
		Gm.buyCash(2);
		Frames(5);
		Assert.Equal(1, Posted("buycash"));
		Assert.Contains("Not enough credits", Modal());
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void ACashBalanceOf100000RecordsTheThreeCashAchievements()
	{
		Menu();
		// The vault adds 6500 credits (100 to 6600), enough for cash slot 3, which lifts cash from
		// 5000 to 105000, past 100000.
		FakeStore.CompletePurchase("credits_vault");
		Assert.True(RunUntil(() => Club.credits == 6600));
		Gm.buyCash(3);
		Assert.True(RunUntil(() => Club.cash == 105000));
		Assert.True(RunUntil(() => Posted("achievementmade") == 3));
	}

	[Fact]
	public void CreditsCountOnlyForAPaidPurchaseTheServerVerifiesOnce()
	{
		Menu();
		// The wallet product's card shows its credit amount and its store price before anything is
		// bought.
		Assert.Equal("550", Shown("credits_wallet/CreditsText"));
		Assert.Equal("$0.01", Shown("credits_wallet/PriceText"));

		// The store answers unpaid: nothing reaches the server.
		Tap("credits_wallet");
		Frames(5);
		Assert.Equal(0, Posted("buycredits"));
		Assert.Equal(100, Club.credits);

		// The returned transaction id is kept for the replay below; the paid wallet adds 550, so
		// 100 becomes 650.
		string transaction = FakeStore.CompletePurchase("credits_wallet");
		Assert.True(RunUntil(() => Club.credits == 650));
		Assert.True(RunUntil(() => Shown(TopBar + "TopBarCoinsText") == "650"));

		// The same transaction delivered again is not verified and adds nothing.
		FakeStore.CompletePurchase("credits_wallet", transaction);
		// A count of 2 means the replayed purchase did reach the server as a second buycredits;
		// the credits stay at 650.
		Assert.True(RunUntil(() => Posted("buycredits") == 2));
		Assert.Equal(650, Club.credits);
		Assert.Equal("Your purchase could not be verified.", Shown("GeneralCanvas/ToastText"));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void TheSpecialOfferOpensItsPackAndGivesItsCashAndCredits()
	{
		Menu();
		Assert.Equal("Gold Pack", Shown("ShopSpecialOffer/CardPackItem/ItemName"));
		// The timer reads hh:mm:ss, and the pattern accepts both 24:xx:xx and 23:xx:xx around the
		// start of the offer's day.
		Assert.Matches(@"^2[34]:\d\d:\d\d$", Shown("ShopSpecialOffer/OfferTimer"));
		Tap("ShopSpecialOffer");
		Frames(5);
		Assert.Equal(0, Posted("buycredits"));

		// The offer's purchase adds 1000 cash (5000 to 6000) and 100 credits (100 to 200), opens a
		// pack screen whose pack has three level-progress players, and removes the offer from the
		// shop.
		FakeStore.CompletePurchase("special_offer_1");
		Assert.True(RunUntil(() => Gm.specialOfferOpenPack));
		Assert.Equal(6000, Club.cash);
		Assert.Equal(200, Club.credits);
		Assert.Equal(3, Gm.gameData.packData.levelProgressPlayers.Length);
		Assert.NotNull(EngineLoop.FindExisting("OverlayCanvas/OpenPackScreen"));
		Assert.Null(EngineLoop.FindExisting("ShopSpecialOffer"));
	}

	[Fact]
	public void TheSpecialOfferShowsForItsDayAndThenWaitsOutItsCycle()
	{
		// This device was shown the offer of arena 1 two days ago.
		PlayerPrefs.SetInt("shopPromoStart1", (int)System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 2 * 86400);
		// With the stored start 172800 seconds (two days) back, the menu draws no offer and logs
		// no analytics event for it.
		Menu();
		Assert.Null(EngineLoop.FindExisting("ShopSpecialOffer"));
		Assert.DoesNotContain("[Analytics] ShopOfferShown", EngineLoop.Log);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void ARewardedVideoGivesTheCashTheServerDecides()
	{
		Menu();
		// The video adds 50 cash, 5000 to 5050, and its slot shows the amount as a toast.
		Gm.giveRewardVideoCash("VideoButton");
		Assert.True(RunUntil(() => Club.cash == 5050));
		Assert.Equal("+50", Shown("VideoButton/CashTextToast"));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void AKitIsBoughtChosenAndKeptByTheServer()
	{
		Menu();
		// Four shop kits: one page, with its button.
		Assert.Equal(1, GameObject.Find("KitBuySection/KitsPagination").transform.childCount);
		// Selecting slot 5 and buying costs 50 credits (100 to 50); the bought slot can no longer
		// be tapped.
		Tap("KitBuySlot5");
		Tap("BuyKitButton");
		Assert.True(RunUntil(() => Gm.gameData.clubKits.Contains(5)));
		Assert.Equal(50, Club.credits);
		Assert.False(GameObject.Find("KitBuySlot5").GetComponent<Button>().interactable);

		// "Select" opens the kit selector; the kit chosen there leads the club's kits.
		Tap("BuyKitButton");
		Tap("ChooseKitSlot5");
		// The chosen kit moves to the front of clubKits.
		Assert.True(RunUntil(() => Gm.gameData.clubKits[0] == 5));

		// Kit 7 costs 100: only the no-credits modal.
		Tap("KitBuySlot7");
		Tap("BuyKitButton");
		Assert.Contains("Not enough credits", Modal());
		Frames(5);
		// Kit 7 needs 100 credits and only 50 are left, so the buyKit count stays at the one for
		// kit 5.
		Assert.Equal(1, Posted("buyKit"));

		// Reloading the engine and menu fetches the club again, showing that the kit order and the
		// spent credits were kept.
		EngineLoop.Reset();
		Menu();
		Assert.Equal(new[] { 5, 1, 2 }, Gm.gameData.clubKits);
		Assert.Equal(50, Club.credits);
	}

	[Fact]
	public void TheCreditsRefreshShowsCreditsThatRose()
	{
		Menu();
		// Credits lowered locally only; the refresh fetches the club's 100 again and the top bar
		// follows.
		Club.credits = 40;
		Gm.GetCredits();
		Assert.True(RunUntil(() => Club.credits == 100));
		Assert.True(RunUntil(() => Shown(TopBar + "TopBarCoinsText") == "100"));
	}

	[Fact]
	public void TheDataPackIsEditedWithAnEditSlotAndASlotCostsCredits()
	{
		Menu();
		ModalController.Instance().showDataPackList();
		Assert.Equal("Local pack", Shown("PackName"));
		Tap("EditButton");
		// While an edit slot is held, the editor opens without its paid panel.
		Assert.Null(EngineLoop.FindExisting("DataPackPaidEditPanel"));
		Assert.Equal("Keller", GameObject.Find("Player101").GetComponent<InputField>().text);
		GameObject.Find("Player101").GetComponent<InputField>().text = "Kellerman";
		Tap("SaveButton");
		// Saving the renamed player spends the edit slot, leaving numPackEditSlots at 0 and
		// closing the editor.
		Assert.True(RunUntil(() => Gm.gameData.numPackEditSlots == 0));
		Assert.Equal("Kellerman", Gm.getPlayerName(101));
		Assert.Null(EngineLoop.FindExisting("OverlayCanvas/ModalPanel(Clone)/DataPackEditor(Clone)"));

		// No edit slot left: the editor sells one for credits and opens again.
		ModalController.Instance().showDataPackEdit();
		// With no slot, saving is disabled until one is bought.
		Assert.False(GameObject.Find("SaveButton").GetComponent<Button>().interactable);
		// Buying a slot spends the club's 100 credits, leaving 0, and enables saving again after a
		// frame.
		Tap("DataPackPaidEditPanel/BuyButton");
		Assert.True(RunUntil(() => Gm.gameData.numPackEditSlots == 1));
		Frames(1);
		Assert.True(GameObject.Find("SaveButton").GetComponent<Button>().interactable);
		Assert.True(RunUntil(() => Shown(TopBar + "TopBarCoinsText") == "0"));
		Assert.Equal(0, Club.credits);

		// At 0 credits a second slot is refused on the client: still one buyDataPackSlot request,
		// plus the no-credits modal.
		Gm.buyDataPackSlot();
		Frames(5);
		Assert.Equal(1, Posted("buyDataPackSlot"));
		Assert.Contains("Not enough credits", Modal());
		Assert.Empty(EngineLoop.Exceptions);
	}
}
