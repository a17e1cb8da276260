/*
 * Drives the 3D match view from the simulation state in sm.match. It fades the feet circles and
 * possession markers on player detail objects in and out, sets Animator triggers and parameters
 * for keeper dives, catches, kicks, tackles and celebrations, and freezes or resumes every
 * player's animation around a shot pause. Shot and tactics pauses share flags such as shooting3D,
 * oppositionShooting, tacticsPause and pauseTime, so each ShowShotPauseVisuals needs a later
 * HideShotPauseVisuals to restore animator speed, pitch input and the default camera. Query
 * methods read possession, the ball position and the live offset (time minus sm.match.time) to
 * decide which UI to show. Thin wrappers pass tutorial and tactics settings on to the UI
 * controllers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook.MiniJSON;
using Facebook.Unity;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
#pragma warning disable 0618

/// <summary>
/// SE controller.
/// Handles the game 3D side.
/// </summary>
public partial class SeController : MonoBehaviour {		
	/// <summary>
	/// Toggles the dashed target sprite on an outfield player of the local side only: team1 objects
	/// when isHome, team2 otherwise. Outfield shirt numbers start at 2, so shirt 2 reads index 0
	/// and shirt 7 reads index 5. The keeper, shirt 1, has its own detail object and does not map
	/// into this array.
	/// </summary>
	public void SetPlayerHighlightOverride(int playerShirtID, bool state){
		if(isHome){
			team1PlayerPlayerDetails[playerShirtID - 2].transform.Find("TargetEffectDashed").GetComponent<SpriteRenderer>().enabled = state;
		}else{
			team2PlayerPlayerDetails[playerShirtID - 2].transform.Find("TargetEffectDashed").GetComponent<SpriteRenderer>().enabled = state;
		}
	}

	/// <summary>
	/// Moves the possession marker. It first turns off the previous holder's third child object and
	/// fades its FeetCircle to alpha 0. Then, for a positive playerID, it turns on the new player's
	/// child and sets FeetCircle alpha to 0.57. teamID 0 selects team1 and any other value selects
	/// team2. playerID 1 is the keeper and any other ID uses index playerID - 2.
	/// </summary>
	public void ShowPlayerInPossession(int playerID, int teamID){
        SpriteRenderer highlight = null;
        if(lastInPossession != null){
            lastInPossession.transform.GetChild(2).gameObject.SetActive(false);
            //possession highlight
            highlight = lastInPossession.transform.GetChild(0).Find("FeetCircle").GetComponent<SpriteRenderer>();
            // Color is a struct returned by a property, so it is copied, edited and assigned back
            // as a whole.
            Color colourNow = highlight.color;
            colourNow.a = 0.0f;

            highlight.color = colourNow;

            // The marker is cleared before the new player is chosen, so a playerID of 0 or less
            // leaves nobody marked.
            lastInPossession = null;
        }
        if(playerID > 0){

            if(teamID == 0){
                if(playerID == 1){
                    team1KeeperPlayerDetails.transform.GetChild(2).gameObject.SetActive(true);
                    highlight = team1KeeperPlayerDetails.transform.GetChild(0).Find("FeetCircle").GetComponent<SpriteRenderer>();
                    Color colourNow = highlight.color;
                    colourNow.a = 0.57f;

                    highlight.color = colourNow;
                    lastInPossession = team1KeeperPlayerDetails;
                }else{
                    team1PlayerPlayerDetails[playerID - 2].transform.GetChild(2).gameObject.SetActive(true);
                    //possession highlight
                    highlight = team1PlayerPlayerDetails[playerID - 2].transform.GetChild(0).Find("FeetCircle").GetComponent<SpriteRenderer>();
                    Color colourNow = highlight.color;
                    colourNow.a = 0.57f;

                    highlight.color = colourNow;

                    lastInPossession = team1PlayerPlayerDetails[playerID - 2];
                }

            }else{
                if(playerID == 1){
                    team2KeeperPlayerDetails.transform.GetChild(2).gameObject.SetActive(true);
                    highlight = team2KeeperPlayerDetails.transform.GetChild(0).Find("FeetCircle").GetComponent<SpriteRenderer>();
                    Color colourNow = highlight.color;
                    colourNow.a = 0.57f;

                    highlight.color = colourNow;
                    lastInPossession = team2KeeperPlayerDetails;
                }else{
                    team2PlayerPlayerDetails[playerID - 2].transform.GetChild(2).gameObject.SetActive(true);
                    //possession highlight
                    highlight = team2PlayerPlayerDetails[playerID - 2].transform.GetChild(0).Find("FeetCircle").GetComponent<SpriteRenderer>();
                    Color colourNow = highlight.color;
                    colourNow.a = 0.57f;

                    highlight.color = colourNow;

                    lastInPossession = team2PlayerPlayerDetails[playerID - 2];
                }
            }
        }
    }
    
    /// <summary>
    /// Uses the same team and shirt routing as ShowPlayerInPossession but only fades the FeetCircle
    /// and tracks lastHighlightedPlayer. Both methods write the same FeetCircle renderer, so on a
    /// shared player the call made last decides the circle's alpha.
    /// </summary>
    public void ShowPlayerSelectedCircle(int playerID, int teamID){
        SpriteRenderer highlight = null;
        if(lastHighlightedPlayer != null){
            //possession highlight
            highlight = lastHighlightedPlayer.transform.GetChild(0).Find("FeetCircle").GetComponent<SpriteRenderer>();
            Color colourNow = highlight.color;
            colourNow.a = 0.0f;

            highlight.color = colourNow;

            lastHighlightedPlayer = null;
        }
        if(playerID > 0){

            if(teamID == 0){
                if(playerID == 1){
                    highlight = team1KeeperPlayerDetails.transform.GetChild(0).Find("FeetCircle").GetComponent<SpriteRenderer>();
                    Color colourNow = highlight.color;
                    colourNow.a = 0.57f;

                    highlight.color = colourNow;
                    lastHighlightedPlayer = team1KeeperPlayerDetails;
                }else{
                    //possession highlight
                    highlight = team1PlayerPlayerDetails[playerID - 2].transform.GetChild(0).Find("FeetCircle").GetComponent<SpriteRenderer>();
                    Color colourNow = highlight.color;
                    colourNow.a = 0.57f;

                    highlight.color = colourNow;

                    lastHighlightedPlayer = team1PlayerPlayerDetails[playerID - 2];
                }

            }else{
                if(playerID == 1){
                    highlight = team2KeeperPlayerDetails.transform.GetChild(0).Find("FeetCircle").GetComponent<SpriteRenderer>();
                    Color colourNow = highlight.color;
                    colourNow.a = 0.57f;

                    highlight.color = colourNow;
                    lastHighlightedPlayer = team2KeeperPlayerDetails;
                }else{
                    //possession highlight
                    highlight = team2PlayerPlayerDetails[playerID - 2].transform.GetChild(0).Find("FeetCircle").GetComponent<SpriteRenderer>();
                    Color colourNow = highlight.color;
                    colourNow.a = 0.57f;

                    highlight.color = colourNow;

                    lastHighlightedPlayer = team2PlayerPlayerDetails[playerID - 2];
                }
            }
        }
    }

    /// <summary>
    /// Picks a keeper dive by comparing the keeper's current lateral position (vy) with where the
    /// ball will be at the end of the current engine state. wrong set to true plays a miss in the
    /// opposite direction with one hand. Otherwise the ball height picks the animation: above 2.0
    /// JumpMiss, above 0.8 an aerial save, else a mid save.
    /// </summary>
    public void MakePlayerDive(cPlayer player, bool wrong)
    {
        Animator keeperAnimator = player.currentObject.transform.GetChild(0).GetComponent<Animator>();

        // nextStateTime - time is the offset from the start of the state to its end, so this is
        // the ball's predicted position when the state resolves.
        v3d ballTrajectory = sm.match.ball.getPosition(sm.match.nextStateTime - sm.match.time);
        float lowBallHeight = 0.8f;
        float highBallHeight = 2.0f;
        // Example: keeper at vy 0 and ball arriving at vy 1.5 gives saveSide true, which takes the
        // "Left" save branch.
        bool saveSide = player.getPosition(0.0f).vy < ballTrajectory.vy; //ball is to the left and keeper has to dive to the right if TRUE
        // A keeper on the negative-x half faces the other way, so the comparison is reversed to
        // keep the dive on the correct side.
        if (player.getPosition(0.0f).vx < 0.0f)
        { //player is other side of the pitch
            saveSide = player.getPosition(0.0f).vy > ballTrajectory.vy; //ball is to the left and keeper has to dive to the right if TRUE
        }
        if (saveSide) //ball is to the left
        {
            if (wrong == true)
            {
                keeperAnimator.SetTrigger("SaveMissRight");
                keeperAnimator.GetComponent<IKControl>().handToUse = IKControl.SavingHand.LEFT;
            }
            else
            {
                if (ballTrajectory.vz > highBallHeight)
                {
                    keeperAnimator.SetTrigger("JumpMiss");
                }
                else if (ballTrajectory.vz > lowBallHeight)
                {
                    keeperAnimator.SetTrigger("SaveAerialLeft");
                }
                else
                {
                    keeperAnimator.SetTrigger("SaveMidLeft");
                }

                // NextDouble returns a value in [0, 1), so a single hand or both hands are chosen
                // with roughly equal odds.
                if (globalRand.NextDouble() > 0.5)
                {
                    keeperAnimator.GetComponent<IKControl>().handToUse = IKControl.SavingHand.LEFT;
                }
                else
                {
                    keeperAnimator.GetComponent<IKControl>().handToUse = IKControl.SavingHand.BOTH;
                }
            }
        }
        else
        {
            if (wrong == true)
            {
                keeperAnimator.SetTrigger("SaveMissLeft");
                keeperAnimator.GetComponent<IKControl>().handToUse = IKControl.SavingHand.RIGHT;
            }
            else
            {
                if (ballTrajectory.vz > highBallHeight)
                {
                    keeperAnimator.SetTrigger("JumpMiss");
                }
                else if (ballTrajectory.vz > lowBallHeight)
                {
                    keeperAnimator.SetTrigger("SaveAerialRight");
                }
                else
                {
                    keeperAnimator.SetTrigger("SaveMidRight");
                }

                if (globalRand.NextDouble() > 0.5)
                {
                    keeperAnimator.GetComponent<IKControl>().handToUse = IKControl.SavingHand.RIGHT;
                }
                else
                {
                    keeperAnimator.GetComponent<IKControl>().handToUse = IKControl.SavingHand.BOTH;
                }
            }
        }
        // keeperDiving stays true until DivingFinished runs 3 seconds later. Each call starts its
        // own timer, so with two dives close together the first timer to finish clears the flag.
        keeperDiving = true;
        StartCoroutine(DivingFinished());
    }

    /// <summary>
    /// Chooses UnderarmThrow or Dropkick at roughly equal odds and sets that trigger on the keeper
    /// of the team in play. "home" uses team1Keeper and any other value uses team2Keeper.
    /// </summary>
    public void PerformDropkick()
    {
        string dropkickString = "UnderarmThrow";
        if (globalRand.NextDouble() > 0.5)
        {
           dropkickString = "Dropkick";
        }
        if (sm.match.teamInPlay == "home")
        {
            team1Keeper.transform.GetChild(0).GetComponent<Animator>().SetTrigger(dropkickString);
        }
        else
        {
            team2Keeper.transform.GetChild(0).GetComponent<Animator>().SetTrigger(dropkickString);
        }

        // If a player Animator is still marked as holding the ball, its HoldBall bool is released
        // and throwingBall is raised for the rest of the controller.
        if (lastPlayerHoldingBall != null)
        {
            lastPlayerHoldingBall.SetBool("HoldBall", false);
            lastPlayerHoldingBall = null;
            throwingBall = true;
        }
    }

    /// <summary>
    /// After 3 seconds, ends the dive state and resets both keepers' lock angles to 0.
    /// </summary>
    private IEnumerator DivingFinished()
    {
        yield return new WaitForSeconds(3);
        keeperDiving = false;
        keeper1LockAngle = 0.0f;
        keeper2LockAngle = 0.0f;
    }

    /// <summary>
    /// Always sets both hands, then chooses by predicted ball height at the end of the state: above
    /// 2 JumpMiss, above 0.9 CatchHigh, above 0.2 ChestCatch, else LowScoop. Example: a ball at
    /// height 1.2 plays CatchHigh.
    /// </summary>
    public void MakePlayerCatch(cPlayer player, bool high = false)
    {
        Animator playerAnimator = player.currentObject.transform.GetChild(0).GetComponent<Animator>();
        v3d ballTrajectory = sm.match.ball.getPosition(sm.match.nextStateTime - sm.match.time);
        float highArmCatchHeight = 2f;
        float lowBallCatchHeight = 0.9f;
        float ballOnDeckHeigth = 0.2f;

        playerAnimator.GetComponent<IKControl>().handToUse = IKControl.SavingHand.BOTH;

        if (ballTrajectory.vz > highArmCatchHeight)
        {
            playerAnimator.SetTrigger("JumpMiss");
        }
        else if (ballTrajectory.vz > lowBallCatchHeight)
        {
            playerAnimator.SetTrigger("CatchHigh");
        }
        else if (ballTrajectory.vz > ballOnDeckHeigth)
        {
            playerAnimator.SetTrigger("ChestCatch");
        }
        else
        {
            playerAnimator.SetTrigger("LowScoop");
        }
    }

    public void MakePlayerStrafe(cPlayer player){
        // Every Make* helper expects the player's Animator on the first child of
        // player.currentObject.
        Animator playerAnimator = player.currentObject.transform.GetChild(0).GetComponent<Animator>();
        playerAnimator.SetTrigger("Strafe");
    }

    public void MakePlayerRoll(cPlayer player){
        Animator playerAnimator = player.currentObject.transform.GetChild(0).GetComponent<Animator>();
        playerAnimator.SetTrigger("Tackled");
    }

    public void MakePlayerSpawn(cPlayer player){
        Animator playerAnimator = player.currentObject.transform.GetChild(0).GetComponent<Animator>();
        // Next(70, 130) returns 70 to 129, so the spawn speed is 0.70 to 1.29.
        float spawnAnimationSpeed = globalRand.Next(70, 130) / 100.0f;
        playerAnimator.SetFloat("SpawnSpeed", spawnAnimationSpeed);
        playerAnimator.SetTrigger("Spawn");
    }

    public void MakePlayerPrepareToShoot(cPlayer player){
        Animator playerAnimator = player.currentObject.transform.GetChild(0).GetComponent<Animator>();
        playerAnimator.SetBool("SetUpToShoot", true);
    }

    /// <summary>
    /// The trigger is set from a coroutine with a random delay, so players told to celebrate
    /// together do not start in step.
    /// </summary>
    public void MakePlayerCelebrate(cPlayer player, bool repeat = false){
        Animator playerAnimator = player.currentObject.transform.GetChild(0).GetComponent<Animator>();
        StartCoroutine(RandomiseCelebration(playerAnimator, repeat));
    }

    public void MakePlayerDribble(cPlayer player){
        Animator playerAnimator = player.currentObject.transform.GetChild(0).GetComponent<Animator>();
        playerAnimator.SetTrigger("Dribble");
    }

    public void MakePlayerSlideTackle(cPlayer player){
        Animator playerAnimator = player.currentObject.transform.GetChild(0).GetComponent<Animator>();
        playerAnimator.SetTrigger("Tackle");
    }

    public void MakePlayerShoot(cPlayer player){
        Animator playerAnimator = player.currentObject.transform.GetChild(0).GetComponent<Animator>();
    }

    public void MakePlayerPass(cPlayer player){
        Animator playerAnimator = player.currentObject.transform.GetChild(0).GetComponent<Animator>();
        // Passing and lobbing differ only in the Power value set before the shared Kick trigger:
        // 0.0 here and 0.5 for a lob.
        playerAnimator.SetFloat("Power", 0.0f);
        playerAnimator.SetTrigger("Kick");
    }

    public void MakePlayerLob(cPlayer player){
        Animator playerAnimator = player.currentObject.transform.GetChild(0).GetComponent<Animator>();
        playerAnimator.SetFloat("Power", 0.5f);
        playerAnimator.SetTrigger("Kick");
    }

    /// <summary>
    /// Only the winner animates. A winner who had the ball plays Dribble and a winner who did not
    /// plays Tackle. Example: homeWins false with homeOnBall true means the away player tackled, so
    /// away gets Tackle.
    /// </summary>
    public void PlayTackleResultAnimation(cPlayer homePlayer, cPlayer awayPlayer, bool homeWins, bool homeOnBall){
        Animator homePlayerAnimator = homePlayer.currentObject.transform.GetChild(0).GetComponent<Animator>();
        Animator awayPlayerAnimator = awayPlayer.currentObject.transform.GetChild(0).GetComponent<Animator>();

        if(homeWins){
            if(homeOnBall)homePlayerAnimator.SetTrigger("Dribble");
            else homePlayerAnimator.SetTrigger("Tackle");
        }else{
            if(homeOnBall)awayPlayerAnimator.SetTrigger("Tackle");
            else awayPlayerAnimator.SetTrigger("Dribble");
        }
    }

    private IEnumerator RandomiseCelebration(Animator playerAnimator, bool repeat = false){
        // Next(0, 100) / 50 gives a delay of 0 to 1.98 seconds. The speed below ranges from 0.70
        // to 1.29.
        float randomAnimationDelay = globalRand.Next(0, 100) / 50.0f;
        yield return new WaitForSeconds(randomAnimationDelay);
        float randomAnimationSpeed = globalRand.Next(70, 130) / 100.0f;
        playerAnimator.SetFloat("CelebrateSpeed", randomAnimationSpeed);
        // repeat sets a bool that stays on until it is cleared, while a plain celebration is a
        // one-shot trigger.
        if(repeat){
            playerAnimator.SetBool("CelebrateRepeat", true);
        }else{
            playerAnimator.SetTrigger("Celebrate");
        }
    }

    /// <summary>
    /// Slows every cached player's Animator to 0.01 instead of 0, so poses creep rather than stop.
    /// The defending keeper (teamPos 1 on the side not in play) is set ReadyToSave, and the
    /// attacker on the ball is set SetUpToShoot.
    /// </summary>
    public void MakeAllPlayersPauseMotion(){
        string[] teamArray = new string[]{"home", "away"};
        foreach(string side in teamArray){
            cTeam currTeam = sm.match.teams[side];
            foreach(KeyValuePair<int, cPlayer> entry in currTeam.playerCache)
            {
                cPlayer teamPlayer = entry.Value;
                Animator playerAnimator = teamPlayer.currentObject.transform.GetChild(0).GetComponent<Animator>();
                playerAnimator.speed = 0.01f;
                if (entry.Value.teamPos == 1 && sm.match.teamInPlay != entry.Value.team.homeAway) //blocking
                {

                    // keeperTakingPen carries over between calls. When an attacking keeper had
                    // IsGoalkeeper switched off to take a shot, the flag is restored here on a
                    // keeper found defending in a later pause.
                    if (keeperTakingPen && playerAnimator.GetBool("IsGoalkeeper") == false)
                    {
                        playerAnimator.SetBool("IsGoalkeeper", true);
                        keeperTakingPen = false;
                    }

                    playerAnimator.SetBool("ReadyToSave", true);
                }
                else if (entry.Value.teamPos == sm.match.playerOnBall &&
                      sm.match.teamInPlay == entry.Value.team.homeAway)
                {
                    if (entry.Value.teamPos == 1 && playerAnimator.GetBool("IsGoalkeeper") == true)
                    {
                        playerAnimator.SetBool("IsGoalkeeper", false);
                        keeperTakingPen = true;
                    }

                    playerAnimator.SetBool("SetUpToShoot", true);
                }
            }
        }
        // rotateBall and pauseMovementVisuals are set back by MakeAllPlayersResumeMotion.
        rotateBall = false;
        pauseMovementVisuals = true;
    }

    /// <summary>
    /// Undoes MakeAllPlayersPauseMotion. Speed returns to 1, and every keeper on both sides clears
    /// ReadyToSave and sets layer 5 to weight 0.5. The on-ball player of the side in play clears
    /// SetUpToShoot. UnlockPlayerAfterDelay is then started.
    /// </summary>
    public void MakeAllPlayersResumeMotion(){
        string[] teamArray = new string[] { "home", "away" };
        foreach (string side in teamArray)
        {
            cTeam currTeam = sm.match.teams[side];
            foreach (KeyValuePair<int, cPlayer> entry in currTeam.playerCache)
            {
                cPlayer teamPlayer = entry.Value;
                Animator playerAnimator = teamPlayer.currentObject.transform.GetChild(0).GetComponent<Animator>();
                playerAnimator.speed = 1;
                if (entry.Value.teamPos == 1)
                {
                    playerAnimator.SetBool("ReadyToSave", false);
                    playerAnimator.SetLayerWeight(5, 0.5f);
                }
                else if (entry.Value.teamPos == sm.match.playerOnBall &&
                        sm.match.teamInPlay == side)
                {
                    playerAnimator.SetBool("SetUpToShoot", false);
                }
            }
        }

        StartCoroutine(UnlockPlayerAfterDelay());
        rotateBall = true;
        pauseMovementVisuals = false;
    }

    /// <summary>
    /// Opens a shot pause. Players freeze, tap-to-pass and pitch dribbling are turned off, and the
    /// shooting and keeper attributes are pushed to the meter, the 3D power bar and the swipe
    /// handler. Comparing teamRequesting with the local team index puts the local player in
    /// shooting mode (meter swing, SHOOT camera) or saving mode (GOALKEEPER camera, keeper swipe
    /// armed).
    /// </summary>
    public void ShowShotPauseVisuals(float keeperAttr, int teamRequesting, float shootingAttr)
    {
        MakeAllPlayersPauseMotion();

        //pitchInput
        GameObject.Find("PitchInput").GetComponent<PitchInputHandler>().allowTapToPass = false;
        GameObject.Find("PitchInput").GetComponent<PitchInputHandler>().allowPitchDribble = false;

        float keeperReflexAmount = keeperAttr / 100.0f;

        shootingMeterController.SetGoalkeeperAttr(keeperAttr);
        shootingMeterController.SetShootingAttr(shootingAttr);
        pitchInput.playerShootingAttr = shootingAttr;
        //this sets attr to shot in 3D.
        shootUI3D.transform.Find("ShotPowerBar").GetComponent<ShotPowerBar>().SetShootingAttr(shootingAttr);

        GameObject.Find("PitchSwipe").GetComponent<MatchBallSwipe>().shootingAttr = shootingAttr;

        // localTeamIndex is the local team's index (0 home, 1 away); a request from that index is a shot,
        // otherwise the local player is saving.
        int localTeamIndex = 0;
        if(!isHome){
            localTeamIndex = 1;
        }

        // The timer is told whether the home side made the request and is given a length of 2.5.
        topPauseTimerController.StartTimer(true, teamRequesting == 0, 2.5f);
        if (localTeamIndex == teamRequesting)
        {
            //this was shot
            shooting3D = true;
            shootingMeterController.StartSwinging();

            RequestCameraChange(CameraMode.SHOOT);

            // Resetting timedOut re-arms the swipe for this pause, since it may still be set from
            // an earlier one.
            GameObject.Find("PitchSwipe").GetComponent<MatchBallSwipe>().timedOut = false;
        }
        else
        {
            //this was save
            oppositionShooting = true;
            shooting3D = true;

            //present a save camera
            RequestCameraChange(CameraMode.GOALKEEPER);

            GameObject.Find("KeeperSwipe").GetComponent<MatchKeeperSwipe>().timedOut = false;
            // waitUntilReleased makes the keeper swipe wait for a touch to be lifted before
            // reading a new one.
            GameObject.Find("KeeperSwipe").GetComponent<MatchKeeperSwipe>().waitUntilReleased = true;
        }

        // The layout depends on the application identifier. One build hides the shoot button and
        // text and centres the attribute, and every other build hides only the corner shoot
        // button.
        if(Application.identifier == "com.fenbero.arena"){
            shootingMeterController.HideShootButtonAndText();
            shootingMeterController.CentreShootingAttr();
        }else{
            shootingMeterController.HideCornerShootButton();
        }
        
    }

    /// <summary>
    /// Closes the pause opened by ShowShotPauseVisuals. It clears shooting3D before resuming motion
    /// and re-enables input through the pitchInput field. It then removes any opposition aim arrow,
    /// stops the meter and timer, and returns to the DEFAULT camera.
    /// </summary>
    public void HideShotPauseVisuals()
    {
        shooting3D = false;
        MakeAllPlayersResumeMotion();
        //pitchInput
        pitchInput.allowTapToPass = true;
        pitchInput.allowPitchDribble = true;
        oppositionShooting = false;

        if (shootingOppPlayerCircle != null)
        {
            shootingOppPlayerCircle.HideAimerArrow();
            shootingOppPlayerCircle = null;
        }

        shootingMeterController.StopShooting();
        topPauseTimerController.StopTimer(true);

        RequestCameraChange(CameraMode.DEFAULT);
    }

    /// <summary>
    /// Gives shot pressure from the distance between the on-ball player and the nearest opposing
    /// player: 1 at 1.5 or less, 0 at 10 or more, and linear between. Example: a distance of 5.75
    /// gives 1 - 4.25 / 8.5 = 0.5.
    /// </summary>
    public float GetShootingPlayerPressure(){
        string oppositionString = "home";
        if(sm.match.teamInPlay == "home")oppositionString = "away";
        cMatch seMatch = sm.match;
        v3d playerPosition = seMatch.teams[seMatch.teamInPlay].players[seMatch.playerOnBall].getPosition(GetLiveTime());
        // Index 0 of getClosestPlayers is used as the nearest defender's shirt key.
        int[] closestPlayers = seMatch.teams[oppositionString].getClosestPlayers(playerPosition, null, null, null);
        cPlayer closestDefender = seMatch.teams[oppositionString].players[closestPlayers[0]];
        float closestDefenderDistance = GetPointDistance(playerPosition, closestDefender.getPosition(GetLiveTime()));

        float maxPressureDistance = 10.0f;
        float minPressureDistance = 1.5f;
        if(closestDefenderDistance >= maxPressureDistance)return 0.0f;
        if(closestDefenderDistance <= minPressureDistance)return 1.0f;
        return 1.0f - (closestDefenderDistance - minPressureDistance) / (maxPressureDistance - minPressureDistance);
    }

    /// <summary>
    /// Returns the straight-line distance between two pitch points as the length of their
    /// difference.
    /// </summary>
    private float GetPointDistance(v3d vPos, v3d pos){
        v3d tempCopy = v3d.sub(vPos, pos, true);
        return v3d.length(tempCopy);
    }

    public void ShowTackleBar(TackleResolution.TackleInfo tackleInfo){
        tackleResolutionController.SetTackling(tackleInfo);
        barVisible = true;
    }

    /// <summary>
    /// Shows ability buttons for the local team's player nearest the ball at the current live
    /// offset.
    /// </summary>
    public void RedrawTackleAbilityButtons(){
        float matchLiveTime = time - sm.match.time;
        v3d ballPosition = sm.match.ball.getPosition(matchLiveTime);
        int[] closestHomePlayers = sm.match.teams[GetTeamTypeString(isHome)].getClosestPlayers(ballPosition, null, null, null);
        abilitiesButtons.ShowPlayersAbilityButtons(closestHomePlayers[0]);
    }

    /// <summary>
    /// Puts the tackle bar midway between the two players. x and y are negated for an away viewer
    /// because the pitch is drawn from the local team's side. Example: home at (10,4,0) and away at
    /// (12,2,0) give (11,3,0), or (-11,-3,0) for an away viewer. Height 0.93 is passed to
    /// pitchToWorld.
    /// </summary>
    public void UpdateTackleBarLocation(cPlayer homePlayer, cPlayer awayPlayer){
        float matchLiveTime = time - sm.match.time;
        v3d homePlayerPosition = homePlayer.getPosition(matchLiveTime);
        v3d awayPlayerPosition = awayPlayer.getPosition(matchLiveTime);
        Vector3 homePlayerPos = new Vector3(homePlayerPosition.vx, homePlayerPosition.vy, homePlayerPosition.vz);
        Vector3 awayPlayerPos = new Vector3(awayPlayerPosition.vx, awayPlayerPosition.vy, awayPlayerPosition.vz);
        Vector3 lerpedPosition = Vector3.Lerp(homePlayerPos, awayPlayerPos, 0.5f);
        int inverseHomeness = 1;
        if(!IsHome)inverseHomeness = -1;
        v3d tackleBarLerpLocation = new v3d(lerpedPosition.x * inverseHomeness, lerpedPosition.y * inverseHomeness, lerpedPosition.z);
        tackleResolutionBar.transform.localPosition = pitchToWorld(tackleBarLerpLocation, 0.93f);
    }

    public void HideTacklebarOnPitch(){
        // barVisible makes sure HideTacklingBars runs once per ShowTackleBar.
        if(barVisible){
            tackleResolutionController.HideTacklingBars();
            barVisible = false;
        }
    }

    /// <summary>
    /// Uses the same routing as the highlight methods: team 0 selects team1 and any other value
    /// team2, shirt 1 is the keeper, and other shirts use index playerid - 2.
    /// </summary>
    public PlayerDetailsCircleController GetDetailsController(int playerid, int team){
        if(team == 0){
            if(playerid == 1)return team1KeeperPlayerDetailsController;
            return team1PlayerPlayerDetailsController[playerid - 2];
        }
        if(playerid == 1)return team2KeeperPlayerDetailsController;
        return team2PlayerPlayerDetailsController[playerid - 2];
    }

    /// <summary>
    /// The keeper goes at index 0 and outfield controllers follow in order, so index k holds shirt
    /// k + 1. For example, shirt 5 is at index 4.
    /// </summary>
    public PlayerDetailsCircleController[] GetDetailsControllers(int team){
        PlayerDetailsCircleController[] controllers = new PlayerDetailsCircleController[team1PlayerPlayerDetailsController.Length + 1];
        
        if(team == 0){
            controllers[0] = team1KeeperPlayerDetailsController;
            for(int i = 0; i < team1PlayerPlayerDetailsController.Length; i++){
                controllers[i + 1] = team1PlayerPlayerDetailsController[i];
            }
        }else{
            controllers[0] = team2KeeperPlayerDetailsController;
            for(int i = 0; i < team2PlayerPlayerDetailsController.Length; i++){
                controllers[i + 1] = team2PlayerPlayerDetailsController[i];
            }
        }
        return controllers;
    }

	/// <summary>
	/// Returns 0 when the manager or match is missing. MakeTacticsButtonVisible also treats 0 as
	/// nobody on the ball.
	/// </summary>
	public int GetPlayerOnBall(){
		if(sm != null){
			if(sm.match != null){
				return sm.match.playerOnBall;
			}
			return 0;
		}
		return 0;
	}

	/// <summary>
	/// playerID 0 means the player on the ball. Lookups always use the team in play, not the local
	/// team.
	/// </summary>
	public v3d GetTutorialPlayerPos(int playerID = 0){
		string teamInPlay = sm.match.teamInPlay;
		float matchLiveTime = time - sm.match.time;
		if(playerID == 0){
			return sm.match.teams[teamInPlay].players[sm.match.playerOnBall].getPosition(matchLiveTime);
		}else{
			return sm.match.teams[teamInPlay].players[playerID].getPosition(matchLiveTime);
		}
	}

	/// <summary>
	/// True only when the local side is the team in play. If the next state keeps the same team and
	/// player, possession holds. If the ball is moving to another player or team, possession counts
	/// only when IsCloseToBall finds the local receiver within 2 units.
	/// </summary>
	public bool IsInPossession(){
		bool inPossession = false;
		if(sm.match.teamInPlay == GetTeamTypeString(isHome)){
			if(sm.match.teamInPlay == sm.match.nextTeamInPlay){
				if(sm.match.nextPlayerOnBall == sm.match.playerOnBall){
					inPossession = true;
				}else{
					if(IsCloseToBall())inPossession = true;
				}
			}else{
				//because match isnt finished
				if(IsCloseToBall())inPossession = true;
			}
		}
		return inPossession;
	}

    public bool IsFreeBall(){
        // With no pitch input handler the ball is never reported as free.
        if(pitchInput == null)return false;
        return pitchInput.IsFreeBall();
    }

    public bool BallJustKicked(){
        // True only for the two action codes checked here.
        if(sm.match.action == 6 || sm.match.action == 7){
            return true;
        }
        return false;
    }

    public bool IsKickoffReturn()
    {
        // True for exactly one engine state value.
        if (sm.match.engineState == 224)
        { //EndKickoffState
            return true;
        }
        return false;
    }


    public bool IsInPossessionSimple(){
		if(sm.match.teamInPlay == GetTeamTypeString(isHome)){
			return true;
		}
		return false;
	}

    public bool IsHomeInPossession()
    {
        return (sm.match.teamInPlay == "home");
    }

    /// <summary>
    /// The shot pause counts as active while the opponent is shooting, the engine is paused or the
    /// meter is swinging. The checks run in that order.
    /// </summary>
    public bool IsInShootPause(){
        if(oppositionShooting)return true;
        if(enginePaused)return true;
        if(shootingMeterController != null)
            return shootingMeterController.IsSwinging();

        return false;
    }

    /// <summary>
    /// Reports false while a keeper is collecting. Otherwise it is true when the next state hands
    /// the ball to another player or to the other team.
    /// </summary>
    public bool IsBallTravellingBetweenPlayers()
    {
        if (pitchInput.IsKeeperCollecting())
            return false;

        if (sm.match.teamInPlay == sm.match.nextTeamInPlay)
        {
            if (sm.match.nextPlayerOnBall != sm.match.playerOnBall)
            {
                return true;
            }
        }
        else
        {
            return true;
        }

        return false;
    }
    
    public bool IsInTacklePause(){
        return slowTackleState;
    }

	/// <summary>
	/// Looks up the next ball holder among the local team's shirts and returns false when that key
	/// is missing, for example when the ball is heading to the opposition. The player position is
	/// taken at offset 0, the start of the state, and the ball at the live offset. A gap under 2.0
	/// counts as close.
	/// </summary>
	public bool IsCloseToBall() {
		bool closeToBall = false;
		cMatch seMatch = sm.match;
		float matchLiveTime = time - sm.match.time;
		if(seMatch.teams[GetTeamTypeString(isHome)].players.ContainsKey(seMatch.nextPlayerOnBall)){
			v3d playerPosition = seMatch.teams[GetTeamTypeString(isHome)].players[seMatch.nextPlayerOnBall].getPosition(0f);
			v3d ballPosition = seMatch.ball.getPosition(matchLiveTime);
			float completedDist = GetPointDistance(playerPosition, ballPosition);
			if(completedDist < 2.0f)closeToBall = true;
		}
		return closeToBall;
	}

	/// <summary>
	/// Home attacks toward positive x and away toward negative x, so this checks the sign of the
	/// ball's live x position.
	/// </summary>
	public bool IsInOppositionHalf(){
		float matchLiveTime = time - sm.match.time;
		if(isHome)return sm.match.ball.getPosition(matchLiveTime).vx > 0.0f;
		else return sm.match.ball.getPosition(matchLiveTime).vx < 0.0f;
	}

	public float GetShootButtonWeight(bool anywhereInHalf = false)
	{
        //if allowed for instant shooting applies a 'shooting chance' value
		float weight = 0.0f; //0.0 to 1.0
		float vxWeight = 1.0f;
		float vyWeight = 1.0f;
        float matchLiveTime = time - sm.match.time;
		v3d ballPosition = sm.match.ball.getPosition(matchLiveTime);
		// Both mirrorings put the ball into positive x and y, so one set of thresholds serves both
		// wings and both ends.
		if(ballPosition.vy < 0.0f)ballPosition.vy *= -1; //make positive value. doesnt change weighting.
		if(!isHome)ballPosition.vx *= -1; //make player always in plus x position.

        float highestXWeight = 25.0f;
        float lowestYWeight = 18.0f;
		// With anywhereInHalf, any vx from the halfway line on scores full vx weight and vy is
		// ignored below, so any ball in the opposition half weighs 1.
		if(anywhereInHalf)highestXWeight = 0.0f;

		// weight is floored at this value, so the result never drops below 0.65, even for a ball
		// behind the halfway line.
		float minimumShootingChance = 0.65f;

		// vx weight grows linearly up to 25. vy weight is 1 below 18 and 18 / vy beyond it.
		// Example: vx 20 and vy 24 give 0.8 × 0.75 = 0.6, which is raised to 0.65.
		if(ballPosition.vx >= highestXWeight){
			vxWeight = 1.0f;
		}else{
			vxWeight = ballPosition.vx / highestXWeight;
		}

		//left or right half of pitch doesnt matter.
		if(ballPosition.vy < lowestYWeight){
			vyWeight = 1.0f;
		}else{
			vyWeight = lowestYWeight / ballPosition.vy;
		}
		if(anywhereInHalf)vyWeight = 1.0f;

		weight = vxWeight * vyWeight;
		if(weight < minimumShootingChance)weight = minimumShootingChance;
		return weight;
	}

	/// <summary>
	/// Activates the card's parent and shows the opposition player nearest the ball at the live
	/// offset.
	/// </summary>
	public void ShowOppositionPlayerCard(){
		((RectTransform)oppPlayerController.transform.parent).gameObject.SetActive(true);
		float matchLiveTime = time - sm.match.time;
		v3d ballPosition = sm.match.ball.getPosition(matchLiveTime);
		int[] closestPlayers = sm.match.teams[GetTeamTypeString(!isHome)].getClosestPlayers(ballPosition, null, null, null);
		oppPlayerController.ShowPlayer(closestPlayers[0]);
    }
	public void HideOppositionPlayerCard(){
		((RectTransform)oppPlayerController.transform.parent).gameObject.SetActive(false);
	}

    /// <summary>
    /// If the meter is already swinging the effect plays at once. Otherwise it is queued for the
    /// next time the meter is shown.
    /// </summary>
    public void ShowEffectOnShootingArrow(int effectID = 0)
    {
        //0 = keystrokes
        //1 = burst
        if (shootingMeterController.IsSwinging())
        {
            shootingMeterController.ShowArrowEffect(effectID);
        }
        else
        {
            shootingMeterController.ShowEffectOnNextShow(effectID);
        }
    }

    /// <summary>
    /// Marks the next swipe shot as accurate with the given factor. The flags stay on the
    /// PitchSwipe handler until something clears them.
    /// </summary>
    public void ShowAccurateShotHappening(float speed){
        MatchBallSwipe homeSwipeHandle = GameObject.Find("PitchSwipe").GetComponent<MatchBallSwipe>();
        homeSwipeHandle.accurateFactor = speed;
        homeSwipeHandle.isAccurateShot = true;
    }

    public void ShowKeeperReflexes(float reflexAmount){
        keeperUI3D.transform.Find("KeeperPowerBar").GetComponent<ShotPowerBar>().SetGKReflexVisual(reflexAmount);
    }

	private string GetTeamTypeString(bool isHome){
		if(isHome){
			return "home";
		}
		else{
			return "away";
		}
	}

	public void SetAbilityButtonVisibility(bool visible){
		abilitiesButtons.disabledInTutorial = !visible;
	}

    /// <summary>
    /// Switches tutorial mode on the meter, the button timer and both 3D timer circles together.
    /// The meter multiplier is 0.6 in the tutorial and 1.0 otherwise.
    /// </summary>
    public void SetShootingBarTutorialMode(bool on){
        shootingMeterController.tutorial = on;
        buttonPauseTimerController.tutorial = on;
        shootUI3D.transform.Find("ShotTimerCircle").GetComponent<PauseTimerController>().tutorial = on;
        keeperUI3D.transform.Find("KeeperTimerCircle").GetComponent<PauseTimerController>().tutorial = on;

        if(on){
            shootingMeterController.tutorialMultiplier = 0.6f;
        }else{
            shootingMeterController.tutorialMultiplier = 1.0f;
        }
    }

    public void SetTacticsButtonTutorialMode(){
        tacticsController.tutorial = true;
    }

	public void ShowFakeAbilityButton(int abilityID){
        abilitiesButtons.GenerateFakeAbility(abilityID);
		abilitiesButtons.ShowFakeAbility();
	}

	public void UnpauseSwingometer(){
		shootingMeterController.UnpauseSwinging();
	}

	public void StartShootButtonCountdown(){
		buttonPauseTimerController.StartTutorialLongTimer();
	}
	public void EnableShootButton(){
		shootingMeterController.clickable = true;
	}

    public void SetShootingBarTutorialSpeed(float speed){
    }

    public void SetTacklingToTutorialMode(bool val){
        tackleResolutionController.tutorialMode = val;
    }

    public void StartTacklingBarsMoving(){
        tackleResolutionController.StartBarsMoving();
    }

    public void BounceTacklingBarValues(){
        tackleResolutionController.BounceTacklingBarValues();
    }

    /// <summary>
    /// A goal blocks pitch input and hides the ability buttons. Clearing the flag restores both.
    /// </summary>
    public void SetGoalScored(bool scored){
        goalScored = scored;
        if(scored){
            pitchInput.AllowInput(false);
        }else{
            pitchInput.AllowInput(true);
        }

        if(scored){
            abilitiesButtons.hideButtons = true;
        }else{
            abilitiesButtons.hideButtons = false;
        }
    }

    public void HideSwingometerKeeper(){
        shootingMeterController.HideGoalkeeperInfo();
    }
    public void ShowSwingometerKeeper(){
        shootingMeterController.ShowGoalkeeperInfo();
    }
    public void SetShootTextFlag(){
        shootingMeterController.shootTextShown = true;
    }

    public cPlayer GetcPlayerReference(){
        return sm.match.teams["home"].players[1]; //always gets home keeper
    }

    public cPlayer GetYourTeamcPlayerReference(int shirtID){
        return sm.match.teams[GetTeamTypeString(isHome)].players[shirtID];
    }

    /// <summary>
    /// Spectators never get the button, and neither does anyone when playerOnBall is 0. awayValid
    /// means the opponent opened tactics, which shows the opponent notice unless the modal is
    /// already open. The button still appears when the keeper (shirt 1) is on the ball or when the
    /// request is not from the opponent.
    /// </summary>
    public void MakeTacticsButtonVisible(bool awayValid = false){
        if(!IsSpectator){
            // and making sure its actually your turn
            cMatch seMatch = sm.match;
            if(seMatch.playerOnBall != 0){
                if(awayValid){
                    tacticsController.ShowOppUsingTactics(!tacticsController.tacticsModalVisible);
                }
                if(seMatch.playerOnBall == 1){
                    //always can tac
                    tacticsController.ShowTacticsButton(true);
                }else if(!awayValid){
                    //not away turn and normal ball
                    tacticsController.ShowTacticsButton(true);
                }
            }
        }
    }

    public void MakeTacticsModalVisible(){
        tacticsController.ShowTacticsModal();
    }

    public void ShowSpectatorTacticsWindow(){
        tacticsController.ShowOppUsingTactics(false);
    }

    public void HideTacticsButton(){
        if(!IsSpectator){
            tacticsController.HideTacticsButton(false);
        }
    }

    /// <summary>
    /// localTeamIndex is the local team index (0 home); tacticsPause is set for everyone, including
    /// spectators who get no UI.
    /// </summary>
    public void TacticsOpened(int team){
        int localTeamIndex = 1; //0 or 1 - 0 is home team
        if(isHome)localTeamIndex = 0;

        tacticsPause = true;
        // The match holds (the engine steps only while time is before pauseTime) until the change is made.
        pauseTime = time;

        // Spectators receive only the pause. The opponent opening tactics takes the button path
        // with awayValid, and the local player opening them gets the modal.
        if(IsSpectator){
        }else if(localTeamIndex != team){
            //a guy used tactics, maybe
            MakeTacticsButtonVisible(true);
        }else{
            //you used tactics
            MakeTacticsModalVisible();
        }
    }

    /// <summary>
    /// Sends the "tactical-changes" action, then clears tacticsPause. Setting pauseTime to
    /// float.MaxValue removes the hold, so the engine steps freely again.
    /// </summary>
    public void UnpauseFromTactics(){
        tacticsController.HideAndResetTactics();
        doOtherActions("tactical-changes", string.Empty);
        tacticsPause = false;
        pauseTime = float.MaxValue;
    }

    public void SetTacticalChangeCount(int[] homeAwayValues){
        // An empty array asks the Photon multiplayer object for a resync instead of applying
        // counts.
        if(homeAwayValues.Length == 0){
            PhotonMultiplayer multiplayer = GameObject.Find("Multiplayer").GetComponent<PhotonMultiplayer>();
            multiplayer.SendTacticsSyncRequest();
        }else{
            // Index 0 holds the home count and index 1 the away count. An away player's value is
            // read only when the array has a second entry.
            if(IsSpectator)return;
            //Local player
            if(isHome){
                tacticsController.remainingTactics = homeAwayValues[0];
            }else{
                if(homeAwayValues.Length > 1)
                    tacticsController.remainingTactics = homeAwayValues[1];
            }
        }
        
    }

    /// <summary>
    /// Entries are keyed by getPlayerNum, so two cached players with the same number leave only the
    /// later one.
    /// </summary>
    public Dictionary<int, cPlayer> GetAllYourTeamPlayers(){
        Dictionary<int, cPlayer> players = new Dictionary<int, cPlayer>();
        string teamType = "home";
        if(!IsHome)teamType = "away";
        cTeam yourTeam = sm.match.teams[teamType];
        foreach(KeyValuePair<int, cPlayer> entry in yourTeam.playerCache){
            cPlayer teamPlayer = entry.Value;
            players[teamPlayer.getPlayerNum()] = teamPlayer;   
        }
        return players;
    }

    /// <summary>
    /// Returns the transform the tutorial uses as the pointer position over the shoot button.
    /// </summary>
    public Transform GetShootButtonHandReference()
    {
        return pitchShootButtonTutPointer;
    }

    /// <summary>
    /// Returns the transform the tutorial uses as the pointer position for the shoot swipe.
    /// </summary>
    public Transform GetShootSwipeHandReference()
    {
        return pitchShootSwipeTutPointer;
    }
}
