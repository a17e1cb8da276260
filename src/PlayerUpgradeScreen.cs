using UnityEngine;
using UnityEngine.UI;
using SM.Player.PlayerFunctions;

/// <summary>The player upgrade screen, drawn while the upgrade request is on its way.</summary>
public class PlayerUpgradeScreen : MonoBehaviour
{
	/// <summary>
	/// Records the player as the one being upgraded (UpgradePlayer on the GameManager object) and
	/// shows name, level step, cost, attributes and the big image. Its continue button closes the
	/// screen and plays the upgrade's reward (GameManager.ReturnFromPlayerUpgrade).
	/// </summary>
	public void DrawUpgradeStart(int playerDataID, string playerName, int level, int levelProgress, int rating, string photoFilename, int positionID, int[] attributes)
	{
		GameManager.instance.GetComponent<UpgradePlayer>().SetUpgradingPlayerID(playerDataID);

		transform.Find("PlayerName").GetComponent<Text>().text = playerName;
		transform.Find("PlayerLevel").GetComponent<Text>().text = level + " > " + (level + 1);
		transform.Find("UpgradeCost").GetComponent<Text>().text = Util.NumberFormatter(PlayerFunctions.GetLevelUpgradeCost(level, rating));
		for (int i = 0; i < attributes.Length; i++)
		{
			transform.Find("Attribute" + i).GetComponent<Text>().text = attributes[i].ToString();
		}
		GameManager.instance.getPlayerImage(playerDataID, transform.Find("PlayerImage").gameObject, false, true);
		transform.Find("ContinueButton").GetComponent<Button>().onClick.AddListener(delegate { GameManager.instance.ReturnFromPlayerUpgrade(playerDataID); });
	}
}
