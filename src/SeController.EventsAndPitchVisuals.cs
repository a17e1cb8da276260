/*
 * Turns match events into on-screen feedback for the match scene: shot-result and timeout popups,
 * translated event banners with whistle, boo and cheer sounds, bot card plays, and pitch overlays
 * such as run ghosts, vision lines, the pass target zone, the shot finger trail, the target point
 * and player markers. The shot popups share currentPopup, shotMade, shotMessageShown and
 * cameraEventFinished, so at most one result message appears per shot and a timeout shuts the
 * others out. Side-dependent visuals pick team1 or team2 objects from isHome. Where side objects
 * are looked up by shirt ID, shirt 1 is the keeper and shirt n is index n - 2 of the players
 * arrays. OnGUI measures the screen-to-canvas scale once, and PlayBotCard then uses it to convert
 * between canvas units and screen pixels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class SeController : MonoBehaviour {


    /// <summary>
    /// Any earlier popup is destroyed first, even when no new one is shown, and cameraEventFinished
    /// is set on every path, whether or not a message appeared.
    /// </summary>
    public void doSavedActions() {
        DestroyExistingPopup();
        // Saved, missed and post popups show only for a real shot and only once per shot;
        // doTimeoutActions sets shotMessageShown, so after a timeout none of them can appear.
        if (shotMade) {
            if (!shotMessageShown) {
                // The popup is parented to MatchCanvas with worldPositionStays false, so it keeps
                // its prefab layout inside the canvas. Its Animator is enabled only after
                // parenting.
                currentPopup = Instantiate(savedPopup);
                currentPopup.transform.SetParent(GameObject.Find("MatchCanvas").transform, false);
                Animator anim = currentPopup.GetComponent<Animator>();
                anim.enabled = true;
                shotMessageShown = true;
                
                // The text takes the colour of the saving side. For example, with the shooting
                // camera on and the user at home, keeperShoot is false and awayColour is used;
                // with that camera off and the user at home, homeColour is used.
                bool keeperShoot = false;
                if (shootingCam.enabled) {
                    keeperShoot = !isHome;
                } else {
                    keeperShoot = isHome;
                }
                
                if (keeperShoot) {
                    currentPopup.transform.Find("Text").GetComponent<Text>().color = homeColour;
                    // When Util.IsColourTooBright reports the team colour as too bright, the text
                    // outline is set to opaque black so the light text still stands out.
                    if (Util.IsColourTooBright(homeColour)) {
                        currentPopup.transform.Find("Text").GetComponent<Outline>().effectColor = Util.HexToColour("000000FF");
                    }
                } else {
                    currentPopup.transform.Find("Text").GetComponent<Text>().color = awayColour;
                    if (Util.IsColourTooBright(awayColour)) {
                        currentPopup.transform.Find("Text").GetComponent<Outline>().effectColor = Util.HexToColour("000000FF");
                    }
                }
            }
        }
        cameraEventFinished = true;
    }

    /// <summary>
    /// Follows the same sequence as doSavedActions but with the missed prefab and no team
    /// colouring. Because shotMessageShown is shared, whichever of the saved, missed or post
    /// handlers runs first for a shot is the only one whose popup is shown.
    /// </summary>
    public void doMissedActions() {
        DestroyExistingPopup();
        if (shotMade) {
            if (!shotMessageShown) {
                currentPopup = Instantiate(missedPopup);
                currentPopup.transform.SetParent(GameObject.Find("MatchCanvas").transform, false);
                Animator anim = currentPopup.GetComponent<Animator>();
                anim.enabled = true;
                shotMessageShown = true;
            }
        }
        cameraEventFinished = true;
    }
    /// <summary>
    /// Post variant of the same pattern: it still clears any earlier popup and finishes the camera
    /// event when the shot message was already shown.
    /// </summary>
    public void doHitPostActions() {
        DestroyExistingPopup();
        if (shotMade) {
            if (!shotMessageShown) {
                currentPopup = Instantiate(hitPostPopup);
                currentPopup.transform.SetParent(GameObject.Find("MatchCanvas").transform, false);
                Animator anim = currentPopup.GetComponent<Animator>();
                anim.enabled = true;
                shotMessageShown = true;
            }
        }
        cameraEventFinished = true;
    }

    public void doTimeoutActions() {
        // Only fires before any shot, and once. Setting shotMessageShown here blocks later shot popups,
        // and both swipe handlers are told to stop taking input.
        if (!shotMade) {
            DestroyExistingPopup();
            currentPopup = Instantiate(timeoutPopup);
            currentPopup.transform.SetParent(GameObject.Find("MatchCanvas").transform, false);
            Animator anim = currentPopup.GetComponent<Animator>();
            anim.enabled = true;
            shotMade = true;
            shotMessageShown = true;
        
            // GameObject.Find only returns active objects, so both swipe objects must be active at
            // this moment or GetComponent is called on null.
            GameObject.Find("PitchSwipe").GetComponent<MatchBallSwipe>().timedOut = true;
            GameObject.Find("KeeperSwipe").GetComponent<MatchKeeperSwipe>().timedOut = true;
            // Unlike the other handlers, cameraEventFinished is only set when the timeout actually
            // fires; once a shot is made, this method changes nothing.
            cameraEventFinished = true;
        }
    }
    /// <summary>
    /// Destroy takes effect at the end of the frame and the field keeps its reference; Unity's
    /// overloaded null test reports a destroyed object as null, so later calls skip it.
    /// </summary>
    private void DestroyExistingPopup() {
        if (currentPopup != null) {
            Destroy(currentPopup); //if there if one
        }
    }

    /// <summary>
    /// useSource2 selects asource2 instead of asource. Next(0, 3) excludes its upper bound, so
    /// cheerNum is 0, 1 or 2, and each case sets a clip before Play.
    /// </summary>
    public void PlayCheerSound(bool useSource2) {
        AudioSource source = asource;
        if (useSource2 == true) {
            source = asource2;
        }
        System.Random rnd = new System.Random();
        int cheerNum = rnd.Next(0, 3);
        switch (cheerNum) {
            case 0:
                source.clip = mac.Cheer_01;
                break;
            case 1:
                source.clip = mac.Cheer_02;
                break;
            case 2:
                source.clip = mac.Cheer_03;
                break;
        }
        source.Play();
    }

    /// <summary>
    /// Runs through Invoke from doOtherActions for the m-mgw event. The banner takes the home
    /// colour when the home score has reached maxGoals and the away colour otherwise: with maxGoals
    /// 3, a home score of 3 gives homeColour and a home score of 2 gives awayColour.
    /// </summary>
    public void ShowMaxGoalWinMsg() {

        var popupText = Translation.GetText("m-3gw");

        currentPopup = Instantiate(popUpGameText);
        currentPopup.transform.SetParent(GameObject.Find("MatchCanvas").transform, false);

        // The first Text found in the popup hierarchy holds the main line of the banner.
        Text text = currentPopup.GetComponentInChildren<Text>();

        if (sm.match.matchStats.teams["home"].score >= sm.match.maxGoals) {
            text.GetComponent<Text>().color = homeColour;
            if (Util.IsColourTooBright(homeColour)) {
                text.GetComponent<Outline>().effectColor = Util.HexToColour("000000FF");
            }
        } else {
            text.GetComponent<Text>().color = awayColour;
            if (Util.IsColourTooBright(awayColour)) {
                text.GetComponent<Outline>().effectColor = Util.HexToColour("000000FF");
            }
        }

        text.text = popupText;
        Animator anim = currentPopup.GetComponent<Animator>();
        anim.enabled = true;
        // GetComponentsInChildren lists that same first Text at index 0, so index 1 is the popup's
        // second line; a prefab with only one Text would throw here.
        Text secondText = currentPopup.GetComponentsInChildren<Text>()[1];
        secondText.text = string.Empty;
    }

    /// <summary>
    /// type is a translation key. "card" shows no banner, "m-mgw" schedules ShowMaxGoalWinMsg 1.10
    /// s later by method name, and every other key shows popUpGameText with its translated text.
    /// The sound switch below runs in all cases.
    /// </summary>
    public void doOtherActions(string type, string subtype = "") {
        string popupText = Translation.GetText(type);
        if (type != "card") {
            if (type == "m-mgw") {
                //SHOW MAX GOAL WON POPUP
                Invoke("ShowMaxGoalWinMsg", 1.10f); //some delay since ht/ft happens immediately after
            } else {
                currentPopup = Instantiate(popUpGameText);
                currentPopup.transform.SetParent(GameObject.Find("MatchCanvas").transform, false);
                Text text = currentPopup.GetComponentInChildren<Text>();
                text.text = popupText;
                Animator anim = currentPopup.GetComponent<Animator>();
                anim.enabled = true;

                Text secondText = currentPopup.GetComponentsInChildren<Text>()[1];
                // For extra time, the translated m-et text is replaced with the sudden-death title
                // and the m-ngw text goes on the second line; other banners leave that line empty.
                if (type == "m-et") {
                    text.text = Translation.GetText("m-sudden-death");
                    secondText.text = Translation.GetText("m-ngw");
                } else {
                    secondText.text = string.Empty;
                }
            }
        }
        // Penalty and free kick play a boo on asource plus a whistle on asource2. Full time and
        // max-goal win run the whistle-then-cheer coroutine, and tactical changes only whistle.
        // m-p2, card and unlisted keys play nothing.
        switch (type) {
            case "m-pen":
                asource.clip = mac.Boo_01;
                asource.Play();
                asource2.clip = mac.Ref_Whistle_01;
                asource2.Play();
                break;
            case "m-fk":
                asource.clip = mac.Boo_02;
                asource.Play();
                asource2.clip = mac.Ref_Whistle_02;
                asource2.Play();
                break;
            case "m-p2":

                break;
            case "card":
                popupText = Translation.GetText("m-" + subtype);
                break;
            case "m-mgw":
                StartCoroutine(PlayWhistleAndCheer());
                break;
            case "m-ft":
                StartCoroutine(PlayWhistleAndCheer());
                break;
            case "tactical-changes":
                asource2.clip = mac.Ref_Whistle_02;
                asource2.Play();
                break;
        }
    }

    /// <summary>
    /// Does nothing unless the shooter is locked. Otherwise unlockingShooter is raised at once and
    /// lockedShooter is cleared one second later, so during that second both flags are true.
    /// </summary>
    IEnumerator UnlockPlayerAfterDelay() {
        if (lockedShooter) {
            unlockingShooter = true;
            yield return new WaitForSeconds(1.0f);
            lockedShooter = false;
        }
    }

    /// <summary>
    /// Both clips use asource2, so waiting exactly the whistle clip's length lets the whistle
    /// finish before the cheer replaces it.
    /// </summary>
    IEnumerator PlayWhistleAndCheer() {
        asource2.clip = mac.Ref_Whistle_03;
        asource2.Play();
        yield return new WaitForSeconds(mac.Ref_Whistle_03.length);
        asource2.clip = mac.Cheer_01;
        asource2.Play();
    }

    /// <summary>
    /// The card's world position is converted to pitch coordinates before the match model records
    /// the play.
    /// </summary>
    public void PlaceCardAtLocation(int cardID, Vector3 cardPos, int teamID, int cardCost) {
        sm.match.playCard(teamID, cardID, cardCost, worldToPitch(cardPos) );
    }

    /// <summary>
    /// matchTime is the same value GetLiveTime returns, so the nearest player is chosen from
    /// positions at the current live time. teamID indexes the home/away pair: 0 is home, 1 (the
    /// default) is away, and any other value throws. The result is turned back into world space
    /// with the same 0.93f that ShowPassTargetZone uses.
    /// </summary>
    public Vector3 getNearestPlayerPos( Vector3 pos, int teamID = 1)
    {
        float matchTime = time - sm.match.time; 

        string[] whichTeam = { "home", "away" };
        cTeam team = sm.match.teams[whichTeam[teamID]];
        v3d pitchPos = worldToPitch(pos);
        int playerID = team.getClosePlayer(pitchPos, matchTime);
        v3d playerPitchPos = team.players[playerID].getPosition(matchTime);
        return pitchToWorld(playerPitchPos, 0.93f);
    }

    public float GetLiveTime() {
        return time - sm.match.time;
    }


    public void PlayBotCard(int slotNumber, int cardID, string cardName, int cost) {
        // The engine's side: away when the local user is home, else home.
        int botTeam = isHome ? 1 : 0;
        // Positions are in canvas units: x is 120 to 249 and y is 200 to 449, since Next excludes
        // its upper bound, while IDs above 1000 keep y in 350 to 449. An ID of exactly 1000 gets
        // the wider y range but still takes the player-powerup branch below, because cardID < 1000
        // is false for it.
        System.Random rnd = new System.Random();
        float xPos = rnd.Next(120, 250);
        float yPos = rnd.Next(200, 450);
        if (cardID > 1000) {
            yPos = rnd.Next(350, 450);
        }

        int nextCardID = getNextCard(cardID, botTeam);

        string nextCardName = Util.getPowerCardName(nextCardID);

        // powerupTextPos stays in canvas units for anchoring text, while iconPos is scaled into
        // screen pixels for ScreenToWorldPoint: x 200 with screenWidthScale 1.5 becomes pixel 300.
        Vector3 powerupTextPos = new Vector3(xPos, yPos, 10.0f);
        Vector3 iconPos = new Vector3(xPos * screenWidthScale, yPos * screenHeightScale, 10.0f);

        // IDs below 1000 are pitch powerups: the bot's tap point is snapped to the bot team's
        // nearest player, and the circle and label are shown there.
        if (cardID < 1000) {
            GameObject powerupCircleObj = Instantiate(powerupCircle);
            powerupCircleObj.transform.SetParent(GameObject.Find("MatchCanvas").transform, false);

            Vector3 cardPosBotLocal = mainCam.ScreenToWorldPoint(iconPos);

            Vector3 playerPos = getNearestPlayerPos(cardPosBotLocal, botTeam);
            playerPos.z = 0;
            powerupCircleObj.transform.position = playerPos;

            powerupCircleObj.GetComponent<Image>().color = new Color(0.2f, 0.5f, 1.0f, 0.4f);
            powerupCircleObj.GetComponent<ParticleSystem>().startColor = new Color(0.3f, 0.7f, 1.0f);

            // The label text comes from the played card's own name, while playCard also receives
            // the slot's next card, found earlier by getNextCard.
            string cardText = Translation.GetText("m-" + cardName);

            playCard(slotNumber, nextCardName, nextCardID, cardID, cardName, playerPos, botTeam, cost);


            Vector3 playerScreenPos = mainCam.WorldToScreenPoint(playerPos);
            var textObj = Instantiate(powerUpTextPrefab);
            Text txt = textObj.GetComponent<Text>();
            txt.text = cardText;
            textObj.transform.SetParent(GameObject.Find("MatchCanvas").transform, false);
            // Dividing the player's screen pixels by the scale factors turns them back into canvas
            // units, the inverse of the iconPos step.
            textObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(playerScreenPos.x / screenWidthScale, playerScreenPos.y / screenHeightScale);
            textObj.GetComponent<Text>().color = new Color(0.2f, 0.5f, 1.0f, 0.8f);

            // Both visuals destroy themselves after 3 seconds, so nothing needs to clean them up
            // later.
            Destroy(powerupCircleObj, 3.0f);
            Destroy(textObj, 3.0f);
        } else {
            //PLAYER POWERUP

            Vector3 cardPosBot = mainCam.ScreenToWorldPoint(iconPos);
            // Player powerups keep the random screen point and show no circle; the label holds a
            // player surname and is anchored at the unscaled canvas position.
            playCard(slotNumber, nextCardName, nextCardID, cardID, cardName, cardPosBot, botTeam, cost);

            var textObj = Instantiate( powerUpTextPrefab);

            Text txt = textObj.GetComponent<Text>();
            txt.text = getPlayerSurname(botTeam, cardID);
            textObj.transform.SetParent(GameObject.Find("MatchCanvas").transform, false);
            textObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(powerupTextPos.x, powerupTextPos.y);
            textObj.GetComponent<Text>().color = new Color(0.2f, 0.5f, 1.0f, 0.8f);
            Destroy(textObj, 3.0f);
        }
    }

    /// <summary>
    /// screenWidthScale and screenHeightScale are screen pixels per canvas unit, measured once
    /// while runOnce is true: a 1920-pixel screen with a 1280-unit canvas gives 1.5. PlayBotCard
    /// relies on them, so they keep their initial values until the first OnGUI pass.
    /// </summary>
    void OnGUI() {        //scale on gui step not update
        if (runOnce) {
            Rect canvasRect = GameObject.Find("MatchCanvas").GetComponent<RectTransform>().rect;

            screenWidthScale = Screen.width / canvasRect.width;
            screenHeightScale = Screen.height / canvasRect.height;
            runOnce = false;
        }
    }

    /// <summary>
    /// team is 0 for home and 1 for away; the swap itself is done by that team's subOn.
    /// </summary>
    public void RequestSubstitution(int playerOn, int playerOff, int team) {
        string[] whichTeam = { "home", "away" };
        cTeam clubTeam = sm.match.teams[whichTeam[team]];
        clubTeam.subOn(playerOn, playerOff);
    }

    /// <summary>
    /// Prints the configured ability name, then activates the ability.
    /// </summary>
    public void UsePlayerAbility(AbilityState state) {
        print(gm.configData.configPowerCards[state.abilityID].abilityName);
        ActivateAbility(state);
    }

    /// <summary>
    /// The ability's config entry is looked up by abilityID and passed to the match together with
    /// the state. The three reads at index 0 need each per-power array to have at least one entry,
    /// or they throw.
    /// </summary>
    public void ActivateAbility(AbilityState state) {
        int abilityID = state.abilityID;
        int teamIndex = state.teamIndex;
        int playerIndex = state.playerIndex;
        int powerIndex = 0;
        ConfigPowerCardData abilityData = gm.configData.configPowerCards[abilityID];        
        int cost = abilityData.powerCardCost[powerIndex];
        float duration = abilityData.powerCardDuration[powerIndex];
        float deployTime = abilityData.powerCardDeployTime[powerIndex];
        sm.match.playAbility(state, abilityData);
    }

    /// <summary>
    /// Returns the power of the local user's side: index 0 (home) when isHome, else 1 (away).
    /// </summary>
    public float GetCurrentPlayersTeamPower() {
        int index = 0;
        if (!isHome) {
            index = 1;
        }
        string[] whichTeam = { "home", "away" };
        cTeam clubTeam = sm.match.teams[whichTeam[index]];
        return clubTeam.power;
    }

    /// <summary>
    /// The ball object follows the active view: the shooting camera's ball is checked first, then
    /// the goalkeeper camera's, and with neither enabled the pitch ball visual is returned. Find
    /// uses full hierarchy paths, so it returns null if any level of those paths is renamed.
    /// </summary>
    public GameObject GetBallObject() {
        if (shootingCam.enabled == true) {
            return GameObject.Find("ShootingCamera/Gimble/BallAnchor/BallPrefab");
        } else if (goalkeeperCam.enabled == true) {
            return GameObject.Find("GoalkeeperCamera/Gimble/BallAnchor/BallPrefab");
        } else {
            return ballVisual.gameObject;
        }
    }
    
    /// <summary>
    /// Searches the team's fixture player list in order for the entry whose playerDataID matches
    /// the player's setup. Null slots are skipped, the first match wins, and an empty string is
    /// returned when nothing matches.
    /// </summary>
    private string getPlayerSurname(cPlayer player, cTeam team) {


        SeFixtureInfo.SePlayerInfo info = null;
        string name = string.Empty;

        foreach (var playerInfo in team.teamInfo.players) {
            if (playerInfo != null) {
                if (playerInfo.playerDataID == player.playerSetup.playerDataID) {
                    info = playerInfo;
                    break;
                }
            }
        }

        if (info != null) {
            name = info.surname;
        }

        return name;
    }

    /// <summary>
    /// Does the same search as getPlayerSurname, but through the player's own team, and returns
    /// level 1 when no entry matches.
    /// </summary>
    private int getPlayerLevel(cPlayer player) {
        
        SeFixtureInfo.SePlayerInfo info = null;
        int level = 1;

        foreach (var playerInfo in player.team.teamInfo.players) {
            if (playerInfo != null) {
                if (playerInfo.playerDataID == player.playerSetup.playerDataID) {
                    info = playerInfo;
                    break;
                }
            }
        }

        if (info != null) {
            level = info.level;
        }

        return level;
    }

    /// <summary>
    /// playerOnBall is a shirt number used directly as the index into the fixture player list; 0 or
    /// less means nobody has the ball. Shirt 1 names the keeper's details and shirt n the outfield
    /// details at n - 2, on team1 for home and team2 for away.
    /// </summary>
    private void drawPlayerOnBallName(float deltaTime) {
        
        var playerOnBall = sm.match.playerOnBall;
        var teamInPlay = sm.match.teamInPlay; 
        
        SeFixtureInfo.SePlayerInfo[] players = null;

        if (teamInPlay == "home") {
            players = gm.g_fixInfo.fixtureInfo.home.players;
        } else {
            players = gm.g_fixInfo.fixtureInfo.away.players;
        }

        if (playerOnBall > 0) {
            if (players[playerOnBall].surname != null) {
                if (teamInPlay == "home") {
                    if (playerOnBall == 1) {
                        team1KeeperPlayerDetailsController.SetName(players[playerOnBall].surname);
                    } else {
                        team1PlayerPlayerDetailsController[playerOnBall - 2].SetName(players[playerOnBall].surname);
                    }
                } else {
                    if (playerOnBall == 1) {
                        team2KeeperPlayerDetailsController.SetName(players[playerOnBall].surname);
                    } else {
                        team2PlayerPlayerDetailsController[playerOnBall - 2].SetName(players[playerOnBall].surname);
                    }
                }
            }
        }

        // After a substitution the name is set again each frame until the countdown drops below
        // zero; then justSubbed resets to 0 and the countdown to 2 s. With deltaTime 0.5 from 2.0,
        // four frames leave exactly 0 and still update, and the fifth reaches -0.5 and ends it.
        // This branch reads the home team only, whatever teamInPlay is.
        if (justSubbed > 0) {
            justSubbedCountdown -= deltaTime;
            if (justSubbedCountdown < 0) {
                justSubbed = 0;
                justSubbedCountdown = 2.0f;
            } else {
                string[] whichTeam = { "home", "away" };
                cTeam homeTeam = sm.match.teams[whichTeam[0]];
                if (playerOnBall > 0) {
                    if (homeTeam.teamInfo.players[playerOnBall].name != null) {
                        if (playerOnBall == 1) {
                            team1KeeperPlayerDetailsController.SetName(homeTeam.teamInfo.players[playerOnBall].surname);
                        } else {
                            team1PlayerPlayerDetailsController[playerOnBall - 2].SetName(homeTeam.teamInfo.players[playerOnBall].surname);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Indexed by shirt ID; the entry is null until SetupPlayerGhost has run for that shirt.
    /// </summary>
    public GameObject GetPlayerGhost(int shirtID) {
        return playerGhosts[shirtID];
    }

    /// <summary>
    /// The ghost is created under this object and starts inactive, so it only appears through
    /// ShowPlayerGhost.
    /// </summary>
    public void SetupPlayerGhost(int playerShirtID) {
        playerGhosts[playerShirtID] = Instantiate(playerPreview, this.gameObject.transform, false);
        playerGhosts[playerShirtID].SetActive(false);

        //animation setup
        Animator anim = playerGhosts[playerShirtID].transform.GetChild(0).GetComponent<Animator>();
        // The Animator gets a Speed parameter of 16 but a playback speed of 0, so it holds still
        // in whatever pose that parameter leads to.
        anim.SetFloat("Speed", 16.0f);
        anim.speed = 0.0f;

        //line setup
        Material newLineMat = new Material(arrowedLineMat);
        // Each ghost's line gets its own copy of arrowedLineMat, kept in playerGhostLineMats, so
        // one line's texture tiling can change without affecting the others.
        playerGhostLineMats[playerShirtID] = newLineMat;
        playerGhosts[playerShirtID].transform.GetChild(1).GetComponent<LineRenderer>().material = newLineMat;
    }

    /// <summary>
    /// Does nothing for a shirt that has no ghost. The line starts at that shirt's player on the
    /// local user's side and ends at the ghost, which is placed at endLoc in this object's local
    /// space.
    /// </summary>
    public void ShowPlayerGhost(int shirtID, Vector3 endLoc) {
        if (playerGhosts[shirtID] != null) {
            if (!playerGhosts[shirtID].activeSelf) {
                playerGhosts[shirtID].SetActive(true);
            }
            Vector3 startPos;
            if (isHome) {
                if (shirtID == 1) {
                    startPos = team1Keeper.transform.position;
                } else {
                    startPos = team1Players[shirtID - 2].transform.position;
                }
            } else {
                if (shirtID == 1) {
                    startPos = team2Keeper.transform.position;
                } else {
                    startPos = team2Players[shirtID - 2].transform.position;
                }
            }
            playerGhosts[shirtID].transform.localPosition = endLoc;
            LineRenderer line = playerGhosts[shirtID].transform.GetChild(1).GetComponent<LineRenderer>();
            // Both ends are moved 0.2 toward negative z. endPos is read from the ghost's world
            // position after the local move above.
            startPos -= new Vector3(0, 0, 0.2f);
            Vector3 endPos = playerGhosts[shirtID].transform.position - new Vector3(0, 0, 0.2f);
            line.SetPosition(0, startPos);
            line.SetPosition(1, endPos);

            // Tiling is 4 per world unit of length, so the arrow pattern keeps its size: a
            // 2.5-unit line repeats the texture 10 times.
            float lineLength = Vector3.Distance(startPos, endPos) * 4.0f;

            playerGhostLineMats[shirtID].SetTextureScale("_MainTex", new Vector2(lineLength, 1.0f));

            ghostVisible = true;
        }
    }

    public void ClearAllGhosts() {
        // Skipped unless a ghost was shown; HidePlayerGhost also clears the flag once it has hidden
        // the last ghost shown.
        if (ghostVisible) {
            for (int i = 0; i < playerGhosts.Length; i++) {
                if (playerGhosts[i] != null) {
                    HidePlayerGhost(i);
                }
            }
            // The flag is cleared even if some entries were null or already hidden.
            ghostVisible = false;
        }
    }

    /// <summary>
    /// The ghost for shirtID must exist, as there is no null check. After hiding, ghostVisible is
    /// recomputed from every ghost, so it stays true while any other ghost is still active.
    /// </summary>
    public void HidePlayerGhost(int shirtID) {
        if (playerGhosts[shirtID].activeSelf) {
            playerGhosts[shirtID].SetActive(false);
            ghostVisible = Array.Exists(playerGhosts, ghost => ghost != null && ghost.activeSelf);
        }
    }


    /// <summary>
    /// Vision ghosts are created lazily per visionID on first use, each with its own line material
    /// assigned through sharedMaterial; placement and tiling then follow ShowPlayerGhost.
    /// </summary>
    public void DrawVisionLine(int visionID, int shirtID, Vector3 endPos) {
        if (visionGhosts[visionID] == null) {
            visionGhosts[visionID] = Instantiate(playerPreview, this.gameObject.transform, false);

            //animation setup
            Animator anim = visionGhosts[visionID].transform.GetChild(0).GetComponent<Animator>();
            anim.SetFloat("Speed", 16.0f);
            anim.speed = 0.0f;

            //line setup
            Material newLineMat = new Material(arrowedLineMat);
            visionGhostLineMats[visionID] = newLineMat;
            visionGhosts[visionID].transform.GetChild(1).GetComponent<LineRenderer>().sharedMaterial = newLineMat;
        }
        if (!visionGhosts[visionID].activeSelf) {
            visionGhosts[visionID].SetActive(true);
        }
        Vector3 startPos;
        if (isHome) {
            if (shirtID == 1) {
                startPos = team1Keeper.transform.position;
            } else {
                startPos = team1Players[shirtID - 2].transform.position;
            }
        } else {
            if (shirtID == 1) {
                startPos = team2Keeper.transform.position;
            } else {
                startPos = team2Players[shirtID - 2].transform.position;
            }
        }
        visionGhosts[visionID].transform.localPosition = endPos;
        LineRenderer line = visionGhosts[visionID].transform.GetChild(1).GetComponent<LineRenderer>();
        startPos -= new Vector3(0, 0, 0.2f);
        Vector3 endPosOfLine = visionGhosts[visionID].transform.position - new Vector3(0, 0, 0.2f);
        line.SetPosition(0, startPos);
        line.SetPosition(1, endPosOfLine);

        float lineLength = Vector3.Distance(startPos, endPosOfLine) * 4.0f;

        visionGhostLineMats[visionID].SetTextureScale("_MainTex", new Vector2(lineLength, 1.0f));
        // Every call starts its own one-second hide, and an earlier call's coroutine is not
        // cancelled: drawing at 0 s and again at 0.5 s hides the line at 1.0 s.
        StartCoroutine(HideVisionLine(visionID));
    }

    public IEnumerator HideVisionLine(int visionID) {
        yield return new WaitForSeconds(1.0f);
        visionGhosts[visionID].SetActive(false);
    }

    public void ShowPassTargetZone(v3d pitchLocation, float radius, bool homeTeam, bool temp = false) {
        Transform pitch = GameObject.Find("PitchHolder").transform;
        // The zone is drawn from a copy, mirrored only where the players are (getPlayerPosition), so
        // that it sits on the target and the caller's point stays as it is.
        pitchLocation = new v3d(pitchLocation.vx, pitchLocation.vy, pitchLocation.vz);
        v3d pitchLoc = pitchLocation;
        if (!temp) {
            if (flipPitch) {
                pitchLocation.vx = pitchLocation.vx * -1;
                pitchLocation.vy = pitchLocation.vy * -1;
            }

            Color passZoneColour;
            if (homeTeam == true) {
                passZoneColour = homeColour;
            } else {
                passZoneColour = awayColour;
            }

            // Firm zones are tinted with the team colour; each icon under child 0 keeps its own
            // alpha and takes only the colour's RGB. Temp zones skip this and keep the icons'
            // previous colours.
            Transform iconsHolder = passTargetZone.transform.GetChild(0);
            for (int i = 0; i < iconsHolder.childCount; i++) {
                Image img = iconsHolder.GetChild(i).GetComponent<Image>();
                float alpha = img.color.a;
                img.color = new Color(passZoneColour.r, passZoneColour.g, passZoneColour.b, alpha);
            }
        } else {
            if (flipPitch) {
                pitchLocation.vx = pitchLocation.vx * -1;
                pitchLocation.vy = pitchLocation.vy * -1;
            }
        }

        // The zone is reparented to PitchHolder on every call, so its localPosition is in pitch
        // space.
        passTargetZone.transform.SetParent(pitch);
        passTargetZone.transform.localPosition = pitchToWorld(pitchLoc, 0.93f);
        radius *= 1.0f; //originally 0.5f calculated to completely capture player.
        //20 units matches an 'average' player with base gk and pk Stat.
        float radScale = radius / 20.0f;
        // A radius of 20 gives scale 1 and a radius of 30 gives 1.5, while the z scale stays 1.
        passTargetZone.transform.localScale = new Vector3(radScale, radScale, 1);

        passTargetVisible = true;
        // The zone shows (HidePassTargetZone fades it all out), firm zones with the child 0 icons and
        // temp zones with the child 1 layer, each hiding the other's, so the two styles never show together.
        passTargetZone.GetComponent<CanvasGroup>().alpha = 1.0f;
        if (!temp) {
            passTargetZone.transform.GetChild(0).GetComponent<CanvasGroup>().alpha = 1.0f;
            passTargetZone.transform.GetChild(1).GetComponent<CanvasGroup>().alpha = 0.0f;
        } else {
            passTargetZone.transform.GetChild(1).GetComponent<CanvasGroup>().alpha = 1.0f;
            passTargetZone.transform.GetChild(0).GetComponent<CanvasGroup>().alpha = 0.0f;
        }
    }

    /// <summary>
    /// The pass error becomes the zone radius. As a temp zone it shows the child 1 layer without
    /// tinting, so passInfo.isHome has no visible effect here.
    /// </summary>
    public void ShowTempPassTargetZone(cPlayer.PassInfo passInfo) {
        ShowPassTargetZone(passInfo.passTarget, passInfo.passError, passInfo.isHome, true);
    }

    /// <summary>
    /// Only the outer CanvasGroup is faded; the child alphas stay as they were and are set again by
    /// the next ShowPassTargetZone.
    /// </summary>
    public void HidePassTargetZone() {
        passTargetZone.GetComponent<CanvasGroup>().alpha = 0.0f;
        passTargetVisible = false;
    }

    /// <summary>
    /// Nothing happens while fingerTrail is unassigned. The trail is activated and its particles
    /// started only on the first call after a hide; later calls just move it, setting the local
    /// position first and then overriding the world z to 2 units past the camera's z.
    /// </summary>
    public void ShowShotFingerTrail(Vector3 currentLocation) {
        if (fingerTrail != null) {
            if (!fingerTrail.activeSelf) {
                fingerTrail.SetActive(true);
                fingerTrail.GetComponent<ParticleSystem>().Play();
            }
            fingerTrail.transform.localPosition = currentLocation;
            float zPosOfParticle = mainCam.transform.position.z + 2.0f; //+ about 7.0 would be on top of pitch v0.93
            fingerTrail.transform.position = new Vector3(fingerTrail.transform.position.x, fingerTrail.transform.position.y, zPosOfParticle);
        }
    }

    /// <summary>
    /// Stop ends emission while the live particles play out; DelayTrailHide deactivates the object
    /// one second later.
    /// </summary>
    public void HideShotFingerTrail() {
        fingerTrail.GetComponent<ParticleSystem>().Stop();
        StartCoroutine(DelayTrailHide(fingerTrail, 1.0f));
    }

    private IEnumerator DelayTrailHide(GameObject trailObject, float waitTime) {
        yield return new WaitForSeconds(waitTime);
        trailObject.SetActive(false);
    }

    /// <summary>
    /// Sets the Animator playback speed on child 0 of both keepers and of every non-null outfield
    /// player on both teams; 0 freezes them and 1 is normal speed.
    /// </summary>
    public void SetAllPlayerAnimationSpeed(float speedWanted) {
        team1Keeper.transform.GetChild(0).GetComponent<Animator>().speed = speedWanted;
        for (int i = 0; i < team1Players.Length; i++) {
            if (team1Players[i] != null) {
                team1Players[i].transform.GetChild(0).GetComponent<Animator>().speed = speedWanted;
            }
        }
        team2Keeper.transform.GetChild(0).GetComponent<Animator>().speed = speedWanted;
        for (int i = 0; i < team2Players.Length; i++) {
            if (team2Players[i] != null) {
                team2Players[i].transform.GetChild(0).GetComponent<Animator>().speed = speedWanted;
            }
        }
    }

    /// <summary>
    /// Moves the target first in all cases. Type 0 shows the cross and stores direction as the shot
    /// direction; type 1 shows the crosshair and clears shotDirectionSet. Any other type leaves
    /// both sprites as they were but still shows the target.
    /// </summary>
    public void ShowTargetPoint(Vector3 location, int type = 0, int direction = 0) //type - 0 = shooting, 1 = passing | direction = -2,left-1,up0,down1,right2
    {
        target.transform.localPosition = location;
        switch (type) {
            case 0:
                target.transform.Find("Cross").GetComponent<SpriteRenderer>().enabled = true;
                target.transform.Find("Crosshair").GetComponent<SpriteRenderer>().enabled = false;
                shotDirectionSet = true;
                shotDirection = direction;
                break;
            case 1:
                target.transform.Find("Cross").GetComponent<SpriteRenderer>().enabled = false;
                target.transform.Find("Crosshair").GetComponent<SpriteRenderer>().enabled = true;
                shotDirectionSet = false;
                break;
        }
        if (!target.activeSelf) {
            target.SetActive(true);
        }
    }

    /// <summary>
    /// Both sprites are switched off as well as the object, so the next ShowTargetPoint of type 0
    /// or 1 starts from a known state.
    /// </summary>
    public void HideTargetPoint() {
        target.transform.Find("Cross").GetComponent<SpriteRenderer>().enabled = false;
        target.transform.Find("Crosshair").GetComponent<SpriteRenderer>().enabled = false;
        if (target.activeSelf) {
            target.SetActive(false);
        }
    }

    public void ShowUsablePlayers(bool allowPlayers, bool allowKeeper) {
        // The markers of the local user's side: team1 at home, team2 away.
        GameObject[] playerDetails = isHome ? team1PlayerPlayerDetails : team2PlayerPlayerDetails;
        // Child 1 of each details object is its usable marker. This method only switches markers
        // on, as chosen by the two flags; HideUsablePlayers switches off the keeper's marker and
        // every outfield marker regardless.
        if (allowKeeper) {
            GameObject usableMarker = (isHome ? team1KeeperPlayerDetails : team2KeeperPlayerDetails).transform.GetChild(1).gameObject;
            usableMarker.SetActive(true);
        }
        if (allowPlayers) {
            for (int i = 0; i < playerDetails.Length; i++) {
                if (playerDetails[i] != null) {
                    GameObject usableMarker = playerDetails[i].transform.GetChild(1).gameObject;
                    usableMarker.SetActive(true);
                }
            }
        }
    }

    public void HideUsablePlayers() {
        GameObject[] playerDetails = isHome ? team1PlayerPlayerDetails : team2PlayerPlayerDetails;
        GameObject usableMarker = (isHome ? team1KeeperPlayerDetails : team2KeeperPlayerDetails).transform.GetChild(1).gameObject;
        usableMarker.SetActive(false);
        for (int i = 0; i < playerDetails.Length; i++) {
            if (playerDetails[i] != null) {
                usableMarker = playerDetails[i].transform.GetChild(1).gameObject;
                usableMarker.SetActive(false);
            }
        }
    }
    
    /// <summary>
    /// For outfield shirts only: shirt n uses index n - 2, so shirt 1 (the keeper) would give index
    /// -1 and throw. The TargetEffect sprite and its TargetEffectSpikes child are switched
    /// together.
    /// </summary>
    public void SetPlayerHighlight(int playerShirtID, bool state) {
        if (isHome) {
            team1PlayerPlayerDetails[playerShirtID - 2].transform.Find("TargetEffect").GetComponent<SpriteRenderer>().enabled = state;
            team1PlayerPlayerDetails[playerShirtID - 2].transform.Find("TargetEffect").Find("TargetEffectSpikes").GetComponent<SpriteRenderer>().enabled = state;
        } else {
            team2PlayerPlayerDetails[playerShirtID - 2].transform.Find("TargetEffect").GetComponent<SpriteRenderer>().enabled = state;
            team2PlayerPlayerDetails[playerShirtID - 2].transform.Find("TargetEffect").Find("TargetEffectSpikes").GetComponent<SpriteRenderer>().enabled = state;
        }
    }

    /// <summary>
    /// isHomeTeam is relative to the local user, not the literal home side: true plays the effect
    /// on the user's own side (team1 when isHome, else team2) and false on the other side. Shirt 1
    /// uses the keeper details, and other shirts use index n - 2.
    /// </summary>
    public void ShowPlayerPressedVisualFeedback(int playerShirtID, bool isHomeTeam = true) {
        if (isHomeTeam) {
            if (isHome) {
                if (playerShirtID == 1) {
                    team1KeeperPlayerDetails.transform.Find("PlayerCircleCanvas").Find("PassTargetEffect").GetComponent<ParticleSystem>().Play(); //keeper
                } else {
                    team1PlayerPlayerDetails[playerShirtID - 2].transform.Find("PlayerCircleCanvas").Find("PassTargetEffect").GetComponent<ParticleSystem>().Play();
                }
            } else {
                if (playerShirtID == 1) {
                    team2KeeperPlayerDetails.transform.Find("PlayerCircleCanvas").Find("PassTargetEffect").GetComponent<ParticleSystem>().Play(); //keeper
                } else {
                    team2PlayerPlayerDetails[playerShirtID - 2].transform.Find("PlayerCircleCanvas").Find("PassTargetEffect").GetComponent<ParticleSystem>().Play();
                }
            }
        } else {
            if (isHome) {
                if (playerShirtID == 1) {
                    team2KeeperPlayerDetails.transform.Find("PlayerCircleCanvas").Find("PassTargetEffect").GetComponent<ParticleSystem>().Play(); //keeper
                } else {
                    team2PlayerPlayerDetails[playerShirtID - 2].transform.Find("PlayerCircleCanvas").Find("PassTargetEffect").GetComponent<ParticleSystem>().Play();
                }
            } else {
                if (playerShirtID == 1) {
                    team1KeeperPlayerDetails.transform.Find("PlayerCircleCanvas").Find("PassTargetEffect").GetComponent<ParticleSystem>().Play(); //keeper
                } else {
                    team1PlayerPlayerDetails[playerShirtID - 2].transform.Find("PlayerCircleCanvas").Find("PassTargetEffect").GetComponent<ParticleSystem>().Play();
                }
            }
        }
    }
}
