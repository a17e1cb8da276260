/*
 * Start builds a multiplayer match scene around a new cSoccerEngine, using GameManager (gm) as the
 * source of fixture, kit, config and rejoin data. The order of steps matters. Cameras, canvases
 * and audio are looked up first. The engine is created next and, on a rejoin, replayed to the
 * room's time. Keeper and outfield models are then generated and tinted, and only after they exist
 * are engine players bound to them through currentObject. Ability, card and start-player UI is
 * registered next, then the pitch quad is sized and initMatch runs. The tackle, shooting and
 * tactics UI follows, and PhotonMultiplayer.tacticsSet is set last.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System;
using ES2Types;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SM.Player.PlayerFunctions;
using Photon.Realtime;

public partial class SeController : MonoBehaviour {

	void Start () {
		// Normal speed is set before anything else; later setup never changes it.
		matchSpeed = 1.0f;

		// Dividing by a cosine below 1 lengthens the value, e.g. 10 / 0.8 = 12.5.
		length = length / cameraCos; // to calc length of the view

		// The ball rotation starts as the identity, so there is no spin until the match moves the
		// ball.
		ballRot = Quaternion.identity;

		// Every later step reads gm, so GameManager must already be in the scene; Find returns
		// null otherwise and this line throws.
		gm = GameObject.Find ("GameManager").GetComponent<GameManager> ();
		gm.startMatch ();

		// These four lookups need the exact hierarchy paths; a renamed parent makes GetComponent
		// throw on null.
		mainCam = GameObject.Find ("SceneManager/CameraAnchor/MenuCamera").GetComponent<Camera> ();
		shootingCam = GameObject.Find ("ShootingCamera/Gimble/Camera").GetComponent<Camera> ();
		goalkeeperCam = GameObject.Find ("GoalkeeperCamera/Gimble/Camera").GetComponent<Camera> ();
		replayCam = GameObject.Find ("ReplayCamera/Gimble/Camera").GetComponent<Camera> ();

		// Thin and 19:8 screens get a taller reference height, backgrounds behind both headers,
		// and a narrower camera limit.
		if (gm.isUltraThinDevice || GameManager.instance.is19by8ResolutionDevice) {
			CanvasScaler canvasScaler = GameObject.Find ("MatchCanvas").GetComponent<CanvasScaler> ();
			// Only the height changes: 667 / thinRatio, e.g. a ratio of 0.9 gives about 741. The
			// taunt canvas is then sized to this same resolution.
			canvasScaler.referenceResolution = new Vector2 (canvasScaler.referenceResolution.x, 667f / gm.thinRatio);
			GameObject.Find ("MatchCanvas/MatchHeader/Background").GetComponent<SpriteRenderer> ().enabled = true;
			GameObject.Find ("MatchCanvas/PenaltiesHeader/Background").GetComponent<SpriteRenderer> ().enabled = true;
			GameObject.Find ("MatchCanvas/TauntCanvas").GetComponent<RectTransform> ().sizeDelta = canvasScaler.referenceResolution;

			cameraLimitX = 0.4f;
		}

		// A match on the identifier sets gloFlag, which changes how the pitch shoot button's
		// pointer-down handler near the end of Start behaves.
		if (Application.identifier == "com.fenbero.arena")
		{
			gloFlag = true;
		}


		// The three overlays are centred and then hidden; their references are kept so they can be
		// shown later.
		shootUI3D = GameObject.Find ("MatchCanvas/3DShootUI");
		keeperUI3D = GameObject.Find ("MatchCanvas/3DKeeperUI");
		pensCoinFlip = GameObject.Find ("MatchCanvas/PensCoinFlip");
		shootUI3D.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0f, 0f);
		keeperUI3D.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0f, 0f);
		pensCoinFlip.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0f, 0f);
		coinFlipController = pensCoinFlip.GetComponent<CoinFlipController> ();
		shootUI3D.SetActive (false);
		keeperUI3D.SetActive (false);
		pensCoinFlip.SetActive (false);


		// The ball is parented with worldPositionStays false, so its local transform stays as the
		// prefab had it. The four child lookups must match the prefab's child names.
		ballObj = GameObject.Instantiate (newBallPrefab);
		ballObj.name = "BallSprite";
		ballObj.transform.SetParent (this.transform, false);
		ballObj.transform.Translate (Vector2.left);
		ballVisual = ballObj.transform.Find ("BallVisual");
		ballShadow = ballObj.transform.Find ("BallShadow");
		ballParticles = ballObj.transform.Find ("ParticlesBallTrail");
		ballLookObj = ballObj.transform.Find ("BallEyeTarget");

		// prevClock starts at the full match length, so the first clock reading is compared
		// against a full clock.
		prevClock = cMatch.MATCH_SECONDS;

		ap = GameObject.Find ("AudioPlayer");
		asource = ap.GetComponent<AudioSource> ();
		// Indexes 1 and 2 need at least three AudioSource components on AudioPlayer; the first is
		// also returned by GetComponent.
		asource2 = ap.GetComponents<AudioSource> () [1];
		backgroundAudioSource = ap.GetComponents<AudioSource> () [2];
		mac = ap.GetComponent<MatchAudioController> ();
		// PlayerPrefs.GetInt returns 0 for a missing key, so sound effects are muted until set; a
		// stored 2 gives full volume 1.0.
		sfxVolume = PlayerPrefs.GetInt ("Sfx") * 0.5f;
		asource.volume = sfxVolume;
		asource2.volume = sfxVolume;
		backgroundAudioSource.clip = mac.Crowd;
		// The crowd loop starts playing at volume 0, so it is running and only needs its volume
		// raised.
		backgroundAudioSource.volume = 0;
		backgroundAudioSource.loop = true;
		backgroundAudioSource.Play ();

		SeFixtureInfo info = gm.g_fixInfo;

		debugSeed = 7529;

		// The seed is fixed and passed straight to the engine together with gm.
		sm = new cSoccerEngine (debugSeed, gm, 0);
		// A rejoined match is played again to the time the room had reached; the 30-second warning is held
		// back if that is past it, and the ball shows once the first kick-off is made.
		if (gm.gameData.mpData.isRejoining) {
			// The returned time is kept in this.time, and the start-player choice near the end of
			// Start uses it to place the ball.
			time = GameObject.Find ("Multiplayer").GetComponent<PhotonMultiplayer> ().ReplayRoom (sm.match);
			rejoinTime = sm.match.clock;
			showBall = sm.match.clock < cMatch.MATCH_SECONDS;
		}
		// The engine gets this controller before players are bound and spawned below.
		sm.match.setController (this);
		MPClubData myClub = gm.gameData.mpData.GetHomeClubData ();
		// Outfield players are generated with the club kit IDs, and keepers with 0.
		int homeKitID = myClub.kitID;
		MPClubData oppClub = gm.gameData.mpData.GetAwayClubData ();
		int awayKitID = oppClub.kitID;
		KitData home_kit = gm.GetKitData (myClub.kitID);
		KitData away_kit = gm.GetKitData (oppClub.kitID);

		// Each kit's text colour becomes the team colour used for all score, underline, panel,
		// circle, tackle and shooting UI.
		homeColour = Util.HexToColour (home_kit.TextColour);
		awayColour = Util.HexToColour (away_kit.TextColour);

		GameObject.Find ("HomeScoreImage").GetComponent<SpriteRenderer> ().color = homeColour;
		GameObject.Find ("AwayScoreImage").GetComponent<SpriteRenderer> ().color = awayColour;

		Color teamColor = homeColour;
		SpriteRenderer underlineRenderer;
		underlineRenderer = GameObject.Find ("HomeUnderline").GetComponent<SpriteRenderer> ();
		// Color is a struct, so changing alpha on teamColor leaves homeColour untouched, and each
		// renderer keeps its own alpha with only the RGB taken from the team.
		teamColor.a = underlineRenderer.color.a;
		underlineRenderer.color = teamColor;
		SpriteRenderer homePanelRenderer;
		homePanelRenderer = GameObject.Find ("MatchCanvas/PenaltiesHeader/HomePanel").GetComponent<SpriteRenderer> ();
		teamColor.a = homePanelRenderer.color.a;
		homePanelRenderer.color = teamColor;


		teamColor = awayColour;
		underlineRenderer = GameObject.Find ("AwayUnderline").GetComponent<SpriteRenderer> ();
		teamColor.a = underlineRenderer.color.a;
		underlineRenderer.color = teamColor;
		SpriteRenderer awayPanelRenderer;
		awayPanelRenderer = GameObject.Find ("MatchCanvas/PenaltiesHeader/AwayPanel").GetComponent<SpriteRenderer> ();
		teamColor.a = awayPanelRenderer.color.a;
		awayPanelRenderer.color = teamColor;

		Transform matchPlayers = GameObject.Find ("MatchCanvas").transform.Find ("MatchPlayers");
		matchPlayers.Find ("HomePlayer").GetComponent<SpriteRenderer> ().color = homeColour;
		matchPlayers.Find ("AwayPlayer").GetComponent<SpriteRenderer> ().color = awayColour;

		if (gm.isUltraThinDevice) {
			GameObject.Find ("MatchHeader").GetComponent<Animator> ().SetTrigger ("ShowTopBarThin");
		}
		else {
			GameObject.Find ("MatchHeader").GetComponent<Animator> ().SetTrigger ("ShowTopBar");
		}
		
		// The new Material instances are copies, so tinting them later leaves the serialized
		// highlight materials unchanged.
		homeTeamHighlightMaterialCopy = new Material (homeTeamHighlightMaterial);
		awayTeamHighlightMaterialCopy = new Material (awayTeamHighlightMaterial);
		PlayerModelGenerator generator = GameObject.Find ("PlayerGenerator").GetComponent<PlayerModelGenerator> ();

		target = GameObject.Instantiate (tapPreview, transform, false);
		// Index 1 of the fixture players array is the keeper. Outfield players start at index 2,
		// matching the engine's teamPos.
		team1Keeper = generator.GeneratePlayer (gm.g_fixInfo.fixtureInfo.home.players [1], 0);
		IKControl ikControl;
		// IK sits on the model's first child; the keeper's right hand follows the ball visual, and
		// its head looks at the ball's eye target.
		ikControl = team1Keeper.transform.GetChild (0).gameObject.AddComponent<IKControl> ();
		ikControl.ikActive = true;
		ikControl.rightHandObj = ballVisual;
		ikControl.idleHead = true;
		ikControl.lookObj = ballLookObj;
		ikControl.isHome = isHome;
		team1Keeper.name = "KeeperSprite1";
		team1Keeper.transform.SetParent (this.transform, false);
		team1Keeper.transform.Translate (Vector2.left * 2);
		// Only the local side's keeper gets a capsule collider. isHome picks exactly one of the
		// two keepers, so after the second keeper the reference is non-null and is sized once.
		CapsuleCollider playerHitBox = null;
		if (isHome) {
			playerHitBox = team1Keeper.AddComponent<CapsuleCollider> ();
		}

		team1KeeperPlayerDetails = GameObject.Instantiate (playerDetailsPrefab);
		team1KeeperPlayerDetailsController = team1KeeperPlayerDetails.GetComponentInChildren<PlayerDetailsCircleController> ();
		team1KeeperPlayerDetails.name = "team1KeeperPlayerDetails";
		team1KeeperPlayerDetails.transform.SetParent (team1Keeper.transform, false);
		team1KeeperPlayerDetails.transform.localPosition = new Vector3 (0, 0, 0);

		// The details prefab is read by child index: child 2 holds the team sprite (0), the yellow
		// highlight (1) and the team highlight copy (3). Reordering the prefab breaks these
		// lookups.
		team1KeeperPlayerDetails.transform.GetChild (2).GetChild (0).GetComponent<SpriteRenderer> ().color = homeColour;
		team1KeeperPlayerDetails.transform.GetChild (2).GetChild (1).GetComponent<MeshRenderer> ().material = yellowTeamHighlightMaterial;
		team1KeeperPlayerDetails.transform.GetChild (2).GetChild (3).GetComponent<MeshRenderer> ().material = homeTeamHighlightMaterialCopy;

		team1Keeper.transform.GetChild (0).GetComponent<Animator> ().SetBool ("IsGoalkeeper", true);

		team1KeeperPlayerDetailsController.setFitnessColour (homeColour);

		Transform clickHitbox = team1KeeperPlayerDetails.transform.Find ("ClickHitbox");
		// The keeper is slot 1 for both the substitution and the player button.
		clickHitbox.GetComponent<SubPitchButton> ().SetSubButton (1, true);
		clickHitbox.GetComponent<PlayerPitchButton> ().SetPlayer (1, true);
		clickHitbox.GetComponent<BoxCollider2D> ().enabled = true;
		// SetTeam(true) marks only the local side's buttons; the other side keeps the default.
		if (isHome) {
			team1KeeperPlayerDetails.transform.Find ("ClickHitbox").GetComponent<PlayerPitchButton> ().SetTeam (true);
		}

		// The keeper's ghost is set up before any outfield ghosts, whichever side is local.
		SetupPlayerGhost (1);

		team2Keeper = generator.GeneratePlayer (gm.g_fixInfo.fixtureInfo.away.players [1], 0);
		ikControl = team2Keeper.transform.GetChild (0).gameObject.AddComponent<IKControl> ();
		ikControl.ikActive = true;
		ikControl.rightHandObj = ballVisual;
		ikControl.idleHead = true;
		ikControl.lookObj = ballLookObj;
		ikControl.isHome = !isHome;
		team2Keeper.name = "KeeperSprite2";
		team2Keeper.transform.SetParent (this.transform, false);
		team2Keeper.transform.Translate (Vector2.left * 2);
		if (!isHome) {
			playerHitBox = team2Keeper.AddComponent<CapsuleCollider> ();
		}
		if (playerHitBox != null) {
			// A centre at y 1 with height 2 makes the capsule span y 0 to 2 in the keeper's local
			// space.
			playerHitBox.center = new Vector3 (0, 1.0f, 0);
			playerHitBox.height = 2.0f;
		}

		team2KeeperPlayerDetails = GameObject.Instantiate (playerDetailsPrefab);
		team2KeeperPlayerDetailsController = team2KeeperPlayerDetails.GetComponentInChildren<PlayerDetailsCircleController> ();
		team2KeeperPlayerDetails.name = "team2KeeperPlayerDetails";
		team2KeeperPlayerDetails.transform.SetParent (team2Keeper.transform, false);
		team2KeeperPlayerDetails.transform.localPosition = new Vector3 (0, 0, 0);

		team2KeeperPlayerDetails.transform.GetChild (2).GetChild (0).GetComponent<SpriteRenderer> ().color = awayColour;
		team2KeeperPlayerDetails.transform.GetChild (2).GetChild (1).GetComponent<MeshRenderer> ().material = yellowTeamHighlightMaterial;
		team2KeeperPlayerDetails.transform.GetChild (2).GetChild (3).GetComponent<MeshRenderer> ().material = awayTeamHighlightMaterialCopy;

		team2Keeper.transform.GetChild (0).GetComponent<Animator> ().SetBool ("IsGoalkeeper", true);
		if (!isHome) {
			team2KeeperPlayerDetails.transform.Find ("ClickHitbox").GetComponent<PlayerPitchButton> ().SetTeam (true);
		}

		team2KeeperPlayerDetailsController.setFitnessColour (awayColour);

		// Tinted once both keepers hold the copies. The outfield players below use their side's
		// copy too.
		homeTeamHighlightMaterialCopy.color = homeColour;
		// Tinting after assignment still works because the renderers share these two material
		// objects.
		awayTeamHighlightMaterialCopy.color = awayColour;

		// Loop index i maps fixture index i + 1 to array slot i - 1, e.g. i = 1 reads players[2]
		// into team1Players[0]. Only i < NUM_PLAYERS is used, and null fixture entries leave their
		// slot empty.
		for (int i = 1; i < 13; i++) {
			if (i < NUM_PLAYERS) {
				SeFixtureInfo.SePlayerInfo player = gm.g_fixInfo.fixtureInfo.home.players [i + 1];
				if (player != null) {
					team1Players [i - 1] = generator.GeneratePlayer (player, homeKitID);

					ikControl = team1Players [i - 1].transform.GetChild (0).gameObject.AddComponent<IKControl> ();
					ikControl.ikActive = true;
					ikControl.idleHead = true;
					ikControl.idleArms = true;
					ikControl.lookObj = ballLookObj;
					ikControl.isHome = isHome;

					team1Players [i - 1].transform.SetParent (this.transform, false);
					// Translate spreads the models along x by i; the next line then sets z to 20.5
					// in front of the pitch depth used for the pitch quad.
					team1Players [i - 1].transform.Translate (Vector2.left * i);

					team1Players [i - 1].transform.localPosition = new Vector3 (team1Players [i - 1].transform.localPosition.x, team1Players [i - 1].transform.localPosition.y, zPos - 20.5f);

					team1PlayerPlayerDetails [i - 1] = GameObject.Instantiate (playerDetailsPrefab);
					team1PlayerPlayerDetailsController [i - 1] = team1PlayerPlayerDetails [i - 1].GetComponentInChildren<PlayerDetailsCircleController> ();
					team1PlayerPlayerDetails [i - 1].transform.SetParent (team1Players [i - 1].transform, false);
					team1PlayerPlayerDetails [i - 1].transform.localPosition = new Vector3 (0, 0, 0);

					team1PlayerPlayerDetails [i - 1].transform.GetChild (2).GetChild (0).GetComponent<SpriteRenderer> ().color = homeColour;
					team1PlayerPlayerDetails [i - 1].transform.GetChild (2).GetChild (1).GetComponent<MeshRenderer> ().material = yellowTeamHighlightMaterial;
					team1PlayerPlayerDetails [i - 1].transform.GetChild (2).GetChild (3).GetComponent<MeshRenderer> ().material = homeTeamHighlightMaterialCopy;

					// Buttons use the fixture index i + 1, the same numbering as the engine's
					// teamPos.
					team1PlayerPlayerDetails [i - 1].transform.Find ("ClickHitbox").GetComponent<SubPitchButton> ().SetSubButton (i + 1, false);
					team1PlayerPlayerDetails [i - 1].transform.Find ("ClickHitbox").GetComponent<BoxCollider2D> ().enabled = true;
					team1PlayerPlayerDetails [i - 1].transform.Find ("ClickHitbox").GetComponent<PlayerPitchButton> ().SetPlayer (i + 1, false);
					if (isHome) {
						team1PlayerPlayerDetails [i - 1].transform.Find ("ClickHitbox").GetComponent<PlayerPitchButton> ().SetTeam (true);
					}

					// Since i starts at 1 the lower bound always holds, so the fitness colour is
					// skipped only for i + 1 = NUM_PLAYERS.
					if (i + 1 < NUM_PLAYERS && i + 1 > 1) {
						team1PlayerPlayerDetailsController [i - 1].setFitnessColour (homeColour);
					}

					// Slots 8 and up (fixture index 10 and later) start hidden; the setActive pass
					// further down then applies each engine player's onPitch state.
					if (i - 1 > 7) {
						team1Players [i - 1].SetActive (false);
						team1PlayerPlayerDetails [i - 1].SetActive (false);
					}
				}
			}

		}

		// The away side repeats the home build with the away kit, away colour and !isHome. It also
		// names each model with its loop index.
		for (int i = 1; i < 13; i++) {
			if (i < NUM_PLAYERS) {

				SeFixtureInfo.SePlayerInfo player = gm.g_fixInfo.fixtureInfo.away.players [i + 1];
				if (player != null) {
					team2Players [i - 1] = generator.GeneratePlayer (player, awayKitID);

					ikControl = team2Players [i - 1].transform.GetChild (0).gameObject.AddComponent<IKControl> ();
					ikControl.ikActive = true;
					ikControl.idleHead = true;
					ikControl.idleArms = true;
					ikControl.lookObj = ballLookObj;
					ikControl.isHome = !isHome;
					team2PlayerPlayerDetails [i - 1] = GameObject.Instantiate (playerDetailsPrefab);

					team2PlayerPlayerDetailsController [i - 1] = team2PlayerPlayerDetails [i - 1].GetComponentInChildren<PlayerDetailsCircleController> ();
					team2Players [i - 1].name = "PitchPlayer2Sprite" + i;
					team2Players [i - 1].transform.SetParent (this.transform, false);
					team2Players [i - 1].transform.Translate (Vector2.left * i);
					team2Players [i - 1].transform.localPosition = new Vector3 (team2Players [i - 1].transform.localPosition.x, team2Players [i - 1].transform.localPosition.y, zPos - 20.5f);
					team2PlayerPlayerDetails [i - 1].transform.SetParent (team2Players [i - 1].transform, false);
					team2PlayerPlayerDetails [i - 1].transform.localPosition = new Vector3 (0, 0, 0);

					team2PlayerPlayerDetails [i - 1].transform.GetChild (2).GetChild (0).GetComponent<SpriteRenderer> ().color = awayColour;
					team2PlayerPlayerDetails [i - 1].transform.GetChild (2).GetChild (1).GetComponent<MeshRenderer> ().material = yellowTeamHighlightMaterial;
					team2PlayerPlayerDetails [i - 1].transform.GetChild (2).GetChild (3).GetComponent<MeshRenderer> ().material = awayTeamHighlightMaterialCopy;


					team2PlayerPlayerDetails [i - 1].transform.Find ("ClickHitbox").GetComponent<SubPitchButton> ().SetSubButton (i + 1, false);
					team2PlayerPlayerDetails [i - 1].transform.Find ("ClickHitbox").GetComponent<BoxCollider2D> ().enabled = true;
					team2PlayerPlayerDetails [i - 1].transform.Find ("ClickHitbox").GetComponent<PlayerPitchButton> ().SetPlayer (i + 1, false);
					if (!isHome) {
						team2PlayerPlayerDetails [i - 1].transform.Find ("ClickHitbox").GetComponent<PlayerPitchButton> ().SetTeam (true);
					}
					if (i + 1 < NUM_PLAYERS && i + 1 > 1) {
						team2PlayerPlayerDetailsController [i - 1].setFitnessColour (awayColour);
					}
					if (i - 1 > 7) {
						team2Players [i - 1].SetActive (false);
						team2PlayerPlayerDetails [i - 1].SetActive (false);
					}

				}

			}

		}

		// Ghosts are made only for the local side's outfield players that exist in the fixture.
		for (int i = 1; i < NUM_PLAYERS; i++) {
			SeFixtureInfo.SePlayerInfo player = null;
			if (isHome) {
				player = gm.g_fixInfo.fixtureInfo.home.players [ i + 1 ];
			} else {
				player = gm.g_fixInfo.fixtureInfo.away.players [ i + 1 ];
			}
			if (player != null) {
				SetupPlayerGhost (i + 1);
			}
		}

		fingerTrail = GameObject.Instantiate (fingerTrailPrefab, transform, false);
		fingerTrail.SetActive (false);

		cMatch match = sm.match;

		cPlayer enginePlayer;

		string[] sides = new string[2]{ "home", "away" };
		int teamIndex = 0;

		// teamIndex is 0 for home and 1 for away, and it is passed to setActive.
		foreach (string side in sides) {
			cTeam sideTeam = match.teams [side];

			// All visibility is set first. The second pass binds each engine player to its model
			// and spawns it.
			foreach (KeyValuePair<int,cPlayer> kvp in sideTeam.playerCache) {	
				enginePlayer = kvp.Value;

				setActive (teamIndex, enginePlayer.playerNum - 1, enginePlayer.onPitch);
			}

			foreach (KeyValuePair<int,cPlayer> kvp in sideTeam.playerCache) {
				enginePlayer = kvp.Value;

				if (side == "home") {
					if (enginePlayer.teamPos == 1) {
						enginePlayer.currentObject = team1Keeper;
					} else {
						// teamPos 2 and up maps to array slot teamPos - 2, the same slot the build
						// loops filled from fixture index i + 1, e.g. teamPos 5 gives slot 3.
						enginePlayer.currentObject = team1Players [enginePlayer.teamPos - 2];
					}
				} else {
					if (enginePlayer.teamPos == 1) {
						enginePlayer.currentObject = team2Keeper;
					} else {
						enginePlayer.currentObject = team2Players [enginePlayer.teamPos - 2];
					}
				}

				MakePlayerSpawn (enginePlayer);

			}

			teamIndex++;
		}

		// These controllers are found by hierarchy path and all receive the same slot index i
		// below, so they stay in step.
		cardController = GameObject.Find ("LeftPlayerAbilitySlot").GetComponent<MatchCardCycler> ();
		playerController = GameObject.Find ("MatchCanvas").transform.Find ("HomeMatchSlots").Find ("PlayerCardBar").Find ("LeftPlayerCard").Find ("PlayerCardHolder").GetComponent<PlayerBottomBarController> ();
		oppPlayerController = GameObject.Find ("MatchCanvas").transform.Find ("HomeMatchSlots").Find ("PlayerCardBar").Find ("RightPlayerCard").Find ("PlayerCardHolder").GetComponent<PlayerBottomBarController> ();
		abilitiesButtons = GameObject.Find ("AbilityButtons").GetComponent<AbilityButtonController> ();
		SeFixtureInfo.SePlayerInfo[] myPlayers = gm.g_fixInfo.fixtureInfo.home.players;
		SeFixtureInfo.SePlayerInfo[] oppPlayers = gm.g_fixInfo.fixtureInfo.away.players;

		//Load the correct set of player abilities
		if (!isHome) {
			myPlayers = gm.g_fixInfo.fixtureInfo.away.players;
			oppPlayers = gm.g_fixInfo.fixtureInfo.home.players;
		}
		// The loop runs from the keeper at index 1 up to Length - 2, and skips null entries.
		for (int i = 1; i < myPlayers.Length - 1; i++) {
			if (myPlayers [i] != null) {
				if(gm == null){
					gm = GameObject.Find("GameManager").GetComponent<GameManager>();
				}
				ConfigPowerCardData[] powerCardConfigs = gm.configData.configPowerCards;

				// Reading abilities[0] needs every listed player to have at least one ability.
				int firstAbilityID = myPlayers [i].abilities [0];
				// abilityTeam is 0 for home and 1 for away; it is passed to each ability and used
				// to pick the details circle.
				int abilityTeam = 0;
				if (!isHome) {
					abilityTeam = 1;
				}


				PlayerAbility[] playerAbilities = new PlayerAbility[myPlayers[i].abilities.Length];

				// The engine's playerCache is keyed by the same index as the fixture array.
				cPlayer curPlayer = match.teams[GetTeamTypeString(isHome)].playerCache[i];

				int playerLevel = getPlayerLevel (curPlayer);
				// Uses are worked out once per player from its card type and level, and every
				// ability of that player gets the same count.
				int uses = Util.GetSpecialAbilitiesUses(PlayerFunctions.GetPlayerCardType(myPlayers[i].ratingOrig, "N"), playerLevel);

				for (int j = 0; j < myPlayers[i].abilities.Length; j++) {

					
					// Ability IDs index straight into the config array, so each ID must be within
					// configPowerCards.
					PlayerAbility ability = new PlayerAbility(myPlayers [i].abilities [j], powerCardConfigs [myPlayers [i].abilities [j]], i, abilityTeam, curPlayer, uses, myPlayers[i].level);

					ability.SetTargetPlayer(i);
					ability.SetCardRarity(PlayerFunctions.GetPlayerCardType(myPlayers[i].ratingOrig, "N"));
					playerAbilities [j] = ability;
				}

				cardController.AddAbility (playerAbilities, i);
				playerController.AddPlayer (myPlayers [i], curPlayer, i);
				abilitiesButtons.AddPlayersAbilities (playerAbilities, i);

				// The keeper's circle shows no cost. Every other player shows the first cost entry
				// of its first ability.
				if (i != 1) {
					GetDetailsController (i, abilityTeam).setAbilityCost (powerCardConfigs [firstAbilityID].powerCardCost [0]);
				}

			}
		}

		// Opponents go only to the right-hand card bar; they get no ability cards or buttons.
		for (int i = 1; i < oppPlayers.Length - 1; i++) {
			if (oppPlayers [i] != null) {
				oppPlayerController.AddPlayer (oppPlayers [i], match.teams[GetTeamTypeString(!isHome)].playerCache[i], i);
			}
		}

		// The default 2 is replaced in both branches below.
		int playerToStart = 2;

		if (match.nextTeamInPlay == GetTeamTypeString(isHome)) {
			//Our kickoff (for resumed match when we were away)
			playerToStart = 5;
		} else {
			//Possible opposition kickoff (for resumed match when we were home)
			float simTime = this.time - match.time;
			var ballPosition = match.ball.getPosition(simTime);
			var closestPlayers = match.teams[GetTeamTypeString(isHome)].getClosestPlayers(ballPosition, null, null, null);
			//We take the keeper by default, 1 indexed rather than 0 index so 2 is keeper and 5 is lwing
			playerToStart = closestPlayers[0];
		}


		// All three controllers show the same player so the card, bar and ability buttons agree.
		cardController.SetInitialCard (playerToStart);
		playerController.ShowPlayer (playerToStart);
		abilitiesButtons.ShowPlayersAbilityButtons (playerToStart);

		countdownTimer = GameObject.Find ("Time");


		fitnessColour = new Color[2] { Util.HexToColour ("551A8B"), Util.HexToColour ("EED2EE") };

		int arenaLevel = gm.GetMPArenaLevel ();

		// At level 5 the same material goes on the pitch ball and on the balls in both close-up
		// cameras, so all three views match.
		if (arenaLevel == 5) {
			ballVisual.GetComponent<MeshRenderer> ().material = ballYellowMat;
			GameObject.Find ("ShootingCamera/Gimble/BallAnchor/BallPrefab").GetComponent<MeshRenderer> ().material = ballYellowMat; // Ball in shooting camera
			GameObject.Find ("GoalkeeperCamera/Gimble/BallAnchor/BallPrefab").GetComponent<MeshRenderer> ().material = ballYellowMat; // Ball in goalkeeper camera
		}

		// The snow system is set only when that pitch clone is in the scene; otherwise moscowSnow
		// keeps its prior value.
		if (GameObject.Find ("MoscowPitch(Clone)") != null) {
			moscowSnow = GameObject.Find ("MoscowPitch(Clone)").transform.Find ("Snow").GetComponent<ParticleSystem> ();
		}

		GameObject pitchObj = GameObject.Instantiate(pitchPrefab);
		pitchObj.name = "PitchQuad";
		pitchObj.transform.SetParent (this.transform, false);

		// The pitch size is the quad's local scale, x for width and y for height.
		pitchWidth = pitchObj.transform.localScale.x;
		pitchHeight = pitchObj.transform.localScale.y;

		pitchObj.transform.localPosition = new Vector3 (pitchObj.transform.localPosition.x, pitchObj.transform.localPosition.y, zPos);
		// The player y offset is shifted by the quad's local y after the quad is placed at zPos.
		playerOffsetY += pitchObj.transform.localPosition.y;

		initMatch (info);

		RectTransform shootMeterRectTransform = GameObject.Find ("MatchCanvas/ShotAimer").GetComponent<RectTransform> ();
		RectTransform tauntRectTransform = GameObject.Find ("MatchCanvas/TauntCanvas").GetComponent<RectTransform> ();
		RectTransform abilityRectTransform = GameObject.Find ("MatchCanvas/HomeMatchSlots/AbilityButtons").GetComponent<RectTransform> ();
		RectTransform cardRectTransform = GameObject.Find ("MatchCanvas/HomeMatchSlots/PlayerCardBar").GetComponent<RectTransform> ();
		RectTransform penaltyHeaderRectTransform = GameObject.Find ("MatchCanvas/PenaltiesHeader").GetComponent<RectTransform> ();

		shootingMeterController = shootMeterRectTransform.GetComponent<SwingometerController> ();
		topPauseTimerController = GameObject.Find ("MatchCanvas").transform.Find ("PauseTimer").GetComponent<PauseTimerController> ();
		buttonPauseTimerController = GameObject.Find ("MatchCanvas").transform.Find ("ShotAimer/AimerShootButton/ShotButtonTimer").GetComponent<PauseTimerController> (); 
		tackleResolutionBar = GameObject.Instantiate (tackleResolutionBarPrefab, transform, false);
		tackleResolutionController = tackleResolutionBar.GetComponent<TackleResolution> ();
		tackleResolutionController.HideTacklingBars ();
		Transform tackleBar = tackleResolutionBar.transform.GetChild (0).GetChild (0);
		// The left bar and box get the local side's colour and the right ones get the opponent's.
		if (isHome) {
			tackleBar.Find ("BarLeft").GetComponent<SpriteRenderer> ().color = homeColour;
			tackleBar.Find ("LeftBox/AttrLeftBox").GetComponent<SpriteRenderer> ().color = homeColour;
			tackleBar.Find ("BarRight").GetComponent<SpriteRenderer> ().color = awayColour;
			tackleBar.Find ("RightBox/AttrRightBox").GetComponent<SpriteRenderer> ().color = awayColour;
		} else {
			tackleBar.Find ("BarLeft").GetComponent<SpriteRenderer> ().color = awayColour;
			tackleBar.Find ("LeftBox/AttrLeftBox").GetComponent<SpriteRenderer> ().color = awayColour;
			tackleBar.Find ("BarRight").GetComponent<SpriteRenderer> ().color = homeColour;
			tackleBar.Find ("RightBox/AttrRightBox").GetComponent<SpriteRenderer> ().color = homeColour;
		}

		float tackleBarYAngle = 0;
		if (!isHome) {
			// The card-bar tackle bars are fixed as left home and right away. Turning the parent
			// 180 degrees about y for the away side mirrors them, so the local side's bar shows on
			// the left.
			tackleBarYAngle = 180;
		}
		Transform tackleParent = GameObject.Find ("MatchCanvas").transform.Find ("HomeMatchSlots").Find ("PlayerCardBar").Find ("TackleBar");
		tackleParent.Find ("LeftTackleBar/ProgressBar").GetComponent<SpriteRenderer> ().color = homeColour;
		tackleParent.Find ("RightTackleBar/ProgressBar").GetComponent<SpriteRenderer> ().color = awayColour;
		tackleParent.eulerAngles = new Vector3 (tackleParent.eulerAngles.x, tackleBarYAngle, tackleParent.eulerAngles.z);
		if (isHome) {
			tackleResolutionController.SetAttributeBoxColours (homeColour, awayColour);
		} else {
			tackleResolutionController.SetAttributeBoxColours (awayColour, homeColour);
		}

		if (isHome) {
			// The shooter is coloured as the local side and the keeper as the opponent; both power
			// bars use the local side's colour.
			shootingMeterController.SetKeeperColour (awayColour);
			shootingMeterController.SetShootingColour (homeColour);
			shootUI3D.transform.Find ("ShotPowerBar").GetComponent<ShotPowerBar> ().SetPowerBarShootAttrColour (homeColour);
			keeperUI3D.transform.Find ("KeeperPowerBar").GetComponent<ShotPowerBar> ().SetPowerBarGoalkeeperAttrColour (homeColour);
		} else {
			shootingMeterController.SetKeeperColour (homeColour);
			shootingMeterController.SetShootingColour (awayColour);
			shootUI3D.transform.Find ("ShotPowerBar").GetComponent<ShotPowerBar> ().SetPowerBarShootAttrColour (awayColour);
			keeperUI3D.transform.Find ("KeeperPowerBar").GetComponent<ShotPowerBar> ().SetPowerBarGoalkeeperAttrColour (awayColour);
		}
		// The meter and both pause timers start stopped.
		shootingMeterController.StopShooting ();
		topPauseTimerController.StopTimer (true);
		buttonPauseTimerController.StopTimer (true);

		tacticsController = GameObject.Find ("MatchCanvas").transform.Find ("HomeMatchSlots/PlayerCardBar/ChangeTacticsButton").GetComponent<MatchTacticsController> ();
		pitchInput = GameObject.Find ("PitchInput").GetComponent<PitchInputHandler> ();
		passTargetZone = GameObject.Find ("PassCircle");
		// The shot aimer is hidden after its controller is cached, so the reference stays usable.
		shootMeterRectTransform.gameObject.SetActive (false);

		// Each of these panels is centred on x and keeps its y.
		shootMeterRectTransform.anchoredPosition = new Vector2 (0, shootMeterRectTransform.anchoredPosition.y);
		tauntRectTransform.anchoredPosition = new Vector2 (0, tauntRectTransform.anchoredPosition.y);
		abilityRectTransform.anchoredPosition = new Vector2 (0, abilityRectTransform.anchoredPosition.y);
		cardRectTransform.anchoredPosition = new Vector2 (0, cardRectTransform.anchoredPosition.y);
		penaltyHeaderRectTransform.anchoredPosition = new Vector2 (0, penaltyHeaderRectTransform.anchoredPosition.y);

		Tactics tactics = GameObject.Find ("GameManager").GetComponent<Tactics> ();

		// The formation is applied from saved tactics before the lineup is converted to shirt
		// numbers.
		tactics.changeFormation (gm.gameData.tacticsData.formationID);

		gm.gameData.ConvertTacticsLineupToShirtNums ();

		pitchShootButton = GameObject.Find ("MatchCanvas").transform.Find ("HomeMatchSlots/PitchShootButton").gameObject;
		// The tutorial pointers are found by child index, so their prefabs' child order must stay
		// fixed.
		pitchShootButtonTutPointer = pitchShootButton.transform.GetChild (4);
		pitchShootSwipeTutPointer = shootUI3D.transform.GetChild (3);
		pitchGKSwipeTutPointer = keeperUI3D.transform.GetChild (2);
		// Only x is set, to 138.4; y stays as laid out.
		pitchShootButton.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (138.4f, pitchShootButton.GetComponent<RectTransform> ().anchoredPosition.y);

		SpriteRenderer pitchShootButtonKey = pitchShootButton.transform.Find ("KeyboardButtonImage").GetComponent<SpriteRenderer> ();
		SpriteRenderer shootAimerKey = GameObject.Find ("MatchCanvas").transform.Find ("ShotAimer/AimerShootButton/KeyboardButtonImage").GetComponent<SpriteRenderer> ();

		pitchShootButtonFill = pitchShootButton.transform.Find ("ShootButtonFill");
		pitchShootButtonFlames = pitchShootButton.transform.Find ("ShootFlames").GetComponent<ParticleSystem> ();
	
		EventTrigger.Entry pointerDown = new EventTrigger.Entry ();
		pointerDown.eventID = EventTriggerType.PointerDown;
		// On pointer down, with gloFlag set and the shooting meter on screen, the press is routed
		// to the meter's button. In every other case it goes to the pitch input's shoot logic.
		pointerDown.callback.AddListener (delegate (BaseEventData evenData) {
			if (gloFlag && shootingMeterController.IsOnScreen ()) {
				shootingMeterController.GetComponentInChildren<SwingometerButton> ().SwingometerButtonClicked ();
			} else {
				pitchInput.ShootButtonLogic (true);
			}
		});
		pitchShootButton.AddComponent<EventTrigger> ().triggers.Add (pointerDown);

		// Both keyboard hint images start hidden, and the shoot button itself stays hidden until
		// shown elsewhere.
		pitchShootButtonKey.enabled = false;
		shootAimerKey.enabled = false;

		pitchShootButton.SetActive (false);

		PhotonMultiplayer multiplayer = GameObject.Find ("Multiplayer").GetComponent<PhotonMultiplayer> ();
		// The tactical change count comes from the multiplayer's stored uses before tacticsSet is
		// raised.
		SetTacticalChangeCount (multiplayer.tacticsUses);

		multiplayer.tacticsSet = true;
	}
}
