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

	/// <summary>
	/// Called for every player on the pitch; for the player on the card (of the card's side), fills the
	/// recharge bar ("RechargeFill") with his side's power towards the ability's cost.
	/// </summary>
	public void UpdateCardRechargeFill(cPlayer player)
	{
		PlayerAbility[] shown;
		if (player.playerNum != currentShirt || !abilities.TryGetValue(currentShirt, out shown) || shown[0].GetCurrentState().teamIndex != (player.team.homeAway == "home" ? 0 : 1))
		{
			return;
		}
		transform.Find("RechargeFill").GetComponent<Image>().fillAmount = Mathf.Clamp(player.team.power / shown[0].GetAbilityCost(), 0f, 1f);
	}
}
