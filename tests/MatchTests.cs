using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

// The match as the program starts it from the menu, against the backend stand-in.
public partial class MatchTests : ServerTest
{

	static string Shown(string path) => GameObject.Find(path).GetComponent<Text>().text;

	static void Tap(string path) => GameObject.Find(path).GetComponent<Button>().onClick.Invoke();

	static bool MenuShown() => GameManager.instance != null && GameManager.instance.initialScreensDrawn && EngineLoop.FindExisting("InitScreen") == null;

	// No one touches the controls: the engine plays both sides, in half-second frames, until path shows.
	static void PlayUntilShown(string path)
	{
		for (int i = 0; i < 1500 && EngineLoop.FindExisting(path) == null; i++)
		{
			EngineLoop.Step(0.5f);
			System.Threading.Thread.Sleep(1);
		}
		Assert.True(RunUntil(() => EngineLoop.FindExisting(path) != null));
	}

	// From the menu, the taps that start a match; until the match scene is there.
	static void StartMatch(params string[] taps)
	{
		EngineLoop.LoadScene("GeneratedMenu");
		Assert.True(RunUntil(MenuShown));
		foreach (string tap in taps) Tap(tap);
		Assert.True(RunUntil(() => EngineLoop.FindExisting("PitchHolder") != null));
	}

	static void StartTrainingMatch() => StartMatch("TrainingMatchButton", "OverlayCanvas/ModalPanel(Clone)/GenericModal(Clone)/BottomPanel/YesButton");

	[Fact]
	public void ATrainingMatchStartedFromTheMenuBuildsTheMatchScene()
	{
		StartTrainingMatch();
		Frames(30);

		MatchLeagueOrFriendlyData mp = GameManager.instance.gameData.mpData;
		Assert.True(mp.isTraining && mp.isHome);
		Assert.Equal("Club 1001", mp.GetHomeClubData().clubName);
		Assert.NotEqual(mp.GetHomeClubData().kitID, mp.GetAwayClubData().kitID);
		Assert.NotNull(EngineLoop.FindExisting("PitchHolder/KeeperSprite1"));
		Assert.NotNull(EngineLoop.FindExisting("PitchHolder/PitchPlayer2Sprite4"));
		Assert.Equal("3:00", Shown("MatchCanvas/MatchHeader/Time"));
		Assert.Equal("0", Shown("MatchCanvas/MatchHeader/HomeScore"));
		Assert.Equal(3, GameObject.Find("MatchCanvas/HomeMatchSlots/PlayerCardBar/ChangeTacticsButton").GetComponent<MatchTacticsController>().remainingTactics);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void ATrainingMatchPlaysToItsEndAndTheMenuComesBackWithTheResult()
	{
		StartTrainingMatch();

		PlayUntilShown("MatchCanvas/MatchEndScreen(Clone)");
		MatchLeagueOrFriendlyData mp = GameManager.instance.gameData.mpData;
		string home = Shown("MatchCanvas/MatchHeader/HomeScore"), away = Shown("MatchCanvas/MatchHeader/AwayScore");
		Assert.Equal(home, Shown("MatchCanvas/MatchEndScreen(Clone)/HomePanel/HomeScore"));
		Assert.Equal(away, Shown("MatchCanvas/MatchEndScreen(Clone)/AwayPanel/AwayScore"));
		Assert.Equal(home + "-" + away, mp.finalHomeScore + "-" + mp.finalAwayScore);

		Tap("MatchCanvas/MatchEndScreen(Clone)/BottomPanel/ContinueButton");
		// The menu is drawn again, from the club's data as the server keeps it after the match: the match
		// counted, its result recorded.
		Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "GeneratedMenu" && GameManager.instance.gameData.mpData != mp && MenuShown()));
		Assert.Equal(1, GameManager.instance.gameData.clubData.matchesPlayed);
		Assert.Equal("0", GameManager.instance.gameData.clubData.roomID);
		Assert.Equal(home + "-" + away, GameManager.instance.gameData.mpData.finalHomeScore + "-" + GameManager.instance.gameData.mpData.finalAwayScore);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void TheTutorialRedoneFromTheSettingsEndsOnTheStageScreenAndReturnsToTheMenu()
	{
		StartMatch("GameCanvas/ScreenScroller/MainScreen/MainContents/UserInfo/Panel/SettingsButton (1)",
			"OverlayCanvas/ModalPanel(Clone)/SettingsModal(Clone)/BottomPanel/ScrollView/SettingsPanel/RedoTutorialButton");
		Assert.True(GameManager.instance.gameData.mpData.isInteractiveTutorial);

		PlayUntilShown("MatchCanvas/EndTutorialStageScreen(Clone)");
		string progress = Shown("MatchCanvas/EndTutorialStageScreen(Clone)/TutorialProgressBar/Tutorial-ProgressText");
		GameData played = GameManager.instance.gameData;
		Tap("MatchCanvas/EndTutorialStageScreen(Clone)/ContinueButton");
		Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "GeneratedMenu" && GameManager.instance.gameData != played && MenuShown()));
		Assert.Equal(6, GameManager.instance.gameData.clubData.tutorialStage);
		Assert.Equal(GameManager.instance.gameData.clubData.tutorialWins + " / 2", progress);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void AMatchLeftInTheBackgroundIsRejoinedThroughTheMenu()
	{
		StartTrainingMatch();
		Frames(60);
		GameObject.Find("Multiplayer").SendMessage("OnApplicationPause", true);
		Frames(5);
		GameObject.Find("Multiplayer").SendMessage("OnApplicationPause", false);

		Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "GeneratedMenu"));
		Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "Match" && EngineLoop.FindExisting("PitchHolder") != null));
		MatchLeagueOrFriendlyData mp = GameManager.instance.gameData.mpData;
		Assert.True(mp.isRejoining && mp.isTraining);
		Frames(30);
		Assert.Empty(EngineLoop.Exceptions);
	}
}
