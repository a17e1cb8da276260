using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SM.Player.PlayerFunctions
{
	/// <summary>
	/// Card rules worked out from the rating: card type 0 good (below 70), 1 superb (70-79), 2 elite
	/// (80-89), 3 legend (90 and up), 4 legacy (retired). Also the player image caches.
	/// </summary>
	public static class PlayerFunctions
	{
		public static Dictionary<string, Texture2D> playerTextures = new Dictionary<string, Texture2D>();
		public static Dictionary<string, Sprite> playerSprites = new Dictionary<string, Sprite>();

		static readonly string[] cardColours = { "317610", "0650A9", "740092", "C89B1E", "7A7A7A" };
		static readonly int[] maximumLevels = { 10, 8, 5, 3 };

		public static int GetPlayerCardType(int rating, string retired = "N")
		{
			if (retired == "Y") return 4;
			if (rating >= 90) return 3;
			if (rating >= 80) return 2;
			if (rating >= 70) return 1;
			return 0;
		}

		public static string GetPlayerCardColour(int rating, string retired)
		{
			return cardColours[GetPlayerCardType(rating, retired)];
		}

		public static int GetMaximumLevel(int rating)
		{
			return maximumLevels[GetPlayerCardType(rating)];
		}

		/// <summary>XP needed at this level for the next one, e.g. 30 for a level 3 good card.</summary>
		public static int GetLevelProgressTarget(int level, int rating)
		{
			return level * (GetPlayerCardType(rating) + 1) * 10;
		}

		public static bool IsUpgradeAvailable(int level, int rating, int levelProgress, string retired)
		{
			return retired != "Y" && level < GetMaximumLevel(rating) && levelProgress >= GetLevelProgressTarget(level, rating);
		}

		/// <summary>Cash for the upgrade from this level, e.g. 300 for a level 3 good card.</summary>
		public static int GetLevelUpgradeCost(int level, int rating)
		{
			return level * (GetPlayerCardType(rating) + 1) * 100;
		}

		/// <summary>Manager points for the upgrade from this level, e.g. 15 for a level 3 good card.</summary>
		public static int GetLevelUpgradeXPGained(int level, int rating)
		{
			return level * (GetPlayerCardType(rating) + 1) * 5;
		}

		/// <summary>Loads a player's image into target and caches it under url; it comes at its own size (width x height is what the card asks for).</summary>
		public static void UpdatePlayerImage(string url, GameObject target, int playerDataID, int width, int height)
		{
			global::GameManager.instance.StartCoroutine(UpdateDPImage(url, target, playerDataID, false, true));
		}

		/// <summary>
		/// Downloads the image, shows it on go (UI Image if it has one, else SpriteRenderer) and, with
		/// cache, keeps the sprite under the url (url + "-big" for big images), the key
		/// getPlayerImageFromURL looks up. A failed download changes nothing.
		/// </summary>
		public static IEnumerator UpdateDPImage(string url, GameObject go, int playerDataID, bool isBig, bool cache)
		{
			WWW www = new WWW(url);
			yield return www;

			if (!string.IsNullOrEmpty(www.error))
			{
				global::Util.DebugLog("UpdateDPImage failed: " + url + " " + www.error);
				yield break;
			}

			Texture2D tex = www.texture;
			Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));

			if (cache)
			{
				playerSprites[isBig ? url + "-big" : url] = sprite;
			}

			if (go != null)
			{
				if (go.GetComponent<Image>() != null)
				{
					go.GetComponent<Image>().sprite = sprite;
				}
				else
				{
					go.GetComponent<SpriteRenderer>().sprite = sprite;
				}
			}
		}
	}
}
