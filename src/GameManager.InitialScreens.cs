using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

//This controls the logic interaction of whats going on on the main screen (Career screen)
public partial class GameManager : MonoBehaviour {

	//This is called on the scene controller draw main screen/intiail draw screens
	public void drawInitialScreens()
	{

		// This is cleared first and set back to true as the last step of this method.
		initialScreensDrawn = false;

		shopPricesDrawn = false;

		if(GameObject.Find("DisclaimerButton"))
		{
			// The disclaimer link is wired only when the button exists in the scene.
			GameObject.Find("DisclaimerButton").GetComponent<Button>().onClick.AddListener(delegate { Application.OpenURL("http://studio.example/disclaimer"); });
		}

		//We set what this mans here due to the loading screen issues that are around.
		UpdateSupportNotificationImage(GameObject.Find ("MainScreen/MainContents/UserInfo").transform);

		// Initiates all of the tooltip hints.
		setupToolTips();

		SetUpShopLinks();

		setupShopCreditAmounts();

		//Changes if there are any upgradeable players and creates messages
		CheckForUpgradablePlayers (gameData.playerData);
		GameObject.Find ("Multiplayer").GetComponent<PhotonMultiplayer>().HideTempInitScreen();

		// The menu's canvas is the scene's: back from a match the menu scene is a new one.
		gameCanvas = GameObject.Find("GameCanvas");

		//This is the audio controller, very simple play audion functions, gets called a lot
		audioPlayer = GameObject.Find("AudioPlayer");
		audioSource = audioPlayer.GetComponent<AudioSource>();
		// AudioPlayer must carry at least two AudioSource components. The second is taken by index
		// 1, and with fewer than two this throws.
		audioSource2 = audioPlayer.GetComponents<AudioSource>()[1];
		mac = audioPlayer.GetComponent<MatchAudioController>();

		//This is the buttons on the main screen
		//Hard coding these values, could be changed easily to values in the data.
		GameObject.Find("GameCanvas/ScreenScroller/MainScreen/Panel/CareerButton").GetComponentInChildren<Text>().text = Translation.GetText("string-play-match").ToUpper();
		GameObject.Find("GameCanvas/ScreenScroller/MainScreen/Panel/ComingsoonButton").GetComponentInChildren<Text>().text = Translation.GetText("coming-soon").ToUpper();
		GameObject.Find("GameCanvas/ScreenScroller/MainScreen/Panel/TournamentsButton").GetComponentInChildren<Text>().text = Translation.GetText("tournament").ToUpper();
		GameObject.Find("GameCanvas/ScreenScroller/MainScreen/Panel/FriendliesButton").GetComponentInChildren<Text>().text = Translation.GetText("friendly-match").ToUpper();

		GameObject.Find("GameCanvas/ScreenScroller/MainScreen/Panel/FriendliesButton").GetComponent<Button>().onClick.RemoveAllListeners();
		GameObject.Find("GameCanvas/ScreenScroller/MainScreen/Panel/TournamentsButton").GetComponent<Button>().onClick.RemoveAllListeners();
		GameObject.Find("GameCanvas/ScreenScroller/MainScreen/Panel/FriendliesButton").GetComponent<Button>().onClick.AddListener(delegate { clan.ShowFriendliesPicker(); });
		GameObject.Find("GameCanvas/ScreenScroller/MainScreen/Panel/TournamentsButton").GetComponent<Button>().onClick.AddListener(delegate { GameObject.Find("ScreenScroller").GetComponent<ScreenController>().MoveToScreen(2); });

		//This is the card slot screen, 4 slots, shows how many cards you have.
		GameObject CardSlots = GameObject.Find("GameCanvas/ScreenScroller/MainScreen/CardSlots");

		// Every child of CardSlots needs a Text somewhere below it. The four PackSlot lines
		// further down set the same text again by path.
		foreach (Transform cardSlot in CardSlots.transform)
		{
			Util.DebugLog(cardSlot.gameObject.name);
			cardSlot.GetComponentInChildren<Text>().text = Translation.GetText("pack-slot");
		}

		//This sets up the free pack and the goal pack on the main screen.
		GameObject MainPacks = GameObject.Find("GameCanvas/ScreenScroller/MainScreen/MainContents/MainPacks");

		Transform FreePack = MainPacks.transform.Find("FreePack");
		Transform GoalPack = MainPacks.transform.Find("GoalPack");

		//Free pack on the main screen
		FreePack.transform.Find("FreePack-Title").GetComponent<Text>().text = Translation.GetText("pack-free-pack");
		FreePack.transform.Find("FreePack-Open").GetComponent<Text>().text = Translation.GetText("pack-open").ToUpper();
		FreePack.transform.Find("FreePack-NextIn").GetComponent<Text>().text = Translation.GetText("pack-next-in");
		//Goal pack on the main screen
		GoalPack.transform.Find("GoalPack-Title").GetComponent<Text>().text = Translation.GetText("pack-goal-pack");
		GoalPack.transform.Find("GoalPack-Open").GetComponent<Text>().text = Translation.GetText("pack-open").ToUpper();
		GoalPack.transform.Find("GoalPack-NextInText").GetComponent<Text>().text = Translation.GetText("pack-next-in");
		GoalPack.transform.Find("GoalPack-ToOpenText").GetComponent<Text>().text = Translation.GetText("pack-to-open");
		
		GameObject mainScreen = GameObject.Find("MainScreen"); 
		GameObject facebookButtons = mainScreen.transform.Find("Vid-FacebookButtons").gameObject;
		mainScreenFacebookBtn = facebookButtons.transform.Find("FacebookButton").gameObject;
		DrawMainScreenFacebookButton();

		//Here is where we draw the arena name, level and image.
		GameObject MainPanel = GameObject.Find("GameCanvas/ScreenScroller/MainScreen/Panel");
		
		// The level is worked out once here and reused to pick the shop promotion data. The shop
		// slot arena name below recomputes the same value.
		int ArenaLevel = Util.GetArenaLevel(gameData.clubData.gamePoints);
		
		MainPanel.transform.Find("ArenaName").GetComponent<Text>().text = Util.GetArenaName(ArenaLevel);
		
		MainPanel.transform.Find("ArenaLevel").GetComponent<Text>().text = Util.GetArenaLevelName(ArenaLevel);
		
		MainPanel.transform.Find("ArenaInfo/ArenaLevel").GetComponent<Text>().text = Util.GetArenaLevelName();
		
		MainPanel.transform.Find ("ArenaInfo/ArenaImageTemplate").GetComponent<ArenaImageController>().LoadArenaImage(ArenaLevel);

		Button arenaButton = MainPanel.transform.Find("ArenaInfo/ArenaImageTemplate").GetComponent<Button>();

		// Old listeners are cleared first so that a redraw does not stack several arena modals on
		// one click.
		arenaButton.onClick.RemoveAllListeners();

		// The level is copied into a local so the click opens the arenas modal at the level it had
		// when this was drawn.
		int highestArena = ArenaLevel;

		arenaButton.onClick.AddListener(delegate { ModalController.Instance().ShowArenasModal(highestArena); });

		//This is up on the top left of the main screen, achievements, leaderboards, updates, good areas to change it to the question mark that shows trivial info as well.
		GameObject MainContents = GameObject.Find("GameCanvas/ScreenScroller/MainScreen/MainContents");
		
		// These are cleared before the listeners below are added, so each button opens its modal
		// only once per click.
		MainContents.transform.Find("OptionsPanel/AchievementsButton").GetComponent<Button>().onClick.RemoveAllListeners();
		MainContents.transform.Find("OptionsPanel/LeaderboardsButton").GetComponent<Button>().onClick.RemoveAllListeners();
		MainContents.transform.Find("OptionsPanel/UpdatesButton").GetComponent<Button>().onClick.RemoveAllListeners();
		
		MainContents.transform.Find("OptionsPanel/AchievementsButton").GetComponent<Button>().onClick.AddListener(delegate { ModalController.Instance().DrawChallangeModalAchievement(false, 1); });
		MainContents.transform.Find("OptionsPanel/LeaderboardsButton").GetComponent<Button>().onClick.AddListener(delegate { ModalController.Instance().ShowLeaderboardModal(); });
		MainContents.transform.Find("OptionsPanel/UpdatesButton").GetComponent<Button>().onClick.AddListener(delegate { ModalController.Instance().ShowIntroModal(false); });

		BlipColourCard = GameObject.Find("OverlayCanvas/NavigationBarSlide/NavImageLayer/ClubImage/MsgNotificationImageGreen").GetComponent<SpriteRenderer>().sprite;
		BlipColourMessage = GameObject.Find("OverlayCanvas/NavigationBarSlide/NavImageLayer/ClubImage/MsgNotificationImage").GetComponent<SpriteRenderer>().sprite;

		//This is the info blob on the clubs tab, setting up the notification text for the player
		UpdateInfoBlob ();

		//This is on the main screen, the trophy button gives a notification when player has completed more than one achievement, but has not opened it.
		checkUnClaimedAchievements();

		// This looks the button up by a scene-wide path, but the listener below is added through
		// MainContents. Both must resolve to the same button, or the old listeners stay.
		GameObject.Find("OptionsPanel/TVScreenButton").GetComponent<Button>().onClick.RemoveAllListeners();

		//This is the tv screen, used to cast the friends area.
		MainContents.transform.Find("OptionsPanel/TVScreenButton").GetComponent<Button>().onClick.AddListener(delegate { ModalController.Instance().ShowFriendsAreaModal(); });

		//This is the shop screen displayed on the shop tab, here we give each cash slot its name
		GameObject.Find("ShopCashHeading").GetComponent<Text>().text = Translation.GetText("shopScreen-cash").ToUpper();
		GameObject.Find("Shop-CashSlot1").transform.Find("CashSlotName").GetComponent<Text>().text = Util.GetCashName(1);
		GameObject.Find("Shop-CashSlot2").transform.Find("CashSlotName").GetComponent<Text>().text = Util.GetCashName(2);
		GameObject.Find("Shop-CashSlot3").transform.Find("CashSlotName").GetComponent<Text>().text = Util.GetCashName(3);

		//Setting up all the text with the correct language on the shop screen
		GameObject.Find("ShopCashHeading").GetComponent<Text>().text = Translation.GetText("shopScreen-cash").ToUpper();
		GameObject.Find("ShopHeadingPlayerCardPacks").GetComponent<Text>().text = Translation.GetText("shopScreen-player-cards").ToUpper();
		GameObject.Find("ShopHeadingCardPacks").GetComponent<Text>().text = Translation.GetText("pack-card-packs").ToUpper();

		GameObject.Find("NewCardTimeTitle").GetComponent<Text>().text = Translation.GetText("shop-card-time-title");
		GameObject.Find("Shop-PackOpeningInfo").GetComponent<Text>().text = Translation.GetText("shop-card-packs-open-title");
		
		GameObject.Find("GameCanvas/ScreenScroller/MainScreen/CardSlots/PackSlot1").GetComponentInChildren<Text>().text = Translation.GetText("pack-slot");
		GameObject.Find("GameCanvas/ScreenScroller/MainScreen/CardSlots/PackSlot2").GetComponentInChildren<Text>().text = Translation.GetText("pack-slot");
		GameObject.Find("GameCanvas/ScreenScroller/MainScreen/CardSlots/PackSlot3").GetComponentInChildren<Text>().text = Translation.GetText("pack-slot");
		GameObject.Find("GameCanvas/ScreenScroller/MainScreen/CardSlots/PackSlot4").GetComponentInChildren<Text>().text = Translation.GetText("pack-slot");
		
		GameObject.Find("Shop-PackSlot1").transform.Find("PackSlot1-Name").GetComponent<Text>().text = Util.GetPackName(5, true).ToUpper();
		GameObject.Find("Shop-PackSlot2").transform.Find("PackSlot2-Name").GetComponent<Text>().text = Util.GetPackName(6, true).ToUpper();
		GameObject.Find("Shop-PackSlot3").transform.Find("PackSlot3-Name").GetComponent<Text>().text = Util.GetPackName(7, true).ToUpper();
		
		GameObject.Find("Shop-PackSlot1").transform.Find("PackSlot1-Amount").GetComponent<Text>().text = Util.NumberFormatter( Util.GetBuyPackAmount(5, 0) );
		GameObject.Find("Shop-PackSlot2").transform.Find("PackSlot2-Amount").GetComponent<Text>().text = Util.NumberFormatter( Util.GetBuyPackAmount(6, 0) );
		GameObject.Find("Shop-PackSlot3").transform.Find("PackSlot3-Amount").GetComponent<Text>().text = Util.NumberFormatter( Util.GetBuyPackAmount(7, 0) );
		// A shop pack is bought at its level's price (buyPack's credit check) and opened at once.
		GameObject.Find("Shop-PackSlot1").GetComponent<Button>().onClick.RemoveAllListeners();
		GameObject.Find("Shop-PackSlot2").GetComponent<Button>().onClick.RemoveAllListeners();
		GameObject.Find("Shop-PackSlot3").GetComponent<Button>().onClick.RemoveAllListeners();
		GameObject.Find("Shop-PackSlot1").GetComponent<Button>().onClick.AddListener(delegate { buyPack(5, 0, 0); });
		GameObject.Find("Shop-PackSlot2").GetComponent<Button>().onClick.AddListener(delegate { buyPack(6, 0, 0); });
		GameObject.Find("Shop-PackSlot3").GetComponent<Button>().onClick.AddListener(delegate { buyPack(7, 0, 0); });
		
		// This is the same level computed for the arena panel, shown on all three shop pack slots.
		string arenaLevelName = Util.GetArenaLevelName(Util.GetArenaLevel(gameData.clubData.gamePoints));
		
		GameObject.Find("Shop-PackSlot1").transform.Find("PackSlot1-ArenaName").GetComponent<Text>().text = arenaLevelName;
		GameObject.Find("Shop-PackSlot2").transform.Find("PackSlot2-ArenaName").GetComponent<Text>().text = arenaLevelName;
		GameObject.Find("Shop-PackSlot3").transform.Find("PackSlot3-ArenaName").GetComponent<Text>().text = arenaLevelName;
		
		GameObject.Find("ShopHeading-Credits").GetComponentInChildren<Text>().text = Translation.GetText("shopScreen-credits").ToUpper();
		
		//If player is not in a club this is the tab display opitons
		activeTabBox = GameObject.Find("GameCanvas/ScreenScroller/ClubsScreen/Club-NotInClubScreen/Club-Tabs/ClubsTabOn").GetComponent<SpriteRenderer>().sprite;
		inactiveTabBox = GameObject.Find("GameCanvas/ScreenScroller/ClubsScreen/Club-NotInClubScreen/Club-Tabs/ClubsTab").GetComponent<SpriteRenderer>().sprite;
		
		GameObject ShopHeadingKits = GameObject.Find("ShopHeading-Kits");
		
		if (ShopHeadingKits != null) {
			
			ShopHeadingKits.GetComponentInChildren<Text>().text = Translation.GetText("string-kits");
			
		}
		
		DrawShopKitPageButtons();
		DrawShopKits(0);
		
		//In the shop you have an icon which shows how long itll be before player receives a new free pack.
		
		System.DateTime epochValue = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
		// This is the start of the current local day in seconds, measured from the Unix epoch. So
		// the shop blob shows "1" only when lastOnlineDateTS falls before that point, which means
		// a first visit today.
		int timeNow = (int) (System.DateTime.Now.Date - epochValue).TotalSeconds;
		
		if (gameData.lastOnlineDateTS < timeNow) {
			
			GameObject ShopNotificationBlob = GameObject.Find("NavImageLayer").transform.Find("ShopImage").transform.Find("ShopNotificationBlob").gameObject;
			ShopNotificationBlob.gameObject.SetActive(true);
			
			ShopNotificationBlob.GetComponentInChildren<Text>().text = "1";
			
		}

		//Creating the keys at run time so we can set trivial names to the iap buttons in the shop.
		GameObject.Find("credits_fistful").transform.Find("TitleText").GetComponent<Text>().text = Translation.GetText("credits1");
		GameObject.Find("credits_wallet").transform.Find("TitleText").GetComponent<Text>().text = Translation.GetText("credits2");
		GameObject.Find("credits_stack").transform.Find("TitleText").GetComponent<Text>().text = Translation.GetText("credits3");
		GameObject.Find("credits_briefcase").transform.Find("TitleText").GetComponent<Text>().text = Translation.GetText("credits4");
		GameObject.Find("credits_vault").transform.Find("TitleText").GetComponent<Text>().text = Translation.GetText("credits5");
		GameObject.Find("credits_mountain").transform.Find("TitleText").GetComponent<Text>().text = Translation.GetText("credits6");

		//Attempt to add on click listerns, since some buttons are iap buttons and some are not, this helps.
		GameObject.Find("credits_fistful").GetComponent<Button>().onClick.AddListener(delegate { iapManager.OnPurchaseClicked("credits_fistful"); });
		GameObject.Find("credits_wallet").GetComponent<Button>().onClick.AddListener(delegate { iapManager.OnPurchaseClicked("credits_wallet"); });
		GameObject.Find("credits_stack").GetComponent<Button>().onClick.AddListener(delegate { iapManager.OnPurchaseClicked("credits_stack"); });
		GameObject.Find("credits_briefcase").GetComponent<Button>().onClick.AddListener(delegate { iapManager.OnPurchaseClicked("credits_briefcase"); });
		GameObject.Find("credits_vault").GetComponent<Button>().onClick.AddListener(delegate { iapManager.OnPurchaseClicked("credits_vault"); });
		GameObject.Find("credits_mountain").GetComponent<Button>().onClick.AddListener(delegate { iapManager.OnPurchaseClicked("credits_mountain"); });

		//Only used in the squad screen, this text is just used to add onto the way to colour player type in the shop screen.
		string PlayerCollectionText = Translation.GetText("card-type") + ": " + Util.ChangeStringColour("#317610", Translation.GetText("card-level-good")) + ", " + Util.ChangeStringColour("#0650A9", Translation.GetText("card-level-superb")) + " " + Translation.GetText("string-and") + " " + Util.ChangeStringColour("#740092", Translation.GetText("card-level-elite"));

		//Squad screen on the clubs tab, this is used to display the squad and all the tactics screen.
		swapList = GameObject.Find("SquadScreen").transform.Find("ScrollView").Find("Viewport").Find("Content").Find("SwapList");
		tacticsImage = GameObject.Find("SquadScreen").transform.Find("ScrollView").Find("Viewport").Find("Content").Find("TacticsPitchTemplate");
		subsBench = GameObject.Find("SquadScreen").transform.Find("ScrollView").Find("Viewport").Find("Content").Find("TacticsPitchTemplate").Find("SubBenchImage");
		squadList = GameObject.Find("SquadScreen").transform.Find("ScrollView").Find("Viewport").Find("Content").Find("SquadList");
		squadHeading = GameObject.Find("SquadScreen").transform.Find("ScrollView").Find("Viewport").Find("Content").Find("SquadHeading");
		
		squadCollectionHeading = GameObject.Find("SquadScreen").transform.Find("ScrollView").Find("Viewport").Find("Content").Find("SquadHeading").Find("SquadCollectionText");
		
		GameObject.Find("SquadScreen").transform.Find("ScrollView").Find("Viewport").Find("Content").Find("SwapList").Find("SwapBoxText").GetComponent<Text>().text = Translation.GetText("select-player");
		
		squadCollectionHeading.GetComponentInChildren<Text>().text = PlayerCollectionText;
		
		//Bool for checking if in the middle of a tournament.
		//Used as the club screen is the same, this disables everything, had to make a quick work around for end tournament game.
		tournamentMode = false;
		tournamentModeTypeID = 0;

		// If squadOrder has never been saved, PlayerPrefs returns 0, so the default ordering is 0.
		squadOrder = PlayerPrefs.GetInt("squadOrder");
		// The squad is drawn before the filter and order toggles are applied to it.
		drawSquadScreen(gameData.playerData);
		toggleSquadFilter(squadFilter, false);
		toggleSquadOrder(squadOrder, false);
		drawTransferList(gameData.transferData);
		
		// Every countdown runs on the menu; drawPackSlots then keeps the slot pack's only while a pack
		// unlocks.
		startAllTimers();
		// The pause display is cleared before the pack slots are drawn.
		slotPackPauseDisplay = false;
		drawPackSlots(0);

		Util.DebugLog(gameData.clubData.clanRoleID + " clan role id");
		Clan clanClass = GameObject.Find("Clan").GetComponent<Clan>();
		clanClass.UpdateMsgNotificationImageForFacebook();
		DrawClanPage();

		// donationMessageData.dm_PlayerDataID must have at least one element. A first ID above
		// zero means there is a message to show.
		if (gameData.donationMessageData.dm_PlayerDataID[0] > 0) {
			ModalController.Instance().showDonationsMessage();
		}
		
		swapList.gameObject.SetActive(false);
		
		// Cleared first, as the options buttons are, so a redraw adds no second listener.
		GameObject.Find("GameCanvas/ScreenScroller/MainScreen/MainContents/UserInfo/Panel/SettingsButton (1)").GetComponent<Button>().onClick.RemoveAllListeners();
		GameObject.Find("GameCanvas/ScreenScroller/MainScreen/MainContents/UserInfo/Info/ProfileButton").GetComponent<Button>().onClick.RemoveAllListeners();
		GameObject.Find("GameCanvas/ScreenScroller/MainScreen/MainContents/UserInfo/Panel/SettingsButton (1)").GetComponent<Button>().onClick.AddListener(delegate { ModalController.Instance().ShowSettingsModal(); });

		GameObject.Find("GameCanvas/ScreenScroller/MainScreen/MainContents/UserInfo/Info/ProfileButton").GetComponent<Button>().onClick.AddListener(delegate { ModalController.Instance().ShowPlayerProfileModal(false); });

		//Nav bar, this is held on the main screen, to make it easier to sync the info.
		GameObject.Find("OverlayCanvas/TopBar2(Clone)/TopBarLevelPanel").GetComponent<ManagerPointsController>().SetManagerPoints(gameData.clubData.level, gameData.clubData.managerPoints);
		GameObject.Find("OverlayCanvas/TopBar2(Clone)/TopBarLayer2/TopBarCashText").GetComponent<Text>().text = Util.NumberFormatter(gameData.clubData.cash);
		GameObject.Find("OverlayCanvas/TopBar2(Clone)/TopBarLayer2/TopBarCoinsText").GetComponent<Text>().text = Util.NumberFormatter(gameData.clubData.credits);

		// Set up the league points
		GameObject.Find("GameCanvas/ScreenScroller/MainScreen/MainContents/UserInfo/Info/TrophyPanel/TrophyPoints").GetComponent<Text>().text = Util.NumberFormatter(gameData.clubData.gamePoints);

		// Club name and stat in the club screen
		GameObject.Find("GameCanvas/ScreenScroller/MainScreen/MainContents/UserInfo/Info/Name").GetComponent<Text>().text = gameData.clubData.clubName;
		
		//Try and work out countdown for free pack.
		freePackTimer1 = gameData.clubData.freePackDate + 14400;
		// The free pack timers fall 4 hours (14400 s) and 8 hours (28800 s) after freePackDate.
		// The goal pack timer above falls 24 hours (86400 s) after goalPackDate.
		freePackTimer2 = gameData.clubData.freePackDate + 28800;

		fpOpen = GameObject.Find("FreePack-Open");
		fpOpenButton = GameObject.Find("FreePack");
		fpNextIn = GameObject.Find("FreePack-NextIn");
		FreePackTimerMinuteOutter = GameObject.Find("FreePack-Timer-Digital");
		FreePackTimerSecondsOutter = GameObject.Find("FreePack-Timer-Digital-seconds");
		freePackStart = true;
		
		//Goal pack timer and text
		goalPackTimer1 = gameData.clubData.goalPackDate + 60*60*24;
		
		gpOpen = GameObject.Find("GoalPack-Open");
		gpOpenButton = GameObject.Find("GoalPack");
		gpNextIn = GameObject.Find("GoalPack-NextIn");
		gpNextInText = GameObject.Find("GoalPack-NextInText");
		gpToOpenText = GameObject.Find("GoalPack-ToOpenText");
		
		//main game screen goalpack progress bar setup
		gpProgressBall = GameObject.Find("GoalPack-Ball");
		gpProgressBar = GameObject.Find("GoalPack-ProgressBar");
		gpProgressInner = GameObject.Find("GoalPack-ProgressInner");
		gpProgressGrid = GameObject.Find("GoalPack-ProgressGrid");
		
		goalPackTimerMinuteOutter = GameObject.Find("GoalPack-Timer-Digital");
		goalPackTimerSecondsOutter = GameObject.Find("GoalPack-Timer-Digital-seconds");
		
		goalPackStart = true;
		
		// These counters restart at zero, so each pack ticker counts from a fresh second on every
		// redraw.
		freepackSecController = 0;
		goalpackSecController = 0;
		slotpackSecController = 0;
		
		//transfer timer setup - draws ticker
		TransferTimer = gameData.transferData[0].TransferTime;
		TransferTimerMinuteOutter = GameObject.Find("Tl-Timer-Digital");
		TransferTimerSecondsOutter = GameObject.Find("Tl-Timer-Digital-Seconds");
		transferSecController = 0;
		transferTimerStart = true;
		
		DrawChallengeScreen();
		
		//Show a speech bubble to the player suggesting creating/joining a club.
		ShowJoinClubSpeechBubbleIfRequired();

		// The offer can only appear after at least two tutorial wins and when rewardOffersOn is
		// exactly 1. Every other case takes the final else and hides it.
		if (gameData.clubData.tutorialWins >= 2 && gameData.rewardOffersOn == 1)
		{
			// Get the arena and show the shop special offer if appropriate
			ShopPromo promoData = Util.GetShopPromotionData(ArenaLevel);
			bool showShopSpecialOffer = false;
			int promoDuration = 1;
			// The offer shows for promoDuration days and then stays hidden until promoCycle days
			// have passed since promoStart. For example, with a start of T, it shows while now < T
			// + 86400, is hidden from T + 86400 to T + 2419200, and restarts only when now is
			// strictly greater than T + 2419200. At exactly T + 2419200 neither branch below
			// matches, so nothing is shown.
			int promoCycle = 28;

			// Unlike timeNow above, this uses UtcNow and the current time of day, not the start of
			// the day.
			int timeNowUtc = (int) (System.DateTime.UtcNow - epochValue).TotalSeconds;

			// Check for arena 0 first because that is only for no offer period
			if (promoData.arenaToShow == 0)
			{
				// Do nothing
			}
			else if (promoData.promoStart <= 0)
			{
				// This offer has never been displayed before, so set it up now
				promoData.promoStart = timeNowUtc;
				// The duration and the cycle are both counted from this login, because promoStart
				// is set to now.
				showShopSpecialOffer = true;
				
				// Update the platform analytics so we have the right start time of the promotion.
				FireShopOfferShown();
			}
			else
			{
				// Only work out the offer if we've hit the start point ie we can't be in the future
				if (timeNowUtc >= promoData.promoStart)
				{
					if (timeNowUtc > (promoData.promoStart + promoCycle * 24 * 60 * 60))
					{
						// The last offer has expired, so set up a new offer and show it.
						promoData.promoStart = timeNowUtc;
						showShopSpecialOffer = true;
						
						// Update the platform analytics so we have the right start time of the promotion.
						FireShopOfferShown();
					}
					else if (timeNowUtc < (promoData.promoStart + (promoDuration * 24 * 60 * 60)))
					{
						// The offer can still be shown, so make sure it is recorded.
						showShopSpecialOffer = true;
					}
				}
			}
			// Kept across starts, so the offer shows for its day and then waits out the cycle.
			PlayerPrefs.SetInt("shopPromoStart" + ArenaLevel, promoData.promoStart);
			
			if (showShopSpecialOffer)
			{
				// One time only (per user account) show the notification grey square
				if (showSpecialOfferNotification)
				{
					UpdateShopSpecialOfferdNotificationImg(showShopSpecialOffer);
					showSpecialOfferNotification = false;
				}
				
				// Always draw the grey box with message in
				GameObject.Find("ScreenScroller").GetComponent<ScreenController>().shopMaxY = 1450f;

				Transform ShopSpecialOffer = GameObject.Find("ShopSpecialOffer").transform;

				ShopSpecialOffer.Find("Title").GetComponent<Text>().text = Translation.GetText("shop-offer-title");


				ShopSpecialOffer.Find("CardPackItem").Find("CardPackImage").GetComponent<PackImageController>().LoadPackImage(promoData.packRarity);
				ShopSpecialOffer.Find("CardPackItem").Find("InfoPanel").Find("CardText").GetComponent<Text>().text = Translation.GetText("string-arena") + " " + promoData.arenaToShow;
				ShopSpecialOffer.Find("ValueStar").Find("ValueText").GetComponent<Text>().text = Translation.GetText("player-value");
				// Adding 4 to packRarity gives the pack IDs that the shop slots use. For example,
				// rarity 1 gives pack 5, the same name as Shop-PackSlot1.
				ShopSpecialOffer.Find("CardPackItem").Find("ItemName").GetComponent<Text>().text = Util.GetPackName((promoData.packRarity + 4), true);

				// coinLevel is 1-based: level 1 reads creditBundleNames[0]. A level of 0 or one
				// past the array length throws. The TitleText copied below was written in the
				// credits lines above, so this block must stay after them.
				Transform CreditsSlot = GameObject.Find(creditBundleNames[promoData.coinLevel - 1]).transform;
				ShopSpecialOffer.Find("CoinItem").Find("Image").GetComponent<PackImageController>().LoadCoinImage(promoData.coinLevel);
				ShopSpecialOffer.Find("CoinItem").Find("Amount").GetComponent<Text>().text = CreditsSlot.Find("CreditsText").GetComponent<Text>().text;
				ShopSpecialOffer.Find("CoinItem").Find("ItemName").GetComponent<Text>().text = CreditsSlot.Find("TitleText").GetComponent<Text>().text;

				// cashLevel is also 1-based. CashSlotName is copied from the Shop-CashSlot texts
				// set earlier in this method, so those lines must run first.
				Transform CashSlot = GameObject.Find(cashBundleNames[promoData.cashLevel - 1]).transform;
				ShopSpecialOffer.Find("CashItem").Find("Image").GetComponent<PackImageController>().LoadCashImage(promoData.cashLevel);
				ShopSpecialOffer.Find("CashItem").Find("Amount").GetComponent<Text>().text = CashSlot.Find("CashAmount").GetComponent<Text>().text;
				ShopSpecialOffer.Find("CashItem").Find("ItemName").GetComponent<Text>().text = CashSlot.Find("CashSlotName").GetComponent<Text>().text;

				if (promoData.showStar)
				{
					ShopSpecialOffer.Find("ValueStar").Find("StarAmount").GetComponent<Text>().text = promoData.valueStar.ToString();
				}
				else
				{
					ShopSpecialOffer.Find("ValueStar").gameObject.SetActive(false);
				}

				ShopSpecialOffer.Find("PriceImage").Find("special_offer_1").gameObject.SetActive(false);
				ShopSpecialOffer.Find("PriceImage").Find("special_offer_2").gameObject.SetActive(false);
				ShopSpecialOffer.Find("PriceImage").Find("special_offer_3").gameObject.SetActive(false);
				// Children are picked by order, not by name. pricePoint must be 1 to 3, and the
				// child at index pricePoint - 1 must be the matching special_offer_N image. Only
				// that one stays active after the three lines above hide them all.
				ShopSpecialOffer.Find("PriceImage").GetChild(promoData.pricePoint - 1).gameObject.SetActive(true);

				// The countdown ends where the show window ends: promoStart + 86400 when
				// promoDuration is 1.
				ShopSpecialOffer.Find("OfferTimer").GetComponent<CountdownTimer>().SetupTimer(promoData.promoStart + (promoDuration * 24 * 60 * 60));

				string shopOfferName = Translation.GetText("shop-offer-name");
				
				// Arena 1 uses a "welcome" prefix. Every other arena puts its own name in front of
				// the offer name.
				if (promoData.arenaToShow == 1)
				{
					shopOfferName = Translation.GetText("welcome") + " " + shopOfferName;
				}
				else
				{
					shopOfferName = Util.GetArenaName(promoData.arenaToShow) + " " + shopOfferName;
				}

				ShopSpecialOffer.Find("SubHeading").GetComponent<Text>().text = shopOfferName;

				// The product ID is built from pricePoint the same way as the price image name, so
				// "special_offer_2" pairs with the second child.
				ShopSpecialOffer.GetComponent<Button>().onClick.AddListener(delegate { iapManager.OnPurchaseClicked("special_offer_" + promoData.pricePoint); });

			}
			else
			{
				// OK, we don't need to do anything so just hide the offer
				HideShopSpecialOffer();
			}
		}
		else
		{
			// OK, we don't need to do anything so just hide the offer
			HideShopSpecialOffer();
		}

		// This is seconds since epochStart in UTC, with time of day included. It is passed
		// straight to the goal pack button.
		int secondsNow = (int) (System.DateTime.UtcNow - epochStart).TotalSeconds;
		drawGoalPackButton(secondsNow, true);

		// This runs only after every timer field and start flag above is set, so that the first
		// tick sees the new values.
		runAllTimers ();

		//Start the progress bar transition up
		startProgressBarTransition(50, 100, 100, 3f);

		// The help screen is created only once. It is parented without keeping its world position,
		// anchored at 0, 0 and hidden until needed.
		if (helpScreen == null)
		{
			helpScreen = Instantiate(helpScreenPrefab, GameObject.Find("OverlayCanvas").transform, false);
			helpScreen.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
			helpScreen.gameObject.SetActive(false);
		}

		updateDPPlayerImages ();

		if(gameData.clubData.tutorialWins < 2){
			drawTutorialScreens();
			
			// No more games played so allow the player to range around the club at the end of the tutorial
			if (gameData.clubData.tutorialWins == 1) {
				
				// tutorialMode stays true only while an upgrade or a slot 1 pack is waiting. In
				// that case the career button is hidden so that the player deals with it first.
				tutorialMode = true;
				
				if (gameData.clubData.slot1PackLevel > 0) { 
					tutorialHandPack = true; 
				}
				
				CheckForUpgradablePlayers (gameData.playerData);
				
				if (tutorialHandPlayer) {
					redrawSquadScreen(false);
				}
				
				if (gameData.clubData.newPlayerUpgrades > 0 || gameData.clubData.slot1PackLevel > 0) {
					
					// GameObject.Find returns only active objects, so this needs the career button
					// to still be active when it is reached.
					GameObject.Find("GameCanvas/ScreenScroller/MainScreen/Panel/CareerButton").SetActive(false);
					
				} else {
					
					tutorialMode = false;
					
				}

			} 

			//To stop us having 2 modals on top of eachother on the welcome screen
			if(gameData.clubData.tutorialWins == 3 && gameData.dataPackID == 0 && gameData.dataPackChanged == 0){
				ModalController.Instance().ShowDataPackNoDataPackModal();
			}
			
			// Lets the user change their nick name after beating the AI but not for buddies.
			if(gameData.clubData.tutorialWins == 1 && gameData.clubData.changeNameCounter == 0){
				
				ModalController.Instance().ShowChangeNameModal(null);
				
			}
			
		} else {
			if (gameData.clubData.forceTutorial == 1) {
				// Display a force tutorial pop-up
				InfoBoxButton[] buttons = { new InfoBoxButton(Translation.GetText("tutorial-play"), 6) };
				InfoBox.Show(string.Empty, Translation.GetText("tutorial-popup-text"), 
						buttons, false, false);
				
			}
			if(gameData.dataPackID == 0 && gameData.dataPackChanged == 0){
				ModalController.Instance().ShowDataPackNoDataPackModal();
			}
			// NoShopSection and TutorialPanel must still be active here. GameObject.Find does not
			// see inactive objects, and SetActive would then be called on null.
			GameObject.Find ("NoShopSection").SetActive(false);
			GameObject.Find("GameCanvas/ScreenScroller/MainScreen/TutorialPanel").SetActive(false);
		}

		//tournament stuff
		if (gameData.clubData.tournamentID > 0) {
			

			Tournaments.instance.InitTournamentTreeScreen(true, !matchJustFinished); //if the match has just finished then it will want to show the winner box (where applicable) so just have to make sure this doesn't happen on login when if player isn't in a tournament the screen won't update itself with stuff.

			// Screen 2 is the same screen the tournaments button moves to.
			GameObject.Find ("ScreenScroller").GetComponent<ScreenController> ().MoveToScreen (2);
		}


		// This is set only at the end, so anything checking initialScreensDrawn sees false during
		// the whole draw.
		initialScreensDrawn = true;
	}
}
