using System;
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
		Menu();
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
		// The new menu scene's squad screen has its cards.
		Assert.NotNull(EngineLoop.FindExisting("squad107"));
		Assert.Empty(EngineLoop.Exceptions);
	}

	// The user aims his side's shots with a straight swipe and dives his keeper straight up (never the wrong
	// way); the engine plays the rest. In tenth-second frames, until the condition holds.
	static void PlayWell(Func<bool> until)
	{
		for (int i = 0; i < 6000 && !until(); i++)
		{
			EngineLoop.Step(0.1f);
			Program.Pointer("press KeeperSwipe 0 0");
			Program.Pointer("release KeeperSwipe 0 3");
			Program.Pointer("press PitchSwipe 0 0");
			Program.Pointer("release PitchSwipe 0 2.4");
		}
		Assert.True(until());
	}

	[Fact]
	public void TheTutorialsTwoStagesArePlayedInOneRunAndCompleteIt()
	{
		// A new club (the server on seed-tutorial.json) starts the tutorial, as its starter pack's last card does.
		BackendServer tutorial = new BackendServer("seed-tutorial.json");
		tutorial.Start(0);
		AjaxRequest.serverUrl = Photon.Realtime.LoadBalancingClient.WebServiceUrl = tutorial.BaseUrl;
		EngineLoop.LoadScene("GeneratedMenu");
		Assert.True(RunUntil(() => GameManager.instance != null && GameManager.instance.openPackScreenTemp != null));
		GameObject.Find("Multiplayer").GetComponent<PhotonMultiplayer>().StartTutorialGame(0, 0);
		string end = "MatchCanvas/EndTutorialStageScreen(Clone)";
		GameObject stage = null;
		foreach (string progress in new[] { "1 / 2", "2 / 2" })
		{
			Assert.True(RunUntil(() => EngineLoop.FindExisting("PitchHolder") != null && EngineLoop.FindExisting("PitchHolder") != stage));
			stage = EngineLoop.FindExisting("PitchHolder");
			Frames(1);
			Assert.True(GameManager.instance.gameData.mpData.isInteractiveTutorial);
			PlayWell(() => EngineLoop.FindExisting(end) != null);
			Assert.Equal(progress, Shown(end + "/TutorialProgressBar/Tutorial-ProgressText"));
			Tap(end + "/ContinueButton");
		}
		Assert.Equal("Tutorial complete!", Shown(end + "/MainText"));
		Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "GeneratedMenu" && MenuShown()));
		Assert.Equal(1, GameManager.instance.gameData.clubData.tutorialComplete);
		Assert.Empty(EngineLoop.Exceptions);
		tutorial.Stop();
	}

	[Fact]
	public void AMatchLeftInTheBackgroundIsRejoinedThroughTheMenuAndGoesOnFromItsScoreAndClock()
	{
		StartTrainingMatch();
		Func<string> score = () => Shown("MatchCanvas/MatchHeader/HomeScore") + "-" + Shown("MatchCanvas/MatchHeader/AwayScore");
		string clock = "MatchCanvas/MatchHeader/Time";
		PlayWell(() => score() != "0-0");
		Frames(30);
		string scored = score(), time = Shown(clock);
		GameObject.Find("Multiplayer").SendMessage("OnApplicationPause", true);
		Frames(5);
		GameObject.Find("Multiplayer").SendMessage("OnApplicationPause", false);

		Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "GeneratedMenu"));
		Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "Match" && EngineLoop.FindExisting("PitchHolder") != null));
		MatchLeagueOrFriendlyData mp = GameManager.instance.gameData.mpData;
		Assert.True(mp.isRejoining && mp.isTraining);
		// The room's commands played again: the score and the clock (to its second, a frame on) go on.
		Frames(1);
		Assert.Equal(scored, score());
		Assert.InRange(Seconds(Shown(clock)), Seconds(time) - 1, Seconds(time));
		Frames(30);
		Assert.Empty(EngineLoop.Exceptions);
	}

	static int Seconds(string clock) => int.Parse(clock.Split(':')[0]) * 60 + int.Parse(clock.Split(':')[1]);
}
