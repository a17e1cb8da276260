using UnityEngine;
using UnityEngine.UI;
using SM.Player.PlayerFunctions;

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

	/// <summary>
	/// The tap on a squad or lineup card (the card prefab's button): the player card modal with the
	/// player's current data, an upgrade button (usable once the XP for the next level is there,
	/// showing its cash cost) and a sell button. A new card is marked as seen.
	/// </summary>
	public void ShowPlayerCardModal()
	{
		GameManager gm = GameManager.instance;
		ModalController modals = ModalController.Instance();
		PlayerData player = gm.gameData.playerData[System.Array.IndexOf(gm.gameData.playerDataIDs, PlayerData.playerDataID)];
		GameObject modal = modals.displayModal(modals.playerModal, gm.getPlayerName(player.playerDataID, "f") + " " + gm.getPlayerName(player.playerDataID));
		modal.GetComponent<PlayerCard>().PlayerData = player;
		modal.GetComponent<PlayerCard>().FillPlayerCard(PlayerCardType.SquadPlayer, true);

		Transform upgrade = modal.transform.Find("UpgradeButton");
		upgrade.GetComponent<Button>().interactable = PlayerFunctions.IsUpgradeAvailable(player.level, player.rating, player.levelProgress, player.retired);
		upgrade.Find("CostText").GetComponent<Text>().text = Util.NumberFormatter(PlayerFunctions.GetLevelUpgradeCost(player.level, player.rating));
		upgrade.GetComponent<Button>().onClick.AddListener(delegate {
			modals.closeModal();
			gm.DrawPlayerUpgradeScreen(player);
		});
		modal.transform.Find("SellButton").GetComponent<Button>().onClick.AddListener(delegate {
			modals.closeModal();
			gm.ReleasePlayer(player.playerDataID);
		});

		if (player.newPlayer == 1)
		{
			player.newPlayer = 0;
			transform.Find("NewCard").gameObject.SetActive(false);
			gm.SetNewPlayer(player.playerDataID);
		}
	}
}
