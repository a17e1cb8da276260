/// <summary>
/// One achievement row. Tiers of one goal form a chain: ParentReward numbers the chain,
/// ChildrenNumber is its length and ParentOrder the place in it (1 = first tier).
/// </summary>
public class Achievement
{
	// The int values are the "achievementtype" the server stores (1-based).
	public enum type
	{
		UltimatePack = 1, Collector, VeteranCollector, SuperCollector, Arena2, Arena4, Arena9,
		NovicePlayer, SupremePlayer, UltimatePlayer, ThreeGoalWin, Attacker, SuperAttacker, CleanSheet,
		TightAtTheBack, WinningStreak, Unbeatable, Invincible, Saver, SuperSaver, Hoarder,
		SquadPlayerGood, ProfessionalPlayerGood, VeteranPlayerGood, SquadPlayerSuperb, ProfessionalPlayerSuperb,
		VeteranPlayerSuperb, SquadPlayerElite, ProfessionalPlayerElite, VeteranPlayerElite
	}

	public type AchievementType;
	public int CreditsReward;
	public int ManagerPointsReward;
	public int ParentReward;
	public int ChildrenNumber;
	public int ParentOrder;
	public bool Achieved;
	public bool Claimed;

	public static string GetAchievementName(type achievementType)
	{
		return achievementType.ToString();
	}
}
