using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// On a player's "ClickHitbox": the player a tap on the pitch selects; SetTeam(true) on the local side's.
/// A press plays the ability card chosen (PitchCardController) on a player of the local side, or hands the
/// player to the pitch input (a pass to a team-mate, a tackle on the opponent on the ball). With a sub card
/// chosen the tap is the substitution's (SubPitchButton beside, on the release).
/// </summary>
public class PlayerPitchButton : MonoBehaviour, IPointerDownHandler
{
	int shirt;
	bool isKeeper;
	bool localTeam;

	public void SetPlayer(int shirtNumber, bool keeper)
	{
		shirt = shirtNumber;
		isKeeper = keeper;
	}

	public void SetTeam(bool isLocalTeam)
	{
		localTeam = isLocalTeam;
	}

	public bool IsLocalTeam()
	{
		return localTeam;
	}

	public void OnPointerDown(PointerEventData data)
	{
		PitchCardController cards = GameObject.Find("PitchRaycastZone").GetComponent<PitchCardController>();
		if (cards.SubSet())
		{
			return;
		}
		if (cards.AbilitySet())
		{
			if (localTeam)
			{
				cards.PlayAbilityOn(shirt);
			}
			return;
		}
		GameObject.Find("PitchInput").GetComponent<PitchInputHandler>().PlayerTapped(shirt, localTeam);
	}
}
