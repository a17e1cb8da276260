// The backend stand-in's matches. The realtime cloud's room forwards two web RPCs: "matchstart" (the club
// plays this match in this room: kept for a rejoin) and "matchresult" (the match's result: recorded once,
// the club's record and rewards applied, the rewards answered). The client's "matchEndData", after the
// end screen, gets the club's data as the result left it. The last match is handed to the client once,
// with the next club data. The cloud's matchmaking asks "matchopponent" whom a ranked match is played against.
using System;
using System.Collections.Specialized;
using System.Linq;
using Newtonsoft.Json.Linq;

public partial class BackendServer
{
	// Wins that complete the tutorial.
	const int TutorialWinsNeeded = 2;

	// A ladder match: trophies won or lost, the cash a win earns per arena level; an opponent is near
	// within OpponentTrophies; the client's arenas are TrophiesPerArena apart, MaxArena at most.
	const int LadderWinTrophies = 30, LadderLossTrophies = 20, LadderCashPerArena = 100, OpponentTrophies = 200;
	const int TrophiesPerArena = 400, MaxArena = 10;
	int nextMadeUpClub = 1;

	static int Arena(int gamePoints)
	{
		return Math.Min(MaxArena, 1 + Math.Max(0, gamePoints) / TrophiesPerArena);
	}

	// The club the engine plays: in a tournament the club's opponent in its current round; in a ladder
	// match another club the server holds, the nearest the club's trophies, else one made from the seed.
	string MatchOpponent(Club club, NameValueCollection f)
	{
		JObject opponent;
		if (f["tournament"] == "1") {
			opponent = TournamentOpponent(club);
		} else {
			int points = (int)ClubData(club)["gamePoints"];
			Func<Club, int> gap = c => Math.Abs((int)ClubData(c)["gamePoints"] - points);
			Club near = byCustomer.Values.Where(c => c != club && gap(c) <= OpponentTrophies).OrderBy(gap).FirstOrDefault();
			opponent = near != null ? ClubData(near) : MadeUpClub(points);
		}
		return opponent == null ? "{}" : new JObject { ["clubName"] = opponent["clubName"], ["gamePoints"] = opponent["gamePoints"] }.ToString(Newtonsoft.Json.Formatting.None);
	}

	// A club made from the seed's, numbered below the customers.
	JObject MadeUpClub(int gamePoints)
	{
		string name = ((string)seed["gameData"]["clubData"]["clubName"]).Replace("{cid}", (nextMadeUpClub++).ToString());
		return new JObject { ["clubName"] = name, ["gamePoints"] = gamePoints };
	}

	// A ladder match: trophies up on a win, down on a loss (not below 0); the user's goals count towards
	// the goal pack while it collects them (after its day's wait, up to 20); a win earns cash by the arena
	// and a pack of the arena's level (bronze in arenas 1-2 ... diamond in 9-10) into the first empty
	// slot, none when all four hold one.
	void LadderResult(JObject cd, bool won, int scored, JObject rewards)
	{
		int points = (int)cd["gamePoints"], arena = Arena(points);
		rewards["gamePointsWon"] = won ? LadderWinTrophies : -Math.Min(LadderLossTrophies, points);
		cd["gamePoints"] = points + (int)rewards["gamePointsWon"];
		if ((int)cd["goalPackDate"] + 86400 <= Now()) {
			cd["goalPackLevel"] = Math.Min(20, (int)cd["goalPackLevel"] + scored);
		}
		if (!won) {
			return;
		}
		rewards["cashWon"] = LadderCashPerArena * arena;
		cd["cash"] = (int)cd["cash"] + (int)rewards["cashWon"];
		int slot = Enumerable.Range(1, 4).FirstOrDefault(s => (int)cd["slot" + s + "PackLevel"] == 0);
		if (slot > 0) {
			rewards["packLevelWon"] = 2 + (arena + 1) / 2;
			rewards["packSlot"] = slot;
			cd["slot" + slot + "PackLevel"] = rewards["packLevelWon"];
			cd["slot" + slot + "PackArena"] = arena;
			cd["slot" + slot + "PackDate"] = 0;
		}
	}

	string MatchStart(Club club, NameValueCollection f)
	{
		if (string.IsNullOrEmpty(f["room"])) {
			return "{}";
		}
		ClubData(club)["roomID"] = f["room"];
		club.GameData["mpData"] = JObject.Parse(f["match"]);
		FriendlyStarted(club, f["room"]);
		return "{}";
	}

	// Only the result of the match the club is playing in that room counts. Training earns nothing; a
	// tutorial win counts towards the tutorial; a friendly wins or loses the stake; every match but
	// training counts in the club's record (wins, streaks, clean sheets).
	string MatchResult(Club club, NameValueCollection f)
	{
		JObject cd = ClubData(club);
		if (string.IsNullOrEmpty(f["room"]) || (string)cd["roomID"] != f["room"]) {
			return "{}";
		}
		JObject match = JObject.Parse(f["match"]);
		bool isHome = (bool)match["isHome"];
		int scored = (int)match[isHome ? "finalHomeScore" : "finalAwayScore"];
		int conceded = (int)match[isHome ? "finalAwayScore" : "finalHomeScore"];
		bool won = (int)match["result"] == 0;
		JObject rewards = new JObject { ["cashWon"] = 0, ["creditsWon"] = 0, ["gamePointsWon"] = 0, ["packLevelWon"] = 0, ["packSlot"] = 0 };
		cd["roomID"] = "0";
		cd["matchesPlayed"] = (int)cd["matchesPlayed"] + 1;
		// A tournament match advances its winner; a ranked (ladder) match earns trophies and rewards.
		if ((bool)match["isTournament"]) {
			TournamentResult(club, won);
		} else if (!(bool)match["isTraining"] && !(bool)match["isInteractiveTutorial"] && !(bool)match["isFriendly"]) {
			LadderResult(cd, won, scored, rewards);
		}
		if (!(bool)match["isTraining"]) {
			cd["wins"] = (int)cd["wins"] + (won ? 1 : 0);
			cd["consecutiveWin"] = won ? (int)cd["consecutiveWin"] + 1 : 0;
			cd["winsThreeGoal"] = (int)cd["winsThreeGoal"] + (won && scored >= 3 ? 1 : 0);
			cd["consecutiveWinsThreeGoal"] = won && scored >= 3 ? (int)cd["consecutiveWinsThreeGoal"] + 1 : 0;
			cd["cleanSheets"] = (int)cd["cleanSheets"] + (conceded == 0 ? 1 : 0);
			cd["consecutiveCleanSheets"] = conceded == 0 ? (int)cd["consecutiveCleanSheets"] + 1 : 0;
		}
		if ((bool)match["isInteractiveTutorial"]) {
			cd["tutorialStage"] = (int)cd["tutorialStage"] + 1;
			cd["tutorialWins"] = (int)cd["tutorialWins"] + (won ? 1 : 0);
			cd["tutorialComplete"] = (int)cd["tutorialWins"] >= TutorialWinsNeeded ? 1 : 0;
			rewards["tutorialWins"] = cd["tutorialWins"];
			rewards["tutorialComplete"] = cd["tutorialComplete"];
		}
		if ((bool)match["isFriendly"]) {
			int stake = Math.Min((int?)club.GameData["mpData"]["stake"] ?? 0, (int)cd["credits"]);
			rewards["creditsWon"] = won ? stake : -stake;
			cd["credits"] = (int)cd["credits"] + (int)rewards["creditsWon"];
		}
		match.Merge(rewards);
		club.GameData["mpData"] = match;
		return rewards.ToString(Newtonsoft.Json.Formatting.None);
	}

	string MatchEndData(Club club)
	{
		JObject gd = club.GameData;
		JObject reply = new JObject {
			["clubData"] = gd["clubData"], ["clanData"] = gd["clanData"], ["challengeData"] = gd["challengeData"],
			["donationMessageData"] = gd["donationMessageData"], ["activeDirectFriendlyRequest"] = gd["activeDirectFriendlyRequest"]
		};
		// While the club plays in a tournament, its draw as the match left it.
		JObject tournament = TournamentData(club);
		if (tournament != null) {
			reply["tournamentData"] = tournament;
		}
		return reply.ToString(Newtonsoft.Json.Formatting.None);
	}

	// The rewards of the last match go to the client once (the club data that carries them is made first).
	void MatchDelivered(Club club)
	{
		JObject match = club.GameData["mpData"] as JObject;
		foreach (string reward in new[] { "cashWon", "creditsWon", "gamePointsWon", "packLevelWon", "packSlot" }) {
			if (match != null && match[reward] != null) {
				match[reward] = 0;
			}
		}
	}
}
