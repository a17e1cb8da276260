using UnityEngine;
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
			Prefabs(new GameObject("SceneManager").AddComponent<MenuPrefabController>(),
				"packReward", "ballFlying", "cashFlying", "coinsFlying", "ManagerLevelBillboard");
			// The modals open on the overlay canvas, beside their controller.
			Prefabs(GameObject.Find("OverlayCanvas/ModalController").AddComponent<ModalController>(),
				"modalTopPanel", "modalPanel", "settingsModal", "leaderboardModal", "languageModal", "changeNameModal",
				"playerProfileModal", "noCreditsModal", "arenasModal", "achievementsModal", "dataPackList", "dataPackEditor",
				"donationsMessage", "dataPackNoDataPackModal", "rateAppModal", "newOrOldDeviceModal", "linkCodeModal",
				"enterLinkCodeModal", "friendlyModal", "newFeaturesModal", "newPlayersModal", "cdkeyModal", "activityModal",
				"playerRow", "infoRowText", "friendsModal", "genericModal", "buyKitModal", "chooseKitModal",
				"friendliesPickerModal", "playerShopModal", "smallCardTemplate");
			Prefabs(new GameObject("GameManager").AddComponent<GameManager>(),
				"PlayerCard", "TacticPlayerCard", "PlayerCardLarge", "smallCardTemplate", "CashCardTemplate",
				"CreditCardTemplate", "SmallCashCardTemplate", "SmallCreditCardTemplate", "packSummaryElement",
				"helpScreenPrefab=HelpScreen", "playerUpgradeScreen", "managerLevelUpScreen", "loadingActionScreen",
				"endTutorialStageScreen", "endMatchScreen=MatchEndScreen", "endMatchStatsPanel", "PlayerMatchCardTemplate",
				"PowerCardMatchTemplate", "kitBuySlot", "kitPageIcon", "kitPageIconOff", "OpenPackScreenCashOutter",
				"OpenPackScreenCreditOutter", "OpenPackScreenLevelOutter", "openPackScreen", "packSlotLocked",
				"packSlotUnlock", "packSlotCountDown", "packSlotOpen");
		};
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
