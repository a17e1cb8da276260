using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

// Ranked matches: a ladder match from the main screen's play button, a tournament's round from the squad
// screen's Join button (scene buttons: they call the Multiplayer object's script). The server computes
// what the result earns.
public partial class MatchTests
{
	const string EndScreen = "MatchCanvas/MatchEndScreen(Clone)/";
	const string Tree = "GameCanvas/ScreenScroller/ChallengeScreen/Tournaments/";

	static ClubData Club => GameManager.instance.gameData.clubData;

	static string ShownAll(string path) => string.Join(" | ", GameObject.Find(path).GetComponentsInChildren<Text>().Select(t => t.text));

	static void Menu()
	{
		EngineLoop.LoadScene("GeneratedMenu");
		Assert.True(RunUntil(MenuShown));
	}

	// From the tournaments screen, into the tournament of the third type (its squad rules let the lineup play).
	static void EnterTournament()
	{
		Tap("GameCanvas/ScreenScroller/MainScreen/Panel/TournamentsButton");
		Assert.True(RunUntil(() => EngineLoop.FindExisting(Tree + "TournamentList/TournamentRow3/EnterButton") != null));
		Tap(Tree + "TournamentList/TournamentRow3/EnterButton");
		Assert.True(RunUntil(() => EngineLoop.FindExisting("TacticsPitchTemplate/Join") != null));
	}

	// The match the scene button's call started.
	static MatchLeagueOrFriendlyData StartRankedMatch(string method)
	{
		GameObject.Find("Multiplayer").SendMessage(method);
		Assert.True(RunUntil(() => EngineLoop.FindExisting("PitchHolder") != null));
		Frames(5);
		return GameManager.instance.gameData.mpData;
	}

	// The clock runs out a second from now with these goals: the end screen.
	static void EndWith(int home, int away)
	{
		cMatch match = GameObject.Find("PitchHolder").GetComponent<SeController>().GetMatch();
		match.matchStats.teams["home"].score = home;
		match.matchStats.teams["away"].score = away;
		match.clock = 1f;
		PlayUntilShown(EndScreen + "BottomPanel/ContinueButton");
	}

	static void BackInTheMenu(MatchLeagueOrFriendlyData played)
	{
		Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "GeneratedMenu" && GameManager.instance.gameData.mpData != played && MenuShown()));
	}

	// A ladder match (the user's club at home) won 2-0, and the end screen's continue back to the menu.
	static void LadderMatchWon()
	{
		MatchLeagueOrFriendlyData mp = StartRankedMatch("StartLadderGame");
		EndWith(2, 0);
		Tap(EndScreen + "BottomPanel/ContinueButton");
		BackInTheMenu(mp);
	}

	[Fact]
	public void ALadderMatchWonShowsTheTrophiesAndRewardsTheServerGaveAndTheMenuHasThem()
	{
		Menu();
		MatchLeagueOrFriendlyData mp = StartRankedMatch("StartLadderGame");
		Assert.False(mp.isTraining || mp.isTournament || mp.isFriendly);
		// The server holds no other club: the engine plays one made from the seed.
		Assert.Equal("Club 1", mp.GetAwayClubData().clubName);

		EndWith(2, 0);
		Assert.Equal("Club 1", Shown(EndScreen + "AwayPanel/AwayName"));
		Assert.Equal("+30", Shown(EndScreen + "TrophiesPanel/TrophiesText"));
		Assert.Equal("+100", Shown(EndScreen + "RewardPanel/CashWonPanel/CashWonText"));
		Assert.Equal("Bronze", Shown(EndScreen + "RewardPanel/PackWon/PackText"));

		Tap(EndScreen + "BottomPanel/ContinueButton");
		BackInTheMenu(mp);
		Assert.Equal("30", Shown("GameCanvas/ScreenScroller/MainScreen/MainContents/UserInfo/Info/TrophyPanel/TrophyPoints"));
		Assert.Equal("5,100", Shown("OverlayCanvas/TopBar2(Clone)/TopBarLayer2/TopBarCashText"));
		// The goals fly to the goal pack, whose bar the server has moved on.
		Assert.True(RunUntil(() => EngineLoop.FindExisting("ArenaImageTemplate/GoalTextToast") != null));
		Assert.Equal("+" + mp.finalHomeScore, Shown("ArenaImageTemplate/GoalTextToast"));
		Assert.Equal(mp.finalHomeScore, Club.goalPackLevel);
		// The bronze pack flies into the third slot, the first that was empty.
		Assert.True(RunUntil(() => EngineLoop.FindExisting("packAnimObj") != null));
		Assert.Equal(3, Club.slot3PackLevel);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void ALadderMatchLostAtNoTrophiesLeavesNoneAndEarnsNothing()
	{
		Menu();
		MatchLeagueOrFriendlyData mp = StartRankedMatch("StartLadderGame");
		EndWith(0, 2);
		Assert.Equal("0", Shown(EndScreen + "TrophiesPanel/TrophiesText"));
		Assert.Null(EngineLoop.FindExisting(EndScreen + "RewardPanel/PackWon"));

		Tap(EndScreen + "BottomPanel/ContinueButton");
		BackInTheMenu(mp);
		Assert.Equal(0, Club.gamePoints);
		Assert.Equal(5000, Club.cash);
		Assert.Equal(0, Club.slot3PackLevel);
	}

	[Fact]
	public void ALadderMatchWonWithEverySlotFullWinsNoPack()
	{
		Menu();
		LadderMatchWon();
		LadderMatchWon();
		Assert.Equal(3, Club.slot4PackLevel);

		StartRankedMatch("StartLadderGame");
		EndWith(2, 0);
		Assert.Equal("No pack this time", Shown(EndScreen + "RewardPanel/PackWon/PackText"));
		Assert.Equal(0, GameManager.instance.gameData.mpData.packSlot);
	}

	[Fact]
	public void ATournamentRoundFromJoinContinuesByItselfAndTheTreeShowsTheClubThrough()
	{
		Menu();
		EnterTournament();
		MatchLeagueOrFriendlyData mp = StartRankedMatch("StartTournamentGame");
		Assert.True(mp.isTournament);
		// The draw was filled with made-up clubs; the first round pairs the club with the next one.
		Assert.Equal("Club 1", mp.GetAwayClubData().clubName);
		EndWith(2, 0);
		Assert.Null(EngineLoop.FindExisting(EndScreen + "TrophiesPanel"));
		int replies = EngineLoop.Log.Count(l => l.StartsWith("AjaxRequest gettournaments"));

		// No tap: the end screen continues after its countdown. The tree is drawn again when the
		// server's tournaments come.
		BackInTheMenu(mp);
		Assert.True(RunUntil(() => EngineLoop.Log.Count(l => l.StartsWith("AjaxRequest gettournaments")) > replies));
		Assert.Equal("Club 1001 | 1 | Club 1 | 0 | Club 2 | 0 | Club 3 | 0 | Club 4 | 0 | Club 5 | 0 | Club 6 | 0 | Club 7 | 0",
			ShownAll(Tree + "TournamentTree/Draw"));
		Assert.NotNull(EngineLoop.FindExisting(Tree + "WinnerBox"));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void ATournamentRoundLostEndsTheClubsRun()
	{
		Menu();
		EnterTournament();
		MatchLeagueOrFriendlyData mp = StartRankedMatch("StartTournamentGame");
		EndWith(0, 2);
		BackInTheMenu(mp);
		Assert.Equal(0, Club.tournamentID);
		// Out of the tournament, the club may enter another.
		Assert.True(RunUntil(() => EngineLoop.FindExisting(Tree + "TournamentList/TournamentRow3/EnterButton") != null));
	}
}
