using System;
using Photon.Realtime;
using UnityEngine;

/// <summary>
/// The realtime side of matches, on the "Multiplayer" object of both scenes. A match is played in a
/// room of the Photon cloud, where no other player joins here. Starting a match sets its type in
/// gameData.mpData and loads the "Match" scene.
/// </summary>
public class PhotonMultiplayer : MonoBehaviour
{
    // Sent to the room when the interactive tutorial is finished.
    const byte TUTORIAL_FINISHED_EVENT = 1;
    // Sent to the room while this player watches a replay, and when it is over.
    const byte PLAYBACK_PAUSE_EVENT = 2;
    const byte PLAYBACK_UNPAUSE_EVENT = 3;
    // Tactics changes each side may make in a match.
    const int TACTICS_CHANGES = 3;

    // Tactics changes left [home, away], as the room keeps them; empty until it has told.
    public int[] tacticsUses = new int[0];
    // Set once the match scene has taken the count.
    public bool tacticsSet;

    // One connection for the whole run; the component is found again in each scene.
    static readonly LoadBalancingClient client = new LoadBalancingClient();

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
    /// Accepting an invite: the match is played in the inviter's room, so the inviter is home.
    /// </summary>
    public void JoinFriendlyGame(int opponentClubId, string roomID, int betAmount)
    {
        Util.DebugLog("PhotonMultiplayer.JoinFriendlyGame(" + opponentClubId + ", " + roomID + ", " + betAmount + ")");
        DirectFriendlyData inviter = GameManager.instance.gameData.activeDirectFriendlyRequest;
        StartMatch(roomID, new MatchLeagueOrFriendlyData { isFriendly = true, isHome = false, friendlyArenaLevel = Util.GetArenaLevel(inviter.gamePoints) }, inviter.clubName);
    }

    /// <summary>
    /// For the room of clubData.roomID. The match data from the server stays; only a room that is
    /// still there can be rejoined.
    /// </summary>
    public void AttemptReJoinGame(bool newSession, GameType gameType)
    {
        GameManager gm = GameManager.instance;
        string roomID = gm.gameData.clubData.roomID;
        Util.DebugLog("PhotonMultiplayer.AttemptReJoinGame(" + newSession + ", " + gameType + ") room " + roomID);

        if (!client.IsConnected) {
            client.ConnectToMasterServer();
        }
        if (!client.OpRejoinRoom(roomID)) {
            Util.DebugLog("PhotonMultiplayer: room " + roomID + " is gone, nothing to rejoin");
            return;
        }
        // stage 2: the room's match data (the kind of match and both clubs, as StartMatch set them) must
        // be in gameData.mpData again by now; the club data reloaded after a disconnect does not hold it.
        gm.gameData.mpData.isRejoining = true;
        gm.LoadMatchScene();
    }

    /// <summary>
    /// The next tutorial stage is played in the same room, in a freshly loaded match.
    /// </summary>
    public void TutorialContinue()
    {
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
        if (client.InRoom) {
            client.OpLeaveRoom(false);
        }
        if (!client.IsConnected) {
            client.ConnectToMasterServer();
        }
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
        gm.LoadMatchScene();
    }
}
