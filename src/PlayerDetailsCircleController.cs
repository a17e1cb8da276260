using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The circle under a player on the pitch (in the player-details prefab): his name, level, fitness bar,
/// ability icons and cost, faded out when other players crowd it.
/// </summary>
public class PlayerDetailsCircleController : MonoBehaviour
{
	Transform Part(string name)
	{
		return transform.Find("PlayerCircleCanvas/" + name);
	}

	public void setFitnessColour(Color colour)
	{
		Part("FitnessBar").GetComponent<Image>().color = colour;
	}

	public void SetFitnessBar(float freshness)
	{
		Part("FitnessBar").GetComponent<Image>().fillAmount = freshness;
	}

	public void setAbilityCost(int cost)
	{
		Part("AbilityCost").GetComponent<Text>().text = cost.ToString();
	}

	public void SetName(string playerName)
	{
		Part("Name").GetComponent<Text>().text = playerName;
	}

	public void setPlayerLevelNumber(int level)
	{
		Part("Level").GetComponent<Text>().text = level.ToString();
	}

	public void SetPlayerAbilityIcon(int abilityID, int slot)
	{
		GameObject.Find("MenuGlobals").GetComponent<PlayerAbilityImageController>().LoadAbilityImage(abilityID, Part("AbilityIcon" + slot));
	}

	public void SetDetailsFadeAmount(float alpha)
	{
		transform.Find("PlayerCircleCanvas").GetComponent<CanvasGroup>().alpha = alpha;
	}

	/// <summary>Each ability icon is bright while his side's power covers the ability's cost, dimmed below it.</summary>
	public void UpdateCircleIcons(cPlayer player)
	{
		int[] abilities = player.playerSetup.abilities;
		for (int slot = 0; slot < abilities.Length; slot++)
		{
			int cost = GameManager.instance.configData.configPowerCards[abilities[slot]].powerCardCost[0];
			Part("AbilityIcon" + slot).GetComponent<Image>().color = new Color(1f, 1f, 1f, player.team.power >= cost ? 1f : 0.4f);
		}
	}

	// The arrow that points a shooting opponent's aim.
	public void HideAimerArrow()
	{
		Part("AimerArrow").gameObject.SetActive(false);
	}
}
