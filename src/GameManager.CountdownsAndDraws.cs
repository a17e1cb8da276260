using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public partial class GameManager : MonoBehaviour
{
	// Goals the goal-pack bar is sliding towards (see setGoalPackProgress).
	int goalPackBarGoals;

	/// <summary>
	/// Credits granted by each bundle, in creditBundleNames order. The backend grants the same
	/// amounts for buycredits.
	/// </summary>
	public int GetShopProductCreditsAmount(string productKey)
	{
		int[] creditAmounts = { 100, 550, 1200, 2500, 6500, 14000 };
		return creditAmounts[Array.IndexOf(creditBundleNames, productKey)];
	}

	/// <summary>
	/// After a data pack change every card is filled again from the new pack (names and portraits).
	/// </summary>
	public void recreateGameCanvas()
	{
		// drawSquadScreen spawns no squad cards without gameCanvas.
		if (spawnedPlayerCards != null)
		{
			foreach (GameObject card in spawnedTacticsCards)
			{
				card.GetComponent<PlayerCard>().FillPlayerCard(PlayerCardType.TacticsPlayer, false);
			}
			foreach (GameObject card in spawnedPlayerCards)
			{
				card.GetComponent<PlayerCard>().FillPlayerCard(PlayerCardType.SquadPlayer, false);
			}
			toggleSquadCardsStats(squadViewStats, true, -1);
		}
		drawTransferList(gameData.transferData);
		updateDPPlayerImages();
	}

	/// <summary>
	/// The bar slides from where it is to the new level; 20 goals fill it. UpdateGoalPackProgress
	/// moves it.
	/// </summary>
	public void setGoalPackProgress(int level)
	{
		startAmountGoals = Mathf.Lerp(startAmountGoals, goalPackBarGoals, goalPackBarProgress);
		goalPackBarGoals = Math.Min(level, 20);
		goalPackBarProgress = 0f;
		startTransistion = true;
	}

	public void UpdateGoalPackProgress()
	{
		if (!startTransistion)
		{
			return;
		}
		// Each slide takes half a second; the ball rides on the end of the bar.
		goalPackBarProgress += Time.deltaTime * 2f;
		startTransistion = goalPackBarProgress < 1f;
		float width = gpProgressBar.GetComponent<RectTransform>().rect.width * Mathf.Lerp(startAmountGoals, goalPackBarGoals, goalPackBarProgress) / 20f;
		RectTransform inner = gpProgressInner.GetComponent<RectTransform>();
		inner.sizeDelta = new Vector2(width, inner.sizeDelta.y);
		RectTransform ball = gpProgressBall.GetComponent<RectTransform>();
		ball.anchoredPosition = new Vector2(width, ball.anchoredPosition.y);
	}

	/// <summary>
	/// When the transfer list's time is up a new list is fetched; fillTransferData restarts the timer.
	/// </summary>
	public void updateTransferCountDown(int now)
	{
		if (TransferTimer <= now)
		{
			transferTimerStart = false;
			getNewTransferData();
			return;
		}
		drawCountDown(TransferTimerMinuteOutter, TransferTimerSecondsOutter, TransferTimer - now);
	}

	/// <summary>
	/// League goals count toward the goal pack (end-match panel, MatchStartAndEndScreens) while the
	/// goal pack collects goals and no league-pack countdown runs.
	/// </summary>
	public void updateLeaguePackCountDown(int now)
	{
		leaguePackCollect = leaguePackTimer <= now && goalPackState == GoalPackState.NeedMoreGoals;
		if (leaguePackPanelCollect != null)
		{
			leaguePackPanelCollect.SetActive(leaguePackCollect);
			leaguePackPanelCountdown.SetActive(!leaguePackCollect);
		}
	}

	/// <summary>
	/// Clan members may ask their clan for a player once the request timer has run out.
	/// </summary>
	public void updateRequestPlayerCountDown(int now)
	{
		if (gameData.clanData.clanID == 0)
		{
			return;
		}
		// Looked up once per menu scene; the timer starts from the loaded club data (same formula as
		// updatePackSlotData).
		if (RequestPanel == null)
		{
			requestPlayerTimer = gameData.clubData.playerRequestTime + (21600 + 3600);
			RequestPanel = GameObject.Find("GameCanvas/ScreenScroller/ClubsScreen").transform.Find("Club-InClubScreen/RequestPanel").gameObject;
			RequestClock = RequestPanel.transform.Find("RequestClock").gameObject;
			RequestTimerMinuteOutter = RequestClock.transform.Find("Request-Timer-Digital").gameObject;
			RequestTimerSecondsOutter = RequestClock.transform.Find("Request-Timer-Digital-seconds").gameObject;
			rpRequestButton = RequestPanel.transform.Find("RequestButton").gameObject;
			rpDisabledButton = RequestPanel.transform.Find("RequestButtonDisabled").gameObject;
			clubNotificationImage = GameObject.Find("OverlayCanvas/NavigationBarSlide/NavImageLayer/ClubImage").transform.Find("MsgNotificationImage").gameObject;
		}
		bool canRequest = requestPlayerTimer <= now;
		rpRequestButton.SetActive(canRequest);
		rpDisabledButton.SetActive(!canRequest);
		RequestClock.SetActive(!canRequest);
		if (!canRequest)
		{
			drawCountDown(RequestTimerMinuteOutter, RequestTimerSecondsOutter, requestPlayerTimer - now);
		}
		else if (!requestNotificationSet)
		{
			// The clubs-tab blip (shared with Clan's message blip) turns card-coloured.
			SpriteRenderer blip = clubNotificationImage.GetComponent<SpriteRenderer>();
			blip.sprite = BlipColourCard;
			blip.enabled = true;
		}
		requestNotificationSet = canRequest;
	}

	/// <summary>
	/// A free pack (pack level 1) opens 4 hours after the last one and a second is held from 8 hours;
	/// "next in" counts down to the next one due.
	/// </summary>
	public void updateFreePackCountDown(int now)
	{
		bool open = freePackTimer1 <= now;
		double next = open ? freePackTimer2 : freePackTimer1;
		bool counting = next > now;
		fpOpen.SetActive(open);
		fpNextIn.SetActive(counting);
		FreePackTimerMinuteOutter.SetActive(counting);
		FreePackTimerSecondsOutter.SetActive(counting);
		if (counting)
		{
			drawCountDown(FreePackTimerMinuteOutter, FreePackTimerSecondsOutter, next - now);
		}
		Button freePackButton = fpOpenButton.GetComponent<Button>();
		freePackButton.onClick.RemoveAllListeners();
		if (open)
		{
			freePackButton.onClick.AddListener(delegate { buyPack(1, 0, 0); });
		}
	}

	/// <summary>
	/// Held while the goal animation plays after a match.
	/// </summary>
	public void updateGoalPackCountDown(int now)
	{
		if (pauseGoalPackCountdown)
		{
			return;
		}
		drawGoalPackButton(now, false);
		if (goalPackState == GoalPackState.CountDown)
		{
			drawCountDown(goalPackTimerMinuteOutter, goalPackTimerSecondsOutter, goalPackTimer1 - now);
		}
	}

	public void updateslotPackCountDown(int now)
	{
		// At zero the slots are drawn again, which turns the unlocking pack into an open one.
		if (slotPackTimer1 <= now)
		{
			drawPackSlots(0);
			return;
		}
		drawCountDown(slotPackTimerMinuteOutter, slotPackTimerSecondsOutter, slotPackTimer1 - now);
		slotPackCreditAmount.GetComponent<Text>().text = SlotPackOpenCost().ToString();
	}

	/// <summary>
	/// Offers the Facebook connection on the main screen while none is stored (same test as the
	/// settings modal).
	/// </summary>
	public void DrawMainScreenFacebookButton()
	{
		long facebookID;
		bool connected = long.TryParse(PlayerPrefs.GetString("234asdf2143sadfb1", "0"), out facebookID) && facebookID != 0L;
		mainScreenFacebookBtn.SetActive(PlatformHasFriendsFunctionality && !connected);
		Button facebookButton = mainScreenFacebookBtn.GetComponent<Button>();
		facebookButton.onClick.RemoveAllListeners();
		facebookButton.onClick.AddListener(delegate { GameObject.Find("Settings").GetComponent<Settings>().FacebookConnectToggle(facebookButton); });
	}

	/// <summary>
	/// Counts the news items newer than the last one shown (pref written by hideSplashScreen) on the
	/// clubs tab blob.
	/// </summary>
	public void UpdateInfoBlob()
	{
		int lastInfoDate = PlayerPrefs.GetInt("ASDFLKJASFD2321-OasfsaINFO13sadf", 0);
		infoNotificationCount = gameData.infoData.Count(info => info.InfoDate > lastInfoDate);
		GameObject infoBlob = GameObject.Find("OverlayCanvas/NavigationBarSlide/NavImageLayer/ClubImage").transform.Find("InfoNotificationBlob").gameObject;
		infoBlob.SetActive(infoNotificationCount > 0);
		if (infoNotificationCount > 0)
		{
			infoBlob.GetComponentInChildren<Text>().text = infoNotificationCount.ToString();
		}
	}

	/// <summary>
	/// squadFilter is a position (0 shows all); redrawSquadScreen applies it.
	/// </summary>
	public void toggleSquadFilter(int squadFilter, bool redraw)
	{
		this.squadFilter = squadFilter;
		if (redraw)
		{
			redrawSquadScreen(false);
		}
	}

	/// <summary>
	/// The order is kept in the "squadOrder" pref, which drawInitialScreens reads back.
	/// </summary>
	public void toggleSquadOrder(int squadOrder, bool redraw)
	{
		this.squadOrder = squadOrder;
		PlayerPrefs.SetInt("squadOrder", squadOrder);
		if (redraw)
		{
			redrawSquadScreen(false);
		}
	}

	/// <summary>
	/// The stats view hides the cards' XP bar, and on lineup cards their level too (as
	/// addPlayerToSpawnedArray expects). cardIndex picks one squad card, -1 all of them.
	/// </summary>
	public void toggleSquadCardsStats(bool viewStats, bool includeTactics, int cardIndex)
	{
		squadViewStats = viewStats;
		for (int i = 0; i < spawnedPlayerCards.Count; i++)
		{
			if (cardIndex < 0 || i == cardIndex)
			{
				spawnedPlayerCards[i].transform.Find("CardTemplate-ProgressBar").gameObject.SetActive(!viewStats);
			}
		}
		if (includeTactics)
		{
			foreach (GameObject card in spawnedTacticsCards)
			{
				card.transform.Find("CardTemplate-Level").gameObject.SetActive(!viewStats);
				card.transform.Find("CardTemplate-ProgressBar").gameObject.SetActive(!viewStats);
			}
		}
	}

	/// <summary>
	/// Rebuilds the shop's player cards. Tapping one opens the player-shop modal, whose buttons buy
	/// the card or its XP (BuyPlayer).
	/// </summary>
	public void drawTransferList(PlayerData[] transferData)
	{
		Transform holder = GameObject.Find("GameCanvas/ScreenScroller").transform.Find("ShopScreen/PlayerCardsSection/PlayerCardsHolder");
		if (spawnedTransferCards != null)
		{
			foreach (GameObject oldCard in spawnedTransferCards)
			{
				Destroy(oldCard);
			}
		}
		spawnedTransferCards = new GameObject[transferData.Length];
		for (int i = 0; i < transferData.Length; i++)
		{
			PlayerData player = transferData[i];
			GameObject card = Instantiate(this.PlayerCard, holder, false);
			card.name = "transfer" + player.playerDataID;
			card.GetComponent<PlayerCard>().PlayerData = player;
			card.GetComponent<PlayerCard>().FillPlayerCard(PlayerCardType.SquadPlayer, false);
			// One row, 125 units apart, as the squad grid.
			RectTransform rect = card.GetComponent<RectTransform>();
			rect.anchoredPosition = new Vector2(125 * i + rect.rect.width / 2, -rect.rect.height / 2);
			Button cardButton = card.GetComponent<Button>();
			cardButton.onClick.RemoveAllListeners();
			cardButton.onClick.AddListener(delegate {
				GameObject shopModal = ModalController.Instance().displayModal(ModalController.Instance().playerShopModal, player.playerName);
				// BuyPlayerCallback finds the modal by this name.
				shopModal.name = "PlayerCardShopModal";
				shopModal.GetComponent<PlayerCard>().PlayerData = player;
				shopModal.GetComponent<PlayerCard>().FillPlayerCard(PlayerCardType.SquadPlayer, false);
				shopModal.transform.Find("BuyPlayer/Image").GetComponent<Button>().onClick.AddListener(delegate { BuyPlayer(player.playerDataID, false); });
				shopModal.transform.Find("BuyPlayerMulti/Image").GetComponent<Button>().onClick.AddListener(delegate { BuyPlayer(player.playerDataID, true); });
			});
			spawnedTransferCards[i] = card;
		}
	}

	/// <summary>
	/// Draws the four pack slots from clubData.slotN*. A slot pack unlocks one hour per pack level
	/// after its start date (slotNPackDate, 0 = not started), one slot at a time. slot is the slot
	/// a pack was just won into (its fly-in animation, "packAnimObj", stays until the next
	/// drawPackSlots(0)).
	/// </summary>
	public void drawPackSlots(int slot)
	{
		// After a match the slots wait for MatchRewardsAnimation, which clears the pause.
		if (pauseDrawPackSlots)
		{
			return;
		}
		if (slot == 0)
		{
			Destroy(GameObject.Find("packAnimObj"));
		}
		ClubData club = gameData.clubData;
		int[] dates = { club.slot1PackDate, club.slot2PackDate, club.slot3PackDate, club.slot4PackDate };
		int[] levels = { club.slot1PackLevel, club.slot2PackLevel, club.slot3PackLevel, club.slot4PackLevel };
		int[] arenas = { club.slot1PackArena, club.slot2PackArena, club.slot3PackArena, club.slot4PackArena };
		int now = (int)(DateTime.UtcNow - epochStart).TotalSeconds + serverTimeDifference;
		bool unlocking = false;
		for (int i = 0; i < 4; i++)
		{
			unlocking |= levels[i] > 0 && dates[i] > 0 && dates[i] + levels[i] * 3600 > now;
		}
		GameObject[] slotPrefabs = { packSlotLocked, packSlotUnlock, packSlotCountDown, packSlotOpen };
		if (packSlotPacks == null)
		{
			packSlotPacks = new GameObject[4];
		}
		slotPackStart = false;
		for (int i = 0; i < 4; i++)
		{
			Destroy(packSlotPacks[i]);
			packSlotPacks[i] = null;
			if (levels[i] == 0)
			{
				continue;
			}
			int packSlot = i + 1;
			int packLevel = levels[i];
			int unlockTime = dates[i] + packLevel * 3600;
			// 0 locked (another pack is unlocking), 1 ready to unlock, 2 unlocking, 3 ready to open.
			int state = dates[i] == 0 ? (unlocking ? 0 : 1) : (unlockTime > now ? 2 : 3);
			GameObject pack = Instantiate(slotPrefabs[state], GameObject.Find("GameCanvas/ScreenScroller/MainScreen/CardSlots/PackSlot" + packSlot).transform, false);
			packSlotPacks[i] = pack;
			pack.transform.Find("PackImage").GetComponent<PackImageController>().LoadPackImage(packLevel);
			pack.transform.Find("ArenaName").GetComponent<Text>().text = Util.GetArenaLevelName(arenas[i]);
			// While packstart waits for its reply the slot takes no taps and does not count down.
			if (slotPackPauseDisplay)
			{
				continue;
			}
			Button packButton = pack.GetComponent<Button>();
			if (state == 1)
			{
				packButton.onClick.AddListener(delegate { startPackSlot(packSlot); });
			}
			else if (state == 2)
			{
				slotPackTimer1 = unlockTime;
				slotPackTimerMinuteOutter = pack.transform.Find("PackSlot-Timer-Digital").gameObject;
				slotPackTimerSecondsOutter = pack.transform.Find("PackSlot-Timer-Digital-seconds").gameObject;
				slotPackCreditAmount = pack.transform.Find("PackSlot-CreditAmount").gameObject;
				slotPackStart = true;
				updateslotPackCountDown(now);
				// The unlocking pack's speed-up modal opens it at once for credits.
				packButton.onClick.AddListener(delegate { ModalController.Instance().ShowSlotPackModal(packLevel, packSlot, unlockTime); });
			}
			else if (state == 3)
			{
				packButton.onClick.AddListener(delegate { buyPack(packLevel, packSlot, 0); });
			}
		}
	}

	/// <summary>
	/// Shows the join page outside a clan and the clan's own page inside one: its name and its
	/// members by trophies, with a kick button on the others for the leader.
	/// </summary>
	public void DrawClanPage()
	{
		Transform clubsScreen = GameObject.Find("GameCanvas/ScreenScroller/ClubsScreen").transform;
		bool inClan = gameData.clanData.clanID > 0;
		clubsScreen.Find("Club-NotInClubScreen").gameObject.SetActive(!inClan);
		clubsScreen.Find("Club-InClubScreen").gameObject.SetActive(inClan);

		Button joinButton = clubsScreen.Find("Club-NotInClubScreen/JoinButton").GetComponent<Button>();
		joinButton.onClick.RemoveAllListeners();
		joinButton.onClick.AddListener(delegate { clan.JoinClan(); });

		Transform inClubScreen = clubsScreen.Find("Club-InClubScreen");
		inClubScreen.Find("ClanName").GetComponent<Text>().text = gameData.clanData.clanName;
		Transform membersPanel = inClubScreen.Find("MembersPanel");
		foreach (Transform oldRow in membersPanel)
		{
			Destroy(oldRow.gameObject);
		}
		foreach (ClanMember member in gameData.clanData.members)
		{
			GameObject row = Instantiate(ModalController.Instance().playerRow, membersPanel, false);
			row.name = "MemberRow" + member.customerID;
			row.transform.Find("Name").GetComponent<Text>().text = member.clubName;
			row.transform.Find("Value").GetComponent<Text>().text = member.gamePoints.ToString();
			GameObject kickButton = row.transform.Find("KickButton").gameObject;
			kickButton.SetActive(Clan.IsLeader() && !Clan.IsOwnClub(member));
			ClanMember kicked = member;
			kickButton.GetComponent<Button>().onClick.AddListener(delegate { ModalController.Instance().KickClanMember(kicked.customerID, kicked.clubName); });
		}
	}

	/// <summary>
	/// The challenge screen has a challenges tab and a tournaments tab; tournaments show first.
	/// drawTutorialScreens later replaces this layout during the tutorial.
	/// </summary>
	public void DrawChallengeScreen()
	{
		Transform challengeScreen = GameObject.Find("GameCanvas/ScreenScroller/ChallengeScreen").transform;
		challengesPanel = challengeScreen.Find("BottomPanel").gameObject;
		tournamentsPanel = challengeScreen.Find("Tournaments").gameObject;
		Transform tabsPanel = challengeScreen.Find("TabsPanel");
		tabsPanel.Find("ChallengesTab").GetComponent<Button>().onClick.AddListener(delegate { challengesPanel.SetActive(true); tournamentsPanel.SetActive(false); });
		tabsPanel.Find("TournamentsTab").GetComponent<Button>().onClick.AddListener(delegate { challengesPanel.SetActive(false); tournamentsPanel.SetActive(true); });
		challengesPanel.SetActive(false);
		tournamentsPanel.SetActive(true);
		Tournaments.instance.GetTournaments();
	}

	/// <summary>
	/// Marks the start of a special-offer cycle in the analytics.
	/// </summary>
	public void FireShopOfferShown()
	{
		Analytics.CustomEvent("ShopOfferShown");
	}

	public void HideShopSpecialOffer()
	{
		// Find sees active objects only, so an offer that is already hidden is left as it is.
		GameObject shopSpecialOffer = GameObject.Find("ShopSpecialOffer");
		if (shopSpecialOffer != null)
		{
			shopSpecialOffer.SetActive(false);
		}
	}

	/// <summary>
	/// Sets goalPackState: counting down (24 hours after a goal pack was opened), then collecting
	/// goals until 20 make the pack (pack level 2) open. wireButton adds the open listener.
	/// </summary>
	public void drawGoalPackButton(int nowUtc, bool wireButton)
	{
		if (nowUtc < goalPackTimer1)
		{
			goalPackState = GoalPackState.CountDown;
		}
		else if (gameData.clubData.goalPackLevel >= 20)
		{
			goalPackState = GoalPackState.Open;
		}
		else
		{
			goalPackState = GoalPackState.NeedMoreGoals;
		}
		bool countDown = goalPackState == GoalPackState.CountDown;
		gpOpen.SetActive(goalPackState == GoalPackState.Open);
		gpToOpenText.SetActive(goalPackState == GoalPackState.NeedMoreGoals);
		gpNextIn.SetActive(countDown);
		gpNextInText.SetActive(countDown);
		goalPackTimerMinuteOutter.SetActive(countDown);
		goalPackTimerSecondsOutter.SetActive(countDown);
		if (wireButton)
		{
			Button goalPackButton = gpOpenButton.GetComponent<Button>();
			goalPackButton.onClick.RemoveAllListeners();
			goalPackButton.onClick.AddListener(delegate {
				if (goalPackState == GoalPackState.Open)
				{
					buyPack(2, 0, 0);
				}
			});
		}
	}

	/// <summary>
	/// Reloads every card's portrait from the current data pack; lineup cards show the action image,
	/// as redrawSquadScreen does.
	/// </summary>
	public void updateDPPlayerImages()
	{
		foreach (GameObject card in spawnedTransferCards)
		{
			getPlayerImage(card.GetComponent<PlayerCard>().PlayerData.playerDataID, card.transform.Find("CardTemplate-Image").gameObject);
		}
		// drawSquadScreen spawns no squad cards without gameCanvas.
		if (spawnedPlayerCards == null)
		{
			return;
		}
		foreach (GameObject card in spawnedPlayerCards)
		{
			getPlayerImage(card.GetComponent<PlayerCard>().PlayerData.playerDataID, card.transform.Find("CardTemplate-Image").gameObject);
		}
		foreach (GameObject card in spawnedTacticsCards)
		{
			getPlayerImage(card.GetComponent<PlayerCard>().PlayerData.playerDataID, card.transform.Find("ImageHolder/CardTemplate-Image").gameObject, true);
		}
	}

	public void toggleAllPlayerObjects(bool show)
	{
		foreach (GameObject card in spawnedPlayerCards.Concat(spawnedTacticsCards))
		{
			card.SetActive(show);
		}
	}

	/// <summary>
	/// Matches the cards to the players by name ("tactics"/"squad" + ID) and rebuilds both lists in
	/// gameData.playerData order, split by the lineup, as redrawSquadScreen indexes them. Players
	/// without a card get one; cards of players no longer in the squad are destroyed.
	/// </summary>
	public void syncSquadSpawnedList()
	{
		List<GameObject> cards = spawnedTacticsCards.Concat(spawnedPlayerCards).Where(card => card != null).ToList();
		spawnedTacticsCards = new List<GameObject>();
		spawnedPlayerCards = new List<GameObject>();
		foreach (PlayerData player in gameData.playerData)
		{
			GameObject card = cards.Find(c => c.name == "tactics" + player.playerDataID || c.name == "squad" + player.playerDataID);
			if (card == null)
			{
				// A player who has no card yet (a pack closed before its cards were dealt) gets one.
				addPlayerToSpawnedArray(player.playerDataID, true);
			}
			else
			{
				cards.Remove(card);
				if (Array.IndexOf(gameData.tacticsData.lineup, player.playerDataID) >= 0)
				{
					spawnedTacticsCards.Add(card);
				}
				else
				{
					spawnedPlayerCards.Add(card);
				}
			}
		}
		cards.ForEach(card => Destroy(card));
	}

	/// <summary>
	/// Hides the shop's player cards while a new transfer list loads.
	/// </summary>
	public void ResetShopCardsToHidden()
	{
		shopCardsShown = false;
		foreach (GameObject card in spawnedTransferCards)
		{
			card.SetActive(false);
		}
	}

	public void TurnShopPlayerCards()
	{
		shopCardsShown = true;
		foreach (GameObject card in spawnedTransferCards)
		{
			card.SetActive(true);
		}
	}

	// Hours are counted in full (no days): "25:03" and ":07".
	void drawCountDown(GameObject hoursMinutes, GameObject seconds, double secondsLeft)
	{
		TimeSpan left = TimeSpan.FromSeconds(secondsLeft);
		hoursMinutes.GetComponent<Text>().text = ((int)left.TotalHours).ToString("00") + ":" + left.Minutes.ToString("00");
		seconds.GetComponent<Text>().text = ":" + left.Seconds.ToString("00");
	}

	// Opening the unlocking slot pack early costs a credit per started 10 whole minutes left, at
	// least one (as the speed-up modal counts).
	public int SlotPackOpenCost()
	{
		int now = (int)(DateTime.UtcNow - epochStart).TotalSeconds + serverTimeDifference;
		return Math.Max(1, (int)Math.Ceiling(Math.Floor((slotPackTimer1 - now) / 60) / 10));
	}
}
