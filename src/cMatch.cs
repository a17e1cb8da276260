using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The match the engine plays: both teams, the ball, and the current engine state. Positions are not
/// stored per frame: a state starts at time (on the controller's clock) and lasts until nextStateTime,
/// and the players and the ball give their positions at a time since the state's start. At each state's
/// end the engine decides the next one; a side's command (its player's input, or the engine acting for
/// a side that gives none) starts a new state at once.
/// </summary>
public class cMatch
{
	public const float MATCH_SECONDS = 180f;
	// The max-goal win: the first side to this many goals wins at once ("m-3gw").
	public const int MAX_GOALS = 3;
	// Extra time after a level match: sudden death (the next goal wins), then penalties.
	public const float EXTRA_SECONDS = 60f;
	// A side's power bar; it fills from empty in the manager level's abilityCooldown seconds of play.
	public const float MAX_POWER = 10f;
	// The longest shot pause: aims not given by then are made for the side, poorly.
	public const float PAUSE_SECONDS = 3f;
	// The engine acts for a side that has given no command for this long.
	const float IDLE_SECONDS = 3f;
	// How often open play is decided again.
	const float DECIDE_SECONDS = 0.5f;
	const int PENALTY_ROUNDS = 5;
	const float PENALTY_SPOT = 11f;
	// How long the states are kept for replays, and how long a goal's replay goes on after the ball is in.
	const float REPLAY_KEEP = 10f;
	const float REPLAY_AFTER_GOAL = 1f;
	// The step of the clock, possession, power and freshness, whatever the frames.
	const float TICK = 1f / 30f;

	// Engine states (engineState).
	const int PLAY = 1;             // open play: the player on the ball runs with it, the others take their places
	const int PASS = 2;             // a pass or a keeper's throw on its way (next*: the receiver)
	const int MISS = 3;             // a shot gone wide: the ball runs out
	const int KEEPER = 4;           // the keeper holds the ball
	const int SHOT_PAUSE = 5;       // the shot pause: the shooter's and the keeper's aims are awaited
	const int SHOT = 6;             // the shot on its way
	const int GOAL = 7;             // a goal celebrated
	const int TACKLE = 8;           // a tackle being resolved
	const int FREE_BALL = 62;       // the ball loose: the nearest player of each side runs for it
	const int ET_KICKOFF = 122;     // extra time's kick-off set-up
	const int ENDED = 210;          // the period, or the match, is over
	const int KICKOFF = 220;        // a kick-off set-up
	const int KICKOFF_PASS = 224;   // the kick-off pass
	const int PENALTIES = 240;      // the shoot-out's coin toss
	const int PEN_SETUP = 241;      // a kicker on the spot
	const int PEN_PAUSE = 242;      // its shot pause
	const int PEN_SHOT = 243;       // its shot on its way
	const int PEN_RESULT = 244;     // its result shown
	const int SHOOTOUT_OVER = 250;
	// Action codes (action): what the ball is doing, as SeController reads them.
	const int DRIBBLING = 2;
	const int TACKLING = 3;
	const int SHOOTING = 6;
	const int PASSING = 7;
	const int NO_SHOT = 8;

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
	// 0 normal time, 1 extra time.
	public int currentPeriod;
	public int maxGoals = MAX_GOALS;

	// Penalties: 0 home won the toss (and kicks first).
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

	// The controller that draws the match and gets its events, and the time the simulation has reached.
	internal SeController controller;
	internal float now;
	// Once the match is decided: the winner (0 home, 1 away).
	internal bool finished;
	internal int winner = -1;

	// The sides by index (0 home, 1 away): whether the engine plays it (the fixture's isAI), its power
	// and recovery rates (manager level), when it last gave a command, and where its player on the ball runs.
	readonly bool[] isAI = new bool[2];
	readonly float[] powerRate = new float[2];
	readonly float[] recovery = new float[2];
	readonly float[] lastCommand = { -100f, -100f };
	readonly v3d[] dribbleTo = new v3d[2];
	// Players sent somewhere by a command, until they get there.
	readonly Dictionary<cPlayer, v3d> runTo = new Dictionary<cPlayer, v3d>();
	// Players given a run in the state being made.
	readonly HashSet<cPlayer> moved = new HashSet<cPlayer>();
	float simTime;
	// Steps of TICK made; the boost card the engine's side plays once the step is over (0 none).
	int ticks;
	int botCard;
	bool acting;
	cPlayer receiver;
	bool intercepted;
	int kickoffSide;
	TackleResolution.TackleInfo tackle;
	// The shot: the shooting side, the aims given, and its result once kicked.
	int shooter;
	bool aimGiven, diveGiven, penalty;
	float aimAccuracy, aimPower, diveDirection, diveQuality;
	int shotResult;
	const int SCORED = 0, CAUGHT = 1, PARRIED = 2, POST = 3, WIDE = 4;
	// The states of the last REPLAY_KEEP seconds as each started, for replays; the live state while a replay
	// shows an earlier one; the replay a goal asks for (from the kick to just after the goal).
	readonly List<Moment> moments = new List<Moment>();
	Moment liveMoment;
	float replayFrom, replayTo;

	public cMatch(cSoccerEngine engine, SeFixtureInfo.SeFixtureInfoData info)
	{
		soccerEngine = engine;
		matchStats = engine.matchStats;
		teams["home"] = new cTeam(this, "home", info.home);
		teams["away"] = new cTeam(this, "away", info.away);
		ball = new cBall(this);
		isAI[0] = info.home.isAI;
		isAI[1] = info.away.isAI;
		for (int i = 0; i < 2; i++)
		{
			powerRate[i] = MAX_POWER / engine.levelData[i][3];
			recovery[i] = engine.levelData[i][2];
		}
	}

	/// <summary>
	/// The local simulation waits for nothing, so the controller may step it at once: its pause time is
	/// set beyond any match.
	/// </summary>
	public void setController(SeController seController)
	{
		controller = seController;
		controller.pauseTime = float.MaxValue;
	}

	/// <summary>
	/// Steps the match from time by dt and returns the new time (live is true for the live match): each
	/// state that ends on the way makes the next. A goal's replay starts once its end is reached: the
	/// controller rewinds (startPlayback), and a time before the simulation's shows the state the match was
	/// in then, until the live time is back. The match plays the same whatever the frames (advance).
	/// </summary>
	public float update(float time, bool live, float dt)
	{
		if (replayTo > 0f && time >= replayTo && controller != null)
		{
			controller.startPlayback(replayFrom, replayTo);
			time = replayFrom;
			replayTo = 0f;
		}
		float end = time + dt;
		if (firstStateReceived && end < now)
		{
			liveMoment = liveMoment ?? new Moment(this);
			(moments.LastOrDefault(m => m.time <= end) ?? moments[0]).restore(this);
			return end;
		}
		if (liveMoment != null)
		{
			liveMoment.restore(this);
			liveMoment = null;
		}
		if (!firstStateReceived)
		{
			firstStateReceived = true;
			now = simTime = time;
			kickoff(time, 0, KICKOFF, 4f);
		}
		advance(end);
		return end;
	}

	// Plays on to end: each state that ends on the way makes the next, and the clock, possession, power and
	// freshness move on at each state's end and in steps of TICK, never at a frame's end, so that the same
	// commands at the same times play the same match (replay). The engine's side plays its boost card then.
	void advance(float end)
	{
		for (float tick = (ticks + 1) * TICK; nextStateTime <= end || tick <= end; tick = (ticks + 1) * TICK)
		{
			float t = Math.Min(nextStateTime, tick);
			now = t;
			integrate(t);
			if (t == tick)
			{
				ticks++;
			}
			if (t == nextStateTime)
			{
				commit(t);
				next(t);
			}
		}
		now = end;
		int slot = botCard;
		botCard = 0;
		if (slot > 0)
		{
			tell(c => c.PlayBotCardFromHand(slot));
		}
	}

	/// <summary>
	/// A match rejoined, before its controller is set: played again from its kick-off at 0 through the
	/// commands the room kept (given: each its match time, name and arguments), each at its time, to the
	/// time the match had reached.
	/// </summary>
	public void replay(IEnumerable<object> commands, float reached)
	{
		update(0f, true, 0f);
		foreach (object[] command in commands)
		{
			advance((float)command[0]);
			giveAgain((string)command[1], (object[])command[2]);
		}
		advance(reached);
		replayTo = 0f;
	}

	// The clock, possession, power and the players' freshness, up to t.
	void integrate(float t)
	{
		float seg = t - simTime;
		if (seg <= 0f)
		{
			return;
		}
		float mid = (simTime + t) / 2f - time;
		simTime = t;
		if (clockRuns(engineState))
		{
			clock -= seg;
			matchStats.teams[teamInPlay].possession += seg;
			for (int i = 0; i < 2; i++)
			{
				side(i).power = Math.Min(MAX_POWER, side(i).power + powerRate[i] * seg);
			}
		}
		for (int i = 0; i < 2; i++)
		{
			foreach (cPlayer p in side(i).players.Values)
			{
				float effort = p.getSpeed(mid) / p.maxSpeed();
				float change = effort > 0.5f ? -0.006f * effort * effort : 0.004f * recovery[i];
				if (!p.boosted("second-wind") || change > 0f)
				{
					p.freshness = Mathf.Clamp(p.freshness + change * seg, 0.3f, 1f);
				}
			}
		}
	}

	static bool clockRuns(int state)
	{
		return state == PLAY || state == PASS || state == KICKOFF_PASS || state == TACKLE || state == FREE_BALL || state == MISS || state == KEEPER;
	}

	// Everyone stops where the current state has them at t; the next state gives the runs.
	void commit(float t)
	{
		float lt = t - time;
		if (ball.player == null)
		{
			ball.pos = ball.getPosition(lt);
			ball.tgt = copy(ball.pos);
			ball.dur = 0f;
			ball.peak = 0f;
		}
		foreach (cPlayer p in side(0).players.Values.Concat(side(1).players.Values))
		{
			v3d at = p.getPosition(lt);
			if (v3d.dist(at, p.pos) > 0.01f)
			{
				p.face = (float)Math.Atan2(p.tgt.vy - p.pos.vy, p.tgt.vx - p.pos.vx);
			}
			p.pos = at;
			p.tgt = copy(at);
			p.spd = 0f;
			v3d to;
			if (runTo.TryGetValue(p, out to) && v3d.dist(to, at) < 1f)
			{
				runTo.Remove(p);
			}
		}
		moved.Clear();
	}

	void setState(int state, int code, float t, float dur)
	{
		engineState = state;
		action = code;
		time = t;
		nextStateTime = t + (clockRuns(state) && clock > 0f ? Math.Min(dur, clock) : dur);
		moments.Add(new Moment(this));
		moments.RemoveAll(m => m.time < t - REPLAY_KEEP);
	}

	// The current state is over at t: what comes next.
	void next(float t)
	{
		if (clockRuns(engineState) && clock <= 0.001f)
		{
			clock = 0f;
			endPeriod(t);
			return;
		}
		switch (engineState)
		{
			case KICKOFF:
			case ET_KICKOFF:
				kickoffPass(t);
				break;
			case PASS:
			case KICKOFF_PASS:
			case FREE_BALL:
				receive(t);
				break;
			case PLAY:
				play(t);
				break;
			case TACKLE:
				tackleOver(t);
				break;
			case SHOT_PAUSE:
			case PEN_PAUSE:
				kick(t);
				break;
			case SHOT:
			case PEN_SHOT:
				shotOver(t);
				break;
			case MISS:
				keeperBall(t, keeperOf(1 - shooter));
				break;
			case KEEPER:
				cPlayer keeper = ball.player;
				tell(c => c.PerformDropkick());
				startPass(t, keeper, bestPass(keeper) ?? nearestMate(keeper), PASS, 24f);
				break;
			case GOAL:
				tell(c => c.SetGoalScored(false));
				if (currentPeriod > 0 || matchStats.teams["home"].score >= maxGoals || matchStats.teams["away"].score >= maxGoals)
				{
					if (currentPeriod > 0)
					{
						tell(c => c.doOtherActions("m-ft"));
					}
					endPeriod(t);
				}
				else
				{
					kickoff(t, 1 - shooter, KICKOFF, 3f);
				}
				break;
			case ENDED:
				periodOver(t);
				break;
			case PENALTIES:
			case PEN_SETUP:
				penaltyKick(t);
				break;
			case PEN_RESULT:
				penaltyOver(t);
				break;
			case SHOOTOUT_OVER:
				report();
				setState(SHOOTOUT_OVER, NO_SHOT, t, float.MaxValue);
				break;
		}
	}

	// ---- Kick-offs and open play ----

	// Both sides go back to their places, the ball to the centre spot; side kicks off when it is over.
	void kickoff(float t, int kicking, int state, float dur)
	{
		kickoffSide = kicking;
		ball.player = null;
		placeBall(new v3d(0f, 0f, 0f));
		teamInPlay = nextTeamInPlay = name(kicking);
		playerOnBall = nextPlayerOnBall = 0;
		dribbleTo[0] = dribbleTo[1] = null;
		runTo.Clear();
		cPlayer taker = kickoffTaker();
		for (int i = 0; i < 2; i++)
		{
			foreach (cPlayer p in side(i).players.Values)
			{
				v3d to = p == taker ? new v3d(-dir(i) * 0.8f, 0f, 0f) : side(i).basePos(p);
				run(p, to, Math.Max(1f, v3d.dist(p.pos, to) / (dur - 0.5f)));
			}
		}
		setState(state, NO_SHOT, t, dur);
	}

	// The kicking side's most advanced player.
	cPlayer kickoffTaker()
	{
		cTeam tm = side(kickoffSide);
		return tm.players.Values.Where(p => p.slot > 0).OrderByDescending(p => tm.formation[p.slot][1]).ThenBy(p => Math.Abs(tm.formation[p.slot][0] - 3)).First();
	}

	void kickoffPass(float t)
	{
		tell(c => { c.showBall = true; c.PlayMatchStartWhistle(); });
		cPlayer taker = kickoffTaker();
		ball.player = taker;
		playerOnBall = taker.playerNum;
		startPass(t, taker, nearestMate(taker), KICKOFF_PASS, 14f);
	}

	// Open play from t: the side on the ball decides (a command, or the engine for a side that gives
	// none), the side without it presses the player on the ball and may tackle, the others take their places.
	void play(float t)
	{
		int a = index(teamInPlay), d = 1 - a;
		cPlayer h = ball.player;
		cPlayer presser = side(d).players.Values.Where(p => p.slot > 0).OrderBy(p => v3d.dist(p.pos, h.pos)).First();
		if (engineActs(a))
		{
			v3d goal = goalCentre(a);
			float toGoal = v3d.dist(h.pos, goal);
			float pressure = v3d.dist(presser.pos, h.pos);
			if (isAI[a] && rnd() < 0.04f)
			{
				useAbility(a, h);
			}
			if (isAI[a] && rnd() < 0.04f)
			{
				// A boost card from its hand, which the controller deals and shows (advance).
				botCard = 1 + random.Next(4);
			}
			if (h.pos.vx * dir(a) > 0f && (toGoal < 9f || toGoal < 18f && rnd() < 0.45f || toGoal < 30f && rnd() < 0.08f) && act(() => requestShot(a)))
			{
				return;
			}
			cPlayer mate = bestPass(h);
			if (mate != null && (pressure < 4f && rnd() < 0.5f || rnd() < 0.08f) && act(() => requestPass(a, mate.playerNum)))
			{
				return;
			}
			if (dribbleTo[a] == null)
			{
				dribbleTo[a] = inPitch(new v3d(h.pos.vx + dir(a) * 10f, h.pos.vy * 0.6f + (rnd() * 2f - 1f) * 6f, 0f));
			}
		}
		if (engineActs(d) && presser.busyUntil <= t && v3d.dist(presser.pos, h.pos) < 2.2f && rnd() < 0.7f)
		{
			if (isAI[d] && rnd() < 0.1f)
			{
				useAbility(d, presser);
			}
			if (act(() => requestTackle(d, presser.playerNum)))
			{
				return;
			}
		}
		if (dribbleTo[a] != null && v3d.dist(h.pos, dribbleTo[a]) < 1f)
		{
			dribbleTo[a] = null;
		}
		if (dribbleTo[a] != null)
		{
			run(h, dribbleTo[a], h.maxSpeed() * (h.boosted("close-control") ? 0.9f : 0.75f));
		}
		moved.Add(h);
		run(presser, h.getPosition(DECIDE_SECONDS), presser.maxSpeed());
		shape();
		setState(PLAY, h.spd > 0f ? DRIBBLING : 0, t, DECIDE_SECONDS);
	}

	// The players without a run yet: the keepers guard their goals, the side on the ball (or about to
	// have it) pushes up, the other drops between the ball and its goal; a player sent somewhere goes there.
	void shape()
	{
		v3d b = ball.getPosition(0f);
		for (int i = 0; i < 2; i++)
		{
			bool attacking = name(i) == nextTeamInPlay;
			foreach (cPlayer p in side(i).players.Values)
			{
				v3d to;
				if (moved.Contains(p))
				{
					continue;
				}
				if (runTo.TryGetValue(p, out to))
				{
					run(p, to, p.maxSpeed());
					continue;
				}
				if (p.slot == 0)
				{
					float half = soccerEngine.goalSize[i == 0 ? -1 : 1].vy * 0.4f;
					run(p, new v3d(-dir(i) * 50.5f, Mathf.Clamp(b.vy * 0.12f, -half, half), 0f), p.maxSpeed() * 0.6f);
					continue;
				}
				v3d home = side(i).basePos(p);
				float x = attacking ? home.vx + dir(i) * (20f + 0.4f * (b.vx * dir(i) + 52f)) : home.vx + (b.vx - home.vx) * 0.3f;
				if (!attacking && x * dir(i) > b.vx * dir(i) - 3f)
				{
					x = b.vx - dir(i) * 3f;
				}
				run(p, inPitch(new v3d(x, home.vy * 0.8f + b.vy * 0.2f, 0f)), p.maxSpeed() * 0.8f);
			}
		}
	}

	// The team-mate the player on the ball would best pass to: further forward, free of opponents, with
	// none in the way; null if none is better than keeping the ball.
	cPlayer bestPass(cPlayer h)
	{
		int a = index(h.team.homeAway);
		cPlayer best = null;
		float bestScore = -0.5f;
		foreach (cPlayer m in h.team.players.Values)
		{
			if (m == h || m.slot == 0 && h.pos.vx * dir(a) > 0f)
			{
				continue;
			}
			float free = Math.Min(1f, side(1 - a).players.Values.Min(o => v3d.dist(o.pos, m.pos)) / 8f);
			bool blocked = side(1 - a).players.Values.Any(o => distToSegment(o.pos, h.pos, m.pos) < 2.5f);
			float score = m.pos.vx * dir(a) / 52f + 0.6f * free - (blocked ? 0.5f : 0f) - (m.pos.vx * dir(a) < h.pos.vx * dir(a) - 15f ? 0.3f : 0f);
			if (score > bestScore)
			{
				best = m;
				bestScore = score;
			}
		}
		return best;
	}

	cPlayer nearestMate(cPlayer h)
	{
		return h.team.players.Values.Where(m => m != h && m.slot > 0).OrderBy(m => v3d.dist(m.pos, h.pos)).First();
	}

	// ---- Passes, loose balls and receiving ----

	// from passes to a team-mate, or an opponent cuts the pass out; the state lasts until it is taken.
	void startPass(float t, cPlayer from, cPlayer to, int state, float speed)
	{
		int a = index(from.team.homeAway);
		bool pinpoint = from.boosted("pinpoint-pass");
		v3d b = ball.getPosition(0f);
		v3d aim = to.pos;
		if (to.slot > 0)
		{
			float error = pinpoint ? 0.3f : 0.5f + (100f - from.skill) / 40f;
			aim = inPitch(new v3d(to.pos.vx + dir(a) * 2f + (rnd() * 2f - 1f) * error, to.pos.vy + (rnd() * 2f - 1f) * error, 0f));
		}
		float flight = Math.Max(0.3f, v3d.dist(b, aim) / speed);
		cPlayer cut = null;
		foreach (cPlayer o in side(1 - a).players.Values)
		{
			v3d at = nearestOnSegment(o.pos, b, aim);
			float ballTime = v3d.dist(b, at) / speed;
			float reach = v3d.dist(o.pos, at);
			if (!pinpoint && state != KICKOFF_PASS && ballTime > 0.2f && ballTime < flight && reach < 5f && reach / o.maxSpeed() + 0.25f < ballTime && rnd() < 0.5f * (1.2f - from.skill / 100f))
			{
				cut = o;
				aim = at;
				flight = ballTime;
			}
		}
		receiver = cut ?? to;
		intercepted = cut != null;
		ball.player = null;
		flyBall(b, aim, flight, v3d.dist(b, aim) > 25f ? 1.5f : 0f);
		float arrive = Math.Max(flight, v3d.dist(receiver.pos, aim) / receiver.maxSpeed());
		run(receiver, aim, v3d.dist(receiver.pos, aim) / arrive);
		moved.Add(from);
		from.currentAction = (float)AssignedAction.Pass;
		dribbleTo[a] = null;
		playerOnBall = from.playerNum;
		nextPlayerOnBall = receiver.playerNum;
		nextTeamInPlay = receiver.team.homeAway;
		shape();
		setState(state, PASSING, t, arrive);
	}

	// The ball rolls from where it is to rest in roll seconds; the nearest player of each side runs for it.
	void looseBall(float t, v3d rest, float roll)
	{
		ball.player = null;
		flyBall(ball.getPosition(0f), rest, roll, 0f);
		cPlayer first = null;
		float firstTime = float.MaxValue;
		for (int i = 0; i < 2; i++)
		{
			// A player sent to the ball by a command goes for it, else the nearest.
			cPlayer p = side(i).players.Values.OrderBy(q => runTo.ContainsKey(q) && v3d.dist(runTo[q], rest) < 2f ? 0f : 1f).ThenBy(q => v3d.dist(q.pos, rest)).First();
			float arrive = Math.Max(roll, v3d.dist(p.pos, rest) / p.maxSpeed()) + rnd() * 0.2f;
			run(p, rest, p.maxSpeed());
			if (arrive < firstTime)
			{
				first = p;
				firstTime = arrive;
			}
		}
		receiver = first;
		intercepted = false;
		playerOnBall = 0;
		nextPlayerOnBall = first.playerNum;
		nextTeamInPlay = first.team.homeAway;
		shape();
		setState(FREE_BALL, 0, t, firstTime);
	}

	// The receiver takes the ball and looks at his best two options (the vision lines).
	void receive(float t)
	{
		ball.player = receiver;
		teamInPlay = nextTeamInPlay = receiver.team.homeAway;
		playerOnBall = nextPlayerOnBall = receiver.playerNum;
		if (intercepted)
		{
			receiver.currentAction = (float)AssignedAction.Interception;
		}
		dribbleTo[0] = dribbleTo[1] = null;
		int a = index(teamInPlay);
		cPlayer[] options = receiver.team.players.Values.Where(m => m != receiver && m.slot > 0).OrderByDescending(m => m.pos.vx * dir(a)).ToArray();
		vision(a, receiver, options[0].pos, options.Length > 1 ? options[1].pos : goalCentre(a));
		play(t);
	}

	void vision(int a, cPlayer looking, v3d first, v3d second)
	{
		visionTargetHomeAway = a;
		visionTargetID1 = visionTargetID2 = looking.playerNum;
		visionTarget1 = copy(first);
		visionTarget2 = copy(second);
		visionReady = true;
	}

	// ---- Tackles ----

	void tackleOver(float t)
	{
		TackleResolution.TackleInfo info = tackle;
		tell(c => { c.PlayTackleResultAnimation(info.homePlayer, info.awayPlayer, info.homeWins, info.homeOnBall); c.HideTacklebarOnPitch(); });
		cPlayer carrier = info.homeOnBall ? info.homePlayer : info.awayPlayer;
		cPlayer tackler = info.homeOnBall ? info.awayPlayer : info.homePlayer;
		bool tacklerWins = info.homeWins != info.homeOnBall;
		matchStats.teams[info.homeWins ? "home" : "away"].tacklesWon++;
		if (!tacklerWins)
		{
			tackler.busyUntil = t + 1.5f;
			play(t);
			return;
		}
		carrier.busyUntil = t + 1f;
		if (rnd() < 0.25f)
		{
			v3d b = ball.getPosition(0f);
			looseBall(t, inPitch(new v3d(b.vx + (rnd() * 2f - 1f) * 6f, b.vy + (rnd() * 2f - 1f) * 6f, 0f)), 0.8f);
			return;
		}
		ball.player = tackler;
		teamInPlay = nextTeamInPlay = tackler.team.homeAway;
		playerOnBall = nextPlayerOnBall = tackler.playerNum;
		dribbleTo[0] = dribbleTo[1] = null;
		play(t);
	}

	// ---- Shots ----

	// The shot pause: everyone holds still until the shooter's and the keeper's aims are in (the engine
	// aims at once for its own side) or the pause runs out.
	void shotPause(float t, int team, bool forPenalty)
	{
		shooter = team;
		penalty = forPenalty;
		aimGiven = diveGiven = false;
		cPlayer s = ball.player;
		cPlayer k = keeperOf(1 - team);
		v3d goal = goalCentre(team);
		s.face = (float)Math.Atan2(goal.vy - s.pos.vy, goal.vx - s.pos.vx);
		float shootingAttr = Math.Min(100f, s.skill * (s.boosted("power-shot") ? 1.25f : 1f));
		float keeperAttr = Math.Min(100f, k.skill * (k.boosted("safe-hands") ? 1.25f : 1f));
		tell(c => { c.enginePaused = true; c.playerDoingShot = s.playerNum; c.homeTeamDoingShot = team == 0; c.ShowShotPauseVisuals(keeperAttr, team, shootingAttr); });
		setState(forPenalty ? PEN_PAUSE : SHOT_PAUSE, NO_SHOT, t, PAUSE_SECONDS);
		if (isAI[team])
		{
			aimFor(team);
		}
		if (isAI[1 - team])
		{
			diveFor(1 - team);
		}
		if (aimGiven && diveGiven)
		{
			nextStateTime = t;
		}
	}

	void aimFor(int team)
	{
		aimGiven = true;
		aimAccuracy = 0.3f + 0.6f * rnd();
		aimPower = 0.3f + 0.7f * rnd();
	}

	void diveFor(int team)
	{
		diveGiven = true;
		diveDirection = rnd() * 2f - 1f;
		diveQuality = 0.4f + 0.5f * rnd();
	}

	// The ball is struck: where it goes (in, saved, off the post, wide) follows from the aims, the
	// shooter's and keeper's skills and the distance; the keeper dives for it.
	void kick(float t)
	{
		if (!aimGiven)
		{
			if (!isAI[shooter])
			{
				tell(c => c.doTimeoutActions());
			}
			aimFor(shooter);
			aimAccuracy *= 0.5f;
			aimPower *= 0.5f;
		}
		if (!diveGiven)
		{
			diveFor(1 - shooter);
			diveQuality *= 0.5f;
		}
		tell(c => { c.HideShotPauseVisuals(); c.enginePaused = false; });
		cPlayer s = ball.player;
		cPlayer k = keeperOf(1 - shooter);
		int gs = shooter == 0 ? 1 : -1;
		float goalX = gs * cSoccerEngine.PITCH_LENGTH / 2f;
		float width = soccerEngine.goalSize[gs].vy, height = soccerEngine.goalSize[gs].vz;
		v3d from = ball.getPosition(0f);
		float distance = v3d.dist(from, new v3d(goalX, 0f, 0f));
		float shooting = s.skill * (s.boosted("power-shot") ? 1.25f : 1f) / 100f;
		float keeping = k.skill * (k.boosted("safe-hands") ? 1.25f : 1f) / 100f;
		float onTarget = Mathf.Clamp(0.2f + 0.7f * aimAccuracy * (0.5f + 0.5f * shooting) - distance / 200f + (penalty ? 0.3f : 0f), 0.05f, 0.95f);
		float y, z = rnd() * (height - 0.3f);
		bool wrongWay = false;
		if (rnd() < onTarget)
		{
			y = (rnd() * 2f - 1f) * (width / 2f - 0.3f);
			// The keeper's dive, -1 his left to 1 his right (his left is -y at the +x goal).
			float side = y * gs / (width / 2f);
			wrongWay = Math.Abs(side) > 0.25f && diveDirection * side < 0f;
			float save = wrongWay ? 0.05f : Mathf.Clamp(0.3f + 0.5f * diveQuality * keeping - 0.45f * aimPower * shooting + distance / 150f, 0.05f, 0.9f);
			shotResult = rnd() >= save * (penalty ? 0.8f : 1f) ? SCORED : aimPower < 0.6f && rnd() < 0.6f ? CAUGHT : PARRIED;
			matchStats.teams[name(shooter)].shotsOnTarget++;
		}
		else
		{
			shotResult = rnd() < 0.15f ? POST : WIDE;
			float off = shotResult == POST ? width / 2f : width / 2f + 0.5f + rnd() * 3f;
			y = rnd() < 0.5f ? -off : off;
		}
		matchStats.teams[name(shooter)].shots++;
		float depth = shotResult == SCORED ? 1f : shotResult == WIDE ? 3f : -0.6f;
		v3d target = new v3d(goalX + gs * depth, y, z);
		// The result is in within 1.2 s: the controller, which plays a shot at 0.7 speed, turns its camera back
		// about 2 s after the kick, and a result after that shows nothing.
		float flight = Mathf.Clamp(v3d.dist(from, target) / (18f + 16f * aimPower), 0.25f, 1.2f);
		ball.player = null;
		flyBall(from, target, flight, 0.3f);
		float diveY = shotResult == CAUGHT || shotResult == PARRIED ? y : wrongWay ? -y * 0.8f : y * 0.6f;
		v3d diveTo = new v3d(goalX - gs * 0.6f, diveY, 0f);
		run(k, diveTo, v3d.dist(k.pos, diveTo) / flight);
		moved.Add(s);
		s.currentAction = (float)AssignedAction.Shot;
		if (shotResult <= PARRIED)
		{
			cPlayer diver = k;
			bool catching = shotResult == CAUGHT, wrong = wrongWay;
			tell(c => c.queuedKeeperAnim = new SeController.KeeperAnimation(diver, catching, wrong));
		}
		cPlayer option = bestPass(s);
		vision(shooter, s, target, option != null ? option.pos : goalCentre(shooter));
		nextPlayerOnBall = shotResult == CAUGHT ? k.playerNum : 0;
		nextTeamInPlay = shotResult == CAUGHT ? k.team.homeAway : nextTeamInPlay;
		shape();
		setState(penalty ? PEN_SHOT : SHOT, SHOOTING, t, flight);
	}

	void shotOver(float t)
	{
		int gs = shooter == 0 ? 1 : -1;
		v3d b = ball.getPosition(0f);
		if (penalty)
		{
			penaltiesResults.Add(new PenaltyKick { home = shooter == 0, scored = shotResult == SCORED });
			penaltyUpdate = true;
			if (shotResult == CAUGHT || shotResult == PARRIED)
			{
				tell(c => c.doSavedActions());
			}
			else if (shotResult != SCORED)
			{
				tell(c => c.doMissedActions());
			}
			setState(PEN_RESULT, NO_SHOT, t, 2.5f);
			return;
		}
		switch (shotResult)
		{
			case SCORED:
				matchStats.teams[name(shooter)].score++;
				replayFrom = time;
				replayTo = t + REPLAY_AFTER_GOAL;
				tell(c => { c.doGoalActions(shooter == 0); c.SetGoalScored(true); });
				foreach (cPlayer p in side(shooter).players.Values)
				{
					tell(c => c.MakePlayerCelebrate(p));
				}
				setState(GOAL, NO_SHOT, t, 4f);
				break;
			case CAUGHT:
				tell(c => c.doSavedActions());
				keeperBall(t, keeperOf(1 - shooter));
				break;
			case PARRIED:
			case POST:
				tell(c => { if (shotResult == POST) c.doHitPostActions(); else c.doSavedActions(); });
				looseBall(t, inPitch(new v3d(b.vx - gs * (6f + rnd() * 8f), b.vy * 2f + (rnd() * 2f - 1f) * 8f, 0f)), 0.9f);
				break;
			default:
				tell(c => c.doMissedActions());
				flyBall(b, new v3d(b.vx + gs * 3f, b.vy * 1.2f, 0f), 1f, 0f);
				shape();
				setState(MISS, NO_SHOT, t, 1.5f);
				break;
		}
	}

	// The keeper has the ball in his hands (a catch, or a goal kick after a miss).
	void keeperBall(float t, cPlayer keeper)
	{
		ball.player = keeper;
		teamInPlay = nextTeamInPlay = keeper.team.homeAway;
		playerOnBall = nextPlayerOnBall = keeper.playerNum;
		dribbleTo[0] = dribbleTo[1] = null;
		moved.Add(keeper);
		shape();
		setState(KEEPER, NO_SHOT, t, 1.5f);
	}

	// ---- The end of a period, extra time, penalties ----

	void endPeriod(float t)
	{
		if (engineState == TACKLE)
		{
			tell(c => c.HideTacklebarOnPitch());
		}
		ball.player = null;
		playerOnBall = nextPlayerOnBall = 0;
		setState(ENDED, NO_SHOT, t, 3f);
	}

	// After the whistle: level after normal time, extra time; level after extra time, penalties;
	// otherwise the match is decided, and the room hears of it shortly after.
	void periodOver(float t)
	{
		int home = matchStats.teams["home"].score, away = matchStats.teams["away"].score;
		if (finished)
		{
			report();
			setState(ENDED, NO_SHOT, t, float.MaxValue);
		}
		else if (home != away)
		{
			finish(t, home > away ? 0 : 1, ENDED);
		}
		else if (currentPeriod == 0)
		{
			currentPeriod = 1;
			clock = EXTRA_SECONDS;
			kickoff(t, 1, ET_KICKOFF, 3f);
		}
		else
		{
			tossWin = random.Next(2);
			homeTakingFirstPenalty = tossWin == 0;
			tell(c => c.CoinTossNeeded());
			for (int i = 0; i < 2; i++)
			{
				foreach (cPlayer p in side(i).players.Values)
				{
					run(p, new v3d(-dir(i) * 4f, (p.slot - 2) * 4f, 0f), 4f);
				}
			}
			setState(PENALTIES, NO_SHOT, t, 4f);
		}
	}

	void finish(float t, int win, int state)
	{
		winner = win;
		finished = true;
		setState(state, NO_SHOT, t, 2f);
	}

	// The next kick of the shoot-out: the sides take turns, the toss winner first; each side's players
	// take theirs in turn, the keeper last. The kicker is on the spot, the keeper on his line.
	void penaltyKick(float t)
	{
		if (engineState == PEN_SETUP)
		{
			shotPause(t, index(teamInPlay), true);
			return;
		}
		int k = penaltiesResults.Count;
		int team = k % 2 == 0 == homeTakingFirstPenalty ? 0 : 1;
		cPlayer[] order = side(team).players.Values.OrderBy(p => p.slot == 0 ? 99 : p.playerNum).ToArray();
		cPlayer kicker = order[k / 2 % order.Length];
		cPlayer keeper = keeperOf(1 - team);
		float goalX = dir(team) * cSoccerEngine.PITCH_LENGTH / 2f;
		kicker.pos = new v3d(goalX - dir(team) * (PENALTY_SPOT + 1f), 0f, 0f);
		kicker.tgt = new v3d(goalX - dir(team) * (PENALTY_SPOT + 0.6f), 0f, 0f);
		kicker.spd = 1f;
		kicker.face = team == 0 ? 0f : (float)Math.PI;
		keeper.pos = new v3d(goalX - dir(team) * 0.5f, 0f, 0f);
		keeper.tgt = copy(keeper.pos);
		ball.player = kicker;
		teamInPlay = nextTeamInPlay = name(team);
		playerOnBall = nextPlayerOnBall = kicker.playerNum;
		setState(PEN_SETUP, NO_SHOT, t, 2f);
	}

	// Best of PENALTY_ROUNDS kicks each, then kick for kick until one side scores and the other not.
	void penaltyOver(float t)
	{
		int[] scored = new int[2], taken = new int[2];
		foreach (PenaltyKick kick in penaltiesResults)
		{
			taken[kick.home ? 0 : 1]++;
			scored[kick.home ? 0 : 1] += kick.scored ? 1 : 0;
		}
		bool decided = taken[0] == taken[1] && taken[0] >= PENALTY_ROUNDS && scored[0] != scored[1]
			|| taken[0] <= PENALTY_ROUNDS && taken[1] <= PENALTY_ROUNDS && (scored[0] > scored[1] + PENALTY_ROUNDS - taken[1] || scored[1] > scored[0] + PENALTY_ROUNDS - taken[0]);
		if (decided)
		{
			finish(t, scored[0] > scored[1] ? 0 : 1, SHOOTOUT_OVER);
		}
		else
		{
			penaltyKick(t);
		}
	}

	// The realtime layer hears the result, and ends the match for the player.
	void report()
	{
		tell(c => GameObject.Find("Multiplayer").GetComponent<PhotonMultiplayer>().MatchEnded(this));
	}

	// ---- Cards, abilities, substitutions ----

	/// <summary>Plays a legacy boost card for team (0 home, 1 away) at pos (null: no place).</summary>
	public void playCard(int teamID, int cardID, int cost, v3d pos)
	{
		cTeam tm = side(teamID);
		if (tm.power <= cost)
		{
			return;
		}
		given("playCard", teamID, cardID, cost, pos?.vx, pos?.vy);
		v3d at = pos ?? ball.getPosition(now - time);
		cPlayer near = tm.players.Values.Where(p => cardID < 1000 || p.slot > 0).OrderBy(p => v3d.dist(p.getPosition(now - time), at)).First();
		if (cardID > 1000 ? act(() => tm.subOn(cardID - 1000, near.playerNum)) : apply(soccerEngine.powerCards[cardID - 1], near))
		{
			tm.power -= cost;
		}
	}

	/// <summary>Plays a player's ability (the player and team are in state), if his side's power covers its cost.</summary>
	public void playAbility(AbilityState state, ConfigPowerCardData abilityData)
	{
		given("playAbility", state.teamIndex, state.playerIndex, state.abilityID, state.abilityCost);
		cTeam tm = side(state.teamIndex);
		cPlayer p;
		if (tm.power >= state.abilityCost && tm.players.TryGetValue(state.playerIndex, out p) && apply(abilityData, p))
		{
			tm.power -= state.abilityCost;
		}
	}

	// The ability works on the player from its deploy time for its duration (second wind refreshes him).
	bool apply(ConfigPowerCardData data, cPlayer p)
	{
		if (finished || engineState >= PENALTIES)
		{
			return false;
		}
		float from = now + data.powerCardDeployTime[0];
		p.boosts[data.abilityName] = new float[] { from, from + data.powerCardDuration[0] };
		if (data.abilityName == "second-wind")
		{
			p.freshness = 1f;
		}
		return true;
	}

	void useAbility(int team, cPlayer p)
	{
		int id = p.playerSetup.abilities[0];
		ConfigPowerCardData data = soccerEngine.powerCards[id];
		act(() => { playAbility(new AbilityState { abilityID = id, teamIndex = team, playerIndex = p.playerNum, abilityCost = data.powerCardCost[0] }, data); return true; });
	}

	internal bool substitutionAllowed()
	{
		return !finished && engineState < PENALTIES && engineState != SHOT_PAUSE && engineState != SHOT && liveMoment == null;
	}

	// The substitute takes over what the player he replaced was doing.
	internal void substituted(cPlayer off, cPlayer on)
	{
		if (ball.player == off)
		{
			ball.player = on;
		}
		if (receiver == off)
		{
			receiver = on;
		}
		v3d to;
		if (runTo.TryGetValue(off, out to))
		{
			runTo.Remove(off);
			runTo[on] = to;
		}
		string tm = off.team.homeAway;
		playerOnBall = teamInPlay == tm && playerOnBall == off.playerNum ? on.playerNum : playerOnBall;
		nextPlayerOnBall = nextTeamInPlay == tm && nextPlayerOnBall == off.playerNum ? on.playerNum : nextPlayerOnBall;
	}

	// The commands of a side (team 0 home, 1 away): the local player's input (PitchInputHandler, the
	// swingometer and the swipes, the tactics button) and the engine's own side give them alike. Each one
	// returns whether the engine took it; a command the current state does not allow changes nothing.

	/// <summary>The player on the ball passes to the team-mate toShirt (also the keeper holding it).</summary>
	public bool requestPass(int team, int toShirt)
	{
		given("requestPass", team, toShirt);
		cPlayer to;
		if (engineState != PLAY && engineState != KEEPER || ball.player == null || index(ball.player.team.homeAway) != team || !side(team).players.TryGetValue(toShirt, out to) || to == ball.player)
		{
			return false;
		}
		command(team);
		commit(now);
		cPlayer from = ball.player;
		if (engineState == KEEPER)
		{
			tell(c => c.PerformDropkick());
		}
		startPass(now, from, to, PASS, engineState == KEEPER ? 24f : 20f);
		return true;
	}

	/// <summary>The player on the ball runs with it towards target.</summary>
	public bool requestDribble(int team, v3d target)
	{
		given("requestDribble", team, target.vx, target.vy);
		if (engineState != PLAY || index(teamInPlay) != team)
		{
			return false;
		}
		command(team);
		commit(now);
		dribbleTo[team] = inPitch(copy(target));
		ball.player.currentAction = (float)AssignedAction.Dribble;
		play(now);
		return true;
	}

	/// <summary>Player shirt runs to target (off the ball, or to a free ball).</summary>
	public bool requestRun(int team, int shirt, v3d target)
	{
		given("requestRun", team, shirt, target.vx, target.vy);
		cPlayer p;
		if (engineState != PLAY && engineState != FREE_BALL || !side(team).players.TryGetValue(shirt, out p) || p == ball.player)
		{
			return false;
		}
		command(team);
		v3d rest = copy(ball.tgt);
		float roll = Math.Max(0f, ball.dur - (now - time));
		commit(now);
		runTo[p] = inPitch(copy(target));
		if (engineState == PLAY)
		{
			play(now);
		}
		else
		{
			looseBall(now, rest, roll);
		}
		return true;
	}

	/// <summary>Player shirt tries to win the ball from the opponent on it (the tackle bar shows it).</summary>
	public bool requestTackle(int team, int shirt)
	{
		given("requestTackle", team, shirt);
		cPlayer tk, h = ball.player;
		if (engineState != PLAY || h == null || index(teamInPlay) == team || !side(team).players.TryGetValue(shirt, out tk) || tk.busyUntil > now || v3d.dist(tk.getPosition(now - time), h.getPosition(now - time)) > 4f)
		{
			return false;
		}
		command(team);
		commit(now);
		float tackling = tk.skill * (tk.boosted("hard-tackle") ? 1.4f : 1f) * (tk.boosted("iron-wall") ? 1.3f : 1f) * (0.6f + 0.4f * tk.freshness);
		float dribbling = h.skill * (h.boosted("close-control") ? 1.4f : 1f) * (0.6f + 0.4f * h.freshness);
		bool tacklerWins = rnd() < tackling / (tackling + dribbling);
		bool homeOnBall = team == 1;
		tackle = new TackleResolution.TackleInfo
		{
			homePlayer = homeOnBall ? h : tk,
			awayPlayer = homeOnBall ? tk : h,
			homeAttr = Math.Min(100f, homeOnBall ? dribbling : tackling),
			awayAttr = Math.Min(100f, homeOnBall ? tackling : dribbling),
			homeOnBall = homeOnBall,
			homeWins = tacklerWins != homeOnBall
		};
		TackleResolution.TackleInfo info = tackle;
		tell(c => { c.ShowTackleBar(info); c.UpdateTackleBarLocation(info.homePlayer, info.awayPlayer); });
		tk.currentAction = (float)AssignedAction.Tackle;
		run(tk, h.pos, v3d.dist(tk.pos, h.pos) / 0.4f);
		moved.Add(h);
		shape();
		setState(TACKLE, TACKLING, now, 1.2f);
		return true;
	}

	/// <summary>
	/// The player on the ball shoots (in open play, from the opponents' half): the shot pause starts
	/// (controller.ShowShotPauseVisuals); refused, the controller hears controller.ShotRequestWasInvalid(team).
	/// </summary>
	public bool requestShot(int team)
	{
		given("requestShot", team);
		if (engineState != PLAY || index(teamInPlay) != team || ball.getPosition(now - time).vx * dir(team) <= 0f)
		{
			tell(c => c.ShotRequestWasInvalid(team));
			return false;
		}
		command(team);
		commit(now);
		shotPause(now, team, false);
		return true;
	}

	/// <summary>The shooter's aim in the shot pause: accuracy and power 0..1 (1 the best).</summary>
	public void shotAim(int team, float accuracy, float power)
	{
		given("shotAim", team, accuracy, power);
		if ((engineState == SHOT_PAUSE || engineState == PEN_PAUSE) && team == shooter && !aimGiven)
		{
			aimGiven = true;
			aimAccuracy = Mathf.Clamp(accuracy, 0f, 1f);
			aimPower = Mathf.Clamp(power, 0f, 1f);
			nextStateTime = diveGiven ? now : nextStateTime;
		}
	}

	/// <summary>The defending keeper's dive in the shot pause: direction -1 (his left) to 1, quality 0..1.</summary>
	public void keeperAim(int team, float direction, float quality)
	{
		given("keeperAim", team, direction, quality);
		if ((engineState == SHOT_PAUSE || engineState == PEN_PAUSE) && team != shooter && !diveGiven)
		{
			diveGiven = true;
			diveDirection = Mathf.Clamp(direction, -1f, 1f);
			diveQuality = Mathf.Clamp(quality, 0f, 1f);
			nextStateTime = aimGiven ? now : nextStateTime;
		}
	}

	/// <summary>The side plays on in formation formationID (formationdata) from now.</summary>
	public bool requestFormation(int team, int formationID)
	{
		given("requestFormation", team, formationID);
		int[][][] formations = new formationdata().arenaFormations;
		if (formationID < 0 || formationID >= formations.Length || finished)
		{
			return false;
		}
		command(team);
		side(team).formation = formations[formationID];
		return true;
	}

	// A side's command from outside the engine (its player's input, its cards and abilities, a substitution):
	// the room keeps it with its match time, for a rejoined match to give it again (replay).
	internal void given(string name, params object[] args)
	{
		if (!acting)
		{
			object[] command = { now, name, args };
			tell(c => GameObject.Find("Multiplayer").GetComponent<PhotonMultiplayer>().SendCommand(command));
		}
	}

	// A command the room kept (given), given again with the arguments it was sent with.
	void giveAgain(string name, object[] a)
	{
		int team = (int)a[0];
		switch (name)
		{
			case "requestPass": requestPass(team, (int)a[1]); break;
			case "requestDribble": requestDribble(team, new v3d((float)a[1], (float)a[2], 0f)); break;
			case "requestRun": requestRun(team, (int)a[1], new v3d((float)a[2], (float)a[3], 0f)); break;
			case "requestTackle": requestTackle(team, (int)a[1]); break;
			case "requestShot": requestShot(team); break;
			case "shotAim": shotAim(team, (float)a[1], (float)a[2]); break;
			case "keeperAim": keeperAim(team, (float)a[1], (float)a[2]); break;
			case "requestFormation": requestFormation(team, (int)a[1]); break;
			case "playCard": playCard(team, (int)a[1], (int)a[2], a[3] == null ? null : new v3d((float)a[3], (float)a[4], 0f)); break;
			case "playAbility": playAbility(new AbilityState { teamIndex = team, playerIndex = (int)a[1], abilityID = (int)a[2], abilityCost = (int)a[3] }, soccerEngine.powerCards[(int)a[2]]); break;
			case "subOn": side(team).subOn((int)a[1], (int)a[2]); break;
		}
	}

	// ---- Helpers ----

	void command(int team)
	{
		if (!acting)
		{
			lastCommand[team] = now;
		}
	}

	bool act(Func<bool> command)
	{
		acting = true;
		bool taken = command();
		acting = false;
		return taken;
	}

	// The engine decides for its own side, and for the other side while it gives no commands.
	bool engineActs(int team)
	{
		return isAI[team] || now - lastCommand[team] > IDLE_SECONDS;
	}

	void run(cPlayer p, v3d to, float speed)
	{
		p.tgt = copy(to);
		p.spd = speed;
		moved.Add(p);
	}

	void flyBall(v3d from, v3d to, float dur, float peak)
	{
		ball.pos = copy(from);
		ball.tgt = copy(to);
		ball.dur = dur;
		ball.peak = peak;
	}

	void placeBall(v3d at)
	{
		flyBall(at, at, 0f, 0f);
	}

	void tell(Action<SeController> callback)
	{
		if (controller != null)
		{
			callback(controller);
		}
	}

	System.Random random
	{
		get { return soccerEngine.random; }
	}

	float rnd()
	{
		return (float)random.NextDouble();
	}

	cTeam side(int team)
	{
		return teams[name(team)];
	}

	static string name(int team)
	{
		return team == 0 ? "home" : "away";
	}

	static int index(string homeAway)
	{
		return homeAway == "home" ? 0 : 1;
	}

	// The way a side attacks along x: home +1, away -1.
	static float dir(int team)
	{
		return team == 0 ? 1f : -1f;
	}

	static v3d goalCentre(int team)
	{
		return new v3d(dir(team) * cSoccerEngine.PITCH_LENGTH / 2f, 0f, 0f);
	}

	cPlayer keeperOf(int team)
	{
		return side(team).players.Values.First(p => p.slot == 0);
	}

	static v3d copy(v3d v)
	{
		return new v3d(v.vx, v.vy, v.vz);
	}

	static v3d inPitch(v3d v)
	{
		return new v3d(Mathf.Clamp(v.vx, -50f, 50f), Mathf.Clamp(v.vy, -37f, 37f), 0f);
	}

	static v3d nearestOnSegment(v3d p, v3d a, v3d b)
	{
		float dx = b.vx - a.vx, dy = b.vy - a.vy, len = dx * dx + dy * dy;
		float f = len > 0f ? Mathf.Clamp(((p.vx - a.vx) * dx + (p.vy - a.vy) * dy) / len, 0f, 1f) : 0f;
		return new v3d(a.vx + dx * f, a.vy + dy * f, 0f);
	}

	static float distToSegment(v3d p, v3d a, v3d b)
	{
		return v3d.dist(p, nearestOnSegment(p, a, b));
	}

	// Where the ball and the players on the pitch were going, and who had the ball, as a state started.
	sealed class Moment
	{
		internal readonly float time, nextStateTime;
		readonly string teamInPlay, nextTeamInPlay;
		readonly int playerOnBall, nextPlayerOnBall;
		readonly cPlayer holder;
		readonly v3d ballPos, ballTgt;
		readonly float ballDur, ballPeak;
		readonly Dictionary<cPlayer, object[]> paths = new Dictionary<cPlayer, object[]>();

		internal Moment(cMatch m)
		{
			time = m.time;
			nextStateTime = m.nextStateTime;
			teamInPlay = m.teamInPlay;
			nextTeamInPlay = m.nextTeamInPlay;
			playerOnBall = m.playerOnBall;
			nextPlayerOnBall = m.nextPlayerOnBall;
			holder = m.ball.player;
			ballPos = m.ball.pos;
			ballTgt = m.ball.tgt;
			ballDur = m.ball.dur;
			ballPeak = m.ball.peak;
			foreach (cPlayer p in m.side(0).players.Values.Concat(m.side(1).players.Values))
			{
				paths[p] = new object[] { p.pos, p.tgt, p.spd, p.face };
			}
		}

		internal void restore(cMatch m)
		{
			m.time = time;
			m.nextStateTime = nextStateTime;
			m.teamInPlay = teamInPlay;
			m.nextTeamInPlay = nextTeamInPlay;
			m.playerOnBall = playerOnBall;
			m.nextPlayerOnBall = nextPlayerOnBall;
			m.ball.player = holder;
			m.ball.pos = ballPos;
			m.ball.tgt = ballTgt;
			m.ball.dur = ballDur;
			m.ball.peak = ballPeak;
			foreach (KeyValuePair<cPlayer, object[]> path in paths)
			{
				path.Key.pos = (v3d)path.Value[0];
				path.Key.tgt = (v3d)path.Value[1];
				path.Key.spd = (float)path.Value[2];
				path.Key.face = (float)path.Value[3];
			}
		}
	}

	/// <summary>One kick of the shoot-out.</summary>
	public class PenaltyKick
	{
		public bool home;
		public bool scored;
	}
}
