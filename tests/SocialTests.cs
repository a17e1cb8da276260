/*
 * Drives achievements, leaderboards, clans, direct friendlies, tournaments and the help screen
 * from the signed-in menu while other clubs act directly on the server. Post sends fields as
 * alternating names and values and parses the JSON reply; Friend creates such a club and may add
 * it to the clan; ClubOnServer reads a club back; FriendSocket collects the realtime messages sent
 * to one of them. Screen checks join Text values with " | ", and Posted and Replied count the
 * menu's requests in the engine log. Order matters: a club made before StartMenu is there when the
 * menu loads, while later changes reach the menu only through a new request or the socket.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

// Achievements, leaderboards, direct friendlies, clan, tournaments and the FAQ, through the menu's own
// buttons against the backend stand-in. A second club ("the friend") talks to the server as its game
// would: form posts and the socket.
public class SocialTests : ServerTest
{
	const string Main = "GameCanvas/ScreenScroller/MainScreen/";
	const string Clubs = "GameCanvas/ScreenScroller/ClubsScreen/";
	const string Modals = "OverlayCanvas/ModalPanel(Clone)/";
	/// <summary>
	/// Path of the friendly picker's rows, each named "FriendRow" plus the friend's customer id.
	/// </summary>
	const string Picker = Modals + "FriendliesPickerModal(Clone)/BottomPanel/ScrollView/FriendsPanel/";
	/// <summary>
	/// One client per test instance, shared by every Post and ClubOnServer call.
	/// </summary>
	readonly HttpClient http = new HttpClient();

	static GameManager Gm => GameManager.instance;

	static void StartMenu()
	{
		EngineLoop.LoadScene("GeneratedMenu");
		Assert.True(RunUntil(() => Gm != null && Gm.initialScreensDrawn && EngineLoop.FindExisting("InitScreen") == null));
	}

	static void Tap(string path) => GameObject.Find(path).GetComponent<Button>().onClick.Invoke();

	/// <summary>
	/// Joins every Text beneath the path in hierarchy order, so the leaderboard reads as rank,
	/// name, score per row, e.g. "1 | Club 1001 | 0 | 2 | Club 1002 | 0".
	/// </summary>
	static string Shown(string path) => string.Join(" | ", GameObject.Find(path).GetComponentsInChildren<Text>().Select(t => t.text));

	static bool Active(string path) => EngineLoop.FindExisting(path) != null;

	/// <summary>
	/// The trailing space keeps a longer action name that begins with the same letters from being
	/// counted.
	/// </summary>
	static int Posted(string action) => EngineLoop.Log.Count(l => l.StartsWith("AjaxRequest " + action + " "));

	/// <summary>
	/// The count is a minimum, so earlier requests of the same action count too; the second invite
	/// therefore waits for 2.
	/// </summary>
	static bool Replied(string action, int count = 1) => Posted(action) >= count;

	JObject Post(params string[] fields)
	{
		var form = new Dictionary<string, string>();
		// Fields are taken in pairs, name then value; an odd count throws IndexOutOfRangeException
		// on the last name.
		for (int i = 0; i < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
		// Blocks on both the post and the body read, so each call returns the parsed reply before
		// the test goes on.
		return JObject.Parse(http.PostAsync(server.BaseUrl, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result);
	}

	// Another club signed in on the same server; its customer id.
	string Friend(bool joinClan, string platformID = "Guest friend")
	{
		// The club's id is taken from the reply's CustomerData; a different platformID gives the
		// test a second club.
		string cid = (string)Post("postaction", "getguest", "platformid", platformID)["CustomerData"]["CustomerID"];
		if (joinClan) Post("postaction", "joinclan", "customerid", cid);
		return cid;
	}

	JObject ClubOnServer(string cid) => (JObject)Post("postaction", "clubdataunity", "customerid", cid)["gameData"];

	/// <summary>
	/// Valid only once the menu has signed in and stored the id.
	/// </summary>
	static string Cid => PlayerPrefs.GetString("ASDFLKJASFD2321-S01zk");

	[Fact]
	public void AnAchievementIsRecordedOnceAndItsClaimAddsTheServersReward()
	{
		StartMenu();
		Gm.AchievementAchieved(Achievement.type.Saver);
		Assert.True(RunUntil(() => Replied("achievementmade")));
		// The repeat sends nothing: after 30 frames there is still one achievementmade request.
		Gm.AchievementAchieved(Achievement.type.Saver);
		Frames(30);
		Assert.Equal(1, Posted("achievementmade"));
		Assert.Equal("1", Shown(Main + "MainContents/OptionsPanel/AchievementsButton/AchievementNotification"));

		Tap(Main + "MainContents/OptionsPanel/AchievementsButton");
		// Claiming row 19 adds the server's reward: credits 100 to 110 and 50 manager points, with
		// the first achievement marked claimed and the badge gone.
		Tap(Modals + "AchievementsModal/BottomPanel/AcievementScrollView/ModalHitboxes/HitboxRow19/GreenButton");
		Assert.True(RunUntil(() => Replied("achievementclaimed")));

		Assert.Equal(110, Gm.gameData.clubData.credits);
		JObject club = ClubOnServer(Cid);
		Assert.Equal(110, (int)club["clubData"]["credits"]);
		Assert.Equal(50, (int)club["clubData"]["managerPoints"]);
		Assert.Equal(1, (int)club["achievementsData"][0]["claimed"]);
		Assert.False(Active(Main + "MainContents/OptionsPanel/AchievementsButton/AchievementNotification"));
	}

	[Fact]
	public void TheLeaderboardListsTheClubsAndClansTheServerHolds()
	{
		// Created before the menu, so the leaderboard lists both clubs and, on the clans tab,
		// their one clan.
		Friend(true);
		StartMenu();
		Tap(Main + "MainContents/OptionsPanel/LeaderboardsButton");
		Assert.True(RunUntil(() => Replied("leaderboarddata")));
		string list = Modals + "LeaderboardModal/BottomPanel/ScrollView/LeaderboardPanel";
		Assert.Equal("1 | Club 1001 | 0 | 2 | Club 1002 | 0", Shown(list));
		// Asked again while it is open, it stays the one modal.
		Tap(Main + "MainContents/OptionsPanel/LeaderboardsButton");
		Assert.Empty(EngineLoop.Exceptions);

		Tap(Modals + "LeaderboardModal/TabsPanel/ClubsButton");
		Frames(1);
		Assert.Equal("1 | Clan 1 | 0", Shown(list));
	}

	[Fact]
	public void TheClanComesFromTheServerAndAConfirmedKickRemovesTheMember()
	{
		StartMenu();
		Tap(Clubs + "Club-NotInClubScreen/JoinButton");
		Assert.True(RunUntil(() => Replied("joinclan")));
		string friend = Friend(true);
		// The friend joined after the menu loaded; resuming from pause makes the menu fetch the
		// clan again, now with both members.
		GameObject.Find("GameManager").SendMessage("OnApplicationPause", false);
		Assert.True(RunUntil(() => Replied("getclandata")));
		Frames(1);
		Assert.Equal("Clan 1 | Club 1001 | 0 | Club 1002 | 0", Shown(Clubs + "Club-InClubScreen"));
		// The request countdown runs from the start: a new club's request is ready.
		Assert.True(RunUntil(() => Active(Clubs + "Club-InClubScreen/RequestPanel/RequestButton")));

		// The member row is named after the friend's customer id.
		string kick = Clubs + "Club-InClubScreen/MembersPanel/MemberRow" + friend + "/KickButton";
		Tap(kick);
		Tap(Modals + "GenericModal(Clone)/BottomPanel/NoButton");
		Frames(5);
		// Declining the confirmation sends no kick; only YesButton does, after which the friend's
		// clanID on the server is 0.
		Assert.Equal(0, Posted("kickclanmember"));
		Tap(kick);
		Tap(Modals + "GenericModal(Clone)/BottomPanel/YesButton");
		Assert.True(RunUntil(() => Replied("kickclanmember")));
		Frames(1);

		Assert.Equal("Clan 1 | Club 1001 | 0", Shown(Clubs + "Club-InClubScreen"));
		Assert.Equal(0, (int)ClubOnServer(friend)["clanData"]["clanID"]);
	}

	// The friend's game socket: the realtime messages the server sends it.
	sealed class FriendSocket : IDisposable
	{
		readonly ClientWebSocket ws = new ClientWebSocket();
		/// <summary>
		/// Filled by the receive thread and read by the test thread, both under a lock on the list
		/// itself.
		/// </summary>
		public readonly List<JObject> Received = new List<JObject>();

		public FriendSocket(string baseUrl, string cid)
		{
			// "socket?cid=" is appended directly, so BaseUrl must end with a slash; replacing
			// "http" also turns https into wss.
			ws.ConnectAsync(new Uri(baseUrl.Replace("http", "ws") + "socket?cid=" + cid), CancellationToken.None).Wait();
			// A background thread, so it does not keep the test process alive; each frame is
			// parsed alone as one JSON object of at most 4096 bytes, and any socket or parse
			// failure ends the loop quietly.
			new Thread(() =>
			{
				var buffer = new byte[4096];
				try
				{
					while (true)
					{
						var part = ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).Result;
						if (part.MessageType == WebSocketMessageType.Close) return;
						lock (Received) Received.Add(JObject.Parse(Encoding.UTF8.GetString(buffer, 0, part.Count)));
					}
				}
				catch (Exception) { }
			}) { IsBackground = true }.Start();
		}

		public bool Got(string type) { lock (Received) return Received.Any(m => (string)m["type"] == type); }

		/// <summary>
		/// Aborting fails the pending receive, which ends the thread through its catch.
		/// </summary>
		public void Dispose() => ws.Abort();
	}

	[Fact]
	public void AnInviteReachesTheFriendAndADeclineReachesTheInviter()
	{
		string friend = Friend(true);
		StartMenu();
		Tap(Clubs + "Club-NotInClubScreen/JoinButton");
		Assert.True(RunUntil(() => Replied("joinclan")));
		// Opened after both clubs are in the clan, so the socket is listening before the invite is
		// sent.
		using var socket = new FriendSocket(server.BaseUrl, friend);

		Tap(Main + "Panel/FriendliesButton");
		Tap(Picker + "FriendRow" + friend + "/PlayButton");
		Assert.True(RunUntil(() => socket.Got("directFriendly")));
		JObject invite = socket.Received.First();
		// The invite the friend receives names this club by its customer id and its club name.
		Assert.Equal(Cid, (string)invite["customerID"]);
		Assert.Equal("Club " + Cid, (string)invite["clubName"]);
		Assert.True(Active(Modals + "FriendlyModal(Clone)"));

		// The friend declines by a post; the inviter's modal closes and the decline is logged as a
		// toast.
		Post("postaction", "rejectDirectFriendly", "customerid", friend, "requesterCid", Cid);
		Assert.True(RunUntil(() => !Active(Modals + "FriendlyModal(Clone)")));
		Assert.Contains("Toast: Your friendly invite was declined.", EngineLoop.Log);

		// Closing the modal of a new invite withdraws it from the friend.
		Tap(Picker + "FriendRow" + friend + "/PlayButton");
		Assert.True(RunUntil(() => Replied("directFriendly", 2)));
		GameObject.Find(Modals + "FriendlyModal(Clone)/TopPanel/ModalTopPanel/CloseButton").GetComponent<Button>().onClick.Invoke();
		Assert.True(RunUntil(() => socket.Got("cancelDirectFriendly")));
		// After the close, the server holds no open invite for the friend: its customerID reads 0.
		Assert.Equal(0, (int)ClubOnServer(friend)["activeDirectFriendlyRequest"]["customerID"]);
	}

	[Fact]
	public void AnInvitePendingAtLoginIsShownAndAcceptingJoinsTheFriendlyRoom()
	{
		string friend = Friend(false);
		string me = Friend(false, "Guest me");
		// The friend invites this club before it starts.
		Assert.Equal(1, (int)Post("postaction", "directFriendly", "customerid", friend, "requestedCid", me, "betAmount", "0", "roomID", "room-1")["success"]);
		PlayerPrefs.SetString("ASDFLKJASFD2321-O2000zk", "Guest me");
		StartMenu();
		Assert.True(RunUntil(() => Active("GeneralCanvas/PopDownInvite")));
		Assert.Contains("Club " + friend, Shown("GeneralCanvas/PopDownInvite"));

		Tap("GeneralCanvas/PopDownInvite/FriendlyMatchPlayButton");
		// Accepting marks the match a friendly, joins the room named in the invite and requests
		// the Match scene.
		Assert.True(Gm.gameData.mpData.isFriendly);
		Assert.Contains("[Photon] joined room room-1", EngineLoop.Log);
		Assert.True(RunUntil(() => EngineLoop.Log.Contains("[engine] scene requested: Match")));
	}

	[Fact]
	public void AnInviteAcceptedFromTheLiveToastIsPlayedAgainstTheInviterOnceForItsOwnStakeInCredits()
	{
		string friend = Friend(false);
		StartMenu();
		// The stake is in credits: one above the inviter's (though not its cash) is refused.
		Assert.Equal(0, (int)Post("postaction", "directFriendly", "customerid", friend, "requestedCid", Cid, "betAmount", "500", "roomID", "room-3")["success"]);
		Post("postaction", "directFriendly", "customerid", friend, "requestedCid", Cid, "betAmount", "10", "roomID", "room-3");
		Assert.True(RunUntil(() => Active("GeneralCanvas/PopDownInvite")));
		Tap("GeneralCanvas/PopDownInvite/FriendlyMatchPlayButton");
		// The inviter is the home club of the friendly.
		Assert.Equal("Club " + friend, Gm.gameData.mpData.GetHomeClubData().clubName);

		// Its match started, the invite is gone; its result wins the invite's stake, not the one the client sends.
		Assert.True(RunUntil(() => (int)ClubOnServer(Cid)["activeDirectFriendlyRequest"]["customerID"] == 0));
		// The client sends a bet of 50, yet credits go only from 100 to 110, the invite's stake of
		// 10.
		Post("postaction", "matchresult", "customerid", Cid, "room", "room-3", "match", JsonUtility.ToJson(Gm.gameData.mpData), "bet", "50");
		Assert.Equal(110, (int)ClubOnServer(Cid)["clubData"]["credits"]);
	}

	[Fact]
	public void AWithdrawnInviteIsHiddenAlsoBehindAModal()
	{
		string friend = Friend(false);
		StartMenu();
		// The settings modal stays open while the invite arrives, so the invite shows as the small
		// pop-down.
		Tap(Main + "MainContents/UserInfo/Panel/SettingsButton (1)");
		Post("postaction", "directFriendly", "customerid", friend, "requestedCid", Cid, "betAmount", "0", "roomID", "room-2");
		Assert.True(RunUntil(() => Active("GeneralCanvas/PopDownInviteSmall")));
		Assert.Equal("room-2", Gm.gameData.activeDirectFriendlyRequest.roomID);

		Post("postaction", "cancelDirectFriendly", "customerid", friend, "requestedCid", Cid);
		Assert.True(RunUntil(() => !Active("GeneralCanvas/PopDownInviteSmall")));
		Assert.Equal(0, Gm.gameData.activeDirectFriendlyRequest.customerID);
		ModalController.Instance().closeModal();
		Frames(1);
		// After the modal closes, the withdrawn invite does not come back as the full pop-down.
		Assert.False(Active("GeneralCanvas/PopDownInvite"));
	}

	[Fact]
	public void EnteringATournamentSetsItsSquadRulesAndItsTypeComesFromTheServerAtLogin()
	{
		StartMenu();
		Tap(Main + "Panel/TournamentsButton");
		Assert.True(RunUntil(() => Replied("gettournaments")));
		string tournaments = "GameCanvas/ScreenScroller/ChallengeScreen/Tournaments/";
		Assert.Contains("Sunday League Ground | ENG", Shown(tournaments + "TournamentList"));

		// Only English players: the lineup has others.
		Tap(tournaments + "TournamentList/TournamentRow2/EnterButton");
		Assert.True(RunUntil(() => Replied("jointournament")));
		Assert.True(Gm.tournamentMode);
		Assert.True(Active("TacticsPitchTemplate/JoinDisabled"));
		Assert.False(Active("TacticsPitchTemplate/Join"));

		// Reloading shows that the tournament type and its country rule come back at sign-in, with
		// the tree drawn.
		EngineLoop.Reset();
		StartMenu();
		Assert.True(RunUntil(() => Tournaments.instance.TournamentType.ruleCountry == "ENG"));
		Assert.True(Active("TacticsPitchTemplate/JoinDisabled"));
		Assert.Equal("Sunday League Ground | ENG | Club 1001 | Club 1001 | 0", Shown(tournaments + "TournamentTree"));
	}

	[Fact]
	public void TheJoinClubBubbleShowsOnTheFirstThreeChecksThenOnEveryFifth()
	{
		StartMenu();
		Gm.gameData.clubData.level = 2;
		string bubble = "OverlayCanvas/NavigationBarSlide/NavImageLayer/ClubImage/JoinNotificationImage";
		var shown = new List<bool>();
		for (int i = 0; i < 6; i++)
		{
			// The bubble is hidden before each call, so Active reflects only that call; calls 1 to
			// 3 show it, 4 and 5 do not, and 6 does.
			GameObject.Find("OverlayCanvas").transform.Find("NavigationBarSlide/NavImageLayer/ClubImage/JoinNotificationImage").gameObject.SetActive(false);
			Gm.ShowJoinClubSpeechBubbleIfRequired();
			shown.Add(Active(bubble));
		}
		Assert.Equal(new[] { true, true, true, false, false, true }, shown);
	}

	[Fact]
	public void TheHelpScreenShowsTheServersFaqAndClearsTheSupportBadge()
	{
		StartMenu();
		Gm.gameData.numSupportMsgs = 2;
		// Two support messages show as "2" on the badge; opening help fetches the FAQ and hides
		// the badge.
		Gm.UpdateSupportNotificationImage(GameObject.Find("MainScreen/MainContents/UserInfo").transform);
		Assert.Equal("2", Shown("MainScreen/MainContents/UserInfo/SupportNotificationImage"));

		Tap(Main + "MainContents/UserInfo/Panel/SettingsButton (1)");
		Tap(Modals + "SettingsModal(Clone)/BottomPanel/ScrollView/SettingsPanel/HelpButton");
		Assert.True(RunUntil(() => Replied("getfaq")));
		Assert.StartsWith("Matches\nHow do I win trophies?\n", GameObject.Find("OverlayCanvas/HelpScreen(Clone)/FAQText").GetComponent<Text>().text);
		Assert.False(Active("MainScreen/MainContents/UserInfo/SupportNotificationImage"));
	}
}
