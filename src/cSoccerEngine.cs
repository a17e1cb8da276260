using System;
using System.Collections.Generic;

/// <summary>
/// The match engine: a seeded simulation of a small-sided match on the fixture's 104 x 78 pitch, built
/// from the fixture GameManager holds (gm.g_fixInfo). Pitch x runs along the length (home attacks +x,
/// the goals on x = ±52), y across it, z up. SeController draws what it samples from match.
/// </summary>
public class cSoccerEngine
{
	public const float PITCH_LENGTH = 104f;
	public const float PITCH_WIDTH = 78f;
	// The penalty area: 17 deep from the goal line and 17 either side of the centre line (SE.6 draws it).
	public const float BOX_SIZE = 17f;

	public cMatch match;
	public cPlaces places;
	// Goal width (vy) and height (vz) by the side of the pitch the goal is on: 1 the goal home attacks, -1 home's own.
	public Dictionary<int, v3d> goalSize = new Dictionary<int, v3d>();
	// The same object as match.matchStats.
	public cMatchStats matchStats;

	// The engine's only source of chance, seeded, so a match plays the same from the same seed.
	internal System.Random random;
	// Each side's manager-level match data (GameManager.GetManagerLevelMatchData), [0] home, [1] away.
	internal float[][] levelData;
	// The abilities and power cards (by ability id; power cards by card id - 1).
	internal ConfigPowerCardData[] powerCards;

	/// <summary>mode: 0, a match played from its kick-off (the only kind the callers make).</summary>
	public cSoccerEngine(int seed, GameManager gm, int mode)
	{
		random = new System.Random(seed);
		SeFixtureInfo.SeFixtureInfoData info = gm.g_fixInfo.fixtureInfo;
		MatchLeagueOrFriendlyData mp = gm.gameData.mpData;

		// The manager-level goal size helps the user's club: the goal it attacks grows with its level.
		// The engine's own side is at level 1.
		float[] userLevel = gm.GetManagerLevelMatchData(gm.gameData.clubData.level);
		float[] engineLevel = gm.GetManagerLevelMatchData(1);
		float[] homeAttacks = mp.isHome ? userLevel : engineLevel;
		float[] awayAttacks = mp.isHome ? engineLevel : userLevel;
		goalSize[1] = new v3d(0f, homeAttacks[0], homeAttacks[1]);
		goalSize[-1] = new v3d(0f, awayAttacks[0], awayAttacks[1]);
		levelData = new float[][] { homeAttacks, awayAttacks };
		powerCards = gm.configData.configPowerCards;

		places = new cPlaces();
		float goalX = PITCH_LENGTH / 2f;
		places.frontPost = new v3d[] { new v3d(-goalX, goalSize[-1].vy / 2f, 0f), new v3d(goalX, goalSize[1].vy / 2f, 0f) };
		places.backPost = new v3d[] { new v3d(-goalX, -goalSize[-1].vy / 2f, 0f), new v3d(goalX, -goalSize[1].vy / 2f, 0f) };
		places.bottomCorner = new v3d[] { new v3d(-goalX, -PITCH_WIDTH / 2f, 0f), new v3d(goalX, -PITCH_WIDTH / 2f, 0f) };
		places.topCorner = new v3d[] { new v3d(-goalX, PITCH_WIDTH / 2f, 0f), new v3d(goalX, PITCH_WIDTH / 2f, 0f) };
		places.centreSpot = new v3d(0f, 0f, 0f);

		matchStats = new cMatchStats();
		match = new cMatch(this, info);
	}

	/// <summary>
	/// Whether pos is inside the penalty area at the goal on side (1 the +x goal, -1 the -x goal),
	/// the area widened by margin on each side.
	/// </summary>
	public bool inPenaltyArea(v3d pos, int side, float margin)
	{
		float goalX = PITCH_LENGTH / 2f;
		float depth = side * pos.vx - (goalX - BOX_SIZE);
		return depth >= -margin && depth <= BOX_SIZE + margin && Math.Abs(pos.vy) <= BOX_SIZE + margin;
	}

	/// <summary>The point at angle (radians) on the circle of radius around the centre spot.</summary>
	public v3d GetPointOnCircle(float radius, float angle)
	{
		return new v3d(places.centreSpot.vx + radius * (float)Math.Cos(angle), places.centreSpot.vy + radius * (float)Math.Sin(angle), 0f);
	}

	/// <summary>Fixed places on the pitch: per goal, [0] the -x goal and [1] the +x goal.</summary>
	public class cPlaces
	{
		public v3d[] frontPost;
		public v3d[] backPost;
		public v3d[] bottomCorner;
		public v3d[] topCorner;
		public v3d centreSpot;
	}

	/// <summary>The match's statistics, by side ("home", "away").</summary>
	public class cMatchStats
	{
		public Dictionary<string, cTeamStats> teams = new Dictionary<string, cTeamStats>
		{
			{ "home", new cTeamStats() },
			{ "away", new cTeamStats() }
		};
	}

	public class cTeamStats
	{
		public int score;
		public int shots;
		public int shotsOnTarget;
		public int tacklesWon;
		// Seconds with the ball while the clock ran.
		public float possession;
	}
}
