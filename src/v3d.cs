using System;

/// <summary>
/// A point or vector of the match engine: vx along the pitch (home attacks +x, the goals at x = ±52),
/// vy across it, vz the height. A class, so null means "no position" and the static helpers can work
/// in place.
/// </summary>
public class v3d
{
	public float vx, vy, vz;

	public v3d(float x, float y, float z)
	{
		vx = x;
		vy = y;
		vz = z;
	}

	/// <summary>a - b: a new vector with copy, else written into a.</summary>
	public static v3d sub(v3d a, v3d b, bool copy = false)
	{
		v3d r = copy ? new v3d(a.vx, a.vy, a.vz) : a;
		r.vx -= b.vx;
		r.vy -= b.vy;
		r.vz -= b.vz;
		return r;
	}

	/// <summary>a * s: written into a unless copy asks for a new vector.</summary>
	public static v3d scale(v3d a, float s, bool copy = false)
	{
		v3d r = copy ? new v3d(a.vx, a.vy, a.vz) : a;
		r.vx *= s;
		r.vy *= s;
		r.vz *= s;
		return r;
	}

	public static float length(v3d a)
	{
		return (float)Math.Sqrt(a.vx * a.vx + a.vy * a.vy + a.vz * a.vz);
	}

	public static float dist(v3d a, v3d b)
	{
		float dx = a.vx - b.vx, dy = a.vy - b.vy, dz = a.vz - b.vz;
		return (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
	}
}
