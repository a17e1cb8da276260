// The backend stand-in's shop: cash bought with credits, credits bought with real money (the purchase
// checked from the receipt the client sends), the special offer, rewarded-video cash, kits, the
// credits refresh and data-pack edit slots. Prices and amounts come from the tables here, never from
// the client.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class BackendServer
{
	// The three cash bundles ("pl" 1..3): their credit price and the cash they give.
	static readonly int[] cashPrices = { 60, 500, 4500 };
	static readonly int[] cashAmounts = { 1000, 10000, 100000 };
	// The store's credit bundles and the credits each gives.
	static readonly string[] creditProducts = { "credits_fistful", "credits_wallet", "credits_stack", "credits_briefcase", "credits_vault", "credits_mountain" };
	static readonly int[] creditAmounts = { 100, 550, 1200, 2500, 6500, 14000 };
	const string OfferProduct = "special_offer_";
	const int DataPackSlotPrice = 100;
	// Cash for a rewarded video, per arena level.
	const int RewardVideoCash = 50;

	// Store transactions already credited, over all clubs: each is credited once.
	readonly HashSet<string> creditedTransactions = new HashSet<string>();
	readonly Random shopRandom = new Random();

	static int ArenaLevel(Club club)
	{
		return Math.Min(10, 1 + Math.Max(0, (int)ClubData(club)["gamePoints"]) / 400);
	}

	// Takes the credits when the club has them.
	static bool Pay(Club club, int credits)
	{
		JObject cd = ClubData(club);
		if ((int)cd["credits"] < credits) {
			return false;
		}
		cd["credits"] = (int)cd["credits"] - credits;
		return true;
	}

	static void Add(Club club, string currency, int amount)
	{
		JObject cd = ClubData(club);
		cd[currency] = (int)cd[currency] + amount;
	}

	// success is the bundle bought, the shop slot the client animates.
	string BuyCash(Club club, NameValueCollection f)
	{
		int level;
		if (!int.TryParse(f["pl"], out level) || level < 1 || level > cashPrices.Length || !Pay(club, cashPrices[level - 1])) {
			return ClubDataReply(club, 0);
		}
		Add(club, "cash", cashAmounts[level - 1]);
		return ClubDataReply(club, level);
	}

	// A store purchase counts only when its receipt names the product and the transaction the client
	// reports, and that transaction was never credited before. The credits (and for the special offer
	// its pack, cash and credits, by the club's arena) come from the tables above.
	string BuyCredits(Club club, NameValueCollection f)
	{
		string product = f["productid"] ?? "";
		string transaction = f["orderid"] ?? "";
		int bundle = Array.IndexOf(creditProducts, product);
		int offer = 0;
		if (product.StartsWith(OfferProduct)) {
			int.TryParse(product.Substring(OfferProduct.Length), out offer);
		}
		if ((bundle < 0 && (offer < 1 || offer > cashAmounts.Length)) || transaction == "" || f["transactionid"] != transaction
			|| creditedTransactions.Contains(transaction) || !ReceiptNames(f["receipt"], product, transaction)) {
			return new JObject { ["verified"] = false }.ToString(Formatting.None);
		}
		creditedTransactions.Add(transaction);
		JObject pack = new JObject { ["addedPlayers"] = new JArray(), ["levelProgressPlayers"] = new JArray(), ["levelProgressPlayersCount"] = new JArray(), ["CashBonus"] = 0, ["CreditBonus"] = 0 };
		int success = 1;
		if (bundle >= 0) {
			Add(club, "credits", creditAmounts[bundle]);
		} else {
			// The offer: a pack of level offer + 4 with the cash of bundle "offer" and the credits of
			// the arena's credit bundle, as the shop shows it.
			success = offer + 4;
			OfferPack(club, pack, success);
			pack["CashBonus"] = cashAmounts[offer - 1];
			pack["CreditBonus"] = creditAmounts[Math.Min(creditAmounts.Length, ArenaLevel(club)) - 1];
			Add(club, "cash", (int)pack["CashBonus"]);
			Add(club, "credits", (int)pack["CreditBonus"]);
			club.GameData["offerTime"] = Now();
		}
		return ClubDataReply(club, success, new JObject {
			["verified"] = true,
			["productid"] = product,
			["localprice"] = f["localprice"],
			["currencycode"] = f["currencycode"],
			["receipt"] = f["receipt"],
			["packData"] = pack,
			["playerData"] = club.GameData["playerData"],
			["playerDataIDs"] = club.GameData["playerDataIDs"],
			["offerTime"] = club.GameData["offerTime"] ?? 0
		});
	}

	// A store receipt: {"Store", "TransactionID", "Payload": "{\"productId\", \"orderId\"}"}.
	static bool ReceiptNames(string receipt, string product, string transaction)
	{
		try {
			JObject r = JObject.Parse(receipt ?? "");
			JObject payload = JObject.Parse((string)r["Payload"] ?? "");
			return (string)r["TransactionID"] == transaction && (string)payload["orderId"] == transaction && (string)payload["productId"] == product;
		} catch (JsonException) {
			return false;
		}
	}

	// The offer's cards: experience for packLevel - 2 different squad players, 5 per pack level each.
	void OfferPack(Club club, JObject pack, int packLevel)
	{
		JArray players = (JArray)club.GameData["playerData"];
		foreach (JObject p in players.OrderBy(p => shopRandom.Next()).Take(packLevel - 2)) {
			int xp = 5 * packLevel;
			p["levelProgress"] = (int)p["levelProgress"] + xp;
			((JArray)pack["levelProgressPlayers"]).Add(p["playerDataID"]);
			((JArray)pack["levelProgressPlayersCount"]).Add(xp);
		}
	}

	string RewardVideo(Club club)
	{
		Add(club, "cash", RewardVideoCash * ArenaLevel(club));
		return ClubDataReply(club, 1);
	}

	// A kit on sale that the club does not own yet, for its credit price.
	string BuyKit(Club club, NameValueCollection f)
	{
		int kitID;
		if (!int.TryParse(f["kitid"], out kitID)) {
			return "{}";
		}
		JArray owned = (JArray)club.GameData["clubKits"];
		JToken kit = club.GameData["kitData"].FirstOrDefault(k => (int)k["KitID"] == kitID && (int)k["IsAvailableInShop"] == 1);
		if (kit == null || owned.Any(k => (int)k == kitID) || !Pay(club, (int)kit["CoinAmount"])) {
			return ClubDataReply(club, 0);
		}
		owned.Add(kitID);
		return ClubDataReply(club, 1, new JObject { ["clubKits"] = owned, ["kitId"] = kitID, ["credits"] = ClubData(club)["credits"] });
	}

	// The chosen kit, which the squad wears, leads the club's kits.
	string ChooseKit(Club club, NameValueCollection f)
	{
		int kitID;
		if (!int.TryParse(f["kitid"], out kitID)) {
			return "{}";
		}
		JArray owned = (JArray)club.GameData["clubKits"];
		JToken kit = owned.FirstOrDefault(k => (int)k == kitID);
		if (kit == null) {
			return ClubDataReply(club, 0);
		}
		kit.Remove();
		owned.Insert(0, kitID);
		return ClubDataReply(club, 1, new JObject { ["clubKits"] = owned });
	}

	string GetCredits(Club club)
	{
		return new JObject { ["credits"] = ClubData(club)["credits"] }.ToString(Formatting.None);
	}

	// One more data-pack edit slot: the new count (0 when not bought) and the credits left.
	string BuyDataPackSlot(Club club)
	{
		int slots = 0;
		if (Pay(club, DataPackSlotPrice)) {
			slots = (int)club.GameData["numPackEditSlots"] + 1;
			club.GameData["numPackEditSlots"] = slots;
		}
		return new JObject { ["numPackEditSlots"] = slots, ["credits"] = ClubData(club)["credits"] }.ToString(Formatting.None);
	}

	// The club's data pack renamed ("n<PlayerDataID>": the player's new surname, blank keeps it); a
	// save takes an edit slot. The reply carries the pack as setPlayerDataPack takes it.
	string EditDataPack(Club club, NameValueCollection f)
	{
		JObject gd = club.GameData;
		int slots = (int)gd["numPackEditSlots"];
		if (slots <= 0) {
			return ClubDataReply(club, 0);
		}
		foreach (JObject p in gd["dataPackData"]) {
			string name = f["n" + p["PlayerDataID"]];
			if (!string.IsNullOrWhiteSpace(name)) {
				p["Surname"] = name.Trim();
			}
		}
		gd["numPackEditSlots"] = slots - 1;
		gd["dataPackChanged"] = 1;
		JObject reply = new JObject { ["success"] = 1 };
		foreach (string key in new[] { "dataPackData", "dataPackID", "dataPackName", "dataPackVote", "dataPackRating", "dataPackChanged", "numPackEditSlots" }) {
			reply[key] = gd[key];
		}
		return reply.ToString(Formatting.None);
	}
}
