using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On "AbilityButtons": one button per ability of the local side's player in focus ("AbilityButton0",
/// "AbilityButton1", ...), each showing the ability's name and cost.
/// </summary>
public class AbilityButtonController : MonoBehaviour
{
	// Buttons stay hidden in the tutorial until it shows them, and while a goal is celebrated.
	public bool disabledInTutorial;
	public bool hideButtons;

	readonly Dictionary<int, PlayerAbility[]> abilities = new Dictionary<int, PlayerAbility[]>();
	int shownShirt;
	int buttonsShown;
	PlayerAbility fakeAbility;

	public void AddPlayersAbilities(PlayerAbility[] playerAbilities, int shirt)
	{
		abilities[shirt] = playerAbilities;
	}

	public PlayerAbility GetAbilityForPlayer(int shirt, int slot)
	{
		return abilities[shirt][slot];
	}

	public int GetAbilityCountForPlayer(int shirt)
	{
		return abilities[shirt].Length;
	}

	/// <summary>Shows the buttons of shirt's abilities; a shirt without abilities (nobody, 0) shows none.</summary>
	public void ShowPlayersAbilityButtons(int shirt)
	{
		shownShirt = shirt;
		PlayerAbility[] shown;
		abilities.TryGetValue(shirt, out shown);
		DrawButtons(shown);
	}

	public void RedrawPlayerAbilities()
	{
		ShowPlayersAbilityButtons(shownShirt);
	}

	public void ClearButtonUsed()
	{
		// stage 2: clear the mark of the button whose ability was just used (UsePlayerAbility), so that
		// it can be pressed again.
	}

	/// <summary>The tutorial's ability: shown on the buttons by ShowFakeAbility, not played.</summary>
	public void GenerateFakeAbility(int abilityID)
	{
		ConfigPowerCardData config = GameManager.instance.configData.configPowerCards[abilityID];
		fakeAbility = new PlayerAbility(abilityID, config, 0, 0, null, 1, 1);
	}

	public void ShowFakeAbility()
	{
		DrawButtons(new PlayerAbility[] { fakeAbility });
	}

	void DrawButtons(PlayerAbility[] shown)
	{
		// stage 2: a tap on a button plays its ability through SeController.UsePlayerAbility; which
		// abilities may be used where (own half, opposition half, box, shot pause) is decided here.
		int count = shown == null || disabledInTutorial || hideButtons ? 0 : shown.Length;
		for (int i = 0; i < System.Math.Max(count, buttonsShown); i++)
		{
			Transform button = transform.Find("AbilityButton" + i);
			button.gameObject.SetActive(i < count);
			if (i < count)
			{
				AbilityState state = shown[i].GetCurrentState();
				button.Find("Name").GetComponent<Text>().text = state.name;
				button.Find("Cost").GetComponent<Text>().text = state.abilityCost.ToString();
			}
		}
		buttonsShown = count;
	}
}
