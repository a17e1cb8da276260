/*
 * Drives the club menu's per-frame work and loads the club's starting data from the server. Update
 * drains queued main-thread actions, refreshes tutorial hands and countdowns about every half
 * second, handles the back key, animates counters and the loading bar, and draws shop prices once
 * purchasing is ready. GetInitialData posts a request whose callback stores config and game data,
 * computes the server clock offset that runAllTimers later uses, and may start a match rejoin. It
 * then draws the screens and opens the socket. The start and stop timer methods set the flags that
 * runAllTimers checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class GameManager : MonoBehaviour {

    void Update() {

        if (!inMatch) {
            UpdateGoalPackProgress();
        }

        // Every queued action runs on this frame, including any queued while the loop runs, so
        // nothing waits a frame.
        while (executeOnMainThread.Count > 0) {
            executeOnMainThread.Dequeue().Invoke();
        }

        // Timer and tutorial-hand work runs at most about twice a second. runAllTimers must run
        // before the reset below, because it reads the elapsed time gathered since the last tick.
        if (timeSinceLastTimerUpdate > 0.5f) {

            if (tutorialMode && GameObject.Find("MainScreen") != null) {

                if (tutorialHandPack) {
                    GameObject.Find("MainScreen").transform.Find("TutorialHand-Pack").gameObject.SetActive(true);
                } else {
                    GameObject.Find("MainScreen").transform.Find("TutorialHand-Pack").gameObject.SetActive(false);
                }

                if (tutorialHandSquad) {
                    GameObject.Find("MainScreen").transform.Find("TutorialHand-Squad").gameObject.SetActive(true);
                } else {
                    GameObject.Find("MainScreen").transform.Find("TutorialHand-Squad").gameObject.SetActive(false);
                }

                if (tutorialHandPlayer) {
                    // The player hand sits inside the squad scroll view, so SquadScreen and this
                    // whole child path must exist whenever the main screen is found in tutorial
                    // mode.
                    GameObject.Find("SquadScreen").transform.Find("ScrollView").Find("Viewport").Find("Content").Find("Parent-TutorialHand-Player").Find("TutorialHand-Player").gameObject.SetActive(true);
                } else {
                    GameObject.Find("SquadScreen").transform.Find("ScrollView").Find("Viewport").Find("Content").Find("Parent-TutorialHand-Player").Find("TutorialHand-Player").gameObject.SetActive(false);
                }


            }

            runAllTimers();

            timeSinceLastTimerUpdate = 0f;
        } else {
            timeSinceLastTimerUpdate += Time.deltaTime;
        }


        if (Input.GetKeyDown(KeyCode.Escape)) {

            HandleBackButton();

        }


        if (updateAmountAnimationCoins) {
             updateIntTextFieldCoins();
        }

        if(updateAmountAnimation) {
            updateIntTextField();
        }

        if (doLoadingScreen) {
            if (!this.gameData.mpData.isRejoining) {
                if (GameObject.Find("InitScreen") || GameObject.Find("TempInitScreen")) {
                    if (loadingInProgress) {
                        // The chunk width is worked out once, on the first frame the bar moves.
                        // For example, fullWidth 600 and barTotal 6 give 100 per chunk.
                        if (progressChunkWidth == 0) {
                            progressChunkWidth = fullWidth / barTotal;
                        }

                        moveProgressBar();

                        // Clearing doLoadingScreen stops this block for good, so hideSplashScreen
                        // starts only once.
                        if (loadingBarFinished) {
                            loadingInProgress = false;
                            StartCoroutine(hideSplashScreen());
                            doLoadingScreen = false;
                        }
                    }
                }
            }
        }

        // The flag is set before drawing, so prices are drawn only once, and only after the IAP
        // manager is ready and the initial screens exist.
        if (!shopPricesDrawn && iapManager != null && iapManager.IsInitialised && initialScreensDrawn) {
            Util.DebugLog("Drawing shop prices for mobile");
            shopPricesDrawn = true;
            iapManager.DrawShopPrices();

        }

    }

    /// <summary>
    /// The back key closes one layer at a time: an open info box first, then any modals, and the
    /// exit prompt only when neither was open.
    /// </summary>
    private void HandleBackButton() {

        if (!InfoBox.CloseIfOpen()) {
            if (!ModalController.Instance().closeAllModals()) {
                ShowExitPrompt();
            }
        }
    }

    private void ShowExitPrompt() {
        Util.DebugLog("###GameManager.ShowExitPrompt()");

        InfoBoxButton[] buttons = {
            new InfoBoxButton(Translation.GetText("j-cancel"), 0),
            new InfoBoxButton(Translation.GetText("exit-yes"), 2)
        };

        InfoBox.Show(Translation.GetText("exit-question"), string.Empty, buttons, true, true);
    }


    /// <summary>
    /// Timers stop first so no countdown updates run against menu objects while the match scene
    /// loads.
    /// </summary>
    public void LoadMatchScene() {
        stopAllTimers();
        StartCoroutine(ChangeScene("Match"));
    }

    /// <summary>
    /// With activation held back, Unity's load progress stops at 0.9. The loop waits for that point
    /// and then lets the scene switch in.
    /// </summary>
    IEnumerator ChangeScene(string sceneName) {
        AsyncOperation async = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Single);
        async.allowSceneActivation = false;

        while (async.progress < 0.9f) {
            yield return null;
        }

        async.allowSceneActivation = true;
    }

    public void startAllTimers() {
        transferTimerStart = true;
        freePackStart = true;
        goalPackStart = true;
        slotPackStart = true;
        requestPlayerStart = true;
        leaguePackStart = true;
    }

    public void stopAllTimers()
    {
        transferTimerStart = false;
        freePackStart = false;
        goalPackStart = false;
        slotPackStart = false;
        requestPlayerStart = false;
        leaguePackStart = false;
    }

    /// <summary>
    /// Each countdown has its own controller, reduced by the elapsed time of the roughly
    /// half-second tick and reset to 1 when it runs out, so its display updates about once a
    /// second. For example, from 1 with ticks of 0.52 it goes to 0.48, then -0.04, and updates on
    /// the second tick. All but the slot pack wait until the club has at least two tutorial wins.
    /// </summary>
    public void runAllTimers() {

        currentDateTime = DateTime.UtcNow;
        // Local epoch seconds plus the offset stored by GetInitialDataCallback give the server's
        // current time.
        int serverNowSeconds = (int)(currentDateTime - epochStart).TotalSeconds + serverTimeDifference;
        if ( transferTimerStart && gameData.clubData.tutorialWins >= 2) {
            transferSecController -= timeSinceLastTimerUpdate;
            if (transferSecController <= 0) {
                updateTransferCountDown(serverNowSeconds);
                transferSecController = 1;
            }
        }

        if ( leaguePackStart && gameData.clubData.tutorialWins >= 2) {
            leaguePackSecController -= timeSinceLastTimerUpdate;
            if (leaguePackSecController <= 0) {
                updateLeaguePackCountDown(serverNowSeconds);
                leaguePackSecController = 1;
            }
        }

        if ( requestPlayerStart && gameData.clubData.tutorialWins >= 2) {
            requestPlayerSecController -= timeSinceLastTimerUpdate;
            if (requestPlayerSecController <= 0) {
                updateRequestPlayerCountDown(serverNowSeconds);
                requestPlayerSecController = 1;
            }
        }

        if ( freePackStart && gameData.clubData.tutorialWins >= 2) {
            freepackSecController -= timeSinceLastTimerUpdate;
            if (freepackSecController <= 0) {
                updateFreePackCountDown(serverNowSeconds);
                freepackSecController = 1;
            }
        }

        if ( goalPackStart && gameData.clubData.tutorialWins >= 2) {

            goalpackSecController -= timeSinceLastTimerUpdate;
            if (goalpackSecController <= 0) {
                updateGoalPackCountDown(serverNowSeconds);
                goalpackSecController = 1;
            }
        }

        if ( slotPackStart) {
            slotpackSecController -= timeSinceLastTimerUpdate;
            if (slotpackSecController <= 0) {
                updateslotPackCountDown(serverNowSeconds);
                slotpackSecController = 1;
            }
        }
    }






    public void GetInitialDataNowAuthenticated() {
        Util.DebugLog("###GameManager.GetInitialDataNowAuthenticated()");

        // get club info when authenticated is sent
        GetInitialData();
    }



    /// <summary>
    /// Push notifications start only when the club has not just finished a match.
    /// </summary>
    private void GetInitialData() {

        // push notifications
        if (!matchJustFinished) {          
            GameObject notificationManager = GameObject.Find("NotificationManager");
            if (notificationManager != null) {
               notificationManager.GetComponent<PushNotifications>().Startup();
            }
        }


        Util.DebugLog("###GameManager.GetInitialData()");
        // The request component is added to this GameObject, and the response comes back in
        // GetInitialDataCallback.
        AjaxRequest request = gameObject.AddComponent<AjaxRequest>();
        Dictionary<string, string> inputs = new Dictionary<string, string>();
        inputs.Add("postaction", "clubdataunity");


        request.Post(inputs, GetInitialDataCallback);
    }

    public void GetInitialDataCallback(UnityWebRequest response) {
        Util.DebugLog("###GameManager.GetInitialDataCallback()");

        // response
        string results = response.downloadHandler.text;
        // The whole response replaces configData and gameData, and the ability config is then set
        // locally over what the server sent.
        InitialDataDownload data = JsonUtility.FromJson<InitialDataDownload>(results);


        // get config data
        configData = data.configData;
        // get the game data
        gameData = data.gameData;

        configData.configPowerCards = AbilityCatalogue.SetupAbilityConfig();

        int localNowSeconds = (int) (DateTime.UtcNow - epochStart).TotalSeconds;
        // For example, a server time of 1000 and a local time of 990 give an offset of 10, which
        // runAllTimers adds to local time.
        serverTimeDifference = gameData.serverTime - localNowSeconds;

        // save the token for later use
        PlayerPrefs.SetString("ASDFLKJASFD2321-O4000zk", configData.configTok);
        

        initScreen = GameObject.Find("InitScreen");

        // rejoin the match still in progress, if there is one
        if (!string.IsNullOrEmpty(gameData.clubData.roomID) && gameData.clubData.roomID != "0" && !matchJustFinished) {
            Util.DebugLog("Attempting rejoin of " + gameData.clubData.roomID + ", matchJustFinished = " + matchJustFinished);

            PhotonMultiplayer photon = GameObject.Find("Multiplayer").GetComponent<PhotonMultiplayer>();
            authenticationAttempts = 0;


            // The rejoin type is always Ladder, and the rejoin is tried only when the club is not
            // in a tournament.
            GameType gameTypeReJoin = GameType.Ladder;

            if (gameData.clubData.tournamentID == 0) {
                // The first argument is true unless this data load follows a disconnection.
                photon.AttemptReJoinGame(!rejoiningMatchAfterDisconnection, gameTypeReJoin);
            }
        }

        //Set Tournmanet type before the screens get drawn if in a tournamant
        if (gameData.clubData.tournamentTypeID > 0) {
            Tournaments.instance.SetTournamentType(gameData.clubData.tournamentTypeID);
        }


        // reset for next time
        rejoiningMatchAfterDisconnection = false;

        // Screens are drawn before matchJustFinished is cleared, so drawing can still see that a
        // match just ended.
        drawInitialScreens();

        if (matchJustFinished) {
            matchJustFinished = false;
        }



        GameObject.Find("SocketClient").GetComponent<SocketClient>().InitialiseSocket(this, clan, 10f);

        // Deep links are handled only after the two tutorial wins, the same gate the countdowns
        // use.
        if (gameData.clubData.tutorialWins >= 2) {
            DeepLinking.HandleDeepLinks();
        }
    }

    IEnumerator HideAfterDelay(int messageID, float secondsDelay) {
        Util.DebugLog("------------HideAfterDelay");


        yield return new WaitForSeconds(secondsDelay);


        Util.DebugLog("------------HideAfterDelay");
    }



    /// <summary>
    /// GameObject.Find returns only active objects, so every object hidden here must still be
    /// active when this runs. A second call would get null from Find and throw.
    /// </summary>
    public void drawTutorialScreens() {

        // hide some stuff
        GameObject mainPacks = GameObject.Find("MainPacks");
        mainPacks.transform.Find("FreePack").gameObject.SetActive(false);
        mainPacks.transform.Find("GoalPack").gameObject.SetActive(false);

        GameObject.Find("MainScreen").transform.Find("Vid-FacebookButtons").gameObject.SetActive(false);


        GameObject.Find("AchievementsButton").SetActive(false);
        GameObject.Find("LeaderboardsButton").SetActive(false);
        GameObject.Find("UpdatesButton").SetActive(false);
        GameObject.Find("TVScreenButton").SetActive(false);
        GameObject.Find("TrophyPanel").SetActive(false);

        GameObject.Find("TournamentsButton").SetActive(false);
        GameObject.Find("FriendliesButton").SetActive(false);


        GameObject tutorialPanel = GameObject.Find("TutorialPanel");
        if (tutorialPanel != null) {

                tutorialPanel.transform.Find("TutorialProgressText").GetComponent<Text>().text = Translation.GetText("tutorial-title");
                tutorialPanel.transform.Find("TutorialMultiplayerText").GetComponent<Text>().text = Translation.GetText("tutorial-info");



                RectTransform panelProgressRectTransform = tutorialPanel.transform.Find("TutorialProgressBar").GetComponent<RectTransform>();
                RectTransform panelProgressInnerRectTransform = tutorialPanel.transform.Find("TutorialProgressBar").Find("Tutorial-ProgressInner").GetComponent<RectTransform>();
                float panelProgressRectTransformWidth = panelProgressRectTransform.GetComponent<RectTransform>().rect.width;

                float progress = 1f;

                // Progress is wins out of two. For example, 1 win gives 0.5, so a 400-wide bar
                // fills 200, while 2 or more wins are capped at 0.96 so the bar is drawn just
                // short of full.
                progress = gameData.clubData.tutorialWins / 2f;
                progress = progress >= 1 ? .96f : progress;

                panelProgressInnerRectTransform.sizeDelta = new Vector2((panelProgressRectTransformWidth * progress), panelProgressInnerRectTransform.sizeDelta.y);
                // The sprite renderer is resized too, because changing the rect's size does not
                // resize the sprite.
                panelProgressInnerRectTransform.GetComponent<SpriteRenderer>().size = new Vector2((panelProgressRectTransformWidth * progress), panelProgressInnerRectTransform.GetComponent<SpriteRenderer>().size.y);
                tutorialPanel.transform.Find("TutorialProgressBar").Find("Tutorial-ProgressText").GetComponent<Text>().text = (gameData.clubData.tutorialWins + " / " + 2);
            
        }




        GameObject.Find("PlayerCardsSection").SetActive(false);
        GameObject.Find("CardPacksSection").SetActive(false);
        GameObject.Find("CoinsBuySection").SetActive(false);
        GameObject.Find("CashBuySection").SetActive(false);
        GameObject.Find("KitBuySection").SetActive(false);

        GameObject.Find("ShopUnlocksText").GetComponent<Text>().text = Translation.GetText("unlocks-shop");
        GameObject.Find("ShopUnlocksText1").GetComponent<Text>().text = Util.GetArenaLevelName(1);

        GameObject.Find("ScreenScroller/ChallengeScreen").transform.Find("BottomPanel").gameObject.SetActive( true);
        GameObject.Find("ScreenScroller/ChallengeScreen/BottomPanel/ScrollView").transform.Find("NoChallengePanel").gameObject.SetActive( true);
        GameObject.Find("ScreenScroller/ChallengeScreen/BottomPanel/ScrollView/NoChallengePanel").transform.Find("ChallengeUnlocksText").GetComponent<Text>().text = Translation.GetText("unlocks-tournaments");
        GameObject.Find("ScreenScroller/ChallengeScreen/BottomPanel/ScrollView/NoChallengePanel").transform.Find("ChallengeUnlocksText1").GetComponent<Text>().text = Util.GetArenaLevelName(1);

        GameObject.Find("ScreenScroller").transform.Find("ChallengeScreen").Find("Tournaments").gameObject.SetActive(false);
        GameObject.Find("ScreenScroller").transform.Find("ChallengeScreen").Find("TabsPanel").gameObject.SetActive(false);



        // Tactics are saved after the tutorial layout is set up.
        SaveTactics();



    }


    public void checkUnClaimedAchievements() {
        ServerAchievement[] achievements = gameData.achievementsData;
        Achievements achievementsInstance = new Achievements();

        int claimleft = 0;
        // Only achievements that are achieved but not yet claimed are counted. For example, three
        // achieved with one claimed gives a badge of 2, and zero hides the badge.
        for (var i = 0; i < achievements.Length; i++) {
            var achievement = achievements[i];
            if (achievement.achieved == 1 && achievement.claimed == 0) {
                claimleft++;
            }

        }
        if (claimleft > 0) {
            GameObject.Find("AchievementsButton").transform.Find("AchievementNotification").gameObject.SetActive(true);
            GameObject.Find("AchievementsButton").transform.Find("AchievementNotification").Find("Text").GetComponent<Text>().text = claimleft.ToString();
        } else {
            GameObject.Find("AchievementsButton").transform.Find("AchievementNotification").gameObject.SetActive(false);
        }
    }


}
