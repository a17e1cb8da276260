using UnityEngine;

/// <summary>
/// On "PitchRaycastZone": the card chosen from the hand, waiting for a tap on the pitch: an ability card
/// (PowerCardElement) or a sub card (SubCardController). Choosing one clears the other.
/// </summary>
public class PitchCardController : MonoBehaviour
{
	PlayerAbility ability;
	int abilitySlot;
	PowerCardElement abilitySource;
	SubCardController subSource;

	public bool AbilitySet()
	{
		return abilitySource != null;
	}

	public bool SubSet()
	{
		return subSource != null;
	}

	public PowerCardElement GetAbilitySource()
	{
		return abilitySource;
	}

	public SubCardController GetSubSource()
	{
		return subSource;
	}

	public bool SameAbilitySelected(PlayerAbility selected)
	{
		return ability == selected;
	}

	public void SetAbility(PlayerAbility chosen, int slotIndex, PowerCardElement source)
	{
		ability = chosen;
		abilitySlot = slotIndex;
		abilitySource = source;
	}

	public void ClearAbility()
	{
		ability = null;
		abilitySource = null;
	}

	public void ClearSub()
	{
		subSource = null;
	}

	// stage 2: choosing a sub card (sets subSource, clears the ability) and the tap on the pitch: with an
	// ability chosen, play it with SeController.UsePlayerAbility(ability.GetCurrentState()) (the target
	// player from the tap) and PowerCardController.UsePowerCard(abilitySlot, ability), then clear it and
	// trigger "Deselect"; with a sub chosen, SeController.RequestSubstitution for the tapped player.
}
