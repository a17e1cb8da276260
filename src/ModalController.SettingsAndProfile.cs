/*
 * Builds and fills in the data-pack, settings, player-profile and clan-kick modals. Each method
 * opens a prefab through displayModal or a related helper, then finds child objects by name to set
 * translated text and on/off colours and to attach click listeners. The listeners hand the work to
 * other objects such as settings, HelpController, clan and PhotonMultiplayer. Every lookup is by a
 * hard-coded child name, so renaming an object in a prefab breaks the matching Find call. The
 * profile modal is reused if one is already open, and the settings modal reads its toggle states
 * from PlayerPrefs and the current login state.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public partial class ModalController : MonoBehaviour {

      public void ShowDataPackNoDataPackModal()
      {
            // The new modal's vertical offset comes from the settings modal's rect, not its own: a
            // settings rect 1200 units tall puts this modal at local y = 300.
            GameObject modalDatapack = displayModal(dataPackNoDataPackModal, "Data Packs No Pack");
            modalDatapack.transform.localPosition = new Vector3(0, settingsModal.GetComponent<RectTransform>().rect.height / 4, 0);

            // GameObject.Find searches only active scene objects by name, so these lookups need
            // the modal just created above to be active already.
            GameObject datapackChangeModal = GameObject.Find ("DatapackChangeModal");
            GameObject lPackButton = GameObject.Find ("LPackButton");
            Button lPackOpenButton = lPackButton.GetComponent <Button>();
            
            // The open button leads to the data-pack list. The continue button is hidden and the
            // description joins two translated texts with a blank line between them.
            lPackOpenButton.onClick.AddListener (delegate {
                  showDataPackList ();
            });
            lPackOpenButton.transform.Find ("Text").gameObject.GetComponent<Text> ().text = Translation.GetText ("n-dp10");
            GameObject lPackContinueButton = GameObject.Find ("LPackContinueButton");
            lPackContinueButton.SetActive (false);
            GameObject dpDesc = GameObject.Find ("DPDesc");
            Text dpDescText = dpDesc.GetComponent<Text>();
            dpDescText.text = Translation.GetText("j-dpno1")+"\n\n"+Translation.GetText("j-dpno");
            
      }

      public void showDataPackList()
      {
            // Opens the list on layer 1 with an empty title, passing true as the fourth argument,
            // then hands the new modal to DrawDataPackList to fill in.
            GameObject modalDatapack = displayModal(dataPackList, string.Empty,1,true);
            DrawDataPackList(modalDatapack);
      }
      
      public void showDataPackEdit()
      {
            // All other modals are closed first so the editor is the only one open. After it is
            // drawn, the Button on activeModalPanel is set non-interactable, so that panel ignores
            // clicks while the editor is up.
            closeAllModals ();
            GameObject modalDatapack = displayModal(dataPackEditor, string.Empty);
            DrawDataPackEditor(modalDatapack);
            activeModalPanel.GetComponent<Button> ().interactable = false;
      }

      public void destroyDataPackList()
      {
            // Destroys whatever object dpList holds and does not touch the other modals.
            Destroy (dpList);
      }

      /* Main modal handlers */
      public void ShowSettingsModal()
      {
            // Uses a local GameManager found by name, apart from the gm field that
            // ShowPlayerProfileModal assigns.
            GameManager gm = GameObject.Find ("GameManager").GetComponent<GameManager>();
            GameObject modal = displayModal(settingsModal, Translation.GetText("string-settings"));

            Transform bottomPanel = modal.transform.Find("BottomPanel");
            Transform scrollView = bottomPanel.transform.Find ("ScrollView");

            // Button starts
            Transform settingsPanel = scrollView.transform.Find ("SettingsPanel");
            // Each Find is chained straight into GetComponent, so a missing child name throws here
            // before any listener is attached.
            Button languageBtn        = settingsPanel.Find ("LanguageButton").GetComponent<Button> ();
            Button musicBtn           = settingsPanel.Find ("MusicButton").GetComponent<Button> ();
            Button linkBtn            = settingsPanel.Find ("LinkDeviceButton").GetComponent<Button> ();
            Button changeNameBtn      = settingsPanel.Find ("ChangeNameButton").GetComponent<Button> ();
            GameObject playServicesConnectBtnObj = settingsPanel.Find ("PlayServicesConnectButton").gameObject;
            Button playServicesBtn    = playServicesConnectBtnObj.GetComponent<Button> ();
            Button fbBtn              = settingsPanel.Find ("FacebookConnectButton").GetComponent<Button> ();
            Button dpBtn              = settingsPanel.Find ("DataPackButton").GetComponent<Button> ();
            Button helpBtn            = settingsPanel.Find ("HelpButton").GetComponent<Button> ();
            Button sfxBtn             = settingsPanel.Find ("SfxButton").GetComponent<Button> ();

            Button redoTutorialBtn    = settingsPanel.Find ("RedoTutorialButton").GetComponent<Button> ();
            
            Button followFB = settingsPanel.Find ("followFBLink").GetComponent<Button>();
            Button followTwitter = settingsPanel.Find ("followTwiiterLink").GetComponent<Button>();
            Button followInstagram = settingsPanel.Find ("followInstagramLink").GetComponent<Button>();

            // Each social link opens its page through a coroutine started on this controller, and
            // its label is translated.
            followFB.onClick.AddListener (delegate {
                  StartCoroutine(OpenFacebookPage());
            });
            followFB.transform.Find ("FBText").GetComponent<Text> ().text = Translation.GetText ("like-us");

            followTwitter.onClick.AddListener(delegate {
                  StartCoroutine(OpenTwitterPage());
            });
            followTwitter.transform.Find ("TwitterText").GetComponent<Text> ().text = Translation.GetText ("follow-us");
            // The Twitter link is visible only when Util.IsAlleVioPublished holds, and Instagram
            // only when Util.IsFenbeRoPublished holds.
            followTwitter.gameObject.SetActive(Util.IsAlleVioPublished());

            followInstagram.onClick.AddListener(delegate {
                  StartCoroutine(OpenInstagramPage());
            });
            followInstagram.transform.Find("Text").GetComponent<Text> ().text = Translation.GetText ("follow-us");
            followInstagram.gameObject.SetActive(Util.IsFenbeRoPublished());
            
            GameObject cdKeyBtnObj = settingsPanel.Find ("CdkeyButton").gameObject;
            Button cdKeyBtn = cdKeyBtnObj.GetComponent<Button> ();
            cdKeyBtnObj.transform.Find ("CDKeyText").GetComponent<Text> ().text = Translation.GetText ("CodeKey-Modal-Title");
            cdKeyBtnObj.GetComponent<Button>().onClick.AddListener(delegate
                                                                          {
                  showCDKeyModal(modal);
            });

            GameObject creditsBtnObj = settingsPanel.Find ("CreditsBtn").gameObject;
            Button creditsButton = creditsBtnObj.GetComponent<Button>();
            creditsBtnObj.transform.Find ("CreditsText").GetComponent<Text> ().text = Translation.GetText ("shopScreen-credits");
            creditsButton.onClick.AddListener (delegate {
                  settings.ShowCredits ();
            });
            // The credits button uses the opposite test to the Instagram link: it is shown only
            // when Util.IsFenbeRoPublished is false.
            creditsBtnObj.SetActive(!Util.IsFenbeRoPublished());

            GameManager.Instance().UpdateSupportNotificationImage(settingsPanel);

            // These two colours tint each toggle button's SpriteRenderer: green means on or
            // connected, red means off or disconnected.
            Color green = new Color(0.0f, 1.0f, 0.0f); // Green colour for the activated feature.
            Color red = new Color(1.0f, 0.0f, 0.0f); // Red colour for the deactivated feature.

            // Language Settings
            languageBtn.transform.Find ("LanguageText").GetComponent<Text> ().text = Translation.GetText ("settings-language");
            // Shows the stored string under this PlayerPrefs key exactly as saved. The language
            // modal opened by the listener is responsible for changing it.
            languageBtn.transform.Find ("LanguageSetText").GetComponent<Text> ().text = PlayerPrefs.GetString ("ASDFLKJASFD2321-O3000zk");
            languageBtn.onClick.AddListener (delegate {
              showLanguagesModal ();
            });
            
     
            // Music Settings
            string txt_musicEnabled = (PlayerPrefs.GetInt("Music") == 0) ? Translation.GetText("settings-off") : Translation.GetText("settings-on");
            musicBtn.transform.Find("MusicText").GetComponentInChildren<Text>().text = Translation.GetText("settings-music");
            musicBtn.transform.Find("MusicEnabledText").GetComponentInChildren<Text>().text = txt_musicEnabled;
            musicBtn.onClick.AddListener(delegate{
              // The button is passed to settings.MusicEnabled, presumably so it can update the
              // button's own display when toggled.
              settings.MusicEnabled(musicBtn);
            });
            musicBtn.GetComponent<SpriteRenderer>().color = (PlayerPrefs.GetInt("Music") == 0) ? red : green;

            // SFX Settings
            sfxBtn.transform.Find("SfxText").GetComponentInChildren<Text>().text = "SFX";
            // Follows the same rule as music, read from the "Sfx" key, but the title is the fixed
            // text "SFX" rather than a translation.
            sfxBtn.transform.Find("SfxEnabledText").GetComponentInChildren<Text>().text = (PlayerPrefs.GetInt("Sfx") == 0) ? Translation.GetText("settings-off") : Translation.GetText("settings-on");
            sfxBtn.onClick.AddListener(delegate{
              settings.SfxEnabled(sfxBtn);
            });
            sfxBtn.GetComponent<SpriteRenderer>().color = (PlayerPrefs.GetInt("Sfx") == 0) ? red : green;

            linkBtn.transform.Find ("LinkDeviceText").GetComponent<Text> ().text = Translation.GetText ("settings-link-device");
            linkBtn.onClick.AddListener (delegate {
                  ShowOldNewDeviceModal();
            });

            changeNameBtn.GetComponentInChildren<Text> ().text = Translation.GetText ("settings-change-name");
            changeNameBtn.onClick.AddListener (delegate {
                  // The settings modal is passed in, so the change-name modal is tied to it.
                  ShowChangeNameModal(modal);
            });

            dpBtn.onClick.AddListener (delegate {
                  showDataPackList ();
            });
            dpBtn.GetComponentInChildren<Text> ().text = Translation.GetText ("n-dp7");

            helpBtn.onClick.AddListener (delegate {
                  HelpController.Instance ().LoadFAQ ();
            });
            // The help label joins two translations with a slash. Clicking the button loads the
            // FAQ through the HelpController singleton.
            helpBtn.GetComponentInChildren<Text> ().text = Translation.GetText ("settings-help-support") + "/" + Translation.GetText ("faq");

            // On platforms without friends functionality, the Facebook button is hidden instead of
            // being wired up.
            if (gm.PlatformHasFriendsFunctionality) {
                  // Facebook Settings
                  string txt_fbEnabled;
                  // Facebook shows as connected only when the key exists and its stored string
                  // parses to a nonzero long. A stored "0" counts as disconnected, and the string
                  // must be a valid integer for long.Parse to succeed.
                  if (PlayerPrefs.HasKey ("234asdf2143sadfb1") && long.Parse (PlayerPrefs.GetString ("234asdf2143sadfb1")) != 0L) {
                      txt_fbEnabled = Translation.GetText("settings-connected");
                      fbBtn.GetComponent<SpriteRenderer> ().color = green;
                  }
                  else {
                      txt_fbEnabled = Translation.GetText("settings-disconnected");
                      fbBtn.GetComponent<SpriteRenderer> ().color = red;
                  }
                  fbBtn.transform.Find ("FacebookText").GetComponent<Text> ().text = "Facebook";
                  fbBtn.transform.Find ("FacebookConnectedText").GetComponent<Text> ().text = txt_fbEnabled;
                  fbBtn.onClick.AddListener (delegate {
                        // The button is passed along so the toggle can change the button itself,
                        // in the same way as the music and SFX toggles.
                        settings.FacebookConnectToggle (fbBtn);
                  });
            } else {
                  // Disable the Facebook button
                  fbBtn.gameObject.SetActive(false);
            }

            redoTutorialBtn.transform.Find ("RedoTutorialText").GetComponent<Text> ().text = Translation.GetText ("tutorial");
            // Redoing the tutorial is offered only once clubData.tutorialComplete is exactly 1.
            // For any other value the button is hidden. Clicking it starts a tutorial game with
            // both arguments set to 0.
            if (gm.gameData.clubData.tutorialComplete == 1)
            {
                redoTutorialBtn.onClick.AddListener (delegate {
                    GameObject.Find ("Multiplayer").GetComponent<PhotonMultiplayer> ().StartTutorialGame (0, 0);
                });
            } else
            {
                redoTutorialBtn.gameObject.SetActive(false);
            }

            // PlayServices Settings Text
            string txt_connected = Social.localUser.authenticated ? Translation.GetText("settings-connected") : Translation.GetText("settings-disconnected");

            playServicesBtn.transform.Find ("PlayServicesText").GetComponent<Text> ().text = "Google Play";
            playServicesBtn.transform.Find ("PlayServicesConnectedText").GetComponent<Text> ().text = txt_connected;
            playServicesBtn.onClick.AddListener(delegate {
              settings.SocialUserConnectToggle(playServicesBtn);
            });
            playServicesBtn.GetComponent<SpriteRenderer>().color = (Social.localUser.authenticated) ? green : red;
      }

      public void ShowPlayerProfileModal(bool opponentViewed)
      {
          // Assigns the gm field rather than a local, so other members of this class see the same
          // GameManager afterwards.
          gm = GameObject.Find ("GameManager").GetComponent<GameManager>();

          GameObject modal;
          // Each set of data comes from the viewed-profile fields when opponentViewed is true and
          // from the player's own fields otherwise. The friends list is always the player's own.
          ClubData viewClub = (opponentViewed) ? gm.gameData.viewedProfileClubData : gm.gameData.clubData;
          PlayerData[] viewPlayer = (opponentViewed) ? gm.gameData.viewedProfileplayerData : gm.gameData.playerData;
          TacticsData viewTactics = (opponentViewed) ? gm.gameData.viewedProfileTacticsData : gm.gameData.tacticsData;
          FriendData[] friends = gm.gameData.friendsList;
          int[] managerLevelUnlocksToCheck = (opponentViewed) ? gm.gameData.viewedManagerLevelUnlocksData : gm.gameData.managerLevelUnlocksData;

          // Layer 2 is asked for an opponent's profile and layer 1 for the player's own.
          int modalLayer = (opponentViewed) ? 2 : 1;

          // If a profile modal clone is already open it is reused and redrawn, not stacked. Only a
          // fresh modal gets the title and the layer chosen above.
          if (getOpenModal ("PlayerProfileModal(Clone)") == null) {
                modal = displayModal (playerProfileModal, Translation.GetText ("club-profile"), modalLayer, true);
          } else {
                modal = getOpenModal ("PlayerProfileModal(Clone)");
          }

          GameObject bottomPanel = modal.transform.Find ("BottomPanel/ScrollView").gameObject;

          // Half the scroll view's height goes to GetModalContents: a sizeDelta.y of 800 passes
          // 400.
          float height = bottomPanel.GetComponent<RectTransform> ().sizeDelta.y / 2;
          GameObject modalContent = modalContentManager.GetModalContents (0, height);

          // The scroll area is set up in a coroutine, so it may finish after this method has
          // returned and after the drawing calls below.
          StartCoroutine (SetupModalScrollArea (modalContent, bottomPanel, 0));
          bottomPanel.SetActive (true);

          GameObject loadingPanel = modal.transform.Find ("BottomPanel/LoadingPanel").gameObject;

          Transform profilePanel = bottomPanel.transform.Find ("PlayerProfilePanel");

          // Text and lineup are drawn into both the pooled content and the profile panel, using
          // whichever data was chosen above.
          DrawAllPlayerProfileText(modalContent.transform, profilePanel.transform, viewClub, viewPlayer, managerLevelUnlocksToCheck);

          DrawPlayerProfileLineup(
              modalContent.transform,
              profilePanel.transform,
              viewPlayer,
              viewTactics
          );

          // The loading panel is hidden only after both drawing calls return.
          loadingPanel.SetActive (false);

      }

      public void KickClanMember(int customerID, string clubName)
      {
            string kickText = Translation.GetText("clan-kick-dialog");
            // The translated dialog text must contain the literal "{Name}", which is replaced by
            // the club name. Every occurrence is replaced.
            kickText = kickText.Replace("{Name}", clubName);

            // Confirming kicks the member through clan and then closes every modal, including this
            // dialog. Choosing "no" does nothing here.
            UnityAction confirmAction = delegate { clan.KickClanMember(customerID, clubName); closeAllModals();};

            ShowGenericModal(kickText, confirmAction, Translation.GetText("string-yes"), Translation.GetText("string-no"));
      }
}
