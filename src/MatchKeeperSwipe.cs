using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// On "KeeperSwipe": the swipe that dives in the 3D keeper view of the opponent's shot pause (while the
/// goalkeeper camera is on and the pause has not timed out). Sideways it is the dive's direction (-1 the
/// keeper's left, 1 his right), its length the dive's quality, shown on the KeeperPowerBar. A finger that
/// was down when the pause began (waitUntilReleased) must be lifted first.
/// </summary>
public class MatchKeeperSwipe : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	// World units of a swipe that gives a full dive, and of one that goes fully to one side.
	const float FULL_SWIPE = 3f;
	const float FULL_SIDE = 2f;

	public bool timedOut;
	public bool waitUntilReleased;

	Vector3 start;

	public void OnPointerDown(PointerEventData data)
	{
		waitUntilReleased = false;
		start = Input.mousePosition;
	}

	public void OnPointerUp(PointerEventData data)
	{
		SeController se = GameObject.Find("PitchHolder").GetComponent<SeController>();
		if (waitUntilReleased || !MatchBallSwipe.SwipeAllowed(se.GetGoalkeeperCamera(), timedOut))
		{
			waitUntilReleased = false;
			return;
		}
		timedOut = true;
		Vector3 swipe = Input.mousePosition - start;
		float direction = Mathf.Clamp(swipe.x / FULL_SIDE, -1f, 1f);
		float quality = Mathf.Clamp(swipe.magnitude / FULL_SWIPE, 0f, 1f);
		GameObject.Find("MatchCanvas/3DKeeperUI/KeeperPowerBar").GetComponent<ShotPowerBar>().SetPower(quality);
		se.SendKeeperAim(direction, quality);
	}
}
