// Stands in for the game's backend server: the account actions of the settings modal (change the
// club name, link another device to the club with a one-time code, redeem a code key), answered
// from the club's state.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class BackendServer
{
	// The code keys the server knows and the credits each gives, once per club.
	static readonly Dictionary<string, int> CodeKeys = new Dictionary<string, int> { ["KICKOFF50"] = 50, ["MATCHDAY100"] = 100 };
	const int LinkCodeSeconds = 600;

	readonly HashSet<string> redeemedCodes = new HashSet<string>();
	readonly Dictionary<string, Tuple<Club, int>> linkCodes = new Dictionary<string, Tuple<Club, int>>();
	readonly Dictionary<string, Club> sessions = new Dictionary<string, Club>();
	readonly Random random = new Random();

	// The club a linked device's session belongs to.
	Club Session(NameValueCollection f)
	{
		Club club;
		return sessions.TryGetValue(f["sessionid"] ?? "", out club) ? club : null;
	}

	// Refused: an empty name, or one another club has.
	string ChangeName(Club club, string name)
	{
		name = (name ?? "").Trim();
		if (name.Length == 0) {
			return "{\"success\":0}";
		}
		foreach (Club other in byCustomer.Values) {
			if (other != club && (string)other.GameData["clubData"]["clubName"] == name) {
				return "{\"success\":0}";
			}
		}
		JObject cd = ClubData(club);
		cd["clubName"] = name;
		cd["changeNameCounter"] = (int)cd["changeNameCounter"] + 1;
		return ClubDataReply(club, 1);
	}

	string CodeKey(Club club, string code)
	{
		code = (code ?? "").Trim().ToUpperInvariant();
		int credits;
		if (!CodeKeys.TryGetValue(code, out credits) || !redeemedCodes.Add(club.CustomerID + "/" + code)) {
			return "{\"success\":0}";
		}
		JObject cd = ClubData(club);
		cd["credits"] = (int)cd["credits"] + credits;
		return ClubDataReply(club, 1);
	}

	// A code for the old device to show; it is good once, for ten minutes.
	string GetLinkCode(Club club)
	{
		string code;
		do {
			code = random.Next(100000, 1000000).ToString();
		} while (linkCodes.ContainsKey(code));
		linkCodes[code] = Tuple.Create(club, Now() + LinkCodeSeconds);
		return new JObject { ["LinkCode"] = code }.ToString(Formatting.None);
	}

	// The new device takes over the club: the sign-in reply plus a session the device signs in with.
	string LinkDevice(string code)
	{
		Tuple<Club, int> link;
		if (!linkCodes.TryGetValue((code ?? "").Trim(), out link) || link.Item2 < Now()) {
			return "{}";
		}
		linkCodes.Remove(code.Trim());
		string session = Guid.NewGuid().ToString("N");
		sessions[session] = link.Item1;
		JObject reply = JObject.Parse(Login(link.Item1));
		reply["SessionID"] = session;
		return reply.ToString(Formatting.None);
	}
}
