using System;
using UnityEngine;

/// <summary>Quaternion helpers of the match engine.</summary>
public static class cQuat
{
	/// <summary>The same rotation at unit length.</summary>
	public static Quaternion Normalize(Quaternion q)
	{
		float n = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
		return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
	}
}
