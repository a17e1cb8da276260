/*
 * Acts as the game's single persistent controller: it holds the player's game data, UI prefabs,
 * timer state and platform codes, and exposes the setup routines that run at startup. Awake keeps
 * one instance alive across scene loads, and Start then runs the tracking setup, the overlay frame
 * and InitialiseGame. InitialiseGame authenticates, creates the purchase manager, finds the scene
 * helpers, prepares the loading bar and sound preferences, and builds the texture atlases for data
 * packs before loading cached player images. Changing the data pack clears those cached images and
 * redraws the game canvas. Player images come either from a cache coroutine into a SpriteRenderer
 * or from a synchronous URL load.
 */
using Facebook.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// Action codes kept as public constants so other classes can name which flow, such as a player
    /// upgrade, a pack opening or a return from a match, is being handled.
    /// </summary>
    public const int ACTION_UPGRADE_PLAYER = 0;
    public const int ACTION_OPEN_PACK = 1;
    public const int ACTION_RETURN_FROM_MATCH = 2;
    /// <summary>
    /// Static reference set in Awake; other code reaches this component through
    /// GameManager.instance.
    /// </summary>
    public static GameManager instance;
    public bool displayPlayerChanges = true;
    public ConfigData configData;
    /// <summary>
    /// Created at field initialisation, so it is non-null before any server data arrives;
    /// setPlayerDataPack and the manager level methods read and write its members.
    /// </summary>
    public GameData gameData = new GameData();
    public GameObject gameCanvas;

    public GameObject PlayerCard;
    public GameObject PlayerCardLarge;
    public GameObject TacticPlayerCard;
    public GameObject TacticPlayerCardOriginal;
    public GameObject DonationCardOringal;
    public GameObject TacticsPowerCard;

    private bool packSlotReady = true;
    public List<GameObject> spawnedPlayerCards;
    public GameObject[] spawnedTransferCards;

    public List<GameObject> spawnedTacticsCards;
    public List<GameObject> spawnedTacticsPowerCards;
    private float cardPosX;
    private float cardPosY;
    private GameObject EventFirer;
    public GameObject challengeRowPanel;
    public GameObject dataPackChangePanel;
    public GameObject helpScreenPrefab;
    public GameObject framePrefab;
    public bool leftApp = false;
    /// <summary>
    /// Offset between the server clock and the local clock, kept for timer calculations.
    /// </summary>
    public int serverTimeDifference;

    public GoalPackState goalPackState;
    public PackState freePackState;
    public PackState requestPlayerState;
    public LeaguePackState leaguePackState;
    public GameObject playerUpgradeScreen;
    public GameObject managerLevelUpScreen;
    public GameObject loadingActionScreen;
    GameObject upgradeScreen;
    GameObject levelUpScreen;
    GameObject loadingScreen;
    public GameObject initScreenTemplate;
    GameObject initScreen;

    public GameObject endTutorialStageScreen;
    private GameObject endTutorialStageScreenObj;
    public GameObject endMatchScreen;
    public GameObject endMatchStatsPanel;
    GameObject helpScreen;
    public Transform squadList;
    public Transform squadHeading;
    public Transform squadCollectionHeading;
    public Transform swapList;
    public Transform tacticsImage;
    public Transform formationWrapper;
    public bool FacebookSkipToggle;
    public Transform subsBench;
    [Header("Sprites")]
    public Sprite GreenButton;
    public Sprite TableCellClub;
    public Sprite TableCellClubBlank;
    public Sprite TableCellSearch;
    public Sprite TableCellClubFirst;
    public Sprite TableCellClubSecond;
    public Sprite TableCellClubThird;
    public Sprite TableCellSearchFirst;
    public Sprite TableCellSearchSecond;
    public Sprite TableCellSearchThird;
    public Sprite TableCellSearchClanFirst;
    public Sprite TableCellSearchClanSecond;
    public Sprite TableCellSearchClanThird;
    [Header("PlayerMatchCard")]
    public GameObject PlayerMatchCardTemplate;
    public GameObject PowerCardMatchTemplate;
    public GameObject openPackScreen;
    public GameObject openPackScreenTemp;
    public bool packReady;
    public GameObject OpenPackScreenCashOutter;
    public GameObject OpenPackScreenCreditOutter;
    public GameObject OpenPackScreenLevelOutter;
    public GameObject CashCardTemplate;
    public GameObject CreditCardTemplate;
    public GameObject SmallCashCardTemplate;
    public GameObject SmallCreditCardTemplate;
    public GameObject NewCardTemplate;
    public GameObject LevelCardTemplate;
    public GameObject smallCardTemplate;
    public int packLevel;
    public int infoNotificationCount;
    public GameObject PowerCardPackNewTemplate;
    public GameObject PowerCardPackLevelTemplate;
    GameObject[] packSlotPacks;
    public GameObject packSlotOpen;
    public GameObject packSlotLocked;
    public GameObject packSlotUnlock;
    public GameObject packSlotCountDown;
    double freePackTimer1;
    double freePackTimer2;
    bool freePackStart = false;
    double freepackSecController;
    GameObject fpOpen;
    GameObject fpOpenButton;
    GameObject fpNextIn;
    GameObject FreePackTimerMinuteOutter;
    GameObject FreePackTimerSecondsOutter;
    double leaguePackTimer;
    public bool leaguePackCollect;
    public bool leaguePackStart;
    double leaguePackSecController;
    GameObject leaguePackMinuteOutter;
    GameObject leaguePackSecondsOutter;
    GameObject leaguePackCountdownMinuteOutter;
    GameObject leaguePackCountdownSecondsOutter;
    public GameObject leaguePackPanelCollect;
    public GameObject leaguePackPanelOpen;
    public GameObject leaguePackPanelCountdown;
    double requestPlayerTimer;
    bool requestPlayerStart;
    double requestPlayerSecController;
    GameObject RequestClock;
    GameObject RequestPanel;
    GameObject RequestTimerMinuteOutter;
    GameObject RequestTimerSecondsOutter;
    GameObject rpDisabledButton;
    GameObject rpRequestButton;
    GameObject clubNotificationImage;
    bool requestNotificationSet = false;
    double goalPackTimer1;
    bool goalPackStart;
    double goalpackSecController;
    GameObject gpOpen;
    GameObject gpOpenButton;
    GameObject gpNextIn;
    GameObject gpNextInText;
    GameObject gpToOpenText;
    GameObject gpProgressBall;
    GameObject gpProgressBar;
    GameObject gpProgressInner;
    GameObject gpProgressGrid;
    GameObject goalPackTimerMinuteOutter;
    GameObject goalPackTimerSecondsOutter;
    bool ios_authentication_success = false;
    double slotPackTimer1;
    int slotPackLevel;
    bool slotPackStart;
    bool slotPackPauseDisplay = false;
    double slotpackSecController;
    GameObject slotPackCreditAmount;
    GameObject slotPackTimerMinuteOutter;
    GameObject slotPackTimerSecondsOutter;
    GameObject mainScreenFacebookBtn;
    public bool inMatch;
    public bool initialized = false;
    public bool initialScreensDrawn = false;
    public bool onMenuScreens = true;
    public bool matchJustFinished = false;
    public bool rejoiningMatchAfterDisconnection = false;
    int authenticationAttempts = 0;
    double TransferTimer;
    bool transferTimerStart;
    GameObject TransferTimerMinuteOutter;
    GameObject TransferTimerSecondsOutter;
    double transferSecController;
    private bool getTransferNewData;
    private int upgradePlayerId;
    private int managerPointsBefore;
    private int cashJustWon;
    private GoalPackState previousGoalPackState;
    private int goalsJustScored;
    private int previousGoalPackLevel;
    private bool pauseGoalPackCountdown;
    private bool pauseDrawPackSlots;
    private bool arenaJustChangedLevel;
    #region Platform Codes
    string googleServerAuthCode;
    string iosCode;
    string steamCode;
    string facebookCode;
    string kongregateCode;
    string amazonCode;
    string platformID;
    int platformType;
    string steamId;
    string facebookId;
    string facebookName;
    float fbCurrencyOffset;
    float fbUsdExchange;
    float fbUsdExchangeInverse;
    string fbUserCurrency;
    public bool PlatformHasFriendsFunctionality { get; private set; }
    #endregion
    Translation translation;
    public Clan clan;
    SocketClient socket;
    bool loadingInProgress;
    bool loadingBarFinished;
    /// <summary>
    /// Usable width of the loading bar in pixels, set by setupLoadingBar as the outer bar width
    /// minus a 4 pixel border.
    /// </summary>
    float fullWidth;
    float barProgress;
    float animateTime;
    int barStart;
    int barEnd;
    int barTextStart;
    int barTextEnd;
    string barTextAppend;
    float progressChunkWidth;
    int barTotal;
    RectTransform barInner;
    Text barText;
    public bool updateAmountAnimationCoins;
    public float amountStartTimeCoins;
    public int amountStartAnimationCoins;
    public int amountEndAnimationCoins;
    public GameObject amountComponentCoins;
    public float tAnimationCoins;
    public bool updateAmountAnimation;
    public float amountStartTime;
    public int amountStartAnimation;
    public int amountEndAnimation;
    public GameObject amountComponent;
    public float tAnimation;
    int challengeArena;
    public MatchAudioController mac;
    GameObject audioPlayer;
    AudioSource audioSource;
    AudioSource audioSource2;
    float timeSinceLastTimerUpdate = 0f;
    public bool specialOfferOpenPack;
    [HideInInspector] public int specialOfferCashAmount;
    [HideInInspector] public int specialOfferCreditAmount;
    private MyIAPManager iapManager;
    public Sprite spriteNoPlayer;
    public Sprite spriteNoPlayerAction;
    public bool tournamentMode;
    public int tournamentModeTypeID;
    public bool tutorialMode;
    public bool tutorialHandPack;
    public bool tutorialHandSquad;
    public bool tutorialHandPlayer;
    public bool tutorialHandPlayerPopup;
    private bool showPackSummary;
    public bool squadViewStats;
    public int squadFilter;
    public int squadOrder;
    public GameObject kitBuySlot;
    public GameObject kitPageIcon;
    public GameObject kitPageIconOff;
    float delta;
    float days;
    float hours;
    float minutes;
    float seconds;
    public bool clanMsgBlobRequestState;
    public GameObject clanPageFriendlyButton;
    public GameObject clanPageHostingFriendly;
    public GameObject clanPageHeadingDefault;
    public Sprite activeTabBox;
    public Sprite inactiveTabBox;
    public SeFixtureInfo g_fixInfo;

    bool waitWhilstPackOpens;
    /// <summary>
    /// One flag per timer; the array length of three is fixed at creation.
    /// </summary>
    private bool[] timerStates = new bool[3];
    public PackOpening packOpening;
    public GameObject packSummaryElement;
    int lastSavedCount;
    bool cacheNeedsSaving;
    bool shopPricesDrawn;
    public bool shopCardsShown;
    public bool playerUpgradeRequestWaiting;
    [HideInInspector] public bool isUltraThinDevice;
    [HideInInspector] public bool is19by8ResolutionDevice;

    //PACKS
    IDictionary<string, Color> colorDict = new Dictionary<string, Color>();
    List<Sprite> playerImages = new List<Sprite>();
    public List<GameObject> playerCards = new List<GameObject>();
    bool firstClickOnPack = true;
    bool secondClickOnPack = true;
    bool doLoadingScreen = true;
    public Dictionary<string, List<int>>[] powerCardAttributes;
    public Sprite BlipColourMessage;
    public Sprite BlipColourCard;
    public List<string> hostedMatchNetworkIds = new List<string>();
    bool showSpecialOfferNotification = true;
    bool[] currentState = new bool[3];
    private PackDataArchive previousPack;
    DateTime currentDateTime;
    /// <summary>
    /// Unix epoch in UTC, the base for converting second counts to DateTime values.
    /// </summary>
    private DateTime epochStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    [HideInInspector] public float thinRatio = 1f;
    /// <summary>
    /// These strings are GameObject names in the shop scene; setupShopCreditAmounts finds each one
    /// by name, so renaming a shop object without updating this array makes GameObject.Find return
    /// null there.
    /// </summary>
    string[] creditBundleNames = new string[6] { "credits_fistful", "credits_wallet", "credits_stack", "credits_briefcase", "credits_vault", "credits_mountain" };
    string[] cashBundleNames = new string[3]  { "Shop-CashSlot1", "Shop-CashSlot2", "Shop-CashSlot3" };
    private int androidAuthRetries;
    private Dictionary<int, PlayerDataPackData> dataPackPlayerData;
    /// <summary>
    /// Queue of actions for the main thread; readonly so the queue instance itself is never
    /// replaced.
    /// </summary>
    private readonly Queue<Action> executeOnMainThread = new Queue<Action>();
    private Dictionary<string, ImageCache> cachedPlayerImages = new Dictionary<string, ImageCache>();
    private Dictionary<string, DataPackTextureInfo> dpTextureCombinedIndex;
    private Texture2D dpTextureCombined;
    /// <summary>
    /// Per-pack atlas lookup, keyed first by pack name (for example "gd") and then by frame file
    /// name, filled by createDPTexture.
    /// </summary>
    private Dictionary<string, Dictionary<string, DataPackTextureInfo>> dpTextureCombinedIndexDict = new Dictionary<string, Dictionary<string, DataPackTextureInfo>>();
    /// <summary>
    /// Per-pack combined atlas texture, keyed by the same pack names as the index dictionary above.
    /// </summary>
    private Dictionary<string, Texture2D> dpTextureCombinedDict = new Dictionary<string, Texture2D>();

    private GameObject challengesPanel;
    private GameObject tournamentsPanel;
    private int CHALLENGE_TAB;
    private int TOURNAMENTS_TAB = 1;
    private bool startTransistion;
    private float startAmountGoals;
    private float goalPackBarProgress;
    private bool endMatchScreenContinued;
    public int friendlyRequestedCid;
    private int friendlyRequesterCid;
    #region Mono-Events

    /// <summary>
    /// Keeps a single GameManager: the first one to wake becomes instance, and any later copy
    /// destroys its own GameObject.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        // Keeps this object alive across scene loads so the game data and timers survive scene
        // changes.
        DontDestroyOnLoad(gameObject);
    }


    /// <summary>
    /// Startup order matters here: InitialiseGame needs the Startup, Clan and SocketClient objects
    /// to exist in the scene, and packOpening is only fetched after InitialiseGame has returned.
    /// </summary>
    void Start()
    {
        Debug.Log("============== GameManager.Start()" + gameObject.name + "======================");
        SetupAppsFlyer();

        // Set before InitialiseGame, which reads this flag to decide whether to activate Facebook.
        PlatformHasFriendsFunctionality = true;

        DrawOverlayFrame();
        InitialiseGame();

        // Resets the "Controls" and "MatchHand" preferences to 0 when they were 1; other values
        // are left untouched.
        if (PlayerPrefs.GetInt("Controls") == 1)
        {
            PlayerPrefs.SetInt("Controls", 0);
        }

        if (PlayerPrefs.GetInt("MatchHand") == 1)
        {
            PlayerPrefs.SetInt("MatchHand", 0);
        }
        packOpening = GetComponent<PackOpening>();
    }

    #endregion

    /// <summary>
    /// Sets up AppsFlyer only when Util.IsAlleVioPublished returns true; otherwise no tracking call
    /// is made.
    /// </summary>
    void SetupAppsFlyer()
    {
        if (Util.IsAlleVioPublished())
        {
            AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
            AppsFlyer.setAppID(Application.identifier);
            AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY");
            // The launch event is skipped when matchJustFinished is set, so returning from a match
            // is not counted as a new launch.
            if (!matchJustFinished)
            {
                AppsFlyer.trackAppLaunch();
            }
        }
    }

    /// <summary>
    /// Also called by InitialiseFacebookCanvasGame, so both entry points run the same sequence.
    /// </summary>
    public void InitialiseGame()
    {
        Util.DebugLog("===== InitialiseGame =====");

        if (PlatformHasFriendsFunctionality)
        {
            FacebookManager.FacebookActivate();
        }

        // Authentication starts before the scene helpers below are looked up.
        AuthenticateUser();
        SetUpInAppPurchasing();
        // GameObject.Find returns null when an object with that name is missing, so each of these
        // three lines throws if the named object or component is absent.
        translation = GameObject.Find("Startup").GetComponent<Translation>();
        clan = GameObject.Find("Clan").GetComponent<Clan>();
        socket = GameObject.Find("SocketClient").GetComponent<SocketClient>();

        setupLoadingBar();

        //SET SOUND AND MUSIC PREFERENCES IF FIRST TIME USED
        if (!PlayerPrefs.HasKey("Music"))
        {
            // Music and Sfx default to 1 on first run; the music volume set below is the Music
            // preference times 0.5, so it is either 0 or 0.5.
            PlayerPrefs.SetInt("Music", 1);
        }

        if (!PlayerPrefs.HasKey("Sfx"))
        {
            PlayerPrefs.SetInt("Sfx", 1);
        }

        //SET UP BACKGROUND MUSIC AUDIO SOURCE VOLUME
        GameObject.Find("MainScreen").transform.Find("Audio Source").GetComponent<AudioSource>().volume = PlayerPrefs.GetInt("Music") * 0.5f;
        // Builds the atlases for the "gd" pack and the legends pack before the cached images are
        // loaded from disk.
        createDPTexture("gd");
        createDPTexture("arena-legends-pack");
        LoadCachedImagesFromDisk();
    }

    public void InitialiseFacebookCanvasGame()
    {
        InitialiseGame();
    }

    /// <summary>
    /// The connection warning image is found through Transform.Find, which also finds inactive
    /// children, so it can be shown again after being hidden.
    /// </summary>
    public void ToggleBadConnectionFeedback(bool show)
    {
        var connErrorObj = GameObject.Find("PersistantCanvas").transform.Find("BadConnectionImage");
        connErrorObj.gameObject.SetActive(show);
    }
    
    /// <summary>
    /// Writes each credit bundle's amount from GetShopProductCreditsAmount into that bundle's
    /// CreditsText label.
    /// </summary>
    private void setupShopCreditAmounts()
    {
        for (int i = 0; i < creditBundleNames.Length; i++)
        {
            GameObject.Find(creditBundleNames[i]).transform.Find("CreditsText").GetComponent<Text>().text = GetShopProductCreditsAmount(creditBundleNames[i]).ToString();
        }
    }

    /// <summary>
    /// Hooks the top bar cash and coin buttons to scroll the screen controller to the matching shop
    /// section.
    /// </summary>
    private void SetUpShopLinks()
    {
        GameObject btnGoToCash = GameObject.Find("TopBarCashButtonImage");
        GameObject btnGoToCredits = GameObject.Find("TopBarCoinButtonImage");

        btnGoToCash.GetComponent<Button>().onClick.AddListener(delegate {
            GameObject.Find("ScreenScroller").GetComponent<ScreenController>().MoveCameraToShopLink("CashBuySection");
        });

        btnGoToCredits.GetComponent<Button>().onClick.AddListener(delegate {
            GameObject.Find("ScreenScroller").GetComponent<ScreenController>().MoveCameraToShopLink("CoinsBuySection");
        });
    }

    private void SetUpInAppPurchasing()
    {
        iapManager = new MyIAPManager();
    }



    /// <summary>
    /// If no object with the given name exists, the method returns without touching the bar fields,
    /// and any earlier bar references stay in place.
    /// </summary>
    public void setupLoadingBar(string initScreenName = "InitScreen")
    {
        Util.DebugLog("------------ setupLoadingBar()");
        GameObject initScreen = GameObject.Find(initScreenName);

        if (initScreen)
        {
            doLoadingScreen = true;

            // The 4 pixel offset leaves room for the bar frame; for an outer width of 404 the
            // inner bar can grow to 400.
            fullWidth = initScreen.transform.Find("LoadingBar-Outter").GetComponent<RectTransform>().sizeDelta.x - 4; //offset 4
            Util.DebugLog("------------ LoadingBar-Outter is set for GameManager.moveProgressBar()");

            barInner = initScreen.transform.Find("LoadingBar-Outter").transform.Find("LoadingBar").GetComponent<RectTransform>();
            barText = initScreen.transform.Find("LoadingBar-Outter").transform.Find("LoadingText").GetComponent<Text>();
        }
    }

    /// <summary>
    /// All of the tooltip setup sits in one try block, so an exception stops every tooltip after
    /// the failing step; it is only logged and never rethrown.
    /// </summary>
    public void setupToolTips()
    {
        try
        {
            //MANAGER LEVEL
            Transform levelTrans = GameObject.Find("TopBarLevelPanel").transform;

            string barString = Translation.GetText("tooltip-managerlevel1");
            // Placeholder tokens such as "{Manager Level}" are removed from the translated text
            // rather than filled in.
            barString = barString.Replace("{Manager Level}", string.Empty);
            Util.DebugLog("--------setupToolTips() 1");
            string levelDescription = "<color=#88850FFF>" + Translation.GetText("manager-level") + "</color>" + barString;
            levelDescription += "\n\n";
            levelDescription += Translation.GetText("tooltip-managerlevel2");
            Util.DebugLog("--------setupToolTips() 2");

            // Existing listeners are removed before adding one, so repeated calls leave a single
            // handler that opens the manager screen for the current club level.
            GameObject.Find("TopBarLevelButtonZone").GetComponent<Button>().onClick.RemoveAllListeners();
            GameObject.Find("TopBarLevelButtonZone").GetComponent<Button>().onClick.AddListener(delegate {
                DrawManagerScreen(gameData.clubData.level);
            });

            Util.DebugLog("--------setupToolTips() 3");
            SetManagerLevelPointsNotification();
            Util.DebugLog("--------setupToolTips() 4");

            //CASH
            Transform cashTrans = GameObject.Find("TopBarCashPanel").transform;

            barString = Translation.GetText("tooltip-cash1");
            barString = barString.Replace("{Cash}", string.Empty);
            string cashDescription = "<color=#44862BFF>" + Translation.GetText("shopScreen-cash") + "</color>" + barString;
            cashDescription += "\n\n";
            cashDescription += Translation.GetText("tooltip-cash2");
            Util.DebugLog("--------setupToolTips() 5");
            GameObject cashToolTip = ToolTipController.Instance().CreateToolTip(cashDescription, cashTrans);
            cashTrans.GetComponent<Button>().onClick.AddListener(delegate { ToolTipController.Instance().ShowToolTip(cashToolTip, cashTrans); });
            Util.DebugLog("--------setupToolTips() 6");

            //COINS
            Transform coinsTrans = GameObject.Find("TopBarCoinsPanel").transform;

            barString = Translation.GetText("tooltip-credits");
            barString = barString.Replace("{Credits}", string.Empty);
            string coinsDescription = "<color=#E3A80CFF>" + Translation.GetText("shopScreen-credits") + "</color>" + barString;

            Util.DebugLog("--------setupToolTips() 7");
            GameObject coinsToolTip = ToolTipController.Instance().CreateToolTip(coinsDescription, coinsTrans);
            coinsTrans.GetComponent<Button>().onClick.AddListener(delegate { ToolTipController.Instance().ShowToolTip(coinsToolTip, coinsTrans); });
            Util.DebugLog("--------setupToolTips() 8");

            //TROPHIES
            Transform trophiesTrans = GameObject.Find("TrophyPanel").transform;

            barString = Translation.GetText("tooltip-trophies1");
            barString = barString.Replace("{Trophies}", string.Empty);
            string trophiesDescription = "<color=#E3A80CFF>" + Translation.GetText("trophies") + "</color>" + barString;
            trophiesDescription += "\n\n";
            trophiesDescription += Translation.GetText("tooltip-trophies2");
            Util.DebugLog("--------setupToolTips() 9");
            GameObject trophiesToolTip = ToolTipController.Instance().CreateToolTip(trophiesDescription, trophiesTrans);
            trophiesTrans.GetComponent<Button>().onClick.AddListener(delegate { ToolTipController.Instance().ShowToolTip(trophiesToolTip, trophiesTrans); });
            Util.DebugLog("--------setupToolTips() 10");

        }
        catch (Exception e)
        {
            // The log lines above are numbered, so the last one printed shows which step was
            // reached before the exception.
            Util.DebugLog("--------setupToolTips() exception");
            Util.DebugLog("--------setupToolTips() exception ex.Message" + e.Message);
            Util.DebugLog("--------setupToolTips() exception ex.StackTrace" + e.StackTrace);
        }
    }

    /// <summary>
    /// Points earned are 2 per level after the first, plus 1; points already spent on unlocks are
    /// subtracted.
    /// </summary>
    public int GetAvailableManagerLevelPoints()
    {
        // Example: at level 3 the base is (3 - 1) * 2 + 1 = 5; with unlocks of 1, 2 and 0 the
        // result is 5 - 3 = 2.
        int availablePoints = (gameData.clubData.level - 1) * 2 + 1;
        for (int i = 0; i < gameData.managerLevelUnlocksData.Length; i++)
        {
            availablePoints -= gameData.managerLevelUnlocksData[i];
        }

        return availablePoints;
    }

    /// <summary>
    /// Updates the top bar badge that counts unspent manager level points.
    /// </summary>
    public void SetManagerLevelPointsNotification()
    {
        Util.DebugLog("--------SetManagerLevelPointsNotification() 0");
        int availablePoints = GetAvailableManagerLevelPoints();
        Util.DebugLog("--------SetManagerLevelPointsNotification() 1");
        // With zero or negative points the badge is hidden.
        if (availablePoints > 0)
        {
            Util.DebugLog("--------SetManagerLevelPointsNotification() 2");
            // Even with points to spend, the badge only appears after at least two tutorial wins;
            // below that the badge is left in whatever state it already had.
            if (gameData.clubData.tutorialWins >= 2)
            {
                Util.DebugLog("--------SetManagerLevelPointsNotification() 3");
                Transform infoNotification = GameObject.Find("TopBar2(Clone)").transform.Find("TopBarLevelPanel").Find("ManagerLevelNotification");
                infoNotification.GetComponentInChildren<Text>().text = availablePoints.ToString();
                infoNotification.gameObject.SetActive(true);
                Util.DebugLog("--------SetManagerLevelPointsNotification() 4");
            }
        }
        else
        {
            // This path needs "TopBar2(Clone)" in the scene; if it is missing, Find returns null
            // and the chained call throws.
            Util.DebugLog("--------SetManagerLevelPointsNotification() 5");
            GameObject.Find("TopBar2(Clone)").transform.Find("TopBarLevelPanel").Find("ManagerLevelNotification").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Plays only when the Sfx preference is 1, always at volume 0.5.
    /// </summary>
    public void PlayClip(AudioClip audioClip, bool useAudioSource2 = false)
    {
        if (PlayerPrefs.GetInt("Sfx") == 1)
        {
            // The second AudioSource lets a clip play without cutting off the one already playing
            // on the first.
            if (useAudioSource2)
            {
                audioSource2.volume = 0.5f;
                audioSource2.clip = audioClip;
                audioSource2.Play();
            }
            else
            {
                audioSource.volume = 0.5f;
                audioSource.clip = audioClip;
                audioSource.Play();
            }
        }
    }

    /////////////////////////////////////////////
    ///OBTAIN PLAYER DATA PACK AND MANAGE CHANGE
    /////////////////////////////////////////////
    public void setPlayerDataPack(DataPackData[] pd, int dataPackID, string dataPackName, int dataPackVote, int dataPackRating, int dataPackChanged = 1, int numPackEditSlots = 0)
    {
        // Cached images are cleared first because they belong to the previous pack's players.
        DeleteCachedImages();

        gameData.dataPackData = pd;
        gameData.dataPackID = dataPackID;
        gameData.dataPackName = dataPackName;
        gameData.dataPackVote = dataPackVote;
        gameData.dataPackRating = dataPackRating;
        gameData.dataPackChanged = dataPackChanged;
        gameData.numPackEditSlots = numPackEditSlots;


        // Rebuilds the game canvas so every screen draws from the new pack data.
        recreateGameCanvas();
    }

    /////////////////////////////////////////////
    ///DOWNLOAD PlAYER IMAGES COROUTINE
    /////////////////////////////////////////////
    #region Player Images
    public string getPlayerUrl(int playerDataID, bool isActionImg = false)
    {
        // Returns an empty URL while no player data has loaded.
        if (gameData.playerData.Length == 0)
        {
            return string.Empty;
        }

        // Looks up the data pack entry whose PlayerDataID matches; the action image URL replaces
        // the normal one when isActionImg is set.
        var dataPackPlayer = gameData.dataPackData.FirstOrDefault(s => s.PlayerDataID == playerDataID);
        var playerUrl = dataPackPlayer.ImageURL;

        if (isActionImg)
        {
            playerUrl = dataPackPlayer.ImageURLAction;
        }

        return playerUrl;
    }

    ////////////////////////////////////////////
    ///PLAYER IMAGE DOWNLOAD AND CACHE FUNCTIONS
    ////////////////////////////////////////////

    public Texture2D getPlayerImage(int playerID, GameObject go = null, bool isActionImg = false, bool isBigImg = false)
    {
        // Small images are loaded asynchronously and the method returns null (the default); only
        // big images return a texture.
        var ret = default(Texture2D);
        var url = getPlayerUrl(playerID, isActionImg);

        // For a small image with no target GameObject, nothing is loaded.
        if (!isBigImg)
        {
            if (go != null)
            {
                var renderer = go.GetComponent<SpriteRenderer>();
                StartCoroutine(LoadPlayerImageFromCache(url, renderer));
            }
        }
        else
        {
            // Big images go through getPlayerImageFromURL, which receives the same object and
            // flags.
            ret = getPlayerImageFromURL(url, go, isActionImg, isBigImg);
        }
        return ret;
    }
    #endregion

    ////////////////////////////////////////////
    /// ********* DATAPACK SEGMENT ********* ///
    ////////////////////////////////////////////

    #region Data Pack Functions

    /**
     * - Creates a lookup table from the provided json data file so we can quickly parse the content and get content for TexUv calculations
     */
    public void createDPTexture(string packName)
    {
        // Two resource layouts: "gd" is a single text asset holding both parts, while any other
        // pack uses separate ".b64" and ".json" assets.
        DPTextureDataList dataJsonAsClass = null;
        if (packName == "gd")
        {
            // Resources.Load returns null when the asset is missing, and the .text access that
            // follows then throws.
            TextAsset dataPackFiles = (TextAsset)Resources.Load(packName);
            // The "gd" asset is split on commas: field 0 holds the base64 atlas JSON and field 1
            // the base64 image.
            string[] resourceFields = dataPackFiles.text.Split(new char[] { ',' });

            // Setup Texture
            var textureString = resourceFields[1];
            var textureExtractedInByteFormat = System.Convert.FromBase64String(textureString);
            // A 1x1 texture is created first; LoadImage resizes it to the decoded image's real
            // size.
            dpTextureCombinedDict[packName] = new Texture2D(1, 1);
            dpTextureCombinedDict[packName].LoadImage(textureExtractedInByteFormat);

            // Get the data json
            string base64EncodedAtlasData = resourceFields[0];
            // The atlas JSON is base64-encoded as well, so it is decoded to text before
            // JsonUtility parses it.
            byte[] data = System.Convert.FromBase64String(base64EncodedAtlasData);
            string decodedAtlasData = System.Text.Encoding.Default.GetString(data);
            dataJsonAsClass = JsonUtility.FromJson<DPTextureDataList>(decodedAtlasData);
        }
        else
        {
            // Setup the Texture
            TextAsset texturefile = (TextAsset)Resources.Load(packName + ".b64");
            // The image asset's text is the base64 form of the image file.
            byte[] imageBytes = System.Convert.FromBase64String(texturefile.text);
            dpTextureCombinedDict[packName] = new Texture2D(1, 1);
            dpTextureCombinedDict[packName].LoadImage(imageBytes);

            // Get the data json
            TextAsset dataFile = (TextAsset)Resources.Load(packName + ".json");
            // This JSON is read as plain text with no base64 step.
            var atlasDataJSON = dataFile.text;
            dataJsonAsClass = JsonUtility.FromJson<DPTextureDataList>(atlasDataJSON);
        }

        // Now lets construct a lookup table we can traverse much quicker
        dpTextureCombinedIndexDict[packName] = new Dictionary<string, DataPackTextureInfo>();
        // Copies each frame's file name and x, y, w, h rectangle into the lookup; a repeated file
        // name overwrites the earlier entry.
        for (int i = 0; i < dataJsonAsClass.frames.Length; i++)
        {
            DPTextureData frameData = dataJsonAsClass.frames[i];
            DataPackTextureInfo textureInfo = new DataPackTextureInfo();
            textureInfo.fileName = frameData.filename;
            textureInfo.h = frameData.frame.h;
            textureInfo.w = frameData.frame.w;
            textureInfo.x = frameData.frame.x;
            textureInfo.y = frameData.frame.y;
            // Assigned by indexer rather than Add, so a duplicate file name does not throw.
            dpTextureCombinedIndexDict[packName][frameData.filename] = textureInfo;
        }
    }

    #endregion
    ////////////////////////////////////////////
    /// ********* END DATAPACK SEGMENT ********* ///
    ////////////////////////////////////////////
}
