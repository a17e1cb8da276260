using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On "MatchCanvas/HomeMatchSlots/PlayerCardBar/ChangeTacticsButton": the in-match tactics button (its
/// "Count" of the changes the local side has left), the opponent's notice ("OppUsingTactics") and the
/// tactics modal ("MatchCanvas/TacticsModal", a button "Formation&lt;id&gt;" per formation). A tap on the
/// button opens the tactics (the room is this client's own: it answers at once with SeController.
/// TacticsOpened); a formation chosen uses one of the side's changes and the match plays on in it.
/// </summary>
public class MatchTacticsController : MonoBehaviour
{
	public bool tutorial;
	public bool tacticsModalVisible;
	public int remainingTactics;

	void Start()
	{
		GetComponent<Button>().onClick.AddListener(RequestTactics);
		Transform modal = Modal();
		for (int id = 0; id < new formationdata().arenaFormations.Length; id++)
		{
			int formation = id;
			modal.Find("Formation" + id).GetComponent<Button>().onClick.AddListener(delegate { ChooseFormation(formation); });
		}
		modal.gameObject.SetActive(false);
	}

	void Update()
	{
		transform.Find("Count").GetComponent<Text>().text = remainingTactics.ToString();
		GetComponent<Button>().interactable = remainingTactics > 0 && !tacticsModalVisible;
	}

	public void ShowTacticsButton(bool animate)
	{
		gameObject.SetActive(true);
		if (animate)
		{
			GetComponent<Animator>().SetTrigger("SlideIn");
		}
	}

	public void HideTacticsButton(bool animate)
	{
		if (animate)
		{
			GetComponent<Animator>().SetTrigger("SlideOut");
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	public void ShowOppUsingTactics(bool show)
	{
		transform.Find("OppUsingTactics").gameObject.SetActive(show);
	}

	public void ShowTacticsModal()
	{
		Modal().gameObject.SetActive(true);
		tacticsModalVisible = true;
	}

	public void HideAndResetTactics()
	{
		Modal().gameObject.SetActive(false);
		tacticsModalVisible = false;
		ShowOppUsingTactics(false);
	}

	/// <summary>The button: the local side asks for a tactics change.</summary>
	public void RequestTactics()
	{
		SeController se = GameObject.Find("PitchHolder").GetComponent<SeController>();
		if (remainingTactics > 0 && !se.IsSpectator)
		{
			se.TacticsOpened(se.GetLocalTeam());
		}
	}

	/// <summary>A formation chosen in the modal: the engine plays on in it, the pitch draws it, and the room takes one change.</summary>
	public void ChooseFormation(int formationID)
	{
		if (!tacticsModalVisible)
		{
			return;
		}
		SeController se = GameObject.Find("PitchHolder").GetComponent<SeController>();
		int team = se.GetLocalTeam();
		Util.DebugLog("Tactics: requestFormation(" + team + ", " + formationID + ")" + (se.GetMatch().requestFormation(team, formationID) ? " taken" : " refused"));
		if (team == 0)
		{
			se.changeHomeFormation(formationID);
		}
		else
		{
			se.changeAwayFormation(formationID);
		}
		GameObject.Find("Multiplayer").GetComponent<PhotonMultiplayer>().SendTacticsChange(team);
		se.UnpauseFromTactics();
	}

	Transform Modal()
	{
		return GameObject.Find("MatchCanvas").transform.Find("TacticsModal");
	}
}
