/*
 * Turns texture-atlas entries and remote URLs into player sprites, picks player display names,
 * runs the per-frame count-up animations for number text and the loading bar, and drives startup:
 * platform sign-in, a backend sync, and the screen setup after loading. Every sign-in route (Play
 * Games on Android, keychain and prefs on iOS, or direct on other platforms) ends in
 * StartBackendSync. StartBackendSync builds a POST from stored prefs and whichever platform code
 * is set. Its callback stores the returned customer data in PlayerPrefs and continues loading, or
 * wipes prefs and calls RestartApp. AuthenticateUser and RestartApp together bound retries, with
 * an in-memory attempt count and a restart count kept in prefs.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.SocialPlatforms;

using FSG.iOSKeychain;
using SimpleJSON;
using SM.Player.PlayerFunctions;


public partial class GameManager : MonoBehaviour {
	
	/// <summary>
	/// Returns null when the file isn't in the pack; an unknown packName throws from the dictionary
	/// indexer. The atlas info measures y from the top, while Sprite.Create's rect starts at the
	/// bottom-left, so y is flipped: on a 1024-high atlas, y=100 and h=200 give a rect y of
	/// 1024-100-200=724. The pivot is the sprite's bottom-left corner.
	/// </summary>
	public Sprite getSpriteFromDPTexture(string packName, string fileName) {
	
		Sprite sprite = null;
		if (dpTextureCombinedIndexDict[packName].ContainsKey(fileName)) {
			DataPackTextureInfo dataPackInfo = dpTextureCombinedIndexDict[packName][fileName];
			sprite = Sprite.Create(dpTextureCombinedDict[packName], new Rect(dataPackInfo.x, dpTextureCombinedDict[packName].height - dataPackInfo.y - dataPackInfo.h, dataPackInfo.w, dataPackInfo.h), new Vector2(0, 0));
		}

		return sprite;
	}
	
	
	/// <summary>
	/// Checks in order: empty URL, then the cached texture, then the cached sprite, then atlas
	/// lookup or download. Only the first three branches return a texture; in the last, the return
	/// is null and the image reaches go through the atlas sprite or the coroutine. The "-big"
	/// suffix keeps big and small versions of one URL under separate cache keys.
	/// </summary>
	public Texture2D getPlayerImageFromURL(string url, GameObject go = null, bool isActionImg = false, bool isBigImg = false, bool cache = true) {
		string fileName = string.Empty;
		string cacheKey = url;
		
		if (isBigImg) {
			cacheKey += "-big";
		}
		
		// A URL that Uri can't parse, including the empty string, leaves fileName empty. The
		// "Default_Action" and "-action" checks below are then false, and the request takes the
		// coroutine route.
		try	{
			Uri uri = new Uri(url);
			fileName = System.IO.Path.GetFileNameWithoutExtension(uri.AbsolutePath);
		}
		catch {}
		
		Texture2D texture = null;
		Sprite sprite = null;
		
		// With an empty URL, the caller gets a blank 256x256 texture, and go gets the shared
		// no-player sprite, or its action variant. This branch writes only to a SpriteRenderer.
		if (url.Length == 0) {

			texture = new Texture2D(256, 256);
			
			if (go != null) {
				Sprite sprite_final = Sprite.Create (texture, new Rect(new Vector2(0, 0), new Vector2(texture.width, texture.height)), new Vector2(0.5f, 0.5f));
				if (isActionImg) {
					go.GetComponent<SpriteRenderer>().sprite = spriteNoPlayerAction;
				}
				else {
					go.GetComponent<SpriteRenderer>().sprite = spriteNoPlayer;
				}
			}

		}
		else if (PlayerFunctions.playerTextures.ContainsKey(cacheKey)) {
		
			// Each hit wraps the cached texture in a new centre-pivot sprite; the texture itself
			// is shared, not copied.
			texture = PlayerFunctions.playerTextures[cacheKey];
			
			if (go != null) {
				Sprite finalSprite = Sprite.Create (texture, new Rect(new Vector2(0, 0), new Vector2(texture.width, texture.height)), new Vector2(0.5f, 0.5f));
				go.GetComponent<SpriteRenderer>().sprite = finalSprite;
			}
			
		}
		else if (PlayerFunctions.playerSprites.ContainsKey(cacheKey)) {
			
			// For a sprite cut from an atlas, sprite.texture is the whole atlas texture, so
			// callers get the atlas, not just this player's image.
			sprite = PlayerFunctions.playerSprites[cacheKey];
			
			texture = sprite.texture;
			
			if (go != null) {
			
				// Prefers a UI Image when go has one; otherwise it expects a SpriteRenderer.
				if (go.GetComponent<UnityEngine.UI.Image>() != null) {
					go.GetComponent<Image>().sprite = sprite;
				}
				else {
					go.GetComponent<SpriteRenderer>().sprite = sprite;
				}
				
			}
		}
		else {

			// For example, a file name "Default_Action_3" is looked up in the arena-legends-pack
			// atlas, and "x-action" in the gd atlas.
			bool isDefaultAction = fileName.Contains("Default_Action");
			bool isDpPersonaAction = fileName.Contains("-action");

			// Big images always go to the coroutine, even when the name matches an atlas entry,
			// and they pass true for caching whatever cache says.
			if (isBigImg) {
				StartCoroutine(PlayerFunctions.UpdateDPImage(url, go, 0, isBigImg, true));
			}
			else if (isDefaultAction) {
				// A name missing from the pack gives null. Then the renderer is cleared and
				// nothing is cached, so the next call looks it up again.
				sprite = getSpriteFromDPTexture("arena-legends-pack", fileName + ".png");
				if (go != null) {
					go.GetComponent<SpriteRenderer>().sprite = sprite;
				}
				if (cache && sprite != null) {
					PlayerFunctions.playerSprites[cacheKey] = sprite;
				}
			}
			else if (isDpPersonaAction) {
				sprite = getSpriteFromDPTexture("gd", fileName + ".png");
				if (go != null) {
					if (go.GetComponent<UnityEngine.UI.Image>() != null) {
						go.GetComponent<Image>().sprite = sprite;
					}
					else {
						go.GetComponent<SpriteRenderer>().sprite = sprite;
					}
				}
				if (cache && sprite != null) {
					PlayerFunctions.playerSprites[cacheKey] = sprite;
				}
			}
			else {
				// The download and the update of go happen later in PlayerFunctions.UpdateDPImage,
				// so the caller gets null for this URL on this call.
				StartCoroutine(PlayerFunctions.UpdateDPImage(url, go, 0, isBigImg, cache));
			}
		}

		return texture;
		
	}



	/// <summary>
	/// Passes no target object, so only the texture returned by getPlayerImage matters. Both
	/// branches build a centre-pivot sprite, and a null texture is replaced by a blank 256x256
	/// RGB24 one.
	/// </summary>
	public Sprite getPlayerImageSprite(int playerID, bool isAction = false) {

		Texture2D texture = getPlayerImage(playerID, null, isAction);
		Sprite sprite = null;
		
		if (texture != null) {
			sprite = Sprite.Create (texture, new Rect(new Vector2(0, 0), new Vector2(texture.width, texture.height)), new Vector2(0.5f, 0.5f));
		}
		
		else {
			sprite = Sprite.Create (new Texture2D(256,256,TextureFormat.RGB24,false), new Rect(new Vector2(0, 0), new Vector2(256, 256)), new Vector2(0.5f, 0.5f));
		}		
	
		return sprite;
	
	}



	/// <summary>
	/// Returns an empty string when gameData.playerData is empty, although the search runs over
	/// dataPackData. The type code picks the part: with a surname, "" gives the surname, "f" the
	/// forename and "s" the surname. Without one, "" gives the nickname, "f" an empty string and
	/// "s" the nickname.
	/// </summary>
	public string getPlayerName(int playerDataID, string type = "") {
	
		if (gameData.playerData.Length == 0) {
			return string.Empty;
		}
		
		DataPackData dataPack = null;
		
		for (int i=0; i<gameData.dataPackData.Length; i++) {
			if (gameData.dataPackData[i].PlayerDataID == playerDataID)  {
				dataPack = gameData.dataPackData[i];
				break;
			}
		}
		
		string playerName = dataPack.Nickname;
		
		// A null surname and an empty surname both count as having no surname.
		if (dataPack.Surname != string.Empty && dataPack.Surname != null) {
			playerName = dataPack.Surname;
			
			if (type == "f") {
				playerName = dataPack.Forename;
			}
			
			else if (type == "s") {
				playerName = dataPack.Surname;
			}
		}
		else {
			if (type == "f") {
				playerName = String.Empty;
			}
			else if (type == "s") {
				playerName = dataPack.Nickname;
			}
		}
		
		return playerName;
	
	}
	
	
	/// <summary>
	/// Each call shows the coin amount eased from start to end at tAnimationCoins, rounded and
	/// passed to Util.NumberFormatter. t grows by deltaTime/amountStartTimeCoins, so that field is
	/// the duration in seconds: 100→200 over 0.5 s at 60 fps moves about 0.033 per frame, about 30
	/// frames. Mathf.Lerp clamps t, so overshooting 1 still shows exactly 200. The flag clears on
	/// the call after t reaches 1, or at once if the text object is gone.
	/// </summary>
	private void updateIntTextFieldCoins() {
	
		if (amountComponentCoins == null) {
			updateAmountAnimationCoins = false;
			return;
		}
		
		amountComponentCoins.GetComponent<Text>().text = Util.NumberFormatter(Mathf.Round(Mathf.Lerp(amountStartAnimationCoins, amountEndAnimationCoins, tAnimationCoins)));
		
		if (tAnimationCoins < 1f) {
			tAnimationCoins += Time.deltaTime / amountStartTimeCoins;
		}
		else {
			updateAmountAnimationCoins = false;
		}
	
	}
	
	
	/// <summary>
	/// Same count-up as the coin version, but with its own start, end, t and duration fields, so
	/// both can run at once.
	/// </summary>
	private void updateIntTextField() {
	
		if (amountComponent == null) {
			updateAmountAnimation = false;
			return;
		}
		
		amountComponent.GetComponent<Text>().text = Util.NumberFormatter(Mathf.Round(Mathf.Lerp(amountStartAnimation, amountEndAnimation, tAnimation)));
		
		if (tAnimation < 1f) {
			tAnimation += Time.deltaTime / amountStartTime;
		}
		else {
			updateAmountAnimation = false;
		}
	
	}
	
	
	/// <summary>
	/// Runs in two phases. Before the 0.5 s wait it activates the scene, puts the camera rig's y
	/// back to 0, and sets goal-pack and manager-point displays. After the wait it hides the init
	/// screen, turns swipes back on and plays match rewards. Then it picks what to show first.
	/// </summary>
	private IEnumerator hideSplashScreen() {

		GameObject.Find("SceneManager").SetActive(true);

		Vector3 cameraPos = Camera.main.transform.parent.localPosition;
		Camera.main.transform.parent.localPosition = new Vector3(cameraPos.x, 0, cameraPos.z);
		
		int goalPackLevel = gameData.clubData.goalPackLevel;

		setGoalPackProgress(goalPackLevel);

		// Set stuff up
		GameObject topBarLevelPanel = GameObject.Find("OverlayCanvas/TopBar2(Clone)/TopBarLevelPanel");

		if (topBarLevelPanel != null) {
			topBarLevelPanel.GetComponent<ManagerPointsController>().SetManagerPoints(gameData.clubData.level, gameData.clubData.managerPoints);
		}

		// Yield so that things get done after a small gap
		yield return new WaitForSeconds(0.5f);

		GameObject.Find("InitScreen").SetActive(false);
		GameObject.Find("TouchInput").GetComponent<MobileInput>().SetSwipeState(true);
		MatchRewardsAnimation();
		
		// check for serve up moments
		
		if (gameData.mpData.isChallenge) {
			ModalController modals = ModalController.Instance();
			modals.closeAllModals();
			int arenaLevel = Util.GetArenaLevel(gameData.clubData.gamePoints);
			modals.DrawChallangeModalAchievement(true, arenaLevel);
		}
		else if (gameData.mpData.isTournament) {
			GameObject.Find("ScreenScroller").GetComponent<ScreenController>().MoveToScreen(2);
		}
		
		
		// Tutorial No.1 / Initial Pack Setup
		if (gameData.clubData.tutorialWins == 0 && gameData.clubData.tutorialStage == 0) {
			setupInitialPack();
		}
		else if (gameData.clubData.tutorialWins == 0 && gameData.clubData.tutorialStage > 0) {
			PhotonMultiplayer photonMp = GameObject.Find("Multiplayer").GetComponent<PhotonMultiplayer>();
			photonMp.StartTutorialGame(0,0);
		}
		
		// Done Startup!
		else {
		
			// Every modal and invite below is skipped while the club has a tournament ID above 0.
			if (gameData.clubData.tournamentID <= 0) {
			
			if (gameData.clubData.forceTutorial != 1) {
			
				// The info or intro check runs only when the new-players modal wasn't shown, and
				// never right after a match.
				bool usePortraitModal = ModalController.Instance().showNewPlayersModal();
				if (!usePortraitModal) {
			
					if (gameData.infoData.Length > 0 || gameData.claimedDailyLoginToday == 0) {
						if (!matchJustFinished) {
							int lastInfoId = PlayerPrefs.GetInt("ASDFLKJASFD2321-OasfsaINFO13sadf");

							if (gameData.infoData.Length > 0) {

								// Fires when the newest info entry's date differs from the one
								// stored, or the daily login is still unclaimed. The stored date
								// is updated first, so an unclaimed login alone keeps triggering
								// this on every startup.
								if (gameData.infoData[0].InfoDate != PlayerPrefs.GetInt("ASDFLKJASFD2321-OasfsaINFO13sadf", 0) || gameData.claimedDailyLoginToday == 0) {
									
									// Small fix to not show it again
									if (gameData.infoData[0].InfoDate != PlayerPrefs.GetInt("ASDFLKJASFD2321-OasfsaINFO13sadf", 0)) {
										PlayerPrefs.SetInt("ASDFLKJASFD2321-OasfsaINFO13sadf", gameData.infoData[0].InfoDate);
									}

									ModalController modals = ModalController.Instance();
									modals.closeAllModals();
									// The intro modal needs both tutorialWins other than 1 and a
									// nonzero changeNameCounter; otherwise only the modals are
									// closed.
									bool showIntro = (gameData.clubData.tutorialWins != 1 && gameData.clubData.changeNameCounter != 0);
									if (showIntro) {
										modals.ShowIntroModal(Util.IsGameLevelOnePublished());
									}
								}
							}						
						}
					}
				}
				}

				// Checked outside the forceTutorial block, so a pending direct friendly request
				// shows its toast even when the tutorial is forced.
				if (gameData.activeDirectFriendlyRequest != null && gameData.activeDirectFriendlyRequest.customerID > 0) {
					ShowFriendlyInviteToast(gameData.activeDirectFriendlyRequest);
				}
				
			}

		}
	}
	
	

	/// <summary>
	/// loadingInProgress is set even when startVal equals endVal, but then the bar fields keep
	/// their previous values. The bar ends are clamped to totalVals and the text ends are not. For
	/// example, 40→120 of 100 moves the bar from 40 to 100 chunks while the text counts 40%→120%.
	/// </summary>
	public void startProgressBarTransition(int startVal, int endVal, int totalVals, float time) {
		loadingInProgress = true;
		
		if (startVal != endVal) {
			animateTime = time;
			barProgress = 0f;
			barTextStart = startVal;
			barTextEnd = endVal;
			barStart = (startVal > totalVals ? totalVals : startVal);
			barEnd = (endVal > totalVals ? totalVals : endVal);
			barTotal = totalVals;
			barTextAppend = "%";
		}
	}
	
	
	private void moveProgressBar() {
		// Width is the chunk count times progressChunkWidth, eased by barProgress: with 3-pixel
		// chunks, 40→100 grows from 120 to 300 pixels. Height is kept.
		barInner.sizeDelta = new Vector2(Mathf.Lerp(barStart * progressChunkWidth, barEnd * progressChunkWidth, barProgress), barInner.sizeDelta.y);
		barText.text = Mathf.Round(Mathf.Lerp(barTextStart, barTextEnd, barProgress)).ToString() + barTextAppend;
		
		if (barProgress < 1f) {
			barProgress += Time.deltaTime / animateTime;
		}
		else {
			// Set only when the unclamped text end equals the total, such as a transition ending
			// at 100 of 100. The bar stays where it stopped otherwise.
			if (barTotal == barTextEnd) {
				loadingBarFinished = true;
			}
		}
	}
	
		

	public void RestartApp() {
	
		// The counter lives in prefs, so it survives the scene reload, and a sign-in resets it. Up
		// to three reloads in a row are allowed; the fourth call resets it and shows a server error
		// instead of reloading.
		PlayerPrefs.SetInt("ASDFLKJASFD2321-Oasfsad6000DLD1", PlayerPrefs.GetInt("ASDFLKJASFD2321-Oasfsad6000DLD1", 0)+1);
	
		// Before reloading, the match flag and authenticationAttempts are cleared, and the object
		// named GameManager is destroyed, so a fresh sign-in can start after the scene reloads.
		if (PlayerPrefs.GetInt("ASDFLKJASFD2321-Oasfsad6000DLD1", 0) <= 3) {
			Util.DebugLog("###GameManager.RestartApp()");
			matchJustFinished = false;
			authenticationAttempts = 0;
			Destroy(GameObject.Find("GameManager"));
			SceneManager.LoadScene(SceneManager.GetActiveScene().name);
		}
		else {
			PlayerPrefs.SetInt("ASDFLKJASFD2321-Oasfsad6000DLD1", 0);
			ShowToast(Translation.GetText("error-server"), false);
		}
		
	}
	
	
	/// <summary>
	/// On success the local user's ID and name are saved as the platform prefs, and iosCode gets a
	/// new random GUID, so StartBackendSync takes its signed-in route. On failure the sync still
	/// runs, and its route depends only on what prefs and codes already hold. An exception is only
	/// logged, and then no sync starts.
	/// </summary>
	public void IosAuthenticationCallback (bool success) {
		try {
			Util.DebugLog("###iOS() Social Authenticate Success: " + success);

			if (success) {
				string userID = Social.localUser.id;
				string userName = Social.localUser.userName;
				
				// Save Details In Prefs
				PlayerPrefs.SetString("ASDFLKJASFD2321-L03zk", userID);
				PlayerPrefs.SetString("ASDFLKJASFD2321-L04zk", userName);
				
				// Log for Testing
				Util.DebugLog("### Logged In, user's ID is " + userID);
				Util.DebugLog("### Local user's username is " + userName);

				// Dummy value to authenticate
				iosCode = Guid.NewGuid().ToString();
				
				StartBackendSync();

			}
			else {
				Util.DebugLog("### ios guest account StartBackendSync ###");
				StartBackendSync();
			}
		}
		catch (System.Exception ex) {
			Util.DebugLog("###social error has occured for ios###");
			Util.DebugLog(ex.ToString());
		}

	}

	

	public void AuthenticateUser() {

		Util.DebugLog("AuthenticateUser " + Environment.StackTrace);
		// Right after a match nothing happens: no sign-in, no sync and no attempt count.
		if (!matchJustFinished) {
		
			authenticationAttempts++;
			
			// authenticationAttempts counts calls since the last RestartApp. The fourth call
			// restarts instead of signing in, and RestartApp sets attempts back to 0 and adds one
			// to its own restart count.
			if (authenticationAttempts > 3) {
				RestartApp();
			}
			else {
		
				Util.DebugLog("###AuthenticateUser(), authenticating...");
			
				if (!Util.IsRussiaPublished() && Application.platform == RuntimePlatform.Android && PlatformType.Android != PlatformType.Amazon) {	
					Util.DebugLog("###Startup.Start() platform is Android");
					// The coroutine calls StartBackendSync itself on every path, so this branch
					// doesn't call it here.
					StartCoroutine(ActivatePlayGamesPlatformForAndroid());
				}

				else if (Application.platform == RuntimePlatform.IPhonePlayer) {
					Util.DebugLog("###AuthenticateUser platform is iOS");

					// The platform ID is kept in the keychain and in prefs, and each copy restores
					// the other when only one is present. Either case sets iosCode to "true". When
					// neither holds an ID, iosCode is left as it was before the sync.
					string keyChainPlatformID = Keychain.GetValue("ioskeychainplatformid1234");
					string keyChainPlatformName = Keychain.GetValue("ioskeychainplatformname1234");
					
					Util.DebugLog("###AuthenticateUser keyChainPlatformID" + keyChainPlatformID);
					Util.DebugLog("###AuthenticateUser keyChainPlatformName" + keyChainPlatformName);

					if (keyChainPlatformID.Length > 0) {
						Util.DebugLog("###AuthenticateUser found keyChainPlatformID");
						PlayerPrefs.SetString("ASDFLKJASFD2321-L03zk", keyChainPlatformID);
						PlayerPrefs.SetString("ASDFLKJASFD2321-L04zk", keyChainPlatformName);
						Util.DebugLog("###AuthenticateUser set PREFS_LOCAL_PLATFORM_CID");
						Util.DebugLog("###AuthenticateUser set PREFS_LOCAL_PLATFORM_USERNAME");
						iosCode = "true";
					}

					else if (PlayerPrefs.HasKey("ASDFLKJASFD2321-L03zk")) {

						Util.DebugLog("###AuthenticateUser NOT found keyChainPlatformID");
						Util.DebugLog("###AuthenticateUser found Constants.PREFS_LOCAL_PLATFORM_CID" + PlayerPrefs.GetString("ASDFLKJASFD2321-L03zk"));

						Keychain.SetValue("ioskeychainplatformid1234",PlayerPrefs.GetString("ASDFLKJASFD2321-L03zk"));
						Keychain.SetValue("ioskeychainplatformname1234",PlayerPrefs.GetString("ASDFLKJASFD2321-L04zk"));

						iosCode = "true";

					}	

					StartBackendSync();
				}
				
				else {
					Util.DebugLog("###Startup.Start() platform is PC most likely");
					// Other platforms sync at once with whatever codes and prefs are already set.
					StartBackendSync();
				}
			}
			
		}
		else {
			Util.DebugLog("###AuthenticateUser(), not re-authenticating etc, as just finished match.");
		}
		
		Util.DebugLog("###AuthenticateUser() finished###");

	}

	public KongregateManager GetKongregateManager () {
		// Looks the object up by name on every call; no reference is cached.
		return GameObject.Find("PlatformManager").GetComponent<KongregateManager>();
	}
	
	
	
	/// <summary>
	/// androidAuthRetries isn't reset here, so after three runs each call syncs straight away
	/// without a Play Games sign-in. Setup and sign-in errors show a retry info box, codes 590 and
	/// 612, and that path doesn't sync. All the work happens before the first yield; the
	/// Authenticate callback can run after the coroutine has ended.
	/// </summary>
	private IEnumerator ActivatePlayGamesPlatformForAndroid() {

		if (androidAuthRetries < 3) {
			androidAuthRetries++;
		
			try {
		
				// Requests the profile scope and a server auth code; false is passed as
				// RequestServerAuthCode's force-refresh flag.
				PlayGamesClientConfiguration configuration = new PlayGamesClientConfiguration.Builder()
					.AddOauthScope("profile")
					.RequestServerAuthCode(false)
					.Build();
				PlayGamesPlatform.InitializeInstance(configuration);
				PlayGamesPlatform.DebugLogEnabled = true;
				PlayGamesPlatform.Activate();
		
				Util.DebugLog("****** ActivatePlayGamesPlatformForAndroid() - PlayerPrefs.HasKey(Constants.PREFS_SERVER_CID) : " + PlayerPrefs.HasKey("ASDFLKJASFD2321-S01zk").ToString());
				Util.DebugLog("****** ActivatePlayGamesPlatformForAndroid() - PlayGamesPlatform.Instance.localUser.authenticated : " + PlayGamesPlatform.Instance.localUser.authenticated.ToString());
			
			}
			catch (System.Exception) {
				InfoBoxButton[] buttons = new InfoBoxButton[1] {
				new InfoBoxButton(Translation.GetText("error-tryagain"), 1)
				};
				InfoBox.Show(Translation.GetText("error-connection"), "Error Code: 590", buttons, false, true);
			}
			
			
			try {
				// Signs in again even when Play Games already reports the user signed in, if no
				// server auth code has been captured yet.
				if (!PlayGamesPlatform.Instance.localUser.authenticated || string.IsNullOrEmpty(googleServerAuthCode)) {

					Util.DebugLog("****** ActivatePlayGamesPlatformForAndroid() authenticated = false");
					
					PlayGamesPlatform.Instance.Authenticate((bool success) => {
					
						if (success) {
							string userID = Social.localUser.id;
							string userName = Social.localUser.userName;
							
							// Save Details In Prefs
							PlayerPrefs.SetString("ASDFLKJASFD2321-L03zk", userID);
							PlayerPrefs.SetString("ASDFLKJASFD2321-L04zk", userName);
							
							// Log for Testing
							Util.DebugLog("### Logged In, user's ID is " + userID);
							Util.DebugLog("### Local user's username is " + userName);
							
							googleServerAuthCode = PlayGamesPlatform.Instance.GetServerAuthCode();
							
							Util.DebugLog("### ServerAuthCode android auth code is " + googleServerAuthCode);

							// An empty code falls back to the last code saved in prefs, or to a
							// constant literal when none was saved. GetString with a null default
							// returns null only when the key is missing.
							if (string.IsNullOrEmpty(googleServerAuthCode)) {
								if (PlayerPrefs.GetString("ASDFLKJASFD2321-Oasfsad6asdfaaaaaDLD1", null) != null) {
									googleServerAuthCode = PlayerPrefs.GetString("ASDFLKJASFD2321-Oasfsad6asdfaaaaaDLD1");
								}
								else {
									googleServerAuthCode = "alskdfaksldjlk";
								}
									
								StartBackendSync();
							}
							else {
								// A fresh code is saved for that fallback on later launches.
								PlayerPrefs.SetString("ASDFLKJASFD2321-Oasfsad6asdfaaaaaDLD1", googleServerAuthCode);
								StartBackendSync();
							}
							
						}
						else {
							// Looks like we can't connect? Fallback to Guest Mode
							Util.DebugLog("### Failed to login");
							StartBackendSync();
						}

					});
		
				}
				else {

					Util.DebugLog("###ActivatePlayGamesPlatformForAndroid() authenticated = true");
					Util.DebugLog("### ServerAuthCode android auth code is " + googleServerAuthCode);
					
					StartBackendSync();
					
				}
			
			}
			catch (System.Exception) {
				InfoBoxButton[] buttons = new InfoBoxButton[1] {
				new InfoBoxButton(Translation.GetText("error-tryagain"), 1)
				};
				InfoBox.Show(Translation.GetText("error-connection"), "Error Code: 612", buttons, false, true);
			}
		}
		else {
			Util.DebugLog("###Attempted multiple times to get the serverauthcode without success, trying now as guest.");
			// Syncs without a new Google code; a googleServerAuthCode from an earlier run still
			// sends the request down the signed-in route.
			StartBackendSync();
		}
		
		yield return null;
		yield return null;
		
		
	}



	/// <summary>
	/// Builds one of three requests. With a stored session it sends "authenticate". With any
	/// sign-in evidence it sends "getuser" with one platform code. Otherwise it sends "getguest".
	/// Every request carries the application identifier and is answered in
	/// StartBackendSyncCallback. Each call adds a new AjaxRequest component to this GameObject.
	/// </summary>
	public void StartBackendSync() {
		Util.DebugLog("###StartBackendSync() user OS language: " + Application.systemLanguage.ToString());
		AjaxRequest ajax = gameObject.AddComponent<AjaxRequest>();

		Dictionary<string, string> sendData = new Dictionary<string, string>();
		if (PlayerPrefs.HasKey("ASDFLKJASFD2321-O1000zk")) {
			sendData.Add ("platformid", PlayerPrefs.GetString("ASDFLKJASFD2321-L03zk"));
			sendData.Add ("platformuser", PlayerPrefs.GetString("ASDFLKJASFD2321-L04zk"));
			
			sendData.Add ("postaction", "authenticate");
		}
		else{
		
			// && binds tighter than ||, so this means both platform prefs are set, or any platform
			// code is non-null. Missing prefs are sent as the empty strings GetString returns.
			if (PlayerPrefs.HasKey("ASDFLKJASFD2321-L03zk") && PlayerPrefs.HasKey("ASDFLKJASFD2321-L04zk") || googleServerAuthCode != null || iosCode != null || steamCode != null || facebookCode != null || kongregateCode != null || amazonCode != null) {
				Util.DebugLog("###setupBackendAccountForThisDevice() client-side authenticated user.");
				
				// Only the first code present is sent, in the order Google, iOS, Steam, Facebook,
				// Kongregate, Amazon. The Steam branch is chosen by steamId and sends both steamId
				// and steamCode.
				if (googleServerAuthCode != null) {
					Util.DebugLog("###setupBackendAccountForThisDevice() android-client-side authenticated user.");
					sendData.Add ("gauthcode", googleServerAuthCode);
				}
				
				else if (iosCode != null) {
					Util.DebugLog("###setupBackendAccountForThisDevice() ios-client-side found user ID.");
					sendData.Add ("icode", iosCode);
				}
				
				else if (steamId != null) {
					Util.DebugLog("###setupBackendAccountForThisDevice() steam-client-side authenticated user.");
					sendData.Add ("steamId", steamId);
					sendData.Add ("steamCode", steamCode);
				}
				
				else if (facebookCode != null) {
					Util.DebugLog("###setupBackendAccountForThisDevice() facebook-canvas-client-side authenticated user.");
					sendData.Add ("facebookuserid", facebookId);
					sendData.Add ("facebookCode", facebookCode);
				}
				
				else if (kongregateCode != null) {
					Util.DebugLog("###setupBackendAccountForThisDevice() kongregate-client-side authenticated user.");
					sendData.Add ("kongregateCode", kongregateCode);
				}

				else if (amazonCode != null) {
					Util.DebugLog("###setupBackendAccountForThisDevice() amazon-client-side authenticated user.");
					sendData.Add ("amazonCode", amazonCode);
				}
				
				sendData.Add ("postaction", "getuser");
				sendData.Add ("platformid", PlayerPrefs.GetString("ASDFLKJASFD2321-L03zk"));
				sendData.Add ("platformuser", PlayerPrefs.GetString("ASDFLKJASFD2321-L04zk"));
				sendData.Add ("lang", Application.systemLanguage.ToString());
			}
			
			else {
				Util.DebugLog("###setupBackendAccountForThisDevice() GUEST user.");
				
				string tempPlayerID = null;
				// The guest ID is "Guest " plus an upper-case GUID, made once and saved. The
				// device keeps the same guest until prefs are wiped, as StartBackendSyncCallback
				// does when it gets no CustomerData.
				if (PlayerPrefs.HasKey("ASDFLKJASFD2321-O2000zk")) {
					Util.DebugLog("###setupBackendAccountForThisDevice() Found GUEST user Key.");
					tempPlayerID = PlayerPrefs.GetString("ASDFLKJASFD2321-O2000zk");
				}
				else {
					Util.DebugLog("###setupBackendAccountForThisDevice() NOT Found GUEST user Key.");
					tempPlayerID = "Guest " + Guid.NewGuid().ToString().ToUpper();
					PlayerPrefs.SetString("ASDFLKJASFD2321-O2000zk", tempPlayerID);
				}

				if (PlatformType.Android == PlatformType.Amazon) {
					sendData.Add("amazon", "1");
				}

				Util.DebugLog("###setupBackendAccountForThisDevice() guestCode: " +tempPlayerID);
				sendData.Add ("postaction", "getguest");
				sendData.Add ("platformid", tempPlayerID);
				sendData.Add ("lang", Application.systemLanguage.ToString());
			}
		
		}
		
		// Every path adds distinct keys, and Dictionary.Add would throw if a key were added twice.
		sendData.Add ("applicationidentifier", Application.identifier);

		ajax.Post (sendData, new AjaxRequestWWWCallback(StartBackendSyncCallback));

	}



	/// <summary>
	/// Parses the same response as StartBackendSyncCallback and stores the same customer prefs,
	/// plus the SessionID that makes later syncs use "authenticate". Unlike that callback, it
	/// doesn't reset the restart count, load initial data, set analytics IDs, or restart when
	/// CustomerData is missing.
	/// </summary>
	public void SyncCallbackLinkedAccount (UnityWebRequest response) {
		
		Util.DebugLog("###StartBackendSyncCallback response.downloadHandler.text: " + response.downloadHandler.text);
		
		JSONNode vals = JSON.Parse(response.downloadHandler.text);
		
		string socketAddress = vals["SocketAddress"].Value;
		PlayerPrefs.SetString("ASDFLKJASFD2321-S06zkasf22", socketAddress);
		Util.DebugLog("###socketAddress socketAddress: " + PlayerPrefs.GetString("ASDFLKJASFD2321-S06zkasf22"));

		JSONNode customerData = vals["CustomerData"];
		if (customerData != null) {

			Util.DebugLog("###setupBackendAccountForThisDeviceCallback customerData exists");
			Util.DebugLog("###setupBackendAccountForThisDeviceCallback customerData.CustomerID: " + customerData["CustomerID"]);
			Util.DebugLog("###setupBackendAccountForThisDeviceCallback customerData.PlatformUserID: " + customerData["PlatformUserID"]);
			Util.DebugLog("###setupBackendAccountForThisDeviceCallback customerData.PlatformUserName: " + customerData["PlatformUserName"]);
			Util.DebugLog("###setupBackendAccountForThisDeviceCallback customerData.Language: " + customerData["Language"]);
			Util.DebugLog("###setupBackendAccountForThisDeviceCallback customerData.Registered: " + customerData["Registered"]);
			
			PlayerPrefs.SetString("ASDFLKJASFD2321-S01zk", customerData["CustomerID"]);
			PlayerPrefs.SetString("ASDFLKJASFD2321-S03zk", customerData["PlatformUserID"]);
			PlayerPrefs.SetString("ASDFLKJASFD2321-S04zk", customerData["PlatformUserName"]);
			PlayerPrefs.SetString("ASDFLKJASFD2321-S05zk", customerData["Language"]);
			PlayerPrefs.SetString("ASDFLKJASFD2321-S06zk", customerData["Registered"]);
			PlayerPrefs.SetString("234asdf2143sadfb1", customerData["FacebookID"]);

			JSONNode sessionIdNode = vals["SessionID"];
			if (sessionIdNode != null) {
				Util.DebugLog("###setupBackendAccountForThisDeviceCallback SessionID: " + sessionIdNode);
				PlayerPrefs.SetString("ASDFLKJASFD2321-O1000zk", sessionIdNode);
			}
		}
	}

	/// <summary>
	/// The socket address is stored before CustomerData is checked, so it is saved even when the
	/// restart branch follows.
	/// </summary>
	public void StartBackendSyncCallback (UnityWebRequest response) {
	
		Util.DebugLog("###StartBackendSyncCallback response.downloadHandler.text: " + response.downloadHandler.text);
		
		JSONNode vals = JSON.Parse(response.downloadHandler.text);
		
		string socketAddress = vals["SocketAddress"].Value;
		PlayerPrefs.SetString("ASDFLKJASFD2321-S06zkasf22", socketAddress);
		
		Util.DebugLog("###socketAddress socketAddress: " + PlayerPrefs.GetString("ASDFLKJASFD2321-S06zkasf22"));
	
		JSONNode customerData = vals["CustomerData"];
		if (customerData != null) {

				Util.DebugLog("###setupBackendAccountForThisDeviceCallback customerData exists");
				Util.DebugLog("###setupBackendAccountForThisDeviceCallback customerData.CustomerID: " + customerData["CustomerID"]);
				Util.DebugLog("###setupBackendAccountForThisDeviceCallback customerData.PlatformUserID: " + customerData["PlatformUserID"]);
				Util.DebugLog("###setupBackendAccountForThisDeviceCallback customerData.PlatformUserName: " + customerData["PlatformUserName"]);
				Util.DebugLog("###setupBackendAccountForThisDeviceCallback customerData.Language: " + customerData["Language"]);
				Util.DebugLog("###setupBackendAccountForThisDeviceCallback customerData.Registered: " + customerData["Registered"]);
				
				PlayerPrefs.SetString("ASDFLKJASFD2321-S01zk", customerData["CustomerID"]);
				PlayerPrefs.SetString("ASDFLKJASFD2321-S03zk", customerData["PlatformUserID"]);
				PlayerPrefs.SetString("ASDFLKJASFD2321-S04zk", customerData["PlatformUserName"]);
				PlayerPrefs.SetString("ASDFLKJASFD2321-S05zk", customerData["Language"]);
				PlayerPrefs.SetString("ASDFLKJASFD2321-S06zk", customerData["Registered"]);
				PlayerPrefs.SetString("234asdf2143sadfb1", customerData["FacebookID"]);
				// Signed in: a run of restarts has ended.
				PlayerPrefs.SetInt("ASDFLKJASFD2321-Oasfsad6000DLD1", 0);

				// Initial data is requested before the analytics and AppsFlyer user IDs are set to
				// the CustomerID.
				Util.DebugLog("###GetInitialDataNowAuthenticated :: started");
				GetInitialDataNowAuthenticated();
				Util.DebugLog("###GetInitialDataNowAuthenticated :: ended");
				Analytics.SetUserId(customerData["CustomerID"]);
				AppsFlyer.setCustomerUserID (customerData["CustomerID"]);
		} else {
			// Without CustomerData, all prefs are wiped, including the session, platform IDs and
			// the stored guest ID, so the next sync registers as a new guest. RestartApp's counter
			// is kept, so that its limit is reached.
			int restarts = PlayerPrefs.GetInt("ASDFLKJASFD2321-Oasfsad6000DLD1", 0);
			PlayerPrefs.DeleteAll ();
			PlayerPrefs.SetInt("ASDFLKJASFD2321-Oasfsad6000DLD1", restarts);
			RestartApp ();
		}
	}



	// static instance
	public static GameManager Instance() {
		// Returns the static field as it stands, which is null until it is assigned.
		return instance;
	}
	
	
	
	public string getPlatformUserID() {
		return platformID;
	}
	


	
	/// <summary>
	/// On resume it wakes Facebook, finds the socket client again and starts it, passing 5f on
	/// screen 1 and 10f elsewhere, then refreshes clan data. On pause it marks leftApp and sends a
	/// disconnect on the socket reference held at that point.
	/// </summary>
	private void OnApplicationPause(bool pauseStatus)
	{
		if(!pauseStatus) {
			FacebookManager.FacebookActivate();
			socket = GameObject.Find("SocketClient").GetComponent<SocketClient>();
			
			
			ScreenController screenController = GameObject.Find("ScreenScroller").GetComponent<ScreenController>();
			if (screenController != null && screenController.currentScreen == 1) {
				socket.InitialiseSocket(this, clan, 5f);
			}
			else {
				socket.InitialiseSocket(this, clan, 10f);
			}

			
			clan.GetUsersClanData();
		}
		else {
			leftApp = true;
			socket.SendDisconnectionCommand();
		}
	}
	
	

	void OnApplicationQuit() { 
	
		// The disconnect is sent first; cached images are saved only when cacheNeedsSaving is set.
		socket.SendDisconnectionCommand();

		if (cacheNeedsSaving) {
			SaveCachedImages();
		}
	}

	public void ActiveUserCallback (UnityWebRequest response) {
		// Only logs; the response isn't read.
		Util.DebugLog("###GameManager.ActiveUserCallback()");
	}

}
