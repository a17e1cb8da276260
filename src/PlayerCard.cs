using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A player card prefab: name, level, position, image and, on squad and tactics cards, the level
/// progress bar.
/// </summary>
public class PlayerCard : MonoBehaviour
{
	public PlayerData PlayerData { get; set; }

	/// <summary>Tactics cards show the action image and the small vertical bar.</summary>
	public void FillPlayerCard(PlayerCardType cardType, bool isBigImg)
	{
		GameManager gm = GameManager.instance;
		bool tactics = cardType == PlayerCardType.TacticsPlayer;

		transform.Find("CardTemplate-Name").GetComponent<Text>().text = gm.getPlayerName(PlayerData.playerDataID);
		transform.Find("CardTemplate-Level").GetComponent<Text>().text = PlayerData.level.ToString();
		transform.Find("CardTemplate-Position").GetComponent<Text>().text = PlayerData.positionDescription;

		gm.getPlayerImage(PlayerData.playerDataID, transform.Find(tactics ? "ImageHolder/CardTemplate-Image" : "CardTemplate-Image").gameObject, tactics, isBigImg);

		if (tactics || cardType == PlayerCardType.SquadPlayer)
		{
			string bar = tactics ? "CardTemplateProgressBarSmall(Clone)" : "CardTemplateProgressBar(Clone)";
			transform.Find("CardTemplate-ProgressBar/" + bar + "/CardTemplate-LevelOutterImage").GetComponent<ProgressBarController>()
				.fillProgressBar(PlayerData.level, PlayerData.rating, PlayerData.levelProgress, PlayerData.retired, tactics);
		}
	}
}
