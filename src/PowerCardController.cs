/*
 * Deals the local team's ability cards into four slots and keeps one more card waiting in the next
 * slot. Abilities sit in a queue, abilityStack: cards are drawn from its front. A played ability
 * goes to the back, and the waiting card moves into the emptied slot. Each frame the team's power
 * from the SeController on PitchHolder is passed to every slot so each can show whether it is
 * affordable.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PowerCardController : MonoBehaviour {

    public GameObject powerCardPrefab;

    const int totalCards = 4;

    List<PlayerAbility> abilityStack;

    Transform nextSlotTransform;

    /// <summary>
    /// The waiting card and its ability: filled by GenerateNewPlayerCard, then placed by
    /// MovePlayerCardToSlot.
    /// </summary>
    PlayerAbility nextAbility;
    GameObject nextSlotObject;

    Transform[] cardSlotTransforms;
    PowerCardElement[] cardSlots;
    PlayerAbility[] availableAbilities;
    GameObject[] cardObjects;

    SeController engineController;

    // Use this for initialization
    void Start () {

        nextSlotTransform = transform.Find("NextCardSlot");
        // Slot indices follow the hierarchy order returned here.
        cardSlots = GetComponentsInChildren<PowerCardElement>();
        Transform[] cardSlotTransforms = new Transform[totalCards];
        for(int t = 0; t < cardSlots.Length; t++)
        {
            cardSlotTransforms[t] = cardSlots[t].transform;
        }
        this.cardSlotTransforms = cardSlotTransforms;

        availableAbilities = new PlayerAbility[totalCards];
        cardObjects = new GameObject[totalCards];

        abilityStack = new List<PlayerAbility>();
    }
	
	// Update is called once per frame
	void Update () {
        // PitchHolder may not exist yet, so it is looked up every frame and its controller cached
        // once found.
        if (GameObject.Find("PitchHolder") != null)
        {

            if (engineController == null)
            {
                engineController = GameObject.Find("PitchHolder").GetComponent<SeController>();
            }
            if (engineController != null)
            {
                float currentPower = engineController.GetCurrentPlayersTeamPower();

                for (int i = 0; i < cardSlots.Length; i++)
                {
                    cardSlots[i].UpdateCooldownTimer(currentPower);
                }
            }
        }
    }

    /// <summary>
    /// Shuffles the given array in place, so the caller's array is reordered. It then queues the
    /// abilities, deals slots 0 to 3 and prepares a fifth card as the waiting one. Each draw reads
    /// the front of the queue, so at least five abilities are needed.
    /// </summary>
    public void GenerateInitialState(PlayerAbility[] teamAbilities)
    {
        //resets the abilities in a random order.
        for (int i = 0; i < teamAbilities.Length; i++)
        {
            PlayerAbility temp = teamAbilities[i];
            // Integer Random.Range excludes the upper bound, so the swap partner comes from index
            // i to the last index.
            int swapIndex = UnityEngine.Random.Range(i, teamAbilities.Length);
            teamAbilities[i] = teamAbilities[swapIndex];
            teamAbilities[swapIndex] = temp;
        }

        for (int i = 0; i < teamAbilities.Length; i++)
        {
            abilityStack.Add(teamAbilities[i]);
        }

        GenerateNewPlayerCard(abilityStack[0]);
        MovePlayerCardToSlot(0);
        GenerateNewPlayerCard(abilityStack[0]);
        MovePlayerCardToSlot(1);
        GenerateNewPlayerCard(abilityStack[0]);
        MovePlayerCardToSlot(2);
        GenerateNewPlayerCard(abilityStack[0]);
        MovePlayerCardToSlot(3);
        GenerateNewPlayerCard(abilityStack[0]);

    }


    void GenerateNewPlayerCard(PlayerAbility ability)
    {
        //create a card for the given ability from the stack, with this players team.
        GameObject newCard = Instantiate(powerCardPrefab, nextSlotTransform, false);
        AbilityState state = ability.GetCurrentState();

        Transform background = newCard.transform.Find("BackgroundPanel");
        background.Find("NamePanel").Find("NameText").GetComponent<Text>().text = state.name;
        background.Find("CardPower").Find("CardPowerText").GetComponent<Text>().text = state.abilityCost.ToString();

        PlayerAbilityImageController imageController = GameObject.Find("MenuGlobals").GetComponent<PlayerAbilityImageController>();
        imageController.LoadAbilityImage(state.abilityID, background.Find("AbilityIcon"));

        Color borderColor = Color.white;

        // Rarities 0, 1 and 2 get their own border colour; any other rarity keeps white.
        switch (state.rarity) {
            case 0:
                ColorUtility.TryParseHtmlString("#FFD62CFF", out borderColor);
                break;
            case 1:
                ColorUtility.TryParseHtmlString("#00DFFFFF", out borderColor);
                break;
            case 2:
                ColorUtility.TryParseHtmlString("#B100FFFF", out borderColor);
                break;
        }

        background.GetComponent<Image>().color = borderColor;

        nextSlotObject = newCard;
        nextAbility = ability;
        // Both callers pass the front entry as the ability, so this removes the card just drawn.
        abilityStack.Remove(abilityStack[0]);
    }

    void MovePlayerCardToSlot(int index)
    {
        nextSlotObject.transform.SetParent(cardSlotTransforms[index], false);
        cardObjects[index] = nextSlotObject;
        cardSlots[index].ability = nextAbility;
    }

    public void SelectPowerCard()
    {

    }

    /// <summary>
    /// Example with six shuffled abilities A to F: slots hold A to D, E waits and F is queued.
    /// Playing B in slot 1 moves E there, queues B behind F, and draws F as the waiting card.
    /// </summary>
    public void UsePowerCard(int index, PlayerAbility abilityUsed)
    {
        Destroy(cardObjects[index]);

        MovePlayerCardToSlot(index);
        abilityStack.Add(abilityUsed);
        GenerateNewPlayerCard(abilityStack[0]);
    }
}
