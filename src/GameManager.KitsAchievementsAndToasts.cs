/*
 * Handles the server replies for buying kits and players, the round trips for unlocking and
 * claiming achievements, toast messages, navigation-bar badges and the reward animations after a
 * match. Each request method adds an AjaxRequest component and posts a dictionary keyed by
 * "postaction". The matching callback reads the reply text with JsonUtility or SimpleJSON, copies
 * fields into the shared gameData, and then changes UI objects that it finds by name or path.
 * Those lookups only work while the matching screen or modal exists in the scene. Most methods
 * also read or change other shared GameManager state, such as packReady, pauseDrawPackSlots and
 * arenaJustChangedLevel.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.Analytics;
using UnityEngine.Events;

using SM.Player.PlayerFunctions;

public partial class GameManager : MonoBehaviour {

    /// <summary>
    /// A positive success value means the server accepted the purchase. The callback then copies
    /// the club kits, reads kitId and credits through SimpleJSON, unlocks the kit and counts the
    /// top-bar coins from the old balance to the new one over 2 seconds. The open
    /// "BuyKitModal(Clone)" is then turned from a buy panel into a select panel: the price and coin
    /// are hidden, a translated "select" label is shown, and the button gets a listener that opens
    /// the kit selector.
    /// </summary>
    public void BuyKitCallback(UnityWebRequest response) {
        string results = response.downloadHandler.text;

        // On zero or negative success nothing else in gameData changes, credits included, and the
        // modal is left as it was.
        gameData.success = JsonUtility.FromJson<GameData>(results).success;
        if (gameData.success > 0) {
            gameData.clubKits = JsonUtility.FromJson<GameData>(results).clubKits;

            var N = SimpleJSON.JSON.Parse(response.downloadHandler.text);
            int unlockedKitId = N["kitId"].AsInt;
            // The old balance is read before it is overwritten, so the coin animation can start
            // from it.
            int oldCreditAmount = gameData.clubData.credits;
            int newCreditAmount = N["credits"].AsInt;
            gameData.clubData.credits = newCreditAmount;

            UnlockKit(unlockedKitId);
			Util.updateIntTextAnimationCoins(oldCreditAmount, newCreditAmount, 2f, GameObject.Find("TopBarCoinsText"));

            PlayClip(mac.CashBuy);

            GameObject buyKitModal = GameObject.Find("BuyKitModal(Clone)").gameObject;
			ParticleSystem particleSys = buyKitModal.transform.Find("BottomPanel").Find("ParticlesFireflies-BuyKit").GetComponent<ParticleSystem>();
			particleSys.Play();

			buyKitModal.transform.Find("BottomPanel").Find("KitImage").GetComponent<Animator>().SetTrigger("startbounce");

			buyKitModal.transform.Find("BottomPanel").Find("BuyKit").Find("BuyKitButton").GetComponent<Button>().onClick.AddListener(() => {
				switchKitSelector();
				}
			);

			buyKitModal.transform.Find("BottomPanel").Find("BuyKit").Find("KitPrice").gameObject.SetActive(false);
			buyKitModal.transform.Find("BottomPanel").Find("BuyKit").Find("CoinImage").gameObject.SetActive(false);
			buyKitModal.transform.Find("BottomPanel").Find("BuyKit").Find("SelectKit").GetComponent<Text>().text = Translation.GetText("select");
			buyKitModal.transform.Find("BottomPanel").Find("BuyKit").Find("SelectKit").gameObject.SetActive(true);

            Util.DebugLog("Successfully bought kit!");
        }
    }

	/// <summary>
	/// Every modal is closed before the screen scroller moves and the choose-kit modal opens; in
	/// the reverse order the new modal would be closed again.
	/// </summary>
	public void switchKitSelector() {
		ModalController.Instance().closeAllModals();

		GameObject.Find("ScreenScroller").GetComponent<ScreenController>().MoveToScreen(-1);

		ModalController.Instance().ShowChooseKitModal();
	}

	/// <summary>
	/// Both the single-buy and multi-buy buttons are disabled until BuyPlayerCallback enables them
	/// again, so a second tap cannot post while a request is pending. multiBuy is sent as the .NET
	/// bool text ("True" or "False").
	/// </summary>
	public void BuyPlayer(int playerDataID, bool multiBuy) {
		GameObject.Find("BuyPlayerMulti").transform.Find("Image").GetComponent<Button>().interactable = false;
		GameObject.Find("BuyPlayer").transform.Find("Image").GetComponent<Button>().interactable = false;
        AjaxRequest ajax = gameObject.AddComponent<AjaxRequest>();
        var parameters = new Dictionary<string, string>();
        parameters.Add("postaction", "buyplayer");
		parameters.Add("multiBuy", multiBuy.ToString());
        parameters.Add("pid", playerDataID.ToString());
        ajax.Post(parameters, BuyPlayerCallback);
	}

    /// <summary>
    /// The buttons are enabled again before success is checked, so a failed reply still leaves them
    /// usable. A positive success value doubles as the id of the bought player. Whether
    /// packData.addedPlayers is empty chooses between two paths: the pack-opening path for a new
    /// card, or the XP-increase path that runs the rest of the method.
    /// </summary>
    public void BuyPlayerCallback(UnityWebRequest response) {
		GameObject.Find("BuyPlayerMulti").transform.Find("Image").GetComponent<Button>().interactable = true;
		GameObject.Find("BuyPlayer").transform.Find("Image").GetComponent<Button>().interactable = true;
        string results = response.downloadHandler.text;
        gameData.success = JsonUtility.FromJson<GameData>(results).success;
        if (gameData.success > 0) {
            gameData.packData = JsonUtility.FromJson<GameData>(results).packData;
            gameData.playerData = JsonUtility.FromJson<GameData>(results).playerData;
            gameData.playerDataIDs = JsonUtility.FromJson<GameData>(results).playerDataIDs;
            gameData.clubData = JsonUtility.FromJson<GameData>(results).clubData;
            gameData.extraInfo = JsonUtility.FromJson<GameData>(results).extraInfo;

            bool newPlayer = false;
            // For example, a reply with success 42 refers to the player whose id 42 is looked up
            // in playerDataIDs below.
            int playerDataId = gameData.success;
            if (gameData.packData.addedPlayers.Length > 0) {
                newPlayer = true;
                Analytics.CustomEvent("InGamePurchase", new Dictionary<string, object>{
                    { "Type", "NewPlayer" },
                    { "PlayerDataId", playerDataId }
                });
				AppsFlyer.trackRichEvent( "InGamePurchase", new Dictionary<string, string>
				{
					{ "Type", "NewPlayer" },
					{ "PlayerDataId", playerDataId.ToString() }
				} );

				// The pack flags are cleared before the pack-opening screen is drawn.
				// buyPackCallback is then given the same response, so it reads the same reply.
				packReady = false;

                specialOfferOpenPack = false;
                packOpening.DrawPackOpeningScreen(10, false);
                PlayClip(mac.Pack_Open);
                buyPackCallback(response);
                // Array.IndexOf returns -1 when the id is not in playerDataIDs, so the reply must
                // list the bought player.
                int index = Array.IndexOf(gameData.playerDataIDs, playerDataId);

                int levelProgressTarget =
                    PlayerFunctions.GetLevelProgressTarget(gameData.playerData[index].level, gameData.playerData[index].rating);
				// The bar animates from levelProgress minus extraInfo to levelProgress against the
				// level target over 1 second. For example, progress 80 with extraInfo 30 animates
				// from 50 to 80.
				GameObject.Find("PlayerCardShopModal").transform.Find("CardTemplate-ProgressBar")
                    .Find("CardTemplateProgressBar(Clone)").Find("CardTemplate-LevelOutterImage").GetComponent<ProgressBarController>()
                    .startProgressBarTransition(gameData.playerData[index].levelProgress - gameData.extraInfo, gameData.playerData[index].levelProgress,
                    levelProgressTarget, 1f);
                return;
            } else {
                newPlayer = false;
                // The top-bar cash text is refreshed from the clubData copied from the reply
                // above.
                ShowToast(Translation.GetText("buyplayer-increased-XP"));
                Analytics.CustomEvent("InGamePurchase", new Dictionary<string, object>{
                    { "Type", "PlayerXP" },
                    { "PlayerDataId", playerDataId }
                });
				AppsFlyer.trackRichEvent( "InGamePurchase", new Dictionary<string, string>
				{
					{ "Type", "PlayerXP" },
					{ "PlayerDataId", playerDataId.ToString() }
				} );
				GameObject.Find("TopBarCashText").GetComponent<Text>().text = Util.NumberFormatter(gameData.clubData.cash);
				
			}
			// index2 is the position of the bought player in playerDataIDs. The particle tint, the
			// progress bar and the squad card below all use it.
			int index2 = 0;
			// Player objects are switched on before the spawned list is synced, so the sync and
			// the spawned-array update see active objects.
			toggleAllPlayerObjects(true);
			if (newPlayer) {
                index2 = Array.IndexOf(gameData.playerDataIDs, playerDataId);
                addPlayerToSpawnedArray(playerDataId, true);
                syncSquadSpawnedList();
                CheckForUpgradablePlayers(gameData.playerData);
			} else {
                syncSquadSpawnedList();
                index2 = Array.IndexOf(gameData.playerDataIDs, playerDataId);
                addPlayerToSpawnedArray(playerDataId, false);
			}

            GameObject.Find("Clan").GetComponent<Clan>().updateDonationMessageXP(playerDataId, 0, 0);
			
            // The card type from the rating chooses the firefly tint: orange for bronze, cyan for
            // silver and magenta for gold, each at half alpha. Any other card type plays no
            // particles.
            int cardType = PlayerFunctions.GetPlayerCardType(gameData.playerData[index2].rating);
            if (cardType == (int)Constant.Card.Bronze) {
				GameObject.Find("ParticlesFireflies-BuyPlayer").GetComponent<ParticleSystem>().Play();
				GameObject.Find("ParticlesFireflies-BuyPlayer").GetComponent<ParticleSystem>().startColor = new Color(1, 0.70f, 0.27f, 0.5f);
            }
            if (cardType == (int)Constant.Card.Silver) {
				GameObject.Find("ParticlesFireflies-BuyPlayer").GetComponent<ParticleSystem>().Play();
				GameObject.Find("ParticlesFireflies-BuyPlayer").GetComponent<ParticleSystem>().startColor = new Color(0f, 1f, 1f, 0.5f);
            }
            if (cardType == (int)Constant.Card.Gold) {
				GameObject.Find("ParticlesFireflies-BuyPlayer").GetComponent<ParticleSystem>().Play();
				GameObject.Find("ParticlesFireflies-BuyPlayer").GetComponent<ParticleSystem>().startColor = new Color(1f, 0f, 1f, 0.5f);
            }

			// This runs the same progress-bar transition as the pack path, from levelProgress
			// minus extraInfo up to levelProgress.
			int levelProgressTarget2 = PlayerFunctions.GetLevelProgressTarget(gameData.playerData[index2].level,
                gameData.playerData[index2].rating);
			GameObject.Find("PlayerCardShopModal").transform.Find("CardTemplate-ProgressBar").Find("CardTemplateProgressBar(Clone)").Find("CardTemplate-LevelOutterImage").GetComponent<ProgressBarController>().startProgressBarTransition(gameData.playerData[index2].levelProgress - gameData.extraInfo, gameData.playerData[index2].levelProgress, levelProgressTarget2, 1f);
			CheckForUpgradablePlayers(gameData.playerData);
			// The squad screen and the transfer list are redrawn after the new player data is in
			// place, so they show the changed level and XP.
			redrawSquadScreen(true);
		
			drawTransferList(gameData.transferData);
			
			if (newPlayer) {				
				// Squad cards are named "squad" plus the playerDataID; the new card gets its
				// "NewCard" marker and its level display is hidden.
				GameObject.Find("squad" + gameData.playerData[index2].playerDataID).transform.Find("NewCard").gameObject.SetActive(true);
				GameObject.Find("squad" + gameData.playerData[index2].playerDataID).transform.Find("CardTemplate-Level").gameObject.SetActive(false);
			}
        } else {

        }
    }

    public void ShowBannedWordToast(bool modal) {
        ShowToast(Translation.GetText("sensitive-words"), modal);
    }

    /// <summary>
    /// With modal true the toast goes to ModalGeneralCanvas, so it shows over modals. Each canvas
    /// must have a "ToastText" child with a Toast component.
    /// </summary>
    public void ShowToast(string message, bool modal = false) {
        GameObject toast;

        if(modal) {
            toast = GameObject.Find("ModalGeneralCanvas").transform.Find("ToastText").gameObject;
        } else {
            toast = GameObject.Find("GeneralCanvas").transform.Find("ToastText").gameObject;
        }
        toast.GetComponent<Toast>().Show(message);
    }

    /// <summary>
    /// The message is shown before the icon is chosen. A type other than "donation" or
    /// "achievement" leaves both icons as they were.
    /// </summary>
    public void ShowTopToast(string message, string type) {
        GameObject topToast = GameObject.Find("GeneralCanvas").transform.Find("TopToastPanel").gameObject;
        topToast.GetComponent<Toast>().ShowTop(message);

        if (type == "donation") {
            topToast.transform.Find("TopToastImage").gameObject.SetActive(false);
            topToast.transform.Find("TopToastImageDonation").gameObject.SetActive(true);
        } else if (type == "achievement") {
            topToast.transform.Find("TopToastImage").gameObject.SetActive(true);
            topToast.transform.Find("TopToastImageDonation").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Any local entry with a matching type counts as found, whatever its flags. Only a missing
    /// type posts "achievementmade", so repeated triggers stop once the server list includes it.
    /// With an empty list, every call posts.
    /// </summary>
    public void AchievementAchieved(Achievement.type achievementType) {
        bool found = false;

        for (int i = 0; i < gameData.achievementsData.Length; i++) {
            if (gameData.achievementsData[i].achievementType == (int)achievementType) {
                found = true;
                break;
            }
        }

        if (!found) {
            AjaxRequest ajax = gameObject.AddComponent<AjaxRequest>();
            var parameters = new Dictionary<string, string>();
            parameters.Add("postaction", "achievementmade");
            parameters.Add("achievementtype", ((int)achievementType).ToString());
            ajax.Post(parameters, AchievementAchievedCallback);
        }
    }

    /// <summary>
    /// The local achievement list is replaced only when the reply parses and contains
    /// achievementsData; otherwise the old list stays. checkUnClaimedAchievements runs after that
    /// replacement, so it sees the server state.
    /// </summary>
    public void AchievementAchievedCallback(UnityWebRequest response) {
        var replyJson = SimpleJSON.JSON.Parse(response.downloadHandler.text);
        Achievement.type achType = (Achievement.type)replyJson["AchievementType"].AsInt;

        GameData reply = JsonUtility.FromJson<GameData>(response.downloadHandler.text);
        if(reply != null && reply.achievementsData != null) {
            gameData.achievementsData = reply.achievementsData;
        }

        ShowTopToast(Translation.GetText("completed") + " " + Achievement.GetAchievementName(achType), "achievement");
        checkUnClaimedAchievements();
        Analytics.CustomEvent("AchievementAchieved", new Dictionary<string, object> {
            { "Achievement", Achievement.GetAchievementName(achType) }
        });
    }

    /// <summary>
    /// Removing the listeners makes a second tap do nothing while the request is pending. The
    /// reward amounts sent come from the local Achievement definition.
    /// </summary>
    public void AchievementClaimed(GameObject greenButton, Achievement achievement) {
        greenButton.GetComponent<Button>().onClick.RemoveAllListeners(); //so you can't double-click

        AjaxRequest ajax = gameObject.AddComponent<AjaxRequest>();
        var parameters = new Dictionary<string, string>();
        parameters.Add("postaction", "achievementclaimed");
        parameters.Add("achievementtype", ((int)achievement.AchievementType).ToString());
        parameters.Add("credits", achievement.CreditsReward.ToString());
        parameters.Add("managerpoints", achievement.ManagerPointsReward.ToString());
        ajax.Post(parameters, AchievementClaimedCallback);
    }

    /// <summary>
    /// The claimed achievement's rewards come from a fresh Achievements definition list. rowPanel
    /// and hitBoxPanel start as the rows of the claimed type and are replaced when another row
    /// newly appears. This callback expects the achievements modal to be open, because the rows are
    /// found by path.
    /// </summary>
    public void AchievementClaimedCallback(UnityWebRequest response) {
        var replyJson = SimpleJSON.JSON.Parse(response.downloadHandler.text);
        Achievement.type achType = (Achievement.type)replyJson["AchievementType"].AsInt;

        GameData reply = JsonUtility.FromJson<GameData>(response.downloadHandler.text);
        if (reply != null && reply.achievementsData != null) {
            gameData.achievementsData = reply.achievementsData;
        }

        Achievements achievements = new Achievements();
        Achievement achievement = achievements.List[achType];
        
        GameObject rowPanel = GameObject.Find("VisualRow" + ((int)achType));
        GameObject hitBoxPanel = GameObject.Find("HitboxRow" + ((int)achType));

        // This second Achievements instance gets the achieved and claimed flags from the server
        // list. Types missing from the server data keep whatever flags the constructor gives them.
        Achievements serverAchievements = new Achievements();
        for (int i = 0; i < gameData.achievementsData.Length; i++) {
            ServerAchievement serverAchievement = gameData.achievementsData[i];
            Util.DebugLog("###ShowAchievementsModal.sa[" + i + "].achievementType = " + serverAchievement.achievementType);
            Util.DebugLog("###ShowAchievementsModal.sa[" + i + "].achieved = " + serverAchievement.achieved);
            Util.DebugLog("###ShowAchievementsModal.sa[" + i + "].claimed = " + serverAchievement.claimed);
            serverAchievements.SetAchieved((Achievement.type)serverAchievement.achievementType, Convert.ToBoolean(serverAchievement.achieved));
            serverAchievements.SetClaimed((Achievement.type)serverAchievement.achievementType, Convert.ToBoolean(serverAchievement.claimed));
        }


        /////////////////////////////////////////////////////
        // Handle Achievement Row Animation START

        //Animation base variables
        int previousParentReward = 0;
        // Achievements form chains that share a ParentReward, with ParentOrder running from 1 to
        // ChildrenNumber. previousClaimed carries from one entry to the next and is reset when
        // ParentReward changes, so the members of a chain must come one after another in the order
        // of List.
        Boolean previousClaimed = false;
        Boolean renewDisplay = true;
        string payload = string.Empty;
        Boolean foundNewlyDisplayedROW = false;

        int achNum = 1;

        
        foreach (var achPair in serverAchievements.List) {

            //New Achievements
            if (previousParentReward != achPair.Value.ParentReward) {
                previousParentReward = achPair.Value.ParentReward;
                previousClaimed = false;
            }

            renewDisplay = false;
            payload = string.Empty;

            // A row is shown if it is the only child, the claimed last child, the unclaimed first
            // child, or an unclaimed later child whose previous entry was achieved and claimed.
            // For example, in a chain of 3 with entries 1 and 2 claimed and entry 3 not: entry 1
            // is hidden, entry 2 is hidden because it is claimed, and entry 3 is shown because
            // entry 2 was claimed. payload only feeds the debug log.
            if (achPair.Value.ChildrenNumber == 1) {

                //If this is the only achievement than show it
                renewDisplay = true;
                payload = " only child ";

            } else if (achPair.Value.Claimed && achPair.Value.ParentOrder == achPair.Value.ChildrenNumber) {

                //If this is the last and already claimed show it
                renewDisplay = true;
                payload = " claimed and last one ";
            } else if (!achPair.Value.Claimed && achPair.Value.ParentOrder == 1) {

                //If this is the first and not claimed show it

                renewDisplay = true;
                payload = " not claimed and first one ";

            } else if (achPair.Value.ChildrenNumber > 1 && achPair.Value.ParentOrder > 1) {
                //if this is not the first and not the only than update
                payload = " more than one child and not first child. ";

                if (previousClaimed && !achPair.Value.Claimed) {
                    // previous is claimed and this one is visible
                    renewDisplay = true;
                    payload = payload + " last one claimed and this one not calimed ";
                }


            }
            achNum = (int)achPair.Value.AchievementType;

            Util.DebugLog("Start ShowAchievements Num[" + achNum + "].showReward = " + renewDisplay + " " + payload);

            // Find returns null when the achievements rows or the modal hitboxes are missing, so
            // this line needs that modal open.
            GameObject visualRow = GameObject.Find("AchievementsRows(Clone)").transform.Find("VisualRow" + achNum).gameObject;
            GameObject hitboxRow = GameObject.Find("OverlayCanvas/ModalPanel(Clone)/AchievementsModal/BottomPanel/AcievementScrollView/ModalHitboxes")
                .transform.Find("HitboxRow" + achNum).gameObject;

            //Update the stars based on the progress of the achievement
            bool rowClaimed = achPair.Value.Claimed;
            if (achPair.Value.ChildrenNumber == 1) {
                SetAchievementStar(visualRow, 1, false, false);
                SetAchievementStar(visualRow, 2, rowClaimed, !rowClaimed);
                SetAchievementStar(visualRow, 3, false, false);
            } else {
                switch (achPair.Value.ParentOrder) {
                    case 1:
                        SetAchievementStar(visualRow, 1, rowClaimed, !rowClaimed);
                        SetAchievementStar(visualRow, 2, false, true);
                        SetAchievementStar(visualRow, 3, false, true);
                        break;
                    case 2:
                        SetAchievementStar(visualRow, 1, true, false);
                        SetAchievementStar(visualRow, 2, rowClaimed, !rowClaimed);
                        SetAchievementStar(visualRow, 3, false, true);
                        break;
                    case 3:
                        SetAchievementStar(visualRow, 1, true, false);
                        SetAchievementStar(visualRow, 2, true, false);
                        SetAchievementStar(visualRow, 3, rowClaimed, !rowClaimed);
                        break;
                }
            }
            
            Util.DebugLog("ShowAchievements Num[" + achNum + "].showReward = " + renewDisplay + " " + payload);
            
            // Rows that should be hidden are switched off. A row that should show but is inactive
            // is switched on, bounces and becomes rowPanel. A row that is already visible and
            // should stay visible is not touched.
            if (renewDisplay == false) {
                //If no need to renew the display hide it
                visualRow.SetActive(false);
                hitboxRow.SetActive(false);
            } else if(visualRow.activeSelf == false) {
                Util.DebugLog("newly displayed ROW!!!");
                foundNewlyDisplayedROW = true;
                //If new achievement is  newly displayed, bounce it
                visualRow.SetActive(true);
                hitboxRow.SetActive(true);
                visualRow.GetComponent<Animator>().SetTrigger("startbounce");
                rowPanel = visualRow;
                hitBoxPanel = hitboxRow;

                Transform rewardsPanel = visualRow.transform.Find("RewardsPanel");
                rewardsPanel.Find("CreditsTextToast").GetComponent<Text>().text = "+" + achievement.CreditsReward.ToString();
                rewardsPanel.Find("LevelTextToast").GetComponent<Text>().text = "+" + achievement.ManagerPointsReward.ToString();
                
            }
            
            // previousClaimed is true only for an entry that is both achieved and claimed.
            if(achPair.Value.Achieved) {
                if(achPair.Value.Claimed) {
                    previousClaimed = true;
                } else {
                    previousClaimed = false;
                }
            } else {
                previousClaimed = false;
            }
            achNum++;
        }

        // When no row newly appeared, for example after claiming the last or only child, the
        // claimed row itself gets a tick in place of its green button, loses its hitbox button and
        // bounces.
        if (foundNewlyDisplayedROW == false && rowPanel != null) {
            Transform rewardsPanel = rowPanel.transform.Find("RewardsPanel");
            rewardsPanel.Find("GreenButton").gameObject.SetActive(false);
            rewardsPanel.Find("tick").gameObject.SetActive(true);

            Transform hitboxGreenButton = hitBoxPanel.transform.Find("GreenButton");
            hitboxGreenButton.gameObject.SetActive(false);
            rowPanel.GetComponent<Animator>().SetTrigger("startbounce");

            rewardsPanel.Find("CreditsTextToast").GetComponent<Text>().text = "+" + achievement.CreditsReward.ToString();
            rewardsPanel.Find("LevelTextToast").GetComponent<Text>().text = "+" + achievement.ManagerPointsReward.ToString();

        }
        
        // Handle Achievement Row Animation END
        /////////////////////////////////////////////////////

        gameData.clubData.credits += achievement.CreditsReward; 
        // The rewards are added to the local balances after the UI pass. fireAcievementIcons then
        // subtracts the reward from the updated balance to find where its animation starts.
        gameData.clubData.managerPoints += achievement.ManagerPointsReward;

        // The coroutine starts here and does its work half a second later;
        // checkUnClaimedAchievements and the analytics event run at once.
        StartCoroutine(fireAcievementIcons(achievement, rowPanel));

        checkUnClaimedAchievements();
        Analytics.CustomEvent("AchievementClaimed", new Dictionary<string, object> {
            { "Achievement", Achievement.GetAchievementName(achType) }
        });
    }

    /// <summary>
    /// starNumber picks the children "StarGold" plus the number and "StarWhite" plus the number.
    /// With both flags false the star is hidden.
    /// </summary>
    private static void SetAchievementStar(GameObject row, int starNumber, bool goldActive, bool whiteActive) {
        row.transform.Find("StarGold" + starNumber).gameObject.SetActive(goldActive);
        row.transform.Find("StarWhite" + starNumber).gameObject.SetActive(whiteActive);
    }

    /// <summary>
    /// After a 0.5-second wait, coins count from balance minus reward up to balance over 2 seconds.
    /// For example, a balance of 1200 after a 200 reward counts from 1000 to 1200.
    /// </summary>
    private IEnumerator fireAcievementIcons(Achievement achievement, GameObject rowPanel) {
		yield return new WaitForSeconds(0.5f);
        PlayClip(mac.Upgrade_03);
        int balance = gameData.clubData.credits;
        int newCredits = achievement.CreditsReward;
        
        //Animate coin count update
        Util.updateIntTextAnimationCoins(balance - newCredits, balance, 2f, GameObject.Find("TopBarCoinsText"));

        Transform rewardsPanel = rowPanel.transform.Find("RewardsPanel");
        // Unity's bool check on a Transform is false for a null or destroyed object, so the toasts
        // are skipped when the row has no rewards panel.
        if (rewardsPanel)
        {
            GameObject toast = rewardsPanel.Find("CreditsTextToast").gameObject;
            toast.GetComponent<Toast>().ShowSelf();
        }
        

        int points = gameData.clubData.managerPoints;
        int newPoints = achievement.ManagerPointsReward;
        int pointsNextLevel = Util.GetNextManagerLevelXP(gameData.clubData.level);
        // At most one level-up is applied here. For example, 130 points against a threshold of 100
        // raises the level by one and the bar animates to 30.
        if (points >= pointsNextLevel) {
            gameData.clubData.level++;
            points -= pointsNextLevel;
        }
        GameObject.Find("TopBarLevelPanel").GetComponent<ManagerPointsController>().StartManagerPointsTransition(points, gameData.clubData.level, 5f);

        if (rewardsPanel && rewardsPanel.Find("LevelTextToast"))
        {
            GameObject toast = rewardsPanel.Find("LevelTextToast").gameObject;
            toast.GetComponent<Toast>().ShowSelf();
        }
        
    }

    /// <summary>
    /// Each won amount is animated once and then zeroed, so a second call does not replay it. The
    /// rate-app modal is only considered when cash was won. The goal-pack animation replaces the
    /// achievement check and the arena modal for non-training, non-friendly matches where goals
    /// were scored while more goals were needed. Pack-slot drawing is unpaused in both branches.
    /// </summary>
    public void MatchRewardsAnimation() {
        
        if (gameData.mpData.cashWon > 0) {
            GameObject eventSource = GameObject.Find("ArenaImageTemplate");
            // Cash animates from the balance before the win to the current balance. The credits
            // call below instead receives the current balance and the won amount.
            UpdateCashBalanceFeedback((gameData.clubData.cash-gameData.mpData.cashWon), gameData.clubData.cash, eventSource);

            gameData.mpData.cashWon = 0;
            if (gameData.clubData.matchesPlayed >= 10 && !arenaJustChangedLevel) {
                ModalController.Instance().ShowRateAppModal();
            }
        }

        if (gameData.mpData.creditsWon > 0) {
            GameObject eventSource = GameObject.Find("ArenaImageTemplate");
            UpdateCreditsBalanceFeedback(gameData.clubData.credits, gameData.mpData.creditsWon, eventSource);

            gameData.mpData.creditsWon = 0;
        }
        

        if (goalsJustScored > 0 && previousGoalPackState == GoalPackState.NeedMoreGoals && !gameData.mpData.isTraining && !gameData.mpData.isFriendly) {
            ShowGoalPackAnimation(goalsJustScored);
        }
        else
        {
            pauseGoalPackCountdown = false;
            CheckMatchDayAchievements();
            if (arenaJustChangedLevel) {
				ModalController.Instance().ShowArenasModal(Util.GetArenaLevel( gameData.clubData.gamePoints ));
            }
        }

        // A positive packSlot draws that slot and plays the won animation; otherwise the slots are
        // drawn with 0.
        if (gameData.mpData.packSlot > 0) {
            pauseDrawPackSlots = false;
            drawPackSlots(gameData.mpData.packSlot);
            ShowSlotPackWonAnimation();
           
        }
        else
        {
            pauseDrawPackSlots = false;
            drawPackSlots(0);
        }
        

    }

    /// <summary>
    /// The arena level is worked out after the wait, so it reflects gamePoints at the moment the
    /// modal opens.
    /// </summary>
    private IEnumerator ShowArenasModalAfterDelay( float delaySecs ) {
		yield return new WaitForSeconds( delaySecs );
		ModalController.Instance().ShowArenasModal(Util.GetArenaLevel(gameData.clubData.gamePoints));
    }

    /// <summary>
    /// The main screen's UserInfo badge must exist. The settings panel and help screen badges are
    /// refreshed only when those objects exist.
    /// </summary>
    public void ResetSupportNotificationCount() {
        gameData.numSupportMsgs = 0;
        UpdateSupportNotificationImage(GameObject.Find("MainScreen/MainContents/UserInfo").transform);
        GameObject settingsMenu = GameObject.Find("SettingsPanel");
        if (settingsMenu != null) {
            UpdateSupportNotificationImage(settingsMenu.transform);
        }
        GameObject helpScreenModal = GameObject.Find("HelpScreen(Clone)");
        if (helpScreenModal != null) {
            UpdateSupportNotificationImage(helpScreenModal.transform.Find("TopPanel"));
        }
    }

    /// <summary>
    /// parent must have a "SupportNotificationImage" child; the badge shows the count only when it
    /// is above zero.
    /// </summary>
    public void UpdateSupportNotificationImage(Transform parent) {
        Transform supportNotificationImage = parent.Find("SupportNotificationImage");
        if (gameData.numSupportMsgs > 0) {
            supportNotificationImage.gameObject.SetActive(true);
            supportNotificationImage.GetComponentInChildren<Text>().text = gameData.numSupportMsgs.ToString();
        } else {
            supportNotificationImage.gameObject.SetActive(false);
        }
    }

    private void UpdateShopSpecialOfferdNotificationImg(Boolean validOffer) {

        GameObject NavBarContainer = GameObject.Find("NavigationBarSlide");
        GameObject SpecialOfferShopNotificationImage = NavBarContainer.transform.Find("NavImageLayer").transform.Find("ShopImage")
            .transform.Find("ShopNotificationImage").gameObject;
        SpecialOfferShopNotificationImage.GetComponentInChildren<Text>().text = Translation.GetText( "shop-offer-title" );
        SpecialOfferShopNotificationImage.SetActive(validOffer);
    }

    /// <summary>
    /// The bubble is for club members not in a clan (clanID 0) at level 2 or higher. The stored
    /// counter shows it at counts 0, 1, 2, 5, 10 and 15, and never from 16 onward. Calls that fail
    /// the clan or level condition leave the counter unchanged.
    /// </summary>
    public void ShowJoinClubSpeechBubbleIfRequired() {
        if (gameData.clanData.clanID == 0 && gameData.clubData.level >= 2) {
            int joinBubbleChecks = PlayerPrefs.GetInt("ASDFLKJASFD2321-O6000zk", 0);
            if (joinBubbleChecks <= 15 && (joinBubbleChecks < 3 || joinBubbleChecks % 5 == 0)) {
                GameObject NavBarContainer = GameObject.Find("NavigationBarSlide");
                GameObject JoinNotificationImage = NavBarContainer.transform.Find("NavImageLayer").transform.Find("ClubImage")
                    .transform.Find("JoinNotificationImage").gameObject;
                JoinNotificationImage.GetComponentInChildren<Text>().text = Translation.GetText("achievement-description-1");
                JoinNotificationImage.SetActive(true);
            }
            // Every check counts, so after the first three the bubble comes back on every fifth.
            PlayerPrefs.SetInt("ASDFLKJASFD2321-O6000zk", joinBubbleChecks + 1);
        }
    }

    /// <summary>
    /// The badge count is newPlayerCount plus newPlayerUpgrades; for example 2 plus 1 shows "3".
    /// The badge is hidden at zero.
    /// </summary>
    private void UpdateSquadNotificationImg() {
        GameObject NavBarContainer = GameObject.Find("NavigationBarSlide");
        GameObject NewPlayerNotificationImage = NavBarContainer.transform.Find("NavImageLayer").transform.Find("SquadImage")
            .transform.Find("NewPlayerNotificationImage").gameObject;

        NewPlayerNotificationImage.GetComponentInChildren<Text>().text = "0";

        int notificationCount = gameData.clubData.newPlayerCount + gameData.clubData.newPlayerUpgrades;
        NewPlayerNotificationImage.GetComponentInChildren<Text>().text = notificationCount.ToString();

        if (notificationCount > 0) {
            NewPlayerNotificationImage.SetActive(true);
        } else {
            NewPlayerNotificationImage.SetActive(false);
        }
    }

    /// <summary>
    /// Disabling dims the navigation bar to half alpha, blocks its input and turns off horizontal
    /// swiping. Enabling restores all three.
    /// </summary>
    public void ToggleNavBarSlideEnabled(bool enabled) {
        GameObject NavBarContainer = GameObject.Find("OverlayCanvas").transform.Find("NavigationBarSlide").gameObject;
        float navAlpha = (enabled == true) ? 1f : 0.5f;

        NavBarContainer.GetComponent<CanvasGroup>().alpha = navAlpha;
        NavBarContainer.GetComponent<CanvasGroup>().interactable = enabled;


        GameObject TouchInput = GameObject.Find("TouchInput");
        TouchInput.GetComponent<MobileInput>().SetHorizontalSwipeState(enabled);
    }

    /// <summary>
    /// An id at or beyond the number of loaded badges leaves the image unchanged.
    /// </summary>
    public void SetClubBadge(GameObject imageObjectToSet, int badgeId) {
        ClanImageController clanImages = GameObject.Find("MenuGlobals").GetComponent<ClanImageController>() ;
        if (badgeId < clanImages.clanBadges.Length) {
            clanImages.LoadClanBadge( badgeId, imageObjectToSet.transform );
        }
    }

    /// <summary>
    /// The checks run in a fixed order: training or tutorial gives 0, then replay, friendly,
    /// challenge and tournament. Any other match uses the home club's gamePoints, or the player's
    /// own when there is no home club data.
    /// </summary>
    public int GetMPArenaLevel() {
        int level = 0 ;
        if( gameData.mpData.isTraining || gameData.mpData.isInteractiveTutorial ) {
            level = 0 ;
        }
        else if( gameData.mpData.isReplay ) {
            level = gameData.mpData.replayArenaLevel ;
        }
        else if( gameData.mpData.isFriendly ) {
            level = gameData.mpData.friendlyArenaLevel ;
        }
        else if( gameData.mpData.isChallenge ) {
            level = Util.GetChallengeArenaLevel( gameData.mpData.challengeID ) ;
        }
        else if( gameData.mpData.isTournament ) {
            level = Tournaments.instance.TournamentType.ArenaLevel ;

            // A tournament type with no positive arena level falls back to tournamentID mod 10,
            // with 0 raised to 1. For example, id 37 gives 7 and id 40 gives 1.
            if (level <= 0)
            {
                level = gameData.clubData.tournamentID % 10;
                if (level == 0)
                {
                    level++;
                }
            }
        }
        else {
            MPClubData homeClubData = gameData.mpData.GetHomeClubData() ;
            if( homeClubData != null ) {
                level = Util.GetArenaLevel( homeClubData.gamePoints ) ;
            }
            else {
                level = Util.GetArenaLevel( gameData.clubData.gamePoints ) ;
            }
        }
        return level ;
    }
}
