/*
 * Runs the match screen's card hand, player placement and per-frame match loop. Each team has four
 * pack slots and a hidden next slot, all found by GameObject name. getNextCard reads the card IDs
 * already parented there to choose a new ID that is not showing. doCards and playCard then build
 * the card objects with getCardPrefab. Card IDs below 1000 are 1-based indices into the configured
 * power cards, and IDs above 1000 index the team's players at id minus 1000. Update advances the
 * shared clock (time, capped by pauseTime) through the match engine each frame. It then refreshes
 * players, camera and UI, and handles playback, penalties, queued keeper animations, vision lines
 * and penalty goals.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SM.Player.PlayerFunctions;
using System;


public partial class SeController : MonoBehaviour
{
    public void Awake()
    {
        Application.targetFrameRate = 30;       // Due to powercards, etc, doesn't need high frame rate. 120fps was battery draining
    }

    /// <summary>
    /// A null fixInfo falls back to formation index 0 for both teams. Both formations are applied
    /// before DealHands runs.
    /// </summary>
    public void initMatch(SeFixtureInfo fixInfo)
    {
        int homeFormationID = 0;
        int awayFormationID = 0;
        if (fixInfo != null)
        {
            homeFormationID = fixInfo.fixtureInfo.home.formationID;
            awayFormationID = fixInfo.fixtureInfo.away.formationID;
        }
        // Update recomputes timeInt from liveTime every frame, so this reset only matters until
        // the first Update.
        timeInt = 0;
        timeIntPrev = 0;
        changeHomeFormation(homeFormationID);
        changeAwayFormation(awayFormationID);
        DealHands();

    }

    public void SetReplayMatchSpeed(float speed)
    {
        // Update multiplies Time.deltaTime by this factor before stepping the engine. At 30 fps
        // (deltaTime about 0.033), a speed of 2 advances the match about 0.067 per frame.
        matchSpeed = speed;
    }

    public void PlayMatchStartWhistle()
    {
        // Needs both the audio clip holder and the source; if either is missing, nothing plays.
        if (mac != null && asource != null)
        {
            asource.clip = mac.Ref_Whistle_01;
            asource.Play();
        }
    }

    public void changeHomeFormation(int formationIndex)
    {
        // The index is used unchecked as the lookup into arenaFormations.
        formationdata formations = new formationdata();
        homeFormationIndex = formationIndex;
        homeFormation = formations.arenaFormations[homeFormationIndex];

        // updatePlayerPositions places both teams, so changing one formation also reapplies the
        // other team's formation.
        updatePlayerPositions();
    }

    public void changeAwayFormation(int formationIndex)
    {
        formationdata formations = new formationdata();
        awayFormationIndex = formationIndex;
        awayFormation = formations.arenaFormations[awayFormationIndex];
        updatePlayerPositions();
    }

    public void shuffleCards()
    {

    }

    /// <summary>
    /// Deals the four visible slots, then the hidden next card. Each card is parented to its slot
    /// before the next getNextCard call, so later picks see earlier ones and avoid duplicating them
    /// where the pool allows. Passing -1 to getNextCard means no card is leaving a slot.
    /// </summary>
    public void doCards(int teamID)
    {
        for (int slot = 0; slot < 4; slot++)
        {
            int cardID = getNextCard(-1, teamID);
            string cardName = Util.getPowerCardName(cardID);
            GameObject newCardGo = getCardPrefab(cardName, cardID, teamID);  // Instantiate card prefab, populate it

            if (teamID == 0)
            {

                // Slot names are 1-based (PackSlot1 to PackSlot4), which is why slot + 1 is used
                // here and in SetupData.
                newCardGo.transform.SetParent(GameObject.Find("PackSlot" + (slot + 1)).transform, false);    // When instantiated, attach card to "slot" on pack UI
            }
            else
            {
                newCardGo.transform.SetParent(GameObject.Find("AwayPackSlot" + (slot + 1)).transform, false);    // When instantiated, attach card to "slot" on pack UI
            }


            // SetParent with worldPositionStays false keeps the prefab's local values, so the
            // anchored position is zeroed explicitly to centre the card in its slot.
            newCardGo.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);         // Move into position (0,0, parented to pack UI)
            int slotIndex = slot + 1;
            // playCard receives this same 1-based index back and uses it to rebuild the slot name.
            newCardGo.GetComponent<CardInputHandler>().SetupData(slotIndex, cardName, cardID);      // Grabbed by cardInputHandler, stored within BoostControllerCard
        }

        /** get next power card */
        int nextCardID = getNextCard(-1, teamID);
        // This pick runs after all four slots are filled, so it avoids their IDs as well.
        string nextCardName = Util.getPowerCardName(nextCardID);
        GameObject nextCardGo = getCardPrefab(nextCardName, nextCardID, teamID);

        /** hide the next card behind the card deck */
        if (teamID == 0)
        {
            nextCardGo.transform.SetParent(GameObject.Find("NextPackSlot").transform, false);    // Next card is revealed after swiping up the top card
        }
        else
        {
            nextCardGo.transform.SetParent(GameObject.Find("AwayNextPackSlot").transform, false);    // Next card is revealed after swiping up the top card
        }
        // With its Animator and input handler off, the next card is only a preview that cannot be
        // tapped. playCard builds a fresh card from its ID instead of reusing this object.
        nextCardGo.transform.GetComponent<Animator>().enabled = false;
        nextCardGo.transform.GetComponent<CardInputHandler>().enabled = false;

        /** Resize and reposition Next Card, i.e. PackSlot5 to the middle, behind packslot4.  */
        RectTransform rect = nextCardGo.GetComponent<RectTransform>();
        // playCard applies the same position and size to each new preview, so both paths show the
        // hidden card the same way.
        rect.anchoredPosition = new Vector2(17.5f, -23.5f);
        rect.sizeDelta = new Vector2(35f, 47f);
    }

    /// <summary>
    /// Player card IDs map to list indices by subtracting 1000; for example, card 1003 reads
    /// players[3]. Team 0 reads home and any other teamID reads away.
    /// </summary>
    public string getPlayerSurname(int teamID, int cardID)
    {
        if (teamID == 0)
        {
            return gm.g_fixInfo.fixtureInfo.home.players[cardID - 1000].surname;
        }
        else
        {
            return gm.g_fixInfo.fixtureInfo.away.players[cardID - 1000].surname;
        }
    }

    /// <summary>
    /// Power card IDs are 1-based. Card 5 reads configPowerCards[4].powerCardCost[0]. IDs of 1000
    /// and above read playerCost from the home team's players at id minus 1000.
    /// </summary>
    public int getPowerCost(int cardIndex)
    {
        int cost = 4;
        if (cardIndex < 1000)
        {
            cost = gm.configData.configPowerCards[cardIndex - 1].powerCardCost[0];
        }
        else
        {
            cost = gm.g_fixInfo.fixtureInfo.home.players[cardIndex - 1000].playerCost;
        }
        return cost;
    }

    public float getTeamsPower(int teamID)
    {
        if (teamID == 0)
        {
            // The teams dictionary is keyed by "home" and "away"; every teamID other than 0 is
            // treated as away.
            return sm.match.teams["home"].power;
        }
        else
        {
            return sm.match.teams["away"].power;  // Pick the correct team
        }
    }

    // when a cards is clicked
    public bool cardClicked(int slot, string cardName, int cardIndex)
    {
        // The result only depends on the home team's power against the card's cost.
        int teamID = 0;
        int nextCardID = getNextCard(cardIndex, teamID);
        string nextCardName = Util.getPowerCardName(nextCardID);
        int cardCost = 4;
        if (cardIndex < 1000)
        {
            cardCost = gm.configData.configPowerCards[cardIndex - 1].powerCardCost[0];
        }
        else
        {
            cardCost = gm.g_fixInfo.fixtureInfo.home.players[cardIndex - 1000].playerCost;
        }

        var teamsPower = sm.match.teams["home"].power;

        // The comparison is strict. With power 4 and cost 4 the card cannot be played; power must
        // exceed cost.
        if (teamsPower > cardCost)
        {
            /** ok to play the card */
            return true;
        }
        else
        {
            return false;
        }
    }

    /** Gets card ID for next card, checks for duplicates within play */
    public int getNextCard(int playedCardID, int teamID)
    {
        // A new generator is created on each call and draws one or two values in this method.
        System.Random random = new System.Random();
        int nextCardID = 0;

        // If the game manager or fixture data is missing, the method returns 0.
        if (gm != null && gm.g_fixInfo != null && gm.g_fixInfo.fixtureInfo != null)
        {
            /** Get powercard IDs from fixInfo*/
            TacticsData tacticsData;
            if (teamID == 0)
            {
                tacticsData = gm.g_fixInfo.fixtureInfo.home.tacticsData;
            }
            else
            {
                tacticsData = gm.g_fixInfo.fixtureInfo.away.tacticsData;
            }

            // The team's tactics power cards form the power card pool; each one is kept only if it
            // is not already showing.
            int[] powercardIDs = tacticsData.powerCards;
            List<int> possibleIDs = new List<int>();

            bool containedInCards = false;

            /** add the four powerCards to the list if they are not contained by any card in the 4 slots currently*/
            for (int index = 0; index < powercardIDs.Length; index++)
            {
                int id = powercardIDs[index];
                // Reset for each candidate; the slot search below sets it on the first match and
                // breaks.
                containedInCards = false;
                /** Find out if the id is contained in any of the 4 slots*/
                for (int slot = 1; slot < 5; slot++)
                {
                    GameObject packSlot;
                    if (teamID == 0)
                    {
                        packSlot = GameObject.Find("PackSlot" + slot);
                    }
                    else
                    {
                        packSlot = GameObject.Find("AwayPackSlot" + slot);
                    }

                    if (packSlot.transform != null && packSlot.transform.childCount > 0)
                    {
                        // The slot's last child is taken as its current card, matching playCard,
                        // where a played card remains for a second before its delayed Destroy.
                        Transform cardTransform = packSlot.transform.GetChild(packSlot.transform.childCount - 1);
                        if (cardTransform != null)
                        {
                            GameObject card = cardTransform.gameObject;
                            BoostCardController cardController = card.GetComponent<BoostCardController>();
                            int cardID = cardController.cardID;
                            if (cardID == id)
                            {
                                containedInCards = true;
                                break;
                            }
                        }
                    }
                }
                /** Find out if the id is in the next pack slot as well*/
                GameObject nextPackSlot;
                if (teamID == 0)
                {
                    nextPackSlot = GameObject.Find("NextPackSlot");
                }
                else
                {
                    nextPackSlot = GameObject.Find("AwayNextPackSlot");
                }

                if (nextPackSlot.transform && nextPackSlot.transform.childCount > 0)
                {
                    // Only the first child of the next slot is checked, since it holds a single
                    // preview card.
                    Transform cardTransform = nextPackSlot.transform.GetChild(0);
                    GameObject card = cardTransform.gameObject;
                    BoostCardController cardController = card.GetComponent<BoostCardController>();
                    int cardID = cardController.cardID;
                    if (cardID == id)
                    {
                        containedInCards = true;
                    }
                }

                if (!containedInCards)
                {
                    possibleIDs.Add(id);
                }

            }

            // Cards for lineup
            /** Get player cards from fixInfo */
            int[] lineup = tacticsData.lineup;

            // Player candidates are the fixed IDs 1001 to 1008, that is player indices 1 to 8.
            // They are filtered the same way as the power cards.
            for (int playerID = 1001; playerID < 1009; playerID++)
            {
                int id = playerID;
                containedInCards = false;
                /** Find out if the id is contained in any of the 4 slots*/
                for (int slot = 1; slot < 5; slot++)
                {
                    GameObject packSlot;
                    if (teamID == 0)
                    {
                        packSlot = GameObject.Find("PackSlot" + slot);
                    }
                    else
                    {
                        packSlot = GameObject.Find("AwayPackSlot" + slot);
                    }

                    if (packSlot.transform && packSlot.transform.childCount > 0)
                    {
                        Transform cardTransform = packSlot.transform.GetChild(packSlot.transform.childCount - 1);
                        if (cardTransform != null)
                        {
                            GameObject card = cardTransform.gameObject;
                            BoostCardController cardController = card.GetComponent<BoostCardController>();
                            int cardID = cardController.cardID;
                            if (cardID == playerID)
                            {
                                containedInCards = true;
                                break;
                            }
                        }
                    }
                }
                /** Find out if the id is in the next pack slot as well*/
                GameObject nextPackSlot;
                if (teamID == 0)
                {
                    nextPackSlot = GameObject.Find("NextPackSlot");
                }
                else
                {
                    nextPackSlot = GameObject.Find("AwayNextPackSlot");
                }

                if (nextPackSlot.transform && nextPackSlot.transform.childCount > 0)
                {
                    Transform cardTransform = nextPackSlot.transform.GetChild(0);
                    GameObject card = cardTransform.gameObject;
                    BoostCardController cardController = card.GetComponent<BoostCardController>();
                    int cardID = cardController.cardID;
                    if (cardID == playerID)
                    {
                        containedInCards = true;
                    }
                }
                /** Find out if the id is in the team anyway - playerIDs are index based and not real ids */
                if (teamID == 0)
                {
                    // Any index that is already a key in the team's players dictionary is
                    // excluded. For example, key 2 rules out card 1002, so only players outside
                    // that dictionary can be drawn.
                    foreach (KeyValuePair<int, cPlayer> entry in sm.match.teams["home"].players)
                    {
                        if ((entry.Key + 1000) == playerID)
                        {
                            containedInCards = true;
                        }
                    }
                }
                else
                {
                    foreach (KeyValuePair<int, cPlayer> entry in sm.match.teams["away"].players)
                    {
                        if ((entry.Key + 1000) == playerID)
                        {
                            containedInCards = true;
                        }
                    }
                }

                // Candidates found in neither the slots, the next slot nor the team's players stay
                // in the pool.
                if (!containedInCards)
                {
                    possibleIDs.Add(id);
                }

            }

            /** count the number of playerCards and powercards in the slots */
            int playerCardCount = 0;
            int powerCardCount = 0;

            // Counts what the four visible slots hold, split by ID range, to balance the hand
            // below.
            for (int slot = 1; slot < 5; slot++)
            {
                GameObject packSlot;
                if (teamID == 0)
                {
                    packSlot = GameObject.Find("PackSlot" + slot);
                }
                else
                {
                    packSlot = GameObject.Find("AwayPackSlot" + slot);
                }
                if (packSlot.transform != null && packSlot.transform.childCount > 0)
                {
                    Transform cardTransform = packSlot.transform.GetChild(packSlot.transform.childCount - 1);
                    if (cardTransform != null)
                    {
                        GameObject card = cardTransform.gameObject;
                        BoostCardController cardController = card.GetComponent<BoostCardController>();
                        int cardID = cardController.cardID;
                        if (cardID < 1000)
                        {
                            powerCardCount++;
                        }
                        else
                        {
                            playerCardCount++;
                        }
                    }
                }
            }

            // The played card is about to leave its slot, so it is taken out of the count. For
            // example, three player cards with a player card played leaves a count of 2.
            if (playedCardID != -1)
            {
                if (playedCardID < 1000)
                {
                    powerCardCount--;
                }
                else
                {
                    playerCardCount--;
                }
            }

            List<int> playerPossibleCards = new List<int>();
            List<int> powerPossibleCards = new List<int>();

            // Splits the pool by ID range so one kind can be forced when the other is already
            // common in the slots.
            for (int index = 0; index < possibleIDs.Count; index++)
            {
                if (possibleIDs[index] < 1000)
                {
                    powerPossibleCards.Add(possibleIDs[index]);
                }
                else
                {
                    playerPossibleCards.Add(possibleIDs[index]);
                }
            }

            // The default pick is uniform over the whole pool. If the pool is empty, Next(0, 0)
            // returns 0 and possibleIDs[0] throws, so the tactics data must always leave at least
            // one card that is not showing.
            int next = random.Next(0, possibleIDs.Count);
            nextCardID = possibleIDs[next];

            /** Maximum 2 player cards or power cards in the slots at the same time*/
            if (playerCardCount >= 2 && powerPossibleCards.Count > 0)
            {
                // Two or more player cards force a power card, as long as one is available. This
                // test runs first, so with two of each kind in the slots a power card is chosen.
                // If the forced pool is empty, the uniform pick stands.
                next = random.Next(0, powerPossibleCards.Count);
                nextCardID = powerPossibleCards[next];
            }
            else if (powerCardCount >= 2 && playerPossibleCards.Count > 0)
            {
                // The mirror case: two or more power cards force a player card, as long as one is
                // available.
                next = random.Next(0, playerPossibleCards.Count);
                nextCardID = playerPossibleCards[next];
            }
        }
        return nextCardID;
    }

    public void processCard(int cardID, string cardName)
    {
        Debug.Log("PC " + cardID + " " + cardName);
        // The cost lookup matches getPowerCost and cardClicked, with IDs of 1000 and above priced
        // from the home team's players.
        int cardCost = 4;
        if (cardID < 1000)
        {
            cardCost = gm.configData.configPowerCards[cardID - 1].powerCardCost[0];
        }
        else
        {
            cardCost = gm.g_fixInfo.fixtureInfo.home.players[cardID - 1000].playerCost;
        }
        // The card is sent to the engine as a team 0 play, along with its looked-up cost.
        sm.match.playCard(0, cardID, cardCost, null);
    }

    /** Play Card */
    public void playCard(int slot, string cardName, int cardID, int clickedCardID, string clickedCardName, Vector3 cardPos, int teamID, int cardCost)
    {
        // cardName and cardID describe the card for the new hidden preview, and clickedCardID is
        // the card being played. slot is the 1-based slot it was played from.
        GameObject newNextCardGo = null;

        /** destroy the "slot" */
        GameObject packSlot;
        if (teamID == 0)
        {
            packSlot = GameObject.Find("PackSlot" + slot);
        }
        else
        {
            packSlot = GameObject.Find("AwayPackSlot" + slot);
        }
                               // This is the slot it was played from; it will be replaced by next card

        // The slot's last card is its current one: a card played from it in the last second is still
        // there before it, until its delayed Destroy below.
        Transform cardTransform = packSlot.transform.GetChild(packSlot.transform.childCount - 1);
        GameObject card = cardTransform.gameObject;
        BoostCardController cardController = card.GetComponent<BoostCardController>();
        // These values are read from the current card before its delayed destroy.
        int usedCardID = cardController.cardID;
        string usedCardName = cardController.cardName;
        int playerID = cardController.playerID;

        /** Fade out the existing card in the Slot */
        Destroy(card, 1f);

        /** Play the next card by animating it in from next slot*/
        GameObject nextPackSlot;
        if (teamID == 0)
        {
            nextPackSlot = GameObject.Find("NextPackSlot");      // When a card is tapped, the next card is shown in this slot, and a new card is shown behind it
        }
        else
        {
            nextPackSlot = GameObject.Find("AwayNextPackSlot");      // When a card is tapped, the next card is shown in this slot, and a new card is shown behind it
        }

        // The current preview supplies the ID of the card that fills the emptied slot. A new
        // interactive card is built from that ID rather than reusing the disabled, resized
        // preview.
        Transform nextTransform = nextPackSlot.transform.GetChild(0);
        GameObject nextCard = nextTransform.gameObject;
        BoostCardController nextCardController = nextCard.GetComponent<BoostCardController>();
        int newCardID = nextCardController.cardID;
        string newCardName = Util.getPowerCardName(newCardID);

        GameObject newCardGo = getCardPrefab(newCardName, newCardID, teamID);
        // The new card is added after the old one, so it becomes the slot's last child. Lookups
        // that take the last child therefore find it even while the old card waits out its
        // one-second Destroy.
        newCardGo.transform.SetParent(packSlot.transform, false);
        // The new card keeps the slot number it was placed into, so a later tap reports the same
        // slot.
        newCardGo.GetComponent<CardInputHandler>().SetupData(slot, newCardName, newCardID);

        /** destroy the next card object */
        Destroy(nextCard);

        /** Instantiate the new Next Card, and play it into the pack slot*/
        newNextCardGo = getCardPrefab(cardName, cardID, teamID);  // Instantiate card prefab, populate it
        // The new preview goes into the next slot after the old one has been scheduled for
        // destruction.
        newNextCardGo.transform.SetParent(nextPackSlot.transform, false);

        newNextCardGo.transform.GetComponent<Animator>().enabled = false;
        newNextCardGo.transform.GetComponent<CardInputHandler>().enabled = false;

        /** Resize and reposition Next Card, i.e. PackSlot5 to the middle, behind packslot4.  */
        RectTransform rect = newNextCardGo.GetComponent<RectTransform>();
        rect.anchoredPosition = new Vector2(17.5f, -23.5f);
        rect.sizeDelta = new Vector2(35f, 47f);

        /** show/hide substitued player */
        doCardUI(clickedCardID);
        // doCardUI runs first so a played player card sets justSubbed before the card is placed.
        PlaceCardAtLocation(clickedCardID, cardPos, teamID, cardCost);
    }

    private void doCardUI(int cardID)
    {
        // Only IDs strictly above 1000 count as player cards here. justSubbed records the card and
        // justSubbedCountdown starts at 2.
        if (cardID > 1000)
        {
            justSubbed = cardID;
            justSubbedCountdown = 2f;
        }
    }

    private GameObject getCardPrefab(string cardName, int cardID, int teamID)
    {
        GameObject cardPrefab = null;
        // IDs above 1000 use the player card template and are filled from the team's player data
        // at id minus 1000. All other IDs, including 1000 itself, use the power card template.
        if (cardID > 1000)
        {
            cardPrefab = Instantiate(gm.PlayerMatchCardTemplate);

            /** Update the template, */
            if (teamID == 0)
            {
                // The card type comes from the player's original rating, passed with "N" to
                // GetPlayerCardType, and selects the background image.
                int playerCardType = PlayerFunctions.GetPlayerCardType(gm.g_fixInfo.fixtureInfo.home.players[cardID - 1000].ratingOrig, "N");
                cardPrefab.transform.Find("CardTemplate-Background").GetComponent<CardImageController>().LoadCardTypeImage(playerCardType);
                cardPrefab.transform.Find("CardTemplate-Name").GetComponent<Text>().text = gm.g_fixInfo.fixtureInfo.home.players[cardID - 1000].surname;
                cardPrefab.transform.Find("CardTemplate-Position").GetComponent<Text>().text = gm.g_fixInfo.fixtureInfo.home.players[cardID - 1000].positionString;
                cardPrefab.transform.Find("CardTemplate-CostImage").Find("CardTemplate-CostText").GetComponent<Text>().text = gm.g_fixInfo.fixtureInfo.home.players[cardID - 1000].playerCost.ToString();
                PlayerFunctions.UpdatePlayerImage(gm.g_fixInfo.fixtureInfo.home.players[cardID - 1000].playerImageUrl, cardPrefab.transform.Find("CardTemplate-Image").gameObject, gm.g_fixInfo.fixtureInfo.home.players[cardID - 1000].playerDataID, 256, 256);
            }
            else
            {
                // Same fill as the home branch, reading from the away team's players.
                int playerCardType = PlayerFunctions.GetPlayerCardType(gm.g_fixInfo.fixtureInfo.away.players[cardID - 1000].ratingOrig, "N");
                cardPrefab.transform.Find("CardTemplate-Background").GetComponent<CardImageController>().LoadCardTypeImage(playerCardType);
                cardPrefab.transform.Find("CardTemplate-Name").GetComponent<Text>().text = gm.g_fixInfo.fixtureInfo.away.players[cardID - 1000].surname;
                cardPrefab.transform.Find("CardTemplate-Position").GetComponent<Text>().text = gm.g_fixInfo.fixtureInfo.away.players[cardID - 1000].positionString;
                cardPrefab.transform.Find("CardTemplate-CostImage").Find("CardTemplate-CostText").GetComponent<Text>().text = gm.g_fixInfo.fixtureInfo.away.players[cardID - 1000].playerCost.ToString();
                PlayerFunctions.UpdatePlayerImage(gm.g_fixInfo.fixtureInfo.away.players[cardID - 1000].playerImageUrl, cardPrefab.transform.Find("CardTemplate-Image").gameObject, gm.g_fixInfo.fixtureInfo.away.players[cardID - 1000].playerDataID, 256, 256);
            }


            cardPrefab.transform.position = new Vector3(0, 0, 0);
        }
        else
        {
            cardPrefab = Instantiate(gm.PowerCardMatchTemplate);
            // Update Values in the Prefab
            int powerCost = 4;
            if (cardID < 1000)
            {
                // The cost comes from the first powerCardCost entry of the 1-based config entry;
                // an ID of exactly 1000 keeps the default of 4.
                powerCost = gm.configData.configPowerCards[cardID - 1].powerCardCost[0];
            }
            PowerCard powerCard = cardPrefab.GetComponent<PowerCard>();
            powerCard.powerCardDataID = cardID;
            powerCard.powerCost = powerCost;
            // ID and cost are set on the PowerCard before FillCardData, since that call reads them
            // to fill the card.
            powerCard.FillCardData();

            GameObject lockedGo = cardPrefab.transform.Find("LockedImage").gameObject;
            // Match cards are shown unlocked.
            lockedGo.SetActive(false);

            cardPrefab.transform.position = new Vector3(0, 0, 0);
        }
        // getNextCard and playCard read cardID back from this controller, so their duplicate
        // checks and slot swaps depend on it being set here.
        cardPrefab.GetComponent<BoostCardController>().cardName = cardName;
        cardPrefab.GetComponent<BoostCardController>().cardID = cardID;

        return cardPrefab;
    }

    public void updatePlayerPositions()
    {
        // Formation entries are grid cells on a 6 by 9 grid mapped onto one half of the pitch.
        // Cell [3, 9] gives x = 3/6*width - width/2 = 0 and y = 9/9*(length/2) - length/2 = 0, the
        // centre of the halfway line. Cell [0, 0] gives (-width/2, -length/2).
        float xsize = 6f;
        float ysize = 9f;
        float zOffset = zPos + 0.5f;
        // Until the engine's first state arrives, players are pushed 200 units along z. movePlayer
        // applies the same shift.
        if (!sm.match.firstStateReceived)
        {
            zOffset += 200f;
        }

        if (homeFormation != null)
        {
            // Entry 0 is the keeper, and entries 1 to 4 go to team1Players[0] to [3], so a
            // formation needs at least five entries.
            for (int i = 0; i < 5; i++)
            {
                int[] icon = homeFormation[i];
                float xpos = (icon[0] / xsize * width) - width / 2;
                float ypos = (icon[1] / ysize * (length/2)) - (length/2);
                if (i == 0)
                {
                    team1Keeper.transform.localPosition = new Vector3(xpos, ypos, zOffset);
                }
                else
                {
                    team1Players[i - 1].transform.localPosition = new Vector3(xpos, ypos, zOffset);
                }
            }
        }
        if (awayFormation != null)
        {
            for (int i = 0; i < 5; i++)
            {
                int[] icon = awayFormation[i];
                float xpos = (icon[0] / xsize * width) - width / 2;
                float ypos = (icon[1] / ysize * (length/2)) - (length/2);
                // The away side is mirrored into the other half by negating y.
                ypos = -ypos;
                if (i == 0)
                {
                    team2Keeper.transform.localPosition = new Vector3(xpos, ypos, zOffset);
                }
                else
                {
                    team2Players[i - 1].transform.localPosition = new Vector3(xpos, ypos, zOffset);
                }
            }
        }
    }

    public Vector3 pitchToWorld(v3d v, float zOffset = 0.93f)
    {
        // Engine axes are swapped: vy runs across the pitch width and vx runs along its length.
        // For example, vy = realPitchWidth / 2 maps to x = width / 2. Height is not taken from v;
        // z is zPos minus zOffset.
        float xWorld = v.vy / realPitchWidth * width;
        float yWorld = v.vx / realPitchLength * length + playerOffsetY;
        float zWorld = zPos - zOffset;
        return new Vector3(xWorld, yWorld, zWorld);
    }

    public v3d worldToPitch(Vector3 pos)
    {
        // Inverts pitchToWorld for x and y; height is dropped and vz is always 0.
        float vy = pos.x * realPitchWidth / width;
        float vx = (pos.y - playerOffsetY) * realPitchLength / length;
        return new v3d(vx, vy, 0f);
    }

    // For converting mouse clicks, where 0 is the bottom edge of the camera
    public v3d MouseToPitch(Vector3 pos)
    {
        float vy = pos.x * realPitchWidth / width;
        // The y mapping here is not the inverse of pitchToWorld: it subtracts 8.7 after scaling
        // and multiplies by pitchScaleY, rather than removing playerOffsetY.
        float vx = (pos.y * realPitchLength / length - 8.7f) * pitchScaleY;
        return new v3d(vx, vy, 0f);
    }

    public RectTransform cpb { get; private set; }
    public RectTransform cpf { get; private set; }
    public Image cpf2 { get; private set; }

    // Convert from match engine coordinate system (v3d), to UI coordinate system (Vector3)
    Vector3 wToCanvas(Vector3 v)
    {
        float xui = v.x / realPitchWidth * width;
        float yui = v.y / realPitchLength * length * (cameraCos) + 0.5f;
        float zui = zPos;

        Vector3 p = new Vector3(xui * xScale + xOffset, yui * yScale + yOffset, zui);
        // The returned point is a linear map: (1, 1) becomes (68, 66, 0).
        p = new Vector3(v.x * 68f, (v.y * 54f) + 12f, 0f);
        return p;
    }

    void movePlayer(int team, int index, v3d newPos)
    {

        // Uses pitchToWorld's default zOffset, so the height comes from zPos and not from newPos.
        Vector3 pitchToWorldVector = pitchToWorld(newPos);

        // The same 200 unit z shift as updatePlayerPositions, used until the first engine state
        // arrives.
        if (!sm.match.firstStateReceived)
        {
            pitchToWorldVector.z += 200f;
        }

        if (team == 0)
        {
            // Index 0 is the keeper, and indices 1 and up go to the players array at index - 1,
            // matching updatePlayerPositions.
            if (index == 0)
            {
                team1Keeper.transform.localPosition = pitchToWorldVector;
            }
            else
            {
                team1Players[index - 1].transform.localPosition = pitchToWorldVector;
            }
        }
        else
        {
            if (index == 0)
            {
                team2Keeper.transform.localPosition = pitchToWorldVector;
            }
            else
            {
                team2Players[index - 1].transform.localPosition = pitchToWorldVector;
            }
        }
    }

    void setActive(int team, int index, bool active)
    {
        if (team == 0)
        {
            if (index == 0)
            {
                // The player model and its detail object are always toggled together.
                team1Keeper.SetActive(active);
                team1KeeperPlayerDetails.SetActive(active);
            }
            else
            {
                team1Players[index - 1].SetActive(active);
                team1PlayerPlayerDetails[index - 1].SetActive(active);
            }
        }
        else
        {
            if (index == 0)
            {
                team2Keeper.SetActive(active);
                team2KeeperPlayerDetails.SetActive(active);
            }
            else
            {
                team2Players[index - 1].SetActive(active);
                team2PlayerPlayerDetails[index - 1].SetActive(active);
            }
        }
    }

    v3d getPlayerPosition(cPlayer player, float liveTime)
    {
        // When ends are swapped, both pitch axes are negated; for example, (10, -3) becomes (-10,
        // 3).
        v3d vec = player.getPosition(liveTime);
        // Change sign of vectors if ends are swapped at half time
        if (flipPitch)
        {
            vec.vx *= -1f;
            vec.vy *= -1f;
        }
        return vec;
    }

    public void startPlayback(float startTime, float endTime)
    {
        // The live clock has to be saved before time is overwritten, since stopPlayback restores
        // it from liveMatchTime.
        liveMatchTime = time;
        time = startTime;
        playbackEndTime = endTime;
        PhotonMultiplayer multiplayer = GameObject.Find("Multiplayer").GetComponent<PhotonMultiplayer>();
        // Sends a pause to the multiplayer session for the duration of the replay; stopPlayback
        // sends the matching unpause.
        multiplayer.SendPlaybackPause();
        inPlayback = true;

        RequestCameraChange(CameraMode.REPLAY);
    }

    void runPlayback()
    {
        // Called each Update after the clock has advanced, so playback ends on the first frame
        // that reaches playbackEndTime.
        if (inPlayback && time >= playbackEndTime)
        {
            stopPlayback();
        }
    }

    void stopPlayback()
    {
        // The inPlayback guard makes repeated calls harmless; the unpause and time restore happen
        // only once per playback.
        if (inPlayback)
        {
            PhotonMultiplayer multiplayer = GameObject.Find("Multiplayer").GetComponent<PhotonMultiplayer>();
            multiplayer.SendPlaybackUnpause();
            time = liveMatchTime;
            RequestCameraChange(CameraMode.DEFAULT);
            inPlayback = false;
        }
    }

    void Update()
    {
        updateFunctionCallCount++;

        match = sm.match;
        dt = Time.deltaTime;
        // Frame time is scaled by matchSpeed. Engine action 6 and replay playback each slow it by
        // 0.7, and together give 0.49; at speed 1 and 30 fps that is about 0.016 per frame.
        dt *= matchSpeed;
        if (match.action == 6)
        {
            dt *= 0.7f;
        }

        if (inPlayback)
        {
            dt *= 0.7f;
        }

        /** The pause actions: Pause during cards, pause between replays via match.enginestate coupling */
        if (time < pauseTime)
        {
            // time only advances while it is below pauseTime, and the last step is clamped to land
            // exactly on it. For example, time 9.98, dt 0.033 and pauseTime 10 give dt = 0.02.
            if (time + dt > pauseTime)
            {
                dt = pauseTime - time;
            }
            // The engine returns the new clock value, and the rest of the frame reads it.
            time = match.update(time, true, dt);
        }
        runPlayback();

        // Once the engine reaches penalties, flipPitch follows the goalkeeper camera every frame,
        // while the one-time UI setup is guarded by penaltiesStarted.
        if (match.engineState >= 240)    // It's time to play penalties
        {
            flipPitch = false;
            if (GetGoalkeeperCamera().enabled)
            {
                flipPitch = true;
            }

            if (!penaltiesStarted)
            {
                // Pitch input is switched off and the match header replaced with the penalties
                // header, using the thin variant on ultra-thin devices.
                pitchInput.inputEnabled = false;
                doOtherActions("match-penalties", string.Empty);
                penaltiesStarted = true;
                GameObject.Find("AbilityButtons").GetComponent<AbilityButtonController>().RedrawPlayerAbilities();
                GameObject.Find("MatchCanvas/MatchHeader").GetComponent<Animator>().SetTrigger("HideTopBar");
                if (gm.isUltraThinDevice)
                {
                    GameObject.Find("MatchCanvas/PenaltiesHeader").GetComponent<Animator>().SetTrigger("ShowTopBarThin");
                }
                else
                {
                    GameObject.Find("MatchCanvas/PenaltiesHeader").GetComponent<Animator>().SetTrigger("ShowTopBar");
                }
            }

        }

        // liveTime is measured from match.time, and all position lookups below use it.
        liveTime = time - match.time;
        timeInt = (int)(liveTime);

        UpdateCamera();
        UpdateAllPlayers();

        UpdateScoreboard();

        UpdateBallVisuals();

        UpdateCameraPos();
        UpdateCrowdVolume();

        if (match.engineState == 122)
        {
            matchEnded = false;
        }

        UpdateBottomBarPlayer();        

        UpdateTimers();

        UpdateButtons();

        /** Apply animations to the keeper so the animation matches when the ball reaches him*/
        if (queuedKeeperAnim != null)
        {
            // A queued keeper animation waits until the engine's keeper-to-ball distance drops
            // below its threshold, so the dive or catch starts when the ball arrives. The raw
            // engine positions are used here, without the flipPitch adjustment.
            v3d keeperPitchPos = queuedKeeperAnim.keeper.getPosition(liveTime);
            v3d ballPitchPos = ball.getPosition(liveTime);

            Vector3 keeperPoint = new Vector3(keeperPitchPos.vx, keeperPitchPos.vy, keeperPitchPos.vz);
            Vector3 ballPoint = new Vector3(ballPitchPos.vx, ballPitchPos.vy, ballPitchPos.vz);
            float distance = Vector3.Distance(keeperPoint, ballPoint);
            if (distance < queuedKeeperAnim.distanceToBall)
            {
                if (queuedKeeperAnim.catching)
                {
                    MakePlayerCatch(queuedKeeperAnim.keeper, queuedKeeperAnim.wrongway);
                }
                else
                {
                    MakePlayerDive(queuedKeeperAnim.keeper, queuedKeeperAnim.wrongway);
                }
                queuedKeeperAnim = null;
                // Layer 5 on both keepers' animators is set to zero weight whenever a queued
                // animation fires.
                team2Keeper.transform.GetChild(0).GetComponent<Animator>().SetLayerWeight(5, 0f);
                team1Keeper.transform.GetChild(0).GetComponent<Animator>().SetLayerWeight(5, 0f);
            }

        }

        if (lastPausedState != enginePaused)
        {
            // Acts only when enginePaused changes, and only on the change to unpaused, where the
            // shooting and keeper cameras are reset and zoomed.
            lastPausedState = enginePaused;
            if (!enginePaused)
            {
                // Reset the goalkeeper controller and play it
                if (goalkeeperCam.enabled)
                {
                    // Marks the keeper swipe as timed out when play resumes with the keeper camera
                    // active.
                    GameObject.Find("KeeperSwipe").GetComponent<MatchKeeperSwipe>().timedOut = true;
                    goalkeeperCam.GetComponent<Animator>().SetBool("Reset", false);
                    goalkeeperCam.GetComponent<Animator>().SetTrigger("Zoom");
                }

                if (shootingCam.enabled)
                {
                    shootingCam.GetComponent<Animator>().SetBool("Reset", false);
                    shootingCam.GetComponent<Animator>().SetTrigger("Zoom");
                }
            }
        }

        // Handle vision for visualisation, gets set each shot, so two notifications in one update cycle is unlikely
        if (sm.match.visionReady)
        {
            if (flipPitch)
            {
                // Targets are negated in place when ends are swapped, before conversion to world
                // space.
                v3d.scale(sm.match.visionTarget1, -1f, false);
                v3d.scale(sm.match.visionTarget2, -1f, false);
            }
            Vector3 visionEnd1 = pitchToWorld(sm.match.visionTarget1);
            Vector3 visionEnd2 = pitchToWorld(sm.match.visionTarget2);
            /** Don't show defensive work on the home & away scores, as they are both opposite viewing directions
                * on the panel. Rubbish in the corner direction occassionally is very confusing.
                * */
            if (sm.match.visionTargetHomeAway == (IsHome ? 0 : 1))
            {
                DrawVisionLine(0, sm.match.visionTargetID1, visionEnd1);
                DrawVisionLine(1, sm.match.visionTargetID2, visionEnd2);
            }
            sm.match.visionReady = false;
        }

        /** Update penalty progress bars */
        if (sm.match.penaltyUpdate)
        {
            MatchPenaltiesBars penaltiesBars = GameObject.Find("MatchCanvas/PenaltiesHeader").GetComponent<MatchPenaltiesBars>();
            // Scores are refreshed only when the engine flags an update, and the flag is cleared
            // afterwards.
            penaltiesBars.UpdateScores(sm.match.penaltiesResults, sm.match.homeTakingFirstPenalty);

            bool[] lastShotResult = penaltiesBars.GetLastShotResult();
            // lastShotResult[0] reports that the last shot scored, and lastShotResult[1] is passed on as isHomeGoal.
            // GoalPopupShown stops the same goal being shown on later updates.
            if (lastShotResult[0] && !penaltiesBars.GoalPopupShown)
            {
                doGoalActions(lastShotResult[1]);
                penaltiesBars.GoalPopupShown = true;
            }

            sm.match.penaltyUpdate = false;
        }
        
    }

    /** Show a countdown dialog */
    private void ShowCountdownPopup(int number)
    {
        // Only one popup exists at a time; the previous one is removed before the new one is
        // created.
        DestroyExistingPopup();

        currentPopup = Instantiate(countDownPopup);
        currentPopup.transform.SetParent(GameObject.Find("MatchCanvas").transform, false);
        Animator animator = currentPopup.GetComponent<Animator>();
        animator.enabled = true;
        currentPopup.transform.Find("Text").GetComponent<Text>().text = number.ToString();
    }

    public void doGoalActions(bool isHomeGoal)
    {
        /**Destroy any existing power up dialog*/
        DestroyExistingPopup();

        currentPopup = Instantiate(goalPopup);   // show the power up popup
        currentPopup.transform.SetParent(GameObject.Find("MatchCanvas").transform, false);
        Animator animator = currentPopup.GetComponent<Animator>();
        animator.enabled = true;

        // randomNum at or below 0.4 gives frustration 0, from above 0.4 up to below 0.9 gives 1,
        // and from 0.9 up to below 1 gives 3. For example, 0.95 gives 3.
        randomNum = globalRand.NextDouble();
        randomFrustration = 0;
        if (randomNum > 0.4)
        {
            if (randomNum < 0.9f)
            {
                randomFrustration = 1;
            }
            else if (randomNum < 1)
            {
                randomFrustration = 3;
            }
        }

        currentPopup.transform.Find("Text").GetComponent<Text>().text = Translation.GetText("goal");

        if (isHomeGoal)
        {
            currentPopup.transform.Find("Text").GetComponent<Text>().color = homeColour;
            if (Util.IsColourTooBright(homeColour))
            {
                // A black outline keeps the goal text readable when the team colour is too bright.
                currentPopup.transform.Find("Text").GetComponent<Outline>().effectColor = Util.HexToColour("000000FF");
            }
            if (isHome)
            {
                // The chosen keeper depends on both the scoring side and isHome. A home goal uses
                // team2Keeper when isHome and team1Keeper otherwise, and an away goal uses the
                // reverse.
                keeperAnimator = team2Keeper.transform.GetChild(0).GetComponent<Animator>();
            }
            else
            {
                keeperAnimator = team1Keeper.transform.GetChild(0).GetComponent<Animator>();
            }
        }
        else
        {
            currentPopup.transform.Find("Text").GetComponent<Text>().color = awayColour;
            if (Util.IsColourTooBright(awayColour))
            {
                currentPopup.transform.Find("Text").GetComponent<Outline>().effectColor = Util.HexToColour("000000FF");
            }
            if (isHome)
            {
                keeperAnimator = team1Keeper.transform.GetChild(0).GetComponent<Animator>();
            }
            else
            {
                keeperAnimator = team2Keeper.transform.GetChild(0).GetComponent<Animator>();
            }
        }

        // The coroutine reads keeperAnimator and randomFrustration when it resumes, so it uses
        // whatever values the latest goal set.
        StartCoroutine(delayKeeperFrustration());

        cameraEventFinished = true;
        longCameraEvent = true;
        PlayCheerSound(false);    // Start it right away

    }

    IEnumerator delayKeeperFrustration()
    {
        // Waits one second after the goal popup before the keeper reacts.
        yield return new WaitForSeconds(1f);

        if (keeperAnimator != null)
        {
            keeperAnimator.SetInteger("FrustrationAnim", randomFrustration);
            keeperAnimator.SetTrigger("ShowFrustration");
        }
    }
}
