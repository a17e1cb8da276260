/*
 * Builds and refreshes the squad screen and runs the pack slot and pack purchase requests.
 * drawSquadScreen sets up texts and button handlers, spawns one card per player into
 * spawnedTacticsCards (lineup) or spawnedPlayerCards (the rest), then calls redrawSquadScreen,
 * which only positions, shows, hides and checks those cards. So drawSquadScreen must run before
 * redrawSquadScreen, and both must walk players in the same order. The pack methods post form data
 * through an added AjaxRequest component, and their callbacks copy the server's reply back into
 * gameData and redraw. packSlotReady and slotPackPauseDisplay are shared between startPackSlot and
 * its callback while a request is pending.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;
using UnityEngine.Analytics;
using System;
using SM.Player.PlayerFunctions;

public partial class GameManager : MonoBehaviour {

	/// <summary>
	/// Repositions the cards drawSquadScreen already spawned and creates none. Lineup cards go into
	/// their pitch slots and are checked against tournament rules. Other cards are shown or hidden
	/// by tournament rules, sort pass and position filter, then laid out three per row in
	/// squadList. Cards are found by counting lineup and non-lineup players in gameData.playerData,
	/// so that array must have the same order and lineup membership as the one the cards were
	/// spawned from.
	/// </summary>
	public void redrawSquadScreen(bool initStatsDisplay = false) {
		
	
		PlayerData[] squadPlayers = gameData.playerData;
		Transform tacticsPitch = GameObject.Find ("SquadScreen").transform.Find("ScrollView").Find("Viewport").Find("Content").Find("TacticsPitchTemplate");
		squadList = GameObject.Find ("SquadScreen").transform.Find("ScrollView").Find("Viewport").Find("Content").Find("SquadList");
		Vector2 startPos = squadList.GetComponent<RectTransform>().position;

		// Shows owned cards over all cards, for example 42/300.
		GameObject.Find("SquadCountText").GetComponent<Text>().text = Translation.GetText("card-collection-found") + ": " + squadPlayers.Length.ToString() + "/" + gameData.allPlayerData.Length.ToString();
		// rowCount, cardCount and cardPosX/Y carry over between sort passes, so each pass
		// continues the grid where the previous pass stopped.
		int rowCount =0;
		int cardCount = 0;
		int squadCount = 0;
		cardPosX = 0;
		cardPosY = 0;

        // Cleared by any lineup card that breaks a tournament rule, and read at the end to choose
        // between Join and JoinDisabled.
        bool squadEligible = true;

		setShimmerOnUpgradablePlayers (squadPlayers);

		int tempFormation = gameData.tacticsData.formationID;

		// squadOrder 1 runs five passes, one per card type 0 to 4. squadOrder 2 runs nine
		// passes, one per arena level 1 to 9. Any other value runs one pass. Cards are laid out
		// pass by pass, which gives the sort order.
		int sortPassCount = 1;        
        int sortCardType = 0;
        int sortArenaLevel = 1;
        if (squadOrder > 0)
        {
            if (squadOrder == 1) sortPassCount = 5;
            else if (squadOrder == 2) sortPassCount = 9;
        }
        else
        {
            sortPassCount = 1;
        }

        // Shared by every pass and by lineup and bench cards, so the tutorial hand points only at
        // the first upgradeable card reached.
        bool tutorialDone = false;

        float tutorialHandCardHeight = 0.0f;
        Vector3 tutorialHandCardPos = new Vector3(0, 0, 0);
        RectTransform cardRect;


        for (int sortPass = 0; sortPass < sortPassCount; sortPass++)
        {            
            if (squadOrder == 1)
            {
                // Same as sortCardType = sortPass for passes 0 to 4.
                switch (sortPass)
                {
                    case 0:
                        sortCardType = 0;
                        break;
                    case 1:
                        sortCardType = 1;
                        break;
                    case 2:
                        sortCardType = 2;
                        break;
                    case 3:
                        sortCardType = 3;
                        break;
                    case 4:
                        sortCardType = 4;
                        break;
                }
            }
            else if (squadOrder == 2)
            {
                // Passes 0 to 8 become arena levels 1 to 9. Under this order a bench card whose
                // arena level is outside 1 to 9 matches no pass, so it is never positioned.
                sortArenaLevel = sortPass + 1;
            }

            toggleSquadCardsStats(squadViewStats, true, -1);

            // Both indexes restart each pass and advance once per player. Because drawSquadScreen
            // added cards to its two lists in this same player order, each index points at this
            // player's own card.
            int tacticsCardIndex = -1;
            int squadCardIndex = -1;
            // Running tallies of lineup players per card type for the tournament maximum rules.
            // They grow only in pass 0.
            int legendCount=0, eliteCount=0, superbCount=0, standardCount=0;

			for (int i = 0; i < squadPlayers.Length; i++){
	            // The index into the lineup is also the pitch slot, used below as "playerbox" +
	            // lineupIndex.
	            int lineupIndex = Array.IndexOf(gameData.tacticsData.lineup , squadPlayers[i].playerDataID);
	            if (lineupIndex >= 0){
					tacticsCardIndex++;
				} else {
					squadCardIndex++;
	            }
				if (lineupIndex >= 0)  {			
	            	// Lineup cards are handled only in the first pass, and later passes only
	            	// advance tacticsCardIndex for them. Warning and wobble are cleared first, so
	            	// a card that now meets every rule loses an earlier warning.
	            	if(sortPass == 0) {
	            		spawnedTacticsCards[tacticsCardIndex].transform.Find("PlayerWarning").gameObject.SetActive(false);
	            		Tactics.TogglePlayerCardWobble(spawnedTacticsCards[tacticsCardIndex], false);
		            	if(tournamentMode) {
							TournamentTypeData tournamentType = Tournaments.GetTournamentTypeData(tournamentModeTypeID);

							// A rule value of 0, or an empty country, switches that rule off. A
							// lineup card that breaks a rule wobbles, shows PlayerWarning and
							// makes the squad ineligible, but it stays on the pitch.
							if(tournamentType.ruleArenaLevel > 0) {
								if(squadPlayers[i].arenaLevel > tournamentType.ruleArenaLevel) {
									Tactics.TogglePlayerCardWobble(spawnedTacticsCards[tacticsCardIndex], true);
									squadEligible = false;
									spawnedTacticsCards[tacticsCardIndex].transform.Find("PlayerWarning").gameObject.SetActive(true);
								}
							}
							if(tournamentType.ruleCountry.Length > 0) {
								if(squadPlayers[i].countryDataID != tournamentType.ruleCountry) {
									Tactics.TogglePlayerCardWobble(spawnedTacticsCards[tacticsCardIndex], true);
									squadEligible = false;
									spawnedTacticsCards[tacticsCardIndex].transform.Find("PlayerWarning").gameObject.SetActive(true);
								}
							} 
							// ruleCardType is one higher than the card type value. For example,
							// ruleCardType 1 accepts only players whose card type is 0.
							if(tournamentType.ruleCardType > 0) {
								if(PlayerFunctions.GetPlayerCardType(squadPlayers[i].rating, "N")+1 != tournamentType.ruleCardType) {
									Tactics.TogglePlayerCardWobble(spawnedTacticsCards[tacticsCardIndex], true);
									squadEligible = false;
									spawnedTacticsCards[tacticsCardIndex].transform.Find("PlayerWarning").gameObject.SetActive(true);
								}
							}
							// A player whose position value is 1 passes this rule whatever
							// rulePosition is.
							if(tournamentType.rulePosition > 0) {
								if(Util.GetPlayerPosition(squadPlayers[i].positionDescription) != tournamentType.rulePosition) {
									if(Util.GetPlayerPosition(squadPlayers[i].positionDescription) != 1) {
										Tactics.TogglePlayerCardWobble(spawnedTacticsCards[tacticsCardIndex], true);
										squadEligible = false;
										spawnedTacticsCards[tacticsCardIndex].transform.Find("PlayerWarning").gameObject.SetActive(true);
									}
								}
							}
							// Lineup players of each type are counted in array order, so only
							// those past the limit are flagged. With ruleMaxLegend 1 and three
							// type-3 players, the second and third wobble. A maximum below 0
							// switches the limit off, and 0 flags every player of that type.
							int cardType = PlayerFunctions.GetPlayerCardType(squadPlayers[i].rating, "N");
							switch (cardType) {	
								case 3:
									legendCount++;
									if(tournamentType.ruleMaxLegend >= 0) {
										if(legendCount > tournamentType.ruleMaxLegend) {
											Tactics.TogglePlayerCardWobble(spawnedTacticsCards[tacticsCardIndex], true);
											squadEligible = false;
											spawnedTacticsCards[tacticsCardIndex].transform.Find("PlayerWarning").gameObject.SetActive(true);
										}
									}
									break;
								case 2:
									eliteCount++;
									if(tournamentType.ruleMaxElite >= 0) {
										if(eliteCount > tournamentType.ruleMaxElite) {
											Tactics.TogglePlayerCardWobble(spawnedTacticsCards[tacticsCardIndex], true);
											squadEligible = false;
											spawnedTacticsCards[tacticsCardIndex].transform.Find("PlayerWarning").gameObject.SetActive(true);
										}
									}
									break;
								case 1:
									superbCount++;
									if(tournamentType.ruleMaxSuperb >= 0) {
										if(superbCount > tournamentType.ruleMaxSuperb) {
											Tactics.TogglePlayerCardWobble(spawnedTacticsCards[tacticsCardIndex], true);
											squadEligible = false;
											spawnedTacticsCards[tacticsCardIndex].transform.Find("PlayerWarning").gameObject.SetActive(true);
										}
									}
									break;
								case 0:
									standardCount++;
									if(tournamentType.ruleMaxStandard >= 0) {
										if(standardCount > tournamentType.ruleMaxStandard) {
											Tactics.TogglePlayerCardWobble(spawnedTacticsCards[tacticsCardIndex], true);
											squadEligible = false;
											spawnedTacticsCards[tacticsCardIndex].transform.Find("PlayerWarning").gameObject.SetActive(true);
										}
									}
									break;
							}  
						}
						spawnedTacticsCards[tacticsCardIndex].SetActive(true);
						GameManager gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
						gameManager.getPlayerImage(spawnedTacticsCards[tacticsCardIndex].transform.GetComponent<PlayerCard>().PlayerData.playerDataID, spawnedTacticsCards[tacticsCardIndex].transform.Find("ImageHolder").Find("CardTemplate-Image").gameObject, true);
						// Parented into the pitch slot named playerbox plus lineupIndex. The card
						// is then offset by half its width and height from the slot's anchor.
						spawnedTacticsCards[tacticsCardIndex].transform.SetParent(tacticsPitch.Find("playerbox" + (lineupIndex).ToString()),false);
						spawnedTacticsCards[tacticsCardIndex].transform.GetComponent<Button>().enabled = true;
						cardRect = spawnedTacticsCards[tacticsCardIndex].transform.GetComponent<RectTransform>();
						cardRect.anchoredPosition = new Vector2(cardRect.rect.width/2, -cardRect.rect.height/2);

                        // Tutorial hand for an upgradeable lineup card. The hand is moved 15 left
                        // of its current x and placed the card's height plus 10 below the card.
                        if(tutorialMode) {
							if(!tutorialDone) {
								if(PlayerFunctions.IsUpgradeAvailable(squadPlayers[i].level, squadPlayers[i].rating, squadPlayers[i].levelProgress, squadPlayers[i].retired)) {
									Util.DebugLog("hand to upgrade? " + squadPlayers[i].playerName);
									tutorialHandPlayer = true;
									GameObject tutorialHand = GameObject.Find("SquadScreen").transform.Find("ScrollView").Find("Viewport").Find("Content").Find("Parent-TutorialHand-Player").gameObject;
									tutorialHand.SetActive(true);
									tutorialHandCardHeight = spawnedTacticsCards[tacticsCardIndex].transform.GetComponent<RectTransform>().rect.height;
									tutorialHandCardPos = spawnedTacticsCards[tacticsCardIndex].transform.position;
									tutorialHand.GetComponent<RectTransform>().position = tutorialHandCardPos;

									RectTransform handRect = tutorialHand.transform.Find("TutorialHand-Player").GetComponent<RectTransform>();
									handRect.anchoredPosition = new Vector2(handRect.anchoredPosition.x-15.0f, -tutorialHandCardHeight-10.0f);
								

									tutorialDone=true;
								}
							}
						}
						
	            	}      
	            }
	            else {
					// A bench card that breaks a tournament rule is hidden and skipped with
					// continue. squadCardIndex has already advanced by then, so the next player's
					// index stays correct. The rules are the same as the lineup checks above.
					if(tournamentMode) {
						TournamentTypeData tournamentType = Tournaments.GetTournamentTypeData(tournamentModeTypeID);

						if(tournamentType.ruleArenaLevel > 0) {
							if(squadPlayers[i].arenaLevel > tournamentType.ruleArenaLevel) {
								spawnedPlayerCards[squadCardIndex].SetActive(false);
								continue;
							}
						}
						if(tournamentType.ruleCountry.Length > 0) {
							if(squadPlayers[i].countryDataID != tournamentType.ruleCountry) {
								spawnedPlayerCards[squadCardIndex].SetActive(false);
								continue;
							}
						} 
						if(tournamentType.ruleCardType > 0) {
							if(PlayerFunctions.GetPlayerCardType(squadPlayers[i].rating, "N")+1 != tournamentType.ruleCardType) {
								spawnedPlayerCards[squadCardIndex].SetActive(false);
								continue;
							}
						}
						if(tournamentType.rulePosition > 0) {
							if(Util.GetPlayerPosition(squadPlayers[i].positionDescription) != tournamentType.rulePosition) {
								if(Util.GetPlayerPosition(squadPlayers[i].positionDescription) != 1) {
									spawnedPlayerCards[squadCardIndex].SetActive(false);
									continue;
								}
							}
						}
					}
					// && binds tighter than ||: under squadOrder 1 the card type must equal this
					// pass's card type, and under other orders every card passes. The check on the next
					// line works the same way for arena level under squadOrder 2.
					if(sortCardType == PlayerFunctions.GetPlayerCardType(squadPlayers[i].rating, squadPlayers[i].retired) && squadOrder == 1 || squadOrder != 1)
                    {
						if (sortArenaLevel == squadPlayers[i].arenaLevel && squadOrder == 2 || squadOrder != 2)
						{
                            int playerPosition = Util.GetPlayerPosition(squadPlayers[i].positionDescription);
                            // squadFilter 0 shows every position. Otherwise only cards whose
                            // position value equals squadFilter stay visible.
                            if (playerPosition == squadFilter || squadFilter == 0)
                            {
								spawnedPlayerCards[squadCardIndex].SetActive(true);
								spawnedPlayerCards[squadCardIndex].transform.GetComponent<Button>().enabled = true;
								spawnedPlayerCards[squadCardIndex].transform.Find("NewCard").Find("NewCardText").GetComponent<Text>().text= Translation.GetText("new-card").ToUpper();
							
								// Three cards per row. When the fourth card arrives cardCount is
								// 3, so rowCount goes up, cardPosY becomes -180 times rowCount and
								// the column restarts at 0. For example, the fifth shown card gets
								// x 125 and y -180, each plus half the card's size.
								if(cardCount%3==0 && cardCount>0) {
									rowCount++;
									cardPosY = -(180*rowCount);
									cardPosX = 0;	    
									cardCount=0;	
									cardRect = spawnedPlayerCards[squadCardIndex].transform.GetComponent<RectTransform>();
									cardRect.anchoredPosition = new Vector2(startPos.x+cardRect.rect.width/2, cardPosY - cardRect.rect.height / 2);	    	
								}
								cardPosX = 125*cardCount;	

								cardRect = spawnedPlayerCards[squadCardIndex].transform.GetComponent<RectTransform>();
								cardRect.SetParent(squadList);	
								cardRect.anchoredPosition = new Vector2(cardPosX + cardRect.rect.width / 2, cardPosY - cardRect.rect.height / 2);

								// A card marked new shows the NewCard badge, and its level
								// progress bar is hidden.
								if(squadPlayers[i].newPlayer == 1) {
									spawnedPlayerCards[squadCardIndex].transform.Find("NewCard").gameObject.SetActive(true);
									spawnedPlayerCards[squadCardIndex].transform.Find("CardTemplate-ProgressBar/CardTemplateProgressBar(Clone)/CardTemplate-LevelProgress").gameObject.SetActive(false);
								}  


                                // Tutorial hand for an upgradeable bench card, placed half the
                                // card's height below it.
                                if(tutorialMode) {
									if(!tutorialDone) {
										if(PlayerFunctions.IsUpgradeAvailable(squadPlayers[i].level, squadPlayers[i].rating, squadPlayers[i].levelProgress, squadPlayers[i].retired)) {
											Util.DebugLog("hand to upgrade? " + squadPlayers[i].playerName);
											tutorialHandPlayer = true;
											GameObject tutorialHand = GameObject.Find("SquadScreen").transform.Find("ScrollView").Find("Viewport").Find("Content").Find("Parent-TutorialHand-Player").gameObject;
											tutorialHand.SetActive(true);
											tutorialHandCardHeight = spawnedPlayerCards[squadCardIndex].transform.GetComponent<RectTransform>().rect.height;
											tutorialHandCardPos = spawnedPlayerCards[squadCardIndex].transform.position;
											tutorialHand.GetComponent<RectTransform>().position = tutorialHandCardPos;

											RectTransform handRect = tutorialHand.transform.Find("TutorialHand-Player").GetComponent<RectTransform>();
											handRect.anchoredPosition = new Vector2(handRect.anchoredPosition.x, -tutorialHandCardHeight/2);
										

											tutorialDone=true;
										}
									}
								}

								// cardCount sets the column within the current row. squadCount
								// counts every bench card shown across all passes.
								cardCount++;
								squadCount++;
							}
                            else
                            {
                                spawnedPlayerCards[squadCardIndex].SetActive(false);
                            }
						} 
					}
				}
			}			
        }
	
        // If no bench card is visible under the current filter, the no-players text is shown
        // instead.
        if(squadCount == 0) {
            GameObject.Find("SquadHeading").transform.Find("SquadFilterNoPlayerText").gameObject.SetActive(true);
        }
        else { 
            GameObject.Find("SquadHeading").transform.Find("SquadFilterNoPlayerText").gameObject.SetActive(false);
        }

        // Join is offered only when no lineup card broke a tournament rule in pass 0.
        if (tournamentMode) {
			if(squadEligible) {
				GameObject.Find("TacticsPitchTemplate").transform.Find("Join").gameObject.SetActive(true);
				GameObject.Find("TacticsPitchTemplate").transform.Find("JoinDisabled").gameObject.SetActive(false);
			} else {
				GameObject.Find("TacticsPitchTemplate").transform.Find("Join").gameObject.SetActive(false);
				GameObject.Find("TacticsPitchTemplate").transform.Find("JoinDisabled").gameObject.SetActive(true);
			}
		}

		// Reapplies the current formation through Tactics after the cards have been placed.
		Tactics myTactics = GameObject.Find("GameManager").GetComponent<Tactics>();
		myTactics.changeFormation (gameData.tacticsData.formationID);
		// The scroll limit follows the last row. With 7 shown cards the last row is row 2,
		// cardPosY is -360 and squadMaxY becomes 560.
		GameObject.Find("ScreenScroller").transform.GetComponent<ScreenController>().squadMaxY = Math.Abs(cardPosY) + 200;
	}

	/// <summary>
	/// Sets translated texts and button handlers, spawns one card per player in squadPlayers, then
	/// hands layout to redrawSquadScreen. It returns early, before any card is spawned, if
	/// gameCanvas or its ScreenScroller child is missing.
	/// </summary>
	public void drawSquadScreen(PlayerData[] squadPlayers) {
		
		GameManager gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();    

		GameObject.Find("CardCollectionHeadingText").GetComponent<Text>().text = Translation.GetText("card-collection").ToUpper();
		
		GameObject.Find("SquadFilterNoPlayerText").GetComponent<Text>().text = Translation.GetText("no-players");
		GameObject.Find("TacticsHeadingText").GetComponent<Text>().text = Translation.GetText("squadscreen-tactics").ToUpper();
		GameObject.Find("SubsHeading").GetComponent<Text>().text = Translation.GetText("squadscreen-substitutes").ToUpper();
        GameObject.Find("GameCanvas/ScreenScroller/SquadScreen/ScrollView/Viewport/Content/TacticsPitchTemplate/TacticsHeading/Panel/NewFeature-NewText").GetComponent<Text>().text = string.Empty;
        GameObject.Find("GameCanvas/ScreenScroller/SquadScreen/ScrollView/Viewport/Content/TacticsPitchTemplate/TacticsHeading/Panel/NewFeatureTextHeading").GetComponent<Text>().text = Translation.GetText("string-kits");
        GameObject.Find("MenuGlobals").GetComponent<KitImageController>().DrawKitChooseSquadIcon();
        Transform subsButton = GameObject.Find("Subs-InfoButton").transform;
        // The substitutes tooltip joins four translated paragraphs with blank lines. It is created
        // once here, and each click shows that same tooltip object.
        string subsMessage = Translation.GetText("tactics-substitutes-info1");
        subsMessage += "\n\n";
        subsMessage += Translation.GetText("tactics-substitutes-info2");
        subsMessage += "\n\n";
        subsMessage += Translation.GetText("tactics-substitutes-info3");
        subsMessage += "\n\n";
        subsMessage += Translation.GetText("tactics-substitutes-info5");
        GameObject subsToolTip = ToolTipController.Instance().CreateToolTip(subsMessage, subsButton);
        subsButton.GetComponent<Button>().onClick.AddListener(() => { ToolTipController.Instance().ShowToolTip(subsToolTip, subsButton); });

		GameObject.Find("TrainingMatchButton").transform.Find("Text").GetComponent<Text>().text = Translation.GetText("arenaName-Training");
		GameObject ChooseKitButton = GameObject.Find("ChooseKitButton");

		// The boost button opens the manager screen for the club's level, read at click time.
		GameObject.Find("BoostButton").GetComponent<Button>().onClick.AddListener(() => {
			DrawManagerScreen(gameData.clubData.level);
		});
        GameObject.Find("BoostButton").transform.Find("Text").GetComponent<Text>().text = Translation.GetText("boosts");

		GameObject.Find("TrainingMatchButton").transform.Find("Trainingheading").GetComponent<Text>().text = Translation.GetText("arenaName-Training");
		
		// Training match and kit choice are wired up only once tutorialComplete is 1; until then
		// both buttons are hidden. ChooseKitButton may not be found, so it is null-checked.
		if(gameManager.gameData.clubData.tutorialComplete == 1) {
			GameObject.Find("TrainingMatchButton").GetComponent<Button>().onClick.AddListener(() => {
				ShowTrainingConfirmModal();
			});

			if(ChooseKitButton!=null)
				ChooseKitButton.GetComponent<Button>().onClick.AddListener(() => {
					ModalController.Instance().ShowChooseKitModal();
				});
		}
		else {
			GameObject.Find("TrainingMatchButton").gameObject.SetActive(false);
			if (ChooseKitButton != null)
				ChooseKitButton.gameObject.SetActive(false);
		}
	    

		if(gameCanvas==null) return;
		
		Transform screenScroller = gameCanvas.transform.Find("ScreenScroller");
		
		if(screenScroller==null) return;

		Transform tacticsPitch = GameObject.Find ("SquadScreen").transform.Find("ScrollView").Find("Viewport").Find("Content").Find("TacticsPitchTemplate");
		squadList = GameObject.Find ("SquadScreen").transform.Find("ScrollView").Find("Viewport").Find("Content").Find("SquadList");

		Tactics MyTactics = GameObject.Find("GameManager").GetComponent<Tactics>();

        // formationID is read when the button is clicked, so each press steps one formation from
        // the current one.
        GameObject.Find("FormationButtonLeft").GetComponent<Button>().onClick.AddListener(() => {
		    MyTactics.changeFormation(gameData.tacticsData.formationID - 1);
		});
			
		GameObject.Find("FormationButtonRight").GetComponent<Button>().onClick.AddListener(() => {
			MyTactics.changeFormation(gameData.tacticsData.formationID + 1);
		});
		// The squad heading's buttons: position filters 0 (all) to 4, orders 0 to 2, stats view.
		for (int i = 0; i <= 4; i++) {
			// Copied on each iteration because a lambda captures the loop variable itself, which
			// would be 5 by the time any button is clicked.
			int value = i;
			GameObject.Find("SquadFilterButton" + i).GetComponent<Button>().onClick.AddListener(() => { toggleSquadFilter(value, true); });
			// Only the order buttons 0 to 2 get handlers.
			if (i <= 2) GameObject.Find("SquadOrderButton" + i).GetComponent<Button>().onClick.AddListener(() => { toggleSquadOrder(value, true); });
		}
		GameObject.Find("SquadStatsButton").GetComponent<Button>().onClick.AddListener(() => { toggleSquadCardsStats(!squadViewStats, true, -1); });
		// New lists, filled below in squadPlayers order, which redrawSquadScreen relies on when it
		// indexes them.
		spawnedPlayerCards = new List<GameObject>();
		spawnedTacticsCards = new List<GameObject>();
		Util.DebugLog ("Tactics = " + gameData.tacticsData.lineup.Length);
		
		int lineupIndex = -1;
		int tacticsCount = 0, squadCount = 0;

		for (int i = 0; i < squadPlayers.Length; i++){ 
            RectTransform tempRectTransform;
            // A player in the lineup gets a TacticPlayerCard on the pitch; anyone else gets a
            // PlayerCard in squadList. tacticsCount and squadCount keep each new card's index
            // equal to its list position.
            lineupIndex = Array.IndexOf(gameData.tacticsData.lineup , squadPlayers[i].playerDataID);
			if (lineupIndex >= 0) {

				spawnedTacticsCards.Add(Instantiate(TacticPlayerCard));
				// Cards are named "tactics" or "squad" followed by the player's id.
				spawnedTacticsCards[tacticsCount].name = "tactics" + squadPlayers[i].playerDataID.ToString();
				spawnedTacticsCards[tacticsCount].GetComponent<PlayerCard>().PlayerData = squadPlayers[i];
				spawnedTacticsCards[tacticsCount].GetComponent<PlayerCard>().FillPlayerCard(PlayerCardType.TacticsPlayer, false);
				spawnedTacticsCards[tacticsCount].transform.SetParent(tacticsPitch,false);
	            tempRectTransform = spawnedTacticsCards[tacticsCount].transform.GetComponent<RectTransform>();
	            tempRectTransform.anchoredPosition = new Vector2(tempRectTransform.rect.width / 2, -tempRectTransform.rect.height / 2);
	            tacticsCount++;
	        }
	        else {
	            spawnedPlayerCards.Add(Instantiate(PlayerCard));
	            spawnedPlayerCards[squadCount].name = "squad" + squadPlayers[i].playerDataID.ToString();
	            spawnedPlayerCards[squadCount].GetComponent<PlayerCard>().PlayerData = squadPlayers[i];
	            spawnedPlayerCards[squadCount].GetComponent<PlayerCard>().FillPlayerCard(PlayerCardType.SquadPlayer, false);

	            spawnedPlayerCards[squadCount].transform.SetParent(squadList,false);
	            tempRectTransform = spawnedPlayerCards[squadCount].transform.GetComponent<RectTransform>();
	            tempRectTransform.anchoredPosition = new Vector2(tempRectTransform.rect.width / 2, -tempRectTransform.rect.height / 2);

	            squadCount++;
	        }
		}
        // Positions, filters and tournament-checks the cards just spawned.
        redrawSquadScreen(true);
    }

	/// <summary>
	/// Asks with two translated paragraphs separated by a blank line. Only the yes action starts a
	/// training game through PhotonMultiplayer.
	/// </summary>
	private void ShowTrainingConfirmModal()
	{
		string message = string.Format("{0}{1}{2}{3}", Translation.GetText("match-training-dialog1"), Environment.NewLine, Environment.NewLine, Translation.GetText("match-training-dialog2"));
		ModalController.Instance().ShowGenericModal(message, 
			() =>
			{
				GameObject.Find("Multiplayer").GetComponent<PhotonMultiplayer>().StartTrainingGame();
			}, Translation.GetText("string-yes"), Translation.GetText("string-no"));
	}
	
	/// <summary>
	/// Starts the timer on a pack slot both locally and on the server. packSlotReady blocks a
	/// second start until startPackSlotCallback runs. The local start time is written before the
	/// request, so drawPackSlots(0) already sees it, and slotPackPauseDisplay stays true until the
	/// reply arrives.
	/// </summary>
	public void startPackSlot(int packSlot) {
		if(packSlotReady) {
            tutorialHandPack = false;

            // Server time in seconds: local UTC seconds since epochStart, corrected by
            // serverTimeDifference. For example, 1000 local seconds with a difference of -30 gives
            // 970.
            int serverNowSeconds = (int)(DateTime.UtcNow - epochStart).TotalSeconds + serverTimeDifference;
			// A slot number outside 1 to 4 changes no date, but the request is still sent with
			// that number.
			switch (packSlot){
				case 1:
					gameData.clubData.slot1PackDate = serverNowSeconds;
					break;
				case 2:
					gameData.clubData.slot2PackDate = serverNowSeconds;
					break;
				case 3:
					gameData.clubData.slot3PackDate = serverNowSeconds;
					break;
				case 4:
					gameData.clubData.slot4PackDate = serverNowSeconds;
					break;
			}
			slotPackPauseDisplay = true;
			drawPackSlots(0);
			packSlotReady = false;
			AjaxRequest loadRequest = gameObject.AddComponent<AjaxRequest>();
			
			Dictionary<string, string> formData = new Dictionary<string, string>();
			
			formData.Add ("postaction", "packstart");
			
			formData.Add ("ps", packSlot.ToString());
			
			loadRequest.Post(formData, startPackSlotCallback);
		}
		
	}
	
	/// <summary>
	/// Reopens packSlotReady, then replaces all pack slot and timer data with the server's reply
	/// through updatePackSlotData. This overwrites the locally written start time with the
	/// server's, and the slots are then redrawn with the pause flag cleared.
	/// </summary>
	public void startPackSlotCallback(UnityEngine.Networking.UnityWebRequest response) {
		string jsonString = response.downloadHandler.text;
		Util.DebugLog (jsonString);
		Util.DebugLog("jsonString" + jsonString);
		packSlotReady=true;
		PackSlotDataDownload packSlotDataDownload = JsonUtility.FromJson<PackSlotDataDownload>(jsonString);
		updatePackSlotData (packSlotDataDownload);
        slotPackPauseDisplay = false;
        drawPackSlots(0);
	}
	
	public void updatePlayerRequestTimer(PackSlotDataDownload slotData) {
		gameData.clubData.playerRequestTime = slotData.playerRequestTime;
		// The request timer is playerRequestTime plus 21600 + 3600 = 25200. For example, 100000
		// gives 125200. updatePackSlotData sets it the same way.
		requestPlayerTimer = gameData.clubData.playerRequestTime + (21600 + 3600);		
	}
	
	/// <summary>
	/// Copies the request time and every pack date, level and arena from the server, then derives
	/// the timers from them. For example, a freePackDate of 50000 gives free pack timers of 64400
	/// and 78800, and a goalPackDate of 50000 gives a goal pack timer of 136400.
	/// </summary>
	public void updatePackSlotData(PackSlotDataDownload slotData) {
		gameData.clubData.playerRequestTime = slotData.playerRequestTime;			
		gameData.clubData.freePackDate = slotData.freePackDate;
		gameData.clubData.goalPackLevel = slotData.goalPackLevel;
		gameData.clubData.goalPackDate = slotData.goalPackDate;				
		gameData.clubData.slot1PackDate = slotData.slot1PackDate;
		gameData.clubData.slot1PackLevel = slotData.slot1PackLevel;
		gameData.clubData.slot1PackArena = slotData.slot1PackArena;
		gameData.clubData.slot2PackDate = slotData.slot2PackDate;
		gameData.clubData.slot2PackLevel = slotData.slot2PackLevel;
		gameData.clubData.slot2PackArena = slotData.slot2PackArena;
		gameData.clubData.slot3PackDate = slotData.slot3PackDate;
		gameData.clubData.slot3PackLevel = slotData.slot3PackLevel;
		gameData.clubData.slot3PackArena = slotData.slot3PackArena;
		gameData.clubData.slot4PackDate = slotData.slot4PackDate;
		gameData.clubData.slot4PackLevel = slotData.slot4PackLevel;
		gameData.clubData.slot4PackArena = slotData.slot4PackArena;
        requestPlayerTimer = gameData.clubData.playerRequestTime + (21600 + 3600);		
		freePackTimer1 = gameData.clubData.freePackDate + 14400;
		freePackTimer2 = gameData.clubData.freePackDate + (2*14400);
		goalPackTimer1 = gameData.clubData.goalPackDate + 86400;
	}
	
	/// <summary>
	/// The local credit check uses CreditAmount when it is positive. It uses 0 when a slot is
	/// given, so slot packs always pass, and otherwise the Util.GetBuyPackAmount price for the
	/// level. For example, packLevel 2, packSlot 0 and CreditAmount 0 checks the level-2 price, yet
	/// the request and analytics still carry 0 as the amount.
	/// </summary>
	public void buyPack(int packLevel, int packSlot, int CreditAmount) {
		int tempCreditAmount = 0;
		if (CreditAmount > 0) {
			tempCreditAmount = CreditAmount;
		} else if (packSlot > 0) {
			tempCreditAmount = 0;
		} else {
			tempCreditAmount = Util.GetBuyPackAmount(packLevel, 0);
		}
		if (gameData.clubData.credits >= tempCreditAmount) {
			// The opening screen and sound start before the server replies; buyPackCallback
			// receives the result.
			packReady=false;
			specialOfferOpenPack = false;

			packOpening.DrawPackOpeningScreen(packLevel, false);
			
			PlayClip (mac.Pack_Open, false);
			Util.DebugLog("buyPack: pl= "+ packLevel +" ps="+ packSlot +" ca="+ CreditAmount);
			AjaxRequest loadRequest = gameObject.AddComponent<AjaxRequest>();
			
			Dictionary<string, string> formData = new Dictionary<string, string>();
			
			formData.Add ("postaction", "buypack");
			
			formData.Add ("pl", packLevel.ToString());
			
			formData.Add ("ps", packSlot.ToString());
			
			formData.Add ("ca", CreditAmount.ToString());
			
			loadRequest.Post(formData, buyPackCallback);

            // Purchase is reported to both Unity Analytics and AppsFlyer with the same type, level
            // and amount.
            Analytics.CustomEvent("InGamePurchase", new Dictionary<string, object>{ { "Type", "PackSlot" }, { "PackLevel", packLevel }, { "Amount", CreditAmount } });
			AppsFlyer.trackRichEvent("InGamePurchase", new Dictionary<string, string> { { "Type", "PackSlot" }, { "PackLevel", packLevel.ToString() }, { "Amount", CreditAmount.ToString() } });
		}
		else {
			string title = Translation.GetText("not-enough-credits");
			string message = Translation.GetText("youre-out-of-credits-message");
			string buttonText = Translation.GetText("go-to-shop");
			ModalController.Instance().showNoCreditsModal(title, message, buttonText);
		}
	}

    /// <summary>
    /// Compares local credits with neededCredits, 100 by default, and sends only the action, not
    /// the price. Without enough credits it first closes any open modals, so the no-credits modal
    /// is shown on its own.
    /// </summary>
    public void buyDataPackSlot(int neededCredits = 100)
    {
        if (gameData.clubData.credits >= neededCredits)
        {
            AjaxRequest loadRequest = gameObject.AddComponent<AjaxRequest>();
            Dictionary<string, string> formData = new Dictionary<string, string>();
            formData.Add("postaction", "buyDataPackSlot");
            loadRequest.Post(formData, buyDataPackSlotCallback);
        }
        else
        {
            ModalController.Instance().closeAllModals();
            string title = Translation.GetText("not-enough-credits");
            string message = Translation.GetText("youre-out-of-credits-message");
            string buttonText = Translation.GetText("go-to-shop");
            ModalController.Instance().showNoCreditsModal(title, message, buttonText);
        }
    }

    public void buyDataPackSlotCallback(UnityEngine.Networking.UnityWebRequest response)
    {
        string jsonString = response.downloadHandler.text;
        Util.DebugLog(jsonString);

        BuyDataPackSlotResponse packSlotResponse = JsonUtility.FromJson<BuyDataPackSlotResponse>(jsonString);
        // A positive numPackEditSlots counts as success. Slot count and credits then come from the
        // reply, the paid edit panel is hidden and the edit modal opened. JsonUtility leaves a
        // missing field at 0, so a reply without it changes nothing locally.
        if (packSlotResponse.numPackEditSlots > 0)
        {
            gameData.numPackEditSlots = packSlotResponse.numPackEditSlots;
            UpdateCredits(packSlotResponse.credits);
            Util.DebugLog("Data pack edit added");
            GameObject dataPackEditScreen = GameObject.Find("DataPackPaidEditPanel");
            dataPackEditScreen.SetActive(false);
            ModalController.Instance().showDataPackEdit();

            Analytics.CustomEvent("InGamePurchase", new Dictionary<string, object>{ { "Type", "Datapack" } });
			AppsFlyer.trackRichEvent("InGamePurchase", new Dictionary<string, string> { { "Type", "Datapack" } });
        }
        else
        {
            Util.DebugLog("Data pack edit not added");
        }
    }
}
