using UnityEngine;

/// <summary>
/// The clan side of the menu, on the "Clan" object. The server offers no clan action that src
/// posts, so these only act on the data the club already holds.
/// </summary>
public class Clan : MonoBehaviour
{
    /// <summary>
    /// On resume. There is no clan data request to make, so the notification is redrawn from the
    /// data held.
    /// </summary>
    public void GetUsersClanData()
    {
        Util.DebugLog("Clan.GetUsersClanData(): clan " + GameManager.instance.gameData.clanData.clanID);
        UpdateMsgNotificationImageForFacebook();
    }

    public void ShowFriendliesPicker()
    {
        ModalController modals = ModalController.Instance();
        modals.displayModal(modals.friendliesPickerModal, Translation.GetText("friendly-match"));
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
    /// Confirmed in the kick dialog. No kick action exists on the server, so it is only logged.
    /// </summary>
    public void KickClanMember(int customerID, string clubName)
    {
        Util.DebugLog("Clan.KickClanMember(" + customerID + ", " + clubName + "): no clan action on the server");
    }
}
