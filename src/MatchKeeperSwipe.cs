using UnityEngine;

/// <summary>On "KeeperSwipe": the swipe that dives in the 3D keeper view of a shot pause.</summary>
public class MatchKeeperSwipe : MonoBehaviour
{
	public bool timedOut;
	public bool waitUntilReleased;

	// stage 2: while the goalkeeper camera is on and not timedOut, a swipe (after a release when
	// waitUntilReleased) sends the keeper's dive (side, height) to the engine.
}
