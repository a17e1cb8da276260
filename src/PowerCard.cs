using UnityEngine;
using UnityEngine.UI;

/// <summary>On GameManager.PowerCardMatchTemplate: a legacy power card in the match (ids 1..8, config id - 1).</summary>
public class PowerCard : MonoBehaviour
{
	public int powerCardDataID;
	public int powerCost;

	public void FillCardData()
	{
		ConfigPowerCardData config = GameManager.instance.configData.configPowerCards[powerCardDataID - 1];
		transform.Find("CardName").GetComponent<Text>().text = Translation.GetText("m-" + config.abilityName);
		transform.Find("CostText").GetComponent<Text>().text = powerCost.ToString();
	}
}
