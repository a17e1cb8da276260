using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// On "PitchSwipe": the swipe that shoots in the 3D shoot view of the local side's shot pause (while the
/// shooting camera is on and the pause has not timed out). Its length is the shot's power, filling the
/// ShotPowerBar; its straightness towards the goal (up the screen) the accuracy, spoilt by power beyond
/// the shooter's attribute mark. An accurate shot (SeController.ShowAccurateShotHappening) is dead straight.
/// </summary>
public class MatchBallSwipe : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	// World units of a swipe at full power; the angle off straight up at which accuracy reaches 0.
	const float FULL_SWIPE = 3f;
	const float WIDEST_ANGLE = 45f;

	public float shootingAttr;
	public bool timedOut;
	public float accurateFactor;
	public bool isAccurateShot;

	Vector3 start;
	bool swiping;

	public void OnPointerDown(PointerEventData data)
	{
		swiping = SwipeAllowed(GameObject.Find("PitchHolder").GetComponent<SeController>().GetShootingCamera(), timedOut);
		start = Input.mousePosition;
	}

	public void OnPointerUp(PointerEventData data)
	{
		SeController se = GameObject.Find("PitchHolder").GetComponent<SeController>();
		if (!swiping || !SwipeAllowed(se.GetShootingCamera(), timedOut))
		{
			return;
		}
		swiping = false;
		Vector3 swipe = Input.mousePosition - start;
		if (swipe.y <= 0f)
		{
			return;
		}
		timedOut = true;
		float power = Mathf.Clamp(swipe.magnitude / FULL_SWIPE, 0f, 1f);
		float accuracy = isAccurateShot ? 1f : Mathf.Clamp(1f - Mathf.Abs((float)System.Math.Atan2(swipe.x, swipe.y) * Mathf.Rad2Deg) / WIDEST_ANGLE, 0f, 1f);
		if (power > shootingAttr / 100f)
		{
			accuracy *= 1f - (power - shootingAttr / 100f);
		}
		isAccurateShot = false;
		GameObject.Find("MatchCanvas/3DShootUI/ShotPowerBar").GetComponent<ShotPowerBar>().SetPower(power);
		se.SendShotAim("PitchSwipe", accuracy, power);
	}

	/// <summary>A swipe counts while its camera is on and the pause has not timed out.</summary>
	public static bool SwipeAllowed(Camera view, bool timedOut)
	{
		return view.enabled && !timedOut;
	}
}
