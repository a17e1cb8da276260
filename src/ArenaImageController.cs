/*
 * Puts the arena sprite for a level on the object's UI Image, or else its SpriteRenderer.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>The arena picture (Resources "arena-&lt;level&gt;").</summary>
public class ArenaImageController : MonoBehaviour
{
	public void LoadArenaImage(int arenaLevel)
	{
		Sprite sprite = Resources.Load<Sprite>("arena-" + arenaLevel);
		// The Image wins when both exist; with neither, the SpriteRenderer lookup fails.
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
