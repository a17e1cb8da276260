using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// On a player's "ClickHitbox": the player a substitution takes off the pitch when he is tapped while a
/// sub card is chosen (PitchCardController). Only the local side's outfield players are replaced (the
/// bench holds no keeper's place).
/// </summary>
public class SubPitchButton : MonoBehaviour, IPointerUpHandler
{
	int shirt;
	bool isKeeper;

	public void SetSubButton(int shirtNumber, bool keeper)
	{
		shirt = shirtNumber;
		isKeeper = keeper;
	}

	public void OnPointerUp(PointerEventData data)
	{
		PitchCardController cards = GameObject.Find("PitchRaycastZone").GetComponent<PitchCardController>();
		if (cards.SubSet() && !isKeeper && GetComponent<PlayerPitchButton>().IsLocalTeam())
		{
			cards.Substitute(shirt);
		}
	}
}
