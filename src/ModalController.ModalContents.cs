/*
 * Fills in and wires up the modals that this partial class opens. Each Show/show/Draw method opens
 * a prefab through displayModal or displayRateModal, writes texts from Translation and
 * GameManager.instance.gameData, and adds button listeners. Buttons that talk to the server add an
 * AjaxRequest component to this GameObject and post a form whose "postaction" names the request.
 * The reply callback then copies the server's values into GameManager and closes the modal, or
 * shows an error toast. Several methods rename a modal or a child so that GameManager callbacks
 * can later find it by name or path. Fields such as leaderboardData, currentlyVisibleCamera and
 * the slot pack timer fields are shared with the rest of the class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using SimpleJSON;

public partial class ModalController : MonoBehaviour
{
    // Reply of "leaderboarddata": {"players":[{"name":..,"value":..}],"clubs":[..],"replays":[{"name":..,"value":..,"arena":..}]}
    [Serializable]
    private class LeaderboardReply
    {
        /// <summary>
        /// JsonUtility fills only public fields of a [Serializable] class, by exact name, so these
        /// three names must match the keys of the reply.
        /// </summary>
        public LeaderboardEntry[] players = new LeaderboardEntry[0];
        public LeaderboardEntry[] clubs = new LeaderboardEntry[0];
        public LeaderboardEntry[] replays = new LeaderboardEntry[0];
    }

    /// <summary>
    /// The value text is shown exactly as the server sends it; arena is read only when the replays
    /// tab filters its rows.
    /// </summary>
    [Serializable]
    private class LeaderboardEntry
    {
        public string name;
        public string value;
        public int arena;
    }

    /// <summary>
    /// Deactivates every modal in modalStack but leaves them in the stack.
    /// </summary>
    private void HideAllModals()
    {
        foreach (GameObject modal in modalStack)
        {
            modal.SetActive(false);
        }
    }

    /// <summary>
    /// currentlyVisibleCamera is the scroll content that SetupModalScrollArea last set; before that
    /// it is null, and the call does nothing.
    /// </summary>
    private void SetActiveCurrentModalCamera(bool active)
    {
        if (currentlyVisibleCamera != null)
        {
            currentlyVisibleCamera.SetActive(active);
        }
    }

    // The requester closed the friendly modal before the friend joined: the server tells the friend.
    private void CancelDirectFriendlyGame()
    {
        GameManager gm = GameManager.instance;
        // A friendlyRequestedCid above zero marks a pending direct friendly request; at zero or
        // below, nothing is sent.
        if (gm.friendlyRequestedCid > 0)
        {
            AjaxRequest ajax = gameObject.AddComponent<AjaxRequest>();
            var formData = new Dictionary<string, string>();
            formData.Add("postaction", "cancelDirectFriendly");
            formData.Add("requestedCid", gm.friendlyRequestedCid.ToString());
            // The reply is not read; the request is sent and left to finish on its own.
            ajax.Post(formData, response => { });
            // The id is cleared as soon as the request is posted, not in the reply callback, so a
            // second call sends nothing.
            gm.friendlyRequestedCid = 0;
        }
    }

    /// <summary>
    /// Parses leaderboardData again on each call and rebuilds the rows for one tab; arenaLevel
    /// matters only on the replays tab.
    /// </summary>
    private void ShowLeaderboardPanel(int panel, int arenaLevel = 1)
    {
        GameObject modal = getOpenModal("LeaderboardModal");
        // The reply can arrive after the modal closed, or a tab can be tapped before it arrives.
        if (modal == null || leaderboardData == null)
        {
            return;
        }

        LeaderboardReply reply = JsonUtility.FromJson<LeaderboardReply>(leaderboardData);
        // Any panel value other than the clubs or replays constants falls back to the players
        // list.
        LeaderboardEntry[] entries = panel == LEADERBOARD_CLUBS_PANEL ? reply.clubs : panel == LEADERBOARD_REPLAYS_PANEL ? reply.replays : reply.players;

        Transform list = modal.transform.Find("BottomPanel/ScrollView/LeaderboardPanel");
        // Destroy takes effect at the end of the frame, so removing rows inside this loop does not
        // upset the enumeration of the list's children.
        foreach (Transform oldRow in list)
        {
            Destroy(oldRow.gameObject);
        }
        // position counts only the rows actually added, so rows filtered out leave no gap in the
        // numbering. For example, replays in arenas 2, 1, 1 with arenaLevel 1 are numbered 1 and
        // 2.
        int position = 0;
        foreach (LeaderboardEntry entry in entries)
        {
            if (panel == LEADERBOARD_REPLAYS_PANEL && entry.arena != arenaLevel)
            {
                continue;
            }
            position++;
            GameObject row = Instantiate(playerRow, list, false);
            row.name = "LeaderboardRow" + position;
            row.transform.Find("Position").GetComponent<Text>().text = position.ToString();
            row.transform.Find("Name").GetComponent<Text>().text = entry.name;
            row.transform.Find("Value").GetComponent<Text>().text = entry.value;
        }

        // The loading panel stays up until the rows have been built from a reply.
        modal.transform.Find("BottomPanel/LoadingPanel").gameObject.SetActive(false);
        Transform replayButtonsPanel = modal.transform.Find("ReplayButtonPanel");
        // The arena buttons show only on the replays tab, but their arena text is updated on every
        // tab.
        replayButtonsPanel.gameObject.SetActive(panel == LEADERBOARD_REPLAYS_PANEL);
        replayButtonsPanel.Find("ArenaText").GetComponent<Text>().text = Util.GetArenaName(arenaLevel);
    }

    /// <summary>
    /// This and the two methods after it are iterators, so their body runs only when enumerated,
    /// for example through StartCoroutine. The link opens on the first step, and yield break ends
    /// the coroutine at once.
    /// </summary>
    private IEnumerator OpenFacebookPage()
    {
        Application.OpenURL("https://studio.example/facebook");
        yield break;
    }

    private IEnumerator OpenTwitterPage()
    {
        Application.OpenURL("https://studio.example/twitter");
        yield break;
    }

    private IEnumerator OpenInstagramPage()
    {
        Application.OpenURL("https://studio.example/instagram");
        yield break;
    }

    // settingsModalInstance: the settings modal stays open underneath.
    private void showCDKeyModal(GameObject settingsModalInstance)
    {
        // settingsModalInstance is not read here. The code modal opens on top of the modal stack.
        GameManager gm = GameManager.instance;
        GameObject modal = displayModal(cdkeyModal, Translation.GetText("CodeKey-Modal-Title"));
        InputField codeInput = modal.transform.Find("BottomPanel/InputField").GetComponent<InputField>();
        Button redeemButton = modal.transform.Find("BottomPanel/RedeemButton").GetComponent<Button>();
        redeemButton.transform.Find("Text").GetComponent<Text>().text = Translation.GetText("string-continue");
        // Every tap posts the current text of the input field as the code.
        redeemButton.onClick.AddListener(delegate
        {
            AjaxRequest ajax = gameObject.AddComponent<AjaxRequest>();
            var formData = new Dictionary<string, string>();
            formData.Add("postaction", "cdkey");
            formData.Add("cdkey", codeInput.text);
            ajax.Post(formData, response =>
            {
                GameData reply = JsonUtility.FromJson<GameData>(response.downloadHandler.text);
                // A success above zero means the server accepted the code. The club's credits then
                // come from the server's reply, not from a local sum.
                if (reply.success > 0)
                {
                    gm.UpdateCredits(reply.clubData.credits);
                    closeModal();
                }
                else
                {
                    // On a refused code the modal stays open, so the player can correct the code
                    // and tap again.
                    gm.ShowToast(Translation.GetText("error-error"), true);
                }
            });
        });
    }

    private void showLanguagesModal()
    {
        // One button is created at runtime for each SystemLanguage enum name.
        GameObject modal = displayModal(languageModal, Translation.GetText("settings-language"));
        Transform languagesPanel = modal.transform.Find("BottomPanel/ScrollView/LanguagesPanel");
        foreach (string language in Enum.GetNames(typeof(SystemLanguage)))
        {
            // The GameObject and its Text both carry the language name, and there is no prefab.
            GameObject languageBtn = new GameObject(language);
            languageBtn.transform.SetParent(languagesPanel, false);
            languageBtn.AddComponent<Text>().text = language;
            // Since C# 5 the foreach variable is fresh on each pass, so each listener keeps its
            // own language.
            languageBtn.AddComponent<Button>().onClick.AddListener(delegate
            {
                // The chosen language name is stored in PlayerPrefs under this key.
                PlayerPrefs.SetString("ASDFLKJASFD2321-O3000zk", language);
                // GameObject.Find returns only active objects, so the settings label named
                // "LanguageSetText" must be active when a language is tapped.
                GameObject.Find("LanguageSetText").GetComponent<Text>().text = language;
                closeModal();
            });
        }
    }

    // Old device: shows a link code. New device: the code entered takes over that account, then the app restarts.
    private void ShowOldNewDeviceModal()
    {
        // The same title is reused for the choice modal and for both follow-up modals.
        GameManager gm = GameManager.instance;
        string title = Translation.GetText("settings-link-device");
        GameObject modal = displayModal(newOrOldDeviceModal, title);

        Button oldDeviceBtn = modal.transform.Find("BottomPanel/OldDeviceButton").GetComponent<Button>();
        oldDeviceBtn.transform.Find("Text").GetComponent<Text>().text = Translation.GetText("link-old-device");
        // Old device: the server hands out a code, and a second modal opens over the choice modal
        // to show it.
        oldDeviceBtn.onClick.AddListener(delegate
        {
            AjaxRequest ajax = gameObject.AddComponent<AjaxRequest>();
            var formData = new Dictionary<string, string>();
            formData.Add("postaction", "getlinkcode");
            ajax.Post(formData, response =>
            {
                GameObject codeModal = displayModal(linkCodeModal, title);
                codeModal.transform.Find("BottomPanel/CodeText").GetComponent<Text>().text = JSON.Parse(response.downloadHandler.text)["LinkCode"].Value;
            });
        });

        Button newDeviceBtn = modal.transform.Find("BottomPanel/NewDeviceButton").GetComponent<Button>();
        newDeviceBtn.transform.Find("Text").GetComponent<Text>().text = Translation.GetText("link-new-device");
        // New device: opens the entry modal, whose button posts the typed code.
        newDeviceBtn.onClick.AddListener(delegate
        {
            GameObject enterModal = displayModal(enterLinkCodeModal, title);
            InputField codeInput = enterModal.transform.Find("BottomPanel/InputField").GetComponent<InputField>();
            Button linkBtn = enterModal.transform.Find("BottomPanel/LinkButton").GetComponent<Button>();
            linkBtn.transform.Find("Text").GetComponent<Text>().text = Translation.GetText("string-continue");
            linkBtn.onClick.AddListener(delegate
            {
                AjaxRequest ajax = gameObject.AddComponent<AjaxRequest>();
                var formData = new Dictionary<string, string>();
                formData.Add("postaction", "linkdevice");
                formData.Add("linkcode", codeInput.text);
                ajax.Post(formData, response =>
                {
                    // The SimpleJSON comparison with null is how a reply without a CustomerData
                    // key is treated as a failed link.
                    if (JSON.Parse(response.downloadHandler.text)["CustomerData"] != null)
                    {
                        // The linked account's reply goes to SyncCallbackLinkedAccount first, and
                        // only then does RestartApp run.
                        gm.SyncCallbackLinkedAccount(response);
                        gm.RestartApp();
                    }
                    else
                    {
                        gm.ShowToast(Translation.GetText("error-error"), true);
                    }
                });
            });
        });
    }

    // Accepts null (first rename after the tutorial). closeModal refuses to close this modal in the
    // tutorial until the server has raised changeNameCounter.
    public void ShowChangeNameModal(GameObject settingsModalInstance)
    {
        // settingsModalInstance is not read by this method.
        GameManager gm = GameManager.instance;
        GameObject modal = displayModal(changeNameModal, Translation.GetText("settings-change-name"));
        InputField nameInput = modal.transform.Find("BottomPanel/InputField").GetComponent<InputField>();
        // The input starts with the current club name, so the player edits it rather than retyping
        // it.
        nameInput.text = gm.gameData.clubData.clubName;
        Button okButton = modal.transform.Find("BottomPanel/OkButton").GetComponent<Button>();
        okButton.transform.Find("Text").GetComponent<Text>().text = Translation.GetText("string-continue");
        okButton.onClick.AddListener(delegate
        {
            AjaxRequest ajax = gameObject.AddComponent<AjaxRequest>();
            var formData = new Dictionary<string, string>();
            formData.Add("postaction", "changename");
            formData.Add("name", nameInput.text);
            ajax.Post(formData, response =>
            {
                GameData reply = JsonUtility.FromJson<GameData>(response.downloadHandler.text);
                if (reply.success > 0)
                {
                    // The name and counter come from the reply, not from the input, so the client
                    // keeps whatever the server stored.
                    gm.gameData.clubData.clubName = reply.clubData.clubName;
                    gm.gameData.clubData.changeNameCounter = reply.clubData.changeNameCounter;
                    // The main screen's name label is found by its full path and updated at once.
                    GameObject.Find("GameCanvas/ScreenScroller/MainScreen/MainContents/UserInfo/Info/Name").GetComponent<Text>().text = reply.clubData.clubName;
                    closeModal();
                }
                else
                {
                    // Every refusal is shown as a banned-word toast, whatever the server's reason.
                    gm.ShowBannedWordToast(true);
                }
            });
        });
    }

    // The contents are copied from ModalContents into the modal's scroll view, so they close with the modal.
    private IEnumerator SetupModalScrollArea(GameObject content, GameObject scrollView, int contentsIndex)
    {
        // From here on, SetActiveCurrentModalCamera shows and hides this content.
        currentlyVisibleCamera = content;
        // worldPositionStays is false, so the content keeps its local layout values under the
        // scroll view.
        content.transform.SetParent(scrollView.transform, false);
        yield return null; // the modal lays itself out in its first frame
        RectTransform contentRect = content.GetComponent<RectTransform>();
        // Only the width changes: the content takes the scroll view's width and keeps its own
        // height. For example, a 900-wide scroll view and 400×2000 content give 900×2000.
        contentRect.sizeDelta = new Vector2(scrollView.GetComponent<RectTransform>().sizeDelta.x, contentRect.sizeDelta.y);
    }

    /// <summary>
    /// Writes the club's stats into named texts under content. The arena is worked out from
    /// gamePoints through GetArenaLevel and then named, and the player count is the length of the
    /// players array.
    /// </summary>
    private void DrawAllPlayerProfileText(Transform content, Transform profilePanel, ClubData club, PlayerData[] players, int[] managerLevelUnlocks)
    {
        content.Find("ClubName").GetComponent<Text>().text = club.clubName;
        content.Find("Trophies").GetComponent<Text>().text = Util.NumberFormatter(club.gamePoints);
        content.Find("ArenaName").GetComponent<Text>().text = Util.GetArenaName(Util.GetArenaLevel(club.gamePoints));
        content.Find("ManagerLevel").GetComponent<Text>().text = club.level.ToString();
        content.Find("MatchesPlayed").GetComponent<Text>().text = club.matchesPlayed.ToString();
        content.Find("Wins").GetComponent<Text>().text = club.wins.ToString();
        content.Find("Players").GetComponent<Text>().text = players.Length.ToString();
    }

    // tactics.lineup holds playerDataIDs; the index is the pitch slot ("playerbox" + index).
    private void DrawPlayerProfileLineup(Transform content, Transform profilePanel, PlayerData[] players, TacticsData tactics)
    {
        // Lineup needs a "playerbox<i>" child for each index of tactics.lineup.
        GameManager gm = GameManager.instance;
        Transform lineup = content.Find("Lineup");
        for (int i = 0; i < tactics.lineup.Length; i++)
        {
            // Array.Find returns null when no player has this ID, and the slot is then hidden
            // instead of filled.
            PlayerData player = Array.Find(players, p => p.playerDataID == tactics.lineup[i]);
            Transform slot = lineup.Find("playerbox" + i);
            slot.gameObject.SetActive(player != null);
            if (player != null)
            {
                // The name comes from GameManager by ID, not from a field of PlayerData.
                slot.Find("Name").GetComponent<Text>().text = gm.getPlayerName(player.playerDataID);
                slot.Find("Level").GetComponent<Text>().text = player.level.ToString();
            }
        }
    }

    public void ShowGenericModal(string message, UnityAction onYes, string yesText, string noText)
    {
        // The generic modal has an empty title; the message goes in the body text.
        GameObject modal = displayModal(genericModal, string.Empty);
        Transform bottomPanel = modal.transform.Find("BottomPanel");
        bottomPanel.Find("Text").GetComponent<Text>().text = message;
        Button yesButton = bottomPanel.Find("YesButton").GetComponent<Button>();
        yesButton.transform.Find("Text").GetComponent<Text>().text = yesText;
        // The modal is closed first, and onYes runs after that.
        yesButton.onClick.AddListener(delegate { closeModal(); onYes(); });
        Button noButton = bottomPanel.Find("NoButton").GetComponent<Button>();
        noButton.transform.Find("Text").GetComponent<Text>().text = noText;
        // No only closes the modal and runs no callback.
        noButton.onClick.AddListener(closeModal);
    }

    // Builds what AchievementClaimedCallback (GameManager) looks up: "OverlayCanvas/ModalPanel(Clone)/AchievementsModal/
    // BottomPanel/AcievementScrollView/ModalHitboxes/HitboxRow<type>" and "AchievementsRows(Clone)/VisualRow<type>".
    public void DrawChallangeModalAchievement(bool showChallenges, int arena)
    {
        GameManager gm = GameManager.instance;
        // challengeArena keeps the arena for later use by the rest of the class.
        challengeArena = arena;
        GameObject modal = displayModal(achievementsModal, Translation.GetText("achievements"));
        // The modal and the rows are renamed to the names in the lookup path above.
        modal.name = "AchievementsModal";

        GameObject scrollView = modal.transform.Find("BottomPanel/AcievementScrollView").gameObject;
        Transform hitboxes = scrollView.transform.Find("ModalHitboxes");
        // Contents block 1 is fetched with half the scroll view's height passed along.
        GameObject rows = modalContentManager.GetModalContents(1, scrollView.GetComponent<RectTransform>().sizeDelta.y / 2);
        rows.name = "AchievementsRows(Clone)";
        // The coroutine reparents the rows into the scroll view now and sets their width one frame
        // later.
        StartCoroutine(SetupModalScrollArea(rows, scrollView, 1));

        // Builds the local achievement states from the server list. achievementType is cast to the
        // enum, and Convert.ToBoolean turns achieved and claimed into true for any non-zero value.
        Achievements achievements = new Achievements();
        foreach (ServerAchievement serverAchievement in gm.gameData.achievementsData)
        {
            achievements.SetAchieved((Achievement.type)serverAchievement.achievementType, Convert.ToBoolean(serverAchievement.achieved));
            achievements.SetClaimed((Achievement.type)serverAchievement.achievementType, Convert.ToBoolean(serverAchievement.claimed));
        }

        // Each tier chain shows one row: its first unclaimed tier, or its last tier once all are claimed.
        bool chainClaimed = true;
        // This relies on achievements.List giving each chain's tiers in a row, starting with
        // ParentOrder 1.
        foreach (var achPair in achievements.List)
        {
            Achievement achievement = achPair.Value;
            int achNum = (int)achievement.AchievementType;
            // The start of a chain resets the flag that says all earlier tiers of the chain are
            // claimed.
            if (achievement.ParentOrder == 1)
            {
                chainClaimed = true;
            }
            // For example, in a chain of 3 where only tier 1 is claimed, tier 1 is hidden
            // (claimed, not last), tier 2 is shown, and tier 3 is hidden because tier 2 is
            // unclaimed. Once all three are claimed, only tier 3 passes.
            bool show = chainClaimed && (!achievement.Claimed || achievement.ParentOrder == achievement.ChildrenNumber);
            // The flag is updated after show is worked out, so it speaks for the tiers before the
            // next one.
            chainClaimed = chainClaimed && achievement.Claimed;

            Transform visualRow = rows.transform.Find("VisualRow" + achNum);
            GameObject hitboxRow = hitboxes.Find("HitboxRow" + achNum).gameObject;
            visualRow.gameObject.SetActive(show);
            hitboxRow.SetActive(show);
            visualRow.Find("Title").GetComponent<Text>().text = Achievement.GetAchievementName(achievement.AchievementType);

            // Stars as AchievementClaimedCallback sets them: a single achievement uses the middle star.
            int tier = achievement.ChildrenNumber == 1 ? 2 : achievement.ParentOrder;
            // Tier 2 of 3, unclaimed: star 1 gold, stars 2 and 3 white. A single claimed
            // achievement: star 2 gold, stars 1 and 3 hidden. A single unclaimed one: only a white
            // star 2.
            for (int star = 1; star <= 3; star++)
            {
                bool gold = (star < tier && achievement.ChildrenNumber > 1) || (star == tier && achievement.Claimed);
                visualRow.Find("StarGold" + star).gameObject.SetActive(gold);
                visualRow.Find("StarWhite" + star).gameObject.SetActive(!gold && (achievement.ChildrenNumber > 1 || star == 2));
            }

            // Claimable means achieved but not yet claimed, and it drives both green buttons.
            bool claimable = achievement.Achieved && !achievement.Claimed;
            Transform rewardsPanel = visualRow.Find("RewardsPanel");
            rewardsPanel.Find("CreditsTextToast").GetComponent<Text>().text = "+" + achievement.CreditsReward.ToString();
            rewardsPanel.Find("LevelTextToast").GetComponent<Text>().text = "+" + achievement.ManagerPointsReward.ToString();
            rewardsPanel.Find("GreenButton").gameObject.SetActive(claimable);
            rewardsPanel.Find("tick").gameObject.SetActive(achievement.Claimed);

            // The click listener goes on the hitbox row's button; the visual row's GreenButton
            // only has its visibility set.
            GameObject greenButton = hitboxRow.transform.Find("GreenButton").gameObject;
            greenButton.SetActive(claimable);
            // achievement is declared inside the loop, so each listener claims its own
            // achievement.
            greenButton.GetComponent<Button>().onClick.AddListener(delegate { gm.AchievementClaimed(greenButton, achievement); });
        }

        Transform challengesPanel = modal.transform.Find("BottomPanel/ChallengesPanel");
        challengesPanel.Find("ArenaText").GetComponent<Text>().text = Util.GetArenaName(arena);
        // The achievements scroll view, its rows and the challenges panel are toggled together, so
        // exactly one tab's content is visible.
        UnityAction<int> showPanel = panel =>
        {
            scrollView.SetActive(panel == Achievement_Panel);
            rows.SetActive(panel == Achievement_Panel);
            challengesPanel.gameObject.SetActive(panel == Challenges_Panel);
        };
        Button achievementsTab = modal.transform.Find("TabsPanel/AchievementsButton").GetComponent<Button>();
        achievementsTab.transform.Find("Text").GetComponent<Text>().text = Translation.GetText("achievements");
        achievementsTab.onClick.AddListener(delegate { showPanel(Achievement_Panel); });
        Button challengesTab = modal.transform.Find("TabsPanel/ChallengesButton").GetComponent<Button>();
        challengesTab.transform.Find("Text").GetComponent<Text>().text = Translation.GetText("match-challenge");
        challengesTab.onClick.AddListener(delegate { showPanel(Challenges_Panel); });
        // The tab that opens first follows showChallenges.
        showPanel(showChallenges ? Challenges_Panel : Achievement_Panel);
    }

    // Shown when squad players still carry the new-player flag; returns whether it was shown.
    public bool showNewPlayersModal()
    {
        GameManager gm = GameManager.instance;
        List<string> names = new List<string>();
        foreach (PlayerData player in gm.gameData.playerData)
        {
            // Only a flag of exactly 1 counts as new.
            if (player.newPlayer == 1)
            {
                names.Add(gm.getPlayerName(player.playerDataID));
            }
        }
        // With no new players no modal opens, and the caller is told so.
        if (names.Count == 0)
        {
            return false;
        }
        GameObject modal = displayModal(newPlayersModal, Translation.GetText("new-card"));
        // One name per line.
        modal.transform.Find("BottomPanel/Text").GetComponent<Text>().text = string.Join("\n", names.ToArray());
        return true;
    }

    // showNewFeatures: the new-features pages; otherwise the news list (one row per infoData item).
    public void ShowIntroModal(bool showNewFeatures)
    {
        if (showNewFeatures)
        {
            // The instance is kept in a field so later code can reach the open pages modal.
            newFeaturesModalInstance = displayModal(newFeaturesModal, Translation.GetText("string-new"));
            maxFeaturePages = NEW_FEATURES_MAX_PAGES;
            newFeaturesPage = 1;
            Text pageText = newFeaturesModalInstance.transform.Find("BottomPanel/Text").GetComponent<Text>();
            pageText.text = Translation.GetText("new-feature-1");
            // Each tap moves forward a page and closes past the last one. With a maximum of 3, the
            // taps show pages 2 and 3, and the third tap closes the modal.
            newFeaturesModalInstance.transform.Find("BottomPanel/NextButton").GetComponent<Button>().onClick.AddListener(delegate
            {
                if (++newFeaturesPage > maxFeaturePages)
                {
                    closeModal();
                }
                else
                {
                    pageText.text = Translation.GetText("new-feature-" + newFeaturesPage);
                }
            });
            // The news list below is not built in new-features mode.
            return;
        }

        InfoData[] infoData = GameManager.instance.gameData.infoData;
        GameObject modal = displayModal(activityModal, Translation.GetText("welcome"));
        Transform newsPanel = modal.transform.Find("BottomPanel/ScrollView/NewsPanel");
        // The news counters are reset to the new list's size and its first article.
        currentMaxInfoPanels = infoData.Length;
        currentNewsArticle = 0;
        foreach (InfoData info in infoData)
        {
            GameObject row = Instantiate(infoRowText, newsPanel, false);
            // InfoDate is read as Unix seconds and shown as a UTC date, so 0 shows as 1970-01-01.
            row.name = "InfoRow" + info.InfoDate;
            row.transform.Find("Text").GetComponent<Text>().text =
                DateTimeOffset.FromUnixTimeSeconds(info.InfoDate).UtcDateTime.ToString("yyyy-MM-dd");
        }
    }

    public void ShowArenasModal(int arenaLevel)
    {
        GameObject modal = displayModal(arenasModal, Translation.GetText("string-arena"));
        // The modal is renamed to a fixed name so other code can find it.
        modal.name = "ArenasModal(Clone)";
        Transform arenasPanel = modal.transform.Find("BottomPanel/ScrollView/ArenasPanel");
        arenasPanel.Find("ArenaName").GetComponent<Text>().text = Util.GetArenaName(arenaLevel);
        arenasPanel.Find("ArenaLevel").GetComponent<Text>().text = Util.GetArenaLevelName(arenaLevel);
        // The arena picture is loaded by ArenaImageController for this level.
        arenasPanel.Find("ArenaImageTemplate").GetComponent<ArenaImageController>().LoadArenaImage(arenaLevel);
    }

    public void ShowFriendsAreaModal()
    {
        FriendData[] friends = GameManager.instance.gameData.friendsList;
        GameObject modal = displayModal(friendsModal, Translation.GetText("friends"));
        // Shows the number of friends, or the no-friends text when the list is empty.
        modal.transform.Find("BottomPanel/Text").GetComponent<Text>().text = friends.Length == 0 ? Translation.GetText("no-friends") : friends.Length.ToString();
        Button friendliesBtn = modal.transform.Find("BottomPanel/FriendliesButton").GetComponent<Button>();
        friendliesBtn.transform.Find("Text").GetComponent<Text>().text = Translation.GetText("friendly-match");
        friendliesBtn.onClick.AddListener(delegate
        {
            // The friends modal closes before the friendlies picker opens.
            closeModal();
            clan.ShowFriendliesPicker();
        });
    }

    // Lists the players that clan members donated (dm_PlayerDataID entries above zero).
    public void showDonationsMessage()
    {
        GameManager gm = GameManager.instance;
        List<string> names = new List<string>();
        foreach (int playerDataID in gm.gameData.donationMessageData.dm_PlayerDataID)
        {
            if (playerDataID > 0)
            {
                names.Add(gm.getPlayerName(playerDataID));
            }
        }
        // The modal opens even when no ID passed the filter, and its text is then empty.
        GameObject modal = displayModal(donationsMessage, Translation.GetText("donations"));
        modal.transform.Find("BottomPanel/Text").GetComponent<Text>().text = string.Join("\n", names.ToArray());
    }

    // One slot per owned kit; tapping one makes it the club's kit on the server, which puts it first
    // in clubKits (the kit the squad wears).
    public void ShowChooseKitModal()
    {
        GameManager gm = GameManager.instance;
        GameObject modal = displayModal(chooseKitModal, Translation.GetText("string-kits"));
        Transform kitsPanel = modal.transform.Find("BottomPanel/KitsPanel");
        // One slot per kit in clubKits, built from the shop's kitBuySlot prefab with its lock,
        // coin and price parts hidden.
        foreach (int kitID in gm.gameData.clubKits)
        {
            GameObject slot = Instantiate(gm.kitBuySlot, kitsPanel, false);
            slot.name = "ChooseKitSlot" + kitID;
            GameObject.Find("MenuGlobals").GetComponent<KitImageController>().LoadKitImage(kitID, slot.transform.Find("KitImage"));
            slot.transform.Find("LockedImage").gameObject.SetActive(false);
            slot.transform.Find("CoinImage").gameObject.SetActive(false);
            slot.transform.Find("Text").gameObject.SetActive(false);
            // kitID is scoped to each pass of the loop, so each slot posts its own kit.
            slot.GetComponent<Button>().onClick.AddListener(delegate
            {
                AjaxRequest ajax = gameObject.AddComponent<AjaxRequest>();
                var formData = new Dictionary<string, string>();
                formData.Add("postaction", "chooseKit");
                formData.Add("kitid", kitID.ToString());
                ajax.Post(formData, response =>
                {
                    GameData reply = JsonUtility.FromJson<GameData>(response.downloadHandler.text);
                    if (reply.success > 0)
                    {
                        // The whole kit list is replaced by the server's order, and the squad icon
                        // is drawn again from it.
                        gm.gameData.clubKits = reply.clubKits;
                        GameObject.Find("MenuGlobals").GetComponent<KitImageController>().DrawKitChooseSquadIcon();
                    }
                });
                // The modal closes right after the request is sent, before the reply arrives.
                closeModal();
            });
        }
    }

    public void ShowRateAppModal()
    {
        // Opened through displayRateModal, not displayModal.
        GameObject modal = displayRateModal(rateAppModal);
        Transform bottomPanel = modal.transform.Find("BottomPanel");
        bottomPanel.Find("Text").GetComponent<Text>().text = Translation.GetText("rate-app");
        Button rateButton = bottomPanel.Find("RateButton").GetComponent<Button>();
        rateButton.transform.Find("Text").GetComponent<Text>().text = Translation.GetText("string-yes");
        rateButton.onClick.AddListener(delegate
        {
            Application.OpenURL("https://studio.example/rate");
            closeModal();
        });
        Button laterButton = bottomPanel.Find("LaterButton").GetComponent<Button>();
        laterButton.transform.Find("Text").GetComponent<Text>().text = Translation.GetText("string-no");
        // No only closes the modal; nothing is stored.
        laterButton.onClick.AddListener(closeModal);
    }

    // The speed-up modal of the unlocking slot pack: updateslotPackCountDown shows the time left and
    // the credits that open the pack now each second, and closes the modal once the pack unlocks.
    public void ShowSlotPackModal(int packLevel, int packSlot, double unlockTime)
    {
        GameObject modal = displayModal(packModal, Util.GetPackName(packLevel, true));
        Transform bottomPanel = modal.transform.Find("BottomPanel");
        bottomPanel.Find("PackImage").GetComponent<PackImageController>().LoadPackImage(packLevel);
        // The timer texts and the credit amount are kept in fields so that updateslotPackCountDown
        // can write to them on each tick.
        slotPackTimerMinuteOutter = bottomPanel.Find("PackSlot-Timer-Digital").gameObject;
        slotPackTimerSecondsOutter = bottomPanel.Find("PackSlot-Timer-Digital-seconds").gameObject;
        Button openButton = bottomPanel.Find("OpenButton").GetComponent<Button>();
        openButton.transform.Find("Text").GetComponent<Text>().text = Translation.GetText("pack-open");
        slotPackCreditAmount = openButton.transform.Find("PackSlot-CreditAmount").gameObject;
        // The unlock time and the start flag are set before the first update that reads them.
        slotPackUnlockTime = unlockTime;
        slotPackStart = true;
        // Called once here, so the time and cost are filled in as soon as the modal opens.
        updateslotPackCountDown();
        openButton.onClick.AddListener(delegate
        {
            closeModal();
            // The cost is read when the button is tapped, after the modal has closed, not when the
            // modal opened.
            GameManager.instance.buyPack(packLevel, packSlot, GameManager.instance.SlotPackOpenCost());
        });
    }

    // BuyKitCallback (GameManager) finds this modal as "BuyKitModal(Clone)".
    public void ShowBuyKitModal(int kitID, int coinAmount)
    {
        GameObject modal = displayModal(buyKitModal, Translation.GetText("string-kits"));
        // The name must stay "BuyKitModal(Clone)" for BuyKitCallback to find the modal.
        modal.name = "BuyKitModal(Clone)";
        Transform bottomPanel = modal.transform.Find("BottomPanel");
        GameObject.Find("MenuGlobals").GetComponent<KitImageController>().LoadKitImage(kitID, bottomPanel.Find("KitImage"));
        Transform buyKit = bottomPanel.Find("BuyKit");
        buyKit.Find("KitPrice").GetComponent<Text>().text = coinAmount.ToString();
        // Select is hidden because this modal only sells the kit.
        buyKit.Find("SelectKit").gameObject.SetActive(false);
        buyKit.Find("BuyKitButton").GetComponent<Button>().onClick.AddListener(delegate
        {
            // The buy call gets the same kit and price that the modal shows.
            GameManager.instance.BuyKit(kitID, coinAmount);
        });
    }

    public void showNoCreditsModal(string title, string text, string buttonText)
    {
        GameObject modal = displayModal(noCreditsModal, title);
        modal.transform.Find("BottomPanel/Text").GetComponent<Text>().text = text;
        Button shopButton = modal.transform.Find("BottomPanel/ShopButton").GetComponent<Button>();
        shopButton.transform.Find("Text").GetComponent<Text>().text = buttonText;
        shopButton.onClick.AddListener(delegate
        {
            // Every modal closes before the screen moves to the coins section of the shop.
            closeAllModals();
            GameObject.Find("ScreenScroller").GetComponent<ScreenController>().MoveCameraToShopLink("CoinsBuySection");
        });
    }
}
