/*
 * Gathers the clan badge sprites and puts one on a UI Image or a SpriteRenderer by badge ID.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>On "MenuGlobals": clan badges, Resources "clan-badge-0", "clan-badge-1", ... in id order.</summary>
public class ClanImageController : MonoBehaviour
{
	public Sprite[] clanBadges;

	void Awake()
	{
		// Only a null array is filled, so badges assigned in the Inspector are kept.
		if (clanBadges == null)
		{
			List<Sprite> badges = new List<Sprite>();
			// Loads clan-badge-0, clan-badge-1 and so on until the first missing index, so a gap
			// in the numbering ends the list.
			for (Sprite badge; (badge = Resources.Load<Sprite>("clan-badge-" + badges.Count)) != null; )
			{
				badges.Add(badge);
			}
			clanBadges = badges.ToArray();
		}
	}

	public void LoadClanBadge(int badgeID, Transform badgeImage)
	{
		// An Image is used if present; badgeID must be a valid index into clanBadges.
		if (badgeImage.GetComponent<Image>() != null)
		{
			badgeImage.GetComponent<Image>().sprite = clanBadges[badgeID];
		}
		else
		{
			badgeImage.GetComponent<SpriteRenderer>().sprite = clanBadges[badgeID];
		}
	}
}
