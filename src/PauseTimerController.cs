using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A countdown circle of a pause ("MatchCanvas/PauseTimer", the shoot button's, the 3D shoot and keeper
/// UIs'): its "Fill" image empties over the pause, in the colour of the side it counts for.
/// </summary>
public class PauseTimerController : MonoBehaviour
{
	public bool tutorial;

	const float TUTORIAL_SECONDS = 10f;

	float seconds;
	float left;
	bool running;

	/// <summary>show: the circle is shown; isHome: it counts for the home side's pause.</summary>
	public void StartTimer(bool show, bool isHome, float duration)
	{
		seconds = duration;
		left = duration;
		running = true;
		gameObject.SetActive(show);
		GameManager gm = GameManager.instance;
		MPClubData club = isHome ? gm.gameData.mpData.GetHomeClubData() : gm.gameData.mpData.GetAwayClubData();
		transform.Find("Fill").GetComponent<Image>().color = Util.HexToColour(gm.GetKitData(club.kitID).TextColour);
		transform.Find("Fill").GetComponent<Image>().fillAmount = 1f;
	}

	/// <summary>hide: the circle is hidden too.</summary>
	public void StopTimer(bool hide)
	{
		running = false;
		if (hide)
		{
			gameObject.SetActive(false);
		}
	}

	/// <summary>The tutorial's shoot-button countdown, longer than a match's pause, for the user's side.</summary>
	public void StartTutorialLongTimer()
	{
		StartTimer(true, GameManager.instance.gameData.mpData.isHome, TUTORIAL_SECONDS);
	}

	void Update()
	{
		if (running)
		{
			left -= Time.deltaTime;
			if (left <= 0f)
			{
				left = 0f;
				running = false;
			}
			transform.Find("Fill").GetComponent<Image>().fillAmount = left / seconds;
		}
	}
}
