// The backend stand-in's matches. The realtime cloud's room forwards two web RPCs: "matchstart" (the club
// plays this match in this room: kept for a rejoin) and "matchresult" (the match's result: recorded once,
// the club's record and rewards applied, the rewards answered). The client's "matchEndData", after the
// end screen, gets the club's data as the result left it. The last match is handed to the client once,
// with the next club data.
using System;
using System.Collections.Specialized;
using Newtonsoft.Json.Linq;

public partial class BackendServer
{
	// Wins that complete the tutorial.
	const int TutorialWinsNeeded = 2;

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
		return new JObject {
			["clubData"] = gd["clubData"], ["clanData"] = gd["clanData"], ["challengeData"] = gd["challengeData"],
			["donationMessageData"] = gd["donationMessageData"], ["activeDirectFriendlyRequest"] = gd["activeDirectFriendlyRequest"]
		}.ToString(Newtonsoft.Json.Formatting.None);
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
