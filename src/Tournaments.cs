using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// The club's tournament, on the "Tournaments" object of the menu scene. The tournaments on offer
/// come from the server (postaction "gettournaments"), the club's own type also as "tournamentData"
/// in the match-end reply; they are kept for the rest of the run.
/// </summary>
public class Tournaments : MonoBehaviour
{
    public static Tournaments instance;

    [System.Serializable]
    class TournamentsDownload
    {
        public TournamentTypeData[] tournaments = new TournamentTypeData[0];
    }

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
    /// Fills the tournaments panel of the challenge screen from the server.
    /// </summary>
    public void GetTournaments()
    {
        Dictionary<string, string> formData = new Dictionary<string, string>();
        formData.Add("postaction", "gettournaments");
        gameObject.AddComponent<AjaxRequest>().Post(formData, TournamentsCallback);
    }

    /// <summary>
    /// From a tournament's enter button: the club plays in it from now on.
    /// </summary>
    public void EnterTournament(int typeID)
    {
        Dictionary<string, string> formData = new Dictionary<string, string>();
        formData.Add("postaction", "jointournament");
        formData.Add("typeid", typeID.ToString());
        gameObject.AddComponent<AjaxRequest>().Post(formData, TournamentsCallback);
    }

    // {"tournaments":[types], "tournamentData": the club's type (while it plays one), "clubData"
    // (after entering)}: one row per type, with an enter button outside a tournament.
    void TournamentsCallback(UnityWebRequest response)
    {
        GameManager gm = GameManager.instance;
        JSONNode reply = JSON.Parse(response.downloadHandler.text);
        if (reply["clubData"] != null)
        {
            ClubData clubData = JsonUtility.FromJson<GameData>(response.downloadHandler.text).clubData;
            gm.gameData.clubData.tournamentID = clubData.tournamentID;
            gm.gameData.clubData.tournamentTypeID = clubData.tournamentTypeID;
        }
        bool inTournament = gm.gameData.clubData.tournamentID > 0;

        Transform list = GameObject.Find("ScreenScroller").transform.Find("ChallengeScreen/Tournaments/TournamentList");
        foreach (Transform oldRow in list)
        {
            Destroy(oldRow.gameObject);
        }
        foreach (TournamentTypeData type in JsonUtility.FromJson<TournamentsDownload>(response.downloadHandler.text).tournaments)
        {
            tournamentTypes[type.typeID] = type;
            GameObject row = Instantiate(ModalController.Instance().playerRow, list, false);
            row.name = "TournamentRow" + type.typeID;
            row.transform.Find("Name").GetComponent<Text>().text = Util.GetArenaName(type.ArenaLevel);
            row.transform.Find("Value").GetComponent<Text>().text = RulesText(type);
            GameObject enterButton = row.transform.Find("EnterButton").gameObject;
            enterButton.SetActive(!inTournament);
            int typeID = type.typeID;
            enterButton.GetComponent<Button>().onClick.AddListener(delegate { EnterTournament(typeID); });
        }

        if (reply["tournamentData"] != null)
        {
            ParseTournamentData(reply["tournamentData"].ToString());
        }
        // Drawn again with the server's data: the winner box of a round just completed stays.
        if (inTournament)
        {
            InitTournamentTreeScreen(true, !roundComplete);
        }
        roundComplete = false;
    }

    static string RulesText(TournamentTypeData type)
    {
        List<string> rules = new List<string>();
        if (type.ruleArenaLevel > 0)
        {
            rules.Add(Util.GetArenaLevelName(type.ruleArenaLevel));
        }
        if (type.ruleCountry.Length > 0)
        {
            rules.Add(type.ruleCountry);
        }
        if (type.ruleMaxLegend >= 0)
        {
            rules.Add(Translation.GetText("card-level-legend") + " <= " + type.ruleMaxLegend);
        }
        if (type.ruleMaxElite >= 0)
        {
            rules.Add(Translation.GetText("card-level-elite") + " <= " + type.ruleMaxElite);
        }
        if (type.ruleMaxSuperb >= 0)
        {
            rules.Add(Translation.GetText("card-level-superb") + " <= " + type.ruleMaxSuperb);
        }
        return string.Join(", ", rules.ToArray());
    }

    /// <summary>
    /// At the end screen of a tournament match; the winner box shows when the menu is drawn next.
    /// </summary>
    public void TournamentRoundComplete()
    {
        roundComplete = true;
    }

    /// <summary>
    /// Shows the tournament panel of the challenge screen with the club's place in the tree (the draw,
    /// with the rounds each club has won), and puts the squad screen under the tournament's squad
    /// rules. The winner box shows only after a completed round, not on login (noWinnerBox).
    /// </summary>
    public void InitTournamentTreeScreen(bool showScreen, bool noWinnerBox)
    {
        GameManager gm = GameManager.instance;
        Transform tournamentPanel = GameObject.Find("ScreenScroller").transform.Find("ChallengeScreen/Tournaments");
        tournamentPanel.gameObject.SetActive(showScreen);
        tournamentPanel.Find("WinnerBox").gameObject.SetActive(!noWinnerBox && roundComplete);

        Transform tree = tournamentPanel.Find("TournamentTree");
        tree.gameObject.SetActive(true);
        tree.Find("ArenaText").GetComponent<Text>().text = Util.GetArenaName(TournamentType.ArenaLevel);
        tree.Find("RulesText").GetComponent<Text>().text = RulesText(TournamentType);
        tree.Find("ClubName").GetComponent<Text>().text = gm.gameData.clubData.clubName;
        Transform draw = tree.Find("Draw");
        foreach (Transform oldRow in draw)
        {
            Destroy(oldRow.gameObject);
        }
        for (int i = 0; i < TournamentType.clubs.Length; i++)
        {
            GameObject row = Instantiate(ModalController.Instance().playerRow, draw, false);
            row.name = "DrawRow" + i;
            row.transform.Find("Name").GetComponent<Text>().text = TournamentType.clubs[i];
            row.transform.Find("Value").GetComponent<Text>().text = TournamentType.roundsWon[i].ToString();
        }

        gm.tournamentMode = true;
        gm.tournamentModeTypeID = gm.gameData.clubData.tournamentTypeID;
        gm.redrawSquadScreen();
    }
}
