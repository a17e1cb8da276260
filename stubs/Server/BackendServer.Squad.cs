// Stands in for the game's backend server: the squad actions. The server keeps the lineup and the
// new-player marks, upgrades players for cash and XP, buys and sells players, and renews the
// transfer list on its own clock. Card rules (type from rating, level caps, costs) are the game's.
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class BackendServer
{
	// Highest level of a good, superb, elite and legend card.
	static readonly int[] maximumLevels = { 10, 8, 5, 3 };
	const int TransferListSize = 4;
	const int TransferListSeconds = 3600;
	// XP one bought card gives a player the club already has.
	const int XPPerCard = 10;

	// 0 good (below 70), 1 superb (70-79), 2 elite (80-89), 3 legend (90 and up).
	static int CardType(JToken player)
	{
		int rating = (int)player["rating"];
		return rating >= 90 ? 3 : rating >= 80 ? 2 : rating >= 70 ? 1 : 0;
	}

	// A step of the card's level scale: XP to the next level (x10), its cash cost (x100) and the
	// manager points it gives (x5), all growing with the level and the card type.
	static int LevelStep(JToken player, int factor)
	{
		return (int)player["level"] * (CardType(player) + 1) * factor;
	}

	static JObject Owned(Club club, int playerDataID)
	{
		return (JObject)club.GameData["playerData"].FirstOrDefault(p => (int)p["playerDataID"] == playerDataID);
	}

	// The reply: success and the named parts of the club's game data.
	static JObject GameDataReply(Club club, int success, params string[] parts)
	{
		JObject reply = new JObject { ["success"] = success };
		foreach (string part in parts) {
			reply[part] = club.GameData[part].DeepClone();
		}
		return reply;
	}

	// Kept when every slot holds a different player of the club, as many as before.
	string SaveLineup(Club club, string tacticsData)
	{
		JObject tactics = JObject.Parse(tacticsData);
		int[] lineup = tactics["lineup"].Values<int>().ToArray();
		bool valid = lineup.Length == club.GameData["tacticsData"]["lineup"].Count() && lineup.Distinct().Count() == lineup.Length && lineup.All(id => Owned(club, id) != null);
		if (valid) {
			club.GameData["tacticsData"] = tactics;
		}
		return GameDataReply(club, valid ? 1 : 0, "tacticsData").ToString(Formatting.None);
	}

	// The player's card has been seen: it is no longer new.
	string SetNewPlayer(Club club, int playerDataID)
	{
		JObject player = Owned(club, playerDataID);
		if (player != null) {
			player["newPlayer"] = 0;
		}
		return GameDataReply(club, player != null ? 1 : 0).ToString(Formatting.None);
	}

	// Manager points raise the level as the game counts it, level x 100 points a level, up to the last
	// level the config handed to the club has match data for; there the points stop short of another.
	static void AddManagerPoints(Club club, int earned)
	{
		JObject clubData = ClubData(club);
		int points = (int)clubData["managerPoints"] + earned;
		int lastLevel = club.ConfigData["configManagerLevel"]["goalWidth"].Count();
		while (points >= (int)clubData["level"] * 100 && (int)clubData["level"] < lastLevel) {
			points -= (int)clubData["level"] * 100;
			clubData["level"] = (int)clubData["level"] + 1;
		}
		clubData["managerPoints"] = Math.Min(points, (int)clubData["level"] * 100 - 1);
	}

	// One level up when the player has the XP for it and the club the cash: the XP and cash are
	// spent and the manager earns points.
	// A refused upgrade sends the data back unchanged.
	string UpgradePlayer(Club club, int playerDataID)
	{
		JObject player = Owned(club, playerDataID);
		JObject clubData = ClubData(club);
		bool upgrade = player != null && (string)player["retired"] != "Y" && (int)player["level"] < maximumLevels[CardType(player)]
			&& (int)player["levelProgress"] >= LevelStep(player, 10) && (int)clubData["cash"] >= LevelStep(player, 100);
		if (upgrade) {
			clubData["cash"] = (int)clubData["cash"] - LevelStep(player, 100);
			player["levelProgress"] = (int)player["levelProgress"] - LevelStep(player, 10);
			AddManagerPoints(club, LevelStep(player, 5));
			player["level"] = (int)player["level"] + 1;
		}
		return GameDataReply(club, upgrade ? 1 : 0, "clubData", "playerData", "playerDataIDs").ToString(Formatting.None);
	}

	// A bench player is sold for 250 cash per level and card step; players in the lineup are not
	// for sale. The reply is the whole game data, success the sold player.
	string SellPlayer(Club club, int playerDataID)
	{
		JObject player = Owned(club, playerDataID);
		bool sell = player != null && !club.GameData["tacticsData"]["lineup"].Values<int>().Contains(playerDataID);
		if (sell) {
			JObject clubData = ClubData(club);
			clubData["cash"] = (int)clubData["cash"] + LevelStep(player, 250);
			clubData["numPlayers"] = (int)clubData["numPlayers"] - 1;
			player.Remove();
			club.GameData["playerDataIDs"].First(id => (int)id == playerDataID).Remove();
		}
		JObject gameData = (JObject)JObject.Parse(ClubDataUnity(club))["gameData"];
		gameData["success"] = sell ? playerDataID : 0;
		return gameData.ToString(Formatting.None);
	}

	string GetTransferList(Club club)
	{
		RenewTransferList(club, Now());
		return new JObject { ["PlayerData"] = club.GameData["transferData"].DeepClone() }.ToString(Formatting.None);
	}

	// Once the list's hour is up, the next players of the catalogue (the seed's squad and transfer
	// players) are offered for the next hour.
	void RenewTransferList(Club club, int now)
	{
		JArray list = (JArray)club.GameData["transferData"];
		if ((int)list[0]["TransferTime"] > now) {
			return;
		}
		JToken[] catalogue = seed["gameData"]["playerData"].Concat(seed["gameData"]["transferData"]).ToArray();
		int last = Array.FindIndex(catalogue, p => (int)p["playerDataID"] == (int)list.Last["playerDataID"]);
		JArray renewed = new JArray();
		for (int i = 1; i <= TransferListSize; i++) {
			JObject player = (JObject)catalogue[(last + i) % catalogue.Length].DeepClone();
			player["TransferTime"] = now + TransferListSeconds;
			renewed.Add(player);
		}
		club.GameData["transferData"] = renewed;
	}

	// A player of the current transfer list costs 1000 cash per card step; multiBuy takes five
	// cards. A player the club lacks joins the squad as new (with the XP of the extra cards), one it
	// has gains 10 XP a card.
	string BuyPlayer(Club club, int playerDataID, bool multiBuy)
	{
		JToken offer = club.GameData["transferData"].FirstOrDefault(p => (int)p["playerDataID"] == playerDataID);
		JObject clubData = ClubData(club);
		int cards = multiBuy ? 5 : 1;
		int price = offer == null ? 0 : cards * (CardType(offer) + 1) * 1000;
		if (offer == null || (int)offer["TransferTime"] <= Now() || (int)clubData["cash"] < price) {
			return GameDataReply(club, 0).ToString(Formatting.None);
		}
		clubData["cash"] = (int)clubData["cash"] - price;
		JObject player = Owned(club, playerDataID);
		JObject packData = new JObject { ["addedPlayers"] = new JArray(), ["levelProgressPlayers"] = new JArray(), ["levelProgressPlayersCount"] = new JArray(), ["CashBonus"] = 0, ["CreditBonus"] = 0 };
		int xp = (player == null ? cards - 1 : cards) * XPPerCard;
		if (player == null) {
			player = (JObject)offer.DeepClone();
			player.Remove("TransferTime");
			player["newPlayer"] = 1;
			player["levelProgress"] = xp;
			((JArray)club.GameData["playerData"]).Add(player);
			((JArray)club.GameData["playerDataIDs"]).Add(playerDataID);
			clubData["numPlayers"] = (int)clubData["numPlayers"] + 1;
			((JArray)packData["addedPlayers"]).Add(playerDataID);
		} else {
			player["levelProgress"] = (int)player["levelProgress"] + xp;
			((JArray)packData["levelProgressPlayers"]).Add(playerDataID);
			((JArray)packData["levelProgressPlayersCount"]).Add(xp);
		}
		JObject reply = GameDataReply(club, playerDataID, "playerData", "playerDataIDs", "clubData", "clanData");
		reply["packData"] = packData;
		reply["extraInfo"] = xp;
		return reply.ToString(Formatting.None);
	}
}
