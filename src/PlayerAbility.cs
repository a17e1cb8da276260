using UnityEngine;

/// <summary>
/// One ability of one player in a match: the ability (its config), the player who has it and the side,
/// the uses it has and the player's level. Matches use the level-0 cost of the config.
/// </summary>
public class PlayerAbility
{
	readonly AbilityState state = new AbilityState();
	readonly ConfigPowerCardData config;
	readonly cPlayer player;
	int uses;
	int level;

	/// <summary>team: 0 home, 1 away.</summary>
	public PlayerAbility(int abilityID, ConfigPowerCardData abilityConfig, int shirt, int team, cPlayer abilityPlayer, int usesAllowed, int playerLevel)
	{
		config = abilityConfig;
		player = abilityPlayer;
		uses = usesAllowed;
		level = playerLevel;
		state.abilityID = abilityID;
		state.teamIndex = team;
		state.playerIndex = shirt;
		state.abilityCost = config.powerCardCost[0];
		state.name = Translation.GetText("m-" + config.abilityName);
	}

	/// <summary>The shirt of the player the ability acts on.</summary>
	public void SetTargetPlayer(int shirt)
	{
		state.playerIndex = shirt;
	}

	/// <summary>0..4, the player's card type (PlayerFunctions.GetPlayerCardType).</summary>
	public void SetCardRarity(int rarity)
	{
		state.rarity = rarity;
	}

	public AbilityState GetCurrentState()
	{
		return state;
	}

	public int GetAbilityCost()
	{
		return state.abilityCost;
	}

	/// <summary>Its side's power covers the cost and a use is left.</summary>
	public bool IsUsable()
	{
		return uses > 0 && Controller().getTeamsPower(state.teamIndex) >= state.abilityCost;
	}

	/// <summary>
	/// Plays the ability on its target player through the match (the engine spends the power), using one
	/// of its uses; refused when it is not usable.
	/// </summary>
	public bool Play()
	{
		bool usable = IsUsable();
		Util.DebugLog("Ability " + config.abilityName + " of " + state.playerIndex + (usable ? " played" : " refused") + ", uses left " + (usable ? uses - 1 : uses));
		if (usable)
		{
			uses--;
			Controller().UsePlayerAbility(state);
		}
		return usable;
	}

	static SeController Controller()
	{
		return GameObject.Find("PitchHolder").GetComponent<SeController>();
	}
}
