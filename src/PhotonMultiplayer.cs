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

    // One connection for the whole run; the component is found again in each scene.
    static readonly LoadBalancingClient client = new LoadBalancingClient();

    /// <summary>
    /// Every caller passes (0, 0).
    /// </summary>
    public void StartTutorialGame(int stage, int level)
    {
        Util.DebugLog("PhotonMultiplayer.StartTutorialGame(" + stage + ", " + level + ")");
        StartMatch(Guid.NewGuid().ToString("N"), new MatchLeagueOrFriendlyData { isInteractiveTutorial = true, isHome = true });
    }

    public void StartTrainingGame()
    {
        Util.DebugLog("PhotonMultiplayer.StartTrainingGame()");
        StartMatch(Guid.NewGuid().ToString("N"), new MatchLeagueOrFriendlyData { isTraining = true, isHome = true });
    }

    /// <summary>
    /// Accepting an invite: the match is played in the inviter's room, so the inviter is home.
    /// </summary>
    public void JoinFriendlyGame(int opponentClubId, string roomID, int betAmount)
    {
        Util.DebugLog("PhotonMultiplayer.JoinFriendlyGame(" + opponentClubId + ", " + roomID + ", " + betAmount + ")");
        StartMatch(roomID, new MatchLeagueOrFriendlyData { isFriendly = true, isHome = false });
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

    void StartMatch(string roomName, MatchLeagueOrFriendlyData matchData)
    {
        if (client.InRoom) {
            client.OpLeaveRoom(false);
        }
        if (!client.IsConnected) {
            client.ConnectToMasterServer();
        }
        client.OpJoinOrCreateRoom(roomName);

        GameManager gm = GameManager.instance;
        gm.gameData.mpData = matchData;
        gm.LoadMatchScene();
    }
}
