using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The club's tournament, on the "Tournaments" object of the menu scene. Tournament types arrive as
/// "tournamentData" in the match-end reply and are kept for the rest of the run.
/// </summary>
public class Tournaments : MonoBehaviour
{
    public static Tournaments instance;

    // Known tournament types by typeID; kept across scene loads.
    static readonly Dictionary<int, TournamentTypeData> tournamentTypes = new Dictionary<int, TournamentTypeData>();
    static bool roundComplete;

    public TournamentTypeData TournamentType = new TournamentTypeData();

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// A type not received yet has no rules.
    /// </summary>
    public static TournamentTypeData GetTournamentTypeData(int typeID)
    {
        TournamentTypeData data;
        if (!tournamentTypes.TryGetValue(typeID, out data)) {
            data = new TournamentTypeData { typeID = typeID };
        }
        return data;
    }

    public void SetTournamentType(int typeID)
    {
        TournamentType = GetTournamentTypeData(typeID);
    }

    /// <summary>
    /// The reply's tournamentData: one tournament type (the fields of TournamentTypeData). It
    /// becomes the club's current type.
    /// </summary>
    public void ParseTournamentData(string json)
    {
        TournamentTypeData data = JsonUtility.FromJson<TournamentTypeData>(json);
        tournamentTypes[data.typeID] = data;
        TournamentType = data;
    }

    /// <summary>
    /// At the end screen of a tournament match; the winner box shows when the menu is drawn next.
    /// </summary>
    public void TournamentRoundComplete()
    {
        roundComplete = true;
    }

    /// <summary>
    /// Shows the tournament panel of the challenge screen. The winner box shows only after a
    /// completed round, not on login (noWinnerBox).
    /// </summary>
    public void InitTournamentTreeScreen(bool showScreen, bool noWinnerBox)
    {
        Transform tournamentPanel = GameObject.Find("ScreenScroller").transform.Find("ChallengeScreen/Tournaments");
        tournamentPanel.gameObject.SetActive(showScreen);
        tournamentPanel.Find("WinnerBox").gameObject.SetActive(!noWinnerBox && roundComplete);
        roundComplete = false;
    }
}
