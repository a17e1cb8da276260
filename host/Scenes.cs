using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;

// Each scene's start script on its object, and the few objects a scene file must hold before that
// script looks them up: what a scene file would hold, and nothing more.
public static class Scenes
{
	public static void Register()
	{
		EngineLoop.SceneStarters["GhostLogin"] = () => new GameObject("GhostLogin").AddComponent<GhostLogin>();
		EngineLoop.SceneStarters["GeneratedMenu"] = () =>
		{
			// The audio player's three sources: music, effects, background.
			var audioPlayer = new GameObject("AudioPlayer");
			for (int i = 0; i < 3; i++) audioPlayer.AddComponent<AudioSource>();
			audioPlayer.AddComponent<MatchAudioController>();
			new GameObject("Tournaments").AddComponent<Tournaments>();
			// The top bar and the navigation bar are in the scene before the menu looks parts of them up by name.
			GameObject.Find("OverlayCanvas/TopBar2(Clone)/TopBarLevelPanel");
			GameObject.Find("OverlayCanvas/NavigationBarSlide");
			new GameObject("Multiplayer").AddComponent<PhotonMultiplayer>();
			Prefabs(new GameObject("SceneManager").AddComponent<MenuPrefabController>(),
				"packReward", "ballFlying", "cashFlying", "coinsFlying", "ManagerLevelBillboard");
			// GameManager is ahead of ModalController in the scene: its back button closes the modals first.
			var gameManager = new GameObject("GameManager").AddComponent<GameManager>();
			// The menu's canvas with the squad screen's card list, which the code also finds by its name alone.
			GameObject.Find("GameCanvas/ScreenScroller/SquadScreen/ScrollView/Viewport/Content/SquadList");
			gameManager.gameCanvas = GameObject.Find("GameCanvas");
			Prefabs(gameManager,
				"PlayerCard", "TacticPlayerCard", "PlayerCardLarge", "smallCardTemplate", "CashCardTemplate",
				"CreditCardTemplate", "SmallCashCardTemplate", "SmallCreditCardTemplate", "packSummaryElement",
				"helpScreenPrefab=HelpScreen", "playerUpgradeScreen", "managerLevelUpScreen", "loadingActionScreen",
				"endTutorialStageScreen", "endMatchScreen=MatchEndScreen", "endMatchStatsPanel", "PlayerMatchCardTemplate",
				"PowerCardMatchTemplate", "kitBuySlot", "kitPageIcon", "kitPageIconOff", "OpenPackScreenCashOutter",
				"OpenPackScreenCreditOutter", "OpenPackScreenLevelOutter", "openPackScreen", "packSlotLocked",
				"packSlotUnlock", "packSlotCountDown", "packSlotOpen");
			// The modals open on the overlay canvas, beside their controller.
			Prefabs(GameObject.Find("OverlayCanvas/ModalController").AddComponent<ModalController>(),
				"modalTopPanel", "modalPanel", "settingsModal", "leaderboardModal", "languageModal", "changeNameModal",
				"playerProfileModal", "noCreditsModal", "arenasModal", "achievementsModal", "dataPackList", "dataPackEditor",
				"donationsMessage", "dataPackNoDataPackModal", "rateAppModal", "newOrOldDeviceModal", "linkCodeModal",
				"enterLinkCodeModal", "friendlyModal", "newFeaturesModal", "newPlayersModal", "cdkeyModal", "activityModal",
				"playerRow", "infoRowText", "friendsModal", "genericModal", "buyKitModal", "chooseKitModal",
				"friendliesPickerModal", "playerShopModal", "smallCardTemplate", "playerModal=PlayerCardModal", "packModal");
			// The menu holds no match canvas (the lineup is saved only outside a match).
			Object.Destroy(new GameObject("MatchCanvas"));
			// A card's "new" mark is off until the code shows it.
			gameManager.PlayerCard.transform.Find("NewCard").gameObject.SetActive(false);
		};
		EngineLoop.SceneStarters["Match"] = () =>
		{
			var audioPlayer = new GameObject("AudioPlayer");
			for (int i = 0; i < 3; i++) audioPlayer.AddComponent<AudioSource>();
			var mac = audioPlayer.AddComponent<MatchAudioController>();
			foreach (var clip in typeof(MatchAudioController).GetFields()) if (clip.FieldType == typeof(AudioClip)) clip.SetValue(mac, new AudioClip { name = clip.Name });
			new GameObject("Multiplayer").AddComponent<PhotonMultiplayer>();
			new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
			new GameObject("MenuGlobals").AddComponent<PlayerAbilityImageController>();
			Prefabs(new GameObject("SceneManager").AddComponent<MatchPrefabController>(), "cashFlying");
			var mainCam = GameObject.Find("SceneManager/CameraAnchor/MenuCamera");
			mainCam.tag = "MainCamera";
			mainCam.AddComponent<Camera>();
			mainCam.AddComponent<UnityEngine.EventSystems.Physics2DRaycaster>();
			foreach (string cam in new[] { "ShootingCamera", "GoalkeeperCamera", "ReplayCamera" })
			{
				GameObject.Find(cam + "/Gimble/Camera").AddComponent<Camera>().enabled = false;
				GameObject.Find(cam + "/Gimble/Camera").AddComponent<UnityEngine.EventSystems.PhysicsRaycaster>().enabled = false;
				GameObject.Find(cam + "/Gimble/BallAnchor/BallPrefab/ParticlesBallTrail");
				GameObject.Find(cam + "/Gimble/CamTarget");
			}
			GameObject.Find("3DPitch/GoalTarget");

			// The match canvas (375 x 667 units) and its parts, children in the order the code counts them.
			var canvas = GameObject.Find("MatchCanvas");
			canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(375, 667);
			canvas.AddComponent<CanvasScaler>().referenceResolution = new Vector2(375, 667);
			foreach (string path in new[] { "3DShootUI/ShotPowerBar", "3DShootUI/ShotTimerCircle", "3DShootUI/BallSpeedIndicator/SpeedText",
				"3DShootUI/SwipeTutPointer", "3DKeeperUI/KeeperPowerBar", "3DKeeperUI/KeeperTimerCircle", "3DKeeperUI/GKSwipeTutPointer",
				"HomeMatchSlots/PitchShootButton/KeyboardButtonImage", "HomeMatchSlots/PitchShootButton/ShootButtonFill",
				"HomeMatchSlots/PitchShootButton/ShootFlames", "HomeMatchSlots/PitchShootButton/ShootText",
				"HomeMatchSlots/PitchShootButton/TutPointer", "MatchHeader/HomeScore", "MatchHeader/AwayScore", "MatchHeader/Time",
				"PenaltiesHeader/HomePanel", "PenaltiesHeader/AwayPanel", "IntroText" })
				GameObject.Find("MatchCanvas/" + path);
			GameObject.Find("MatchCanvas/3DShootUI/ShotPowerBar").AddComponent<ShotPowerBar>();
			GameObject.Find("MatchCanvas/3DKeeperUI/KeeperPowerBar").AddComponent<ShotPowerBar>();
			GameObject.Find("MatchCanvas/3DShootUI/ShotTimerCircle").AddComponent<PauseTimerController>();
			GameObject.Find("MatchCanvas/3DKeeperUI/KeeperTimerCircle").AddComponent<PauseTimerController>();
			GameObject.Find("MatchCanvas/PensCoinFlip").AddComponent<CoinFlipController>();
			GameObject.Find("MatchCanvas/ShotAimer").AddComponent<SwingometerController>();
			GameObject.Find("MatchCanvas/ShotAimer/AimerShootButton").AddComponent<SwingometerButton>();
			GameObject.Find("MatchCanvas/ShotAimer/AimerShootButton/ShotButtonTimer").AddComponent<PauseTimerController>();
			GameObject.Find("MatchCanvas/PauseTimer").AddComponent<PauseTimerController>();
			GameObject.Find("MatchCanvas/PenaltiesHeader").AddComponent<MatchPenaltiesBars>();
			GameObject.Find("MatchCanvas/HomeMatchSlots/AbilityButtons").AddComponent<AbilityButtonController>();
			GameObject.Find("MatchCanvas/HomeMatchSlots/PlayerCardBar/LeftPlayerCard/LeftPlayerAbilitySlot").AddComponent<MatchCardCycler>();
			GameObject.Find("MatchCanvas/HomeMatchSlots/PlayerCardBar/LeftPlayerCard/PlayerCardHolder").AddComponent<PlayerBottomBarController>();
			GameObject.Find("MatchCanvas/HomeMatchSlots/PlayerCardBar/RightPlayerCard/PlayerCardHolder").AddComponent<PlayerBottomBarController>();
			GameObject.Find("MatchCanvas/HomeMatchSlots/PlayerCardBar/ChangeTacticsButton").AddComponent<MatchTacticsController>();
			GameObject.Find("GeneralCanvas").AddComponent<Canvas>();
			GameObject.Find("PassCircle/Icons/Icon");
			GameObject.Find("PassCircle/TempIcons");
			new GameObject("PitchInput").AddComponent<PitchInputHandler>();
			new GameObject("PitchSwipe").AddComponent<MatchBallSwipe>();
			new GameObject("KeeperSwipe").AddComponent<MatchKeeperSwipe>();
			Prefabs(new GameObject("PitchRaycastZone").AddComponent<PitchCardController>(), "subCardPrefab");
			new GameObject("ValidPlayZone").AddComponent<Selectable>();
			Prefabs(new GameObject("EffectsController").AddComponent<PitchEffects>(), "subTPEffect");
			var generator = new GameObject("PlayerGenerator").AddComponent<PlayerModelGenerator>();
			Prefabs(generator, "playerModelPrefab");
			Tree(generator.playerModelPrefab, "Rig/Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 Neck/Bip01 R Clavicle/Bip01 R UpperArm/Bip01 R Forearm/Bip01 R Hand/Bip01 R Finger0", "Rig/Body");
			generator.playerModelPrefab.transform.Find("Rig/Body").gameObject.AddComponent<SkinnedMeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = "Kit" };

			// The card hands: both sides' boost-card slots, the ability hand (four slots, the next card) and the sub cards' place.
			foreach (string side in new[] { "HomeMatchSlots/BoostCards/", "AwayBoostCards/Away" })
				foreach (string slot in new[] { "PackSlot1", "PackSlot2", "PackSlot3", "PackSlot4", "NextPackSlot" })
					GameObject.Find("MatchCanvas/" + side + slot);
			for (int i = 0; i < 4; i++) GameObject.Find("MatchCanvas/HomeMatchSlots/PowerCards/Card" + (i + 1)).AddComponent<PowerCardElement>().slotIndex = i;
			Prefabs(GameObject.Find("MatchCanvas/HomeMatchSlots/PowerCards").AddComponent<PowerCardController>(), "powerCardPrefab");
			GameObject.Find("MatchCanvas/HomeMatchSlots/SubCards");

			var se = new GameObject("PitchHolder").AddComponent<SeController>();
			Prefabs(se, "newBallPrefab", "tapPreview", "playerDetailsPrefab", "fingerTrailPrefab", "pitchPrefab", "tackleResolutionBarPrefab",
				"playerPreview", "countDownPopup", "goalPopup", "savedPopup", "missedPopup", "hitPostPopup", "timeoutPopup", "popUpGameText",
				"pitchPoint", "powerupCircle", "powerUpTextPrefab");
			Tree(se.playerDetailsPrefab, "PlayerCircle/FeetCircle", "UsableMarker", "TeamColours/Colour", "TeamColours/Highlight",
				"TeamColours/Shadow", "TeamColours/TeamHighlight", "ClickHitbox", "TargetEffect/TargetEffectSpikes", "TargetEffectDashed",
				"PlayerCircleCanvas/PassTargetEffect");
			se.playerDetailsPrefab.transform.Find("UsableMarker").gameObject.SetActive(false);
			foreach (var button in new System.Type[] { typeof(SubPitchButton), typeof(PlayerPitchButton), typeof(BoxCollider2D) })
				se.playerDetailsPrefab.transform.Find("ClickHitbox").gameObject.AddComponent(button);
			se.playerDetailsPrefab.AddComponent<PlayerDetailsCircleController>();
			Tree(se.tackleResolutionBarPrefab, "Bars/BarsHolder").AddComponent<TackleResolution>();
			Tree(se.playerPreview, "Model", "Line");
			Tree(se.pitchPoint, "Point");
			Tree(se.popUpGameText, "Text", "SubText");
			foreach (Transform text in se.popUpGameText.transform) text.gameObject.AddComponent<Text>();
			foreach (var material in new[] { "homeTeamHighlightMaterial", "awayTeamHighlightMaterial", "yellowTeamHighlightMaterial", "ballYellowMat", "arrowedLineMat" })
				typeof(SeController).GetField(material).SetValue(se, new Material(Shader.Find("Sprites/Default")) { name = material });
		};
	}

	// The children a prefab holds where the code counts them by index: each path's parts, in order,
	// made outside the scene as the prefab is.
	static GameObject Tree(GameObject prefab, params string[] paths)
	{
		foreach (string path in paths)
		{
			Transform t = prefab.transform;
			foreach (string part in path.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in t) if (child.name == part) next = child;
				if (next == null) { next = EngineLoop.Prefab(part).transform; next.SetParent(t, false); }
				t = next;
			}
		}
		return prefab;
	}

	// The prefabs a scene file hands a script: a blank one for each field the code instantiates, named
	// for the field ("field=Name" where the code looks its copies up by another name, "Name(Clone)").
	// A script that the scene already holds (the persisted GameManager) keeps its own.
	static void Prefabs(Component script, params string[] fields)
	{
		foreach (string entry in fields)
		{
			string[] parts = entry.Split('=');
			string name = parts.Length > 1 ? parts[1] : char.ToUpperInvariant(parts[0][0]) + parts[0].Substring(1);
			var field = script.GetType().GetField(parts[0]);
			if ((Object)field.GetValue(script) == null) field.SetValue(script, EngineLoop.Prefab(name));
		}
	}
}
