/*
 * Plays the feedback for club rewards and player upgrades: goal-pack progress, flying cash, coin
 * and point particles with their toasts, threshold achievements and full-canvas overlay screens.
 * Server calls go out as form posts through AjaxRequest components, and their callbacks write the
 * JSON reply back into gameData. The upgrade flow runs in order: a Draw or Make method posts the
 * request, PlayerUpgradeCallback updates gameData and the squad, and ReturnFromPlayerUpgrade later
 * closes the screen and grants points from the stored success flag. Most UI is reached with
 * GameObject.Find on scene names, so those names must stay as spelled, and EventFirer is shared
 * state set by the feedback methods.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Newtonsoft.Json;
using System;
using System.IO;
using UnityEngine.EventSystems;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using SM.Player.PlayerFunctions;

public partial class GameManager : MonoBehaviour
{
	/// <summary>
	/// Coroutine that spawns one flying ball per goal and moves the goal-pack meter one level at a
	/// time, with the countdown paused throughout. The loop runs numberGoals+1 times: pass 0 waits
	/// 0.8s, and each later pass flashes the border for 0.5s and then waits 0.3s. The extra last
	/// pass spawns no ball and only gives the final goal its flash. Example: previous level 18 with
	/// 5 goals is cut to 2, balls spawn at i=0 and 1, the meter goes to 19 and then 20, and the
	/// waits total 2.4s.
	/// </summary>
	IEnumerator GoalPackAnimationRoutine(int numberGoals)
	{
		// Cleared only after every ball is destroyed, so the countdown stays paused across all the
		// yields below.
		pauseGoalPackCountdown = true;
		List<GameObject> instantiatedBalls = new List<GameObject>();

		//cap at level 20
		if ((previousGoalPackLevel + numberGoals) > 20)
		{
			// Keeps the meter from passing 20, and the toast below shows the trimmed count. At
			// level 20 this gives zero, and the loop then runs once with only the 0.8s wait.
			numberGoals = 20 - previousGoalPackLevel;
		}
	
		// Looked up by name on each run; renaming ArenaImageTemplate or GoalTextToast turns these
		// lines into null references.
		Transform goalToast = GameObject.Find("ArenaImageTemplate").transform.Find("GoalTextToast");
		goalToast.GetComponent<Text>().text = "+" + numberGoals.ToString();
		goalToast.GetComponent<Toast>().ShowSelf();
		
		for (int i=0; i<=numberGoals; i++)
		{
			// The final pass (i == numberGoals) spawns nothing; it only plays the glow and delay
			// that belong to the previous ball.
			if (i < numberGoals)
			{
				GameObject newball = GoalPackAnimation();
				instantiatedBalls.Add(newball);
			}
		
			//delay for first goal
			if (i == 0)
			{
				yield return new WaitForSeconds(0.8f);
			}
			else
			{
				//show arena border glow
				GameObject borderGlow = GameObject.Find("GoalPack").transform.Find("borderglow").gameObject;
				borderGlow.SetActive(true);
			
				yield return new WaitForSeconds(0.5f);
				borderGlow.SetActive(false);
				yield return new WaitForSeconds(0.3f);
			}
		
			//update progress meter
			if (i < numberGoals && (previousGoalPackLevel + i + 1) <= 20)
			{
				// Each ball moves the meter by one level, set right after that ball's delay, so
				// the i-th ball shows level previous+i+1.
				setGoalPackProgress(previousGoalPackLevel + i + 1);
			}
		}
		
		// Balls stay alive until the whole sequence ends and are then all destroyed together.
		foreach (GameObject ball in instantiatedBalls)
		{
			Destroy(ball);
		}
		pauseGoalPackCountdown = false;
		
		// Runs only once the animation has finished and the countdown has been released.
		CheckMatchDayAchievements();
		
		//show arena modal last
		if (arenaJustChangedLevel)
		{
			//wait 1/2 second
			yield return new WaitForSeconds(0.5f);
			// The arena level shown comes from the club's current gamePoints, not from the number
			// of goals.
			ModalController.Instance().ShowArenasModal(Util.GetArenaLevel(gameData.clubData.gamePoints));
		}
	}
	
	/// <summary>
	/// Grants achievements from the club's current counters. Each test is a threshold, and the
	/// nesting means reaching a higher tier also grants every lower tier that has a call. Nothing
	/// here checks whether a type was granted before, so AchievementAchieved receives the same
	/// types again on every run.
	/// </summary>
	private void CheckMatchDayAchievements()
	{
		//check arenas reached
		int currentArenaLevel = Util.GetArenaLevel(gameData.clubData.gamePoints);
		// Example: arena level 5 grants Arena2 and Arena4 and stops at the level-6 check.
		if (currentArenaLevel >= 2)
		{
			AchievementAchieved(Achievement.type.Arena2);
			if (currentArenaLevel >= 4)
			{
				AchievementAchieved(Achievement.type.Arena4);
				if (currentArenaLevel >= 6)
				{
					if (currentArenaLevel >= 9)
					{
						AchievementAchieved(Achievement.type.Arena9);
					}
				}
			}
		}
		
		//check number of wins reached
		if (gameData.clubData.wins >= 1)
		{
			// Example: 150 wins grants NovicePlayer and SupremePlayer, and the 500 check fails.
			if (gameData.clubData.wins >= 5)
			{
				AchievementAchieved(Achievement.type.NovicePlayer);
				if (gameData.clubData.wins >= 25)
				{
					if (gameData.clubData.wins >= 100)
					{
						AchievementAchieved(Achievement.type.SupremePlayer);
						if (gameData.clubData.wins >= 500)
						{
							if (gameData.clubData.wins >= 1000)
							{
								AchievementAchieved(Achievement.type.UltimatePlayer);
							}
						}
					}
				}
			}
		}
		
		//check matches won with at least 3 goals scored
		if (gameData.clubData.winsThreeGoal >= 1)
		{
			AchievementAchieved(Achievement.type.ThreeGoalWin);
		}
			
		// Streak counters are read as they stand; 7 consecutive three-goal wins grants only the
		// first of these two tiers.
		if (gameData.clubData.consecutiveWinsThreeGoal >= 5)
		{
			AchievementAchieved(Achievement.type.Attacker);
			if (gameData.clubData.consecutiveWinsThreeGoal >= 10)
			{
				AchievementAchieved(Achievement.type.SuperAttacker);
			}
		}
		
		//check clean sheets won
		if (gameData.clubData.cleanSheets >= 1)
		{
			AchievementAchieved(Achievement.type.CleanSheet);
		}
			
		if (gameData.clubData.consecutiveCleanSheets >= 5)
		{
			AchievementAchieved(Achievement.type.TightAtTheBack);
		}

		//check consecutive wins achieved
		if (gameData.clubData.consecutiveWin >= 5)
		{
			// Example: consecutiveWin 12 grants WinningStreak and Unbeatable but not Invincible.
			AchievementAchieved(Achievement.type.WinningStreak);
			if (gameData.clubData.consecutiveWin >= 10)
			{
				AchievementAchieved(Achievement.type.Unbeatable);
				if (gameData.clubData.consecutiveWin >= 20)
				{						
					AchievementAchieved(Achievement.type.Invincible);
				}
			}
		}
	}

	/// <summary>
	/// Spawns a flying-ball prefab under the arena template with worldPositionStays false, so it
	/// takes its layout from that parent. The caller keeps it and destroys it.
	/// </summary>
	GameObject GoalPackAnimation()
	{
		MenuPrefabController mpc = GameObject.Find("SceneManager").GetComponent<MenuPrefabController>();
		GameObject newball = Instantiate(mpc.ballFlying, GameObject.Find("ArenaImageTemplate").transform, false);
		Animator myAnim = newball.transform.Find("Ball-Animation").GetComponent<Animator>();
		
		GameObject arenaBg = GameObject.Find("ArenaImageTemplate");
		
		return newball;
	}

	/// <summary>
	/// Shows a cash change from startCash to balance. It plays the sound, counts the top-bar text
	/// up over 2 seconds, spawns cash particles sized by the difference, grants savings
	/// achievements and rechecks upgradable players. Example: startCash 9,800 and balance 10,020
	/// give newCash 220, which is 50 or more, so the prefab keeps its emission rate; the call also
	/// grants Saver.
	/// </summary>
	public void UpdateCashBalanceFeedback(int startCash, int balance, GameObject eventSource = null)
	{
		if (eventSource != null)
		{
			// With a null eventSource the EventFirer from an earlier call stays in place.
			EventFirer = eventSource;
		}
		PlayClip(mac.CashBuy, false);
		Util.updateIntTextAnimation(startCash, balance, 2f, GameObject.Find("TopBarCashText"));
		// The formatted final balance is written directly, alongside starting the 2-second count
		// animation.
		GameObject.Find("TopBarCashText").GetComponent<Text>().text = Util.NumberFormatter(balance);
		
		// The flying cash is parented to the cash icon inside the cloned top bar, found by its
		// TopBar2(Clone) name.
		Transform cashToastTransform = GameObject.Find("TopBar2(Clone)").transform.Find("TopBarLayer1").Find("TopBarCashImage").transform;
		int newCash = (balance - startCash);
	
		MenuPrefabController mpc = GameObject.Find("SceneManager").GetComponent<MenuPrefabController>();
		GameObject newCashFlying = Instantiate(mpc.cashFlying, cashToastTransform, false);
		
		ShowCashFlying(newCash, newCashFlying, eventSource);
		
		//check amount of cash achievements
		if (balance >= 10000)
		{
			// These tests use the new balance, not the amount gained, so every update at or above
			// 10,000 reaches them.
			AchievementAchieved(Achievement.type.Saver);
			if (balance >= 50000)
			{
				AchievementAchieved(Achievement.type.SuperSaver);
				if (balance >= 100000)
				{
					AchievementAchieved(Achievement.type.Hoarder);
				}
			}
		}
		
        // Rechecks the squad's players against the current data after each cash change.
        CheckForUpgradablePlayers(this.gameData.playerData);
    }

	/// <summary>
	/// Tunes and places a cash particle object that has already been spawned. Amounts under 50 set
	/// the emission so about the amount plus an eighth of particles come out; larger amounts keep
	/// the prefab's rate. Placement, in order of preference: the source's CashTextToast, which also
	/// shows "+amount", then the source itself, then the screen centre.
	/// </summary>
	public void ShowCashFlying(int cashAmount, GameObject cashFlyingObject, GameObject sourceObject)
	{
		//count particles to set intensity
		if (cashAmount < 50)
		{
			ParticleSystem ps = cashFlyingObject.GetComponent<ParticleSystem>();
			SetParticleEmission(ps, cashAmount);
		}

		if(sourceObject != null)
		{
			//update cash toast for cash reward
			Transform toastTransform = sourceObject.transform.Find("CashTextToast");
			
			if (toastTransform)
			{
				toastTransform.GetComponent<Text>().text = "+" + cashAmount;
				GameObject toastobject = toastTransform.gameObject;
				toastobject.GetComponent<Toast>().ShowSelf();
				cashFlyingObject.transform.position = toastobject.transform.position;
			}
			else
			{
				//if no toast found (for bulk building collects) set to source transform (e.g. , facility transform)
				cashFlyingObject.transform.position = sourceObject.transform.position;
			}
		}
		else{	//for level up
			// Screen.width / 2 is integer division before conversion, so on a 1081-pixel-wide
			// screen x is 540.
			cashFlyingObject.transform.position = new Vector3(Screen.width / 2, Screen.height / 2, 0);
		}
	}

	/// <summary>
	/// Uses the same emission rule as ShowCashFlying but does no toast lookup: trophies start at
	/// the source object or, if there is none, at the screen centre.
	/// </summary>
	public void ShowTrophyFlying(int cashAmount, GameObject trophyFlyingObject, GameObject sourceObject)
	{
		//count particles to set intensity
		if (cashAmount < 50)
		{
			ParticleSystem ps = trophyFlyingObject.GetComponent<ParticleSystem>();
			SetParticleEmission(ps, cashAmount);
		}

		if(sourceObject != null)
		{
			trophyFlyingObject.transform.position = sourceObject.transform.position;
		}
		else{	//for level up
			trophyFlyingObject.transform.position = new Vector3(Screen.width / 2, Screen.height / 2, 0);
		}
	}

	/// <summary>
	/// Counts the coin text from balance-newCredits up to balance, so callers pass the balance
	/// after the gain. Example: balance 120 and newCredits 20 count from 100 to 120 over 2 seconds.
	/// With the default newCredits 0 the counter stays put, and SetParticleEmission is still called
	/// with 0.
	/// </summary>
	public void UpdateCreditsBalanceFeedback(int balance, int newCredits = 0, GameObject eventSource = null)
	{
		PlayClip(mac.CoinsBuy, false);
		Util.updateIntTextAnimationCoins(balance-newCredits, balance, 2f, GameObject.Find("TopBarCoinsText"));
		
		MenuPrefabController mpc = GameObject.Find("SceneManager").GetComponent<MenuPrefabController>();
		// Unlike the cash path, the top bar comes from the MenuPrefabController dictionary rather
		// than a scene search.
		Transform toastTransform = mpc.GetFromDictionary("topBar").transform.Find("TopBarLayer1").Find("TopBarCoinImage").transform;
		GameObject newCoinsFlying = Instantiate(mpc.coinsFlying, toastTransform, false);
		
		//count particles to set intensity
		if (newCredits < 50)
		{
			ParticleSystem ps = newCoinsFlying.GetComponent<ParticleSystem>();
			SetParticleEmission(ps, newCredits);
		}
		
		//update coins toast for credits reward
		if(eventSource != null)
		{
			// Position is overwritten in order: the event source, then
			// RewardsPanel/CreditsTextToast, then a direct CreditsTextToast child, so the last one
			// found wins.
			EventFirer = eventSource;
			newCoinsFlying.transform.position = EventFirer.transform.position;
		}
		else{	//for level up
			newCoinsFlying.transform.position = new Vector3(Screen.width / 2, Screen.height / 2, 0);
		}
		
		if(eventSource != null)
		{
			Transform rewardsPanelTransform = eventSource.transform.Find("RewardsPanel");
			if (rewardsPanelTransform)
			{
				Transform coinsToastTransform = rewardsPanelTransform.Find("CreditsTextToast");
				// Requires every RewardsPanel to hold a CreditsTextToast, because this Find result
				// is used without a check. The toast's text is not set here; only ShowSelf is
				// called.
				GameObject coinsToastobject = coinsToastTransform.gameObject;
				coinsToastobject.GetComponent<Toast>().ShowSelf();
				newCoinsFlying.transform.position = coinsToastobject.transform.position;
			}
			
			Transform toastTransformDirect = eventSource.transform.Find("CreditsTextToast");
			if (toastTransformDirect)
			{
				GameObject toastobject = toastTransformDirect.gameObject;
				toastobject.GetComponent<Toast>().ShowSelf();
				newCoinsFlying.transform.position = toastobject.transform.position;
			}
		}
    }
	
	/// <summary>
	/// Sets the rate so one cycle emits about particleCount plus an eighth: count / duration, then
	/// plus one eighth. Example: 40 particles with a 2-second duration gives 20, then 22.5 per
	/// second, about 45 particles. Dividing the int by the float duration gives a float, so nothing
	/// is truncated.
	/// </summary>
	private void SetParticleEmission(ParticleSystem ps, int particleCount)
	{
		//set emission
		ParticleSystem.MinMaxCurve rate = new ParticleSystem.MinMaxCurve();
		rate.constantMax = particleCount / ps.duration;
		rate.constantMax += (rate.constantMax / 8);
		
		// EmissionModule is a struct, but it acts as a handle onto the particle system, so
		// assigning through this local copy changes the system itself.
		ParticleSystem.EmissionModule emission = ps.emission;
		emission.rate = rate;
	}

	/// <summary>
	/// Handles at most one level-up per call. If points reach the XP needed at the current level,
	/// the level goes up and the surplus is carried. Example: 1,250 points with 1,000 needed shows
	/// the next level with 250; 2,500 would still rise by only one level and show 1,500. The bar
	/// transition runs over 5 seconds.
	/// </summary>
	public void UpdateLevelPointsFeedback(int points, int newPoints, GameObject eventSource = null)
	{
		if (eventSource != null)
		{
			EventFirer = eventSource;
		}
		
		int totalPointsNeeded = Util.GetNextManagerLevelXP(gameData.clubData.level);
		
		if (points >= totalPointsNeeded)
		{
			// Only gameData.clubData.level changes here; points is a local copy, so
			// clubData.managerPoints keeps its value.
			gameData.clubData.level++;
			points -= totalPointsNeeded;
		}
		
		PlayClip(mac.Upgrade_03, false);
        GameObject.Find("TopBarLevelPanel").GetComponent<ManagerPointsController>().StartManagerPointsTransition(points, gameData.clubData.level, 5f);
		
		MenuPrefabController mpc = GameObject.Find("SceneManager").GetComponent<MenuPrefabController>();
		GameObject newMPIconFlying = Instantiate(mpc.ManagerLevelBillboard, mpc.GetFromDictionary("topBar").transform.Find("TopBarLayer1").Find("TopBarLevelButtonImage").transform, false);
		
		// Requires EventFirer to have been set by this call or an earlier feedback method. With a
		// null eventSource the icon starts from that earlier source.
		newMPIconFlying.transform.position = EventFirer.transform.position;
		
		//count particles to set intensity
		if (newPoints < 50)
		{
			ParticleSystem ps = newMPIconFlying.GetComponent<ParticleSystem>();
			SetParticleEmission(ps, newPoints);
		}
		
		//get object for toast if source is from modal
		if(eventSource != null)
		{
			Transform rewardsPanelTransform = eventSource.transform.Find("RewardsPanel");
			if (rewardsPanelTransform)
			{
				// Both toast lookups can match; the direct MPTextToast lookup runs last, so its
				// position wins.
				Transform mpToastTransform = rewardsPanelTransform.Find("LevelTextToast");
				if (mpToastTransform)
				{
					GameObject mpToastobject = mpToastTransform.gameObject;
					mpToastobject.GetComponent<Text>().color = Util.HexToColour("FFFFFF00");
					mpToastobject.GetComponent<Toast>().ShowSelf();
					newMPIconFlying.transform.position = mpToastobject.transform.position;
				}
			}
			
			Transform mpToastTransformDirect = eventSource.transform.Find("MPTextToast");
			if (mpToastTransformDirect)
			{
				GameObject mpToastobject = mpToastTransformDirect.gameObject;
				mpToastobject.GetComponent<Text>().color = Util.HexToColour("FFFFFF00");
				mpToastobject.GetComponent<Toast>().ShowSelf();
				newMPIconFlying.transform.position = mpToastobject.transform.position;
			}
		}
	}

	/// <summary>
	/// Downloads an image with the WWW class and, only when there is no error, builds a sprite
	/// covering the whole texture with a centred pivot. The sprite is set on the club's
	/// CardTemplate-Club image, and a failed download changes nothing.
	/// </summary>
	IEnumerator updateClubImage(string url, GameObject club){
		WWW www = new WWW(url);
		yield return www;
		
		if (www.error == null)
		{
			Texture2D tex = new Texture2D (0,0);
			// LoadImageIntoTexture resizes the texture to the downloaded image, so tex.width and
			// tex.height below are the image's size.
			www.LoadImageIntoTexture(tex);
			Sprite sprite = Sprite.Create(tex, new Rect(new Vector2(0,0),new Vector2(tex.width,tex.height)), new Vector2(0.5f,0.5f));
			
			Transform otherClubTransform = club.transform.Find("CardTemplate-Club");
			otherClubTransform.GetComponent<Image>().sprite = sprite;
		}
  	}

	/// <summary>
	/// Opens a full-canvas copy of the player upgrade screen from the given player's stats and
	/// posts an upgrade request for that player, whose reply goes to PlayerUpgradeCallback. Unlike
	/// DrawPlayerUpgradeScreen, it leaves tutorial state, swipe, upgradePlayerId and
	/// managerPointsBefore untouched.
	/// </summary>
	public void DrawPowerCardUpgradeScreen(PlayerData playerData)
	{
		RectTransform canvasTransform = (RectTransform)GameObject.Find("OverlayCanvas").transform;
		
		upgradeScreen = Instantiate(playerUpgradeScreen, canvasTransform, false);
		upgradeScreen.transform.name = "PowerCardUpgradeScreen";	//instantiation clones names, so need to revert these here
		// Sized to the canvas rect and anchored at 0,0 so it covers the whole overlay at any
		// resolution.
		upgradeScreen.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(canvasTransform.rect.width, canvasTransform.rect.height);
		upgradeScreen.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
		
		int [] playerAttributeValues = PlayerAttributes.Instance().getGroupedPlayerAttributes(playerData);

		upgradeScreen.GetComponent<PlayerUpgradeScreen>().DrawUpgradeStart(playerData.playerDataID, GameObject.Find("GameManager").GetComponent<GameManager>().getPlayerName(playerData.playerDataID,string.Empty), playerData.level, playerData.levelProgress, playerData.rating, playerData.playerPhotoFilename, playerData.positionID, playerAttributeValues);
		
		// Each request adds its own AjaxRequest component to this GameObject rather than reusing
		// an existing one.
		AjaxRequest ajax = gameObject.AddComponent<AjaxRequest>();
		
		Dictionary<string,string> post = new Dictionary<string,string>();
		// either the server gives these values to us, or we give them to the server
		post.Add("postaction", "upgradeplayer");
		post.Add("pid", playerData.playerDataID.ToString());
		
		ajax.Post(post, PlayerUpgradeCallback);
	}

	/// <summary>
	/// Opens the upgrade screen and sends the upgrade request in one step. Swipe is turned off
	/// first and is turned back on only by ReturnFromPlayerUpgrade. If the tutorial is running,
	/// opening this screen ends it: the hand flags are cleared, the pack, squad and player hands
	/// are hidden, and the PlayMatch button with its two hands is shown.
	/// </summary>
	public void DrawPlayerUpgradeScreen(PlayerData playerData)
	{
		GameObject.Find("TouchInput").GetComponent<MobileInput>().SetSwipeState(false);
		if(tutorialMode)
		{
			tutorialHandSquad = false;
			tutorialHandPlayer = false;
			tutorialHandPlayerPopup = false;

			tutorialMode = false;

			GameObject.Find("MainScreen").transform.Find("TutorialHand-Pack").gameObject.SetActive(false);
			GameObject.Find("MainScreen").transform.Find("TutorialHand-Squad").gameObject.SetActive(false);
			GameObject.Find("SquadScreen").transform.Find("ScrollView").Find("Viewport").Find("Content").Find("Parent-TutorialHand-Player").Find("TutorialHand-Player").gameObject.SetActive(false);
			
			GameObject.Find("MainScreen").transform.Find("Panel").Find("PlayMatch").gameObject.SetActive(true);
			GameObject.Find("SquadScreen").transform.Find("TutorialHand-PlayMatch-Menu").gameObject.SetActive(true);
			GameObject.Find("MainScreen").transform.Find("TutorialHand-PlayMatch").gameObject.SetActive(true);
		}

		RectTransform canvasTransform = (RectTransform)GameObject.Find("OverlayCanvas").transform;
		
		upgradeScreen = Instantiate(playerUpgradeScreen, canvasTransform, false);
		upgradeScreen.transform.name = "PlayerUpgradeScreen";	//instantiation clones names, so need to revert these here
		upgradeScreen.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(canvasTransform.rect.width, canvasTransform.rect.height);
		upgradeScreen.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
		
		int [] playerAttributeValues = PlayerAttributes.Instance().getGroupedPlayerAttributes(playerData);

		upgradeScreen.GetComponent<PlayerUpgradeScreen>().DrawUpgradeStart(playerData.playerDataID, GameObject.Find("GameManager").GetComponent<GameManager>().getPlayerName(playerData.playerDataID,string.Empty), playerData.level, playerData.levelProgress, playerData.rating, playerData.playerPhotoFilename, playerData.positionID, playerAttributeValues);
		
		// ReturnFromPlayerUpgrade replaces this value with its own argument before reading it.
		upgradePlayerId = playerData.playerDataID;
		
		//get managerPointsBefore
		managerPointsBefore = gameData.clubData.managerPoints;
		
		AjaxRequest ajax = gameObject.AddComponent<AjaxRequest>();
		
		Dictionary<string,string> post = new Dictionary<string,string>();
		// either the server gives these values to us, or we give them to the server
		post.Add("postaction", "upgradeplayer");
		post.Add("pid", playerData.playerDataID.ToString());
		
		ajax.Post(post, PlayerUpgradeCallback);
	}
	
	/// <summary>
	/// Sends the upgrade request without drawing a screen. playerUpgradeRequestWaiting stays true
	/// until PlayerUpgradeCallback clears it. The id is stored on the UpgradePlayer component, and
	/// the callback reads it back on success.
	/// </summary>
	public void MakePlayerUpgradeRequest(PlayerData playerData)
	{
		playerUpgradeRequestWaiting = true;
		GetComponent<UpgradePlayer>().SetUpgradingPlayerID(playerData.playerDataID);
		
		AjaxRequest ajax = gameObject.AddComponent<AjaxRequest>();
		
		Dictionary<string,string> post = new Dictionary<string,string>();
		// either the server gives these values to us, or we give them to the server
		post.Add("postaction", "upgradeplayer");
		post.Add("pid", playerData.playerDataID.ToString());
		
		ajax.Post(post, PlayerUpgradeCallback);
	}
	
	/// <summary>
	/// Power card ids start at 1 while the level and levelProgress arrays start at 0, hence groupID
	/// = id - 1; id 3 reads index 2, and id 0 would index -1 and throw. No request is sent here.
	/// </summary>
	public void DrawPowerCardUpgradeScreen(int powerCardDataID)
	{
		//get canvas width and height
		RectTransform canvasTransform = (RectTransform)GameObject.Find("OverlayCanvas").transform;
		
		upgradeScreen = Instantiate(playerUpgradeScreen, canvasTransform, false);
		upgradeScreen.transform.name = "PowerCardUpgradeScreen";	//instantiation clones names, so need to revert these here
		
		//no background scaling for modals
		
		upgradeScreen.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(canvasTransform.rect.width, canvasTransform.rect.height);
		upgradeScreen.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
		
		int groupID = powerCardDataID - 1;
		int cardLevel = this.gameData.powercardData.level[groupID];
		int levelProgress = this.gameData.powercardData.levelProgress[groupID];

		upgradeScreen.GetComponent<PowerCardUpgradeScreen>().DrawUpgradeStart(powerCardDataID, cardLevel, levelProgress);
	}

	/// <summary>
	/// Parses the JSON reply four times and takes clubData, playerData, playerDataIDs and success
	/// from it; other gameData fields such as transferData and tacticsData keep their values. These
	/// four are assigned even when success is not 1. On success the squad objects are rebuilt, the
	/// squad and transfer lists are redrawn, the clan XP message and cash text are refreshed, and
	/// the upgrade is logged.
	/// </summary>
	public void PlayerUpgradeCallback(UnityEngine.Networking.UnityWebRequest response)
	{
		// Cleared before parsing, so the waiting flag is already off even if the reply fails to
		// parse.
		playerUpgradeRequestWaiting = false;
		
		string responseString = response.downloadHandler.text;
		
		gameData.clubData = JsonUtility.FromJson<GameData>(responseString).clubData;
		
		gameData.playerData = JsonUtility.FromJson<GameData>(responseString).playerData;
		gameData.playerDataIDs = JsonUtility.FromJson<GameData>(responseString).playerDataIDs;
		gameData.success = JsonUtility.FromJson<GameData>(responseString).success;
		
		int playerID=0;
		
		if (gameData.success == 1)
		{
			// The id comes from the UpgradePlayer component, not from the reply.
			playerID = GetComponent<UpgradePlayer>().GetUpgradingPlayerID();
			// The spawned list is synced to the new playerData first; then all player objects are
			// enabled and the upgraded one re-added before the squad is redrawn.
			syncSquadSpawnedList();
			toggleAllPlayerObjects(true);
			addPlayerToSpawnedArray(playerID, false);
			redrawSquadScreen(true);
			drawTransferList(gameData.transferData);
			
			GameObject.Find("Clan").GetComponent<Clan>().updateDonationMessageXP(playerID, 0, 0);
			
			GameObject.Find("TopBarCashText").GetComponent<Text>().text = Util.NumberFormatter(gameData.clubData.cash);

			// Reported as a Unity Analytics custom event and again to a second tracker below, both
			// keyed by PlayerDataId.
			Analytics.CustomEvent("PlayerUpgrade", new Dictionary<string, object>
			{
			  { "PlayerDataId", playerID }
			});

			// appsflyer event tracking
			var playerEvent = new Dictionary<string, string>();
			playerEvent.Add("PlayerDataId",playerID.ToString());
			AppsFlyer.trackRichEvent("PlayerUpgrade", playerEvent);
		}
	}

	/// <summary>
	/// Closes the upgrade screen and turns swipe back on. If the last reply succeeded and the id is
	/// non-zero, it also plays the reward on that player's card: a manager points toast and
	/// feedback, then achievements by card tier and level. The default id 0 only closes the screen.
	/// </summary>
	public void ReturnFromPlayerUpgrade(int playerID=0)
	{
		this.upgradePlayerId = playerID;
        GameObject.Find("TouchInput").GetComponent<MobileInput>().SetSwipeState(true);
		Destroy(upgradeScreen);
		
		if (gameData.success == 1 && upgradePlayerId != 0)
		{
			//show upgraded effect
			GameObject playerEffectsParent;
			// Lineup cards are named tactics<id> and the rest squad<id>; for example, id 57 in the
			// lineup finds tactics57.
			if (System.Array.IndexOf(gameData.tacticsData.lineup, upgradePlayerId) > -1)
			{
				playerEffectsParent = GameObject.Find("tactics" + upgradePlayerId.ToString());
			}
			else
			{
				playerEffectsParent = GameObject.Find("squad" + upgradePlayerId.ToString());
			}
			
			// XP gained is looked up with the card's level minus one and its rating.
			int newMgrPoints = PlayerFunctions.GetLevelUpgradeXPGained(playerEffectsParent.transform.GetComponent<PlayerCard>().PlayerData.level - 1, playerEffectsParent.transform.GetComponent<PlayerCard>().PlayerData.rating);

			//toast update
			playerEffectsParent.transform.Find("MPTextToast").GetComponent<Text>().text = "+" + newMgrPoints.ToString();
			
			// The club's stored managerPoints is passed as the total. The card becomes EventFirer,
			// so the flying icon starts from it.
			UpdateLevelPointsFeedback(gameData.clubData.managerPoints, newMgrPoints, playerEffectsParent);
			
			//award achievements
			//merged player
			int playerCardType= PlayerFunctions.GetPlayerCardType(playerEffectsParent.transform.GetComponent<PlayerCard>().PlayerData.rating, "N");
			if (playerCardType == (int)Constant.Card.Bronze)
			{
				//player card
				if (playerEffectsParent.transform.GetComponent<PlayerCard>().PlayerData.level == 3)
				{
					AchievementAchieved(Achievement.type.SquadPlayerGood);
				}
				else if (playerEffectsParent.transform.GetComponent<PlayerCard>().PlayerData.level == 6)
				{
					AchievementAchieved(Achievement.type.ProfessionalPlayerGood);
				}
				else if (playerEffectsParent.transform.GetComponent<PlayerCard>().PlayerData.level == 10)
				{
					AchievementAchieved(Achievement.type.VeteranPlayerGood);
				}
				
			} else if (playerCardType == (int)Constant.Card.Silver)
			{
				//super pc
				if (playerEffectsParent.transform.GetComponent<PlayerCard>().PlayerData.level == 3)
				{
					AchievementAchieved(Achievement.type.SquadPlayerSuperb);
				}
				else if (playerEffectsParent.transform.GetComponent<PlayerCard>().PlayerData.level == 6)
				{
					AchievementAchieved(Achievement.type.ProfessionalPlayerSuperb);
				}
				else if (playerEffectsParent.transform.GetComponent<PlayerCard>().PlayerData.level == 8)
				{
					AchievementAchieved(Achievement.type.VeteranPlayerSuperb);
				}
				
			} else if (playerCardType == (int)Constant.Card.Gold)
			{
				//elite pc
				if (playerEffectsParent.transform.GetComponent<PlayerCard>().PlayerData.level == 3)
				{
					AchievementAchieved(Achievement.type.SquadPlayerElite);
				}
				else if (playerEffectsParent.transform.GetComponent<PlayerCard>().PlayerData.level == 4)
				{
					AchievementAchieved(Achievement.type.ProfessionalPlayerElite);
				}
				else if (playerEffectsParent.transform.GetComponent<PlayerCard>().PlayerData.level == 5)
				{
					AchievementAchieved(Achievement.type.VeteranPlayerElite);
				}
				
			}
		}
	}
	
	/// <summary>
	/// Finds the overlay by the name DrawLoadingActionScreen gives it and does nothing if none is
	/// found. GameObject.Find returns a single active object, so each call removes at most one
	/// overlay.
	/// </summary>
	public void RemoveLoadingActionScreen()
	{
		GameObject loadingActionScreen = GameObject.Find("LoadingActionScreen");
		
		if (loadingActionScreen != null)
		{
			Destroy(loadingActionScreen);
		}
	}

	/// <summary>
	/// Spawns the loading overlay with text from Util.GetLoadingText and renames it so
	/// RemoveLoadingActionScreen can find it. A second call creates a second overlay, and
	/// loadingScreen then refers to the newer one.
	/// </summary>
	public void DrawLoadingActionScreen()
	{
		RectTransform canvasTransform = (RectTransform)GameObject.Find("OverlayCanvas").transform;
		loadingScreen = Instantiate(loadingActionScreen, canvasTransform, false);
		
		loadingScreen.transform.Find("Panel").Find("LoadingPanel").Find("LoadingText").GetComponent<Text>().text = Util.GetLoadingText();
		
		//no background scaling for modals

		
		loadingScreen.transform.name = "LoadingActionScreen";	//instantiation clones names, so need to revert these here
		loadingScreen.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(canvasTransform.rect.width, canvasTransform.rect.height);
		loadingScreen.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
	}
	
	/// <summary>
	/// Shows the level-up form of the manager screen from startLevel and turns off swipe. The
	/// BackgroundManager sprite is enabled only when is19by8ResolutionDevice is true.
	/// </summary>
	public void DrawManagerLevelUpScreen(int startLevel)
	{
		RectTransform canvasTransform = (RectTransform)GameObject.Find("OverlayCanvas").transform;
		
		levelUpScreen = Instantiate(managerLevelUpScreen, canvasTransform, false);
		levelUpScreen.GetComponent<ManagerLevelUpScreen>().DrawLevelUpScreen(startLevel);
		
		levelUpScreen.transform.name = "ManagerLevelUpScreen";	//instantiation clones names, so need to revert these here
		levelUpScreen.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(canvasTransform.rect.width, canvasTransform.rect.height);
		levelUpScreen.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
		//disable swipe
		GameObject.Find("TouchInput").GetComponent<MobileInput>().SetSwipeState(false);
		
		//resize manager background for aspect ratios
		if (is19by8ResolutionDevice)
		{
			SpriteRenderer backgroundSprite =  levelUpScreen.transform.Find("BackgroundManager").GetComponent<SpriteRenderer>();
	   		backgroundSprite.enabled = true;
		}
	}
	
	/// <summary>
	/// Same setup as DrawManagerLevelUpScreen but draws through DrawScreen. Both write to
	/// levelUpScreen, so opening one while the other is open replaces the stored reference.
	/// </summary>
	public void DrawManagerScreen(int startLevel)
	{
		RectTransform canvasTransform = (RectTransform)GameObject.Find("OverlayCanvas").transform;
		
		levelUpScreen = Instantiate(managerLevelUpScreen, canvasTransform, false);
		levelUpScreen.GetComponent<ManagerLevelUpScreen>().DrawScreen(startLevel);
		
		levelUpScreen.transform.name = "ManagerLevelUpScreen";	//instantiation clones names, so need to revert these here
		levelUpScreen.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(canvasTransform.rect.width, canvasTransform.rect.height);
		levelUpScreen.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
		//disable swipe
		GameObject.Find("TouchInput").GetComponent<MobileInput>().SetSwipeState(false);
		
		//resize manager background for aspect ratios
		if (is19by8ResolutionDevice)
		{
			SpriteRenderer backgroundSprite =  levelUpScreen.transform.Find("BackgroundManager").GetComponent<SpriteRenderer>();
	   		backgroundSprite.enabled = true;
		}
	}

	/// <summary>
	/// Posts a sellplayer request for the id; ReleasePlayerCallback handles the reply.
	/// </summary>
	public void ReleasePlayer(int playerDataID)
	{
		//get json data for status
		AjaxRequest ajax = gameObject.AddComponent<AjaxRequest>();
		
		Dictionary<string,string> post = new Dictionary<string,string>();
		// either the server gives these values to us, or we give them to the server
		post.Add("postaction", "sellplayer");
		post.Add("pid", playerDataID.ToString());
		
		ajax.Post(post, ReleasePlayerCallback);
	}
	
	/// <summary>
	/// Hides the shop cards and sets getTransferNewData before requesting a fresh list;
	/// fillTransferData clears the flag when the reply arrives.
	/// </summary>
	public void getNewTransferData()
	{
		ResetShopCardsToHidden();
		getTransferNewData = true;
		
		//get json data for status
		AjaxRequest ajax = gameObject.AddComponent<AjaxRequest>();
		
		Dictionary<string,string> post = new Dictionary<string,string>();
		// either the server gives these values to us, or we give them to the server
		post.Add("postaction", "getTransferList");
		
		ajax.Post(post, fillTransferData);
	}
	
	/// <summary>
	/// Replaces the transfer data with the reply's PlayerData array, redraws the list, and turns
	/// the shop cards over only while screen -2 is current. Requires at least one entry, because
	/// the timer is read from index 0.
	/// </summary>
	public void fillTransferData(UnityEngine.Networking.UnityWebRequest response)
	{
		string responseString = response.downloadHandler.text;
		PlayerDataArray newTransfer = JsonUtility.FromJson<PlayerDataArray>(responseString);
		gameData.transferData = newTransfer.PlayerData;
		
		TransferTimer = gameData.transferData[0].TransferTime;
		drawTransferList(gameData.transferData);
		
		//update shop screen with new cards
		if (GameObject.Find("ScreenScroller").GetComponent<ScreenController>().currentScreen == -2)
		{
			TurnShopPlayerCards();
		}
		
		// Both flags are set only after the new list is drawn, so the transfer timer restarts on
		// the fresh data.
		getTransferNewData = false;
		transferTimerStart = true;
	}
	
	/// <summary>
	/// Replaces all of gameData with the reply, unlike PlayerUpgradeCallback, which copies four
	/// fields. A positive success value is also the released player's id; for example, 42 destroys
	/// squad42 and tactics42 before the squad is redrawn.
	/// </summary>
	public void ReleasePlayerCallback(UnityEngine.Networking.UnityWebRequest response)
	{
		string responseString = response.downloadHandler.text;
		
		gameData = JsonUtility.FromJson<GameData>(responseString);
		
		if (gameData.success > 0)
		{
			int playerDataID = gameData.success;
			int dataIndex;
			
			syncSquadSpawnedList();
			dataIndex = Array.IndexOf(gameData.playerDataIDs, playerDataID);
			toggleAllPlayerObjects(true);
			
			string deletePlayer = "squad" + playerDataID.ToString();
			string deletePlayerTactics = "tactics" + playerDataID.ToString();
			
			Destroy(GameObject.Find(deletePlayer));
			Destroy(GameObject.Find(deletePlayerTactics));
			redrawSquadScreen(false);
			drawTransferList(gameData.transferData);
			GameObject.Find("TopBarCashText").GetComponent<Text>().text = Util.NumberFormatter(gameData.clubData.cash);
		}
	}
	
	/// <summary>
	/// Checks credits locally before posting. Clearing the buy button's listeners first means
	/// further taps on it do nothing. Without enough credits it only shows the translated
	/// no-credits modal.
	/// </summary>
	public void BuyKit(int kitID, int price)
	{
		if(gameData.clubData.credits >= price)
		{
			GameObject.Find("BuyKitButton").GetComponent<Button>().onClick.RemoveAllListeners();
			AjaxRequest ajax = gameObject.AddComponent<AjaxRequest>();
			
			Dictionary<string,string> post = new Dictionary<string,string>();
			post.Add("postaction","buyKit");
			post.Add("kitid",kitID.ToString());
			
			ajax.Post(post, BuyKitCallback);
		}
		else{
			string headerText = Translation.GetText("not-enough-credits");
			string messageText = Translation.GetText("youre-out-of-credits-message");
			string buttonText = Translation.GetText("string-continue");
			
			ModalController.Instance().showNoCreditsModal(headerText, messageText, buttonText);
		}
	}
}
