using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On "LeftPlayerAbilitySlot": the ability card of the local side's player in focus, cycled as the
/// focus moves from player to player.
/// </summary>
public class MatchCardCycler : MonoBehaviour
{
	readonly Dictionary<int, PlayerAbility[]> abilities = new Dictionary<int, PlayerAbility[]>();
	int currentShirt;

	public void AddAbility(PlayerAbility[] playerAbilities, int shirt)
	{
		abilities[shirt] = playerAbilities;
	}

	public void SetInitialCard(int shirt)
	{
		ShowCard(shirt);
	}

	/// <summary>A shirt without abilities (nobody, 0) leaves the card as it is.</summary>
	public void ShowCard(int shirt)
	{
		PlayerAbility[] shown;
		if (!abilities.TryGetValue(shirt, out shown))
		{
			return;
		}
		currentShirt = shirt;
		AbilityState state = shown[0].GetCurrentState();
		transform.Find("AbilityName").GetComponent<Text>().text = state.name;
		transform.Find("AbilityCost").GetComponent<Text>().text = state.abilityCost.ToString();
		GameObject.Find("MenuGlobals").GetComponent<PlayerAbilityImageController>().LoadAbilityImage(state.abilityID, transform.Find("AbilityIcon"));
	}

	public PlayerAbility[] GetCurrentAbilities()
	{
		return abilities[currentShirt];
	}

	public void UpdateCardRechargeFill(cPlayer player)
	{
		// stage 2: for the player on the card (player.playerNum == the card's shirt), fill the card's
		// recharge bar ("RechargeFill" Image) from how far his side's power is towards the ability's cost.
	}
}
