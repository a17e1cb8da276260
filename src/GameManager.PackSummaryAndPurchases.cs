/*
 * Runs the tail end of pack opening, keeps squad cards and upgrade indicators in step with
 * `gameData`, and handles the in-game purchase flows. Purchases (credits for cash, real-money
 * credits, rewarded-video cash, new-player flags) each post a form through an `AjaxRequest`
 * component; a matching callback then overwrites parts of `gameData` from the server JSON and
 * plays balance feedback. `buyCoinsCallback` can start a special-offer pack by setting
 * `specialOfferOpenPack` and the two `specialOffer` amounts. `HideOpenPackScreen` or
 * `FinishOpeningPack` later consume those values, clear the flag and null `previousPack`.
 * `ShowPackOpeningSummary` therefore has to run while `previousPack` is still set, before either
 * of those two methods.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;

using Newtonsoft.Json;
using Facebook.Unity;
using SM.Player.PlayerFunctions;

public partial class GameManager : MonoBehaviour
{

    /// <summary>
    /// Builds the "you got" grid from `previousPack`: cash and coins entries first, then XP-earning
    /// players, then newly added players. Each entry goes into the row object "SummaryRow"+n under
    /// Contents, which must exist for every row index the counts can reach.
    /// </summary>
    public void ShowPackOpeningSummary()
    {
        // When `previousPack` is null, no summary is drawn and the screen is closed straight away
        // through the else branch.
        if (previousPack != null)
        {

            openPackScreenTemp.transform.Find("Summary").GetComponent<CanvasGroup>().alpha = 1;
            Transform contents = openPackScreenTemp.transform.Find("Summary").Find("Contents");
            openPackScreenTemp.transform.Find("Summary").Find("Text").GetComponent<UnityEngine.UI.Text>().text = Translation.GetText("pack-opening-you-got")+":";

            // Row layout: packs under 9 cards start at row 1 instead of row 0, and the per-row
            // limit is 4 under 13 cards, 6 above 20, otherwise 5. For example, 10 cards start at
            // row 1 with 4 per row; 25 cards start at row 0 with 6 per row.
            int currentSummaryRow = 0;
            int currentSummaryRowPlayerCount = 0;
            int currentSummaryRowMaxPlayerCount = 5;
            // These two tests are independent, so a 7-card pack gets both row 1 and a limit of 4.
            if (previousPack.totalCards < 9) {
               currentSummaryRow = 1;
            }
            if (previousPack.totalCards < 13) {
                currentSummaryRowMaxPlayerCount = 4;
            }

            if (previousPack.totalCards > 20) {
                currentSummaryRowMaxPlayerCount = 6;
            }


            // Hides the card holder and reward text and shows the pack image, so the summary
            // replaces the per-card reveal.
            openPackScreenTemp.transform.Find("OpenPackScreen-CardHolder").gameObject.SetActive(false);
            openPackScreenTemp.transform.Find("RewardOuter-Text").gameObject.SetActive(false);
            openPackScreenTemp.transform.Find("Summary").Find("PackImage").gameObject.SetActive(true);





            // The cash and coins entries skip the row-full test; they are placed first, so at most
            // 2 entries precede the players and the smallest limit of 4 is never exceeded.
            GameObject newSummaryRow = null;
            if (previousPack.cash > 0) {

                // Passing false keeps the prefab's local layout instead of its world position
                // under the new row parent.
                newSummaryRow = Instantiate(packSummaryElement, contents.Find("SummaryRow"+currentSummaryRow), false);

                newSummaryRow.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text = "+"+previousPack.cash;

                // Instantiate the card and set as parent
                GameObject newCard = Instantiate(SmallCashCardTemplate, newSummaryRow.transform.Find("SummaryCard"), false);
                // Centre anchors, centre pivot and a zero anchored position put the card in the
                // middle of its SummaryCard slot.
                RectTransform rect = newCard.transform.GetComponent<RectTransform>();
                rect.anchorMin = new Vector2(0.5f, 0.5f);
                rect.anchorMax = new Vector2(0.5f, 0.5f);
                rect.pivot = new Vector2(0.5f, 0.5f);
                rect.anchoredPosition = new Vector2(0, 0);
                // The slot, not the card, is scaled, so every summary card shrinks the same way
                // (0.7 wide, 0.8 high).
                newSummaryRow.transform.Find("SummaryCard").transform.GetComponent<RectTransform>().localScale = new Vector3(0.7f, 0.8f, 0.8f);

                newCard.transform.Find("CardTemplate-Name").GetComponent<UnityEngine.UI.Text>().text = Translation.GetText("shopScreen-cash").ToUpper();
                // Both sprite renderers move to "OverlayNoTopBar" so the cards draw on that
                // overlay layer rather than their prefab default.
                newCard.transform.Find("CardTemplate-Background").GetComponent<SpriteRenderer>().sortingLayerName = "OverlayNoTopBar";
                newCard.transform.Find("CardTemplate-Image").GetComponent<SpriteRenderer>().sortingLayerName = "OverlayNoTopBar";

                // The cash entry counts toward the row limit just like a player card.
                currentSummaryRowPlayerCount++;
            }

            // Same construction as the cash entry, using the credit template and the coin amount.
            if (previousPack.coins > 0) {

                newSummaryRow = Instantiate(packSummaryElement, contents.Find("SummaryRow"+currentSummaryRow), false);

                newSummaryRow.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text = "+"+previousPack.coins;

                // Instantiate the card and set as parent
                GameObject newCard = Instantiate(SmallCreditCardTemplate, newSummaryRow.transform.Find("SummaryCard"), false);
                RectTransform rect = newCard.transform.GetComponent<RectTransform>();
                rect.anchorMin = new Vector2(.5f, .5f);
                rect.anchorMax = new Vector2(.5f, .5f);
                rect.pivot = new Vector2(.5f, .5f);
                rect.anchoredPosition = new Vector2(0, 0);
                newCard.transform.Find("CardTemplate-Name").GetComponent<UnityEngine.UI.Text>().text = Translation.GetText("shopScreen-credits").ToUpper();
                
                
                // Unlike the cash entry, the pivot is set before the slot is scaled; the result is
                // the same because the slot scale does not touch the card's anchors.
                newSummaryRow.transform.Find("SummaryCard").transform.GetComponent<RectTransform>().localScale = new Vector3(0.7f, 0.8f, 0.8f);
                newCard.transform.Find("CardTemplate-Background").GetComponent<SpriteRenderer>().sortingLayerName = "OverlayNoTopBar";
                newCard.transform.Find("CardTemplate-Image").GetComponent<SpriteRenderer>().sortingLayerName = "OverlayNoTopBar";

                currentSummaryRowPlayerCount++;
            }

            // Loop through each card played, add a card to the summary for each one with the number of XP awarded for it.
            for (int i = previousPack.playerIDs.Length-1; i >= 0; i--) {
                // The wrap test runs before placing, so a full row moves the next card to a new
                // row. With a limit of 4 and cash, coins and 3 players, the third player lands
                // first in the next row.
                if (currentSummaryRowPlayerCount == currentSummaryRowMaxPlayerCount) {
                    currentSummaryRow++;
                    currentSummaryRowPlayerCount = 0;
                }
                // The ID must be in `playerDataIDs`; otherwise IndexOf returns -1 and indexing
                // `playerData` with it throws.
                int masterListPlayerIndex = Array.IndexOf(gameData.playerDataIDs,previousPack.playerIDs[i]);

                newSummaryRow = Instantiate(packSummaryElement, contents.Find("SummaryRow" + currentSummaryRow), false);
                // Instantiate the card and set as parent
                PlayerData player = gameData.playerData[masterListPlayerIndex];
                GameObject packCard = Instantiate(smallCardTemplate, newSummaryRow.transform.Find("SummaryCard"), false);
                RectTransform rect = packCard.transform.GetComponent<RectTransform>();
                rect.anchorMin = new Vector2(.5f, .5f);
                rect.anchorMax = new Vector2(.5f, .5f);
                rect.anchoredPosition = new Vector2(0, 0);

                // `PlayerData` is assigned before `FillPlayerCard`, which draws the card from it
                // in the `SummaryCard` style.
                packCard.GetComponent<PlayerCard>().PlayerData = player;
                packCard.GetComponent<PlayerCard>().FillPlayerCard(PlayerCardType.SummaryCard, false);

                packCard.transform.Find("CardTemplate-Background").GetComponent<SpriteRenderer>().sortingLayerName = "OverlayNoTopBar";
                packCard.transform.Find("CardTemplate-Image").GetComponent<SpriteRenderer>().sortingLayerName = "OverlayNoTopBar";
                // After filling, the portrait's pivot is moved to its bottom-right corner (1,0).
                rect = packCard.transform.Find("CardTemplate-Image").GetComponent<RectTransform>();
                rect.pivot = new Vector2(1f,0f);
                newSummaryRow.transform.Find("SummaryCard").transform.GetComponent<RectTransform>().localScale = new Vector3(0.7f, 0.8f, 0.8f);


                // `xpPerPlayer` is read at the same index as `playerIDs`, so both arrays must be
                // the same length and in the same order. The reverse loop only changes display
                // order, not that pairing.
                newSummaryRow.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text = "+"+previousPack.xpPerPlayer[i]+Translation.GetText("string-xp");

                // Player cards share the counter with cash and coins, so the wrap rule applies
                // across both kinds.
                currentSummaryRowPlayerCount++;
            }

            // loop through each new player and add a card to the summary, these don't have an xp value added
            for (int i = 0; i < previousPack.newPlayers.Length; i++) {
                // New players continue the same row counter, so they fill on from where the XP
                // cards stopped.
                if (currentSummaryRowPlayerCount == currentSummaryRowMaxPlayerCount) {
                    currentSummaryRow++;
                    currentSummaryRowPlayerCount = 0;
                }
                // As above, the ID must exist in `playerDataIDs` or the array access throws.
                int masterListPlayerIndex = Array.IndexOf(gameData.playerDataIDs,previousPack.newPlayers[i]);
                newSummaryRow = Instantiate(packSummaryElement, contents.Find("SummaryRow" + currentSummaryRow), false);
                // Instantiate the card and set as parent
                PlayerData player = gameData.playerData[masterListPlayerIndex];

                GameObject packCard = Instantiate(smallCardTemplate, newSummaryRow.transform.Find("SummaryCard"), false);
                RectTransform rect = packCard.transform.GetComponent<RectTransform>();
                rect.anchorMin = new Vector2(.5f, .5f);
                rect.anchorMax = new Vector2(.5f, .5f);
                rect.anchoredPosition = new Vector2(0, 0);

                packCard.GetComponent<PlayerCard>().PlayerData = player;
                packCard.GetComponent<PlayerCard>().FillPlayerCard(PlayerCardType.SummaryCard, false);

                packCard.transform.Find("CardTemplate-Background").GetComponent<SpriteRenderer>().sortingLayerName = "OverlayNoTopBar";
                packCard.transform.Find("CardTemplate-Image").GetComponent<SpriteRenderer>().sortingLayerName = "OverlayNoTopBar";
                rect = packCard.transform.Find("CardTemplate-Image").GetComponent<RectTransform>();
                rect.pivot = new Vector2(1f, 0f);
                newSummaryRow.transform.Find("SummaryCard").transform.GetComponent<RectTransform>().localScale = new Vector3(0.7f, 0.8f, 0.8f);

                // New players show the "new" label in place of an XP amount.
                newSummaryRow.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text = Translation.GetText("string-new");

                currentSummaryRowPlayerCount++;
            }
        } else {
            // Failsafe incase previous pack data is removed somehow, this will cause players to skip the opening animation
            Util.DebugLog("PreviousPack data was null, skipped showing summary");
            // Closing the screen here also clears `previousPack` and the pack state, just as a
            // normal close would.
            HideOpenPackScreen();
            // Clearing `showPackSummary` keeps other code from trying to show this summary again.
            showPackSummary = false;
        }
    }

    /// <summary>
    /// Closes the pack screen completely: swipe input returns, the screen object is destroyed, and
    /// squad, transfer and upgrade views are redrawn from `gameData`.
    /// </summary>
    public void HideOpenPackScreen() {

        // Swipe navigation is switched back on; an object named "TouchInput" with `MobileInput`
        // must exist.
        GameObject.Find("TouchInput").GetComponent<MobileInput>().SetSwipeState(true);

        // `openPackScreenTemp` is destroyed, so `ShowPackOpeningSummary` cannot run afterwards
        // until a new screen is created.
        Destroy(openPackScreenTemp);
        // Resetting `rewardCount` to 0 marks that no pack rewards are left to reveal.
        gameData.packData.rewardCount = 0;

        // `packReady` goes back to false, undoing the true set in `buyCoinsCallback`.
        packReady = false;
       
        // The squad objects are switched back on and the spawned list re-synced before the redraw,
        // so the redraw works on current objects.
        toggleAllPlayerObjects(true);
        syncSquadSpawnedList();
        redrawSquadScreen(true);
        drawTransferList(gameData.transferData);

        // Recounts affordable upgrades, since the pack may have changed player XP and club cash.
        CheckForUpgradablePlayers(gameData.playerData);
        // Called with zeros; this method has no try/catch around it, so a missing "Clan" object
        // throws here.
        GameObject.Find("Clan").GetComponent<Clan>().updateDonationMessageXP(0,0,0);

        //Force close any data that might be hanging around for extra purchase after pack opening
        Util.DebugLog("specialOfferOpenPack: " + specialOfferOpenPack);
        // `specialOfferOpenPack` is set only in `buyCoinsCallback`, so this block runs once after
        // a special-offer pack.
        if (specialOfferOpenPack) {

            // Get Container which is relative to all card objects
            GameObject cardContainer = GameObject.Find("CoinsBuySection");
            
            // `clubData` already holds the post-purchase totals at this point, because
            // `buyCoinsCallback` replaced it.
            Util.DebugLog("gameData.clubData.credits: " + gameData.clubData.credits + "specialOfferCreditAmount: " + specialOfferCreditAmount);
            // Update Credits balance with Feedback
            UpdateCreditsBalanceFeedback(gameData.clubData.credits, specialOfferCreditAmount, cardContainer);
            // Give player Cash
            Util.DebugLog("packReady: " + packReady);
            // Cash feedback runs from the old balance up to the current one. With cash at 1200 and
            // `specialOfferCashAmount` at 200, it animates from 1000 to 1200.
            UpdateCashBalanceFeedback(gameData.clubData.cash - specialOfferCashAmount, gameData.clubData.cash, cardContainer);

            // Clearing the flag stops a second close from replaying the balance feedback.
            specialOfferOpenPack = false;
        }
        Util.DebugLog("specialOfferOpenPack: " + specialOfferOpenPack);
        // `previousPack` is nulled last, because the redraw and feedback steps above run while it
        // is still set.
        previousPack = null;
    }

    /// <summary>
    /// Same refresh as `HideOpenPackScreen`, but the screen object is kept, swipe and `packReady`
    /// are left unchanged, and the goal pack bar is redrawn.
    /// </summary>
    public void FinishOpeningPack() {

        // Zeroes the reward counter so no further reveals are expected.
        gameData.packData.rewardCount = 0;

        // The redraw order matches `HideOpenPackScreen`: objects on, list synced, squad redrawn,
        // transfers drawn.
        toggleAllPlayerObjects(true);
        syncSquadSpawnedList();
        redrawSquadScreen(true);
        drawTransferList(gameData.transferData);

        CheckForUpgradablePlayers(gameData.playerData);
        // Here the donation update is wrapped, so a failure is only logged and does not stop the
        // goal bar update or the clearing of `previousPack`.
        try {
            GameObject.Find("Clan").GetComponent<Clan>().updateDonationMessageXP(0, 0, 0);
        } catch (Exception e) {
            Util.DebugLog("Error with updating donation messages when opening a pack. Exception: " + e.Message);
        }

        
        // Force close any data that might be hanging around for extra purchase after pack opening

        if (specialOfferOpenPack) {

            // Get Container which is relative to all card objects
            GameObject cardContainer = GameObject.Find("CoinsBuySection");

            // Update Credits balance with Feedback
            UpdateCreditsBalanceFeedback(gameData.clubData.credits, specialOfferCreditAmount, cardContainer);
            // Give player Cash
            UpdateCashBalanceFeedback(gameData.clubData.cash - specialOfferCashAmount, gameData.clubData.cash, cardContainer);
            // Clearing the flag keeps `HideOpenPackScreen` from replaying the same feedback later.
            specialOfferOpenPack = false;
        }

        //Update Goal Bars
        setGoalPackProgress(gameData.clubData.goalPackLevel);
        // `previousPack` is nulled last, as in `HideOpenPackScreen`.
        previousPack = null;

    }

    // AddSquadCardsObj: Create new combined game object
    public void addPlayerToSpawnedArray(int playerdataID, bool newplayer)
    {
        // Either refreshes an existing card or creates a squad card for a player, then rechecks
        // upgrades. `playerIndex` is only used in the new-player branch.
        int playerIndex = 0;

        //find the position of array
        int playerIndexMaster = Array.IndexOf(gameData.playerDataIDs, playerdataID);

        //check if player isn't new, just refresh group.
        if (!newplayer)
        {
            // Membership of `tacticsData.lineup` decides whether the card sits among tactics cards
            // or squad cards; -1 means not in the lineup.
            int tacticsPosition = Array.IndexOf(gameData.tacticsData.lineup, (gameData.playerData[playerIndexMaster].playerDataID));

            // Existing cards are matched by object name, "tactics"+ID or "squad"+ID, so those
            // naming rules must hold wherever cards are spawned.
            if (tacticsPosition >= 0)
            {

                // A linear scan with break stops at the first matching name; if nothing matches,
                // nothing is refreshed.
                for (int i = 0; i < spawnedTacticsCards.Count; i++)
                {
                    if (spawnedTacticsCards[i].name == "tactics" + (gameData.playerData[playerIndexMaster].playerDataID).ToString())
                    {
                        //Show stats if enabled
                        if (squadViewStats) {
							// When `squadViewStats` is set, the level and progress bar objects are
							// switched on for the refill and off again right after it.
							spawnedTacticsCards[i].transform.Find("CardTemplate-Level").gameObject.SetActive(true);
							spawnedTacticsCards[i].transform.Find("CardTemplate-ProgressBar").gameObject.SetActive(true);
						}
                        // The card receives the entry from `gameData`, then is redrawn in the
                        // `TacticsPlayer` style.
                        spawnedTacticsCards[i].GetComponent<PlayerCard>().PlayerData = gameData.playerData[playerIndexMaster];
                        spawnedTacticsCards[i].GetComponent<PlayerCard>().FillPlayerCard(PlayerCardType.TacticsPlayer, false);

                        if (squadViewStats) {
							spawnedTacticsCards[i].transform.Find("CardTemplate-Level").gameObject.SetActive(false);
							spawnedTacticsCards[i].transform.Find("CardTemplate-ProgressBar").gameObject.SetActive(false);
						}
                        // Only one card per ID is expected, so the scan stops at the first hit.
                        break;
                    }
                }
            }
            else
            {

                // Non-lineup players are looked up among the squad cards.
                for (int i = 0; i < spawnedPlayerCards.Count; i++)
                {
                    if (spawnedPlayerCards[i].name == "squad" + (gameData.playerData[playerIndexMaster].playerDataID).ToString())
                    {
						//Show stats if enabled
						if (squadViewStats) {
							// Only the progress bar is toggled for squad cards; tactics cards also
							// toggle the level object.
							spawnedPlayerCards[i].transform.Find("CardTemplate-ProgressBar").gameObject.SetActive(true);
						}
						// The data is assigned before `FillPlayerCard` so the card is drawn from
						// the current entry.
						spawnedPlayerCards[i].GetComponent<PlayerCard>().PlayerData = gameData.playerData[playerIndexMaster];

                        spawnedPlayerCards[i].GetComponent<PlayerCard>().FillPlayerCard(PlayerCardType.SquadPlayer, false);

						//Hide stats if enabled
						if (squadViewStats) {
							// The bar is hidden again so the squad view's stats state is unchanged
							// after the refill.
							spawnedPlayerCards[i].transform.Find("CardTemplate-ProgressBar").gameObject.SetActive(false);
						}
                        // Stops at the first matching card.
                        break;
                    }
                }
            }


        }
        else
        {
            // The squad list path is resolved again on every new card; any missing object on the
            // path throws.
            squadList = GameObject.Find("SquadScreen").transform.Find("ScrollView").Find("Viewport").Find("Content").Find("SquadList");

            //create new object
            spawnedPlayerCards.Add(Instantiate(this.PlayerCard));
            // The new card is always the last element, so its index is `Count - 1`.
            playerIndex = spawnedPlayerCards.Count - 1;
           
            //name the object "squad" and append the playerID to the name
            spawnedPlayerCards[playerIndex].name = "squad" + (gameData.playerData[playerIndexMaster].playerDataID).ToString();

            //change Data
            spawnedPlayerCards[playerIndex].GetComponent<PlayerCard>().PlayerData = gameData.playerData[playerIndexMaster];
            // The card is filled before it is parented, so it is drawn as a `SquadPlayer` card
            // before it joins the list.
            spawnedPlayerCards[playerIndex].GetComponent<PlayerCard>().FillPlayerCard(PlayerCardType.SquadPlayer, false);

            //move it into the correct content holder
            spawnedPlayerCards[playerIndex].transform.SetParent(squadList, false);


            //fix position of card
            RectTransform gameObjectRectTransform = spawnedPlayerCards[playerIndex].transform.GetComponent<RectTransform>();
            // Offsets the card by half its size: a 200 by 300 card gets the anchored position
            // (100, -150).
            gameObjectRectTransform.anchoredPosition = new Vector2(
                                                            gameObjectRectTransform.rect.width / 2,
                                                            - gameObjectRectTransform.rect.height / 2);
        }

        // Runs for both the refresh and the add branches, so counters and shimmers reflect the
        // change.
        CheckForUpgradablePlayers(gameData.playerData);
    }
    
    //check for upgradable players and add shimmer
    public void setShimmerOnUpgradablePlayers(PlayerData[] squadList) {
        // Does nothing until the squad list has children; a missing "SquadList" object makes this
        // line throw.
        if (GameObject.Find("SquadList").transform.childCount > 0) {
            // Two running indexes walk the spawned lists in step with `squadList`. The nth lineup
            // player is taken to be `spawnedTacticsCards[n]` and the nth other player
            // `spawnedPlayerCards[n]`, so both lists must follow `squadList` order.
            int tacticsIndex = 0;
            int squadIndex = 0;
            for (int i = 0; i < squadList.Length; i++)
            {
                // A player counts as a tactics card when their ID is in the lineup, the same test
                // `addPlayerToSpawnedArray` uses.
                int tacticsPosition = Array.IndexOf(gameData.tacticsData.lineup, (squadList[i].playerDataID));
                if (tacticsPosition >= 0)
                {
                    //disable shimmer so that it only displays on the latests card being checked
                    
                    // Protection in the case where the hold card is showing double shimmers
                    if(tacticsIndex < spawnedTacticsCards.Count && spawnedTacticsCards[tacticsIndex] != null)
                    spawnedTacticsCards[tacticsIndex].transform.Find("CardTemplate-ProgressBar").Find("CardTemplateProgressBarSmall(Clone)").Find("Shimmer").gameObject.SetActive(false);

                    // The shimmer is reset first and turned back on only when an upgrade is
                    // available and club cash covers its cost.
                    if (PlayerFunctions.IsUpgradeAvailable(squadList[i].level, squadList[i].rating, squadList[i].levelProgress, squadList[i].retired))
                    {
                        // The upgrade cost depends only on level and rating; cash equal to the
                        // cost is enough.
                        int upgradeCost = PlayerFunctions.GetLevelUpgradeCost(squadList[i].level, squadList[i].rating);
                        if (gameData.clubData.cash >= upgradeCost)
                        {
                           
                            // The same bounds and null guard protects the re-enable step, so
                            // lineup players beyond the spawned count are skipped.
                            if(tacticsIndex < spawnedTacticsCards.Count && spawnedTacticsCards[tacticsIndex] != null)
                            spawnedTacticsCards[tacticsIndex].transform.Find("CardTemplate-ProgressBar").Find("CardTemplateProgressBarSmall(Clone)").Find("Shimmer").gameObject.SetActive(true);
                        }
                    }
                    // `tacticsIndex` advances for every lineup player, whether or not a card was
                    // updated.
                    tacticsIndex++;

                }
                else
                {

                    // As in the lineup branch, extra players without spawned cards are skipped.
                    // squadIndex still advances for them.
                    if (squadIndex < spawnedPlayerCards.Count)
                    {
                      
                        // Protection in the case where the hold card is showing double shimmers
                        if (spawnedPlayerCards[squadIndex] != null)
                            spawnedPlayerCards[squadIndex].transform.Find("CardTemplate-ProgressBar").Find("CardTemplateProgressBar(Clone)").Find("Shimmer").gameObject.SetActive(false);
                        
                        // Squad cards use the larger "CardTemplateProgressBar(Clone)" child, while
                        // tactics cards use the "Small" variant.
                        if (PlayerFunctions.IsUpgradeAvailable(squadList[i].level, squadList[i].rating, squadList[i].levelProgress, squadList[i].retired))
                        {
                            // Same affordability rule as the lineup branch.
                            int upgradeCost = PlayerFunctions.GetLevelUpgradeCost(squadList[i].level, squadList[i].rating);
                            if (gameData.clubData.cash >= upgradeCost)
                            {

                               
                                // The null guard is repeated because the card may have been
                                // destroyed while its list slot remains.
                                if (spawnedPlayerCards[squadIndex] != null)
                                    spawnedPlayerCards[squadIndex].transform.Find("CardTemplate-ProgressBar").Find("CardTemplateProgressBar(Clone)").Find("Shimmer").gameObject.SetActive(true);
                            }
                        }
                    }
                    // Advancing even when skipped keeps each player paired with their position in
                    // the list.
                    squadIndex++;
                }
            }
        }
    }

    
    
    //check for upgradable player and change messagen banner
    public void CheckForUpgradablePlayers(PlayerData[] squadList) {
        // Set default here then loop through squad and add 1 for every player that has new bolt indicator on.
        gameData.clubData.newPlayerUpgrades = 0;
		// Both counters are zeroed before the loop, so they always reflect only the array passed
		// in.
		gameData.clubData.newPlayerCount = 0;
        // One pass counts affordable upgrades and players flagged new. The tutorial hand flags
        // follow availability alone, even when cash is too low.
        for (int i = 0; i < squadList.Length; i++) {

            // An upgrade counts toward `newPlayerUpgrades` only if cash is at least the cost; with
            // cost 500, cash 499 does not count and 500 does.
            if (PlayerFunctions.IsUpgradeAvailable(squadList[i].level, squadList[i].rating, squadList[i].levelProgress, squadList[i].retired)) {
                int upgradeCost = PlayerFunctions.GetLevelUpgradeCost(squadList[i].level,squadList[i].rating);
                if (gameData.clubData.cash >= upgradeCost) {
                    gameData.clubData.newPlayerUpgrades++;
                }
                // In tutorial mode any available upgrade turns on both hand hints; they are never
                // switched off here.
                if (tutorialMode) {
                    tutorialHandPlayer = true;
                    tutorialHandSquad = true;
                }
            }

            // Only a `newPlayer` value of exactly 1 counts as new.
            if (squadList[i].newPlayer == 1) {
                gameData.clubData.newPlayerCount++;
            }
        }

        // The notification image is updated after the counts are final, then the shimmers are
        // redrawn from the same array.
        UpdateSquadNotificationImg();
        setShimmerOnUpgradablePlayers(squadList);

    }
    
    /// <summary>
    /// Posts the "setNewPlayer" action for one player ID; a new `AjaxRequest` component is added to
    /// this object per call.
    /// </summary>
    public void SetNewPlayer(int PlayerDataID) {
        AjaxRequest ar = gameObject.AddComponent<AjaxRequest>();
        Dictionary<string, string> formFields = new Dictionary<string, string>();    

        formFields.Add("postaction", "setNewPlayer");
        formFields.Add("pid", PlayerDataID.ToString());
        
        // The callback does not read the server reply.
        ar.Post(formFields, SetNewPlayerCallback);

    }
    /// <summary>
    /// Recomputes the counters and shimmers from local `gameData.playerData`; nothing from the
    /// response is merged in.
    /// </summary>
    private void SetNewPlayerCallback(UnityWebRequest response) {
        
         // The local `newPlayer` value is not changed here, so counts only change if that data was
         // updated elsewhere.
         CheckForUpgradablePlayers(gameData.playerData);
    }







    /// <summary>
    /// Spends credits on cash at one of three price tiers. The local credit check only gates the
    /// request; the server reply decides the result.
    /// </summary>
    public void buyCash(int cashLevel)
    {
        // 60 credits for lvl 1, 500 credits for lvl 2, 4500 credits for lvl 3
        int CashPrice = 0;
        // A level other than 1 to 3 leaves the price at 0, so the credit check passes and the
        // level is still posted.
        switch (cashLevel) {
            case 1 :
                CashPrice = 60;
                break;
            case 2 :
                CashPrice = 500;
                break;
            case 3 :
                CashPrice = 4500;
            break;
        }
        
        // Credits equal to the price are enough: with 500 credits, level 2 goes through.
        if (gameData.clubData.credits >= CashPrice) {
            AjaxRequest ar = gameObject.AddComponent<AjaxRequest>();
            Dictionary<string, string> formFields = new Dictionary<string, string>();    

            formFields.Add("postaction", "buycash");
            formFields.Add("pl", cashLevel.ToString());
            
            // `buyCashCallback` applies the result when the server replies.
            ar.Post(formFields, buyCashCallback);
            
            // Play cash  spin sound
            PlayClip(mac.CashBuy, false);
            
        } else {
            // Can't Afford
            string title = Translation.GetText("not-enough-credits");
            string text = Translation.GetText("youre-out-of-credits-message");
            string accept_message = Translation.GetText("go-to-shop");
            // When credits are short, no request is sent and a modal offering the shop opens
            // instead.
            ModalController.Instance().showNoCreditsModal(title, text, accept_message);
        }
        
    }

    /// <summary>
    /// Applies a cash purchase reply: replaces `clubData`, animates the cash gain in the matching
    /// shop slot, updates the top-bar credits and sends analytics.
    /// </summary>
    public void buyCashCallback(UnityWebRequest response)
    {
        // The response text is parsed twice with `JsonUtility`, once for `success` and once for
        // `clubData`.
        string responsedata = response.downloadHandler.text;

        // The old cash is captured before `clubData` is replaced, so the gain can be computed.
        int oldCashScore = gameData.clubData.cash;

		// A `success` value of 0 or less leaves `clubData` untouched and shows nothing.
		gameData.success = JsonUtility.FromJson<GameData>(responsedata).success;
		if (gameData.success > 0) { //success purchase
			// The whole `clubData` is replaced, so every club field takes the server's values.
			gameData.clubData = JsonUtility.FromJson<GameData>(responsedata).clubData;

            // Find Object
            GameObject currentCell = GameObject.Find("Shop-CashSlot"+gameData.success);
            // Update Cash balance with Feedback
            UpdateCashBalanceFeedback(oldCashScore, gameData.clubData.cash, currentCell);
                            
            //Display new credits balance
            GameObject.Find("TopBarCoinsText").GetComponent<UnityEngine.UI.Text>().text = Util.NumberFormatter(gameData.clubData.credits);
            
            // The gain is new minus old cash: 1000 before and 1600 after gives 600, which both
            // analytics events report.
            int newCashScore = (gameData.clubData.cash - oldCashScore);
            Analytics.CustomEvent("InGamePurchase", new Dictionary<string, object>
            {
                { "Type", "Cash" },
                { "Amount", newCashScore }
            });

            // AppsFlyer takes string values, so the amount is converted with ToString.
            AppsFlyer.trackRichEvent("InGamePurchase", new Dictionary<string, string>()
            {
                { "Type", "Cash" },
                { "Amount", newCashScore.ToString() }
            });
        }
    }

    //Triggered by IAP script
    public void buyCoins(Product product, string purchaseToken, string userID = null)
    {
        
        //Determine what has been purchased
        Util.DebugLog("###GameManager.buyCoins() unityProductID: " + product.definition.id);
        // `EventFirer` is set to the scene object whose name equals the product ID; it is null if
        // none exists.
        EventFirer = GameObject.Find(product.definition.id);

        // Posts the store purchase for server verification; the reply goes to `buyCoinsCallback`.
        AjaxRequest ar = gameObject.AddComponent<AjaxRequest>();
        Dictionary<string, string> formFields = new Dictionary<string, string>();

        formFields.Add("postaction", "buycredits");
        formFields.Add("productid", product.definition.id);
        formFields.Add("transactionid", purchaseToken);

        // Price, currency, order ID and receipt come from the Unity IAP `Product`.
        formFields.Add("localprice", product.metadata.localizedPrice.ToString());
        formFields.Add("currencycode", product.metadata.isoCurrencyCode);
        formFields.Add("orderid", product.transactionID);

        formFields.Add("receipt", product.receipt);
        formFields.Add("applicationidentifier", Application.identifier);

        // `userid` is sent only when the caller supplies one.
        if (userID != null) {
            formFields.Add("userid", userID);
        }

        ar.Post(formFields, buyCoinsCallback);
    }

    /// <summary>
    /// Handles the verification reply. A verified purchase replaces club, pack and player data and
    /// logs revenue, then either starts a special-offer pack or just animates credits.
    /// </summary>
    public void buyCoinsCallback(UnityWebRequest response)
    {
        
        // SimpleJSON reads the verification and receipt fields, while `JsonUtility` fills the
        // typed `GameData` fields from the same text.
        JSONNode rootNode = JSON.Parse(response.downloadHandler.text);

        // A missing or false "verified" field leads to the unverified toast and no data change.
        bool verified = rootNode["verified"].AsBool;

        if (verified) {

            // Save values for analytics purchase processing;
            int oldCreditsScore = gameData.clubData.credits;
            // The balances are saved before `clubData` is overwritten, because the deltas below
            // need them.
            Util.DebugLog("buyCoinsCallback: oldCredits" + oldCreditsScore);
            int oldCashScore = gameData.clubData.cash;

            string responsedata = response.downloadHandler.text;
            // Each field is taken from a fresh parse of the same response; club, success, pack,
            // player list and offer time are all replaced.
            gameData.clubData = JsonUtility.FromJson<GameData> (responsedata).clubData;
            gameData.success = JsonUtility.FromJson<GameData> (responsedata).success;

            // Get pack data from gamedata class
            gameData.packData = JsonUtility.FromJson<GameData> (responsedata).packData;

            // `playerData` and `playerDataIDs` are replaced together so IndexOf lookups stay
            // aligned with the array.
            gameData.playerData = JsonUtility.FromJson<GameData> (responsedata).playerData;
            gameData.playerDataIDs = JsonUtility.FromJson<GameData> (responsedata).playerDataIDs;

            gameData.offerTime = JsonUtility.FromJson<GameData> (responsedata).offerTime;

            // Get credits Count
            int newCreditsScore = gameData.clubData.credits - oldCreditsScore;
            Util.DebugLog("buyCoinsCallback: newcredits" + newCreditsScore);
            int newCashScore = (gameData.clubData.cash - oldCashScore);

            
            
            // Obtain Containert on the screen
            GameObject cardContainer = GameObject.Find("CoinsBuySection");

            // Find Receipt Data
            string productID = rootNode["productid"].Value;
            // The price, currency and receipt come from the server echo, not from the `Product`.
            string localPrice  =rootNode["localprice"].Value;
            string currencyCode  =rootNode["currencycode"].Value;
            string receipt  =rootNode["receipt"].Value;

            Util.DebugLog("buyCoinsCallback() data: ");
            Util.DebugLog("productID: " + productID);
            Util.DebugLog("localPrice: " + localPrice);
            Util.DebugLog("currencyCode: " + currencyCode);
            Util.DebugLog("receipt: " + receipt);

            // Log In App Purchase
            decimal meta_price = (decimal)decimal.Parse(localPrice);
            // Unity Analytics records the transaction with the echoed product, price, currency and
            // receipt.
            UnityEngine.Analytics.Analytics.Transaction(productID, meta_price, currencyCode, receipt, null);
            // Any exception from the Facebook purchase log is ignored so the rest of the purchase
            // handling continues.
            try {
            	FB.LogPurchase(float.Parse(localPrice), currencyCode);
            } catch (Exception) {
            }
            
            // Appsflyer call
            Dictionary<string, string> additionalParamsRevenue = new Dictionary<string, string>();
            additionalParamsRevenue.Add("af_currency", currencyCode);
            additionalParamsRevenue.Add("af_revenue", localPrice);
            
            // AppsFlyer receives the revenue as the raw price string.
            AppsFlyer.trackRichEvent("af_purchase", additionalParamsRevenue);


            // Check if special offer and give Player Special Offer Pack
            if (gameData.packData.CashBonus > 0) {

                // The server's "success" value is used as the pack level to draw.
                packLevel = rootNode["success"].AsInt;
                // These values are read and cleared later by `HideOpenPackScreen` or
                // `FinishOpeningPack`, which play the delayed balance feedback.
                specialOfferOpenPack = true;
                specialOfferCashAmount = newCashScore;
                specialOfferCreditAmount = newCreditsScore;
                Util.DebugLog("buyCoinsCallback: specialOfferCreditAmount" + specialOfferCreditAmount);

                //set this variable so when the loadmatch function is called at the end of shortwait it actually loads the match
                packReady = false;

                // The offer panel is hidden before the pack screen is drawn.
                HideShopSpecialOffer();

                // Draws the pack screen for `packLevel` and sets up the new open-pack screen.
                packOpening.DrawPackOpeningScreen(packLevel, false);

                // Play launch pack sound
                PlayClip(mac.Pack_Open, false);




                // get number of rewards
                gameData.packData.rewardCount = gameData.packData.addedPlayersNum = gameData.packData.addedPlayers.Length;
                // The chained assignments also store the per-type counts in the pack data. Three
                // added players, two progressed players, a cash bonus and a credit bonus give
                // 3+2+1+1 = 7.
                gameData.packData.rewardCount += gameData.packData.levelProgressPlayersNum = gameData.packData.levelProgressPlayers.Length;
                // Inside this branch `CashBonus` is already positive, so the cash bonus always
                // adds one reward here.
                if (gameData.packData.CashBonus > 0) {++gameData.packData.rewardCount;}
                if (gameData.packData.CreditBonus > 0) {++gameData.packData.rewardCount;}

                // `packReady` turns true only after `rewardCount` is final.
                packReady = true;
                
                // Requests both image variants (third argument false, then true) for each new
                // player before the reveal.
                if (gameData.packData.addedPlayersNum > 0) {
                    for (int i = 0; i < gameData.packData.addedPlayersNum; i++) {
                        // This index is computed but not used in the loop.
                        int masterListPlayerIndex = Array.IndexOf(gameData.playerDataIDs,gameData.packData.addedPlayers[i]);
                        getPlayerImage(gameData.packData.addedPlayers[i], null, false, false);
                        getPlayerImage(gameData.packData.addedPlayers[i], null, true, false);
                    }
                }

                // `firstClickOnPack` is set only when a special-offer pack is drawn.
                firstClickOnPack = true;
            } else {


                // Without a bonus pack, the credit feedback plays now rather than after a pack.
                Util.DebugLog("buyCoinsCallback: gameData.clubData.credits" + gameData.clubData.credits + "newcredits" + newCreditsScore);
                // Update Credits balance with Feedback
                UpdateCreditsBalanceFeedback(gameData.clubData.credits, newCreditsScore, cardContainer);

            }
            // The pack slots are redrawn from slot 0 for every verified purchase, offer or not.
            drawPackSlots(0);
        } else {
            // When unverified, only the toast is shown; `gameData` keeps its earlier values.
            ShowToast(Translation.GetText("purchase-could-not-be-verified"), false);
        }
    }

    /// <summary>
    /// Coroutine; it must be started with `StartCoroutine`, and after `waitTime` seconds it shows
    /// the top bar for 5 seconds and animates cash from `startCash` to `endCash`.
    /// </summary>
    public IEnumerator WaitAndUpdateCash(float waitTime, int startCash, int endCash, GameObject go) {
        yield return new WaitForSeconds(waitTime);

        // A "ScreenScroller" object with `ScreenController` must exist when the wait ends.
        GameObject.Find("ScreenScroller").GetComponent<ScreenController>().ShowTopBarForDuration(5f);
        UpdateCashBalanceFeedback(startCash, endCash, go);
    }

    // Giving the player some cash from taking a rewarded video advert
    public void giveRewardVideoCash(string name)
    {
        // Asks the server to credit reward-video cash for the button that showed the ad.
        Util.DebugLog("###GameManager.giveRewardVideoCash()");
        AjaxRequest ar = gameObject.AddComponent<AjaxRequest>();
        Dictionary<string, string> formFields = new Dictionary<string, string>();    

        formFields.Add("postaction", "rewardvideo");
        formFields.Add("buttonname", name);
        // The button name is stored so the callback can find the same button for feedback.
        UnityRewardAdsState.activeButton = name;
        
        ar.Post(formFields, giveRewardVideoCashCallback);
    }

    /// <summary>
    /// Applies the reward reply: replaces `clubData`, derives the cash gain and shows it in the
    /// match reward panel or on the ad button.
    /// </summary>
    public void giveRewardVideoCashCallback(UnityWebRequest response)
    {
        // The old cash is read before `clubData` is replaced; for example, 300 before and 400
        // after gives a gain of 100.
        int oldCashScore = gameData.clubData.cash;
        
        string responsedata = response.downloadHandler.text;
        gameData.clubData = JsonUtility.FromJson<GameData> (responsedata).clubData;
        gameData.success = JsonUtility.FromJson<GameData> (responsedata).success;
                
        int newCashScore = (gameData.clubData.cash - oldCashScore);
        
        // The match scene uses its reward panel and flying-cash prefab; every other scene animates
        // on the ad button.
        if (SceneManager.GetActiveScene().name == "Match") {
            
            // ContinueButton
            GameObject continueButton = GameObject.Find("ContinueButton");
            Transform cashWonPanel = GameObject.Find("RewardPanel").transform.Find("CashWonPanel").transform;

            MatchLeagueOrFriendlyData matchData = gameData.mpData;

            // The reward panel's label below reads `cashWon` from `matchData`.
            matchData.cashWon = newCashScore;
            MatchPrefabController matchPrefabs = GameObject.Find ("SceneManager").GetComponent<MatchPrefabController> ();
            GameObject cashFlying = Instantiate (matchPrefabs.cashFlying, cashWonPanel, false);
            // The flying cash object is parented under the cash-won panel and `ShowCashFlying` is
            // given the continue button.
            ShowCashFlying(newCashScore, cashFlying, continueButton);

            cashWonPanel.Find ("CashWonText").GetComponent<Text> ().text = "+" + matchData.cashWon;
            
        } else {

            
            // Obtain Containert on the screen
            GameObject adButton = GameObject.Find(UnityRewardAdsState.activeButton);
            
            // Update Cash balance with Feedback
            UpdateCashBalanceFeedback(oldCashScore, gameData.clubData.cash, adButton);
        }

        // Both analytics events report the derived gain, not the new balance.
        Analytics.CustomEvent("RewardVideo", new Dictionary<string, object>
        {
            { "Amount", newCashScore }
        });


        AppsFlyer.trackRichEvent("RewardVideo", new Dictionary<string, string>()
        {
            { "Amount", newCashScore.ToString() }
        });
    }

    //// Show the Pack Won animation 
    public void ShowSlotPackWonAnimation() {
        // The pack-won animation runs as a coroutine.
        StartCoroutine(ShowSlotPackWonAnimationRoutine());
    }

    IEnumerator ShowSlotPackWonAnimationRoutine() {
        // The check waits 1.5 seconds before looking for the scene objects.
        yield return new WaitForSeconds(1.5f);
        bool success = false;
        // The animation needs a won pack with a slot number and level above 0, plus the arena
        // image, the scene manager and its `packReward` prefab. If any is missing, the slots are
        // redrawn instead.
        if (gameData.mpData.packSlot > 0 && gameData.mpData.packLevelWon > 0) {
            if (GameObject.Find("ArenaImageTemplate") != null) {
                if (GameObject.Find("SceneManager") != null) {
                    if (GameObject.Find ("SceneManager").GetComponent<MenuPrefabController> ().packReward != null) {
                        MenuPrefabController menuPrefabs = GameObject.Find("SceneManager").GetComponent<MenuPrefabController> ();
                        // The prefab is placed under the main screen contents and named
                        // "packAnimObj".
                        GameObject packAnimation = Instantiate(menuPrefabs.packReward, GameObject.Find ("GameCanvas/ScreenScroller/MainScreen/MainContents").transform, false);
                        packAnimation.name = "packAnimObj";
                        packAnimation.transform.Find ("PackImageAnimate").GetComponent<PackImageController> ().LoadPackImage (gameData.mpData.packLevelWon);
                        // The animator's "SlotNumber" is set to the won slot, and the pack image
                        // is loaded for the won level.
                        packAnimation.transform.Find ("PackImageAnimate").GetComponent<Animator> ().SetInteger ("SlotNumber", gameData.mpData.packSlot);
                        success = true;
                    }
                }
            }
        }
        // The slots are redrawn only when the animation could not start.
        if (!success) {
            drawPackSlots (0);
        }
    }
    
    // Triggered after successfull goal scored
    // Depending on the number of goals scored trigger goal pack animation during match
    public void ShowGoalPackAnimation(int numberGoals) {
        
        // Zero or negative counts start nothing; positive counts hand off to
        // `GoalPackAnimationRoutine`.
        if(numberGoals > 0) {
            StartCoroutine(GoalPackAnimationRoutine(numberGoals));
        }
        
    }
}
