using System;
using System.Collections.Generic;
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
	// 1 fresh, down to 0 worn out: running tires him, standing lets him recover.
	public float freshness = 1f;
	public cTeam team;
	// The model that SeController draws for him.
	public GameObject currentObject;
	public SeFixtureInfo.SePlayerInfo playerSetup;

	// His path through the current engine state: from pos (at the state's start) towards tgt at spd, then
	// standing there.
	internal v3d pos = new v3d(0f, 0f, 0f);
	internal v3d tgt = new v3d(0f, 0f, 0f);
	internal float spd;
	// The way he last faced (radians), kept while he stands.
	internal float face;
	// His place in the formation: 0 the keeper's, 1 to 4 the outfield's (a substitute takes the place of
	// the player he replaces).
	internal int slot;
	// 0..100, from his rating; the engine's own side, whose players carry no rating, plays at 50.
	internal float skill;
	// Abilities in force, by ability name: from and until these match times.
	internal Dictionary<string, float[]> boosts = new Dictionary<string, float[]>();
	// He may not tackle again before this match time.
	internal float busyUntil;

	public cPlayer(cTeam team, int playerNum, SeFixtureInfo.SePlayerInfo setup)
	{
		this.team = team;
		this.playerNum = playerNum;
		teamPos = playerNum;
		playerSetup = setup;
		slot = playerNum - 1;
		skill = setup.rating > 0 ? setup.rating : 50f;
	}

	public int getPlayerNum()
	{
		return playerNum;
	}

	public float getFitness()
	{
		return freshness;
	}

	/// <summary>Where he is t seconds after the current state's start; a new v3d on every call.</summary>
	public v3d getPosition(float t)
	{
		float d = v3d.dist(pos, tgt);
		float f = spd > 0f && d > 0f ? Math.Min(1f, spd * Math.Max(t, 0f) / d) : 0f;
		return new v3d(pos.vx + (tgt.vx - pos.vx) * f, pos.vy + (tgt.vy - pos.vy) * f, 0f);
	}

	/// <summary>
	/// The way he faces at t, in radians: along his run, else towards the ball (the player on the ball, and
	/// a locked shooter, keep the way they faced); turned by pi with flip.
	/// </summary>
	public float getRotation(float t, bool flip, bool locked = false)
	{
		float a = face;
		cBall ball = team.match.ball;
		if (!locked && getSpeed(t) > 0f)
		{
			a = (float)Math.Atan2(tgt.vy - pos.vy, tgt.vx - pos.vx);
		}
		else if (!locked && ball.player != this)
		{
			v3d b = ball.getPosition(t);
			v3d me = getPosition(t);
			if (v3d.dist(b, me) > 0.3f)
			{
				a = (float)Math.Atan2(b.vy - me.vy, b.vx - me.vx);
			}
		}
		return flip ? a + (float)Math.PI : a;
	}

	/// <summary>His speed at t.</summary>
	public float getSpeed(float t)
	{
		return spd > 0f && t < v3d.dist(pos, tgt) / spd ? spd : 0f;
	}

	/// <summary>His top speed: from his skill, less as he tires, more while sprinting.</summary>
	public float maxSpeed()
	{
		return (6f + 3f * skill / 100f) * (0.7f + 0.3f * freshness) * (boosted("sprint") ? 1.3f : 1f);
	}

	// Whether the ability of this name is in force now.
	internal bool boosted(string ability)
	{
		float[] span;
		return boosts.TryGetValue(ability, out span) && team.match.now >= span[0] && team.match.now < span[1];
	}

	/// <summary>A pass he is about to make, as SeController shows it: the target and its error radius.</summary>
	public class PassInfo
	{
		public v3d passTarget;
		public float passError;
		public bool isHome;
	}
}
