using UnityEngine;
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
	}

	public override void Dispose()
	{
		server.Stop();
		base.Dispose();
	}

	static string Shown(string path) => GameObject.Find(path).GetComponent<Text>().text;

	static void Tap(string path) => GameObject.Find(path).GetComponent<Button>().onClick.Invoke();

	[Fact]
	public void ATrainingMatchStartedFromTheMenuBuildsTheMatchScene()
	{
		EngineLoop.LoadScene("GeneratedMenu");
		Assert.True(RunUntil(() => GameManager.instance != null && GameManager.instance.initialScreensDrawn && EngineLoop.FindExisting("InitScreen") == null));
		Tap("TrainingMatchButton");
		Tap("OverlayCanvas/ModalPanel(Clone)/GenericModal(Clone)/BottomPanel/YesButton");
		Assert.True(RunUntil(() => EngineLoop.FindExisting("PitchHolder") != null));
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
}
