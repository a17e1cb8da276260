using System.Collections.Generic;

/// <summary>
/// Every achievement, in enum order, which keeps each tier chain together in ParentOrder order.
/// Rewards go up by tier: 10/20/50 credits and 50/100/200 manager points.
/// </summary>
public class Achievements
{
	// Chain lengths in enum order: UltimatePack; three collectors; three arenas; three win counts;
	// ThreeGoalWin; Attacker, SuperAttacker; CleanSheet; TightAtTheBack; three streaks; three
	// savers; then three player levels for each of good, superb and elite cards.
	static readonly int[] chainLengths = { 1, 3, 3, 3, 1, 2, 1, 1, 3, 3, 3, 3, 3 };
	static readonly int[] creditsRewards = { 10, 20, 50 };
	static readonly int[] managerPointsRewards = { 50, 100, 200 };

	public Dictionary<Achievement.type, Achievement> List = new Dictionary<Achievement.type, Achievement>();

	public Achievements()
	{
		int typeValue = (int)Achievement.type.UltimatePack;
		for (int chain = 0; chain < chainLengths.Length; chain++)
		{
			for (int order = 0; order < chainLengths[chain]; order++)
			{
				Achievement achievement = new Achievement();
				achievement.AchievementType = (Achievement.type)typeValue++;
				achievement.CreditsReward = creditsRewards[order];
				achievement.ManagerPointsReward = managerPointsRewards[order];
				achievement.ParentReward = chain + 1;
				achievement.ChildrenNumber = chainLengths[chain];
				achievement.ParentOrder = order + 1;
				List.Add(achievement.AchievementType, achievement);
			}
		}
	}

	public void SetAchieved(Achievement.type achievementType, bool achieved)
	{
		List[achievementType].Achieved = achieved;
	}

	public void SetClaimed(Achievement.type achievementType, bool claimed)
	{
		List[achievementType].Claimed = claimed;
	}
}
