using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

// The menu's modals, settings, account actions, back button, toasts and pause, tapped through the
// program's own buttons against the backend stand-in.
public class ModalTests : ServerTest
{
	/// <summary>
	/// Modals are created as children of this backdrop. The constant is internal so that
	/// ForcedTutorialTests can build paths from it.
	/// </summary>
	internal const string Panel = "OverlayCanvas/ModalPanel(Clone)";
	const string Settings = Panel + "/SettingsModal(Clone)/BottomPanel/ScrollView/SettingsPanel/";
	const string MenuName = "GameCanvas/ScreenScroller/MainScreen/MainContents/UserInfo/Info/Name";

	public ModalTests()
	{
		StartMenu();
	}

	internal static void StartMenu()
	{
		GameManager first = GameManager.instance;
		EngineLoop.LoadScene("GeneratedMenu");
		// The wait requires a GameManager other than the one from before the load, so a manager
		// left over from an earlier scene or test cannot satisfy it.
		Assert.True(RunUntil(() => GameManager.instance != first && GameManager.instance.initialScreensDrawn && EngineLoop.FindExisting("InitScreen") == null));
	}

	static GameManager Gm => GameManager.instance;
	static ModalController Modals => ModalController.Instance();
	/// <summary>
	/// The null-conditional returns null for a missing object instead of throwing, so callers can
	/// wait for text to appear or check that it is gone.
	/// </summary>
	internal static string Shown(string path) => EngineLoop.FindExisting(path)?.GetComponent<Text>().text;
	/// <summary>
	/// The text is set directly on the InputField, not typed key by key.
	/// </summary>
	static void Type(string path, string text) => GameObject.Find(path).GetComponent<InputField>().text = text;

	internal static void Tap(string path)
	{
		GameObject.Find(path).GetComponent<Button>().onClick.Invoke();
		Frames(1);
	}

	internal static void OpenSettings() => Tap("GameCanvas/ScreenScroller/MainScreen/MainContents/UserInfo/Panel/SettingsButton (1)");

	internal static void PressBack()
	{
		// The escape key acts as the back button.
		Input.PressKey("escape");
		Frames(1);
	}

	static void SubmitName(string name)
	{
		Type(Panel + "/ChangeNameModal(Clone)/BottomPanel/InputField", name);
		// Counts the changename log lines before the tap, then waits for a new one, so a line left
		// by an earlier submit does not count.
		int replies = EngineLoop.Log.Count(l => l.StartsWith("AjaxRequest changename"));
		Tap(Panel + "/ChangeNameModal(Clone)/BottomPanel/OkButton");
		Assert.True(RunUntil(() => EngineLoop.Log.Count(l => l.StartsWith("AjaxRequest changename")) > replies));
	}

	[Fact]
	public void SettingsSwitchMusicAndSoundOffAndPickALanguage()
	{
		OpenSettings();
		Tap(Settings + "MusicButton");
		Tap(Settings + "SfxButton");

		Assert.Equal(0, PlayerPrefs.GetInt("Music"));
		// Turning music off also sets the main screen's audio source volume to 0.
		Assert.Equal(0f, GameObject.Find("MainScreen").transform.Find("Audio Source").GetComponent<AudioSource>().volume);
		Assert.Equal(0, PlayerPrefs.GetInt("Sfx"));
		Assert.Equal(Translation.GetText("settings-off"), Shown(Settings + "MusicButton/MusicEnabledText"));

		Tap(Settings + "LanguageButton");
		Tap(Panel + "/LanguageModal(Clone)/BottomPanel/ScrollView/LanguagesPanel/English");
		// The chosen language is saved in PlayerPrefs under this key.
		Assert.Equal("English", PlayerPrefs.GetString("ASDFLKJASFD2321-O3000zk"));
		Assert.Equal("English", Shown(Settings + "LanguageButton/LanguageSetText"));
		// Picking a language closes only the language modal, so settings stay open.
		Assert.Equal(1, Modals.ModalCount);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void ChangedNameIsKeptByTheServerAndShownOnTheMenu()
	{
		OpenSettings();
		Tap(Settings + "ChangeNameButton");
		SubmitName("Red Lions");

		Assert.Equal("Red Lions", Shown(MenuName));
		Assert.Equal(2, Gm.gameData.clubData.changeNameCounter);
		Assert.Equal(1, Modals.ModalCount);

		// After a reset and a new menu load, the name can only come from what the server kept.
		EngineLoop.Reset();
		StartMenu();
		Assert.Equal("Red Lions", Shown(MenuName));
	}

	[Fact]
	public void ProfileShowsTheClubItsSquadAndLineup()
	{
		Tap("GameCanvas/ScreenScroller/MainScreen/MainContents/UserInfo/Info/ProfileButton");
		Frames(2);

		string contents = Panel + "/PlayerProfileModal(Clone)/BottomPanel/ScrollView/ModalContents0(Clone)/";
		Assert.Equal("Club 1001", Shown(contents + "ClubName"));
		Assert.Equal("10", Shown(contents + "Players"));
		Assert.Equal("Keller", Shown(contents + "Lineup/playerbox0/Name"));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void TheNameGuardKeepsItsModalOpenAndAnEmptyNameChangesNothing()
	{
		// After the first tutorial win the club must pick a name before the modal closes.
		Gm.gameData.clubData.tutorialWins = 1;
		// tutorialWins 1 with changeNameCounter 0 puts the name guard in force, so the close
		// button leaves the modal open.
		Gm.gameData.clubData.changeNameCounter = 0;
		Modals.ShowChangeNameModal(null);
		Tap(Panel + "/ChangeNameModal(Clone)/TopPanel/ModalTopPanel/CloseButton");
		Assert.Equal(1, Modals.ModalCount);

		// A blank name shows the sensitive-words toast and leaves both the menu name and the modal
		// as they were.
		SubmitName(" ");
		Assert.Equal(Translation.GetText("sensitive-words"), Shown("ModalGeneralCanvas/ToastText"));
		Assert.Equal("Club 1001", Shown(MenuName));
		Assert.Equal(1, Modals.ModalCount);

		SubmitName("Red Lions");
		// A valid name closes the guarded modal. No other modal was open, so the count drops to 0.
		Assert.Equal(0, Modals.ModalCount);
	}

	[Fact]
	public void ACodeKeyAddsItsCreditsOnceAndAnUnknownOneAddsNothing()
	{
		string codeModal = Panel + "/CdkeyModal(Clone)/BottomPanel/";
		OpenSettings();
		Tap(Settings + "CdkeyButton");
		Type(codeModal + "InputField", "NOSUCHCODE");
		Tap(codeModal + "RedeemButton");
		// An unknown code gives the error toast and leaves the credits at 100.
		Assert.True(RunUntil(() => Shown("ModalGeneralCanvas/ToastText") == Translation.GetText("error-error")));
		Assert.Equal(100, Gm.gameData.clubData.credits);

		Type(codeModal + "InputField", "kickoff50");
		Tap(codeModal + "RedeemButton");
		// The top bar counts up to the new total.
		Assert.True(RunUntil(() => Shown("OverlayCanvas/TopBar2(Clone)/TopBarLayer2/TopBarCoinsText") == "150"));
		Assert.Equal(1, Modals.ModalCount);

		Tap(Settings + "CdkeyButton");
		Type(codeModal + "InputField", "KICKOFF50");
		Tap(codeModal + "RedeemButton");
		// The upper-case form of the code just redeemed gives the second success-0 reply; the
		// unknown code gave the first. The credits stay at 150.
		Assert.True(RunUntil(() => EngineLoop.Log.Count(l => l == "AjaxRequest cdkey -> {\"success\":0}") == 2));
		Assert.Equal(150, Gm.gameData.clubData.credits);
	}

	[Fact]
	public void ALinkCodeLetsAnotherDeviceTakeOverTheClub()
	{
		OpenSettings();
		Tap(Settings + "LinkDeviceButton");
		Tap(Panel + "/NewOrOldDeviceModal(Clone)/BottomPanel/OldDeviceButton");
		string codeText = Panel + "/LinkCodeModal(Clone)/BottomPanel/CodeText";
		Assert.True(RunUntil(() => !string.IsNullOrEmpty(Shown(codeText))));
		string code = Shown(codeText);

		// The other device: no prefs, so it starts as a new guest club.
		string firstDevice = Application.persistentDataPath;
		EngineLoop.Reset();
		// A reset with a fresh temporary persistentDataPath starts with no prefs, so the server
		// makes a new guest club, 1002.
		Application.persistentDataPath = Directory.CreateTempSubdirectory("game-tests-").FullName;
		StartMenu();
		Assert.Equal("Club 1002", Shown(MenuName));

		GameManager guest = Gm;
		OpenSettings();
		Tap(Settings + "LinkDeviceButton");
		Tap(Panel + "/NewOrOldDeviceModal(Clone)/BottomPanel/NewDeviceButton");
		Type(Panel + "/EnterLinkCodeModal(Clone)/BottomPanel/InputField", code);
		Tap(Panel + "/EnterLinkCodeModal(Clone)/BottomPanel/LinkButton");
		// Linking replaces the GameManager, so the test waits for a new instance with its screens
		// drawn.
		Assert.True(RunUntil(() => Gm != guest && Gm.initialScreensDrawn));

		// The saved club ID is now 1001, the first device's club.
		Assert.Equal("1001", PlayerPrefs.GetString("ASDFLKJASFD2321-S01zk"));
		Assert.Equal("Club 1001", Shown(MenuName));
		Directory.Delete(firstDevice, true);
	}

	[Fact]
	public void ModalsStackOnTheBackdropAndCloseByBackdropBackAndCloseButtons()
	{
		OpenSettings();
		Tap(Settings + "ChangeNameButton");
		SpriteRenderer backdrop = GameObject.Find(Panel).GetComponent<SpriteRenderer>();
		// The backdrop's sorting layer is "Modal2" with two modals stacked and "Modal" with one.
		Assert.Equal("Modal2", backdrop.sortingLayerName);

		// Tapping the backdrop closes only the top modal.
		Tap(Panel);
		Assert.Equal(1, Modals.ModalCount);
		Assert.Equal("Modal", backdrop.sortingLayerName);

		// The profile opens in place of the settings, and its back button returns to them.
		Tap("GameCanvas/ScreenScroller/MainScreen/MainContents/UserInfo/Info/ProfileButton");
		// The profile replaces settings rather than stacking on them.
		Assert.Null(EngineLoop.FindExisting(Panel + "/SettingsModal(Clone)"));
		Tap(Panel + "/PlayerProfileModal(Clone)/TopPanel/ModalTopPanel/BackButton");
		Assert.NotNull(EngineLoop.FindExisting(Panel + "/SettingsModal(Clone)"));

		Tap(Panel + "/SettingsModal(Clone)/TopPanel/ModalTopPanel/CloseButton");
		Assert.Equal(0, Modals.ModalCount);
		// Once the last modal closes, the backdrop object is removed too.
		Assert.Null(EngineLoop.FindExisting(Panel));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void BackClosesTheModalsAndWithNoneOpenAsksToExit()
	{
		OpenSettings();
		Tap(Settings + "ChangeNameButton");
		PressBack();
		// One back press closes both open modals at once and shows no exit prompt.
		Assert.Equal(0, Modals.ModalCount);
		Assert.Null(EngineLoop.FindExisting("InfoBoxCanvas/InfoBox"));

		// Back with no modal open shows the exit question, and the next back hides it. A fourth
		// back reopens it, and Button1 quits.
		PressBack();
		Assert.Equal(Translation.GetText("exit-question"), Shown("InfoBoxCanvas/InfoBox/Title"));
		PressBack();
		Assert.Null(EngineLoop.FindExisting("InfoBoxCanvas/InfoBox"));

		PressBack();
		Tap("InfoBoxCanvas/InfoBox/Button1");
		Assert.Contains("[engine] Quit", EngineLoop.Log);
	}

	[Fact]
	public void TheOtherMenuModalsOpenAndClose()
	{
		Tap("GameCanvas/ScreenScroller/MainScreen/Panel/ArenaInfo/ArenaImageTemplate");
		// The arenas modal names arena 1, and tapping the backdrop closes it.
		Assert.Equal(Util.GetArenaName(1), Shown(Panel + "/ArenasModal(Clone)/BottomPanel/ScrollView/ArenasPanel/ArenaName"));
		Tap(Panel);

		Tap("TrainingMatchButton");
		// No on the training confirmation closes it without starting a match.
		Tap(Panel + "/GenericModal(Clone)/BottomPanel/NoButton");
		Assert.Equal(0, Modals.ModalCount);

		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void ToastsShowTheirMessageAndHideAgain()
	{
		Gm.ShowToast("hello", false);
		Gm.ShowTopToast("well done", "achievement");
		Assert.Equal("hello", Shown("GeneralCanvas/ToastText"));
		Assert.Equal("well done", EngineLoop.FindExisting("GeneralCanvas/TopToastPanel").GetComponentInChildren<Text>().text);
		Assert.NotNull(EngineLoop.FindExisting("GeneralCanvas/TopToastPanel/TopToastImage"));

		// After 100 frames both toasts have hidden.
		Frames(100);
		Assert.Null(EngineLoop.FindExisting("GeneralCanvas/ToastText"));
		Assert.Null(EngineLoop.FindExisting("GeneralCanvas/TopToastPanel"));
	}

	[Fact]
	public void PauseDisconnectsAndResumeReconnects()
	{
		System.Func<int> connects = () => EngineLoop.Log.Count(l => l.StartsWith("SocketClient: connected"));
		Assert.True(RunUntil(() => connects() == 1));
		EngineLoop.Broadcast("OnApplicationPause", true);
		EngineLoop.Broadcast("OnApplicationPause", false);
		// Pausing and then resuming gives a second connection.
		Assert.True(RunUntil(() => connects() == 2));
	}
}

// A club the server sends back to the tutorial: the info box's only button starts the tutorial match, and no
// modal closes meanwhile.
public class ForcedTutorialTests : ServerTest
{
	/// <summary>
	/// The base gets a JObject setting clubData.forceTutorial to 1 for the backend.
	/// </summary>
	public ForcedTutorialTests() : base(new Newtonsoft.Json.Linq.JObject { ["clubData"] = new Newtonsoft.Json.Linq.JObject { ["forceTutorial"] = 1 } }) { }

	[Fact]
	public void TheTutorialPromptStaysAndNoModalCloses()
	{
		ModalTests.StartMenu();
		Assert.Equal(Translation.GetText("tutorial-popup-text"), ModalTests.Shown("InfoBoxCanvas/InfoBox/Text"));
		ModalTests.OpenSettings();
		ModalTests.Tap(ModalTests.Panel + "/SettingsModal(Clone)/TopPanel/ModalTopPanel/CloseButton");
		ModalTests.PressBack();
		// Neither the close button nor back closes the modal, so the count stays at 1.
		Assert.Equal(1, ModalController.Instance().ModalCount);
		// Button0 requests the Match scene.
		ModalTests.Tap("InfoBoxCanvas/InfoBox/Button0");
		Assert.Contains("[engine] scene requested: Match", EngineLoop.Log);
	}
}
