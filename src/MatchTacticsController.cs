using UnityEngine;

/// <summary>
/// On "MatchCanvas/HomeMatchSlots/PlayerCardBar/ChangeTacticsButton": the in-match tactics button, the
/// tactics modal and the count of changes the local side has left.
/// </summary>
public class MatchTacticsController : MonoBehaviour
{
	public bool tutorial;
	public bool tacticsModalVisible;
	public int remainingTactics;

	public void ShowTacticsButton(bool animate)
	{
		// stage 2: show the button (with its count of remainingTactics) when a change may be asked for;
		// animate: slide it in.
	}

	public void HideTacticsButton(bool animate)
	{
		// stage 2: hide the button; animate: slide it out.
	}

	public void ShowOppUsingTactics(bool show)
	{
		// stage 2: show (or hide) the notice that the opponent is changing tactics.
	}

	public void ShowTacticsModal()
	{
		// stage 2: open the tactics modal (tacticsModalVisible) with the formations; a chosen change uses
		// one of remainingTactics and is sent from here (SeController.UnpauseFromTactics sends nothing):
		// the engine's formation change (changeHomeFormation/changeAwayFormation) and the realtime layer.
	}

	public void HideAndResetTactics()
	{
		// stage 2: close the modal (tacticsModalVisible false), hide the opponent notice and the button.
	}
}
