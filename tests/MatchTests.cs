using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

// The match as the program starts it from the menu, against the backend stand-in.
public class MatchTests : EngineTest
{
	readonly BackendServer server = new BackendServer();

	public MatchTests()
	{
		server.Start(0);
		AjaxRequest.serverUrl = server.BaseUrl;
		Photon.Realtime.LoadBalancingClient.WebServiceUrl = server.BaseUrl;
	}

	public override void Dispose()
	{
		server.Stop();
		base.Dispose();
	}

	static string Shown(string path) => GameObject.Find(path).GetComponent<Text>().text;

	static void Tap(string path) => GameObject.Find(path).GetComponent<Button>().onClick.Invoke();

	static bool MenuShown() => GameManager.instance != null && GameManager.instance.initialScreensDrawn && EngineLoop.FindExisting("InitScreen") == null;

	static void StartTrainingMatch()
	{
		EngineLoop.LoadScene("GeneratedMenu");
		Assert.True(RunUntil(MenuShown));
		Tap("TrainingMatchButton");
		Tap("OverlayCanvas/ModalPanel(Clone)/GenericModal(Clone)/BottomPanel/YesButton");
		Assert.True(RunUntil(() => EngineLoop.FindExisting("PitchHolder") != null));
	}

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

		// No one touches the controls: the engine plays both sides, in half-second frames.
		for (int i = 0; i < 1500 && EngineLoop.FindExisting("MatchCanvas/MatchEndScreen(Clone)") == null; i++)
		{
			EngineLoop.Step(0.5f);
			System.Threading.Thread.Sleep(1);
		}
		Assert.True(RunUntil(() => EngineLoop.FindExisting("MatchCanvas/MatchEndScreen(Clone)") != null));
		MatchLeagueOrFriendlyData mp = GameManager.instance.gameData.mpData;
		string home = Shown("MatchCanvas/MatchHeader/HomeScore"), away = Shown("MatchCanvas/MatchHeader/AwayScore");
		Assert.Equal("0:00", Shown("MatchCanvas/MatchHeader/Time"));
		Assert.Equal(home, Shown("MatchCanvas/MatchEndScreen(Clone)/HomePanel/HomeScore"));
		Assert.Equal(away, Shown("MatchCanvas/MatchEndScreen(Clone)/AwayPanel/AwayScore"));
		Assert.Equal(home + "-" + away, mp.finalHomeScore + "-" + mp.finalAwayScore);

		Tap("MatchCanvas/MatchEndScreen(Clone)/BottomPanel/ContinueButton");
		// The menu is drawn again, from the club's data as the server keeps it after the match: the match
		// counted, its result recorded.
		Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "GeneratedMenu" && EngineLoop.FindExisting("OverlayCanvas/TopBar2(Clone)") != null && MenuShown()));
		Assert.NotSame(mp, GameManager.instance.gameData.mpData);
		Assert.Equal(1, GameManager.instance.gameData.clubData.matchesPlayed);
		Assert.Equal("0", GameManager.instance.gameData.clubData.roomID);
		Assert.Equal(home + "-" + away, GameManager.instance.gameData.mpData.finalHomeScore + "-" + GameManager.instance.gameData.mpData.finalAwayScore);
		Assert.Empty(EngineLoop.Exceptions);
	}
}
