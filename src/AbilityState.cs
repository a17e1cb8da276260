/// <summary>
/// A player ability as it stands: which ability, whose (team 0 home, 1 away; the player's shirt), what it
/// costs in team power and how it is shown (its name, the card's rarity).
/// </summary>
public class AbilityState
{
	public int abilityID;
	public int teamIndex;
	public int playerIndex;
	public int abilityCost;
	public string name;
	public int rarity;
}
