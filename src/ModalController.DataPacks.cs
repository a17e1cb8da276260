/*
 * Draws the modal's data-pack screens: a list with the club's pack name and a button into the
 * editor, and an editor that fills one InputField per pack player from gameData.dataPackData. A
 * save posts every field as n<PlayerDataID>. On a successful reply, the returned pack replaces the
 * club's and the modal closes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class ModalController : MonoBehaviour
{
    // The data-pack list: the club's pack and the way to its editor.
    private void DrawDataPackList(GameObject modal)
    {
        Transform bottomPanel = modal.transform.Find("BottomPanel");
        bottomPanel.Find("PackName").GetComponent<Text>().text = GameManager.instance.gameData.dataPackName;
        bottomPanel.Find("EditButton").GetComponent<Button>().onClick.AddListener(showDataPackEdit);
    }

    // The editor: a name field for each player of the pack. A save ("editDataPack") takes an edit slot;
    // without one the paid panel sells one (buyDataPackSlotCallback hides it and opens the editor again).
    private void DrawDataPackEditor(GameObject modal)
    {
        GameManager gm = GameManager.instance;
        Transform bottomPanel = modal.transform.Find("BottomPanel");
        Transform playersPanel = bottomPanel.Find("ScrollView/PlayersPanel");
        foreach (DataPackData player in gm.gameData.dataPackData)
        {
            playersPanel.Find("Player" + player.PlayerDataID).GetComponent<InputField>().text = player.Surname;
        }
        // With no edit slots left, the paid panel shows and save is greyed out; with one or more
        // slots, the reverse.
        bool canEdit = gm.gameData.numPackEditSlots > 0;
        Transform paidPanel = bottomPanel.Find("DataPackPaidEditPanel");
        paidPanel.gameObject.SetActive(!canEdit);
        paidPanel.Find("BuyButton").GetComponent<Button>().onClick.AddListener(delegate { gm.buyDataPackSlot(); });
        Button saveButton = bottomPanel.Find("SaveButton").GetComponent<Button>();
        saveButton.interactable = canEdit;
        saveButton.onClick.AddListener(delegate
        {
            // Each save adds a new request component to this controller's own object.
            AjaxRequest ajax = gameObject.AddComponent<AjaxRequest>();
            var formData = new Dictionary<string, string>();
            formData.Add("postaction", "editDataPack");
            foreach (DataPackData player in gm.gameData.dataPackData)
            {
                // Field names follow the players' IDs, so player 12's surname is sent as n12; this
                // lookup path must match the one used when filling.
                formData.Add("n" + player.PlayerDataID, playersPanel.Find("Player" + player.PlayerDataID).GetComponent<InputField>().text);
            }
            ajax.Post(formData, response =>
            {
                GameData reply = JsonUtility.FromJson<GameData>(response.downloadHandler.text);
                // A reply with success of 0 or below leaves the modal open and the pack unchanged.
                if (reply.success > 0)
                {
                    gm.setPlayerDataPack(reply.dataPackData, reply.dataPackID, reply.dataPackName, reply.dataPackVote, reply.dataPackRating, reply.dataPackChanged, reply.numPackEditSlots);
                    closeModal();
                }
            });
        });
    }
}
