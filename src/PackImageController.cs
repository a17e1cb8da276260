/*
 * Puts a Resources sprite on this object. Each loader builds the resource name from a prefix and a
 * number, and SetSprite uses a UI Image when there is one and otherwise a SpriteRenderer.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>Pack, coin bundle and cash bundle pictures (Resources "pack-&lt;n&gt;", "coins-&lt;n&gt;", "cash-&lt;n&gt;").</summary>
public class PackImageController : MonoBehaviour
{
	public void LoadPackImage(int packLevel)
	{
		SetSprite("pack-" + packLevel);
	}

	public void LoadCoinImage(int coinLevel)
	{
		SetSprite("coins-" + coinLevel);
	}

	public void LoadCashImage(int cashLevel)
	{
		SetSprite("cash-" + cashLevel);
	}

	void SetSprite(string resource)
	{
		Sprite sprite = Resources.Load<Sprite>(resource);
		if (GetComponent<Image>() != null)
		{
			GetComponent<Image>().sprite = sprite;
		}
		else
		{
			GetComponent<SpriteRenderer>().sprite = sprite;
		}
	}
}
