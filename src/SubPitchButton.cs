using UnityEngine;

/// <summary>
/// On a player's "ClickHitbox": the player a substitution takes off the pitch when he is tapped while a
/// sub card is chosen.
/// </summary>
public class SubPitchButton : MonoBehaviour
{
	int shirt;
	bool isKeeper;

	public void SetSubButton(int shirtNumber, bool keeper)
	{
		shirt = shirtNumber;
		isKeeper = keeper;
	}

	// stage 2: on a tap of this hitbox with a sub chosen (PitchCardController.SubSet), call
	// SeController.RequestSubstitution(sub's shirt, shirt, local side) and clear the sub; keepers
	// (isKeeper) are replaced by keepers only, if at all.
}
