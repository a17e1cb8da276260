using UnityEngine;

/// <summary>On "PitchSwipe": the swipe that shoots in the 3D shoot view of a shot pause.</summary>
public class MatchBallSwipe : MonoBehaviour
{
	public float shootingAttr;
	public bool timedOut;
	public float accurateFactor;
	public bool isAccurateShot;

	// stage 2: while the shooting camera is on and not timedOut, a swipe over the ball fills the
	// ShotPowerBar and sends the shot (direction, power against shootingAttr; an accurate shot at
	// accurateFactor speed) to the engine.
}
