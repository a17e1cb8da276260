/// <summary>The ball: where it is at a time since the state's start, who holds it and how it spins.</summary>
public class cBall
{
	// The holder, or null when the ball is free.
	public cPlayer player;
	// Spin (radians a second about x, y, z), as calcAngvel last worked it out.
	public v3d angVel = new v3d(0f, 0f, 0f);

	internal cMatch match;
	// Where it is at the start of the current state: the centre spot at kick-off.
	internal v3d pos = new v3d(0f, 0f, 0f);

	public cBall(cMatch match)
	{
		this.match = match;
	}

	/// <summary>Where it is t seconds after the current state's start; a new v3d on every call.</summary>
	public v3d getPosition(float t)
	{
		// stage 2 engine: sample the ball's flight or roll through the current state (pos at t = 0),
		// at the holder's feet while held.
		return new v3d(pos.vx, pos.vy, pos.vz);
	}

	/// <summary>Works out angVel at t from the ball's motion.</summary>
	public void calcAngvel(float t)
	{
		// stage 2 engine: roll without slipping on the ground (speed / radius about the axis across
		// its motion), the kick's spin in the air.
	}
}
