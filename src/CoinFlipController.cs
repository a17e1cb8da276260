using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On "MatchCanvas/PensCoinFlip": the coin toss before a shoot-out: the coin's faces in the two sides'
/// colours and the winner's name, shown by the "Flip" animation.
/// </summary>
public class CoinFlipController : MonoBehaviour
{
	public void SetupCoinColours(Color winner, Color loser)
	{
		transform.Find("Coin/WinnerFace").GetComponent<Image>().color = winner;
		transform.Find("Coin/LoserFace").GetComponent<Image>().color = loser;
	}

	public void SetupWinnerText(string clubName)
	{
		transform.Find("WinnerText").GetComponent<Text>().text = clubName;
	}

	public void StartCoinFlip()
	{
		gameObject.SetActive(true);
		GetComponent<Animator>().SetTrigger("Flip");
	}
}
