using UnityEngine;

/// <summary>
/// A player of the match. playerNum is his shirt, his index in the fixture (1 the keeper); on the pitch
/// his team position is the same number.
/// </summary>
public class cPlayer
{
	public int playerNum;
	public int teamPos;
	public bool onPitch;
	// Set when he comes on; SeController shows the effect once and clears it.
	public bool justSubbed;
	// The AssignedAction he has just started, as a float; SeController resets it once animated.
	public float currentAction = (float)AssignedAction.DEFAULT;
	// 1 fresh, down to 0 worn out.
	public float freshness = 1f;
	public cTeam team;
	// The model that SeController draws for him.
	public GameObject currentObject;
	public SeFixtureInfo.SePlayerInfo playerSetup;

	// Where he is at the start of the current engine state.
	internal v3d pos = new v3d(0f, 0f, 0f);

	public cPlayer(cTeam team, int playerNum, SeFixtureInfo.SePlayerInfo setup)
	{
		this.team = team;
		this.playerNum = playerNum;
		teamPos = playerNum;
		playerSetup = setup;
	}

	public int getPlayerNum()
	{
		return playerNum;
	}

	public float getFitness()
	{
		// stage 2 engine: the player's fitness as the simulation keeps it (running tires, fitnessRegain
		// of the manager level restores); freshness is the same value as a 0..1 bar.
		return freshness;
	}

	/// <summary>Where he is t seconds after the current state's start; a new v3d on every call.</summary>
	public v3d getPosition(float t)
	{
		// stage 2 engine: sample his path through the current state (pos at t = 0).
		return new v3d(pos.vx, pos.vy, pos.vz);
	}

	/// <summary>The way he faces at t, in radians; flip for the swapped ends, locked for a locked shooter.</summary>
	public float getRotation(float t, bool flip, bool locked = false)
	{
		// stage 2 engine: his heading along his path (towards the ball when locked), turned by pi with flip.
		return 0f;
	}

	/// <summary>His speed at t.</summary>
	public float getSpeed(float t)
	{
		// stage 2 engine: the speed along his path at t.
		return 0f;
	}

	/// <summary>His top speed (never 0: SeController divides by it).</summary>
	public float maxSpeed()
	{
		// stage 2 engine: from his pace (playerSetup) and freshness.
		return 8f;
	}

	/// <summary>A pass he is about to make, as SeController shows it: the target and its error radius.</summary>
	public class PassInfo
	{
		public v3d passTarget;
		public float passError;
		public bool isHome;
	}
}
