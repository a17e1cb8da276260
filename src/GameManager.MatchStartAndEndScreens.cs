/*
 * Updates the client after a pack purchase, serves per-level match settings, saves tactics, starts
 * a match, and builds the tutorial-stage and end-of-match screens under MatchCanvas. Both end
 * screens follow the same path: instantiate a prefab stretched to the canvas, fill its text from
 * Translation and gameData, show or hide panels for the match mode, and wire the continue button.
 * The end-match screen builds its four stat bars through drawEndMatchScreenStats and
 * drawEndMatchScreenStatsPanel, and each bar starts its animation after a delay. The methods share
 * gameData, endTutorialStageScreenObj, endMatchScreenContinued and the match flags cleared by
 * resetMatchFlags. For tournaments, endMatchScreenContinued is set false before
 * TournamentContinueTimeout starts, because that coroutine reads the flag.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine.Analytics;

public partial class GameManager : MonoBehaviour
{
  /// <summary>
  /// Handles the server reply to a pack purchase. On success it copies the new pack, player, club
  /// and clan data into gameData, resets the pack timers, counts the rewards, refreshes the top-bar
  /// totals and requests player images. On failure it shows an error toast and leaves pack opening.
  /// </summary>
  public void buyPackCallback( UnityWebRequest response)
  {
    string json =response.downloadHandler.text;

    // Only the success field is copied at first, so a failed reply leaves every other part of
    // gameData unchanged. A value of zero or below counts as failure.
    gameData.success = JsonUtility.FromJson<GameData> ( json ).success;

    if (gameData.success > 0) {
      //have to do this, not 100% clear why packData is the only var that is updated
      gameData.packData = JsonUtility.FromJson<GameData> ( json ).packData;
      gameData.playerData = JsonUtility.FromJson<GameData> ( json ).playerData;
      gameData.playerDataIDs = JsonUtility.FromJson<GameData> ( json ).playerDataIDs;
      gameData.clubData = JsonUtility.FromJson<GameData> ( json ).clubData;
      gameData.clanData = JsonUtility.FromJson<GameData> ( json ).clanData;
      //timer setup
      freePackTimer1 = gameData.clubData.freePackDate + 14400;
      freePackTimer2 = gameData.clubData.freePackDate + 28800;
      goalPackTimer1 = gameData.clubData.goalPackDate + 86400;
      // Clears the slot display pause and redraws the pack slots, so they show the new timers at
      // once.
      slotPackPauseDisplay=false;
      drawPackSlots(0);

      // highlighting pack reward cash & coins with red highlight
      gameData.packData.rewardCount = gameData.packData.addedPlayersNum = gameData.packData.addedPlayers.Length;
      gameData.packData.rewardCount += gameData.packData.levelProgressPlayersNum = gameData.packData.levelProgressPlayers.Length;
      if ( gameData.packData.CashBonus > 0 ) {
        gameData.packData.rewardCount += 1;
      }
      if ( gameData.packData.CreditBonus > 0 ) {
        gameData.packData.rewardCount += 1;
      }

      // The lookup walks the fixed path OverlayCanvas / TopBar2(Clone) / TopBarLayer2, so the top
      // bar prefab must already be instantiated under OverlayCanvas when this callback runs.
      GameObject overlayCanvas = GameObject.Find( "OverlayCanvas" );
      GameObject topBar2 = overlayCanvas.transform.Find( "TopBar2(Clone)" ).gameObject;
      GameObject topBarLayer2 = topBar2.transform.Find( "TopBarLayer2" ).gameObject;
      GameObject topBarCashText= topBarLayer2.transform.Find( "TopBarCashText" ).gameObject;
      // The top bar shows cash and credits from the refreshed clubData, so the totals include
      // whatever the pack purchase changed.
      topBarCashText.GetComponent<Text>().text = Util.NumberFormatter(gameData.clubData.cash);
      GameObject topBarCoinsText= topBarLayer2.transform.Find( "TopBarCoinsText" ).gameObject;
      topBarCoinsText.GetComponent<Text>().text = Util.NumberFormatter(gameData.clubData.credits);

      packReady = true;

      //pregenerate the player Sprites;
      if ( gameData.packData.addedPlayersNum > 0) {
        // Each added player's image is requested twice, the two calls differing only in the third
        // argument, so both variants are ready before the pack is revealed.
        for (int i = 0; i < gameData.packData.addedPlayersNum; i++) {
          int index = System.Array.IndexOf<int>(gameData.playerDataIDs, gameData.packData.addedPlayers[i]);
          //LoadAllPlayerImagesCo involves a start so it won't work here
          getPlayerImage( gameData.packData.addedPlayers[i],
          null,  false, false);
          getPlayerImage( gameData.packData.addedPlayers[i],
          null,  true, false);
        }
      }
      firstClickOnPack=true;

      // In tutorial mode the pointing hand moves from the pack to the squad.
      if (tutorialMode) {
        tutorialHandPack=false;
        tutorialHandSquad=true;
      }
    }
    else { //a nilreward scenario, e.g. if already have starter pack
      // Any non-positive success value, for example a reward that is not granted, shows the
      // generic error text and returns to the main menu through packOpening.
      ShowToast( Translation.GetText("error-error"), false);
      packOpening.ReturnToMainMenu();
    }
  }

  /// <summary>
  /// The level is 1-based. Level 3 reads index 2 of each config array, and level 0 or a level past
  /// the array length throws IndexOutOfRangeException. The result holds, in order, goal width, goal
  /// height, fitness regain and ability cooldown.
  /// </summary>
  public float[] GetManagerLevelMatchData(int level)
  {
    float[] result = new float[4];
    result[0] = configData.configManagerLevel.goalWidth[level-1];
    result[1] = configData.configManagerLevel.goalHeight[level-1];
    result[2] = configData.configManagerLevel.fitnessRegain[level-1];
    result[3] = configData.configManagerLevel.abilityCooldown[level-1];
    return result;
  }

  public void SaveTactics()
  {
    // Whether the lineup is posted depends only on MatchCanvas being in the scene at the moment of
    // the call.
    bool matchCanvasShown = GameObject.Find("MatchCanvas") != null;
    //but if we are spectating a match, don't save the tactics!
    if (!matchCanvasShown) {
      // Each call adds a new AjaxRequest component to this GameObject. The post sends the action
      // name plus the whole tacticsData serialised with JsonUtility.
      AjaxRequest saveLineupRequest = gameObject.AddComponent<AjaxRequest>();
      Dictionary<string, string> saveLineupParams = new Dictionary<string, string>();
      saveLineupParams.Add("postaction", "saveLineup");
      saveLineupParams.Add("tacticsdata", JsonUtility.ToJson( gameData.tacticsData));

      saveLineupRequest.Post(saveLineupParams, new AjaxRequestWWWCallback(SaveTacticsCallback));
    }
  }

  /// <summary>
  /// The reply is ignored, so a failed save gives no feedback to the player.
  /// </summary>
  void SaveTacticsCallback(UnityWebRequest response)
  {
    // nothing to do here
  }


  /// <summary>
  /// Marks the match as started, loads the current gameData into the match engine through SeUtil
  /// with a time-based seed, keeps the result in g_fixInfo, and then tries to save the tactics.
  /// </summary>
  public void startMatch() {
    inMatch = true;
    // The GameManager is looked up by scene name, and gameData and g_fixInfo are read and written
    // on that instance.
    GameManager gm = GameObject.Find("GameManager").GetComponent<GameManager>();

    GameData gameData= gm.gameData;
    SeUtil seUtil = new SeUtil();

    //good enough seed for a test

    int seed = (int) (System.DateTime.Now.Ticks % (1<<16));

    gm.g_fixInfo = seUtil.GAME_loadToSE( gameData, 0, 0, seed);
    // SaveTactics posts nothing if MatchCanvas already exists at this point.
    SaveTactics();
  }

  /// <summary>
  /// Clears the in-match and arena flags and pauses the goal pack countdown and pack slot drawing.
  /// It also sets matchJustFinished and resets goalsJustScored, which drawEndMatchScreen may set
  /// again later.
  /// </summary>
  void resetMatchFlags() {
    inMatch = false;
    arenaJustChangedLevel = false;

    matchJustFinished = true;
    pauseGoalPackCountdown = true;
    pauseDrawPackSlots = true;

    loadingBarFinished = false;

    goalsJustScored = 0;
  }

  /// <summary>
  /// Shows the tutorial stage screen with a progress bar out of 2, three delayed star animations
  /// and stage text. Continue leads to EndTutorialStageContinue, which is told whether the tutorial
  /// is finished.
  /// </summary>
  public void drawTutorialStageEndScreen( int progress, bool tutorialComplete)
  {
    RectTransform canvasRect = (RectTransform ) GameObject.Find("MatchCanvas").transform;

    endTutorialStageScreenObj = Instantiate(endTutorialStageScreen, canvasRect, false);
    endTutorialStageScreenObj.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(canvasRect.rect.width,canvasRect.rect.height);
    endTutorialStageScreenObj.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,0);

    endTutorialStageScreenObj.transform.Find("ContinueButton").Find("Text").GetComponent<Text>().text = Translation.GetText("match-continue");
    // The lambda captures tutorialComplete, so the button keeps the value this screen was drawn
    // with.
    endTutorialStageScreenObj.transform.Find("ContinueButton").GetComponent<Button>().onClick.AddListener(() => EndTutorialStageContinue(tutorialComplete));

    GameObject tutorialProgressBar = endTutorialStageScreenObj.transform.Find("TutorialProgressBar").gameObject;
    RectTransform tutorialProgressBarRect = tutorialProgressBar.GetComponent<RectTransform>() ;
    RectTransform tutorialProgressBarRectInner = tutorialProgressBar.transform.Find("Tutorial-ProgressInner").GetComponent<RectTransform>();
    var progressBarFullLength =  tutorialProgressBarRect.GetComponent<RectTransform>().rect.width;
    float tutorialPercentageComplete = 1f;
    // Progress is shown as a fraction of 2 stages. Progress 1 gives 0.5 of the bar. Progress 2 or
    // more gives 1.0 or higher, which is capped at 0.96, so the bar never draws at full width.
    tutorialPercentageComplete =  ((float) progress)/ 2;
    tutorialPercentageComplete = (tutorialPercentageComplete >= 1f) ? 0.96f : tutorialPercentageComplete;
    tutorialProgressBarRectInner.sizeDelta = new Vector2(progressBarFullLength * tutorialPercentageComplete, tutorialProgressBarRectInner.sizeDelta.y);
    // Both the RectTransform and the SpriteRenderer size are set, so the visible sprite matches
    // the layout width.
    tutorialProgressBarRectInner.GetComponent<SpriteRenderer>().size = new Vector2(progressBarFullLength * tutorialPercentageComplete , tutorialProgressBarRectInner.GetComponent<SpriteRenderer>().size.y);

    tutorialProgressBar.transform.Find("Tutorial-ProgressText").GetComponent<Text>().text= progress + " / "+ 2 ;

    // The three stars appear 0.5, 1.0 and 1.5 seconds after the screen is drawn.
    StartCoroutine( updateTutorialStars(0.5f, "TutStar1"));
    StartCoroutine( updateTutorialStars(1.0f, "TutStar2"));
    StartCoroutine( updateTutorialStars(1.5f, "TutStar3"));

    // When the tutorial is finished, a TutorialCompleted event goes to both Unity Analytics and
    // AppsFlyer before the text is set.
    if (tutorialComplete) {
      Analytics.CustomEvent("TutorialCompleted", new Dictionary<string, object>
      {
        { "Completed", true }
      });

      var eventValue = new Dictionary<string, string>(){ { "Completed", "true"} };
      AppsFlyer.trackRichEvent ("TutorialCompleted", eventValue);


      endTutorialStageScreenObj.transform.Find( "MainText").GetComponent<Text>().text= Translation.GetText("tutorial-heading-stage4");
      // The stage-4 description is shown only while clubData still records the tutorial as not
      // complete. Otherwise the description is blanked.
      if (gameData.clubData.tutorialComplete ==0) {
        endTutorialStageScreenObj.transform.Find( "DescriptionText").GetComponent<Text>().text = Translation.GetText("tutorial-desc-stage4");
      }
      else {
        endTutorialStageScreenObj.transform.Find( "DescriptionText").GetComponent<Text>().text = string.Empty;
      }
    }
    else {
      // Stages map in reverse: progress 1 shows the stage-3 heading and progress 3 shows the
      // stage-1 heading. Progress 1 and 2 share the stage-2 description. Any other value keeps the
      // prefab's text.
      switch( progress ) {
        case 1:
          endTutorialStageScreenObj.transform.Find( "MainText").GetComponent<Text>().text= Translation.GetText("tutorial-heading-stage3");
          endTutorialStageScreenObj.transform.Find( "DescriptionText").GetComponent<Text>().text= Translation.GetText("tutorial-desc-stage2");

          break;
        case 2:
          endTutorialStageScreenObj.transform.Find( "MainText").GetComponent<Text>().text= Translation.GetText("tutorial-heading-stage2");
          endTutorialStageScreenObj.transform.Find( "DescriptionText").GetComponent<Text>().text= Translation.GetText("tutorial-desc-stage2");
          break;
        case 3:
          endTutorialStageScreenObj.transform.Find( "MainText").GetComponent<Text>().text= Translation.GetText("tutorial-heading-stage1");
          endTutorialStageScreenObj.transform.Find( "DescriptionText").GetComponent<Text>().text = Translation.GetText("tutorial-desc-stage3");
          break;
        default:
          break;
      }
    }

  }

  /// <summary>
  /// After the delay, the named star under endTutorialStageScreenObj is activated and then its
  /// Animator is given the startbounce trigger.
  /// </summary>
  IEnumerator updateTutorialStars( float delayTime, string objectName)
  {
    yield return new WaitForSeconds(delayTime);

    endTutorialStageScreenObj.transform.Find( objectName ).gameObject.SetActive(true);
    endTutorialStageScreenObj.transform.Find( objectName ).GetComponent<Animator>().SetTrigger("startbounce");

  }

  /// <summary>
  /// Counts the tournament continue button down once per second, from 5 to 0, appending the count
  /// to its original text. Example: "Continue (5)" ... "Continue (0)". It stops early once
  /// endMatchScreenContinued is true. If the player still has not continued after the last wait
  /// (about six seconds in all), it continues exactly as the button does.
  /// </summary>
  IEnumerator TournamentContinueTimeout()
  {

    // The original label is saved once, so each step replaces only the bracketed count and counts
    // do not pile up.
    GameObject endMatchScreenContinueButton = GameObject.Find("MatchEndScreen(Clone)").transform.Find("BottomPanel").transform.Find("ContinueButton").gameObject;
    string continueText = endMatchScreenContinueButton.GetComponentInChildren<Text>().text;
    for (int i=5; i>=0; i--) {
      if ((!endMatchScreenContinued) && (endMatchScreenContinueButton != null) ){
        endMatchScreenContinueButton.GetComponentInChildren<Text>().text = continueText + " ("+i+")";
        yield return new WaitForSeconds(1);
      }
      else {
        break;
      }
    }
    if (!endMatchScreenContinued ) {
      EndMatchContinue(false);
    }

  }



  /// <summary>
  /// A finished tutorial clears the match flags and goes through the normal end-match continue
  /// path. An unfinished stage hands control to PhotonMultiplayer. The stage screen is destroyed in
  /// both cases.
  /// </summary>
  public void EndTutorialStageContinue( bool tutorialComplete)
  {

    if (tutorialComplete) {
      resetMatchFlags();
      EndMatchContinue(tutorialComplete);
    }
    else {
      GameObject.Find("Multiplayer").GetComponent<PhotonMultiplayer>().TutorialContinue();
    }
    Destroy( endTutorialStageScreenObj );
  }


  /// <summary>
  /// Fills one stat bar inside the holder named MatchStats plus panelIndex, with home and away
  /// values, a split bar in kit colours, fireworks on the higher side and a delayed animation.
  /// Panel 1 expects fractions that sum to 1. The other panels take raw counts.
  /// </summary>
  void drawEndMatchScreenStatsPanel( int panelIndex, float homeStat, float awayStat, string title, bool displayPercentSymbol=false)
  {
    GameObject endMatchScreenStatsPanel = Instantiate(endMatchStatsPanel, GameObject.Find( "MatchStats"+panelIndex).transform, false);

    RectTransform statsPanelRect = endMatchScreenStatsPanel.transform.GetComponent<RectTransform>();
    statsPanelRect.anchoredPosition=new Vector2(0, -statsPanelRect.rect.height/2);
    Animator statsPanelAnimator = endMatchScreenStatsPanel.GetComponent<Animator>();

    string homeStatText, awayStatText;
    float homePercent, awayPercent;
    Transform fireworksHome, fireworksAway;

    var fireworksHomeRef = endMatchScreenStatsPanel.transform.Find( "FireWorksHomeController/Fireworks Home" ).GetComponent<ParticleSystem>().main;
    var fireworksAwayRef = endMatchScreenStatsPanel.transform.Find( "FireWorksAwayController/Fireworks Away" ).GetComponent<ParticleSystem>().main;

    fireworksHome = endMatchScreenStatsPanel.transform.Find( "FireWorksHomeController/Fireworks Home" );
    fireworksAway = endMatchScreenStatsPanel.transform.Find( "FireWorksAwayController/Fireworks Away" );

    if (panelIndex == 1) {
      // Possession fractions become rounded whole percentages. Example: 0.634 becomes 63 and 0.366
      // becomes 37.
      var possessionPercentageHome = System.Math.Round(homeStat * 100);
      var possessionPercentageAway =  System.Math.Round(awayStat * 100);

      homePercent = (int) possessionPercentageHome;
      awayPercent = (int) possessionPercentageAway;

      homeStatText=homePercent.ToString();
      awayStatText = awayPercent.ToString();
    }
    else {
      // Other stats are shown with float ToString, so a count of 7 displays as "7".
      homeStatText = homeStat.ToString();
      awayStatText = awayStat.ToString();
    }

    if (displayPercentSymbol) {
      homeStatText += "%";
      awayStatText += "%";
    }

    endMatchScreenStatsPanel.transform.Find( "HomeStat" ).GetComponent<Text>().text = homeStatText;
    endMatchScreenStatsPanel.transform.Find( "AwayStat" ).GetComponent<Text>().text = awayStatText;
    endMatchScreenStatsPanel.transform.Find( "Name" ).GetComponent<Text>().text = title;

    float ratio = 0.5f;
    // When both stats are zero the bar splits evenly. Otherwise the home share is home / (home +
    // away). Example: 3 shots against 9 gives 0.25.
    if (homeStat > 0 || awayStat > 0) {
      ratio = homeStat / ( homeStat + awayStat );
    }

    //this code limits the minimum width of the bar to a set percentage
    //otherwise a panel could end up displaying only a sliver of bar
    //thus looks ugly

    if (ratio < 0.08f) {
      // Example of the clamp: 1 shot against 19 gives 0.05, which is raised to 0.08, so the
      // smaller side keeps at least 8 percent of the bar.
      ratio = 0.08f;
    }
    else if (ratio > 0.92f) {
      ratio = 0.92f;
    }


    float panelWidth=endMatchScreenStatsPanel.GetComponent<RectTransform>().rect.width;
    // Each bar gets one extra unit of width. Example: a 400-wide panel with ratio 0.25 gives a
    // home bar of 101 and an away bar of 301.
    float homeBarWidth = (panelWidth * ratio)+1;
    float awayBarWidth =(panelWidth *(1 - ratio))+1;


    RectTransform homeProportionRect = endMatchScreenStatsPanel.transform.Find( "HomeProportion" ).GetComponent<RectTransform>();
    RectTransform awayProportionRect = endMatchScreenStatsPanel.transform.Find( "AwayProportion" ).GetComponent<RectTransform>();

    homeProportionRect.sizeDelta = new Vector2(homeBarWidth, homeProportionRect.sizeDelta.y);
    awayProportionRect.sizeDelta = new Vector2(awayBarWidth, awayProportionRect.sizeDelta.y);
    // Each bar is shifted by half of its own width, the home bar to the positive side and the away
    // bar to the negative side.
    homeProportionRect.anchoredPosition = new Vector2(homeProportionRect.rect.width/2, 0);
    awayProportionRect.anchoredPosition = new Vector2(-(awayProportionRect.rect.width/2), 0);

    MPClubData homeClubData = gameData.mpData.GetHomeClubData();
    KitData homeKitData = GetKitData( homeClubData.kitID);

    MPClubData awayClubData = gameData.mpData.GetAwayClubData();
    KitData awayKitData = GetKitData( awayClubData.kitID);

    // Bars and fireworks take each club's kit TextColour, converted from hex by Util.HexToColour.
    homeProportionRect.GetComponent<Image>().color = Util.HexToColour( homeKitData.TextColour);
    awayProportionRect.GetComponent<Image>().color = Util.HexToColour( awayKitData.TextColour );

    fireworksHomeRef.startColor = Util.HexToColour( homeKitData.TextColour);
    fireworksAwayRef.startColor = Util.HexToColour( awayKitData.TextColour );

    RectTransform homeFireworksController = endMatchScreenStatsPanel.transform.Find( "FireWorksHomeController" ).GetComponent<RectTransform>();
    RectTransform awayFireworksController = endMatchScreenStatsPanel.transform.Find( "FireWorksAwayController" ).GetComponent<RectTransform>();
    homeFireworksController.anchoredPosition = new Vector2(homeProportionRect.anchoredPosition.x + awayProportionRect.anchoredPosition.x,0);
    awayFireworksController.anchoredPosition = new Vector2(awayProportionRect.anchoredPosition.x + homeProportionRect.anchoredPosition.x,0);

    // Fireworks run only on the side with the higher stat, and on both sides when the stats are
    // equal.
    if ( homeStat > awayStat) {
      fireworksHome.gameObject.SetActive( true );
      fireworksAway.gameObject.SetActive( false );
    }
    else if ( awayStat > homeStat) {
      fireworksAway.gameObject.SetActive( true );
      fireworksHome.gameObject.SetActive( false );
    }
    else if ( homeStat == awayStat) {
      fireworksAway.gameObject.SetActive( true );
      fireworksHome.gameObject.SetActive( true );
    }

    StartCoroutine( ChooseAnimation( panelIndex, statsPanelAnimator ) );
  }

  /// <summary>
  /// Waits 3 seconds, then plays EndMatchScreenPanel1 for panels 1 and 3 and EndMatchScreenPanel2
  /// for panels 2 and 4, so neighbouring panels use different animations.
  /// </summary>
  IEnumerator ChooseAnimation( int panelIndex, Animator anim)
  {
    yield return new WaitForSeconds(3f);
    if (panelIndex == 1 || panelIndex == 3) {
      anim.Play("EndMatchScreenPanel1");
    }
    else {
      anim.Play("EndMatchScreenPanel2");
    }
  }

  void drawEndMatchScreenStats()
  {
    // Raw possession is turned into a home share. Example: 30 and 20 give 0.6 and 0.4, shown as
    // 60% and 40%. With both values zero, the float division gives NaN rather than throwing.
    float homePossession = gameData.mpData.matchStats.homePossession/(gameData.mpData.matchStats.homePossession+gameData.mpData.matchStats.awayPossession);
    float awayPossession = 1-homePossession;

    double possessionPercentageHome = System.Math.Round(homePossession * 100);
    double possessionPercentageAway =  System.Math.Round(awayPossession * 100);

    // The panel numbers 1 to 4 must match MatchStats1 to MatchStats4 in the end screen prefab, and
    // panel 1 is the only one treated as a percentage.
    drawEndMatchScreenStatsPanel(1, homePossession, awayPossession, Translation.GetText("stats-possession"),true );
    drawEndMatchScreenStatsPanel(2, gameData.mpData.matchStats.homeShots, gameData.mpData.matchStats.awayShots, Translation.GetText("stats-attempts") );
    drawEndMatchScreenStatsPanel(3, gameData.mpData.matchStats.homeShotsOnTarget, gameData.mpData.matchStats.awayShotsOnTarget, Translation.GetText("stats-ontarget") );
    drawEndMatchScreenStatsPanel(4, gameData.mpData.matchStats.homeWonTackle, gameData.mpData.matchStats.awayWonTackle, Translation.GetText("stats-challengeswon") );
  }

  //EndMatchScreen methods start

  public void drawEndMatchScreen()
  {
    // The flags are reset before the screen is built, so arenaJustChangedLevel and goalsJustScored
    // start from false and 0 and only this method's trophy branch can set them again.
    resetMatchFlags();
    RectTransform canvasRect = (RectTransform ) GameObject.Find("MatchCanvas").transform;

    GameObject endMatchScreenObj = Instantiate(endMatchScreen, canvasRect, false);
    endMatchScreenObj.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(canvasRect.rect.width,canvasRect.rect.height);
    endMatchScreenObj.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,0);

    GameObject challengePanel = endMatchScreenObj.transform.Find("ChallengePanel").gameObject;
    challengePanel.transform.Find("Challenge").GetComponent<Text>().text = Translation.GetText("match-challenge");
    // The challenge panel is hidden by default and shown again only for challenge matches.
    challengePanel.SetActive(false);

    GameObject tauntButton = GameObject.Find("TauntButton");

    if (tauntButton != null) {
      Vector2 tauntButtonPos = tauntButton.transform.GetComponent<RectTransform>().anchoredPosition;
    }

    drawEndMatchScreenStats();
    endMatchScreenObj.transform.Find("BottomPanel").transform.Find("ContinueButton").Find("Text").GetComponent<Text>().text= Translation.GetText("match-continue");
    endMatchScreenObj.transform.Find("TrophiesPanel").Find("Trophies").GetComponent<Text>().text = Translation.GetText("match-trophies");

    GameObject rewardPanel = endMatchScreenObj.transform.Find("RewardPanel").gameObject;
    GameObject cashWonPanel = rewardPanel.transform.Find("CashWonPanel").gameObject;
    GameObject goalsScoredPanel = rewardPanel.transform.Find("GoalsScoredPanel").gameObject;
    GameObject packWon = rewardPanel.transform.Find("PackWon").gameObject;
    GameObject creditsWonPanel =  endMatchScreenObj.transform.Find("CreditsWonPanel").gameObject;
    // The credits panel stays hidden unless a friendly match awards a nonzero amount of credits.
    creditsWonPanel.SetActive(false);
    Transform homePanel = endMatchScreenObj.transform.Find("HomePanel");
    Transform awayPanel = endMatchScreenObj.transform.Find("AwayPanel");

    cashWonPanel.transform.Find("RewardText").GetComponent<Text>().text= Translation.GetText("match-reward");
    goalsScoredPanel.transform.Find("LeagueGoalsText").GetComponent<Text>().text= Translation.GetText("match-league-goals");

    GameObject limitOverlay = cashWonPanel.transform.Find("LimitOverlay").gameObject;
    GameObject limitText = cashWonPanel.transform.Find("LimitText").gameObject;
    limitText.GetComponent<Text>().text= Translation.GetText("match-dailylimit" );
    // The daily-limit overlay and text start hidden. They are shown only for a non-friendly win
    // that pays no cash.
    limitOverlay.SetActive( false );
    limitText.SetActive( false );

    // The home winner, away winner and draw texts are all filled in first, and the result test
    // below hides two of them.
    GameObject homeWinText = homePanel.transform.Find("HomeWinner").gameObject;
    homeWinText.transform.GetComponent<Text>().text = Translation.GetText("match-winner");

    GameObject awayWinText = awayPanel.transform.Find("AwayWinner").gameObject;
    awayWinText.transform.GetComponent<Text>().text = Translation.GetText("match-winner");

    GameObject drawText =  endMatchScreenObj.transform.Find("DrawText").gameObject;
    drawText.transform.GetComponent<Text>().text = Translation.GetText("match-draw");

    PackImageController packImages = packWon.transform.Find("PackImage").GetComponent<PackImageController>();

    MPClubData homeClubData = gameData.mpData.GetHomeClubData();
    MPClubData awayClubData = gameData.mpData.GetAwayClubData();
    int homeScore = gameData.mpData.finalHomeScore;
    int awayScore = gameData.mpData.finalAwayScore;

    MatchPenaltiesBars penaltyBars = GameObject.Find("MatchCanvas/PenaltiesHeader").GetComponent<MatchPenaltiesBars>();

    // A level match is won in the shoot-out (the coin toss only chose who kicked first): 0 home,
    // 1 away, -1 none (the draw text).
    int[] penaltyScore = penaltyBars.GetHomeAndAwayScore();
    // Examples: no shoot-out gives -1. A shoot-out won 4-3 by home gives 0. A level shoot-out such
    // as 3-3 gives 1, because only a strictly higher home tally picks home.
    int levelWinner = !penaltyBars.WentToPenalties() ? -1 : penaltyScore[0] > penaltyScore[1] ? 0 : 1;
    // Example: a 2-2 score with no shoot-out gives levelWinner -1, so only the draw text stays
    // visible.
    if( (homeScore > awayScore) || (levelWinner == 0) ) {
      awayWinText.SetActive(false);
      drawText.SetActive(false);
    }


    else if ((homeScore == awayScore) && (levelWinner == -1) ) {
      homeWinText.SetActive(false);
      awayWinText.SetActive(false);
    }
    else if ((homeScore < awayScore) || (levelWinner ==1)) {
      homeWinText.SetActive(false);
      drawText.SetActive(false);
    }

    homePanel.transform.Find("HomeScore").GetComponent<Text>().text = homeScore.ToString();
    awayPanel.transform.Find("AwayScore").GetComponent<Text>().text = awayScore.ToString();

    homePanel.transform.Find("HomeName").GetComponent<Text>().text = homeClubData.clubName;
    awayPanel.transform.Find("AwayName").GetComponent<Text>().text = awayClubData.clubName;

    GameObject penaltyTotalGameobject =  endMatchScreenObj.transform.Find("PenaltiesScore").gameObject;

    // penaltyBars was already dereferenced in the winner test above, so this null check
    // cannot stop an exception from that earlier line.
    if ( penaltyBars != null) {
      if ( penaltyBars.WentToPenalties() ) {
        int[] penaltyTotal =penaltyBars.GetHomeAndAwayScore();
        // The shoot-out tally is shown under the score in the form "(4 - 3)". The label is hidden
        // when there was no shoot-out.
        penaltyTotalGameobject.GetComponent<Text>().text = "(" + penaltyTotal[0] + " - "+ penaltyTotal[1] + ")";

}
else {
  penaltyTotalGameobject.SetActive( false );
}

}
else {
  penaltyTotalGameobject.SetActive( false );
}

// Club data is fetched again here to colour the score panels and the winner fireworks with each
// club's kit TextColour.
MPClubData homeTeamClubData = gameData.mpData.GetHomeClubData();
KitData homeKitData = GetKitData( homeTeamClubData.kitID);

MPClubData awayTeamClubData = gameData.mpData.GetAwayClubData();
KitData awayKitData = GetKitData( awayTeamClubData.kitID);

homePanel.GetComponent<SpriteRenderer>().color = Util.HexToColour( homeKitData.TextColour );
awayPanel.GetComponent<SpriteRenderer>().color = Util.HexToColour( awayKitData.TextColour );

var fireWorksHomeRef = homeWinText.transform.Find("Fireworks").GetComponent<ParticleSystem>().main;
fireWorksHomeRef.startColor = Util.HexToColour( homeKitData.TextColour);

var fireWorksAwayRef = awayWinText.transform.Find("Fireworks").GetComponent<ParticleSystem>().main;
fireWorksAwayRef.startColor = Util.HexToColour( awayKitData.TextColour );

GameObject adsButton = endMatchScreenObj.transform.Find("BottomPanel").transform.Find("AdsButtonEndMatch").gameObject;
// The ads button starts hidden. It is shown only for a non-friendly win once the tutorial is
// complete, and hidden again if the cash limit was reached.
adsButton.SetActive(false);

// A challenge match shows its result instead of the reward panel. Result codes 0 to 3 map to
// failed, no progress, progress and complete; any other code leaves the text empty.
if ( gameData.mpData.isChallenge ) {
  challengePanel.SetActive(true);
  rewardPanel.SetActive(false);

  string challengeResult = string.Empty;
  switch( gameData.mpData.challengeResult ) {
    case 0:
      //failed
      challengeResult = Translation.GetText("match-failed");
      break;
    case 1:
      //no progress
      challengeResult = Translation.GetText("match-noprogress");
      break;
    case 2:
      //progress, has been updated
      challengeResult = Translation.GetText("match-progress");
      break;
    case 3:
      //challenge completed
      challengeResult = Translation.GetText("match-complete");
      break;
    default:
      break;
  }
  challengePanel.transform.Find("ChallengeText").GetComponent<Text>().text = challengeResult;
}
else if (! (gameData.mpData.isSpectating || gameData.mpData.isTraining || gameData.mpData.isReplay || gameData.mpData.isTournament) ) {
  //goal pack goals scored
  MPClubData userClubData = gameData.mpData.GetUserClubData();
  // The goals panel shows "+N" only in a non-friendly match where the user's club scored and
  // leaguePackCollect is set.
  if ((!gameData.mpData.isFriendly) && (userClubData.score > 0 ) && leaguePackCollect) {
    goalsScoredPanel.transform.Find("GoalsScoredText").GetComponent<Text>().text = "+" + userClubData.score.ToString();
  }
  else {
    goalsScoredPanel.SetActive(false);
  }

  //league pack won
  if (gameData.mpData.result == MatchResult.Win) {
    if ( (gameData.clubData.tutorialComplete == 1) && (!gameData.mpData.isFriendly)  ) {
      adsButton.SetActive(true);
      adsButton.transform.Find("Text").GetComponent<Text>().text = Translation.GetText("match-adstext");
      adsButton.GetComponent<PanelSlideAnimator>().StartAnimation();
    }

    rewardPanel.GetComponent<PanelSlideAnimator>().StartAnimation();
    // A won pack loads its image and name and removes the no-pack overlay. A non-friendly win
    // without a pack shows the level 1 pack image with the overlay still on and the no-pack text.
    // A friendly hides the pack.
    if ( gameData.mpData.packLevelWon > 0 ) {
      packImages.LoadPackImage( gameData.mpData.packLevelWon );
      GameObject noPackOverlay = packWon.transform.Find("NoPackOverlay").gameObject;
      noPackOverlay.SetActive(false);
      packWon.transform.Find( "PackText" ).GetComponent<Text>().text = Util.GetPackName( gameData.mpData.packLevelWon, false );
    }
    else if (!gameData.mpData.isFriendly) { //no pack won
      packWon.transform.Find( "PackText" ).GetComponent<Text>().text = Translation.GetText("match-nopack");
      packImages.LoadPackImage( 1 );
    }
    else {
      packWon.SetActive(false);
    }

    //cash won
    if ( gameData.mpData.cashWon > 0 ) {
      Transform cashWonTransform = cashWonPanel.transform.Find("CashWonText");
      cashWonTransform.GetComponent<Text>().text = "+" + gameData.mpData.cashWon;
    }
    else if(!gameData.mpData.isFriendly) {
      cashWonPanel.transform.Find("CashWonText").gameObject.SetActive(false);
      limitOverlay.SetActive(true);
      limitText.SetActive(true);
      adsButton.SetActive(false);
    }
    else {
      cashWonPanel.SetActive(false);
    }
  }
  else { //lost the game
    // Every result other than Win, draws included, hides both the cash and the pack rewards.
    cashWonPanel.SetActive(false);
    packWon.SetActive(false);
  }

  //credits won
  if (gameData.mpData.isFriendly && (gameData.mpData.creditsWon != 0))
  {
    creditsWonPanel.SetActive(true);
    creditsWonPanel.transform.Find("CreditsWonText").GetComponent<Text>().text = gameData.mpData.creditsWon.ToString();
    creditsWonPanel.transform.Find("WinText").gameObject.SetActive(gameData.mpData.result == MatchResult.Win );
    creditsWonPanel.transform.Find("LoseText").gameObject.SetActive(gameData.mpData.result == MatchResult.Loss );
  }

}
else {
  // Spectated, training, replay and tournament matches show no reward panel at all.
  rewardPanel.SetActive(false);
}

GameObject continueButton = endMatchScreenObj.transform.Find("BottomPanel").transform.Find("ContinueButton").gameObject;
continueButton.GetComponent<PanelSlideAnimator>().StartAnimation();
// The continue button always passes false, unlike the tutorial path, which passes true.
continueButton.transform.GetComponent<Button>().onClick.AddListener(() => EndMatchContinue(false));

// The flag is cleared before the tournament countdown starts, because the countdown stops as soon
// as it sees the flag set.
endMatchScreenContinued=false;
if (gameData.mpData.isTournament ) {
  Tournaments.instance.TournamentRoundComplete();
  StartCoroutine( TournamentContinueTimeout() );
}

//layout decision time
GameObject trophiesPanel = endMatchScreenObj.transform.Find("TrophiesPanel").gameObject;
GameObject trophiesText = trophiesPanel.transform.Find("TrophiesText").gameObject;
// Trophies are shown only for ranked matches: not friendly, spectated, challenge, training, replay
// or tournament, and only once the tutorial is complete.
if ( gameData.mpData.isFriendly || gameData.mpData.isSpectating || gameData.mpData.isChallenge || gameData.mpData.isTraining || gameData.mpData.isReplay || gameData.mpData.isTournament || (gameData.clubData.tutorialComplete == 0)) {
  trophiesPanel.SetActive(false);
}
else {
  string gamePointsWonText = string.Empty;
  // Only gains get a "+"; ToString already writes the minus sign. Example: 15 shows "+15", -12
  // shows "-12" and 0 shows "0".
  if (gameData.mpData.gamePointsWon > 0) {
    gamePointsWonText = "+";
  }
  trophiesText.GetComponent<Text>().text = gamePointsWonText + gameData.mpData.gamePointsWon.ToString();

  // The arena level at the current clubData.gamePoints is compared with the level after adding
  // gamePointsWon. Any difference sets arenaJustChangedLevel.
  int previousArenaLevel = Util.GetArenaLevel( gameData.clubData.gamePoints );
  int newArenaLevel = Util.GetArenaLevel( gameData.clubData.gamePoints + gameData.mpData.gamePointsWon );
  if (newArenaLevel != previousArenaLevel ) {
    arenaJustChangedLevel = true;
  }


  if ( gameData.clubData.tutorialComplete == 1) {
    int homeScoreInt = gameData.mpData.finalHomeScore;
    int awayScoreInt = gameData.mpData.finalAwayScore;

    // On a win goalsJustScored takes the higher score, otherwise the lower one. Example: a 3-1 win
    // gives 3, a 1-3 loss gives 1 and a 2-2 draw gives 2.
    int higherScore = (homeScoreInt > awayScoreInt) ? homeScoreInt : awayScoreInt;
    int lowerScore = (homeScoreInt > awayScoreInt) ? awayScoreInt : homeScoreInt;

    if (gameData.mpData.result == MatchResult.Win) {
      goalsJustScored = higherScore;

    }
    else {
      goalsJustScored = lowerScore;
    }

    // The current goal pack state and level are saved only in this ranked, post-tutorial branch.
    previousGoalPackState = goalPackState;
    previousGoalPackLevel = gameData.clubData.goalPackLevel;
  }
}

// Every path through the end screen ends by stopping all timers.
stopAllTimers();
}

}
