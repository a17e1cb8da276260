/*
 * Ends a match and returns the player to the GeneratedMenu scene, and builds the face-down card
 * stack for a reward pack. EndMatchContinue (after a finished match or the tutorial) and
 * EndMatchAbrupt (after a lost connection) both post a "matchEndData" request. Its response goes
 * to EndMatchContinueCallback, which refreshes club, clan, challenge, donation, friendly-request
 * and tournament data before the scene change. RejoinMatchAfterDisconnect reuses the abrupt path
 * and then marks the game as rejoining. setupPackCards reads gameData.packData to spawn one card
 * per reward under CardStackHolder, and OpenPackScreenCloseButton clears the reward count before
 * calling openPack.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
public partial class GameManager : MonoBehaviour
{
	//after every match
	private void EndMatchContinue(bool endOfTutorial = false)
	{	
		endMatchScreenContinued = true;

		// The taunt button is looked up before it is used because GameObject.Find returns null for
		// a missing or inactive object, and calling SetActive on null would throw.
		if(GameObject.Find("TauntCanvas/TauntButton") != null)
		{
			GameObject.Find("TauntCanvas/TauntButton").SetActive(false);
		}

		gameData.mpData.isRejoining = false;

		// endOfTutorial decides whether the Photon session is told the tutorial finished or is
		// disconnected; in both cases the temporary init screen is shown next.
		if (endOfTutorial) 
		{
			GameObject.Find("Multiplayer").GetComponent<PhotonMultiplayer>().SendTutorialFinishedMessage();
		}
		else
		{
			GameObject.Find("Multiplayer").GetComponent<PhotonMultiplayer>().Disconnect();
		}
		GameObject.Find("Multiplayer").GetComponent<PhotonMultiplayer>().ShowTempInitScreen();

		setupLoadingBar("TempInitScreen");

		// A new AjaxRequest component is added to this GameObject for each request, and the
		// response goes to EndMatchContinueCallback, which is the step that performs the scene
		// change.
		AjaxRequest ajax = gameObject.AddComponent<AjaxRequest>();
		Dictionary<string, string> PostData = new Dictionary<string, string>();
		PostData.Add ("postaction", "matchEndData");
		ajax.Post (PostData, new AjaxRequestWWWCallback (EndMatchContinueCallback));
	}
	private void EndMatchContinueCallback(UnityEngine.Networking.UnityWebRequest response)
	{
		// The same JSON text is deserialised once per field, and only these five fields are
		// copied, so other gameData fields such as playerData are not changed here.
		string clientData = response.downloadHandler.text;
		gameData.clubData = JsonUtility.FromJson<GameData>(clientData).clubData;
		gameData.clanData = JsonUtility.FromJson<GameData>(clientData).clanData;
		gameData.challengeData = JsonUtility.FromJson<GameData>(clientData).challengeData;
		gameData.donationMessageData = JsonUtility.FromJson<GameData>(clientData).donationMessageData;
		gameData.activeDirectFriendlyRequest = JsonUtility.FromJson<GameData>(clientData).activeDirectFriendlyRequest;
		// Tournament data is read separately through SimpleJSON and passed on as JSON text; when
		// the key is absent, tournament state is left as it was.
		var tournamentNode = JSON.Parse(response.downloadHandler.text);
		if(tournamentNode["tournamentData"] != null)
		{
			Tournaments.instance.ParseTournamentData(tournamentNode["tournamentData"].ToString());
		}
		// The scene change starts only after all the server data above has been stored.
		StartCoroutine(ChangeScene("GeneratedMenu"));
	}
	/// <summary>
	/// Switches off the bad-connection feedback and resets the match flags. If the active scene is
	/// already GeneratedMenu, no request is sent, so neither the data refresh nor the scene change
	/// happens.
	/// </summary>
	public void EndMatchAbrupt(){
		ToggleBadConnectionFeedback(false);
		resetMatchFlags();
		if(SceneManager.GetActiveScene().name != "GeneratedMenu"){
			ResetOverlayFrame(true);
			AjaxRequest ajax = gameObject.AddComponent<AjaxRequest>();
			Dictionary<string, string> PostData = new Dictionary<string, string>();
			PostData.Add ("postaction", "matchEndData");
			ajax.Post (PostData, new AjaxRequestWWWCallback (EndMatchContinueCallback));
		}
	}

	/// <summary>
	/// EndMatchAbrupt fetches the match-end data, and its callback loads GeneratedMenu, from where the
	/// match is rejoined.
	/// </summary>
	public void RejoinMatchAfterDisconnect(){
		// ResetOverlayFrame(false) runs first; when the scene is not GeneratedMenu, EndMatchAbrupt
		// then also calls ResetOverlayFrame(true).
		ResetOverlayFrame(false);
		EndMatchAbrupt();
		// These flags are set after EndMatchAbrupt returns, which is also after resetMatchFlags
		// has run inside it.
		matchJustFinished = false;
		rejoiningMatchAfterDisconnection = true;
	}

	/// <summary>
	/// Both coroutines wait delayTime seconds and then hand the count animation to Util; they
	/// differ only in which Util method they call.
	/// </summary>
	IEnumerator updateIntTextAnimationCoins(float delayTime, int startAmount, int endAmount, float time, GameObject textObject)
	{
		yield return new WaitForSeconds(delayTime);
		Util.updateIntTextAnimationCoins(startAmount, endAmount, time, textObject);
	}
	public IEnumerator updateIntTextAnimation(float delayTime, int startAmount, int endAmount, float time, GameObject textObject)
	{
		yield return new WaitForSeconds(delayTime);
		Util.updateIntTextAnimation(startAmount, endAmount, time, textObject);
	}
	//pack
	public void OpenPackScreenCloseButton()
	{
		// rewardCount is zeroed before openPack(false), so a later setupPackCards call on this
		// pack data loops zero times and creates no cards.
		packReady = true;
		firstClickOnPack = false;
		gameData.packData.rewardCount = 0;
		openPack(false);
	}
	public void setupPackCards(bool initialPack = false)
	{
		// Swiping is disabled while the stack is built, and nothing in this method turns it back
		// on.
		GameObject.Find("TouchInput").GetComponent<MobileInput>().SetSwipeState(false);

		// The counts are copied into locals and used up as cards are made, so gameData.packData
		// keeps its original counts, which the index arithmetic below relies on.
		int levelProgressPlayersNum = gameData.packData.levelProgressPlayersNum;
		int addedPlayersNum = gameData.packData.addedPlayersNum;
		int cashBonus = gameData.packData.CashBonus;
		int creditBonus = gameData.packData.CreditBonus;

		// tiltStep starts at rewardCount-1 and drops by one per iteration, and each tilted card is
		// rotated tiltStep*3 degrees. Example: rewardCount 4 gives 9, 6, 3 and 0 degrees, so the
		// last card, which also has the highest sorting order, lies straight on top.
		int tiltStep = gameData.packData.rewardCount-1;
		if(initialPack)
		{
			// An initial pack treats every owned player as a progress player and indexes
			// playerData directly, ignoring packData.levelProgressPlayers.
			levelProgressPlayersNum = gameData.playerDataIDs.Length;
		}


		int order = 0;
		// Each card takes the first kind still available: added players, then level-progress
		// players, then one credit card, then one cash card. Both bonuses are set to 0 once used,
		// so each gives at most one card. If rewardCount exceeds what is available, later
		// iterations spawn nothing but still lower tiltStep.
		for(int i = 0; i < gameData.packData.rewardCount; i++)
		{
			// Each card gets its own three sorting slots (order+1 to order+3), so later cards
			// draw above earlier ones. Example: i=2 gives shadow 7, background 8, image 9.
			order = i*3;
			if(addedPlayersNum >0)
			{

				// Card i holds addedPlayers[i]: openPack reveals card c with addedPlayers[c].
				addedPlayersNum--;
				// IndexOf maps the pack's player ID to its position in playerDataIDs, which is
				// also used as its position in playerData.
				int playerIndex = System.Array.IndexOf(gameData.playerDataIDs, gameData.packData.addedPlayers[gameData.packData.addedPlayersNum - 1 - addedPlayersNum]);
				PlayerData playerData = gameData.playerData[playerIndex];
				GameObject playerCardObj = Instantiate(PlayerCardLarge, openPackScreenTemp.transform.Find("OpenPackScreen-CardStack").Find("CardStackHolder"), false);
			    RectTransform rect = playerCardObj.transform.GetComponent<RectTransform>();
				// The card is offset half its width right and half its height down from its
				// anchor.
				rect.anchoredPosition = new Vector2(rect.rect.width/2, -(rect.rect.height/2));
				rect.localEulerAngles = new Vector3(0f,0f,tiltStep*3);
				playerCardObj.transform.Find("CardTemplate-Background/Shadow").GetComponent<SpriteRenderer>().sortingOrder = order+1;
				playerCardObj.transform.Find("CardTemplate-Background").GetComponent<SpriteRenderer>().sortingOrder = order+2;
				playerCardObj.transform.Find("CardTemplate-Image").GetComponent<SpriteRenderer>().sortingOrder = order+3;
				playerCardObj.GetComponent<PlayerCard>().PlayerData = playerData;
				playerCardObj.GetComponent<PlayerCard>().FillPlayerCard(PlayerCardType.PackPlayer, false);
				// The face elements are hidden so the card shows only its background and shadow
				// until it is revealed.
				playerCardObj.transform.Find("CardTemplate-Image").gameObject.SetActive(false);
				playerCardObj.transform.Find("CardTemplate-Level").gameObject.SetActive(false);
				playerCardObj.transform.Find("CardTemplate-Name").gameObject.SetActive(false);
				playerCardObj.transform.Find("CardTemplate-Position").gameObject.SetActive(false);

				string barColour = SM.Player.PlayerFunctions.PlayerFunctions.GetPlayerCardColour(gameData.playerData[playerIndex].rating, "N");
				Color theColor = Util.HexToColour(barColour);

				addPlayerToSpawnedArray(playerData.playerDataID, true);
			}
			else if(levelProgressPlayersNum >0)
			{
				int playerIndex = 0;
				if(initialPack)
				{
					// Card i holds playerData[i]: openInitialPack reveals card c with playerData[c].
					levelProgressPlayersNum--;
					playerIndex = gameData.playerDataIDs.Length - 1 - levelProgressPlayersNum;
				}
				else
				{
					// progressIndex is taken before the decrement, so with 3 progress players it
					// runs 0, 1, 2, and the k-th progress card holds levelProgressPlayers[k].
					int progressIndex = gameData.packData.levelProgressPlayersNum - levelProgressPlayersNum;
					levelProgressPlayersNum--;
					playerIndex = System.Array.IndexOf(gameData.playerDataIDs, gameData.packData.levelProgressPlayers[progressIndex]);
				}
				PlayerData playerData = gameData.playerData[playerIndex];

				GameObject playerCardObj = Instantiate(PlayerCardLarge, openPackScreenTemp.transform.Find("OpenPackScreen-CardStack").Find("CardStackHolder"), false);
				GameObject newCard = playerCardObj;
			    RectTransform rect = playerCardObj.transform.GetComponent<RectTransform>();
				rect.anchoredPosition = new Vector2(rect.rect.width/2, -(rect.rect.height/2));
				rect.localEulerAngles = new Vector3(0f,0f,tiltStep*3);
				playerCardObj.transform.Find("CardTemplate-Background/Shadow").GetComponent<SpriteRenderer>().sortingOrder = order+1;
				playerCardObj.transform.Find("CardTemplate-Background").GetComponent<SpriteRenderer>().sortingOrder = order+2;
				playerCardObj.transform.Find("CardTemplate-Image").GetComponent<SpriteRenderer>().sortingOrder = order+3;
				playerCardObj.GetComponent<PlayerCard>().PlayerData = playerData;
				playerCardObj.GetComponent<PlayerCard>().FillPlayerCard(PlayerCardType.PackPlayer, false);
				playerCardObj.transform.Find("CardTemplate-Image").gameObject.SetActive(false);
				playerCardObj.transform.Find("CardTemplate-Level").gameObject.SetActive(false);
				playerCardObj.transform.Find("CardTemplate-Name").gameObject.SetActive(false);
				playerCardObj.transform.Find("CardTemplate-Position").gameObject.SetActive(false);

				string barColour = SM.Player.PlayerFunctions.PlayerFunctions.GetPlayerCardColour(gameData.playerData[playerIndex].rating, "N");
				Color theColor = Util.HexToColour(barColour);

				//find equiv card in squad or tactics and update xp etc
				string cardKey = "squad"+gameData.playerData[playerIndex].playerDataID.ToString();
				Util.DebugLog("found: "+cardKey);
				Util.DebugLog("addPlayerToSpawnedArray key: "+playerIndex);
				// Refreshes the card already spawned for this player with the new level, rating
				// and progress. Lineup players are searched among the tactics cards by the name
				// "tactics"+ID and get the small progress bar with true as the last argument.
				// Other players are searched among the squad cards by "squad"+ID and get the large
				// bar with false. Only the first match is updated, and nothing happens if none is
				// found.
				int lineupIndex = System.Array.IndexOf(gameData.tacticsData.lineup, gameData.playerData[playerIndex].playerDataID);
				if(lineupIndex >= 0)
				{
					for(int iter = 0; iter < spawnedTacticsCards.Count; iter++)
					{
						if(spawnedTacticsCards[iter].name == "tactics"+gameData.playerData[playerIndex].playerDataID.ToString())
						{
							spawnedTacticsCards[iter].transform.Find("CardTemplate-ProgressBar/CardTemplateProgressBarSmall(Clone)/CardTemplate-LevelOutterImage").GetComponent<ProgressBarController>().fillProgressBar(gameData.playerData[playerIndex].level, gameData.playerData[playerIndex].rating, gameData.playerData[playerIndex].levelProgress, gameData.playerData[playerIndex].retired, true);
							spawnedTacticsCards[iter].GetComponent<PlayerCard>().PlayerData = gameData.playerData[playerIndex];
							break;
						}
					}
				}
				else
				{
					for(int iter = 0; iter < spawnedPlayerCards.Count; iter++)
					{
						if(spawnedPlayerCards[iter].name == cardKey)
						{
							spawnedPlayerCards[iter].transform.Find("CardTemplate-ProgressBar/CardTemplateProgressBar(Clone)/CardTemplate-LevelOutterImage").GetComponent<ProgressBarController>().fillProgressBar(gameData.playerData[playerIndex].level, gameData.playerData[playerIndex].rating, gameData.playerData[playerIndex].levelProgress, gameData.playerData[playerIndex].retired, false);
							spawnedPlayerCards[iter].GetComponent<PlayerCard>().PlayerData = gameData.playerData[playerIndex];
							break;
						}
					}
				}
			}
			else if(creditBonus >0)
			{
				// The credit card has no shadow to sort, and its image child is named
				// "CardTemplate-Image (2)".
				GameObject rewardCardObj = Instantiate(CreditCardTemplate, openPackScreenTemp.transform.Find("OpenPackScreen-CardStack").Find("CardStackHolder"), false);
				RectTransform rect = rewardCardObj.transform.GetComponent<RectTransform>();
				rewardCardObj.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(rect.rect.width/2, -(rect.rect.height/2));
				rewardCardObj.transform.GetComponent<RectTransform>().localEulerAngles = new Vector3(0f,0f,tiltStep*3);
				rewardCardObj.transform.Find("CardTemplate-Background").GetComponent<SpriteRenderer>().sortingOrder = order+2;
				rewardCardObj.transform.Find("CardTemplate-Image (2)").GetComponent<SpriteRenderer>().sortingOrder = order+3;
				creditBonus = 0;
			}
			else if(cashBonus >0)
			{
				// The cash card is positioned like the others, but its rotation is not set, so it
				// keeps the template's angle instead of tiltStep*3.
				GameObject rewardCardObj = Instantiate(CashCardTemplate, openPackScreenTemp.transform.Find("OpenPackScreen-CardStack").Find("CardStackHolder"), false);
				RectTransform rect = rewardCardObj.transform.GetComponent<RectTransform>();
				rewardCardObj.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(rect.rect.width/2, -(rect.rect.height/2));
				rewardCardObj.transform.Find("CardTemplate-Background").GetComponent<SpriteRenderer>().sortingOrder = order+2;
				rewardCardObj.transform.Find("CardTemplate-Image").GetComponent<SpriteRenderer>().sortingOrder = order+3;
				cashBonus = 0;
			}
			tiltStep--;
		}
		// The holder is deactivated once all cards exist, so the stack stays hidden until it is
		// activated again.
		openPackScreenTemp.transform.Find("OpenPackScreen-CardStack").Find("CardStackHolder").gameObject.SetActive(false);
	}
}
