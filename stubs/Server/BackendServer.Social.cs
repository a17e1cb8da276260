// Stands in for the game's backend server, its social side: achievements, leaderboards, direct
// friendlies (delivered to the other club's socket), clans, tournaments and the FAQ.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class BackendServer
{
	// The tier of each achievement type (1..30) in its chain; the reward goes up with the tier.
	static readonly int[] achievementTier = { 1, 1, 2, 3, 1, 2, 3, 1, 2, 3, 1, 1, 2, 1, 1, 1, 2, 3, 1, 2, 3, 1, 2, 3, 1, 2, 3, 1, 2, 3 };
	static readonly int[] tierCredits = { 10, 20, 50 };
	static readonly int[] tierManagerPoints = { 50, 100, 200 };
	const int ClanSize = 50;
	const int LeaderboardSize = 50;
	const int ClanLeader = 1, ClanMember = 2;

	// The tournaments on offer: the arena they are played in and their squad rules.
	static readonly JArray tournamentTypes = JArray.Parse(@"[
		{""typeID"":1,""ArenaLevel"":1,""ruleArenaLevel"":1,""ruleCountry"":"""",""ruleCardType"":0,""rulePosition"":0,""ruleMaxLegend"":0,""ruleMaxElite"":0,""ruleMaxSuperb"":-1,""ruleMaxStandard"":-1},
		{""typeID"":2,""ArenaLevel"":2,""ruleArenaLevel"":0,""ruleCountry"":""ENG"",""ruleCardType"":0,""rulePosition"":0,""ruleMaxLegend"":-1,""ruleMaxElite"":-1,""ruleMaxSuperb"":-1,""ruleMaxStandard"":-1},
		{""typeID"":3,""ArenaLevel"":3,""ruleArenaLevel"":0,""ruleCountry"":"""",""ruleCardType"":0,""rulePosition"":0,""ruleMaxLegend"":-1,""ruleMaxElite"":-1,""ruleMaxSuperb"":1,""ruleMaxStandard"":-1}]");

	static readonly JObject faq = JObject.Parse(@"{
		""catTitle"":[""Matches"",""Cards"",""Clubs""],
		""catCnt"":[2,2,2],
		""title"":[""How do I win trophies?"",""What is a friendly?"",""How do I get new players?"",""How do players level up?"",""What is a club?"",""How do I invite a clubmate to a friendly?""],
		""answer"":[""Win league matches: each win adds trophies, each loss takes some away."",""A match against a clubmate; it wins no trophies."",""Open packs: free packs, goal packs, slot packs won in matches, or packs bought in the shop."",""Cards of a player you already own add XP to him; upgrade him when the bar is full."",""A group of managers who play friendlies with each other."",""Open Friendly on the main screen and pick the clubmate.""]}");

	class ClanRecord
	{
		public int ClanID;
		public string Name;
		// In joining order; the first is the leader.
		public List<Club> Members = new List<Club>();
	}

	// A tournament and its draw, paired 1-2, 3-4, ... in the first round, then the winners of 1-2 and
	// 3-4, and so on. It takes the clubs that enter it until its first match.
	const int DrawSize = 8, DrawRounds = 3;

	class Bracket
	{
		public int TournamentID, TypeID;
		public List<Entrant> Draw = new List<Entrant>();
	}

	// A club of the server's, or a made-up one, in a draw.
	class Entrant
	{
		public Club Club;
		public JObject MadeUp;
		public int RoundsWon;
		public JObject Data => Club != null ? ClubData(Club) : MadeUp;
	}

	readonly List<ClanRecord> clans = new List<ClanRecord>();
	readonly List<Bracket> brackets = new List<Bracket>();
	readonly Dictionary<int, WebSocket> sockets = new Dictionary<int, WebSocket>();
	int nextTournamentID = 1;


	// The game's socket of a customer, from its connection on /socket?cid=…, until it closes.
	void SocketOpened(string cid, WebSocket ws)
	{
		int id;
		if (int.TryParse(cid, out id)) {
			lock (sockets) {
				sockets[id] = ws;
			}
		}
	}

	// An invite is open while the inviter's game waits for the answer: when it disconnects, its
	// invites are withdrawn.
	void SocketClosed(WebSocket ws)
	{
		List<int> gone;
		lock (sockets) {
			gone = sockets.Where(s => s.Value == ws).Select(s => s.Key).ToList();
			gone.ForEach(id => sockets.Remove(id));
		}
		lock (this) {
			foreach (int id in gone) {
				foreach (Club friend in byCustomer.Values.Where(c => ClearInvite(c, id)).ToList()) {
					Push(friend.CustomerID, new JObject { ["type"] = "cancelDirectFriendly", ["requesterCid"] = id });
				}
			}
		}
	}

	// A realtime message to a customer whose game is connected; one that is not gets it at login.
	void Push(int customerID, JObject message)
	{
		WebSocket ws;
		lock (sockets) {
			if (!sockets.TryGetValue(customerID, out ws) || ws.State != WebSocketState.Open) {
				return;
			}
		}
		byte[] body = Encoding.UTF8.GetBytes(message.ToString(Formatting.None));
		try {
			ws.SendAsync(new ArraySegment<byte>(body), WebSocketMessageType.Text, true, CancellationToken.None).Wait(5000);
		} catch (Exception e) {
			Console.Error.WriteLine("socket of " + customerID + ": " + e.Message);
		}
	}

	static int FormInt(NameValueCollection f, string key)
	{
		int value;
		return int.TryParse(f[key], out value) ? value : 0;
	}

	// Achievements are recorded once a type, achieved and not yet claimed.
	string AchievementMade(Club club, NameValueCollection f)
	{
		int type = FormInt(f, "achievementtype");
		if (type < 1 || type > achievementTier.Length) {
			return "{\"success\":0}";
		}
		JArray list = (JArray)club.GameData["achievementsData"];
		if (!list.Any(a => (int)a["achievementType"] == type)) {
			list.Add(new JObject { ["achievementType"] = type, ["achieved"] = 1, ["claimed"] = 0 });
		}
		return new JObject { ["success"] = 1, ["AchievementType"] = type, ["achievementsData"] = list }.ToString(Formatting.None);
	}

	// The reward is the server's own for the type; a claim of another amount, of an achievement not
	// achieved or already claimed gets nothing and no AchievementType.
	string AchievementClaimed(Club club, NameValueCollection f)
	{
		int type = FormInt(f, "achievementtype");
		JArray list = (JArray)club.GameData["achievementsData"];
		JToken entry = list.FirstOrDefault(a => (int)a["achievementType"] == type);
		int tier = type >= 1 && type <= achievementTier.Length ? achievementTier[type - 1] : 0;
		if (entry == null || (int)entry["achieved"] != 1 || (int)entry["claimed"] != 0
			|| FormInt(f, "credits") != tierCredits[tier - 1] || FormInt(f, "managerpoints") != tierManagerPoints[tier - 1]) {
			return new JObject { ["success"] = 0, ["achievementsData"] = list }.ToString(Formatting.None);
		}
		entry["claimed"] = 1;
		JObject cd = ClubData(club);
		cd["credits"] = (int)cd["credits"] + tierCredits[tier - 1];
		AddManagerPoints(club, tierManagerPoints[tier - 1]);
		return new JObject { ["success"] = 1, ["AchievementType"] = type, ["achievementsData"] = list, ["clubData"] = cd }.ToString(Formatting.None);
	}

	// Players: every club by trophies; clubs: every clan by its members' trophies together. The server
	// keeps no match replays, so that list is empty.
	string LeaderboardData(Club club, NameValueCollection f)
	{
		JArray players = new JArray(byCustomer.Values.OrderByDescending(c => (int)ClubData(c)["gamePoints"]).Take(LeaderboardSize)
			.Select(c => new JObject { ["name"] = ClubData(c)["clubName"], ["value"] = ClubData(c)["gamePoints"].ToString() }));
		JArray clubs = new JArray(clans.Select(c => new { c.Name, Points = c.Members.Sum(m => (int)ClubData(m)["gamePoints"]) })
			.OrderByDescending(c => c.Points).Take(LeaderboardSize)
			.Select(c => new JObject { ["name"] = c.Name, ["value"] = c.Points.ToString() }));
		return new JObject { ["players"] = players, ["clubs"] = clubs, ["replays"] = new JArray() }.ToString(Formatting.None);
	}

	// The invite waits on the friend's club (shown at login) and reaches a connected game at once.
	string DirectFriendly(Club club, NameValueCollection f)
	{
		Club friend;
		int bet = FormInt(f, "betAmount");
		if (!byCustomer.TryGetValue(FormInt(f, "requestedCid"), out friend) || friend == club || bet < 0 || bet > (int)ClubData(club)["credits"]) {
			return "{\"success\":0}";
		}
		JObject invite = new JObject {
			["customerID"] = club.CustomerID,
			["gamePoints"] = ClubData(club)["gamePoints"],
			["betAmount"] = bet,
			["clubID"] = club.CustomerID,
			["clubName"] = ClubData(club)["clubName"],
			["roomID"] = f["roomID"] ?? ""
		};
		friend.GameData["activeDirectFriendlyRequest"] = invite;
		JObject message = (JObject)invite.DeepClone();
		message["type"] = "directFriendly";
		Push(friend.CustomerID, message);
		return "{\"success\":1}";
	}

	// Clears the invite of requesterCid waiting on this club; true if there was one.
	bool ClearInvite(Club club, int requesterCid)
	{
		JObject invite = (JObject)club.GameData["activeDirectFriendlyRequest"];
		if ((int?)invite["customerID"] != requesterCid || requesterCid == 0) {
			return false;
		}
		club.GameData["activeDirectFriendlyRequest"] = new JObject { ["customerID"] = 0, ["gamePoints"] = 0, ["betAmount"] = 0, ["clubID"] = 0, ["clubName"] = "", ["roomID"] = "" };
		return true;
	}

	// The invite whose match starts in its room is played now: it is cleared, and its stake is kept with
	// the match, to be won or lost in credits (MatchResult).
	void FriendlyStarted(Club club, string room)
	{
		JObject invite = (JObject)club.GameData["activeDirectFriendlyRequest"];
		if ((string)invite["roomID"] == room && ClearInvite(club, (int)invite["customerID"])) {
			club.GameData["mpData"]["stake"] = invite["betAmount"];
		}
	}

	string RejectDirectFriendly(Club club, NameValueCollection f)
	{
		int requester = FormInt(f, "requesterCid");
		if (!ClearInvite(club, requester)) {
			return "{\"success\":0}";
		}
		Push(requester, new JObject { ["type"] = "rejectDirectFriendly", ["requestedCid"] = club.CustomerID });
		return "{\"success\":1}";
	}

	string CancelDirectFriendly(Club club, NameValueCollection f)
	{
		Club friend;
		if (!byCustomer.TryGetValue(FormInt(f, "requestedCid"), out friend) || !ClearInvite(friend, club.CustomerID)) {
			return "{\"success\":0}";
		}
		Push(friend.CustomerID, new JObject { ["type"] = "cancelDirectFriendly", ["requesterCid"] = club.CustomerID });
		return "{\"success\":1}";
	}

	ClanRecord ClanOf(Club club) => clans.FirstOrDefault(c => c.Members.Contains(club));

	// Writes the clan, as its members see it, into each member's club (and clears a club that left).
	void StoreClan(ClanRecord clan)
	{
		JArray members = new JArray(clan.Members.Select((m, i) => new JObject {
			["customerID"] = m.CustomerID,
			["clubName"] = ClubData(m)["clubName"],
			["gamePoints"] = ClubData(m)["gamePoints"],
			["clanRoleID"] = i == 0 ? ClanLeader : ClanMember
		}));
		for (int i = 0; i < clan.Members.Count; i++) {
			clan.Members[i].GameData["clanData"] = new JObject { ["clanID"] = clan.ClanID, ["clanName"] = clan.Name, ["members"] = members };
			ClubData(clan.Members[i])["clanRoleID"] = i == 0 ? ClanLeader : ClanMember;
		}
	}

	string GetClanData(Club club, NameValueCollection f) => ClanReply(club, 1);

	string ClanReply(Club club, int success)
	{
		ClanRecord clan = ClanOf(club);
		if (clan != null) {
			StoreClan(clan);
		}
		return new JObject { ["success"] = success, ["clanData"] = club.GameData["clanData"], ["clubData"] = ClubData(club) }.ToString(Formatting.None);
	}

	// Joins the first clan with room; with none, the club founds a new one and leads it.
	string JoinClan(Club club, NameValueCollection f)
	{
		if (ClanOf(club) != null) {
			return ClanReply(club, 0);
		}
		ClanRecord clan = clans.FirstOrDefault(c => c.Members.Count < ClanSize);
		if (clan == null) {
			clan = new ClanRecord { ClanID = clans.Count + 1, Name = "Clan " + (clans.Count + 1) };
			clans.Add(clan);
		}
		clan.Members.Add(club);
		return ClanReply(club, 1);
	}

	// Only the leader kicks, and only another member of the clan.
	string KickClanMember(Club club, NameValueCollection f)
	{
		ClanRecord clan = ClanOf(club);
		Club member;
		if (clan == null || clan.Members[0] != club || !byCustomer.TryGetValue(FormInt(f, "membercid"), out member) || member == club || !clan.Members.Remove(member)) {
			return ClanReply(club, 0);
		}
		member.GameData["clanData"] = new JObject { ["clanID"] = 0 };
		ClubData(member)["clanRoleID"] = 0;
		return ClanReply(club, 1);
	}

	// The tournaments on offer, and the one the club plays in (if any) as tournamentData.
	string Tournaments(Club club, NameValueCollection f)
	{
		JObject reply = new JObject { ["tournaments"] = tournamentTypes };
		JObject current = TournamentData(club);
		if (current != null) {
			reply["tournamentData"] = current;
		}
		return reply.ToString(Formatting.None);
	}

	// The type of the club's tournament (null when it plays in none) with its draw: the clubs in order
	// and the rounds each has won.
	JObject TournamentData(Club club)
	{
		Bracket bracket = BracketOf(club);
		if (bracket == null) {
			return null;
		}
		JObject data = (JObject)tournamentTypes.First(t => (int)t["typeID"] == bracket.TypeID).DeepClone();
		data["clubs"] = new JArray(bracket.Draw.Select(e => e.Data["clubName"]));
		data["roundsWon"] = new JArray(bracket.Draw.Select(e => e.RoundsWon));
		return data;
	}

	Bracket BracketOf(Club club) => brackets.FirstOrDefault(b => b.TournamentID == (int)ClubData(club)["tournamentID"]);

	// The club's opponent in its current round (its club data, or a made-up club's). The first match of a
	// tournament fills its draw.
	JObject TournamentOpponent(Club club)
	{
		Bracket bracket = BracketOf(club);
		if (bracket == null) {
			return null;
		}
		while (bracket.Draw.Count < DrawSize) {
			bracket.Draw.Add(new Entrant { MadeUp = MadeUpClub((int)ClubData(club)["gamePoints"]) });
		}
		return bracket.Draw[Opponent(bracket, club)].Data;
	}

	// The place of the club's opponent: the club through from the other half of the part of the draw
	// that the club's next round is played in.
	static int Opponent(Bracket bracket, Club club)
	{
		int place = bracket.Draw.FindIndex(e => e.Club == club), rounds = bracket.Draw[place].RoundsWon;
		return Through(bracket, (place >> rounds ^ 1) << rounds, rounds);
	}

	// The club through from the 2^rounds places of the draw from the first on: the one that won those
	// rounds. A match not played by the time its winner is needed (its clubs are made up, or have not
	// played it) goes to the club with more trophies, the first placed on a tie.
	static int Through(Bracket bracket, int first, int rounds)
	{
		int through = Enumerable.Range(first, 1 << rounds).FirstOrDefault(i => bracket.Draw[i].RoundsWon >= rounds, -1);
		if (rounds == 0 || through >= 0) {
			return rounds == 0 ? first : through;
		}
		int a = Through(bracket, first, rounds - 1), b = Through(bracket, first + (1 << rounds - 1), rounds - 1);
		bool aWins = (int)bracket.Draw[a].Data["gamePoints"] >= (int)bracket.Draw[b].Data["gamePoints"];
		return Advance(bracket, aWins ? a : b, aWins ? b : a);
	}

	// The club's match in its current round has ended.
	void TournamentResult(Club club, bool won)
	{
		Bracket bracket = BracketOf(club);
		if (bracket != null) {
			int place = bracket.Draw.FindIndex(e => e.Club == club), opponent = Opponent(bracket, club);
			Advance(bracket, won ? place : opponent, won ? opponent : place);
		}
	}

	// The winner goes through to the next round. The loser's run ends, and the winner's after the final.
	static int Advance(Bracket bracket, int winner, int loser)
	{
		bracket.Draw[winner].RoundsWon++;
		EndRun(bracket.Draw[loser]);
		if (bracket.Draw[winner].RoundsWon == DrawRounds) {
			EndRun(bracket.Draw[winner]);
		}
		return winner;
	}

	static void EndRun(Entrant entrant)
	{
		if (entrant.Club != null) {
			ClubData(entrant.Club)["tournamentID"] = 0;
			ClubData(entrant.Club)["tournamentTypeID"] = 0;
		}
	}

	// Enters a tournament of the type, the one whose draw has room (a new one when none has); a club
	// plays one tournament at a time.
	string JoinTournament(Club club, NameValueCollection f)
	{
		JObject cd = ClubData(club);
		if ((int)cd["tournamentID"] > 0 || !tournamentTypes.Any(t => (int)t["typeID"] == FormInt(f, "typeid"))) {
			return new JObject { ["success"] = 0, ["clubData"] = cd }.ToString(Formatting.None);
		}
		Bracket bracket = brackets.FirstOrDefault(b => b.TypeID == FormInt(f, "typeid") && b.Draw.Count < DrawSize);
		if (bracket == null) {
			bracket = new Bracket { TournamentID = nextTournamentID++, TypeID = FormInt(f, "typeid") };
			brackets.Add(bracket);
		}
		bracket.Draw.Add(new Entrant { Club = club });
		cd["tournamentID"] = bracket.TournamentID;
		cd["tournamentTypeID"] = bracket.TypeID;
		JObject reply = JObject.Parse(Tournaments(club, f));
		reply["success"] = 1;
		reply["clubData"] = cd;
		return reply.ToString(Formatting.None);
	}

	// Opening the help screen reads the support messages too.
	string Faq(Club club, NameValueCollection f)
	{
		club.GameData["numSupportMsgs"] = 0;
		return new JObject { ["faqData"] = faq }.ToString(Formatting.None);
	}
}
