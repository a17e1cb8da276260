// Stands in for the game's backend server: answers the client's form posts (the action is the
// "postaction" field) from each club's state, kept in memory and seeded from seed.json, and
// serves a 1x1 PNG for every image URL under /images/.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class BackendServer
{
	static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

	class Club
	{
		public int CustomerID;
		public string PlatformID, PlatformUserName, Language, Registered;
		public JObject ConfigData, GameData;
	}

	readonly JObject seed;
	readonly Dictionary<string, Club> byPlatform = new Dictionary<string, Club>();
	readonly Dictionary<int, Club> byCustomer = new Dictionary<int, Club>();
	int nextCustomerID = 1001;
	int port;
	HttpListener listener;

	// New clubs are made from seed.json with the values of another data file in stubs/Server laid
	// over it (seed-tutorial.json: a club at the start of its tutorial).
	public BackendServer(string seedFile = "seed.json")
	{
		seed = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));
		seed.Merge(JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, seedFile))), new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
	}

	// "http://127.0.0.1:PORT/"; the address the client posts to.
	public string BaseUrl { get; private set; }

	// Port 0 picks a free port.
	public void Start(int port)
	{
		if (port == 0) {
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		this.port = port;
		BaseUrl = "http://127.0.0.1:" + port + "/";
		listener = new HttpListener();
		listener.Prefixes.Add(BaseUrl);
		listener.Start();
		Task.Run(Serve);
	}

	public void Stop()
	{
		listener.Close();
	}

	// One request at a time; a closing socket (BackendServer.Social.cs) waits for it.
	async Task Serve()
	{
		while (listener.IsListening) {
			HttpListenerContext ctx;
			try {
				ctx = await listener.GetContextAsync();
			} catch (Exception) {
				return;
			}
			try {
				lock (this) {
					Answer(ctx);
				}
			} catch (Exception e) {
				Console.Error.WriteLine(e);
				try { Send(ctx.Response, "application/json", "{}"); } catch (Exception) { }
			}
		}
	}

	void Answer(HttpListenerContext ctx)
	{
		if (ctx.Request.IsWebSocketRequest) {
			Socket(ctx);
			return;
		}
		if (ctx.Request.Url.AbsolutePath.StartsWith("/images/")) {
			ctx.Response.ContentType = "image/png";
			ctx.Response.OutputStream.Write(Png, 0, Png.Length);
			ctx.Response.Close();
			return;
		}
		NameValueCollection form = HttpUtility.ParseQueryString(new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd());
		Send(ctx.Response, "application/json", Reply(form).Replace("{base}", BaseUrl));
	}

	// The game's socket (/socket?cid=…): held open until the client closes it or the server stops.
	async void Socket(HttpListenerContext ctx)
	{
		WebSocket ws;
		try {
			ws = (await ctx.AcceptWebSocketAsync(null)).WebSocket;
		} catch (Exception) {
			return;
		}
		SocketOpened(ctx.Request.QueryString["cid"], ws);
		byte[] buffer = new byte[4096];
		try {
			while (ws.State == WebSocketState.Open) {
				if ((await ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None)).MessageType == WebSocketMessageType.Close) {
					await ws.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
				}
			}
		} catch (Exception) {
		}
		SocketClosed(ws);
	}

	static void Send(HttpListenerResponse res, string type, string text)
	{
		byte[] body = Encoding.UTF8.GetBytes(text);
		res.ContentType = type;
		res.OutputStream.Write(body, 0, body.Length);
		res.Close();
	}

	string Reply(NameValueCollection f)
	{
		Club club;
		switch (f["postaction"]) {
			case "getguest":
				return Login(ClubFor(f["platformid"], "Guest", "0", f["lang"]));
			case "getuser":
				return Login(ClubFor(f["platformid"], f["platformuser"], "1", f["lang"]));
			case "authenticate":
				return Login(Session(f) ?? (byPlatform.TryGetValue(f["platformid"] ?? "", out club) ? club : null));
			case "linkdevice":
				return LinkDevice(f["linkcode"]);
		}
		// Every other action is a signed-in club's.
		club = Customer(f);
		if (club == null) {
			return "{}";
		}
		switch (f["postaction"]) {
			case "clubdataunity": return ClubDataUnity(club);
			case "buycash": return BuyCash(club, f);
			case "buycredits": return BuyCredits(club, f);
			case "rewardvideo": return RewardVideo(club);
			case "buyKit": return BuyKit(club, f);
			case "chooseKit": return ChooseKit(club, f);
			case "getCredits": return GetCredits(club);
			case "buyDataPackSlot": return BuyDataPackSlot(club);
			case "editDataPack": return EditDataPack(club, f);
			case "saveLineup": return SaveLineup(club, f["tacticsdata"]);
			case "setNewPlayer": return SetNewPlayer(club, int.Parse(f["pid"]));
			case "upgradeplayer": return UpgradePlayer(club, int.Parse(f["pid"]));
			case "sellplayer": return SellPlayer(club, int.Parse(f["pid"]));
			case "getTransferList": return GetTransferList(club);
			case "buyplayer": return BuyPlayer(club, int.Parse(f["pid"]), f["multiBuy"] == "True");
			case "changename": return ChangeName(club, f["name"]);
			case "cdkey": return CodeKey(club, f["cdkey"]);
			case "getlinkcode": return GetLinkCode(club);
			case "buypack": return BuyPack(club, f);
			case "packstart": return PackStart(club, f);
			case "achievementmade": return AchievementMade(club, f);
			case "achievementclaimed": return AchievementClaimed(club, f);
			case "leaderboarddata": return LeaderboardData(club, f);
			case "directFriendly": return DirectFriendly(club, f);
			case "rejectDirectFriendly": return RejectDirectFriendly(club, f);
			case "cancelDirectFriendly": return CancelDirectFriendly(club, f);
			case "getclandata": return GetClanData(club, f);
			case "joinclan": return JoinClan(club, f);
			case "kickclanmember": return KickClanMember(club, f);
			case "gettournaments": return Tournaments(club, f);
			case "jointournament": return JoinTournament(club, f);
			case "getfaq": return Faq(club, f);
			case "matchopponent": return MatchOpponent(club, f);
			case "matchstart": return MatchStart(club, f);
			case "matchresult": return MatchResult(club, f);
			case "matchEndData": return MatchEndData(club);
		}
		return "{}";
	}

	// Seconds the server's clock runs ahead (tests move it on).
	public static int ClockShift;

	static int Now()
	{
		return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds() + ClockShift;
	}

	// The club's clubData, as the server keeps it.
	static JObject ClubData(Club club)
	{
		return (JObject)club.GameData["clubData"];
	}

	// The club's clubData and whatever else the callback reads, with success.
	static string ClubDataReply(Club club, int success, JObject extra = null)
	{
		JObject reply = new JObject { ["success"] = success, ["clubData"] = ClubData(club) };
		if (extra != null) {
			reply.Merge(extra);
		}
		return reply.ToString(Formatting.None);
	}

	Club Customer(NameValueCollection f)
	{
		int cid;
		Club club;
		return int.TryParse(f["customerid"], out cid) && byCustomer.TryGetValue(cid, out club) ? club : null;
	}

	// The club signed in with this platform id, made from the seed when it is new.
	Club ClubFor(string platformID, string userName, string registered, string lang)
	{
		if (string.IsNullOrEmpty(platformID)) {
			return null;
		}
		Club club;
		if (!byPlatform.TryGetValue(platformID, out club)) {
			club = new Club {
				CustomerID = nextCustomerID++,
				PlatformID = platformID,
				PlatformUserName = userName ?? "",
				Language = string.IsNullOrEmpty(lang) ? "English" : lang,
				Registered = registered,
				ConfigData = (JObject)seed["configData"].DeepClone(),
				GameData = (JObject)seed["gameData"].DeepClone()
			};
			JObject cd = ClubData(club);
			cd["clubName"] = ((string)cd["clubName"]).Replace("{cid}", club.CustomerID.ToString());
			// Both free packs, the goal pack and the player request are ready at the start.
			int now = Now();
			cd["freePackDate"] = now - 28800;
			cd["goalPackDate"] = now - 86400;
			cd["playerRequestTime"] = now - 25200;
			foreach (JObject p in club.GameData["transferData"]) {
				p["TransferTime"] = now + TransferListSeconds;
			}
			byPlatform[platformID] = club;
			byCustomer[club.CustomerID] = club;
		}
		return club;
	}

	string Login(Club club)
	{
		if (club == null) {
			return "{}";
		}
		JObject customer = new JObject {
			["CustomerID"] = club.CustomerID.ToString(),
			["PlatformUserID"] = club.PlatformID,
			["PlatformUserName"] = club.PlatformUserName,
			["Language"] = club.Language,
			["Registered"] = club.Registered,
			["FacebookID"] = "0"
		};
		return new JObject { ["SocketAddress"] = "127.0.0.1:" + port, ["CustomerData"] = customer }.ToString(Formatting.None);
	}

	string ClubDataUnity(Club club)
	{
		int now = Now();
		RenewTransferList(club, now);
		JObject gd = (JObject)club.GameData.DeepClone();
		gd["serverTime"] = now;
		club.GameData["lastOnlineDateTS"] = now;
		// The whole collection: every player of the data pack.
		JArray all = new JArray();
		foreach (JObject p in gd["dataPackData"]) {
			all.Add(new JObject { ["playerDataID"] = p["PlayerDataID"] });
		}
		gd["allPlayerData"] = all;
		MatchDelivered(club);
		return new JObject { ["configData"] = club.ConfigData, ["gameData"] = gd }.ToString(Formatting.None);
	}
}
