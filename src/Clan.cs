using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// The clan side of the menu, on the "Clan" object. The club's clan (gameData.clanData, with its
/// members) comes from the server; joining, kicking and friendly invites go through it.
/// </summary>
public class Clan : MonoBehaviour
{
    // The clan's leader may kick members.
    const int CLAN_LEADER = 1;

    /// <summary>
    /// On resume: the clan may have changed while the game was away.
    /// </summary>
    public void GetUsersClanData()
    {
        PostClanAction("getclandata", null, null);
    }

    /// <summary>
    /// From the join button of the page shown outside a clan.
    /// </summary>
    public void JoinClan()
    {
        PostClanAction("joinclan", null, null);
    }

    void PostClanAction(string action, string field, string value)
    {
        Dictionary<string, string> formData = new Dictionary<string, string>();
        formData.Add("postaction", action);
        if (field != null)
        {
            formData.Add(field, value);
        }
        gameObject.AddComponent<AjaxRequest>().Post(formData, ClanDataCallback);
    }

    // Every clan action answers with the club's clan and its role in it.
    void ClanDataCallback(UnityWebRequest response)
    {
        GameManager gm = GameManager.instance;
        GameData reply = JsonUtility.FromJson<GameData>(response.downloadHandler.text);
        gm.gameData.clanData = reply.clanData;
        gm.gameData.clubData.clanRoleID = reply.clubData.clanRoleID;
        gm.DrawClanPage();
        UpdateMsgNotificationImageForFacebook();
    }

    public static bool IsOwnClub(ClanMember member)
    {
        return member.customerID.ToString() == PlayerPrefs.GetString("ASDFLKJASFD2321-S01zk");
    }

    public static bool IsLeader()
    {
        return GameManager.instance.gameData.clubData.clanRoleID == CLAN_LEADER;
    }

    /// <summary>
    /// The clubmates to invite to a friendly: tapping one opens the friendly modal and sends the
    /// invite, which waits until the friend answers or the modal is closed.
    /// </summary>
    public void ShowFriendliesPicker()
    {
        ModalController modals = ModalController.Instance();
        GameObject picker = modals.displayModal(modals.friendliesPickerModal, Translation.GetText("friendly-match"));
        Transform list = picker.transform.Find("BottomPanel/ScrollView/FriendsPanel");
        int friends = 0;
        foreach (ClanMember member in GameManager.instance.gameData.clanData.members)
        {
            if (IsOwnClub(member))
            {
                continue;
            }
            friends++;
            GameObject row = Instantiate(modals.playerRow, list, false);
            row.name = "FriendRow" + member.customerID;
            row.transform.Find("Name").GetComponent<Text>().text = member.clubName;
            row.transform.Find("Value").GetComponent<Text>().text = member.gamePoints.ToString();
            ClanMember friend = member;
            row.transform.Find("PlayButton").GetComponent<Button>().onClick.AddListener(delegate { InviteToFriendly(friend); });
        }
        picker.transform.Find("BottomPanel/Text").GetComponent<Text>().text = friends == 0 ? Translation.GetText("no-friends") : string.Empty;
    }

    void InviteToFriendly(ClanMember friend)
    {
        ModalController modals = ModalController.Instance();
        GameObject modal = modals.displayModal(modals.friendlyModal, Translation.GetText("friendly-match"));
        modal.transform.Find("BottomPanel/Text").GetComponent<Text>().text = friend.clubName;
        GameManager.instance.SendDirectFriendlyRequest(Guid.NewGuid().ToString("N"), string.Empty, 0, friend.customerID);
    }

    /// <summary>
    /// The message blip on the club tab shows while a donation message is waiting (a first
    /// donation player ID above zero, as drawInitialScreens reads it).
    /// </summary>
    public void UpdateMsgNotificationImageForFacebook()
    {
        int[] donationPlayers = GameManager.instance.gameData.donationMessageData.dm_PlayerDataID;
        bool waiting = donationPlayers.Length > 0 && donationPlayers[0] > 0;
        // Found through the canvas, since the navigation bar may be hidden.
        Transform blip = GameObject.Find("OverlayCanvas").transform.Find("NavigationBarSlide/NavImageLayer/ClubImage/MsgNotificationImage");
        blip.GetComponent<SpriteRenderer>().enabled = waiting;
    }

    /// <summary>
    /// After a player gained XP (pack, upgrade, purchase). No donation message list is drawn in
    /// src, so only the notification follows the data.
    /// </summary>
    public void updateDonationMessageXP(int playerDataID, int level, int levelProgress)
    {
        Util.DebugLog("Clan.updateDonationMessageXP(" + playerDataID + ", " + level + ", " + levelProgress + ")");
        UpdateMsgNotificationImageForFacebook();
    }

    /// <summary>
    /// Confirmed in the kick dialog: the server removes the member and answers with the clan left.
    /// </summary>
    public void KickClanMember(int customerID, string clubName)
    {
        Util.DebugLog("Clan.KickClanMember(" + customerID + ", " + clubName + ")");
        PostClanAction("kickclanmember", "membercid", customerID.ToString());
    }
}
