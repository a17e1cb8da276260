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
	PlayerAbility[] shown;
	// The button pressed (its ability armed for the pitch input), -1 none.
	int usedButton = -1;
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
		shown = null;
		abilities.TryGetValue(shirt, out shown);
		DrawButtons(shown);
	}

	public void RedrawPlayerAbilities()
	{
		ShowPlayersAbilityButtons(shownShirt);
	}

	/// <summary>Clears the mark of the button pressed, so that it can be pressed again.</summary>
	public void ClearButtonUsed()
	{
		usedButton = -1;
		RedrawPlayerAbilities();
	}

	/// <summary>
	/// A tap on button index: its ability (acting on the player shown) is armed for the pitch input's next
	/// command, and the button is marked until ClearButtonUsed.
	/// </summary>
	public void UseAbilityButton(int index)
	{
		if (shown == null || usedButton >= 0 || !shown[index].IsUsable())
		{
			return;
		}
		PlayerAbility ability = shown[index];
		ability.SetTargetPlayer(shownShirt);
		GameObject.Find("PitchInput").GetComponent<PitchInputHandler>().SetButtonAbility(ability);
		usedButton = index;
		RedrawPlayerAbilities();
	}

	/// <summary>The tutorial's ability: shown on the buttons by ShowFakeAbility, not played.</summary>
	public void GenerateFakeAbility(int abilityID)
	{
		ConfigPowerCardData config = GameManager.instance.configData.configPowerCards[abilityID];
		fakeAbility = new PlayerAbility(abilityID, config, 0, 0, null, 1, 1);
	}

	public void ShowFakeAbility()
	{
		shown = null;
		DrawButtons(new PlayerAbility[] { fakeAbility });
	}

	// Each button taps UseAbilityButton with its index; while one is marked, none is interactable.
	void DrawButtons(PlayerAbility[] drawn)
	{
		int count = drawn == null || disabledInTutorial || hideButtons ? 0 : drawn.Length;
		for (int i = 0; i < System.Math.Max(count, buttonsShown); i++)
		{
			Transform button = transform.Find("AbilityButton" + i);
			button.gameObject.SetActive(i < count);
			if (i < count)
			{
				AbilityState state = drawn[i].GetCurrentState();
				button.Find("Name").GetComponent<Text>().text = state.name;
				button.Find("Cost").GetComponent<Text>().text = state.abilityCost.ToString();
				int index = i;
				Button tap = button.GetComponent<Button>();
				tap.onClick.RemoveAllListeners();
				tap.onClick.AddListener(delegate { UseAbilityButton(index); });
				tap.interactable = usedButton < 0;
				button.Find("Used").gameObject.SetActive(i == usedButton);
			}
		}
		buttonsShown = count;
	}
}
