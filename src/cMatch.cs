using System.Collections.Generic;

/// <summary>
/// The match the engine plays: both teams, the ball, and the current engine state. Positions are not
/// stored per frame: a state starts at time (on the controller's clock) and lasts until nextStateTime,
/// and the players and the ball give their positions at a time since the state's start.
/// </summary>
public class cMatch
{
	public const float MATCH_SECONDS = 180f;
	// The max-goal win: the first side to this many goals wins at once ("m-3gw").
	public const int MAX_GOALS = 3;

	public cSoccerEngine soccerEngine;
	public Dictionary<string, cTeam> teams = new Dictionary<string, cTeam>();
	public cBall ball;
	public cSoccerEngine.cMatchStats matchStats;

	// The current engine state: its start and the next state's start, on the controller's clock.
	public float time;
	public float nextStateTime;
	// Players are drawn off-screen until the first state is made.
	public bool firstStateReceived;
	public int engineState;
	public int action;

	// Possession: "home" or "away", and the shirt on the ball (0 nobody); next* once the current move ends.
	public string teamInPlay = "home";
	public string nextTeamInPlay = "home";
	public int playerOnBall;
	public int nextPlayerOnBall;

	// Seconds left in the period, counting down.
	public float clock = MATCH_SECONDS;
	// 0 normal time.
	public int currentPeriod;
	public int maxGoals = MAX_GOALS;

	// Penalties: 0 home won the toss.
	public int tossWin;
	public bool penaltyUpdate;
	public List<PenaltyKick> penaltiesResults = new List<PenaltyKick>();
	public bool homeTakingFirstPenalty;

	// Where a player looks for a pass or a shot, for the vision lines (0 home, 1 away; shirt numbers).
	public bool visionReady;
	public v3d visionTarget1 = new v3d(0f, 0f, 0f);
	public v3d visionTarget2 = new v3d(0f, 0f, 0f);
	public int visionTargetHomeAway;
	public int visionTargetID1;
	public int visionTargetID2;

	// The controller that draws the match and gets its events, and the last time update reached.
	internal SeController controller;
	internal float now;

	public cMatch(cSoccerEngine engine, SeFixtureInfo.SeFixtureInfoData info)
	{
		soccerEngine = engine;
		matchStats = engine.matchStats;
		teams["home"] = new cTeam(this, "home", info.home);
		teams["away"] = new cTeam(this, "away", info.away);
		ball = new cBall(this);
	}

	/// <summary>
	/// The local simulation waits for nothing, so the controller may step it at once: its pause time is
	/// set beyond any match. The engine lowers it to hold the match (cards, replays).
	/// </summary>
	public void setController(SeController seController)
	{
		controller = seController;
		controller.pauseTime = float.MaxValue;
	}

	/// <summary>
	/// Steps the match from time by dt and returns the new time (live is true for the live match).
	/// </summary>
	public float update(float time, bool live, float dt)
	{
		// stage 2 engine: the simulation. Make the first state at kick-off (firstStateReceived = true,
		// and controller.showBall when the ball is in play); move through the engine states (set this.time
		// and nextStateTime at each change, engineState and action codes as SeController reads them);
		// run the players and the ball, passes, dribbles, shots, saves (controller.queuedKeeperAnim,
		// the do*Actions and Make* callbacks, enginePaused for shot pauses), tackles, goals into
		// matchStats; count the clock down in play (clock, currentPeriod, extra time, the max-goal win);
		// penalties from engineState 240 (tossWin, penaltiesResults, penaltyUpdate); vision targets;
		// team power for cards and abilities; the engine's own side (isAI in the fixture) acts by itself.
		now = time + dt;
		return now;
	}

	/// <summary>Plays a legacy boost card for team (0 home, 1 away) at pos (null: no place).</summary>
	public void playCard(int teamID, int cardID, int cost, v3d pos)
	{
		// stage 2 engine: refuse the card unless the team's power is above the cost (the check stays
		// here), spend the cost from cTeam.power and apply the card (ids below 1000: the power card's
		// effect near pos; above 1000: a substitution of fixture player cardID - 1000).
	}

	/// <summary>Plays a player's ability (the player and team are in state).</summary>
	public void playAbility(AbilityState state, ConfigPowerCardData abilityData)
	{
		// stage 2 engine: refuse it unless the team's power covers state.abilityCost, spend it, and apply
		// the ability (abilityData: powerCardCost/Duration/DeployTime at level 0) to state.playerIndex of
		// state.teamIndex (0 home, 1 away) for its duration.
	}

	// The commands of a side (team 0 home, 1 away): the local player's input (PitchInputHandler, the
	// swingometer and the swipes, the tactics button) and the engine's own side give them alike. Each one
	// returns whether the engine took it; a command the current state does not allow changes nothing.

	/// <summary>The player on the ball passes to the team-mate toShirt.</summary>
	public bool requestPass(int team, int toShirt)
	{
		// stage 2 engine
		return false;
	}

	/// <summary>The player on the ball runs with it towards target.</summary>
	public bool requestDribble(int team, v3d target)
	{
		// stage 2 engine
		return false;
	}

	/// <summary>Player shirt runs to target (off the ball, or to a free ball).</summary>
	public bool requestRun(int team, int shirt, v3d target)
	{
		// stage 2 engine
		return false;
	}

	/// <summary>Player shirt tries to win the ball from the opponent on the ball (the tackle bar shows it).</summary>
	public bool requestTackle(int team, int shirt)
	{
		// stage 2 engine
		return false;
	}

	/// <summary>
	/// The player on the ball shoots: the shot pause starts (controller.ShowShotPauseVisuals); refused,
	/// the controller hears controller.ShotRequestWasInvalid(team).
	/// </summary>
	public bool requestShot(int team)
	{
		// stage 2 engine
		return false;
	}

	/// <summary>The shooter's aim in the shot pause: accuracy and power 0..1 (1 the best).</summary>
	public void shotAim(int team, float accuracy, float power)
	{
		// stage 2 engine
	}

	/// <summary>The defending keeper's dive in the shot pause: direction -1 (his left) to 1, quality 0..1.</summary>
	public void keeperAim(int team, float direction, float quality)
	{
		// stage 2 engine
	}

	/// <summary>The side plays on in formation formationID (formationdata) from now.</summary>
	public bool requestFormation(int team, int formationID)
	{
		// stage 2 engine
		return false;
	}

	/// <summary>One kick of the shoot-out.</summary>
	public class PenaltyKick
	{
		public bool home;
		public bool scored;
	}
}
