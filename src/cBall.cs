using System;

/// <summary>The ball: where it is at a time since the state's start, who holds it and how it spins.</summary>
public class cBall
{
	// The holder, or null when the ball is free.
	public cPlayer player;
	// Spin (radians a second about x, y, z), as calcAngvel last worked it out.
	public v3d angVel = new v3d(0f, 0f, 0f);

	internal cMatch match;
	// Free, it travels from pos (at the state's start) to tgt in dur seconds, rising by peak on the way,
	// and then lies at tgt; held, it is at the holder's feet.
	internal v3d pos = new v3d(0f, 0f, 0f);
	internal v3d tgt = new v3d(0f, 0f, 0f);
	internal float dur;
	internal float peak;

	// Its radius, for rolling.
	const float RADIUS = 0.11f;

	public cBall(cMatch match)
	{
		this.match = match;
	}

	/// <summary>Where it is t seconds after the current state's start; a new v3d on every call.</summary>
	public v3d getPosition(float t)
	{
		if (player != null)
		{
			v3d p = player.getPosition(t);
			float a = player.getRotation(t, false);
			return new v3d(p.vx + 0.6f * (float)Math.Cos(a), p.vy + 0.6f * (float)Math.Sin(a), 0f);
		}
		float f = dur > 0f ? Math.Min(1f, Math.Max(t, 0f) / dur) : 1f;
		return new v3d(pos.vx + (tgt.vx - pos.vx) * f, pos.vy + (tgt.vy - pos.vy) * f, pos.vz + (tgt.vz - pos.vz) * f + 4f * peak * f * (1f - f));
	}

	/// <summary>Works out angVel at t: it turns about the axis across its run, as it rolls.</summary>
	public void calcAngvel(float t)
	{
		v3d a = getPosition(t);
		v3d b = getPosition(t + 0.05f);
		angVel = new v3d(-(b.vy - a.vy) / 0.05f / RADIUS, (b.vx - a.vx) / 0.05f / RADIUS, 0f);
	}
}
