/*
 * Fills the power card upgrade screen's name, level and progress texts, and wires its continue
 * button to GameManager.ReturnFromPlayerUpgrade.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>The power card upgrade screen; its continue button closes it.</summary>
public class PowerCardUpgradeScreen : MonoBehaviour
{
	public void DrawUpgradeStart(int powerCardDataID, int level, int levelProgress)
	{
		// The config index is the card ID minus one, so ID 1 reads entry 0.
		transform.Find("PowerCardName").GetComponent<Text>().text = GameManager.instance.configData.configPowerCards[powerCardDataID - 1].abilityName;
		transform.Find("PowerCardLevel").GetComponent<Text>().text = level.ToString();
		transform.Find("PowerCardProgress").GetComponent<Text>().text = levelProgress.ToString();
		transform.Find("ContinueButton").GetComponent<Button>().onClick.AddListener(delegate { GameManager.instance.ReturnFromPlayerUpgrade(); });
	}
}
