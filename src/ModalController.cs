/*
 * Manages a stack of UI popups drawn over one shared click-to-close backdrop. displayModal
 * instantiates a prefab under that backdrop, which it creates for the first modal. It wires the
 * header's title, close and back controls, gives the modal sorting layers based on how many modals
 * are already active, and pushes it on modalStack. closeModal pops and destroys the top modal and
 * recomputes the backdrop's layer; when numModals reaches zero it destroys the backdrop and
 * re-enables swipe input, and closeAllModals repeats this until the stack is empty. Update runs
 * two timers: one restores fixture share buttons, the other refreshes a slot pack countdown once a
 * second.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using SimpleJSON;
using UnityEngine.SceneManagement;

public partial class ModalController : MonoBehaviour
{
	public GameObject modalTopPanel;
	public GameObject modalPanel;
	public GameObject playerModal;
	public GameObject playerShopModal;
	public GameObject packModal;
	public GameObject cashModal;
	public GameObject settingsModal;
	public GameObject leaderboardModal;
	public GameObject languageModal;
	public GameObject changeNameModal;
	public GameObject playerProfileModal;
	public GameObject clanModal;
	public GameObject clanBadgeModal;
	public GameObject clanCountryModal;
	public GameObject clanHomeKitModal;
	public GameObject clanSettingsModal;
	public GameObject playerCard;
	public GameObject tacticCardOriginal;
	public GameObject powerCard;
	public GameObject powerCardModal;
	public GameObject tacticsTemplate;
	public GameObject noCreditsModal;
	public GameObject arenasModal;
	public GameObject arenasInfoModal;
	public GameObject achievementsModal;
	public GameObject dataPackModal;
	public GameObject requestPlayersModal;
	public GameObject dataPackList;
	public GameObject dataPackEditor;
	public GameObject donationsMessage;
	public GameObject dataPackNoDataPackModal;
	public GameObject smallCardTemplate;
	public GameObject rateAppModal;
	public GameObject newOrOldDeviceModal;
	public GameObject androidOrOtherDeviceModal;
	public GameObject linkCodeModal;
	public GameObject enterLinkCodeModal;
	public GameObject pleaseLoginToSocialModal;
	public GameObject shareFixtureModal;
	public GameObject friendlyModal;
	public GameObject facebookFriendModal;
	public GameObject newFeaturesModal;
	public GameObject newPlayersModal;
	public GameObject cdkeyModal;
	public GameObject gameInviteModal;
	
	public GameObject activityModal;
	
	public GameObject fixtureRow;
	public GameObject fixtureRowHitbox;
	public GameObject playerRow;
    public GameObject infoRowText;
	public GameObject infoRowTextHitbox;
	public GameObject infoRowTextUpdate;
	public GameObject infoRowTextUpdateHitbox;
	public GameObject infoRowVideo;
	public GameObject infoRowVideoHitbox;
    public GameObject loadMoreButton;
	public GameObject loadMoreButtonHitbox;
    public GameObject clanInviteRow;
    public GameObject clanInviteRowHitbox;
	public GameObject friendRequestRow;
	public GameObject friendRequestRowHitBox;
    public GameObject friendsModal;
    public GameObject genericModal;
	public GameObject friendlyRulesModal;
    public GameObject buyKitModal;
    public GameObject chooseKitModal;
    public GameObject crossPromoModal;
    public GameObject friendliesPickerModal;

    private Settings settings;
    private Translation translation;
    private Clan clan;

	private bool modalSetupInProgress = false;
    /// <summary>
    /// The top entry is the most recently displayed modal, and closeModal always pops the top, so
    /// modals close in reverse order of opening.
    /// </summary>
    private Stack<GameObject> modalStack = new Stack<GameObject>();
    /// <summary>
    /// Backdrop instance that parents every open modal; it exists only while numModals is above
    /// zero.
    /// </summary>
    private GameObject activeModalPanel;
    /// <summary>
    /// Counts opens made through displayModal and displayRateModal minus closes; this counter, not
    /// modalStack, decides when the backdrop is created and destroyed.
    /// </summary>
    private int numModals;

    private GameManager gm;
    /// <summary>
    /// While false, Update counts showFixtureShareTimer down in seconds and turns the fixture share
    /// buttons back on when it reaches zero.
    /// </summary>
    private bool showFixtureShareButton = true;
    private double showFixtureShareTimer = 0;

    private GameObject slotPackCreditAmount;
    private int CreditAmountLeft;
    /// <summary>
    /// Unlock moment in Unix seconds on the server's clock; updateslotPackCountDown compares it
    /// with a server-adjusted now.
    /// </summary>
    private double slotPackUnlockTime;
    /// <summary>
    /// Starts at one second and is reset to one after each refresh, so the countdown text updates
    /// once per second instead of every frame.
    /// </summary>
    private double slotPackTickTimer = 1;
    /// <summary>
    /// Unix epoch, subtracted from UtcNow to turn the current time into Unix seconds.
    /// </summary>
    private System.DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
    /// <summary>
    /// Gates the countdown in Update; it is cleared when the unlock time passes and whenever
    /// closeModal gets past its tutorial guards.
    /// </summary>
    private bool slotPackStart;
    private GameObject slotPackTimerHourOutter;
    private GameObject slotPackTimerMinuteOutter;
    private GameObject slotPackTimerSecondsOutter;

	public ModalContentsManager modalContentManager;

	private GameObject currentlyVisibleCamera;

    private int selectedFriendlyArena;
    private int selectedBetAmountIndex = 0;
	/// <summary>
	/// Values picked by selectedBetAmountIndex, so the default index 0 selects 0.
	/// </summary>
	private List<int> betAmounts = new List<int>(){0, 5, 10, 25, 50, 100};
	private GameObject betPanel;
    private GameObject CloneHolder;
	public bool showNewPlayerModal = false; //Used to show the new player model if the game is backgrounded and then foregrounded

    /// <summary>
    /// Name of the prefab last passed to displayModal; another call with the same prefab is refused
    /// until closeModal resets this to empty.
    /// </summary>
    private string lastModalOpened = string.Empty;

    /// <summary>
    /// closeModal reads this through Instance() after popping, to decide whether to swap the small
    /// invite banner for the full one.
    /// </summary>
    public int ModalCount
    {
        get { return modalStack.Count; }
    }

    void Start()
	{
        // Each lookup needs a scene object with exactly that name; if one is missing, Find returns
        // null and the chained GetComponent throws.
        settings = GameObject.Find("Settings").GetComponent<Settings>();
        translation = GameObject.Find("Startup").GetComponent<Translation>();
        clan = GameObject.Find("Clan").GetComponent<Clan>();
        gm = GameObject.Find("GameManager").GetComponent<GameManager>();
		modalContentManager = GameObject.Find("ModalCanvas").transform.Find("ModalContents").GetComponent<ModalContentsManager>();
	}

    private void Update()
    {
        // On Android, Unity reports the hardware back button as Escape, so back also closes every
        // modal.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            closeAllModals();
        }

        if (!showFixtureShareButton)
        {
            showFixtureShareTimer -= Time.deltaTime;
            if (showFixtureShareTimer <= 0)
            {
                showFixtureShareButton = true;
                // Only rows whose ReplayNotAvailable child is hidden get the share button back;
                // the other rows keep their state.
                GameObject[] fixtureRows = GameObject.FindGameObjectsWithTag("FixtureRowPanel");
                for (int i = 0; i < fixtureRows.Length; i++)
                {
                    if (!fixtureRows[i].transform.Find("ReplayNotAvailable").gameObject.GetActive())
                    {
                        fixtureRows[i].transform.Find("FixtureShareButton").gameObject.SetActive(true);
                        fixtureRows[i].transform.Find("FixtureShareButtonDisabled").gameObject.SetActive(false);
                    }
                }
            }
        }

		// Counts down real seconds between refreshes while a slot pack countdown is running.
		if(slotPackStart)
		{
			slotPackTickTimer -=Time.deltaTime;
			if(slotPackTickTimer <= 0)
			{
				updateslotPackCountDown();
				slotPackTickTimer = 1;
			}
		}
    }

    public void updateslotPackCountDown()
    {
		// This local gm hides the field and is looked up again on each call.
		GameManager gm = GameObject.Find("GameManager").GetComponent<GameManager>();
		// The int cast drops fractional seconds, and adding serverTimeDifference puts now on the
		// same clock as slotPackUnlockTime.
		int now = (int)(System.DateTime.UtcNow - epochStart).TotalSeconds  + gm.serverTimeDifference;
        
        // Once the unlock time is in the past, the countdown stops and whatever modal is on top of
        // the stack is closed.
        if (slotPackUnlockTime < now)
        {
            slotPackStart = false;
            closeModal();
        }
        else
        {
		    // Example: with 3725 seconds left, wholeMinutesLeft is 62, days 0, hours 1, minutes 2
		    // and seconds 5, so the text reads "01:02" and ".05", and the cost is ceil(62/10) = 7.
		    float totalTimer = Mathf.Abs((float)(now - slotPackUnlockTime));
			float wholeMinutesLeft = Mathf.Floor (totalTimer / 60);

            // Whole days are subtracted but never displayed, and hours is taken modulo 24, so a
            // 26-hour wait shows as "02:".
            float day = Mathf.Floor(totalTimer / 86400);
            totalTimer -= day * 86400;

            float hours = Mathf.Floor(totalTimer / 3600) % 24;
            totalTimer -= hours * 3600;

            float minutes = Mathf.Floor(totalTimer / 60) % 60;     
            totalTimer -= minutes * 60;
            
            float seconds = Mathf.Floor(totalTimer % 60);
            
            slotPackTimerMinuteOutter.SetActive(true);
            slotPackTimerSecondsOutter.SetActive(true);

            slotPackTimerMinuteOutter.transform.GetComponent<Text>().text = hours.ToString("00") + ":" + minutes.ToString("00");
            slotPackTimerSecondsOutter.transform.GetComponent<Text>().text = "." + seconds.ToString("00");

			// One credit for each started block of ten whole minutes. With under a minute left the
			// value is 0 and is raised to 1, so the cost is never below one credit.
			float slotpackCost = Mathf.Ceil(wholeMinutesLeft / 10);
			
			if(slotpackCost < 1)
				slotpackCost = 1;
	
			slotPackCreditAmount.GetComponent<Text>().text = slotpackCost.ToString();


			// The cost turns red when the club's credits are below it, and white otherwise.
			if(slotpackCost > gm.gameData.clubData.credits)
			{
				slotPackCreditAmount.GetComponent<Text>().color = Util.HexToColour("FF0000");
			}
			else
			{
				slotPackCreditAmount.GetComponent<Text>().color = Color.white;
			}
        }
	}

	/// <summary>
	/// Cached singleton reference, filled lazily by Instance().
	/// </summary>
	static private ModalController modalPanelController;

	/// <summary>
	/// The first call searches the scene and caches the controller it finds; if there is none it
	/// logs an error and returns null, and it searches again on the next call.
	/// </summary>
	static public ModalController Instance()
	{
		//if we dont have an [ModalController] instance set yet
		if (!modalPanelController)
		{
		    //check if we have an ModalController in the scene
		    modalPanelController = FindObjectOfType(typeof (ModalController)) as ModalController;
            
            
		    //if we dont have one, lets give an error;
		    if (!modalPanelController) 
		        Debug.LogError ("There needs to be one active ModalController script on a GameObject in your scene.");
		}
        
		return modalPanelController;
	}

    /// <summary>
    /// Creates the backdrop under this object's parent, sized to fill the parent rect and centred.
    /// Clicking the backdrop closes only the top modal.
    /// </summary>
    private void showModalPanel()
    {
        var parentRect = (RectTransform)transform.parent;
        activeModalPanel = Instantiate(modalPanel, parentRect, false);
        activeModalPanel.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(parentRect.rect.width, parentRect.rect.height);

		activeModalPanel.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2 (0, 0);
        activeModalPanel.GetComponent<Button>().onClick.AddListener(delegate() {
            closeModal();
		});
    }

    /// <summary>
    /// Returns the new instance, or null when the same prefab was the last one opened. The
    /// modalLayer argument is overwritten below: the layer is recomputed as 1 plus the number of
    /// active modals under the backdrop.
    /// </summary>
    public GameObject displayModal(GameObject newModalPrefab, string title, int modalLayer = 1, bool useBackButton = false, bool hideCloseButton=false)
    {
        if ((newModalPrefab.name != lastModalOpened))
        {
            // Draggable elements stay disabled while modals are open; closeModal turns them back
            // on.
            Util.ToggleDraggableElements(false);
            //If this is the first modal to be opened, create a new one
            if (numModals == 0)
            {
                showModalPanel();
            }
            modalLayer = 1;
            

            // In back-button mode HideAllModals is called instead of counting active children, so
            // the layer stays at 1.
            if (useBackButton)
            {
                HideAllModals();
            }
            else
            {
                // Example: with two modals visible the layer becomes 3, so the sorting layers used
                // are "Modal3" and "ModalText3".
                for (int i = 0; i < activeModalPanel.transform.childCount; i++)
                {
                    if (activeModalPanel.transform.GetChild(i).gameObject.GetActive())
                    {
                        //Count active modals to get correct layer
                        modalLayer += 1;
                    }
                }
            }
            
            numModals += 1;
            if (modalLayer > 1)
            {
                // The backdrop moves to the same "Modal"+n sorting layer that the new modal's
                // sprites get below.
                activeModalPanel.GetComponent<SpriteRenderer>().sortingLayerName = "Modal" + modalLayer.ToString();
            }
            var newModal = Instantiate(newModalPrefab, activeModalPanel.transform, false);
            // The modal is a child of the backdrop, and UI clicks bubble up to the nearest click
            // handler. This Button, with no visual transition, catches clicks on the modal body so
            // they never reach the backdrop's close listener.
            var button = newModal.AddComponent<Button>();
            button.transition = Selectable.Transition.None;
            if(newModal.GetComponent<ClickableUIElement>() == null)
            {
                newModal.AddComponent<ClickableUIElement>();
            }

            // Only prefabs with a TopPanel child get the shared header, so the title, close and
            // back wiring all depend on it.
            if (newModal.transform.Find("TopPanel") != null)
            {
                var parentRect = (RectTransform)newModal.transform.Find("TopPanel");
                GameObject topPanel = Instantiate(modalTopPanel, parentRect, false);
                topPanel.name = "ModalTopPanel";

                topPanel.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(parentRect.rect.width, parentRect.rect.height);

                topPanel.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);

                GameObject closeBtn = newModal.transform.Find("TopPanel").Find("ModalTopPanel").Find("CloseButton").gameObject;
                if (closeBtn != null)
                {
                    // The close button is either hidden, closes every modal in back-button mode,
                    // or closes just this modal and reactivates the current modal camera.
                    if (hideCloseButton)
                    {
                        closeBtn.SetActive(false);
                    }

                    else if (useBackButton)
                    {
                        closeBtn.GetComponent<Button>().onClick.AddListener(delegate ()
                        {
                            closeAllModals();
                        });
                    }
                    else
                    {
                        closeBtn.GetComponent<Button>().onClick.AddListener(delegate ()
                        {
                            closeModal();
							SetActiveCurrentModalCamera(true);
                        });
                        }
                        if (modalLayer > 1)
                    {
                        closeBtn.GetComponent<SpriteRenderer>().sortingLayerName = "Modal" + modalLayer.ToString();
                    }

                    
                }
                

                newModal.transform.Find("TopPanel").Find("ModalTopPanel").Find("TitleText").GetComponent<Text>().text = title;
            
                    // The back button always gets modalBack, but it is shown only in back-button
                    // mode when another modal is already open, and in that case the modal's
                    // Animator is disabled.
                    GameObject backBtn = newModal.transform.Find("TopPanel").Find("ModalTopPanel").Find("BackButton").gameObject;
                backBtn.GetComponent<Button>().onClick.AddListener(modalBack);

                if (useBackButton && numModals > 1)
                {
                    backBtn.SetActive(true);
					Animator modalAnim = newModal.GetComponent<Animator> ();
                    if (modalAnim != null)
                    {
                        modalAnim.enabled = false;
                    }
                }
                else
                {
                    backBtn.SetActive(false);
                }

            }

            // An optional ClosePanel footer gives a second button that closes the top modal and
            // carries the translated "close" label.
            Transform closePanel = newModal.transform.Find("ClosePanel");
            if (closePanel != null)
            {
                Button closePanelBtn = closePanel.Find("CloseButton").GetComponent<Button>();
                closePanelBtn.onClick.AddListener(delegate ()
                {
                    closeModal();
                });
                closePanelBtn.transform.Find("Text").GetComponent<Text>().text = Translation.GetText("close");
            }

            SpriteRenderer[] renderers = newModal.GetComponentsInChildren<SpriteRenderer>();
            // Above layer 1, the modal's Canvas moves to "ModalText"+n and every child sprite to
            // "Modal"+n.
            if (modalLayer > 1)
            {

                Canvas canvas = newModal.GetComponent<Canvas>();
                if (canvas != null)
                {
                    canvas.sortingLayerName = "ModalText" + modalLayer.ToString();
                }

                foreach (SpriteRenderer rend in renderers)
                {
                    rend.sortingLayerName = "Modal" + modalLayer.ToString();
                }
            }

            modalStack.Push(newModal);

        

            newModal.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);

            // Screen swipes stay off while any modal is open; closeModal turns them back on when
            // the last one closes.
            GameObject.Find("TouchInput").GetComponent<MobileInput>().SetSwipeState(false);//make sure we disable the swipe on screen

            // The prefab name is stored rather than the instance name, which carries a "(Clone)"
            // suffix and may be renamed by the caller.
            lastModalOpened = newModalPrefab.name;
            return newModal;
        }
        else
        {
            Util.DebugLog("This modal was opened last, prevented a duplicate from opening.");
        }
        
        return null;
        
    }

    /// <summary>
    /// A reduced open path: there is no duplicate check, layer handling, title or draggable
    /// toggling. The postfix increment creates the backdrop when the count was 0, and the close
    /// button is looked up directly under TopPanel.
    /// </summary>
    private GameObject displayRateModal(GameObject newModalPrefab)
    {

        //If this is the first modal to be opened, create a new one
        if (numModals++ == 0)
        {
            showModalPanel();
        }
        
        var newModal = Instantiate(newModalPrefab, activeModalPanel.transform, false);

        GameObject closeBtn = newModal.transform.Find("TopPanel").Find("CloseButton").gameObject;
        if (closeBtn != null)
        {
            closeBtn.GetComponent<Button>().onClick.AddListener(delegate () {
                closeModal();
            });
        }
        Button button = newModal.AddComponent<Button>();
        button.transition = Selectable.Transition.None;


        modalStack.Push(newModal);

        newModal.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);

        GameObject.Find("TouchInput").GetComponent<MobileInput>().SetSwipeState(false);//make sure we disable the swipe on screen

        return newModal;
    }

    /// <summary>
    /// Stack enumeration runs from top to bottom and each match overwrites the last, so this
    /// returns the earliest-opened modal with that name, or null.
    /// </summary>
    private GameObject getOpenModal(string name)
    {
        GameObject modalObj = null;
        foreach(GameObject go in modalStack)
        {
            if(go.name == name)
            {
                modalObj = go;
            }
        }

        return modalObj;
    }

    /// <summary>
    /// The tutorial guards below return before anything is popped, so in those states no modal
    /// closes and numModals is unchanged.
    /// </summary>
    public void closeModal()
    {
		// This runs before the guards, so draggable elements are re-enabled even when a guard
		// keeps the modal open.
		Util.ToggleDraggableElements(true);

		//Tutorial intercepts
		gm = GameObject.Find("GameManager").GetComponent<GameManager>();
		// While forceTutorial is 1, no modal can be closed.
		if(gm.gameData.clubData.forceTutorial == 1)
		{
			return;
		}
		
		//Forces the tutorial to show the arena modal after completing the first left hand pack
		if(gm.gameData.clubData.slot1PackLevel > 0 && gm.tutorialMode)
		{
			gm.tutorialHandPack = true;
		}

        //prevents the username modal from closing if we haven't got enough games played
		if (gm.gameData.clubData.tutorialWins == 1 && gm.gameData.clubData.changeNameCounter == 0)
		{
            return;
		}

        // A third guard keeps modals open at three tutorial wins until a data pack has been chosen
        // or changed.
        if (gm.gameData.clubData.tutorialWins == 3 && gm.gameData.dataPackID == 0 && gm.gameData.dataPackChanged == 0)
        {
            return;
        }

       // Closing any modal stops the slot pack countdown.
       slotPackStart = false;
        GameObject.Find("MenuGlobals").GetComponent<PlayerDropDownController>().HideDropDown();
        GameObject topModal = modalStack.Pop();
        Destroy(topModal);
        // These checks compare instance names as Instantiate made them, with the "(Clone)" suffix,
        // so a modal renamed after opening, such as LeaderboardModal, never matches.
        if (topModal.name == "PackInfoModel(Clone)") //Displays arenas modal over fullscreen arena display.
        {
            GameObject arenaPanel = GameObject.Find("ArenasModal(Clone)/BottomPanel/ScrollView/ArenasPanel");
            arenaPanel.SetActive(true);
            SetActiveCurrentModalCamera(true);
        }
		if(topModal.name == "PlayerCardModal(Clone)"  && GameObject.Find("ArenasModal(Clone)") != null)
		{
			GameObject arenaPanel = GameObject.Find("ArenasModal(Clone)/BottomPanel/ScrollView/ArenasPanel");
			arenaPanel.SetActive(true);
		}
        if (topModal.name == "FriendlyModal(Clone)")
        {
            CancelDirectFriendlyGame();
        }
		// Requires GeneralCanvas with both invite children. After the last modal is popped, a
		// visible small invite is replaced by the full one with its animation off.
		GameObject popDownInviteSmall = GameObject.Find ("GeneralCanvas").transform.Find ("PopDownInviteSmall").gameObject;
		GameObject popDownInvite =  GameObject.Find ("GeneralCanvas").transform.Find ("PopDownInvite").gameObject;
		if (Instance ().ModalCount == 0 && popDownInviteSmall.activeInHierarchy) {
			popDownInvite.SetActive (true);
			popDownInviteSmall.SetActive (false);
			popDownInvite.GetComponent<Animator> ().enabled = false;
		}

        // Destroy takes effect only at the end of the frame, so the popped modal is still counted
        // as an active child here; that is why one is subtracted afterwards.
        numModals -= 1;
        int count = 0;
        for (int i = 0; i < activeModalPanel.transform.childCount; i++)
        {
            if (activeModalPanel.transform.GetChild(i).gameObject.GetActive())
            {
                //Count active modals to get correct layer
                count += 1;
            }
        }
        // Example: with three modals open before the close, 3 active children minus 1 gives 2, so
        // the layer is "Modal2"; a result of 1 or less falls back to the plain "Modal" layer.
        count -= 1;
        if (count <= 1)
        {
            activeModalPanel.GetComponent<SpriteRenderer>().sortingLayerName = "Modal";
        }
        else
        {
            activeModalPanel.GetComponent<SpriteRenderer>().sortingLayerName = "Modal" + count.ToString();
        }

        //Ok it's all gone remove the blanket
        if (numModals == 0)
        {
            Destroy(activeModalPanel);
            GameObject.Find("TouchInput").GetComponent<MobileInput>().SetSwipeState(true);//make sure we re enable the swipe on screen so it works around the UI
        }

		//Reseting this allows modals to be opened seperately
		lastModalOpened = ""; 

    }

    /// <summary>
    /// Closes the top modal, then makes the modal now on top active again.
    /// </summary>
    public void modalBack()
    {
        closeModal();
        GameObject openModal = modalStack.Peek();
        if (openModal != null)
        {
            openModal.SetActive(true);
        }
    }

    /// <summary>
    /// Returns true once at least one close has been attempted. The 1000-iteration cap matters
    /// because a tutorial guard in closeModal can leave the stack unchanged on every call.
    /// </summary>
    public bool closeAllModals()
    {
        bool startGame = false;		// A condition to allow the menu to start the game after closing the tutorial confirmation modals.
        int i = 0;
        while(modalStack.Count > 0)
        {
            if (i++ > 999)
                break;      // Safety mechanism to avoid an infinite loop.

            closeModal();
            startGame = true;
        }

        return startGame;


    }

    #region leaderboard
    /// <summary>
    /// The response is cached in leaderboardData for the controller's lifetime. The first call
    /// posts a request through an AjaxRequest component added to this object, and later calls show
    /// the players panel at once.
    /// </summary>
    private void GetLeaderboardData()
    {
        if (leaderboardData == null)
        {
            AjaxRequest ajax = gameObject.AddComponent<AjaxRequest>();
            var formData = new Dictionary<string, string>();
            formData.Add("postaction", "leaderboarddata");

            ajax.Post(formData, GetLeaderboardDataCallback);
        }
        else
        {
            ShowLeaderboardPanel(LEADERBOARD_PLAYERS_PANEL);
        }
    }

    /// <summary>
    /// Stores the raw response text as is, then opens the players tab.
    /// </summary>
    private void GetLeaderboardDataCallback(UnityEngine.Networking.UnityWebRequest response)
    {
        leaderboardData = response.downloadHandler.text;
        ShowLeaderboardPanel(LEADERBOARD_PLAYERS_PANEL);
    }

	public void ShowLeaderboardModal()
    {
        // A null result means the prefab was the last modal opened, so no second copy is set up.
        var leaderboardModalInstance = displayModal(leaderboardModal, Translation.GetText("leaderboard"), modalLayer:1);
        // Already the last modal opened: displayModal opens no second one.
        if (leaderboardModalInstance == null)
        {
            return;
        }
        // The rename removes the "(Clone)" suffix, so closeModal's name checks never match this
        // modal.
        leaderboardModalInstance.name = "LeaderboardModal";
        Transform tabsPanel = leaderboardModalInstance.transform.Find("TabsPanel");
        // The normal loading spinner and text are shown and the replay variants hidden until a
        // panel is displayed.
        leaderboardModalInstance.transform.Find("BottomPanel").Find("LoadingPanel").Find("LoadSpin").gameObject.SetActive(true);
        leaderboardModalInstance.transform.Find("BottomPanel").Find("LoadingPanel").Find("Text").gameObject.SetActive(true);
		leaderboardModalInstance.transform.Find("BottomPanel").Find("LoadingPanel").Find("LoadSpin-Replay").gameObject.SetActive(false);
        leaderboardModalInstance.transform.Find("BottomPanel").Find("LoadingPanel").Find("Text-Replay").gameObject.SetActive(false);
        leaderboardModalInstance.transform.Find("BottomPanel").Find("LoadingPanel").gameObject.SetActive(true);
		leaderboardModalInstance.transform.Find("BottomPanel").Find("LoadingPanel").Find("Text").GetComponent<Text>().text =
            Translation.GetText("loading") + "...";
        leaderboardModalInstance.transform.Find("BottomPanel").Find("LoadingPanel").Find("Text-Replay").GetComponent<Text>().text = 
            Translation.GetText("loading") + "...";
        //Players Button
        Button playersButton = tabsPanel.Find("PlayersButton").GetComponent<Button>();
        playersButton.transform.Find("Text").GetComponent<Text>().text = Translation.GetText("string-players");
        playersButton.onClick.AddListener(() => { ShowLeaderboardPanel(LEADERBOARD_PLAYERS_PANEL); });
        // The players tab is the default selection, so its sprite colour is stored as the
        // active-tab colour.
        activeTabColour = playersButton.GetComponent<SpriteRenderer>().color;

        Button clubsButton = tabsPanel.Find("ClubsButton").GetComponent<Button>();
        clubsButton.transform.Find("Text").GetComponent<Text>().text = Translation.GetText("string-clubs");
        clubsButton.onClick.AddListener(() =>
        {
            ShowLeaderboardPanel(LEADERBOARD_CLUBS_PANEL);
        });

		Button replaysButton = tabsPanel.Find ("ReplaysButton").GetComponent<Button>();
        replaysButton.transform.Find("Text").GetComponent<Text>().text = Translation.GetText("match-replays");
        Transform replayButtonsPanel = leaderboardModalInstance.transform.Find("ReplayButtonPanel");
        replayButtonsPanel.gameObject.SetActive(false);
        replaysButton.onClick.AddListener(() => {
            // The replay tab opens at the arena level derived from the club's gamePoints at the
            // moment of the click.
            ShowLeaderboardPanel(LEADERBOARD_REPLAYS_PANEL, Util.GetArenaLevel(gm.gameData.clubData.gamePoints));
        });


		GetLeaderboardData();
	}
    #endregion


    #region leaderboard tabs
    /// <summary>
    /// Raw leaderboard response; it stays null until the first fetch completes, which is how
    /// GetLeaderboardData decides whether to request.
    /// </summary>
    private string leaderboardData;
    private Color activeTabColour;
    private Color inactiveTabColour;
    /// <summary>
    /// Tab indices passed to ShowLeaderboardPanel.
    /// </summary>
    private const int LEADERBOARD_PLAYERS_PANEL = 0;
    private const int LEADERBOARD_CLUBS_PANEL = 1;
    private const int LEADERBOARD_FRIENDS_PANEL = 2;
	private const int LEADERBOARD_REPLAYS_PANEL = 3;
	private int replayArena = 1;
    #endregion


    #region news
    private const int NEWS_PANEL = 0;
    private const int DAILY_LOGINS_PANEL = 1;
    private const int REWARDS_PANEL = 2;
	private const int FIXTURES_PANEL = 3;
    #endregion


    private List<int> panelsToMake = new List<int>();


		#region TV and tournaments
	private string fixtureData;
	private GameObject friendlyModalLoadingPanel;
	private int friendlyRequestedCid;
	private int friendlyRequesterCid;
	private bool leftApp;

	public int currentMaxInfoPanels = 0;
	public int currentNewsArticle = 0;


	private string tvFixtureData;

	private Dictionary<int, string> clanLeaderboardData;
	private GameObject dpList;
    #endregion


    #region league details
    private const int LEAGUE_INFO_PANEL = 0;
    private const int LEAGUE_PACK_PANEL = 1;
    #endregion

    #region reward packs
    private int challengeArena;
    #endregion

    #region arenas panel
    private const int Achievement_Panel = 0;
    private const int Challenges_Panel = 1;
    #endregion

	#region new features

	private GameObject newFeaturesModalInstance;
	private int maxFeaturePages;
	public const int NEW_FEATURES_MAX_PAGES = 3;
	private int newFeaturesPage = 1;

	#endregion

}
