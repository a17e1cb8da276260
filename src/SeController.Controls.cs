using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// What the match's controls (the pitch input, the cards, the shot and keeper aims, the tactics button)
/// need of SeController: the match they give their commands to, the local side's index in it, and the
/// dealing of the card hands at the start.
/// </summary>
public partial class SeController : MonoBehaviour
{
	public cMatch GetMatch()
	{
		return sm.match;
	}

	/// <summary>The local user's side as the engine's commands number it: 0 home, 1 away.</summary>
	public int GetLocalTeam()
	{
		return isHome ? 0 : 1;
	}

	/// <summary>The local shooter's aim (from: the control that took it), 0 to 1 each; the shot's result then shows (shotMade).</summary>
	public void SendShotAim(string from, float accuracy, float power)
	{
		Util.DebugLog(from + ": shotAim(" + GetLocalTeam() + ", " + Number(accuracy) + ", " + Number(power) + ")");
		sm.match.shotAim(GetLocalTeam(), accuracy, power);
		shotMade = true;
	}

	/// <summary>The local keeper's dive: direction -1 (his left) to 1, quality 0 to 1; the shot's result then shows.</summary>
	public void SendKeeperAim(float direction, float quality)
	{
		Util.DebugLog("KeeperSwipe: keeperAim(" + GetLocalTeam() + ", " + Number(direction) + ", " + Number(quality) + ")");
		sm.match.keeperAim(GetLocalTeam(), direction, quality);
		shotMade = true;
	}

	/// <summary>
	/// The engine's side plays the boost card in slot (1 to 4) of its hand, if its power is above the
	/// card's cost (as the local side's cards are checked, CardInputHandler).
	/// </summary>
	public void PlayBotCardFromHand(int slot)
	{
		int bot = 1 - GetLocalTeam();
		Transform hand = GameObject.Find((bot == 0 ? "PackSlot" : "AwayPackSlot") + slot).transform;
		BoostCardController card = hand.GetChild(hand.childCount - 1).GetComponent<BoostCardController>();
		int cost = getPowerCost(card.cardID);
		if (getTeamsPower(bot) > cost)
		{
			Util.DebugLog("Bot card " + card.cardName + " played (" + bot + ")");
			PlayBotCard(slot, card.cardID, card.cardName, cost);
		}
	}

	static string Number(float value)
	{
		return value.ToString("0.00", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// The legacy boost-card hands of both sides (the local one is tapped, the engine's side plays from its
	/// own with PlayBotCard), and the ability hand: every ability of the local squad.
	/// </summary>
	void DealHands()
	{
		doCards(0);
		doCards(1);
		List<PlayerAbility> hand = new List<PlayerAbility>();
		foreach (int shirt in GetAllYourTeamPlayers().Keys)
		{
			for (int i = 0; i < GetAbilityCount(shirt); i++)
			{
				hand.Add(GetAbilityObject(shirt, i));
			}
		}
		GameObject.Find("MatchCanvas/HomeMatchSlots/PowerCards").GetComponent<PowerCardController>().GenerateInitialState(hand.ToArray());
	}
}
