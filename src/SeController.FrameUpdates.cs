using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using System.Runtime.Serialization.Formatters.Binary;

public partial class SeController : MonoBehaviour
{
	/// <summary>
	/// Returns a transform containing the position that the hand for the GK swipe tut is showing
	/// </summary>
	/// <returns>A transform containing the position of the hand for the GK swipe tut.</returns>
	public Transform GetGKSwipeHandReference()
	{
		return pitchGKSwipeTutPointer;
	}
	
	public PlayerAbility GetAbilityObject(int shirtID, int slotID)
	{
		return abilitiesButtons.GetAbilityForPlayer(shirtID, slotID);
	}
	
	public int GetAbilityCount(int shirtID)
	{
		return abilitiesButtons.GetAbilityCountForPlayer(shirtID);
	}
	
	/// <summary>
	/// Gets the alpha fade value for the player circles.
	/// Depends on the disance the shirt number of that player is away from the opposing player.
	/// </summary>
	public float GetFadePlayerCircleData(cPlayer currentPlayer)
	{
		// Result is in (0, 1]. It is 1 beyond fadeDeadzone + fadeDistance from the nearer player,
		// and 0 inside fadeDeadzone.
		float alpha = 0;
		cMatch seMatch = sm.match;
		string yourSide = GetTeamTypeString (IsHome);
		
		v3d shirtPos = currentPlayer.getPosition(GetLiveTime());		// Location of the current shirt number
		
		cTeam yourTeam = seMatch.teams [yourSide];
		cTeam oppTeam = seMatch.teams[GetTeamTypeString(!IsHome)];
		
		// Find the position of the closest players on each team
		if(currentPlayer.team == yourTeam)
		{
			closestYourPlayers = seMatch.teams[GetTeamTypeString(IsHome)].getClosestPlayers(shirtPos, new List<int> {currentPlayer.playerNum, 1});
			closestOppPlayers = seMatch.teams[GetTeamTypeString (!IsHome)].getClosestPlayers(shirtPos, new List<int> { 1});
		}
		else
		{
			closestYourPlayers = seMatch.teams[GetTeamTypeString(IsHome)].getClosestPlayers(shirtPos, new List<int> {1});
			closestOppPlayers = seMatch.teams[GetTeamTypeString (!IsHome)].getClosestPlayers(shirtPos, new List<int> { currentPlayer.playerNum, 1});
		}
		
		// Both searches must return at least one index.
		cPlayer closestYours = yourTeam.players [closestYourPlayers [0]];
		cPlayer closestOpp = oppTeam.players [closestOppPlayers [0]];
		
		// Calculate the distance of both closest players to the shirt number
		float yourDist = GetPointDistance (shirtPos, closestYours.getPosition (GetLiveTime ()));
		float oppDist = GetPointDistance (shirtPos, closestOpp.getPosition (GetLiveTime ()));
		
		// The nearer of the two distances decides; on a tie the opposition distance is used. With
		// deadzone 2, distance 4 and d = 4: alpha = 0.5, squared 0.25, result 0.75.
		if (yourDist < oppDist) {
			if(yourDist < fadeDeadzone)
			{
				alpha = 1;
			}
			else if (yourDist < fadeDistance + fadeDeadzone)
			{
				alpha = (yourDist - fadeDeadzone) / fadeDistance;
			}
		}
		else
		{
			if(oppDist < fadeDeadzone)
			{
				alpha = 1;
			}
			else if(oppDist < fadeDistance + fadeDeadzone)
			{
				alpha = (oppDist - fadeDeadzone) / fadeDistance;
			}
		}
		
		// Square it
		alpha = Mathf.Pow(alpha, 2);
		
		// Reverse it
		return 1 - alpha;
	}

	/// <summary>
	/// Update the camera. Renders the small ball above the pitch use to display above the user's finger. 
	/// Also sets the camera positions to the correct camera if required.
	/// </summary>
	void UpdateCamera()
	{   
		
		// Uses the position of the ball.
		
		if (currentCameraMode == CameraMode.SHOOT)
		{
			GameObject.Find("ShootingCamera/Gimble/BallAnchor").transform.position       = ballSmallPos;
			//show ball correctly
			Transform ballSmall = GameObject.Find("ShootingCamera/Gimble/BallAnchor/BallPrefab").transform;			
			cBall matchBall = sm.match.ball;
			// Time here is this.time minus the match time, not liveTime.
			float matchLiveTime = this.time-sm.match.time;
			v3d ballPosition = matchBall.getPosition(matchLiveTime);
			float z = 0;
			// Below the goal height, the small ball sits between -0.85 at ground level and 0 at
			// the goal height. At half the goal height it sits at -0.425. At or above the goal
			// height it sits at 0.
			if (ballPosition.vz < sm.goalSize[-1].vz){
				z = -0.85f * (1f - (ballPosition.vz / sm.goalSize[-1].vz));
			}
			ballSmall.localPosition = new Vector3(ballSmall.localPosition.x, 
			                                      z, 
			                                      ballSmall.localPosition.z);
			
			//the shooting camera sets any other camera positions back to 0, 0, 0
			GameObject.Find("GoalkeeperCamera/Gimble/BallAnchor").transform.position     = new Vector3(0, 0,0);
			GameObject.Find("ReplayCamera/Gimble/BallAnchor").transform.position         = new Vector3(0, 0,0);
            // While paused, the small ball's rotation is not copied, so it holds its last spin.
            if (!enginePaused)
            {
                GameObject.Find("ShootingCamera/Gimble/BallAnchor/BallPrefab").transform.localRotation = ballVisual.transform.localRotation;
            }
		}
		else if (currentCameraMode == CameraMode.GOALKEEPER)
		{
			GameObject.Find("GoalkeeperCamera/Gimble/BallAnchor").transform.position     = ballSmallPos;
			//the goalkeeper camera sets any other camera positions back to 0, 0, 0
			GameObject.Find("ShootingCamera/Gimble/BallAnchor").transform.position       = new Vector3(0, 0,0);
			GameObject.Find("ReplayCamera/Gimble/BallAnchor").transform.position         = new Vector3(0, 0,0);
            if (!enginePaused)
            {
                GameObject.Find("GoalkeeperCamera/Gimble/BallAnchor/BallPrefab").transform.localRotation = ballVisual.transform.localRotation;
            }
		}
		else if (currentCameraMode == CameraMode.REPLAY)
		{
			GameObject.Find("ReplayCamera/Gimble/BallAnchor").transform.position           = ballSmallPos;
			//the replay camera sets any other camera positions back to 0, 0, 0
			GameObject.Find("ShootingCamera/Gimble/BallAnchor").transform.position         = new Vector3(0, 0,0);
			GameObject.Find("GoalkeeperCamera/Gimble/BallAnchor").transform.position       = new Vector3(0, 0,0);
            if (!enginePaused)
            {
                GameObject.Find("ReplayCamera/Gimble/BallAnchor/BallPrefab").transform.localRotation = ballVisual.transform.localRotation;
            }
		}		
		
		// Update the cameras to the correct active camera, if requested camera is different from current camera
		
		if (requestedCameraMode == currentCameraMode)
			return;
		
		switch (requestedCameraMode) 
		{
			// Unlike the other cases, this leaves currentCameraMode as it is until the camera is back;
			// one return is under way at a time.
			case CameraMode.DEFAULT:
			{
				if (!cameraReturning)
				{
					cameraReturning = true;
					SwitchToDefaultCamera();
				}
				break;
			}
			case CameraMode.SHOOT:
			{	
				SwitchToShootingCamera();
				currentCameraMode = requestedCameraMode;
				break;
			}
			case CameraMode.GOALKEEPER:
			{
				SwitchToGoalkeeperCamera();
				currentCameraMode = requestedCameraMode;
				break;
			}
			case CameraMode.REPLAY:
			{
				SwitchToReplayCamera();
				currentCameraMode = requestedCameraMode;
				break;
			}
			// Any other requested mode falls back to the default camera.
			default:
			{
				SwitchToDefaultCamera();
				break;
			}
		}
	}
	
	/// <summary>
	/// Updates all players.
	/// </summary>
	void UpdateAllPlayers()
	{
		timeIntPrev = timeInt;

		string[] teams = new string[2] { "home", "away" } ;
		int teamIndex = 0;
		
		ballPos = match.ball.getPosition(liveTime);
		
		float minDist1   = float.PositiveInfinity;
		float minDist12  = float.PositiveInfinity;
		float minDist2   = float.PositiveInfinity;
		float minDist22  = float.PositiveInfinity;
		int   minPlayer1 = 0;
		int   minPlayer12= 0;
		int   minPlayer2 = 0;
		int   minPlayer22= 0;
		float dist = 0;
		
		// Find the indices of the chosen and second chosen (closest and second closest to ball)
		// players on both teams
		foreach (string teamType in teams) 
		{
			searchedTeam = match.teams[teamType];
			foreach (KeyValuePair<int, cPlayer> pair in searchedTeam.teamPos)
			{
				searchedPlayer = pair.Value;
				pos = searchedPlayer.getPosition (liveTime);
				dist = v3d.dist(ballPos, pos);

				if(teamType == "home")
				{
					if(dist < minDist1)
					{
						// A new closest pushes the previous closest into second place. If a team
						// has fewer than two players, the second stays 0 at infinity.
						minDist12 = minDist1;
						minPlayer12 = minPlayer1;
						minDist1 = dist;
						minPlayer1 = searchedPlayer.playerNum;
					}
					else if(dist < minDist12)
					{
						minDist12 = dist;
						minPlayer12 = searchedPlayer.playerNum;
					}
				}
				else
				{
					if(dist < minDist2)
					{
						minDist22 = minDist2;
						minPlayer22 = minPlayer2;
						minDist2 = dist;
						minPlayer2 = searchedPlayer.playerNum;
					}
					else if (dist < minDist22)
					{
						minDist22 = dist;
						minPlayer22 = searchedPlayer.playerNum;
					}
				}
			}
		}
		
		// Update all the team's players
		foreach (string key in teams) 
		{
			team = match.teams[key];
			
			#region New non-pay slot player update loop
			// Move the non-pay players
			foreach(KeyValuePair<int, cPlayer> pair in team.playerCache)
			{
				player = pair.Value;
				// teamIndex is 0 for home and 1 for away, matching the order of teams. Player slots are
				// playerNum-1.
				setActive(teamIndex, player.playerNum-1, player.onPitch);
			}
			#endregion
			
			// Move the pay players from the team positions
			foreach(KeyValuePair<int, cPlayer> pair in team.teamPos)
			{
				player = pair.Value;
				v3d pos = getPlayerPosition (player, liveTime);
	
				// Forward 'lookAhead' seconds along
				float lookAhead = 1;
				float rot0, rot1;

				// If the player is locked change the player's rotation
				bool isLockedShooter = false;
				if ((lockedShooter && lockedShooterShirtNum == pair.Key && lockedShooterTeam == key)) 
				{
					isLockedShooter = true;
				}

				if (isLockedShooter) 
				{
					rot0 = player.getRotation(0, flipPitch, true);
					rot1 = player.getRotation (0, flipPitch, true);
					// While the engine is paused, the locked shooter's position is captured again
					// each frame. Once play resumes, it stays at the last captured spot. Rotation
					// is sampled at time 0 rather than at liveTime.
					if((enginePaused) || (lockedPos == null))
					{
						pos = getPlayerPosition(player, liveTime);
						lockedPos = pos;
					}
					else
					{
						pos = lockedPos;
					}
				}
				else
				{
					rot0 = player.getRotation(liveTime, flipPitch);
					rot1 = player.getRotation(liveTime + lookAhead, flipPitch);
				}
				
				float spd0 = player.getSpeed(liveTime);
				float spd1 = player.getSpeed(liveTime + lookAhead);

				float newSpeed;
				Transform model;
				float newRotation;
				
				// While the keeper is diving, keep the keeper's rotation locked
				
				if(key == "home")
				{
					// The per-slot velocity arrays persist between frames and are indexed by
					// playerNum-1, so they need a slot for every shirt number.
					newSpeed = Mathf.SmoothDamp(spd0, spd1,
					                            ref team1PlayerSpeeds[player.playerNum-1], lookAhead/2f);
					
					if(keeperDiving && player.playerNum == 1)
					{
						// Zero doubles as "not yet captured", so a keeper whose rotation is
						// exactly 0 gets the angle re-read on every frame.
						if(keeper1LockAngle == 0.0f)
						{
							keeper1LockAngle = rot0;
						}
						
						newRotation = keeper1LockAngle;
					}
					else
					{
						newRotation = Mathf.SmoothDamp(rot0, rot1,
						                               ref team1PlayerRotations[player.playerNum-1], lookAhead/2f);
					}
				}	
				else
				{
					newSpeed = Mathf.SmoothDamp(spd0, spd1,
					                            ref team2PlayerSpeeds[player.playerNum-1], lookAhead/2f);
					
					if(keeperDiving && player.playerNum == 1)
					{
						if(keeper2LockAngle == 0.0f)
						{
							keeper2LockAngle = rot0;
						}
						
						newRotation = keeper2LockAngle;
					}
					else
					{
						newRotation = Mathf.SmoothDamp(rot0, rot1,
						                               ref team2PlayerRotations[player.playerNum-1], lookAhead/2f);
					}
				}
								
				float maxSpeed = player.maxSpeed();
				
				float walkPace = 16f;					
				// At half of maxSpeed, animSpeed is 8 and the tuner is 0.5^4 = 0.0625, giving 2 +
				// 0.5 = 2.5. At full speed, 16 becomes 18. Up to 1/8 of maxSpeed (animSpeed <= 2)
				// the value is used unchanged. A maxSpeed of 0 gives infinity or NaN.
				float animSpeed = walkPace * (newSpeed/maxSpeed);
				float playbackTuner = animSpeed / walkPace;
                if(playbackTuner > 1f)
                {
                    playbackTuner = 1f;
                }
				playbackTuner = Mathf.Pow(playbackTuner, 4f);
				
				if(animSpeed > 2.0f)
				{
					animSpeed = 2.0f + (animSpeed * playbackTuner);
				}
				
				// A y of -127 or below skips the clamp and puts the player at 200, 200.
				if(pos.vy > -127)
				{
					pos.vx = Mathf.Clamp(pos.vx, -realPitchLength/2, realPitchLength/2);
					pos.vy = Mathf.Clamp(pos.vy, -realPitchWidth/2, realPitchWidth/2);
				}
				else
				{
					pos.vx = 200;
					pos.vy = 200;
				}
				movePlayer(teamIndex, player.playerNum-1, pos);
				
				// The card controller is looked up once and cached. UpdateBottomBarPlayer also
				// relies on this assignment.
				if(cardController == null)
				{
					cardController = GameObject.Find("LeftPlayerAbilitySlot").GetComponent<MatchCardCycler>();
				}
								
				SeFixtureInfo.SePlayerInfo[] playerData;					
				
				if(key == "home")
				{
					playerData = gm.g_fixInfo.fixtureInfo.home.players;
					
					if(player.teamPos == 1)
					{
						// Circle, card, name and ability icons are refreshed only on calls where
						// updateFunctionCallCount is a multiple of playerCircleFadeModulus.
						// Keepers never get a fade amount.
						if(updateFunctionCallCount % playerCircleFadeModulus == 0)
						{
							team1KeeperPlayerDetailsController.UpdateCircleIcons(player);
                            cardController.UpdateCardRechargeFill(player);
							
							team1KeeperPlayerDetailsController.SetName(getPlayerSurname(player, team));
							team1KeeperPlayerDetailsController.setPlayerLevelNumber(getPlayerLevel(player));

							abilityCounter = 0;
							// playerData is indexed by the shirt number itself, not playerNum-1,
							// so each side's array must be longer than the highest shirt number.
							while(abilityCounter < playerData[player.playerNum].abilities.Length)
							{
								team1KeeperPlayerDetailsController.SetPlayerAbilityIcon(playerData[player.playerNum].abilities[abilityCounter], abilityCounter);
								abilityCounter++;
							}								
							team1KeeperPlayerDetailsController.SetFitnessBar(player.freshness);
						}					
							
						model = team1Keeper.transform.GetChild(0);	
					}		
					else
					{
						if(updateFunctionCallCount % playerCircleFadeModulus == 0)
						{
							// Outfield controllers and models are indexed by playerNum-2, so shirt
							// 2 uses slot 0 and this path needs playerNum of at least 2.
							team1PlayerPlayerDetailsController[player.playerNum-2].UpdateCircleIcons(player);
							cardController.UpdateCardRechargeFill(player);
							
							team1PlayerPlayerDetailsController[player.playerNum-2].SetName(getPlayerSurname(player, team));
							team1PlayerPlayerDetailsController[player.playerNum-2].setPlayerLevelNumber(getPlayerLevel(player));
							abilityCounter = 0;
							while(abilityCounter < playerData[player.playerNum].abilities.Length)
							{
								team1PlayerPlayerDetailsController[player.playerNum-2].SetPlayerAbilityIcon(playerData[player.playerNum].abilities[abilityCounter], abilityCounter);
								abilityCounter++;
							}							
							team1PlayerPlayerDetailsController[player.playerNum-2].SetFitnessBar(player.freshness);
							team1PlayerPlayerDetailsController[player.playerNum-2].SetDetailsFadeAmount(GetFadePlayerCircleData(player));
						}
						
						model = team1Players[player.playerNum-2].transform.GetChild(0);
					}
				}
				else
				{
					playerData = gm.g_fixInfo.fixtureInfo.away.players;
					
					if(player.teamPos == 1)
					{
						if(updateFunctionCallCount % playerCircleFadeModulus == 0)
						{
							team2KeeperPlayerDetailsController.UpdateCircleIcons(player);
							cardController.UpdateCardRechargeFill(player);
							
							team2KeeperPlayerDetailsController.SetName(getPlayerSurname(player, team));
							team2KeeperPlayerDetailsController.setPlayerLevelNumber(getPlayerLevel(player));
							abilityCounter = 0;
							while(abilityCounter < playerData[player.playerNum].abilities.Length)
							{
								team2KeeperPlayerDetailsController.SetPlayerAbilityIcon(playerData[player.playerNum].abilities[abilityCounter], abilityCounter);
								abilityCounter++;
							}								
							team2KeeperPlayerDetailsController.SetFitnessBar(player.freshness);
						}
						
						model = team2Keeper.transform.GetChild(0);	
					}		
					else
					{
						if(updateFunctionCallCount % playerCircleFadeModulus == 0)
						{
							team2PlayerPlayerDetailsController[player.playerNum-2].UpdateCircleIcons(player);
							cardController.UpdateCardRechargeFill(player);
							
							team2PlayerPlayerDetailsController[player.playerNum-2].SetName(getPlayerSurname(player, team));
							team2PlayerPlayerDetailsController[player.playerNum-2].setPlayerLevelNumber(getPlayerLevel(player));
							abilityCounter = 0;
							while(abilityCounter < playerData[player.playerNum].abilities.Length)
							{
								team2PlayerPlayerDetailsController[player.playerNum-2].SetPlayerAbilityIcon(playerData[player.playerNum].abilities[abilityCounter], abilityCounter);
								abilityCounter++;
							}							
							team2PlayerPlayerDetailsController[player.playerNum-2].SetFitnessBar(player.freshness);
							team2PlayerPlayerDetailsController[player.playerNum-2].SetDetailsFadeAmount(GetFadePlayerCircleData(player));
						}
						
						model = team2Players[player.playerNum-2].transform.GetChild(0);
					}
				}

				if (!pauseMovementVisuals)
				{
					Animator animator = model.GetComponent<Animator>();
                    // Each handled action fires its trigger once and is then reset to DEFAULT, so
                    // it does not fire again on the next frame. Unlisted values are left as they
                    // are.
                    switch((int)player.currentAction)
					{
						case (int)AssignedAction.Shot:
							animator.SetFloat("Power", 1.0f);
							animator.SetTrigger("Kick");
							ballObj.transform.Find("ParticlesBallTrail").GetComponent<ParticleSystem>().Play();
							player.currentAction = (float)AssignedAction.DEFAULT;
						break;
						case (int)AssignedAction.Pass:
							animator.SetFloat("Power", 0f);
							animator.SetTrigger("Kick");
							player.currentAction = (float)AssignedAction.DEFAULT;
						break;
						case (int)AssignedAction.Dribble:
						case (int)AssignedAction.ToePoke:
							animator.SetTrigger("Dribble");
							player.currentAction = (float)AssignedAction.DEFAULT;
						break;
						case (int)AssignedAction.Header:
						case (int)AssignedAction.Volley:
						case (int)AssignedAction.BicycleKick:
							animator.SetFloat("Power", 0.5f);
							animator.SetTrigger("Kick");
							player.currentAction = (float)AssignedAction.DEFAULT;
						break;
						case (int)AssignedAction.Tackle:
						case (int)AssignedAction.Interception:
							animator.SetTrigger("Tackle");
							player.currentAction = (float)AssignedAction.DEFAULT;
						break;
					}

					if(animator.GetBool("SetUpToShoot"))
					{
						animator.SetBool("SetUpToShoot", false);
					}
					
					// Get the local euler angle and then update it using newRotation
					Vector3 rot = model.localEulerAngles;

					// Only update the rotation if the players are free
					if(!this.IsInShootPause())
					{
						model.localEulerAngles = new Vector3(rot.x, newRotation*Mathf.Rad2Deg, rot.z);
					}
					
					if(tacticsPause)
					{
						animator.SetFloat("Speed", 0);
					}
					else
					{
						animator.SetFloat("Speed", animSpeed);
					}
				}
				// Pause movement visuals
				else
				{
					Vector3 rot = model.localEulerAngles;
					
					if (player.playerNum == match.playerOnBall && team.homeAway == match.teamInPlay) 
					{
						rot0 = player.getRotation (liveTime, flipPitch);
						model.localEulerAngles = new Vector3(rot.x, rot0 * Mathf.Rad2Deg, rot.z);

						// With these flags set, the isLockedShooter branch above freezes this player's
						// position and rotation on later frames.
						lockedShooter = true;
						unlockingShooter = false;
						lockedShooterShirtNum = match.playerOnBall;
						lockedShooterTeam = match.teamInPlay;
					} 
					else if(match.engineState >= 240 && GetGoalkeeperCamera ().enabled) 
					{
						model.localEulerAngles = new Vector3(rot.x, newRotation * Mathf.Rad2Deg, rot.z);
					}
				}
				
				if(player.justSubbed)
				{
					PitchEffects pitchEffects = GameObject.Find("EffectsController").GetComponent<PitchEffects>();
					
					pitchEffects.AddEffectToGameObject(model.gameObject, pitchEffects.subTPEffect, 1.2f);
					
					player.justSubbed = false;
				}
			}
			
			teamIndex++;
		}
	}
	
	/// <summary>
	/// Updates the top bar scoreboard.
	/// </summary>
	void UpdateScoreboard()
	{
		GameObject goHomeScore = GameObject.Find ("HomeScore");
		Text textHomeScore = goHomeScore.GetComponent<Text> ();
		
		GameObject goAwayScore = GameObject.Find ("AwayScore");
		Text textAwayScore = goAwayScore.GetComponent<Text> ();
		
		GameObject goTimeSec = GameObject.Find ("Time");
		Text textTimeSec = goTimeSec.GetComponent<Text> ();
		
		// If the match clock is on the exact 30 seconds to go mark do the commentary actions. If not check
		// if it has just passed the mark
		if (match.clock <= 30 && prevClock > 30 && rejoinTime > 30) {
			doOtherActions("n-30s", string.Empty);
		}
		
		// If the match has hit (or just passed) the match clock
		if (match.clock <= 0 && prevClock > 0)
		{
			// Check the current period
			if(match.currentPeriod == 0)
			{
				// If the teams aren't drawn, move to the full time commentary action
				if(match.matchStats.teams["home"].score != match.matchStats.teams["away"].score)
				{
					doOtherActions("m-ft", string.Empty);
				}
				// Draw, move to extra time and do that commentary action
				else
				{
					doOtherActions("m-et", string.Empty);
				}
			}
		}
		// Otherwise check if that goal limit has been reached. If so do the max goal end game action
		else if(!maxGoalWinDisplayed)
		{
			if(match.soccerEngine.matchStats.teams["home"].score == match.maxGoals || match.soccerEngine.matchStats.teams["away"].score == match.maxGoals)
			{
				maxGoalWinDisplayed = true;
				doOtherActions("m-mgw", string.Empty);
			}
		}
		
		// Format the time text
		TimeSpan ts = System.TimeSpan.FromSeconds (match.clock);
		textTimeSec.text = string.Format ("{0:D1}:{1:D2}", ts.Minutes, ts.Seconds);
		
		
		// If the match has ended stop the timer blinking
		if (match.clock <= 0 && prevClock > 0) 
		{
			countdownTimer.GetComponent<Animator> ().SetBool ("startBlinking", false);
		}
		// Else if the match hasn't ended, check if the match clock is less than or equal to the 30 seconds to go mark
		// If so start the timer blinking and alternate the text colour between red and white
		else if (match.clock <= 30) 
		{
			if (prevClock > 30)
			{
				countdownTimer.GetComponent<Animator> ().SetBool ("startBlinking", true);
			}
						
			// The colour changes with the parity of the whole second.
			if((int)match.clock % 2 == 0)
			{
				textTimeSec.color = Color.red;
			}
			else
			{
				textTimeSec.color = Color.white;
			}
		}
		
		// This must come after both crossing checks, because they compare against the previous
		// value.
		prevClock = match.clock;
		
		int home = match.matchStats.teams ["home"].score;
		int away = match.matchStats.teams ["away"].score;
		
		textHomeScore.text = home.ToString ();
		textAwayScore.text = away.ToString ();
	}

	/// <summary>
	/// Updates the visuals for the ball.
	/// </summary>
	void UpdateBallVisuals()
	{
		ball     = match.ball;
		ballPos  = ball.getPosition(liveTime);
		
		// Occurs when the pitch is flipped. e.g. When it's isHome
		if(flipPitch)
		{
			// Flipping mirrors x and y through the centre spot.
			ballPos.vx *= -1;
			ballPos.vy *= -1;
		}
		
		// This is the starting z ( height ) position of the ball visual position and shadow

		float groundHeight = 1.02f;
		// With vz = 2 and matchHeightScale = 1: 1.02 + 0.29 = 1.31. The result is never below the
		// ground value of 1.02.
		float visualHeight = groundHeight + ((ballPos.vz * 0.145f) / matchHeightScale);

		if(visualHeight < groundHeight)
		{
			visualHeight = groundHeight;
		}
		
		Vector3 glowLoc = pitchToWorld(ballPos, groundHeight);
		Vector3 glowHigh = pitchToWorld(ballPos, visualHeight);
		
		// This is the on pitch ball object (same as parent)
		ballObj.transform.localPosition = glowLoc;

        // When shirt 1 holds the ball, the ball follows the rig's hand bone instead of its pitch
        // position.
        if (ball.player != null && ball.player.playerNum == 1)
        {
            Transform hand = ball.player.currentObject.transform.GetChild(0).Find("Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 Neck/Bip01 R Clavicle").GetChild(0).GetChild(0).GetChild(0).GetChild(0);
			// HoldBall is set once per hold, and not while a throw is in progress.
			if(lastPlayerHoldingBall == null && !throwingBall)
			{
				lastPlayerHoldingBall = ball.player.currentObject.transform.GetChild(0).GetComponent<Animator>();
				lastPlayerHoldingBall.SetBool("HoldBall", true);
			}
            if(hand != null)
            {
                ballVisual.position = hand.position;
                ballShadow.position = hand.position;
            }
        }
        else
        {
			if(lastPlayerHoldingBall != null)
			{
				lastPlayerHoldingBall.SetBool("HoldBall", false);
				lastPlayerHoldingBall = null;
			}
			if(throwingBall)
			{
				throwingBall = false;
			}
			
            ballVisual.localPosition = new Vector3(0, 0, (glowHigh.z - ballObj.transform.localPosition.z));
            ballShadow.localPosition = new Vector3(0, 0, (glowHigh.z - ballObj.transform.localPosition.z));
        }

		if(!showBall || forceHideBall)
		{
			// Moving the ball up by 1000 does not build up across frames, because localPosition is
			// set again from glowLoc earlier in each call. While the ball stays hidden, the
			// StartCountdown trigger is set again on every frame.
			ballObj.transform.position += new Vector3(0, 1000, 0);

			// This allows the start countdown to play
			if (!gm.gameData.mpData.isInteractiveTutorial && !gm.gameData.mpData.isRejoining && !gm.gameData.mpData.isSpectating)
			{
				GameObject.Find("MatchCanvas/IntroText").GetComponent<Animator>().SetTrigger("StartCountdown");
			}
		}
		
		if(gm.gameData.mpData.isRejoining)
		{
			rejoinTime = match.clock;
		}
		
		// Move the particles to the position of the ball visual
		ballParticles.localPosition = ballVisual.localPosition;
		
		// UpdateCamera places the active camera's anchor at this point.
		ballSmallPos = new Vector3 (ballVisual.transform.position.x, 
		                            ballVisual.transform.position.y,
		                            ballVisual.transform.position.z);
		
		ball.calcAngvel(liveTime);
		
		if (flipPitch)
		v3d.scale(ball.angVel, -1);
		
		// Angular velocity enters as a pure quaternion with x and y swapped. Multiplying by
		// ballRot and adding 0.5*dt of the result is one Euler step of q' = 0.5 * w * q.
		Quaternion rotDelta = new Quaternion(ball.angVel.vy, 
		                                     ball.angVel.vx, 
		                                     ball.angVel.vz, 
		                                     0);
		rotDelta *= ballRot;
		
		float scale = 0.5f * dt;
		
		ballRot.x += rotDelta.x * scale;
		ballRot.y += rotDelta.y * scale;
		ballRot.z += rotDelta.z * scale;
		ballRot.w += rotDelta.w * scale;
		
		// The Euler step drifts off unit length, so the quaternion is renormalised every frame.
		ballRot = cQuat.Normalize(ballRot);
		
		// ballRot keeps integrating while rotateBall is false, so turning it back on jumps
		// straight to the accumulated orientation.
		if (rotateBall)
		{
		ballVisual.transform.localRotation = ballRot;
		}
		
		// At vz = 5 the scale is 0.18.
		float ballGlowMax = 0.12f + (ballPos.vz * 0.012f);
		
		ballVisual.transform.localScale = new Vector3 (ballGlowMax, ballGlowMax, ballGlowMax);

	}
	
	/// <summary>
	/// Updates the camera position
	/// </summary>
	void UpdateCameraPos()
	{
		float cameraTargetY = 0.0f;
		float cameraTargetX = 0.0f;
		
		if(PlayerPrefs.GetInt("Controls") == 0)
		{

			// Move the camera around according to the ball position. Allows the
			// main camera to reveal more of the pitch as the ball moves around,
			// get a better idea of what's going on
			// Divide by ? to decrease the hardness of camera movement
			cameraTargetY = ballPos.vx + halfwayLineOffset;
			cameraTargetX =  ballPos.vy / cameraMoveDistanceMultiplier;

			// Ahead of and behind the halfway offset use different divisors.
			if (cameraTargetY > halfwayLineOffset)
			{
				cameraTargetY = cameraTargetY / cameraPosVerticalMultiplier;
			}
			else
			{
				cameraTargetY = cameraTargetY / cameraNegVerticalMultiplier;
			}

			if (cameraTargetY > (cameraLimitY + halfwayLineOffset + cameraYOffset + topLimitOffset)) 
			{
				cameraTargetY = (cameraLimitY + halfwayLineOffset + cameraYOffset + topLimitOffset);
			}

			if (cameraTargetY < (-cameraLimitY + halfwayLineOffset + cameraYOffset + bottomLimitOffset)) 
			{
				cameraTargetY = (-cameraLimitY + halfwayLineOffset + cameraYOffset + bottomLimitOffset);
			}
			
			// During penalties the camera stays at the top limit.
			if(penaltiesStarted)
			{
				cameraTargetY = (cameraLimitY + halfwayLineOffset + cameraYOffset + topLimitOffset);
			}
	
			if (cameraTargetX > cameraLimitX)
			{
				cameraTargetX = cameraLimitX;
			}

			if (cameraTargetX < -cameraLimitX)
			{
				cameraTargetX = -cameraLimitX;
			}
		}
		else
		{
			// These lines overwrite the camera fields themselves. After this branch has run once,
			// Controls 0 also works with these limits and offsets.
			cameraLimitY = 1.4f;
			cameraLimitX = 0.15f;
			cameraYOffset = 0;
			halfwayLineOffset = 0;
			cameraMoveDistanceMultiplier = 10;
			
			cameraTargetY = ballPos.vx  / cameraMoveDistanceMultiplier;
			cameraTargetX =  ballPos.vy / cameraMoveDistanceMultiplier;
			
			if (cameraTargetY > cameraLimitY)
			{
				cameraTargetY = (cameraLimitY);
			}
			
			if (cameraTargetY < (-cameraLimitY))
			{
				cameraTargetY = (-cameraLimitY);
			}
			
			if (cameraTargetX > cameraLimitX)
			{
				cameraTargetX = cameraLimitX;
			}
			
			if (cameraTargetX < (-cameraLimitX))
			{
				cameraTargetX = (-cameraLimitX);
			}
		}
		
		Vector3 pos = mainCam.transform.parent.localPosition;
		
		// The ball's x drives the camera's y and the ball's y drives its x. Damping uses velocity
		// fields that persist between frames.
		float newPosY = Mathf.SmoothDamp(pos.y, cameraTargetY, ref dampedCameraPosY, 0.5f);
		float newPosX = Mathf.SmoothDamp(pos.x, cameraTargetX, ref dampedCameraPosX, 0.5f);
		
		// Change the main camera parent's posiiton according to the variations calculated above
		mainCam.transform.parent.localPosition = new Vector3(newPosX, newPosY, pos.z);
	}
	
	/// <summary>
	/// Updates the crowd volume according to ball location.
	/// </summary>
	void UpdateCrowdVolume()
	{
		int xDist = 25;
		float baseVolume = 0.2f;
		float volumeRange = 1 - baseVolume;
		int homeGoalPos = 52;
		float volumeControl;
		
		float homeDist;
		float awayDist;
		// The goals are taken as x = ±52 on the pitch axis.
		homeDist = v3d.dist (ballPos, new v3d(homeGoalPos, 0, 0));
		awayDist = v3d.dist (ballPos, new v3d(-homeGoalPos, 0, 0));
		
		
		
		volumeControl = baseVolume;
		
		// Within 25 units of a goal, volume rises from 0.2 to 1.0. At 10 units: 0.2 + (15/25) *
		// 0.8 = 0.68. The home goal is checked first.
		if (homeDist < xDist)
		{
			volumeControl += ((xDist - homeDist) / xDist) * volumeRange;
		}
		else if (awayDist < xDist)
		{
			volumeControl += ((xDist - awayDist) / xDist) * volumeRange;
		}
		
		backgroundAudioSource.volume = volumeControl * sfxVolume;
		
		
		
		missSoundLastPlayed += dt;
		// State 62 with a loose ball needs 10 seconds since the last play. State 3 ignores the
		// timer. Either way the clip plays only if the source is idle.
		if ((missSoundLastPlayed > 10 && match.engineState == 62 && ball.player == null) || match.engineState == 3)
		{
			if (!asource.isPlaying)
			{
				asource.clip = mac.Miss;
				missSoundLastPlayed = 0;
				asource.Play();
				
			}
		}
		
		// This runs after the volume is set, so the mute wins every frame.
		if(match.engineState == 210)
		{
			matchEnded = true;
			backgroundAudioSource.volume = 0;
		}
	}

	/// <summary>
	/// Updates the player.
	/// </summary>
	void UpdateBottomBarPlayer()
	{
		ballPos = match.ball.getPosition(liveTime); 
		
		if (sm.match.teamInPlay == GetTeamTypeString(isHome))
		{
            playerController.ShowInPossession();
			if (!passShootButtonsShown)
			{
				passShootButtonsShown = true;
			}
		}
		else
		{
            playerController.HideInPossession();
			if (!tutorialTackleButtonsHidden && passShootButtonsShown)
			{
				passShootButtonsShown = false;
			}
		}
		
		// Record which team is in possession of the ball
		int teamInPossession = 0;
		int shirtInPossession = sm.match.playerOnBall;

		if(sm.match.teamInPlay == "away")
		{
			teamInPossession = 1;
		}
		
		int activeShirt = 0;
		
		if (sm.match.teamInPlay == GetTeamTypeString(isHome))
		{
			lastPlayerInControl = 0;
			activeShirt = sm.match.playerOnBall;
			
			// Ability buttons wait until the handover between players on the ball has finished.
			if (sm.match.playerOnBall != sm.match.nextPlayerOnBall)
			{
				if (!transitioningPlayers)
				{
					transitioningPlayers = true;
				}
			}
			else
			{
				if (transitioningPlayers)
				{
					transitioningPlayers = false;
					abilitiesButtons.ShowPlayersAbilityButtons(activeShirt);
				}
			}
		}
		else
		{
			int[] closestPlayers = sm.match.teams[GetTeamTypeString(isHome)].getClosestPlayers(ballPos);
			
			activeShirt = closestPlayers[0];
			
			// While the opposition is shooting, the keeper is the active player. The block below
			// never shows ability buttons for shirt 1.
			if(oppositionShooting)
			{
				activeShirt = 1;
			}
			
			if(!IsFreeBall())
			{
				if (lastPlayerInControl != activeShirt)
				{
                    if (activeShirt != 1)
                    {
                        abilitiesButtons.ShowPlayersAbilityButtons(activeShirt);
                    }
					
					lastPlayerInControl = activeShirt;
				}				
			}
		}
		
		// Check if the team in possession has changed
		if (teamInPossession != teamLastInPossession)
		{
			// Clear & show respective buttons
			abilitiesButtons.ClearButtonUsed();
			abilitiesButtons.ShowPlayersAbilityButtons(activeShirt);
			
			// Switch the display to show the correct player that is in possession
			ShowPlayerInPossession (shirtInPossession, teamInPossession);
			
			// Set both to match the new team
			teamLastInPossession = teamInPossession;
			playerLastInPossession = shirtInPossession;

			// Reset the input phase
			pitchInput.ResetInputPhase();
		}
		else if (sm.match.playerOnBall != playerLastInPossession)
		{
			// Switch the display to show the correct player that is in possession
			ShowPlayerInPossession (shirtInPossession, teamInPossession);
			
			// Set both to match the new team
			teamLastInPossession = teamInPossession;
			playerLastInPossession = shirtInPossession;
			
			// Reset the input phase
			if(passTargetVisible)
			{
				pitchInput.ResetInputPhase();
			}
		}
		
		int activeTeam = 0;
		if (!isHome)
		{
			activeTeam = 1;
		}
		
		if(activeShirt == 1)
		{
			// Switching to the keeper always clears the button ability.
			if(lastClosestPlayer != activeShirt)
			{
				cardController.ShowCard(activeShirt);
                playerController.ShowPlayer(activeShirt);

                abilitiesButtons.ClearButtonUsed();
                abilitiesButtons.ShowPlayersAbilityButtons(activeShirt);
                pitchInput.ClearButtonAbility();
                showingAbilityOnButtons = false;
                lastClosestPlayer = activeShirt;
			}
		}
		else if(lastClosestPlayer != activeShirt)
		{
			cardController.ShowCard(activeShirt);
            playerController.ShowPlayer(activeShirt);


            abilitiesButtons.ClearButtonUsed();
            abilitiesButtons.ShowPlayersAbilityButtons(activeShirt);
            
            // Each change to an outfield player flips the flag, so the button ability is cleared
            // on every second change.
            if (!showingAbilityOnButtons)
            {
                showingAbilityOnButtons = true;
			}
			else
			{
                pitchInput.ClearButtonAbility();
				showingAbilityOnButtons = false;
			}
			
			lastClosestPlayer = activeShirt;
		}
		
		if (sm.match.teamInPlay != GetTeamTypeString (isHome))
		{
			ShowPlayerSelectedCircle(activeShirt, activeTeam);
		}
		else
		{
			barOverridingPlayerNum = 0;
		}
		
		
		
		if(PlayerPrefs.GetInt("Controls") == 1)
		{
			float playerFitness = sm.match.teams[GetTeamTypeString(isHome)].players[activeShirt].getFitness();
			
			// If player has enough cards show ability buttons
			if(playerFitness > cardController.GetCurrentAbilities()[0].GetAbilityCost())
			{
				if (!showingAbilityOnButtons)
				{
				showingAbilityOnButtons = true;
				}
			}
			else if(showingAbilityOnButtons)
			{
				pitchInput.ClearButtonAbility();
				showingAbilityOnButtons = false;
			}
		}
	}
	
	/// <summary>
	/// Updates the timers. Also displays countdown popup
	/// </summary>
	void UpdateTimers()
	{
		if(shotDirectionSet)
		{
			// When the time is reached, the flag is cleared. The second check then adds dt again
			// to the reset timer.
			if(timeSinceShotDirectionGiven >= shotDirectionTime)
			{
				shotDirectionSet = false;
				timeSinceShotDirectionGiven = 0;
			}
			
			if(timeSinceShotDirectionGiven < shotDirectionTime)
			{
				timeSinceShotDirectionGiven += dt;
			}
		}
		
		// From 10 seconds down, each value from 10 to 1 is shown as the clock reaches it, at most
		// one per call, so a late entry catches up frame by frame. Above 10 seconds, the counter
		// is reset to 10.
		if((int)sm.match.clock <= 10 && sm.match.clock >= 0)
		{
			// Fade in the popup animation
			if(countdownPopupValue >= (int)sm.match.clock && countdownPopupValue > 0)
			{
				ShowCountdownPopup(countdownPopupValue);
				countdownPopupValue--;
			}
		}
		else if(sm.match.clock > 0)
		{
			countdownPopupValue = 10;
		}
	}
}
