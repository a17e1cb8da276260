using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On "PitchRaycastZone": the card chosen from the hand, waiting for a tap on a player of the pitch: an
/// ability card (PowerCardElement), played on the local player tapped (PlayerPitchButton), or a sub card
/// (SubCardController), whose bench player replaces the local player tapped (SubPitchButton). Choosing one
/// clears the other; the players a card can go to are marked while it is chosen. It deals the sub cards:
/// one per bench player of the local side, under "MatchCanvas/HomeMatchSlots/SubCards".
/// </summary>
public class PitchCardController : MonoBehaviour
{
	public GameObject subCardPrefab;

	PlayerAbility ability;
	int abilitySlot;
	PowerCardElement abilitySource;
	SubCardController subSource;
	SeController se;

	IEnumerator Start()
	{
		se = GameObject.Find("PitchHolder").GetComponent<SeController>();
		// The squad is there once SeController has started.
		yield return null;
		Transform holder = GameObject.Find("MatchCanvas/HomeMatchSlots/SubCards").transform;
		int count = 0;
		foreach (cPlayer player in se.GetAllYourTeamPlayers().Values)
		{
			// Only a player who can come on: on the bench and never taken off (cTeam.subOn refuses those; a
			// rejoined match has them).
			if (!player.onPitch && player.slot >= 0)
			{
				SubCardController card = Instantiate(subCardPrefab, holder, false).GetComponent<SubCardController>();
				card.name = "SubCard" + ++count;
				ShowOnCard(card, player.playerNum);
			}
		}
	}

	public bool AbilitySet()
	{
		return abilitySource != null;
	}

	public bool SubSet()
	{
		return subSource != null;
	}

	public PowerCardElement GetAbilitySource()
	{
		return abilitySource;
	}

	public SubCardController GetSubSource()
	{
		return subSource;
	}

	public bool SameAbilitySelected(PlayerAbility selected)
	{
		return ability == selected;
	}

	public void SetAbility(PlayerAbility chosen, int slotIndex, PowerCardElement source)
	{
		ability = chosen;
		abilitySlot = slotIndex;
		abilitySource = source;
		se.ShowUsablePlayers(true, true);
	}

	public void ClearAbility()
	{
		ability = null;
		abilitySource = null;
		se.HideUsablePlayers();
	}

	public void ClearSub()
	{
		subSource = null;
		se.HideUsablePlayers();
	}

	/// <summary>A tap on a sub card: it becomes the card chosen, or, chosen already, the choice is dropped.</summary>
	public void ChooseSub(SubCardController card)
	{
		bool chosen = subSource == card;
		if (AbilitySet())
		{
			abilitySource.transform.GetChild(0).GetComponent<Animator>().SetTrigger("Deselect");
			ClearAbility();
		}
		if (SubSet())
		{
			subSource.GetComponent<Animator>().SetTrigger("Deselect");
			ClearSub();
		}
		if (!chosen)
		{
			subSource = card;
			card.GetComponent<Animator>().SetTrigger("Select");
			se.ShowUsablePlayers(true, false);
		}
	}

	/// <summary>The ability card chosen acts on the local player shirt; once played, its slot takes the next card.</summary>
	public void PlayAbilityOn(int shirt)
	{
		ability.SetTargetPlayer(shirt);
		if (!ability.Play())
		{
			return;
		}
		abilitySource.transform.GetChild(0).GetComponent<Animator>().SetTrigger("Deselect");
		abilitySource.transform.parent.GetComponent<PowerCardController>().UsePowerCard(abilitySlot, ability);
		ClearAbility();
	}

	/// <summary>The sub card's bench player replaces the local player off; the card is then used up (the player who came off cannot come back on).</summary>
	public void Substitute(int off)
	{
		SubCardController card = subSource;
		se.RequestSubstitution(card.shirt, off, se.GetLocalTeam());
		bool made = se.GetAllYourTeamPlayers()[card.shirt].onPitch;
		Util.DebugLog("Substitution " + card.shirt + " for " + off + (made ? " made" : " refused"));
		ChooseSub(card);
		if (made)
		{
			Destroy(card.gameObject);
		}
	}

	void ShowOnCard(SubCardController card, int shirt)
	{
		card.shirt = shirt;
		card.transform.Find("Name").GetComponent<Text>().text = se.GetAllYourTeamPlayers()[shirt].playerSetup.surname;
	}
}
