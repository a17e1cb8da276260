/*
 * Loads an ability's icon sprite from Resources by its ID and puts it on the icon's UI Image, or
 * else on its SpriteRenderer.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>On "MenuGlobals": ability icons (Resources "ability-&lt;abilityID&gt;").</summary>
public class PlayerAbilityImageController : MonoBehaviour
{
	public void LoadAbilityImage(int abilityID, Transform abilityIcon)
	{
		Sprite sprite = Resources.Load<Sprite>("ability-" + abilityID);
		// Image is checked first, so an icon with both gets only the UI sprite.
		if (abilityIcon.GetComponent<Image>() != null)
		{
			abilityIcon.GetComponent<Image>().sprite = sprite;
		}
		else
		{
			abilityIcon.GetComponent<SpriteRenderer>().sprite = sprite;
		}
	}
}
