using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

// The pack jobs from the menu, tapped through the program's own buttons and methods, against the
// backend stand-in.
public class PackTests : EngineTest
{
	const string Slots = "GameCanvas/ScreenScroller/MainScreen/CardSlots/";
	const string MainPacks = "GameCanvas/ScreenScroller/MainScreen/MainContents/MainPacks/";
	BackendServer server;

	public override void Dispose()
	{
		server.Stop();
		base.Dispose();
	}

	static GameManager Gm => GameManager.instance;

	// Starts the server (seed.json with the values of the overlay, if any, laid over it) and the menu.
	void StartMenu(string seedFile = "seed.json", JObject overlay = null)
	{
		server = new BackendServer(overlay == null ? seedFile : ServerTest.SeedFile(overlay));
		server.Start(0);
		AjaxRequest.serverUrl = server.BaseUrl;
		EngineLoop.LoadScene("GeneratedMenu");
		Assert.True(RunUntil(() => Gm != null && Gm.initialScreensDrawn && EngineLoop.FindExisting("InitScreen") == null));
	}

	// The club as the server holds it now.
	JObject ServerClub()
	{
		var form = new FormUrlEncodedContent(new Dictionary<string, string> {
			["postaction"] = "clubdataunity", ["customerid"] = PlayerPrefs.GetString("ASDFLKJASFD2321-S01zk") });
		return (JObject)JObject.Parse(new HttpClient().PostAsync(server.BaseUrl, form).Result.Content.ReadAsStringAsync().Result)["gameData"];
	}

	static void Tap(string path) => GameObject.Find(path).GetComponent<Button>().onClick.Invoke();

	static string Shown(string path) => string.Join(" | ", GameObject.Find(path).GetComponentsInChildren<Text>().Select(t => t.text));

	static Transform Screen(string part) => Gm.openPackScreenTemp.transform.Find(part);

	// The rip: the first tap, then the animation's end event; the first reward shows half a second later.
	static void Rip(bool initialPack)
	{
		if (initialPack) Gm.openInitialPack(); else Gm.openPack();
		Screen("PackOpenModel").GetChild(0).GetComponent<PackOpeningController>().PackOpenCompleted();
		Frames(20);
	}

	// The card being revealed: the top of the stack.
	static int RevealedPlayer() => Screen("OpenPackScreen-CardStack/CardStackHolder").GetChild(Gm.gameData.packData.rewardCount).GetComponent<PlayerCard>().PlayerData.playerDataID;

	static string UpgradeText() => Screen("OpenPackScreen-CardHolder/OpenPackScreen-DetailsHolder/OpenPackScreen-Upgrade").GetComponent<Text>().text;

	[Fact]
	public void ANewClubOpensItsStarterPackPlayerByPlayerAndItsLastTapStartsTheTutorialMatch()
	{
		StartMenu("seed-tutorial.json");
		Assert.True(RunUntil(() => Gm.openPackScreenTemp != null));
		Assert.False(GameObject.Find("MainPacks").transform.Find("FreePack").gameObject.activeSelf);
		Assert.True(Screen("PackOpenModel").GetChild(0).GetComponent<PackOpeningController>().initialPack);
		Assert.True(Screen("IntiPackTitle").gameObject.activeSelf);

		Rip(true);
		PlayerData[] squad = Gm.gameData.playerData;
		for (int n = squad.Length - 1; n >= 0; n--) {
			Assert.Equal(n, Gm.gameData.packData.rewardCount);
			Assert.Equal(squad[n].playerDataID, RevealedPlayer());
			Gm.openInitialPack();
			Frames(1);
		}
		Assert.Contains(EngineLoop.Log, l => l.Contains("scene requested: Match"));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void ABoughtPackCostsItsPriceOnTheServerRevealsItsRewardsInOrderAndJoinsItsPlayersToTheSquad()
	{
		// Six players own 6 of the data pack's 14, so a diamond pack's 8 cards hold new players.
		JObject seed = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));
		StartMenu(overlay: new JObject {
			["clubData"] = new JObject { ["credits"] = 300 },
			["playerData"] = new JArray(seed["gameData"]["playerData"].Take(6)),
			["playerDataIDs"] = new JArray(seed["gameData"]["playerDataIDs"].Take(6))
		});
		Tap("Shop-PackSlot3");
		Assert.True(RunUntil(() => Gm.packReady));
		PackData pack = JsonUtility.FromJson<PackData>(JsonUtility.ToJson(Gm.gameData.packData));
		Assert.Equal(7, Gm.gameData.success);
		Assert.True(pack.addedPlayers.Length >= 2);
		Assert.Equal(300 - 250 + pack.CreditBonus, (int)ServerClub()["clubData"]["credits"]);

		Rip(false);
		Assert.Equal("+ " + Util.NumberFormatter(pack.CashBonus), UpgradeText());
		Gm.openPack();
		Assert.Equal("+ " + Util.NumberFormatter(pack.CreditBonus), UpgradeText());
		for (int i = pack.levelProgressPlayers.Length - 1; i >= 0; i--) {
			Gm.openPack();
			Assert.Equal(pack.levelProgressPlayers[i], RevealedPlayer());
			Assert.Equal("+ " + pack.levelProgressPlayersCount[i] + "XP", UpgradeText());
		}
		// The XP bar of the last owned player fills up to his new progress.
		PlayerData last = Gm.gameData.playerData.First(p => p.playerDataID == pack.levelProgressPlayers[0]);
		string target = last.levelProgress + " / " + SM.Player.PlayerFunctions.PlayerFunctions.GetLevelProgressTarget(last.level, last.rating);
		Assert.True(RunUntil(() => Shown("OverlayCanvas/OpenPackScreen/OpenPackScreen-CardHolder").EndsWith(target), 5));
		for (int i = pack.addedPlayers.Length - 1; i >= 0; i--) {
			Gm.openPack();
			Assert.Equal(pack.addedPlayers[i], RevealedPlayer());
			Assert.Equal("New!", UpgradeText());
		}
		Gm.openPack();
		Assert.Equal(1f, Screen("Summary").GetComponent<CanvasGroup>().alpha);
		Gm.openPack();
		Frames(1);

		Assert.Null(EngineLoop.FindExisting("OverlayCanvas/OpenPackScreen"));
		var serverIDs = ServerClub()["playerDataIDs"].Select(id => (int)id).ToList();
		foreach (int id in pack.addedPlayers) {
			Assert.Contains(id, serverIDs);
			Assert.NotNull(EngineLoop.FindExisting("squad" + id));
		}
		// A diamond pack is the UltimatePack achievement.
		Assert.True(RunUntil(() => EngineLoop.Log.Any(l => l.StartsWith("AjaxRequest achievementmade"))));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void APackThatCannotBeHadOpensNothing()
	{
		StartMenu();
		// Too few credits for a diamond pack: the no-credits modal, and no request.
		Tap("Shop-PackSlot3");
		Frames(2);
		Assert.Null(Gm.openPackScreenTemp);
		Assert.NotNull(EngineLoop.FindExisting("OverlayCanvas/ModalPanel(Clone)/NoCreditsModal(Clone)"));
		Assert.Equal(100, (int)ServerClub()["clubData"]["credits"]);

		// A refused reply: the error toast, and the pack screen goes.
		Gm.buyPack(2, 0, 0);
		Assert.NotNull(Gm.openPackScreenTemp);
		Assert.True(RunUntil(() => Gm.openPackScreenTemp == null));
		Assert.Equal("Something went wrong. Please try again.", GameObject.Find("GeneralCanvas").transform.Find("ToastText").GetComponent<Text>().text);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void ASlotPackUnlocksOnServerTimeAndItsSpeedUpModalOpensItForCredits()
	{
		StartMenu();
		Tap(Slots + "PackSlot1/PackSlotUnlock(Clone)");
		Assert.True(RunUntil(() => EngineLoop.Log.Any(l => l.StartsWith("AjaxRequest packstart"))));
		Assert.NotNull(EngineLoop.FindExisting(Slots + "PackSlot1/PackSlotCountDown(Clone)"));
		Assert.True((int)ServerClub()["clubData"]["slot1PackDate"] > 0);
		Assert.NotNull(EngineLoop.FindExisting(Slots + "PackSlot2/PackSlotLocked(Clone)"));

		// A bronze pack unlocks in 3 hours; opening it now costs 18 credits.
		Tap(Slots + "PackSlot1/PackSlotCountDown(Clone)");
		string modal = "OverlayCanvas/ModalPanel(Clone)/PackModal(Clone)/BottomPanel/";
		Assert.Matches("^(03:00|02:59)$", Shown(modal + "PackSlot-Timer-Digital"));
		Assert.Equal("18", Shown(modal + "OpenButton/PackSlot-CreditAmount"));
		Tap(modal + "OpenButton");
		Assert.True(RunUntil(() => Gm.packReady));

		JObject club = (JObject)ServerClub()["clubData"];
		Assert.Equal(100 - 18 + Gm.gameData.packData.CreditBonus, (int)club["credits"]);
		Assert.Equal(0, (int)club["slot1PackLevel"]);
		Assert.NotNull(EngineLoop.FindExisting(Slots + "PackSlot2/PackSlotUnlock(Clone)"));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void FreeAndGoalPacksCountDownFromTheServersDatesAndAPackClosedUnopenedKeepsItsPlayers()
	{
		StartMenu(overlay: new JObject { ["clubData"] = new JObject { ["goalPackLevel"] = 20 } });
		Assert.Equal(GoalPackState.Open, Gm.goalPackState);

		// Two free packs are held: after one, the other is still open and the next is 4 hours away.
		Tap(MainPacks + "FreePack");
		Assert.True(RunUntil(() => Gm.packReady));
		int[] added = Gm.gameData.packData.addedPlayers;
		Gm.OpenPackScreenCloseButton();
		Frames(40);
		// The second pack opens at the purchase's second, which the client's whole-second clock may see a second late.
		Assert.True(RunUntil(() => EngineLoop.FindExisting("FreePack-Open") != null, 2));
		Assert.Matches("^0(4:00|3:59)$", Shown("FreePack-Timer-Digital"));
		foreach (int id in added) {
			Assert.NotNull(EngineLoop.FindExisting("squad" + id));
		}

		// The goal pack waits a day after it is opened.
		Tap(MainPacks + "GoalPack");
		Assert.True(RunUntil(() => Gm.packReady));
		Frames(40);
		Assert.Equal(GoalPackState.CountDown, Gm.goalPackState);
		Assert.Matches("^(24:00|23:59)$", Shown("GoalPack-Timer-Digital"));

		// The next pack opens normally after one closed unopened.
		Rip(false);
		Assert.NotNull(Gm.openPackScreenTemp);
		Assert.Equal(0, Gm.gameData.packData.CashBonus);
		Assert.Empty(EngineLoop.Exceptions);
	}
}
