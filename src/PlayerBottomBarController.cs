using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A player card of the bottom bar ("PlayerCardHolder" of the left card: the local side; of the right
/// card: the opponent): the player in focus, and whether his side has the ball.
/// </summary>
public class PlayerBottomBarController : MonoBehaviour
{
	readonly Dictionary<int, SeFixtureInfo.SePlayerInfo> players = new Dictionary<int, SeFixtureInfo.SePlayerInfo>();

	public void AddPlayer(SeFixtureInfo.SePlayerInfo info, cPlayer player, int shirt)
	{
		players[shirt] = info;
	}

	/// <summary>A shirt without a player (nobody, 0) leaves the card as it is.</summary>
	public void ShowPlayer(int shirt)
	{
		SeFixtureInfo.SePlayerInfo info;
		if (!players.TryGetValue(shirt, out info))
		{
			return;
		}
		transform.Find("Name").GetComponent<Text>().text = info.surname;
		transform.Find("Level").GetComponent<Text>().text = info.level.ToString();
		transform.Find("Position").GetComponent<Text>().text = info.positionString;
		GameManager.instance.getPlayerImage(info.playerDataID, transform.Find("Image").gameObject);
	}

	public void ShowInPossession()
	{
		transform.Find("InPossession").gameObject.SetActive(true);
	}

	public void HideInPossession()
	{
		transform.Find("InPossession").gameObject.SetActive(false);
	}
}
