using UnityEngine;
using UnityEngine.UI;

/// <summary>On "MenuGlobals": kit images (Resources "kit-&lt;kitID&gt;").</summary>
public class KitImageController : MonoBehaviour
{
	/// <summary>The squad screen's kit button shows the first kit the club owns.</summary>
	public void DrawKitChooseSquadIcon()
	{
		GameObject button = GameObject.Find("ChooseKitButton");
		if (button != null && GameManager.instance.gameData.clubKits.Count > 0)
		{
			LoadKitImage(GameManager.instance.gameData.clubKits[0], button.transform.Find("KitImage"));
		}
	}

	public void LoadKitImage(int kitID, Transform kitImage)
	{
		Sprite sprite = Resources.Load<Sprite>("kit-" + kitID);
		if (kitImage.GetComponent<Image>() != null)
		{
			kitImage.GetComponent<Image>().sprite = sprite;
		}
		else
		{
			kitImage.GetComponent<SpriteRenderer>().sprite = sprite;
		}
	}
}
