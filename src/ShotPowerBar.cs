using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The power bar of the 3D shoot UI ("ShotPowerBar") and keeper UI ("KeeperPowerBar"): the bar
/// ("Fill") and the attribute marks of the shooter ("ShootingAttrBox") and the keeper ("GKReflexBox").
/// </summary>
public class ShotPowerBar : MonoBehaviour
{
	public void SetPowerBarShootAttrColour(Color colour)
	{
		transform.Find("ShootingAttrBox").GetComponent<Image>().color = colour;
	}

	public void SetPowerBarGoalkeeperAttrColour(Color colour)
	{
		transform.Find("GKReflexBox").GetComponent<Image>().color = colour;
	}

	/// <summary>The shooter's attribute, 0 to 100: the mark's place along the bar.</summary>
	public void SetShootingAttr(float attr)
	{
		transform.Find("ShootingAttrBox").GetComponent<Image>().fillAmount = attr / 100f;
	}

	/// <summary>The keeper's reflexes, 0 to 1.</summary>
	public void SetGKReflexVisual(float reflex)
	{
		transform.Find("GKReflexBox").GetComponent<Image>().fillAmount = reflex;
	}

	/// <summary>The power of the swipe, 0 to 1: the bar's fill.</summary>
	public void SetPower(float power)
	{
		transform.Find("Fill").GetComponent<Image>().fillAmount = power;
	}

	public void ResetBar()
	{
		transform.Find("Fill").GetComponent<Image>().fillAmount = 0f;
	}
}
