using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

// The squad jobs as a player taps through them from the menu, against the backend stand-in.
public class SquadTests : ServerTest
{
	/// <summary>
	/// Content, Shop and the two modal paths end in a slash and are joined with child names, while
	/// Badge names one object.
	/// </summary>
	const string Content = "GameCanvas/ScreenScroller/SquadScreen/ScrollView/Viewport/Content/";
	const string Shop = "GameCanvas/ScreenScroller/ShopScreen/PlayerCardsSection/PlayerCardsHolder/";
	const string CardModal = "OverlayCanvas/ModalPanel(Clone)/PlayerCardModal(Clone)/";
	const string ShopModal = "OverlayCanvas/ModalPanel(Clone)/PlayerCardShopModal/";
	const string Badge = "OverlayCanvas/NavigationBarSlide/NavImageLayer/SquadImage/NewPlayerNotificationImage";

	public SquadTests()
	{
		Start();
	}

	public override void Dispose()
	{
		// ClockShift is static, so the hour NextTransferList adds would otherwise carry into the
		// next test.
		BackendServer.ClockShift = 0;
		base.Dispose();
	}

	/// <summary>
	/// The instance is read on every use, so after a restart the new GameManager is the one
	/// checked.
	/// </summary>
	static GameManager Gm => GameManager.instance;

	// A (re)start of the game: sign in, load the club, draw the menu.
	static void Start()
	{
		EngineLoop.Reset();
		EngineLoop.LoadScene("GeneratedMenu");
		// The menu counts as ready only once the manager exists, its first screens are drawn and
		// InitScreen has been removed.
		Assert.True(RunUntil(() => Gm != null && Gm.initialScreensDrawn && EngineLoop.FindExisting("InitScreen") == null));
	}

	/// <summary>
	/// Joins the text of every Text under the path in hierarchy order; a bench card gives "Ward | 1
	/// | Goalkeeper | XP | 0 / 10".
	/// </summary>
	static string Shown(string path) => string.Join(" | ", EngineLoop.FindExisting(path).GetComponentsInChildren<Text>().Select(t => t.text));

	/// <summary>
	/// Invokes the click listeners directly, so a button's interactable flag does not stop the
	/// call.
	/// </summary>
	static void Tap(string path) => GameObject.Find(path).GetComponent<Button>().onClick.Invoke();

	// Runs the step, then frames until the reply to the action it posts has been handled.
	static string Posted(string action, Action step)
	{
		string sent = "AjaxRequest " + action + " -> ";
		// Counting earlier replies first keeps an older reply to the same action from ending the
		// wait.
		int before = EngineLoop.Log.Count(l => l.StartsWith(sent));
		step();
		Assert.True(RunUntil(() => EngineLoop.Log.Count(l => l.StartsWith(sent)) > before));
		// For "AjaxRequest sellplayer -> {...}", only the part after the arrow is returned.
		return EngineLoop.Log.Last(l => l.StartsWith(sent)).Substring(sent.Length);
	}

	/// <summary>
	/// Gives null when the club no longer has the player.
	/// </summary>
	static PlayerData Player(int id) => Gm.gameData.playerData.FirstOrDefault(p => p.playerDataID == id);

	static void OpenCard(string card) => EngineLoop.FindExisting(Content + card).GetComponent<PlayerCard>().ShowPlayerCardModal();

	static void Buy(int playerDataID, bool multiBuy)
	{
		Tap(Shop + "transfer" + playerDataID);
		// The multi button buys several cards in one request.
		Posted("buyplayer", () => Tap(ShopModal + (multiBuy ? "BuyPlayerMulti" : "BuyPlayer") + "/Image"));
		Tap(ShopModal + "TopPanel/ModalTopPanel/CloseButton");
		// One frame lets the closed modal go before the next step.
		Frames(1);
	}

	// The next transfer list (101-104, players the club has) comes when the hour is up on both clocks.
	static void NextTransferList()
	{
		BackendServer.ClockShift = 3600;
		// Both clocks move together so client and server agree the hour is up.
		Gm.serverTimeDifference += 3600;
		Assert.True(RunUntil(() => Gm.gameData.transferData[0].playerDataID == 101));
	}

	[Fact]
	public void TheSquadScreenShowsLineupAndBenchAndItsButtonsFilterOrderAndShowStats()
	{
		// The four players not in the lineup, each as name, level, position, XP label and
		// progress.
		string bench = "Ward | 1 | Goalkeeper | XP | 0 / 10 | Olsen | 1 | Defender | XP | 0 / 10 | Sousa | 1 | Midfielder | XP | 0 / 10 | Bello | 1 | Forward | XP | 0 / 10";
		Assert.Equal("Players found: 10/14", Shown("SquadCountText"));
		for (int slot = 0; slot < 6; slot++)
		{
			// Slot n holds the card of player 101+n, so slot 0 is tactics101 and slot 5 is
			// tactics106.
			Assert.NotNull(EngineLoop.FindExisting(Content + "TacticsPitchTemplate/playerbox" + slot + "/tactics" + (101 + slot)));
		}
		Assert.Equal(bench, Shown(Content + "SquadList"));

		// Filter 2 keeps the defender, and filter 0 brings back every bench card.
		Tap("SquadFilterButton2");
		Assert.Equal("Olsen | 1 | Defender | XP | 0 / 10", Shown(Content + "SquadList"));
		Tap("SquadFilterButton0");
		Assert.Equal(bench, Shown(Content + "SquadList"));
		Tap("SquadOrderButton2");
		// The chosen order is stored in PlayerPrefs.
		Assert.Equal(2, PlayerPrefs.GetInt("squadOrder"));
		Tap("SquadStatsButton");
		// In stats view a card shows only name, level and position.
		Assert.Equal("Ward | 1 | Goalkeeper", Shown(Content + "SquadList/squad107"));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void TournamentRulesFlagLineupPlayersAndHideBenchPlayersThatBreakThem()
	{
		Tournaments.instance.ParseTournamentData("{\"typeID\":7,\"ruleCountry\":\"ENG\"}");
		Gm.tournamentMode = true;
		Gm.tournamentModeTypeID = 7;
		Gm.redrawSquadScreen(false);
		// Ward is the only bench player the rule leaves visible.
		Assert.Equal("Ward | 1 | Goalkeeper | XP | 0 / 10", Shown(Content + "SquadList"));
		Assert.Null(EngineLoop.FindExisting(Content + "TacticsPitchTemplate/playerbox1/tactics102/PlayerWarning"));
		// Player 103 breaks the rule and gets a warning, while 102 passes, and joining the
		// tournament is then disabled.
		Assert.NotNull(EngineLoop.FindExisting(Content + "TacticsPitchTemplate/playerbox2/tactics103/PlayerWarning"));
		Assert.NotNull(EngineLoop.FindExisting(Content + "TacticsPitchTemplate/JoinDisabled"));
		Assert.Null(EngineLoop.FindExisting(Content + "TacticsPitchTemplate/Join"));

		Gm.tournamentMode = false;
		Gm.redrawSquadScreen(false);
		// Without tournament mode the warning and the hidden bench players return.
		Assert.Null(EngineLoop.FindExisting(Content + "TacticsPitchTemplate/playerbox2/tactics103/PlayerWarning"));
		Assert.Contains("Olsen", Shown(Content + "SquadList"));
		Assert.Empty(EngineLoop.Exceptions);
	}

	static Vector2 Slot(int box) => EngineLoop.FindExisting(Content + "TacticsPitchTemplate/playerbox" + box).GetComponent<RectTransform>().anchoredPosition;

	[Fact]
	public void AFormationChangeIsSavedAndDrawnAsTheMatchPlaysIt()
	{
		// Formation 3 of the match: the keeper, one, one and two; the sixth lineup card is the substitute.
		Posted("saveLineup", () => Tap("FormationButtonLeft"));
		// One tap left from the start formation posts a saveLineup and shows 1-1-2.
		Assert.Equal("1-1-2", Shown(Content + "TacticsPitchTemplate/FormationText"));
		Assert.Equal(new Vector2(-62.5f, 450), Slot(3));
		Assert.Equal(new Vector2(250, 0), Slot(5));
		// A second tap left is also saved, and the server answers with success 1.
		Assert.Contains("\"success\":1", Posted("saveLineup", () => Tap("FormationButtonLeft")));
		// A redraw in the same formation saves nothing.
		int saves = EngineLoop.Log.Count(l => l.StartsWith("AjaxRequest saveLineup"));
		Gm.redrawSquadScreen(false);
		// False here means no further saveLineup line appeared.
		Assert.False(RunUntil(() => EngineLoop.Log.Count(l => l.StartsWith("AjaxRequest saveLineup")) > saves, 1));

		Start();
		// After a restart the formation the server saved is drawn, with box 2 at (62.5, 150).
		Assert.Equal("2-1-1", Shown(Content + "TacticsPitchTemplate/FormationText"));
		Assert.Equal(new Vector2(62.5f, 150), Slot(2));
	}

	[Fact]
	public void AnUpgradeSpendsXPAndCashAndGivesManagerPointsAndLevelAchievements()
	{
		NextTransferList();
		Buy(104, false);
		// One bought copy of an owned player adds 10 XP.
		Assert.Equal(10, Player(104).levelProgress);
		const string shimmer = "/CardTemplate-ProgressBar/CardTemplateProgressBarSmall(Clone)/Shimmer";
		Assert.NotNull(EngineLoop.FindExisting(Content + "TacticsPitchTemplate/playerbox3/tactics104" + shimmer));
		Assert.Null(EngineLoop.FindExisting(Content + "TacticsPitchTemplate/playerbox0/tactics101" + shimmer));
		// Only the card with XP to spend shimmers, and the nav badge counts it.
		Assert.Equal("1", Shown(Badge));

		OpenCard("TacticsPitchTemplate/playerbox3/tactics104");
		Assert.Equal("100", Shown(CardModal + "UpgradeButton/CostText"));
		Posted("upgradeplayer", () => Tap(CardModal + "UpgradeButton"));
		Assert.Equal("1 > 2", Shown("OverlayCanvas/PlayerUpgradeScreen/PlayerLevel"));
		Tap("OverlayCanvas/PlayerUpgradeScreen/ContinueButton");
		Frames(1);
		Assert.Null(EngineLoop.FindExisting("OverlayCanvas/PlayerUpgradeScreen"));
		Assert.Equal(2, Player(104).level);
		Assert.Equal(0, Player(104).levelProgress);
		// 5,000 start cash, less 1,000 for the card and 100 for the upgrade, leaves 3,900.
		Assert.Equal("3,900", Shown("OverlayCanvas/TopBar2(Clone)/TopBarLayer2/TopBarCashText"));
		Assert.Equal("+5", Shown(Content + "TacticsPitchTemplate/playerbox3/tactics104/MPTextToast"));
		Assert.Null(EngineLoop.FindExisting(Content + "TacticsPitchTemplate/playerbox3/tactics104" + shimmer));
		Assert.Null(EngineLoop.FindExisting(Badge));
		// The frames let the level bar animation finish before its text is read.
		Frames(160);
		Assert.Equal("5/100", Shown("OverlayCanvas/TopBar2(Clone)/TopBarLevelPanel/PointsText"));
		Assert.DoesNotContain(EngineLoop.Log, l => l.StartsWith("AjaxRequest achievementmade"));

		// Level 3 of a good card is the SquadPlayerGood achievement.
		Buy(104, false);
		// Two more copies supply the XP for the level 3 upgrade.
		Buy(104, false);
		Gm.DrawPlayerUpgradeScreen(Player(104));
		Assert.True(RunUntil(() => Player(104).level == 3));
		Posted("achievementmade", () => Tap("OverlayCanvas/PlayerUpgradeScreen/ContinueButton"));
		// The two upgrades leave the club with 15 manager points in total.
		Assert.Equal(15, Gm.gameData.clubData.managerPoints);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void ARefusedUpgradeChangesNothing()
	{
		// No XP yet: the card's button is off, and the server refuses the request.
		OpenCard("SquadList/squad108");
		Assert.False(GameObject.Find(CardModal + "UpgradeButton").GetComponent<Button>().interactable);
		Tap(CardModal + "TopPanel/ModalTopPanel/CloseButton");
		// The screen posts the upgrade itself, and the server refuses it.
		Assert.Contains("\"success\":0", Posted("upgradeplayer", () => Gm.DrawPlayerUpgradeScreen(Player(108))));
		Tap("OverlayCanvas/PlayerUpgradeScreen/ContinueButton");
		Assert.Equal(1, Player(108).level);

		// XP but too little cash: five cards take all 5,000.
		NextTransferList();
		// Five cards cost the whole 5,000 and add 5 × 10 = 50 XP.
		Buy(101, true);
		Assert.Equal(0, Gm.gameData.clubData.cash);
		Assert.Contains("\"success\":0", Posted("upgradeplayer", () => Gm.MakePlayerUpgradeRequest(Player(101))));
		// A refused reply still clears the waiting flag, and level and XP stay as they were.
		Assert.False(Gm.playerUpgradeRequestWaiting);
		Assert.Equal(1, Player(101).level);
		Assert.Equal(50, Player(101).levelProgress);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void TheUpgradeWithoutAScreenAndThePowerCardScreens()
	{
		NextTransferList();
		Buy(102, false);
		// The upgrade runs without any screen, and the lineup card's level label follows.
		Posted("upgradeplayer", () => Gm.MakePlayerUpgradeRequest(Player(102)));
		Assert.Equal(2, Player(102).level);
		Assert.Equal("2", Shown(Content + "TacticsPitchTemplate/playerbox1/tactics102/CardTemplate-Level"));

		Buy(103, false);
		// The player overload of the power card screen also posts an upgrade request.
		Posted("upgradeplayer", () => Gm.DrawPowerCardUpgradeScreen(Player(103)));
		Assert.Equal(2, Player(103).level);
		Tap("OverlayCanvas/PowerCardUpgradeScreen/ContinueButton");
		Frames(1);

		// The number overload only draws the screen, showing level 1 and progress 0.
		Gm.DrawPowerCardUpgradeScreen(1);
		Assert.Equal("1 | 0", Shown("OverlayCanvas/PowerCardUpgradeScreen/PowerCardLevel") + " | " + Shown("OverlayCanvas/PowerCardUpgradeScreen/PowerCardProgress"));
		Tap("OverlayCanvas/PowerCardUpgradeScreen/ContinueButton");
		Frames(1);
		Assert.Null(EngineLoop.FindExisting("OverlayCanvas/PowerCardUpgradeScreen"));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void ABenchPlayerSellsForItsValueAndALineupPlayerDoesNot()
	{
		OpenCard("SquadList/squad107");
		Assert.Contains("\"success\":107", Posted("sellplayer", () => Tap(CardModal + "SellButton")));
		Frames(1);
		Assert.Null(EngineLoop.FindExisting(Content + "SquadList/squad107"));
		Assert.DoesNotContain(107, Gm.gameData.playerDataIDs);
		// Ids and data stay paired after the player is removed.
		Assert.Equal(Gm.gameData.playerData.Length, Gm.gameData.playerDataIDs.Length);
		// Cash rises from 5,000 to 5,250, so player 107 sold for 250.
		Assert.Equal("5,250", Shown("OverlayCanvas/TopBar2(Clone)/TopBarLayer2/TopBarCashText"));

		OpenCard("TacticsPitchTemplate/playerbox0/tactics101");
		// A lineup player is refused, and cash and the card stay.
		Assert.Contains("\"success\":0", Posted("sellplayer", () => Tap(CardModal + "SellButton")));
		Assert.NotNull(Player(101));
		Assert.Equal(5250, Gm.gameData.clubData.cash);
		Assert.NotNull(EngineLoop.FindExisting(Content + "TacticsPitchTemplate/playerbox0/tactics101"));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void TheTransferListRenewsWhenItsCountdownEnds()
	{
		// Scrolls two screens over to the shop.
		GameObject.Find("ScreenScroller").GetComponent<ScreenController>().MoveToScreen(-2);
		Assert.Equal("Petrov | 1 | Defender | XP | 0 / 10", Shown(Shop + "transfer111"));
		NextTransferList();
		Frames(60);
		Assert.Equal(new[] { 101, 102, 103, 104 }, Gm.gameData.transferData.Select(p => p.playerDataID));
		Assert.True(Gm.spawnedTransferCards.All(card => card.activeSelf));
		Assert.Equal("Keller", Shown(Shop + "transfer101/CardTemplate-Name"));
		// Either value passes, depending on whether a second has gone by on the timer.
		Assert.Contains(Shown("Tl-Timer-Digital"), new[] { "01:00", "00:59" });
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void BuyingANewPlayerOpensThePackScreenAndItsCardStaysNewUntilOpened()
	{
		// The pack screen as PackOpening builds it without a prefab.
		Gm.openPackScreen = null;
		Buy(113, true);
		// This buy changes neither cash nor the squad.
		Assert.Equal(5000, Gm.gameData.clubData.cash);
		Assert.DoesNotContain(113, Gm.gameData.playerDataIDs);

		Buy(111, false);
		Assert.Equal(4000, Gm.gameData.clubData.cash);
		Assert.Equal(new[] { 111 }, Gm.gameData.packData.addedPlayers);
		// The new id sits at the same index as its player data.
		Assert.Equal(111, Gm.gameData.playerDataIDs[Array.IndexOf(Gm.gameData.playerData, Player(111))]);
		Assert.NotNull(EngineLoop.FindExisting("OverlayCanvas/OpenPackScreen"));

		Start();
		Assert.Equal("NEW", Shown(Content + "SquadList/squad111/NewCard"));
		Assert.Equal("1", Shown(Badge));
		// Opening a new card posts setNewPlayer and clears both the NEW label and the badge.
		Posted("setNewPlayer", () => OpenCard("SquadList/squad111"));
		Assert.Null(EngineLoop.FindExisting(Content + "SquadList/squad111/NewCard"));
		Assert.Null(EngineLoop.FindExisting(Badge));
		Start();
		// After a restart the flag is still cleared.
		Assert.Equal(0, Player(111).newPlayer);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void TheManagerScreenAndTheLevelUpScreenAfterTheLevelPointsFill()
	{
		Tap("BoostButton");
		Assert.Equal("1 | 1", Shown("OverlayCanvas/ManagerLevelUpScreen"));
		Tap("OverlayCanvas/ManagerLevelUpScreen/CloseButton");
		Frames(1);
		Assert.Null(EngineLoop.FindExisting("OverlayCanvas/ManagerLevelUpScreen"));

		// An achievement's 120 points reach level 2.
		Gm.UpdateLevelPointsFeedback(120, 120, GameObject.Find("BoostButton"));
		// 120 points against the 100 needed at level 1 leave 20 of the 200 needed for level 2.
		Frames(160);
		Assert.Equal("2 | 20/200", Shown("OverlayCanvas/TopBar2(Clone)/TopBarLevelPanel/LevelText") + " | " + Shown("OverlayCanvas/TopBar2(Clone)/TopBarLevelPanel/PointsText"));
		Assert.Contains("1 > 2", Shown("OverlayCanvas/ManagerLevelUpScreen/LevelUpText"));
		Assert.Equal("3", Shown("OverlayCanvas/TopBar2(Clone)/TopBarLevelPanel/ManagerLevelNotification"));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void PlayerImagesComeFromTheDataPackUrlsAndAreSavedOnQuit()
	{
		Assert.True(RunUntil(() => EngineLoop.FindExisting(Content + "SquadList/squad107/CardTemplate-Image")?.GetComponent<SpriteRenderer>().sprite != null));
		OpenCard("SquadList/squad107");
		Assert.Equal("Ben Ward", Shown(CardModal + "TopPanel/ModalTopPanel/TitleText"));
		// The big image is cached under its URL with "-big" added.
		Assert.True(RunUntil(() => SM.Player.PlayerFunctions.PlayerFunctions.playerSprites.ContainsKey(server.BaseUrl + "images/p107.png-big")));

		// Broadcasting quit saves the small image cache under "SavedPlayers" with ES2.
		EngineLoop.Broadcast("OnApplicationQuit");
		var saved = ES2.LoadDictionary<string, ImageCache>("SavedPlayers");
		Assert.Contains(server.BaseUrl + "images/p107_small.png", saved.Keys);
		Assert.Contains(server.BaseUrl + "images/p101-action_small.png", saved.Keys);
		Assert.Equal(1, saved[server.BaseUrl + "images/p107_small.png"].sprite.texture.width);
		Assert.Empty(EngineLoop.Exceptions);
	}
}
