// Stands in for the game's backend server: the pack actions. "buypack" buys (or collects) a pack and
// opens it on the server: the price is taken, the cards are drawn from the club's data pack (new
// players join the squad, owned ones gain XP), cash and credit bonuses are paid and the free, goal or
// slot pack it came from is reset. "packstart" starts a pack slot's unlock on server time.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class BackendServer
{
	static readonly Random packRandom = new Random();
	static readonly string[] positionNames = { "Goalkeeper", "Defender", "Midfielder", "Forward" };

	// Credits a shop pack costs, by pack level (3 bronze ... 7 diamond), as the shop shows them.
	static int ShopPackPrice(int level)
	{
		switch (level) {
			case 3: return 20;
			case 4: return 30;
			case 5: return 50;
			case 6: return 120;
			case 7: return 250;
		}
		return 0;
	}

	// Cards in a pack (while the data pack has players enough): 1 free, 2 goal, 3-7 bronze to
	// diamond, 10 league.
	static int PackCards(int level)
	{
		return level == 10 ? 6 : Math.Max(3, level + 1);
	}

	// A slot pack unlocks one hour per pack level after its start; opened early it costs a credit for
	// each started 10 whole minutes left, at least one (the whole unlock time while it has not
	// started), as the speed-up modal shows.
	static int SlotPackCost(JObject cd, int slot, int now)
	{
		int date = (int)cd["slot" + slot + "PackDate"];
		int left = (date == 0 ? now : date) + (int)cd["slot" + slot + "PackLevel"] * 3600 - now;
		return left <= 0 ? 0 : Math.Max(1, (left / 60 + 9) / 10);
	}

	// pl pack level, ps pack slot (1-4 a slot pack, 0 a free, goal or shop pack). success is the pack
	// level; 0 when the pack cannot be had (empty slot, timer running, too few credits).
	string BuyPack(Club club, NameValueCollection f)
	{
		JObject refused = new JObject { ["success"] = 0 };
		int level, slot;
		if (!int.TryParse(f["pl"], out level) || !int.TryParse(f["ps"], out slot)) {
			return refused.ToString(Formatting.None);
		}
		JObject cd = ClubData(club);
		int now = Now();
		int price;
		if (slot >= 1 && slot <= 4) {
			level = (int)cd["slot" + slot + "PackLevel"];
			price = SlotPackCost(cd, slot, now);
		} else if (level == 1) {
			// A free pack every 4 hours, two held at most.
			price = (int)cd["freePackDate"] + 14400 <= now ? 0 : -1;
		} else if (level == 2) {
			// 24 hours after the last goal pack, once 20 goals are scored.
			price = (int)cd["goalPackDate"] + 86400 <= now && (int)cd["goalPackLevel"] >= 20 ? 0 : -1;
		} else {
			price = ShopPackPrice(level) > 0 ? ShopPackPrice(level) : -1;
		}
		if (level == 0 || price < 0 || (int)cd["credits"] < price) {
			return refused.ToString(Formatting.None);
		}

		if (slot >= 1 && slot <= 4) {
			cd["slot" + slot + "PackDate"] = 0;
			cd["slot" + slot + "PackLevel"] = 0;
			cd["slot" + slot + "PackArena"] = 0;
		} else if (level == 1) {
			cd["freePackDate"] = Math.Max((int)cd["freePackDate"], now - 28800) + 14400;
		} else if (level == 2) {
			cd["goalPackDate"] = now;
			cd["goalPackLevel"] = 0;
		}

		// The cards are different players of the data pack: new ones join the squad, owned ones gain XP.
		JArray squad = (JArray)club.GameData["playerData"];
		JArray ids = (JArray)club.GameData["playerDataIDs"];
		List<int> added = new List<int>();
		List<int> xpPlayers = new List<int>(), xpGains = new List<int>();
		foreach (int id in club.GameData["dataPackData"].Select(p => (int)p["PlayerDataID"]).OrderBy(p => packRandom.Next()).Take(PackCards(level))) {
			JObject owned = (JObject)squad.FirstOrDefault(p => (int)p["playerDataID"] == id);
			if (owned == null) {
				squad.Add(NewPlayer(club, id, level));
				ids.Add(id);
				added.Add(id);
			} else {
				int gain = 2 * level + packRandom.Next(1, 6);
				owned["levelProgress"] = (int)owned["levelProgress"] + gain;
				xpPlayers.Add(id);
				xpGains.Add(gain);
			}
		}
		int cash = 25 * level * (2 + packRandom.Next(3));
		int credits = level >= 4 ? level * (1 + packRandom.Next(2)) : 0;
		cd["cash"] = (int)cd["cash"] + cash;
		cd["credits"] = (int)cd["credits"] - price + credits;
		cd["numPlayers"] = squad.Count;

		JObject reply = new JObject {
			["success"] = level,
			["packData"] = new JObject {
				["addedPlayers"] = new JArray(added),
				["levelProgressPlayers"] = new JArray(xpPlayers),
				["levelProgressPlayersCount"] = new JArray(xpGains),
				["CashBonus"] = cash,
				["CreditBonus"] = credits
			},
			["playerData"] = squad,
			["playerDataIDs"] = ids,
			["clubData"] = cd,
			["clanData"] = club.GameData["clanData"]
		};
		return reply.ToString(Formatting.None);
	}

	// A player new to the squad: the transfer list's record of him, else one made from the data pack
	// entry, rated by the pack's level.
	JObject NewPlayer(Club club, int id, int level)
	{
		JObject listed = (JObject)club.GameData["transferData"].FirstOrDefault(p => (int)p["playerDataID"] == id);
		JObject player;
		if (listed != null) {
			player = (JObject)listed.DeepClone();
			player.Remove("TransferTime");
		} else {
			JToken dp = club.GameData["dataPackData"].First(p => (int)p["PlayerDataID"] == id);
			int position = 1 + id % 4;
			player = new JObject {
				["playerDataID"] = id, ["rating"] = 50 + 4 * level + packRandom.Next(10), ["level"] = 1, ["levelProgress"] = 0,
				["arenaLevel"] = 1, ["retired"] = "N", ["countryDataID"] = "ENG",
				["positionDescription"] = positionNames[position - 1], ["positionID"] = position,
				["playerPhotoFilename"] = "p" + id, ["playerName"] = dp["Forename"] + " " + dp["Surname"]
			};
		}
		player["newPlayer"] = 1;
		return player;
	}

	// ps the slot. The unlock starts only for a slot holding a pack while no other slot is unlocking.
	// The reply always carries the club's pack dates and levels (the client copies every field).
	string PackStart(Club club, NameValueCollection f)
	{
		JObject cd = ClubData(club);
		int now = Now();
		int slot;
		bool unlocking = Enumerable.Range(1, 4).Any(s => (int)cd["slot" + s + "PackDate"] > 0 && SlotPackCost(cd, s, now) > 0);
		if (int.TryParse(f["ps"], out slot) && slot >= 1 && slot <= 4 && !unlocking
			&& (int)cd["slot" + slot + "PackLevel"] > 0 && (int)cd["slot" + slot + "PackDate"] == 0) {
			cd["slot" + slot + "PackDate"] = now;
		}
		JObject reply = new JObject();
		foreach (string key in new[] { "playerRequestTime", "freePackDate", "goalPackLevel", "goalPackDate" }) {
			reply[key] = cd[key];
		}
		for (int s = 1; s <= 4; s++) {
			foreach (string key in new[] { "Date", "Level", "Arena" }) {
				reply["slot" + s + "Pack" + key] = cd["slot" + s + "Pack" + key];
			}
		}
		return reply.ToString(Formatting.None);
	}
}
