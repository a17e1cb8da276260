using UnityEngine;

/// <summary>On a player's "ClickHitbox": the player a tap on the pitch selects; SetTeam(true) on the local side's.</summary>
public class PlayerPitchButton : MonoBehaviour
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

	// stage 2: on a tap, hand the player to the pitch input (a pass to him on the local side, a tackle on
	// the other side) and show SeController.ShowPlayerPressedVisualFeedback(shirt, localTeam).
}
