using UnityEngine;

/// <summary>
/// On "MatchCanvas/ShotAimer": the shot meter of a shot pause. Its arrow swings between the shooter's and
/// the keeper's attribute zones (coloured for each side); the shoot button ("AimerShootButton", with a
/// SwingometerButton) takes the shot where the arrow is.
/// </summary>
public class SwingometerController : MonoBehaviour
{
	public bool tutorial;
	public bool clickable = true;
	public bool shootTextShown;
	// The swing's speed factor: 0.6 in the tutorial, else 1.
	public float tutorialMultiplier = 1f;

	bool swinging;
	float keeperAttr;
	float shootingAttr;
	int effectOnNextShow = -1;

	public void SetKeeperColour(Color colour)
	{
		transform.Find("KeeperZone").GetComponent<SpriteRenderer>().color = colour;
	}

	public void SetShootingColour(Color colour)
	{
		transform.Find("ShootingZone").GetComponent<SpriteRenderer>().color = colour;
	}

	public void SetGoalkeeperAttr(float attr)
	{
		keeperAttr = attr;
	}

	public void SetShootingAttr(float attr)
	{
		shootingAttr = attr;
	}

	public bool IsOnScreen()
	{
		return gameObject.activeSelf;
	}

	public bool IsSwinging()
	{
		return swinging;
	}

	public void StopShooting()
	{
		swinging = false;
		gameObject.SetActive(false);
	}

	public void UnpauseSwinging()
	{
		swinging = true;
	}

	public void HideShootButtonAndText()
	{
		transform.Find("AimerShootButton").gameObject.SetActive(false);
		transform.Find("ShootText").gameObject.SetActive(false);
	}

	public void HideCornerShootButton()
	{
		transform.Find("CornerShootButton").gameObject.SetActive(false);
	}

	public void HideGoalkeeperInfo()
	{
		transform.Find("KeeperZone").gameObject.SetActive(false);
	}

	public void ShowGoalkeeperInfo()
	{
		transform.Find("KeeperZone").gameObject.SetActive(true);
	}

	public void CentreShootingAttr()
	{
		// stage 2: the centred layout: the shooting attribute box in the middle of the meter.
	}

	/// <summary>0 keystrokes, 1 burst: shown on the arrow now.</summary>
	public void ShowArrowEffect(int effectID)
	{
		transform.Find("Arrow").GetComponent<Animator>().SetInteger("Effect", effectID);
		transform.Find("Arrow").GetComponent<Animator>().SetTrigger("ShowEffect");
	}

	public void ShowEffectOnNextShow(int effectID)
	{
		effectOnNextShow = effectID;
	}

	// stage 2: the shot pause: show the meter (active, swinging, the queued effectOnNextShow), swing the
	// arrow each frame between the shootingAttr and keeperAttr zones at tutorialMultiplier speed, and on
	// the shoot button (SwingometerButton, only when clickable) stop it and send the shot at the arrow's
	// value to the engine; shootTextShown once the "shoot" hint has been shown.
}
