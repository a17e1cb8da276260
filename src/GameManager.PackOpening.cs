/*
 * Drives the pack opening screen as a tap-driven state machine: each tap calls openPack or
 * openInitialPack, and shared GameManager flags decide what that tap does. firstClickOnPack plays
 * the rip animation and builds the cards, and waitWhilstPackOpens then blocks taps until a call
 * with doneWaiting true re-arms packReady and retries after half a second. secondClickOnPack shows
 * the card stack, and each later tap reveals one reward and decrements
 * gameData.packData.rewardCount. openPack reveals cash, then credits, then level progress, then
 * new players, and ends on a summary. The initial pack set up by setupInitialPack reveals every
 * owned player and then starts a tutorial game.
 */
using UnityEngine.Purchasing;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using SM.Player.PlayerFunctions;

using System;
using System.Collections.Generic;

public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// Handles one tap, or the end of the rip, for a normal pack. Worked sequence for rewardCount
    /// 3: tap 1 rips. Tap 2 shows the stack and reveals child 2. Tap 3 removes child 2 and reveals
    /// child 1. Tap 4 hides the sunburst, removes child 1 and reveals child 0. Tap 5 opens the
    /// summary. Tap 6 closes the screen.
    /// </summary>
    public void openPack(bool doneWaiting = false)
    {


        Transform cardStack = openPackScreenTemp.transform.Find("OpenPackScreen-CardStack");

        // A caller passing true marks the rip as finished; the delayed call below then acts as the
        // first real tap on the card stack.
        if (doneWaiting) {

            waitWhilstPackOpens = false;
            packReady = true;

            StartCoroutine(DelayedPackOpening());

        } else {

            // While the rip is playing, any tap falls through with packReady false and does
            // nothing.
            if (waitWhilstPackOpens) {

                packReady = false;

            }

            Util.DebugLog("rewardCount: " + gameData.packData.rewardCount);
            Util.DebugLog("packReady: " + packReady);

            // An open summary must always react to a tap, even while packReady is false after the
            // last card, so that tap can close it.
            if (showPackSummary) {
                packReady = true;
            }

            if (packReady) {
                // Cleared on entry so a repeated tap cannot reveal twice; every branch that has
                // finished its work sets it true again.
                packReady = false;

                if (firstClickOnPack) {
                    firstClickOnPack = false;
                    secondClickOnPack = true;

                    openPackScreenTemp.transform.Find("PackOpenModel").GetChild(0).GetComponent<Animator>().SetTrigger("Rip");
                    // The recursive openPack call below sees waitWhilstPackOpens true and leaves
                    // packReady false, so taps are ignored until openPack(true) arrives.
                    waitWhilstPackOpens = true;
                    packReady = true;

                    // Snapshots the pack before rewardCount and the bonus counters are consumed;
                    // the summary later depends on this copy.
                    if (previousPack == null) {
                        if (gameData.packData != null) {
                            previousPack = new PackDataArchive(gameData.packData);
                            Util.DebugLog("previousPack totalCards: " + previousPack.totalCards);

                        }
                    }

                    if (previousPack.totalCards == 0) {
                        Util.DebugLog("previousPack totalCards: 0 SOMETHINGS GONE WRONG!!");
                    }

                    setupPackCards(false);

                    // The recursive call is run only for its waiting check, which locks out taps
                    // during the rip; it reveals nothing.
                    openPack(false);

                } else {

                    // With one reward left, this tap reveals the last card, so the sunburst goes
                    // away.
                    if (gameData.packData.rewardCount == 1) {
                        openPackScreenTemp.transform.Find("SunBurst").gameObject.SetActive(false);
                    }

                    if (showPackSummary) {
                        // Hide open pack screen
                        HideOpenPackScreen();

                        showPackSummary = false;

                    } else if (gameData.packData.rewardCount == 0) {
                        cardStack.Find("ParticlesFireflies").GetComponent<ParticleSystem>().Stop();
                        // Without a pack snapshot (closed before the rip) the summary closes the
                        // screen instead; there is then no summary to wait on and no card to remove.
                        showPackSummary = previousPack != null;
                        ShowPackOpeningSummary();

                        // With a summary shown, rewardCount is 0 here, so child 0, the last
                        // revealed card, is removed.
                        if (showPackSummary) {
                            Destroy(cardStack.Find("CardStackHolder").GetChild(gameData.packData.rewardCount).gameObject);
                        }

                    } else {


                        // The first reveal after the rip only makes the stack visible; no earlier
                        // card exists to remove.
                        if (secondClickOnPack) {
                            secondClickOnPack = false;

                            cardStack.Find("CardStackHolder").GetComponent<CanvasGroup>().alpha = 1f;
                            cardStack.Find("CardStackHolder").gameObject.SetActive(true);
                        } else {

                            // rewardCount still equals the index revealed by the previous tap, so
                            // that card is the one destroyed.
                            Destroy(cardStack.Find("CardStackHolder").GetChild(gameData.packData.rewardCount).gameObject);
                            // Unity destroys objects at the end of the frame, so the card just
                            // destroyed is still counted and tilted here along with the rest. Each
                            // card's z angle is reduced by 3 degrees.
                            for (int i = 0; i < openPackScreenTemp.transform.Find("OpenPackScreen-CardStack").Find("CardStackHolder").childCount; i++) {
                                openPackScreenTemp.transform.Find("OpenPackScreen-CardStack").Find("CardStackHolder").GetChild(i).gameObject.transform.GetComponent<RectTransform>().localEulerAngles = new Vector3(0, 0, openPackScreenTemp.transform.Find("OpenPackScreen-CardStack").Find("CardStackHolder").GetChild(i).gameObject.transform.GetComponent<RectTransform>().localEulerAngles.z - 3f);

                            }


                            if (openPackScreenTemp.transform.Find("OpenPackScreen-CardStack").Find("CardStackHolder").childCount == 0) {
                                openPackScreenTemp.transform.Find("OpenPackScreen-CardStack").Find("CardStackHolder").GetChild(0).gameObject.transform.GetComponent<RectTransform>().localEulerAngles = new Vector3(0, 0, 0);
                            }


                            // rewardCount - 1 is the card this tap is about to reveal, because
                            // rewardCount is decremented further down.
                            openPackScreenTemp.transform.Find("OpenPackScreen-CardStack").Find("CardStackHolder").GetChild(gameData.packData.rewardCount - 1).gameObject.transform.GetComponent<Animator>().SetTrigger("startbounce");


                        }


                        PlayClip(mac.Upgrade_02, true);

                        Transform upgradeCardHolder = openPackScreenTemp.transform.Find("OpenPackScreen-CardHolder").Find("OpenPackScreen-DetailsHolder");
                        upgradeCardHolder.Find("OpenPackScreen-Upgrade").GetComponent<Animator>().SetTrigger("startbounce");
                        // Removes the first panel in the info holder, left by the previous reveal
                        // or by the screen's setup, before a new panel is added.
                        Destroy(upgradeCardHolder.Find("OpenPackScreen-InfoHolder").GetChild(0).gameObject);

                        // From here on, rewardCount is the child index of the card being revealed,
                        // and it doubles as the remaining count shown on screen.
                        gameData.packData.rewardCount--;

                        // Achievements are checked once, on the tap that reveals the final reward.
                        if (gameData.packData.rewardCount == 0) {

                            if (gameData.success == 7) {
                                AchievementAchieved(Achievement.type.UltimatePack);
                            }

                            // The thresholds are nested, so a club with 100 or more players
                            // triggers all three collector achievements on the same call.
                            if (gameData.clubData.numPlayers >= 50) {
                                AchievementAchieved(Achievement.type.Collector);
                                if (gameData.clubData.numPlayers >= 80) {
                                    AchievementAchieved(Achievement.type.VeteranCollector);
                                    if (gameData.clubData.numPlayers >= 100) {
                                        AchievementAchieved(Achievement.type.SuperCollector);
                                    }
                                }
                            }

                        }

                        openPackScreenTemp.transform.Find("RewardOuter-Text").Find("RewardCount-Text").GetComponent<Text>().text = gameData.packData.rewardCount.ToString();

                        // Bonuses are revealed in a fixed order: cash, credits, level progress,
                        // then new players. Each bonus counter is zeroed or decremented so the
                        // next tap moves on to the next kind.
                        if (gameData.packData.CashBonus > 0) {

                            GameObject item = Instantiate(OpenPackScreenCashOutter, upgradeCardHolder.Find("OpenPackScreen-InfoHolder"), false);
                            item.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);

                            // The club cash already includes the bonus. For cash 1500 and bonus
                            // 500, the text starts at 1000, counts up to 1500 over one second, and
                            // the label shows + 500.
                            item.transform.Find("OpenPackScreen-CashText").GetComponent<Text>().text = Util.NumberFormatter(gameData.clubData.cash - gameData.packData.CashBonus);
                            StartCoroutine(updateIntTextAnimation(1f, gameData.clubData.cash - gameData.packData.CashBonus, gameData.clubData.cash, 1f, item.transform.Find("OpenPackScreen-CashText").gameObject));

                            upgradeCardHolder.Find("OpenPackScreen-Upgrade").GetComponent<Text>().text = "+ " + Util.NumberFormatter(gameData.packData.CashBonus);

                            openPackScreenTemp.transform.Find("OpenPackScreen-CardStack").Find("ParticlesFireflies").GetComponent<ParticleSystem>().Play();
                            openPackScreenTemp.transform.Find("OpenPackScreen-CardStack").Find("ParticlesFireflies").GetComponent<ParticleSystem>().startColor = new Color(0.1f, 1f, 0.1f, 0.5f);

                            gameData.packData.CashBonus = 0;
                            packReady = true;
                        } else if (gameData.packData.CreditBonus > 0) {

                            GameObject item = Instantiate(OpenPackScreenCreditOutter, upgradeCardHolder.Find("OpenPackScreen-InfoHolder"), false);
                            item.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);

                            // Same pattern as cash: the credit balance already includes the bonus,
                            // so the counter animates from the balance before the bonus up to the
                            // current balance.
                            item.transform.Find("OpenPackScreen-CreditText").GetComponent<Text>().text = Util.NumberFormatter(gameData.clubData.credits - gameData.packData.CreditBonus);
                            StartCoroutine(updateIntTextAnimationCoins(1f, gameData.clubData.credits - gameData.packData.CreditBonus, gameData.clubData.credits, 1f, item.transform.Find("OpenPackScreen-CreditText").gameObject));

                            upgradeCardHolder.Find("OpenPackScreen-Upgrade").GetComponent<Text>().text = "+ " + Util.NumberFormatter(gameData.packData.CreditBonus);

                            openPackScreenTemp.transform.Find("OpenPackScreen-CardStack").Find("ParticlesFireflies").GetComponent<ParticleSystem>().Play();
                            openPackScreenTemp.transform.Find("OpenPackScreen-CardStack").Find("ParticlesFireflies").GetComponent<ParticleSystem>().startColor = new Color(1f, 1f, 0.1f, 0.5f);

                            gameData.packData.CreditBonus = 0;
                            packReady = true;
                        } else if (gameData.packData.levelProgressPlayersNum > 0) {


                            // Decrementing first turns the count into the index of the last
                            // unrevealed entry, so these players come out from the end of the
                            // array toward the start.
                            gameData.packData.levelProgressPlayersNum--;

                            // levelProgressPlayers holds player ids, and playerDataIDs runs
                            // parallel to playerData. The id must be present there, because
                            // IndexOf returns -1 when it is not.
                            int currentIndex = Array.IndexOf(gameData.playerDataIDs, gameData.packData.levelProgressPlayers[gameData.packData.levelProgressPlayersNum]);
                            PlayerData revealedPlayer = gameData.playerData[currentIndex];

                            // Turns on the image, level, name and position parts of the card at
                            // the revealed index.
                            cardStack.Find("CardStackHolder").GetChild(gameData.packData.rewardCount).gameObject.transform.Find("CardTemplate-Image").gameObject.SetActive(true);
                            cardStack.Find("CardStackHolder").GetChild(gameData.packData.rewardCount).gameObject.transform.Find("CardTemplate-Level").gameObject.SetActive(true);
                            cardStack.Find("CardStackHolder").GetChild(gameData.packData.rewardCount).gameObject.transform.Find("CardTemplate-Name").gameObject.SetActive(true);
                            cardStack.Find("CardStackHolder").GetChild(gameData.packData.rewardCount).gameObject.transform.Find("CardTemplate-Position").gameObject.SetActive(true);

                            string colour = PlayerFunctions.GetPlayerCardColour(gameData.playerData[currentIndex].rating, "N");
                            Color newCol = Util.HexToColour(colour);

                            // levelProgressPlayersCount runs parallel to levelProgressPlayers and
                            // holds the XP each player gained from this pack.
                            upgradeCardHolder.Find("OpenPackScreen-Upgrade").GetComponent<Text>().text = "+ " + gameData.packData.levelProgressPlayersCount[gameData.packData.levelProgressPlayersNum].ToString() + Translation.GetText("string-xp");

                            cardStack.Find("ParticlesFireflies").GetComponent<ParticleSystem>().Stop();

                            int cardType = PlayerFunctions.GetPlayerCardType(revealedPlayer.rating, "N");

                            // Fireflies are stopped above and restarted only for bronze, silver or
                            // gold cards, each with its own tint; any other card type leaves them
                            // off.
                            if (cardType == (int)Constant.Card.Bronze) {
                                cardStack.Find("ParticlesFireflies").GetComponent<ParticleSystem>().Play();
                                cardStack.Find("ParticlesFireflies").GetComponent<ParticleSystem>().startColor = new Color(1f, 0.7f, 0.27f, 0.5f);
                            }
                            if (cardType == (int)Constant.Card.Silver) {
                                cardStack.Find("ParticlesFireflies").GetComponent<ParticleSystem>().Play();
                                cardStack.Find("ParticlesFireflies").GetComponent<ParticleSystem>().startColor = new Color(0f, 1f, 1f, 1f);
                            }
                            if (cardType == (int)Constant.Card.Gold) {
                                cardStack.Find("ParticlesFireflies").GetComponent<ParticleSystem>().Play();
                                cardStack.Find("ParticlesFireflies").GetComponent<ParticleSystem>().startColor = new Color(1f, 0f, 1f, 1f);
                            }

                            GameObject newObj = Instantiate(OpenPackScreenLevelOutter);
                            newObj.transform.SetParent(upgradeCardHolder.Find("OpenPackScreen-InfoHolder"), false);
                            newObj.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);

                            newObj.transform.Find("xp").GetComponent<Text>().text = Translation.GetText("string-xp");

                            // Moves the progress bar sprites onto the OverlayNoTopBar sorting
                            // layer.
                            newObj.transform.Find("CardTemplate-LevelOutterImage").GetComponent<SpriteRenderer>().sortingLayerName = "OverlayNoTopBar";
                            newObj.transform.Find("CardTemplate-LevelOutterImage").Find("ProgressBarInner").GetComponent<SpriteRenderer>().sortingLayerName = "OverlayNoTopBar";

                            ProgressBarController progressbar = newObj.transform.Find("CardTemplate-LevelOutterImage").GetComponent<ProgressBarController>();

                            int levelProgressTarget = PlayerFunctions.GetLevelProgressTarget(revealedPlayer.level, revealedPlayer.rating);
                            // The stored progress already includes the gain. With levelProgress 70
                            // and a gain of 30, the bar is drawn at 40 and then animates to 70
                            // over 2 seconds against the level target.
                            int lastLevelProgress = revealedPlayer.levelProgress - gameData.packData.levelProgressPlayersCount[gameData.packData.levelProgressPlayersNum];

                            progressbar.fillProgressBar(revealedPlayer.level, revealedPlayer.rating, lastLevelProgress, revealedPlayer.retired, false);

                            // Level progress bar

                            progressbar.startProgressBarTransition(lastLevelProgress, revealedPlayer.levelProgress, levelProgressTarget, 2f, false);

                            Util.DebugLog("addPlayerToSpawnedArray done");

                            packReady = true;

                        } else if (gameData.packData.addedPlayersNum > 0) {


                            // Decrementing first makes it the index of the last unrevealed new
                            // player, so added players are revealed in reverse array order.
                            gameData.packData.addedPlayersNum--;

                            // The same id-to-index lookup as above; the id must exist in
                            // playerDataIDs.
                            int currentIndex = Array.IndexOf(gameData.playerDataIDs, gameData.packData.addedPlayers[gameData.packData.addedPlayersNum]);
                            PlayerData revealedPlayer = gameData.playerData[currentIndex];

                            cardStack.Find("CardStackHolder").GetChild(gameData.packData.rewardCount).gameObject.transform.Find("CardTemplate-Image").gameObject.SetActive(true);
                            cardStack.Find("CardStackHolder").GetChild(gameData.packData.rewardCount).gameObject.transform.Find("CardTemplate-Level").gameObject.SetActive(true);
                            cardStack.Find("CardStackHolder").GetChild(gameData.packData.rewardCount).gameObject.transform.Find("CardTemplate-Name").gameObject.SetActive(true);
                            cardStack.Find("CardStackHolder").GetChild(gameData.packData.rewardCount).gameObject.transform.Find("CardTemplate-Position").gameObject.SetActive(true);

                            string colour = PlayerFunctions.GetPlayerCardColour(gameData.playerData[currentIndex].rating, "N");
                            Color newCol = Util.HexToColour(colour);

                            cardStack.Find("ParticlesFireflies").GetComponent<ParticleSystem>().Stop();
                            cardStack.Find("ParticlesNewCard2").GetComponent<ParticleSystem>().Stop();
                            cardStack.Find("ParticlesNewCard3").GetComponent<ParticleSystem>().Stop();

                            int cardType = PlayerFunctions.GetPlayerCardType(revealedPlayer.rating, "N");

                            // Default tints for a card type that is not bronze, silver or gold.
                            // The first colour has half alpha for the ambient particles, and the
                            // second is opaque for the bursts.
                            Color startColor = new Color(1f, 1f, 1f, 0.5f);
                            Color startColor2 = new Color(1f, 1f, 1f, 1f);

                            if (cardType == (int)Constant.Card.Bronze) {
                                startColor = new Color(0.22f, 0.33f, 0f, 0.5f);
                                startColor2 = new Color(0.22f, 0.33f, 0f, 1f);
                            }
                            if (cardType == (int)Constant.Card.Silver) {
                                startColor = new Color(0f, 1f, 1f, 0.5f);
                                startColor2 = new Color(0f, 1f, 1f, 1f);
                            }
                            if (cardType == (int)Constant.Card.Gold) {
                                startColor = new Color(1f, 0f, 1f, 0.5f);
                                startColor2 = new Color(1f, 0f, 1f, 1f);
                            }

                            cardStack.Find("ParticlesFireflies").GetComponent<ParticleSystem>().startColor = startColor;
                            cardStack.Find("ParticlesFireflies").GetComponent<ParticleSystem>().Play();

                            // Only the initial burst is played. The other two new-card systems are
                            // stopped above and only recoloured here.
                            cardStack.Find("ParticlesNewCardInitialBurst").GetComponent<ParticleSystem>().startColor = startColor2;
                            cardStack.Find("ParticlesNewCard2").GetComponent<ParticleSystem>().startColor = startColor;
                            cardStack.Find("ParticlesNewCard3").GetComponent<ParticleSystem>().startColor = startColor2;
                            cardStack.Find("ParticlesNewCardInitialBurst").GetComponent<ParticleSystem>().Play();

                            upgradeCardHolder.Find("OpenPackScreen-Upgrade").GetComponent<Text>().text = Translation.GetText("string-new");

                            GameObject newObj = Instantiate(OpenPackScreenLevelOutter);
                            newObj.transform.SetParent(upgradeCardHolder.Find("OpenPackScreen-InfoHolder"), false);
                            newObj.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);

                            newObj.transform.Find("xp").GetComponent<Text>().text = Translation.GetText("string-xp");

                            newObj.transform.Find("CardTemplate-LevelOutterImage").GetComponent<SpriteRenderer>().sortingLayerName = "OverlayNoTopBar";
                            newObj.transform.Find("CardTemplate-LevelOutterImage").Find("ProgressBarInner").GetComponent<SpriteRenderer>().sortingLayerName = "OverlayNoTopBar";

                            ProgressBarController progressbar = newObj.transform.Find("CardTemplate-LevelOutterImage").GetComponent<ProgressBarController>();

                            int levelProgressTarget = PlayerFunctions.GetLevelProgressTarget(revealedPlayer.level, revealedPlayer.rating);

                            // A newly added player has no earlier value to animate from, so the
                            // bar is drawn straight at its current progress.
                            progressbar.fillProgressBar(revealedPlayer.level, revealedPlayer.rating, revealedPlayer.levelProgress, revealedPlayer.retired, false);

                            packReady = true;
                        }


                    }
                }

            }

        }
    }

    /// <summary>
    /// Waits half a second after the rip ends before doing the first reveal, which runs as a normal
    /// tap.
    /// </summary>
    private IEnumerator DelayedPackOpening()
    {

        yield return new WaitForSeconds(0.5f);

        openPack();
    }

    /// <summary>
    /// Same half-second delay, used for the initial pack flow.
    /// </summary>
    private IEnumerator DelayedInitialPackOpening()
    {

        yield return new WaitForSeconds(0.5f);

        openInitialPack();
    }

    /// <summary>
    /// Prepares the first pack a new user opens, with one reward for each player id in
    /// gameData.playerDataIDs. Taps are handled by openInitialPack.
    /// </summary>
    public void setupInitialPack()
    {
        // The pack id is passed unchanged to DrawPackOpeningScreen together with true.
        int packId = 4;

        packReady = false;
        specialOfferOpenPack = false;

        packOpening.DrawPackOpeningScreen(packId, true);

        slotPackPauseDisplay = false;

        // rewardCount is set to the number of owned players, and openInitialPack uses it directly
        // as an index into playerData.
        gameData.packData.rewardCount = gameData.playerDataIDs.Length;

        packReady = true;
        // Re-arms the state machine so the next tap rips the pack.
        firstClickOnPack = true;

        // Swiping stays disabled while the pack screen is open; openInitialPack enables it again
        // when the screen closes.
        GameObject.Find("TouchInput").GetComponent<MobileInput>().SetSwipeState(false);

		// Reports the new user to Unity Analytics and AppsFlyer.
		UnityEngine.Analytics.Analytics.CustomEvent("NewUser");
        AppsFlyer.trackEvent("NewUser", "true");
	}

    /// <summary>
    /// The same tap state machine as openPack, with three differences. Every reward is one owned
    /// player shown as new, there are no bonuses or summary, and the end of the pack closes the
    /// screen and starts the tutorial game.
    /// </summary>
    public void openInitialPack(bool doneWaiting = false)
    {
        if (doneWaiting) {

            waitWhilstPackOpens = false;
            packReady = true;

            StartCoroutine(DelayedInitialPackOpening());

        } else {

            // While the rip animation runs, taps are ignored until openInitialPack(true) arrives.
            if (waitWhilstPackOpens) {

                packReady = false;

            }

            Util.DebugLog("openInitialPack - waitWhilstPackOpens:" + waitWhilstPackOpens);
            Util.DebugLog("openInitialPack - firstClickOnPack:" + firstClickOnPack);

            Util.DebugLog("rewardCount: " + gameData.packData.rewardCount);
            Util.DebugLog("packReady: " + packReady);

            if (packReady) {
                packReady = false;

                if (firstClickOnPack) {
                    firstClickOnPack = false;
                    secondClickOnPack = true;

                    openPackScreenTemp.transform.Find("PackOpenModel").GetChild(0).GetComponent<Animator>().SetTrigger("Rip");
                    waitWhilstPackOpens = true;
                    packReady = true;

                    // Hides the title texts of the initial pack once it is ripped.
                    openPackScreenTemp.transform.Find("IntiPackSetText").gameObject.SetActive(false);
                    openPackScreenTemp.transform.Find("IntiPackTitle").gameObject.SetActive(false);

                    // Called before the cards are built; with waitWhilstPackOpens now true, the
                    // call only forces packReady to false so taps are blocked during the rip.
                    openInitialPack();

                    setupPackCards(true);

                } else {

                    Transform cardStack = openPackScreenTemp.transform.Find("OpenPackScreen-CardStack");

                    if (gameData.packData.rewardCount == 1) {
                        openPackScreenTemp.transform.Find("SunBurst").gameObject.SetActive(false);
                    }

                    // The final tap after all players are revealed re-enables swiping, destroys
                    // the screen and starts the tutorial game with arguments 0 and 0.
                    if (gameData.packData.rewardCount == 0) {

                        GameObject.Find("TouchInput").GetComponent<MobileInput>().SetSwipeState(true);
                        Destroy(openPackScreenTemp);
                        gameData.packData.rewardCount = 0;
                        packReady = false;

                        GameObject.Find("Multiplayer").GetComponent<PhotonMultiplayer>().StartTutorialGame(0, 0);

                        // Unity defers Destroy to the end of the frame, so cardStack is still
                        // reachable right after the screen itself is destroyed.
                        Destroy(cardStack.Find("CardStackHolder").GetChild(gameData.packData.rewardCount).gameObject);

                    } else {


                        if (secondClickOnPack) {
                            secondClickOnPack = false;

                            cardStack.Find("CardStackHolder").GetComponent<CanvasGroup>().alpha = 1f;
                            cardStack.Find("CardStackHolder").gameObject.SetActive(true);
                        } else {

                            // Removes the card revealed by the previous tap, whose index still
                            // equals rewardCount, then tilts the remaining cards 3 degrees
                            // further.
                            Destroy(cardStack.Find("CardStackHolder").GetChild(gameData.packData.rewardCount).gameObject);
                            for (int i = 0; i < openPackScreenTemp.transform.Find("OpenPackScreen-CardStack").Find("CardStackHolder").childCount; i++) {
                                openPackScreenTemp.transform.Find("OpenPackScreen-CardStack").Find("CardStackHolder").GetChild(i).gameObject.transform.GetComponent<RectTransform>().localEulerAngles = new Vector3(0, 0, openPackScreenTemp.transform.Find("OpenPackScreen-CardStack").Find("CardStackHolder").GetChild(i).gameObject.transform.GetComponent<RectTransform>().localEulerAngles.z - 3f);

                            }


                            if (openPackScreenTemp.transform.Find("OpenPackScreen-CardStack").Find("CardStackHolder").childCount == 0) {
                                openPackScreenTemp.transform.Find("OpenPackScreen-CardStack").Find("CardStackHolder").GetChild(0).gameObject.transform.GetComponent<RectTransform>().localEulerAngles = new Vector3(0, 0, 0);
                            }

                            // Bounces the card this tap will reveal, which is one below the
                            // current rewardCount.
                            openPackScreenTemp.transform.Find("OpenPackScreen-CardStack").Find("CardStackHolder").GetChild(gameData.packData.rewardCount - 1).gameObject.transform.GetComponent<Animator>().SetTrigger("startbounce");

                        }

                        PlayClip(mac.Upgrade_02, true);

                        Transform upgradeCardHolder = openPackScreenTemp.transform.Find("OpenPackScreen-CardHolder").Find("OpenPackScreen-DetailsHolder");
                        upgradeCardHolder.Find("OpenPackScreen-Upgrade").GetComponent<Animator>().SetTrigger("startbounce");
                        Destroy(upgradeCardHolder.Find("OpenPackScreen-InfoHolder").GetChild(0).gameObject);

                        // After this decrement, rewardCount is both the child index of the card
                        // being revealed and the number left to reveal.
                        gameData.packData.rewardCount--;

                        openPackScreenTemp.transform.Find("RewardOuter-Text").Find("RewardCount-Text").GetComponent<Text>().text = gameData.packData.rewardCount.ToString();

                        if (gameData.playerDataIDs.Length > 0) {

                            // Here the reward index is the playerData index itself, with no id
                            // lookup. For three players, the taps reveal playerData[2], then [1],
                            // then [0].
                            int currentIndex = gameData.packData.rewardCount;
                            PlayerData revealedPlayer = gameData.playerData[currentIndex];

                            cardStack.Find("CardStackHolder").GetChild(gameData.packData.rewardCount).gameObject.transform.Find("CardTemplate-Image").gameObject.SetActive(true);
                            cardStack.Find("CardStackHolder").GetChild(gameData.packData.rewardCount).gameObject.transform.Find("CardTemplate-Level").gameObject.SetActive(true);
                            cardStack.Find("CardStackHolder").GetChild(gameData.packData.rewardCount).gameObject.transform.Find("CardTemplate-Name").gameObject.SetActive(true);
                            cardStack.Find("CardStackHolder").GetChild(gameData.packData.rewardCount).gameObject.transform.Find("CardTemplate-Position").gameObject.SetActive(true);

                            string colour = PlayerFunctions.GetPlayerCardColour(gameData.playerData[currentIndex].rating, "N");
                            Color newCol = Util.HexToColour(colour);

                            // Stops all three particle systems before they are recoloured for the
                            // card type; the same tint rules apply as for added players in
                            // openPack.
                            cardStack.Find("ParticlesFireflies").GetComponent<ParticleSystem>().Stop();
                            cardStack.Find("ParticlesNewCard2").GetComponent<ParticleSystem>().Stop();
                            cardStack.Find("ParticlesNewCard3").GetComponent<ParticleSystem>().Stop();

                            int cardType = PlayerFunctions.GetPlayerCardType(revealedPlayer.rating, "N");

                            Color startColor = new Color(1f, 1f, 1f, 0.5f);
                            Color startColor2 = new Color(1f, 1f, 1f, 1f);

                            if (cardType == (int)Constant.Card.Bronze) {
                                startColor = new Color(0.22f, 0.33f, 0f, 0.5f);
                                startColor2 = new Color(0.22f, 0.33f, 0f, 1f);
                            }
                            if (cardType == (int)Constant.Card.Silver) {
                                startColor = new Color(0f, 1f, 1f, 0.5f);
                                startColor2 = new Color(0f, 1f, 1f, 1f);
                            }
                            if (cardType == (int)Constant.Card.Gold) {
                                startColor = new Color(1f, 0f, 1f, 0.5f);
                                startColor2 = new Color(1f, 0f, 1f, 1f);
                            }

                            // In this flow the fireflies are recoloured but not started; only the
                            // initial burst is played below.
                            cardStack.Find("ParticlesFireflies").GetComponent<ParticleSystem>().startColor = startColor;

                            cardStack.Find("ParticlesNewCardInitialBurst").GetComponent<ParticleSystem>().startColor = startColor2;
                            cardStack.Find("ParticlesNewCard2").GetComponent<ParticleSystem>().startColor = startColor;
                            cardStack.Find("ParticlesNewCard3").GetComponent<ParticleSystem>().startColor = startColor2;
                            cardStack.Find("ParticlesNewCardInitialBurst").GetComponent<ParticleSystem>().Play();

                            upgradeCardHolder.Find("OpenPackScreen-Upgrade").GetComponent<Text>().text = Translation.GetText("string-new");

                            GameObject newObj = Instantiate(OpenPackScreenLevelOutter);
                            newObj.transform.SetParent(upgradeCardHolder.Find("OpenPackScreen-InfoHolder"), false);
                            newObj.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);

                            newObj.transform.Find("xp").GetComponent<Text>().text = Translation.GetText("string-xp");

                            newObj.transform.Find("CardTemplate-LevelOutterImage").GetComponent<SpriteRenderer>().sortingLayerName = "OverlayNoTopBar";
                            newObj.transform.Find("CardTemplate-LevelOutterImage").Find("ProgressBarInner").GetComponent<SpriteRenderer>().sortingLayerName = "OverlayNoTopBar";

                            ProgressBarController progressbar = newObj.transform.Find("CardTemplate-LevelOutterImage").GetComponent<ProgressBarController>();

                            int levelProgressTarget = PlayerFunctions.GetLevelProgressTarget(revealedPlayer.level, revealedPlayer.rating);

                            // Every player in the initial pack is new, so the bar is drawn at the
                            // player's current progress without animation.
                            progressbar.fillProgressBar(revealedPlayer.level, revealedPlayer.rating, revealedPlayer.levelProgress, revealedPlayer.retired, false);

                            // Re-arms the state machine so the next tap reveals the next player
                            // or, when none are left, starts the tutorial game.
                            packReady = true;

                         }
                    }
                }

            }

        }
    }

}
