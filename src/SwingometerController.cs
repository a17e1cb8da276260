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

	// Sweeps of the arrow across the meter a second.
	const float SWING_SPEED = 1f;

	bool swinging;
	float keeperAttr;
	float shootingAttr;
	int effectOnNextShow = -1;
	bool centred;
	// Where the arrow stands, 0 to 1, and which way it swings.
	float arrow;
	float direction = 1f;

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

	/// <summary>The centred layout: the shooter's zone in the middle of the meter.</summary>
	public void CentreShootingAttr()
	{
		centred = true;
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

	/// <summary>The local side's shot pause: the meter shows and its arrow swings from the shooter's end.</summary>
	public void StartSwinging()
	{
		gameObject.SetActive(true);
		transform.Find("ShootText").gameObject.SetActive(!shootTextShown);
		arrow = 0f;
		direction = 1f;
		swinging = true;
		if (effectOnNextShow >= 0)
		{
			ShowArrowEffect(effectOnNextShow);
			effectOnNextShow = -1;
		}
	}

	/// <summary>The shoot button: the arrow stops and the shot is aimed where it stands (power in full).</summary>
	public void TakeShot()
	{
		if (!swinging || !clickable)
		{
			return;
		}
		swinging = false;
		shootTextShown = true;
		GameObject.Find("PitchHolder").GetComponent<SeController>().SendShotAim("Swingometer", Accuracy(), 1f);
	}

	/// <summary>
	/// Where the arrow stands (0 the meter's start, 1 its end): 1 in the shooter's zone (as wide as his
	/// attribute, at the start or, centred, in the middle), 0 in the keeper's zone at the end (as wide as
	/// his), falling evenly between.
	/// </summary>
	public float Accuracy()
	{
		float zone = shootingAttr / 100f;
		float zoneStart = centred ? 0.5f - zone / 2f : 0f;
		float keeperStart = 1f - keeperAttr / 100f;
		if (arrow >= keeperStart)
		{
			return 0f;
		}
		if (arrow < zoneStart)
		{
			return Mathf.Clamp(arrow / zoneStart, 0f, 1f);
		}
		return arrow <= zoneStart + zone ? 1f : Mathf.Clamp((keeperStart - arrow) / (keeperStart - zoneStart - zone), 0f, 1f);
	}

	void Update()
	{
		if (!swinging)
		{
			return;
		}
		arrow += direction * SWING_SPEED * tutorialMultiplier * Time.deltaTime;
		if (arrow > 1f || arrow < 0f)
		{
			arrow = Mathf.Clamp(arrow, 0f, 1f);
			direction = -direction;
		}
		transform.Find("Arrow").localEulerAngles = new Vector3(0f, 0f, 90f - 180f * arrow);
	}
}
