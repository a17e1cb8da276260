using UnityEngine;
using UnityEngine.UI;

/// <summary>The manager screen: level and unspent manager level points; its close button takes it down.</summary>
public class ManagerLevelUpScreen : MonoBehaviour
{
	/// <summary>The manager screen, with the step from startLevel to the club's level on top.</summary>
	public void DrawLevelUpScreen(int startLevel)
	{
		int level = GameManager.instance.gameData.clubData.level;
		DrawScreen(level);
		transform.Find("LevelUpText").GetComponent<Text>().text = Translation.GetText("manager-level") + " " + startLevel + " > " + level;
	}

	public void DrawScreen(int startLevel)
	{
		transform.Find("LevelText").GetComponent<Text>().text = startLevel.ToString();
		transform.Find("PointsText").GetComponent<Text>().text = GameManager.instance.GetAvailableManagerLevelPoints().ToString();
		transform.Find("CloseButton").GetComponent<Button>().onClick.AddListener(delegate {
			Destroy(gameObject);
			GameObject.Find("TouchInput").GetComponent<MobileInput>().SetSwipeState(true);
		});
	}
}
