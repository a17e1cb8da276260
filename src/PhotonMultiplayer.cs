using System;
using System.Collections.Generic;
using Photon.Realtime;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The realtime side of matches, on the "Multiplayer" object of both scenes. A match is played in a
/// room of the Photon cloud, where no other player joins here. Starting a match sets its type in
/// gameData.mpData and loads the "Match" scene; the room tells the game's web service of the match
/// (web RPCs "matchstart" and, with the engine's result, "matchresult", whose answer holds the rewards),
/// and the end of the match shows the end screen.
/// </summary>
public class PhotonMultiplayer : MonoBehaviour
{
    // Sent to the room when the interactive tutorial is finished.
    const byte TUTORIAL_FINISHED_EVENT = 1;
    // Sent to the room while this player watches a replay, and when it is over.
    const byte PLAYBACK_PAUSE_EVENT = 2;
    const byte PLAYBACK_UNPAUSE_EVENT = 3;
    // A side's command in the match, raised to the room's cache; the match time reached, a room property.
    const byte COMMAND_EVENT = 4;
    const string TIME_REACHED = "timeReached";
    // Tactics changes each side may make in a match.
    const int TACTICS_CHANGES = 3;
    // The web service's calls for a match in a room.
    const string MATCH_START_RPC = "matchstart";
    const string MATCH_RESULT_RPC = "matchresult";

    // Tactics changes left [home, away], as the room keeps them; empty until it has told.
    public int[] tacticsUses = new int[0];
    // Set once the match scene has taken the count.
    public bool tacticsSet;

    // One connection for the whole run; the component is found again in each scene.
    static readonly LoadBalancingClient client = new LoadBalancingClient();
    // The credits staked on the friendly being played.
    static int betAmount;

    /// <summary>
    /// Back in the menu after a match (the menu was drawn before), the menu's data is loaded again from
    /// the server, with the match's result in it.
    /// </summary>
    void Start()
    {
        GameManager gm = GameManager.instance;
        if (SceneManager.GetActiveScene().name == "GeneratedMenu" && gm != null && gm.initialScreensDrawn) {
            gm.GetInitialDataNowAuthenticated();
        }
    }

    void Update()
    {
        client.Service();
    }

    /// <summary>
    /// Sent to the background in a match, the connection drops (the room keeps the player's place); back,
    /// the player returns to the menu, from where the match in the room is rejoined.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if (SceneManager.GetActiveScene().name != "Match") {
            return;
        }
        if (paused) {
            client.CurrentRoom.CustomProperties[TIME_REACHED] = GameObject.Find("PitchHolder").GetComponent<SeController>().GetMatch().now;
            client.Disconnect();
            GameManager.instance.ToggleBadConnectionFeedback(true);
        }
        else {
            Connect();
            GameManager.instance.RejoinMatchAfterDisconnect();
        }
    }

    /// <summary>
    /// The engine has decided the match: its result goes into the match data and, through the room, to
    /// the game's web service, which records it and answers the rewards; then the end screen shows (the
    /// stage's end screen in the tutorial, with the tutorial's progress).
    /// </summary>
    public void MatchEnded(cMatch match)
    {
        GameManager gm = GameManager.instance;
        MatchLeagueOrFriendlyData mp = gm.gameData.mpData;
        Dictionary<string, cSoccerEngine.cTeamStats> stats = match.matchStats.teams;
        mp.finalHomeScore = mp.homeClubData.score = stats["home"].score;
        mp.finalAwayScore = mp.awayClubData.score = stats["away"].score;
        mp.result = match.winner == (mp.isHome ? 0 : 1) ? MatchResult.Win : MatchResult.Loss;
        mp.matchStats = new MatchStatsData {
            homePossession = stats["home"].possession, awayPossession = stats["away"].possession,
            homeShots = stats["home"].shots, awayShots = stats["away"].shots,
            homeShotsOnTarget = stats["home"].shotsOnTarget, awayShotsOnTarget = stats["away"].shotsOnTarget,
            homeWonTackle = stats["home"].tacklesWon, awayWonTackle = stats["away"].tacklesWon
        };
        Dictionary<string, string> call = new Dictionary<string, string> { { "room", client.CurrentRoom.Name }, { "match", JsonUtility.ToJson(mp) }, { "bet", betAmount.ToString() } };
        client.OpWebRpc(MATCH_RESULT_RPC, call, reply => {
            Util.DebugLog("PhotonMultiplayer: match recorded " + reply);
            JSONNode rewards = JSON.Parse(reply ?? "{}");
            mp.cashWon = rewards["cashWon"].AsInt;
            mp.creditsWon = rewards["creditsWon"].AsInt;
            mp.gamePointsWon = rewards["gamePointsWon"].AsInt;
            mp.packLevelWon = rewards["packLevelWon"].AsInt;
            mp.packSlot = rewards["packSlot"].AsInt;
            if (mp.isInteractiveTutorial) {
                gm.drawTutorialStageEndScreen(rewards["tutorialWins"].AsInt, rewards["tutorialComplete"].AsInt == 1);
            }
            else {
                gm.drawEndMatchScreen();
            }
        });
    }

    /// <summary>
    /// Every caller passes (0, 0).
    /// </summary>
    public void StartTutorialGame(int stage, int level)
    {
        Util.DebugLog("PhotonMultiplayer.StartTutorialGame(" + stage + ", " + level + ")");
        StartMatch(Guid.NewGuid().ToString("N"), new MatchLeagueOrFriendlyData { isInteractiveTutorial = true, isHome = true }, Translation.GetText("tutorial"));
    }

    public void StartTrainingGame()
    {
        Util.DebugLog("PhotonMultiplayer.StartTrainingGame()");
        StartMatch(Guid.NewGuid().ToString("N"), new MatchLeagueOrFriendlyData { isTraining = true, isHome = true }, Translation.GetText("arenaName-Training"));
    }

    /// <summary>
    /// The menu's play button: a ranked (ladder) match, against the club the matchmaking finds.
    /// </summary>
    public void StartLadderGame()
    {
        Util.DebugLog("PhotonMultiplayer.StartLadderGame()");
        FindMatch(new MatchLeagueOrFriendlyData { isHome = true });
    }

    /// <summary>
    /// The squad screen's Join button in a tournament: the club's match of its current round.
    /// </summary>
    public void StartTournamentGame()
    {
        Util.DebugLog("PhotonMultiplayer.StartTournamentGame()");
        FindMatch(new MatchLeagueOrFriendlyData { isTournament = true, isHome = true });
    }

    /// <summary>
    /// Accepting an invite: the match is played in the inviter's room, so the inviter is home.
    /// </summary>
    public void JoinFriendlyGame(int opponentClubId, string roomID, int betAmount)
    {
        Util.DebugLog("PhotonMultiplayer.JoinFriendlyGame(" + opponentClubId + ", " + roomID + ", " + betAmount + ")");
        DirectFriendlyData inviter = GameManager.instance.gameData.activeDirectFriendlyRequest;
        PhotonMultiplayer.betAmount = betAmount;
        StartMatch(roomID, new MatchLeagueOrFriendlyData { isFriendly = true, isHome = false, friendlyArenaLevel = Util.GetArenaLevel(inviter.gamePoints) }, inviter.clubName);
    }

    /// <summary>
    /// For the room of clubData.roomID. The match data is the server's record of the match in the room
    /// (it came with the club data); only a room that is still there can be rejoined.
    /// </summary>
    public void AttemptReJoinGame(bool newSession, GameType gameType)
    {
        GameManager gm = GameManager.instance;
        string roomID = gm.gameData.clubData.roomID;
        Util.DebugLog("PhotonMultiplayer.AttemptReJoinGame(" + newSession + ", " + gameType + ") room " + roomID);

        Connect();
        if (!client.OpRejoinRoom(roomID)) {
            Util.DebugLog("PhotonMultiplayer: room " + roomID + " is gone, nothing to rejoin");
            return;
        }
        gm.gameData.mpData.isRejoining = true;
        gm.LoadMatchScene();
    }

    /// <summary>
    /// A rejoined match, its engine new, is played again through the commands the room kept, to the match
    /// time the room had reached; that time is returned.
    /// </summary>
    public float ReplayRoom(cMatch match)
    {
        float reached = (float)client.CurrentRoom.CustomProperties[TIME_REACHED];
        match.replay(client.CurrentRoom.EventCache, reached);
        return reached;
    }

    /// <summary>
    /// The next tutorial stage is played in the same room, in a freshly loaded match (the room forgets the
    /// last one's commands).
    /// </summary>
    public void TutorialContinue()
    {
        client.CurrentRoom.EventCache.Clear();
        RecordMatchStart();
        GameManager.instance.LoadMatchScene();
    }

    public void SendPlaybackPause()
    {
        client.OpRaiseEvent(PLAYBACK_PAUSE_EVENT, null);
    }

    public void SendPlaybackUnpause()
    {
        client.OpRaiseEvent(PLAYBACK_UNPAUSE_EVENT, null);
    }

    /// <summary>
    /// Asks the room for the tactics changes left. The room is this client's own, so it answers at once:
    /// a match's full count for each side until changes are made.
    /// </summary>
    public void SendTacticsSyncRequest()
    {
        if (tacticsUses.Length == 0) {
            tacticsUses = new int[] { TACTICS_CHANGES, TACTICS_CHANGES };
        }
        GameObject.Find("PitchHolder").GetComponent<SeController>().SetTacticalChangeCount(tacticsUses);
    }

    /// <summary>
    /// A change made in the match (MatchTacticsController) takes one of its side's (0 home, 1 away) from
    /// the room's count; the room answers with the counts left.
    /// </summary>
    public void SendTacticsChange(int side)
    {
        tacticsUses[side]--;
        SendTacticsSyncRequest();
    }

    /// <summary>A side's command in the match (cMatch.given), kept in the room's cache for a rejoin.</summary>
    public void SendCommand(object[] command)
    {
        client.OpRaiseEvent(COMMAND_EVENT, command, true);
    }

    public void SendTutorialFinishedMessage()
    {
        client.OpRaiseEvent(TUTORIAL_FINISHED_EVENT, null);
    }

    /// <summary>
    /// After a match: the room is left for good.
    /// </summary>
    public void Disconnect()
    {
        client.OpLeaveRoom(false);
        client.Disconnect();
    }

    public void ShowTempInitScreen()
    {
        transform.Find("TempInitScreen").gameObject.SetActive(true);
    }

    public void HideTempInitScreen()
    {
        transform.Find("TempInitScreen").gameObject.SetActive(false);
    }

    /// <summary>
    /// The user's club plays the side matchData.isHome says, in its first kit; the engine's own side,
    /// named opponentName, plays the other in the first kit of another colour.
    /// </summary>
    void StartMatch(string roomName, MatchLeagueOrFriendlyData matchData, string opponentName)
    {
        if (client.InRoom && client.CurrentRoom.Name != roomName) {
            client.OpLeaveRoom(false);
        }
        Connect();
        client.OpJoinOrCreateRoom(roomName);

        GameManager gm = GameManager.instance;
        GameData gd = gm.gameData;
        MPClubData user = new MPClubData { clubName = gd.clubData.clubName, kitID = gd.clubKits[0], gamePoints = gd.clubData.gamePoints };
        KitData userKit = gm.GetKitData(user.kitID);
        KitData opponentKit = Array.Find(gd.kitData, k => k.TextColour != userKit.TextColour);
        MPClubData opponent = new MPClubData { clubName = opponentName, kitID = opponentKit.KitID };
        matchData.homeClubData = matchData.isHome ? user : opponent;
        matchData.awayClubData = matchData.isHome ? opponent : user;
        tacticsUses = new int[0];
        tacticsSet = false;
        gd.mpData = matchData;
        RecordMatchStart();
        gm.LoadMatchScene();
    }

    // A ranked match: the cloud's matchmaking puts the club in a new room, with an opponent found by the
    // web service (by the match's type) for the engine to play.
    void FindMatch(MatchLeagueOrFriendlyData matchData)
    {
        if (client.InRoom) {
            client.OpLeaveRoom(false);
        }
        Connect();
        Dictionary<string, string> expected = new Dictionary<string, string> { { "tournament", matchData.isTournament ? "1" : "0" } };
        client.OpJoinRandomRoom(expected, opponent => StartMatch(client.CurrentRoom.Name, matchData, JsonUtility.FromJson<MPClubData>(opponent).clubName));
    }

    // The cloud knows the client as the signed-in customer.
    void Connect()
    {
        client.UserId = PlayerPrefs.GetString("ASDFLKJASFD2321-S01zk");
        if (!client.IsConnected) {
            client.ConnectToMasterServer();
        }
    }

    // The web service learns that the club plays this match in the room (it is rejoined from there).
    void RecordMatchStart()
    {
        Dictionary<string, string> call = new Dictionary<string, string> { { "room", client.CurrentRoom.Name }, { "match", JsonUtility.ToJson(GameManager.instance.gameData.mpData) } };
        client.OpWebRpc(MATCH_START_RPC, call, reply => Util.DebugLog("PhotonMultiplayer: match started " + reply));
    }
}
