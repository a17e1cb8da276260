/*
 * Drives the shop and friendly-match screens. Frame animators, shop slots and toasts are all
 * looked up by name. Credit totals live in gameData.clubData.credits, and each change is passed to
 * the balance feedback as a difference. Server calls add a fresh AjaxRequest component and finish
 * in a matching callback. Player images are cached in cachedPlayerImages, keyed by URL and stored
 * under the "SavedPlayers" key. Direct friendly invites arrive as JSON and are shown in a full or
 * small toast, and friendlyRequesterCid links later cancel and reject messages to the invite on
 * screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using SimpleJSON;

public partial class GameManager : MonoBehaviour
{

	public static int[] specialPacks = new int[] { 0, 1, 21 };

	//when we play a match, we slide out the overlay frame
	public void SetOverlayFrameForMatch()
	{		
		// Only the left frame is looked up before both frames are driven. SlideOut is set and
		// SlideIn cleared so that only the slide-out flag is true, and ResetOverlayFrame reverses
		// this.
		if (GameObject.Find ("FrameImageLeft") != null)
		{
			GameObject.Find ("FrameImageLeft").GetComponent<Animator> ().SetBool ("SlideOut", true);
			GameObject.Find ("FrameImageRight").GetComponent<Animator> ().SetBool ("SlideOut", true);
			GameObject.Find ("FrameImageLeft").GetComponent<Animator> ().SetBool ("SlideIn", false);
			GameObject.Find ("FrameImageRight").GetComponent<Animator> ().SetBool ("SlideIn", false);
		}
	}

	//when we go back to another screen, we slide in again
	public void ResetOverlayFrame(bool instant = false)
	{		
		if (GameObject.Find ("FrameImageLeft") != null)
		{	
			// SlideOut is cleared in both branches. The instant branch fires the Reset trigger
			// instead of setting SlideIn, so the frames do not animate back.
			GameObject.Find ("FrameImageLeft").GetComponent<Animator> ().SetBool ("SlideOut", false);
			GameObject.Find ("FrameImageRight").GetComponent<Animator> ().SetBool ("SlideOut", false);

			if(instant)
			{
				GameObject.Find("FrameImageLeft").GetComponent<Animator>().SetTrigger ("Reset");
				GameObject.Find("FrameImageRight").GetComponent<Animator>().SetTrigger ("Reset");
			}
			else
			{
				GameObject.Find ("FrameImageLeft").GetComponent<Animator> ().SetBool ("SlideIn", true);
				GameObject.Find ("FrameImageRight").GetComponent<Animator> ().SetBool ("SlideIn", true);
			}
		}
	}

	public void DrawOverlayFrame()
	{
	}

	/// <summary>
	/// Unlike GetCreditsCallBack, this passes the difference to the feedback whatever its sign. For
	/// example, a stored 120 replaced by 100 passes -20.
	/// </summary>
	public void UpdateCredits(int newCreditsTotal)
	{
		int previousCreditsTotal = gameData.clubData.credits;

		gameData.clubData.credits = newCreditsTotal;
		int creditIncrease = newCreditsTotal - previousCreditsTotal;

		// GameObject.Find gives null when no active object has this name, and that null is passed
		// on as it is.
		GameObject coinsBuySection = GameObject.Find ("CoinsBuySection");

		UpdateCreditsBalanceFeedback(gameData.clubData.credits, creditIncrease, coinsBuySection);
	}
	//you can ask the server for your credits, if you don't want to login again.
	public void GetCredits()
	{
		// A new AjaxRequest component is added to this GameObject on each call, and the response
		// is handed to GetCreditsCallBack.
		AjaxRequest ajax = gameObject.AddComponent<AjaxRequest>();
		Dictionary<string, string> headerParams = new Dictionary<string, string>();
		headerParams.Add("postaction", "getCredits");

		ajax.Post(headerParams, new AjaxRequestWWWCallback(GetCreditsCallBack));
    }

    //handle response
    public void GetCreditsCallBack(UnityWebRequest response)
    {
		Util.DebugLog("GetCreditsCallBack");

        JSONNode responseJson = JSON.Parse(response.downloadHandler.text);

        int newCreditsTotal = responseJson["credits"].AsInt;
		int previousCreditsTotal = gameData.clubData.credits;

		gameData.clubData.credits = newCreditsTotal;

		Util.DebugLog("GetCreditsCallBack newCreditsTotal = " + newCreditsTotal + " previousCreditsTotal = " + previousCreditsTotal);

		int creditIncrease = newCreditsTotal - previousCreditsTotal;
		Util.DebugLog("GetCreditsCallBack creditIncrease = " + creditIncrease);

		// Feedback is shown only for gains. A stored 100 answered with 150 shows an increase of
		// 50, while a drop just updates the stored total.
		if(creditIncrease > 0)
		{
			GameObject coinsBuySection = GameObject.Find("CoinsBuySection");
			UpdateCreditsBalanceFeedback(gameData.clubData.credits, creditIncrease, coinsBuySection);
		}
    }

	private void UnlockKit(int kitID)
	{
		// Relies on the slot name that DrawShopKits gives, so the kit must be drawn on the page
		// currently shown. Clearing the listeners and interactable keeps the buy modal from
		// opening again for an owned kit.
		Transform kitSlot = GameObject.Find ("KitBuySlot"+kitID).transform;

		kitSlot.Find ("LockedImage").gameObject.SetActive (false);
		kitSlot.Find ("Unlocked").gameObject.SetActive (true);
		kitSlot.Find ("Text").gameObject.SetActive (false);
		kitSlot.Find ("CoinImage").gameObject.SetActive (false);
		kitSlot.GetComponent<Button> ().interactable = false;
		kitSlot.GetComponent<Button> ().onClick.RemoveAllListeners ();
	}

	// Shop Kits

	private void DrawShopKitPageButtons()
	{
		GameObject kitPageButtons = GameObject.Find("KitBuySection/KitsPagination");

		// Buttons are made only while the pagination holds no children. Once drawn, they stay as
		// they are even if the number of shop kits changes.
		if(kitPageButtons.transform.childCount == 0)
		{
			List<KitData> shopKits = GetShopKitData();

			if(shopKits.Count > 0)
			{
				// Six kits per page, rounded up so a partly filled last page gets its button: 7 shop
				// kits give 2 buttons.
				int amountOfKitsToDrawButtonsFor = (shopKits.Count + 5) / 6;

				for(int i = 0; i < amountOfKitsToDrawButtonsFor; ++i)
				{
					GameObject pageButton = Instantiate(kitPageIcon, kitPageButtons.transform);

					// A per-iteration copy is needed because a for-loop variable is shared by
					// every lambda. Without it, every button would open the page past the last
					// one.
					int onClickPage = i;

					pageButton.GetComponent<Button>().onClick.AddListener(() => DrawShopKits(onClickPage));

					// Labels are 1-based, so page 0 shows "1".
					pageButton.GetComponentInChildren<Text>().text = (onClickPage + 1).ToString();
				}
			}
		}
	}

	/// <summary>
	/// Returns kits whose IsAvailableInShop is exactly 1, in kitData order. The list is empty when
	/// kitData is null.
	/// </summary>
	private List<KitData> GetShopKitData()
	{
		List<KitData> shopKits = new List<KitData>();
		if(gameData.kitData != null)
		{
			foreach (KitData data in gameData.kitData) 
			{
				if (data.IsAvailableInShop == 1)
				{
					shopKits.Add(data);
				}
			}
		}

		return shopKits;
	}

	//draw available kits in two rows
	void DrawShopKits(int pageNumber = 0)
	{
		// Six kits per page, so page 2 starts at shop index 12.
		int startKitSlot = pageNumber * 6;

		GameObject kitRow1 = GameObject.Find ("KitBuySection/KitsRow1");
		GameObject kitRow2 = GameObject.Find ("KitBuySection/KitsRow2");

		GameObject kitPageButtons = GameObject.Find("KitBuySection/KitsPagination");

		// The button for the shown page takes the kitPageIconOff sprite, and every other button
		// takes the kitPageIcon sprite.
		for (int i = 0; i < kitPageButtons.transform.childCount; ++i)
		{
			Transform pageButton = kitPageButtons.transform.GetChild(i);

			if(i == pageNumber)
			{
				pageButton.GetComponent<SpriteRenderer>().sprite = kitPageIconOff.GetComponent<SpriteRenderer>().sprite;
			}
			else
			{
				pageButton.GetComponent<SpriteRenderer>().sprite = kitPageIcon.GetComponent<SpriteRenderer>().sprite;
			}
		}

		// The old slots of both rows are destroyed before the page is rebuilt. Destroy takes
		// effect at the end of the frame.
		List<GameObject> itemsToRemove = new List<GameObject> ();
		foreach (Transform child in kitRow1.transform)
		{
			itemsToRemove.Add (child.gameObject);

		}
		// Removing old children
		itemsToRemove.ForEach(child => Destroy(child));

		foreach (Transform child in kitRow2.transform)
		{
			itemsToRemove.Add (child.gameObject);
		}
		// Removing old children
		itemsToRemove.ForEach(child => Destroy(child));

		// Add kits
		List<KitData> shopKits = GetShopKitData();

		// Counts the slots placed on this page. The first three go in row 1 and the next three in
		// row 2. For example, page 1 with 8 shop kits places shop indices 6 and 7, both in row 1.
		int indexKitsInShopPage = 0;

		if(shopKits.Count > 0)
		{
			for (int i = startKitSlot; i < startKitSlot + 6; i++) 
			{
				// A partly filled last page simply stops adding slots at the end of the list.
				if(i < shopKits.Count)
				{
					int kitID = shopKits[i].KitID;
					int coinAmount = shopKits[i].CoinAmount;

					Transform parent = kitRow1.transform;
					if (indexKitsInShopPage > 2) 
					{
						parent = kitRow2.transform;
					}

					GameObject newSlot = Instantiate (kitBuySlot, parent);
					// UnlockKit finds the slot again by this name.
					newSlot.name = "KitBuySlot"+kitID;

					Transform kitImageBasePrefab = newSlot.transform.Find ("KitImage");

					GameObject.Find("MenuGlobals").GetComponent<KitImageController>().LoadKitImage(kitID, kitImageBasePrefab);
					indexKitsInShopPage++;

					// Owned kits get the unlocked look and no click listener. kitID and coinAmount
					// are declared inside the loop, so each buy listener opens the modal for its
					// own kit and price.
					if (gameData.clubKits.Contains (kitID)) 
					{
						newSlot.transform.Find("LockedImage").gameObject.SetActive (false);
						newSlot.transform.Find("CoinImage").gameObject.SetActive (false);
						newSlot.transform.Find("Text").gameObject.SetActive (false);
					} 
					else 
					{
						newSlot.GetComponent<Button>().onClick.AddListener(() => ModalController.Instance().ShowBuyKitModal(kitID, coinAmount));
						newSlot.transform.Find("Text").GetComponent<Text>().text = coinAmount.ToString();
						newSlot.transform.Find("Unlocked").gameObject.SetActive (false);
					}
				}
				
			}
		}
		else
		{
			// new way is to ditch buying kits
			GameObject.Find("KitBuySection").SetActive(false);
			// With no shop kits at all, the whole kit section and its choose button are hidden.
			GameObject.Find("ChooseKitButton").SetActive(false);
		}
	
	}

	/// <summary>
	/// Linear search over kitData. Returns the first kit with a matching ID, or null when none
	/// matches.
	/// </summary>
	public KitData GetKitData(int kitID)
	{
		KitData kit = null;

		foreach (KitData data in gameData.kitData) 
		{
			if (data.KitID == kitID) 
			{
				kit = data;
				break;
			}	
		}		
		return kit;
	}

	void DeleteCachedImages()
	{
		// Removes only the saved copy; the cachedPlayerImages dictionary in memory is left
		// unchanged.
		ES2.Delete("SavedPlayers");
	}



	//loads the cached player images from disk
	void LoadCachedImagesFromDisk()
	{
		try
		{
			// If the key does not exist, cachedPlayerImages keeps its current contents. A failed
			// load replaces it with an empty dictionary.
			if(ES2.Exists("SavedPlayers"))
			{
				cachedPlayerImages = ES2.LoadDictionary<string,ImageCache>("SavedPlayers");
			}
		}
		catch(Exception e)
		{
			Util.DebugLog("Failed to load cache: "+e.Message);
			cachedPlayerImages = new Dictionary<string,ImageCache>();
		}
	}

	//save function
	 void SaveCachedImages()
	{
		try
		{
			// lastSavedCount is recorded before saving, so it changes even when ES2.Save throws,
			// and any exception is ignored.
			lastSavedCount = cachedPlayerImages.Count;

			Util.DebugLog("saving cache images, imageCache.Count = "+cachedPlayerImages.Count);
			ES2.Save(cachedPlayerImages, "SavedPlayers");
		}
		catch(Exception)
		{

		}
	}

	//load image from the local database.
	public IEnumerator LoadPlayerImageFromCache(string imageUrl, SpriteRenderer imageToChange, bool loadSmall = true)
	{
		string urlToUse = string.Empty;

		if (loadSmall)
		{
			// The small variant puts "_small" before the extension: "player12.png" becomes
			// "player12_small.png". Small and full URLs are therefore cached as separate entries.
			string extensionString = System.IO.Path.GetExtension (imageUrl);

			//we want to cache the small and the big pictures, so we cut .png or .jpg from the end and add it back later
			urlToUse = imageUrl.Replace (extensionString, string.Empty);

			//add _small and the ending
			urlToUse += "_small";
			urlToUse += extensionString;
		}
		else
		{
			urlToUse = imageUrl;
		}

		bool imageIsCached = cachedPlayerImages.ContainsKey(urlToUse);
		// Entries stored more than 7 days ago are downloaded again. refreshCache is false whenever
		// the URL is not cached.
		bool refreshCache = imageIsCached && (DateTime.Now - cachedPlayerImages[urlToUse].dateStored).TotalDays > 7;

		if(imageIsCached && !refreshCache)
		{
			Sprite cachedSprite = cachedPlayerImages[urlToUse].sprite;

			// A cache hit builds a new Sprite over the cached texture, with a centre pivot and 100
			// pixels per unit. The renderer's active state is left as it is.
			Sprite spriteCopy = Sprite.Create(cachedSprite.texture, new Rect(0, 0, cachedSprite.texture.width, cachedSprite.texture.height), new Vector2(0.5f, 0.5f), 100.0f);

			imageToChange.sprite = spriteCopy;
		}
		else
		{
			// The renderer stays hidden during the download and is shown again only after a
			// successful one.
			imageToChange.gameObject.SetActive(false);

			WWW www = new WWW(urlToUse);

			yield return www;

			if(!string.IsNullOrEmpty(www.error))
			{
				//check if we failed reading the "small" version, if so try to download the original file instead.
				if (loadSmall && gameData.dataPackID != 0 && gameData.dataPackID != 1)
				{
					StartCoroutine(LoadPlayerImageFromCache(imageUrl, imageToChange, false));
				}
				else if(gameData.dataPackID == 0 || gameData.dataPackID == 1)
				{
					Util.DebugLog("Failed to load _small image for datapack "+gameData.dataPackID);
				}
			}
			else
			{
				Texture2D tex = www.texture;
			
				byte[] imageToSave = tex.EncodeToPNG();

				Sprite sprite = Sprite.Create(tex, new Rect (0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
	
				imageToChange.sprite = sprite;

				imageToChange.gameObject.SetActive(true);

				//store in images that are used as players in our imageCache
				if(refreshCache)
				{
					ImageCache.UpdateImageCache(urlToUse, DateTime.Now, sprite, cachedPlayerImages);
				}

				if(!cachedPlayerImages.ContainsKey(urlToUse))
				{
					ImageCache.AddImageToCache(urlToUse, DateTime.Now, sprite, cachedPlayerImages);
				}
				cacheNeedsSaving = true;
			}
		}
	}

	public void ShowFriendlyInviteToast(DirectFriendlyData data)
	{
		// Adapter from DirectFriendlyData, passing an empty message.
		ShowFriendlyInviteToast(String.Empty, data.clubName, data.gamePoints, data.betAmount, data.roomID, data.clubID, data.customerID);
	}

	public void ShowFriendlyInviteToast(string message, string playerName, int gamePoints, int betAmount, string roomID, int opponentClubId, int opponentCustomerId) 
	{
		GameObject smallToast = GameObject.Find ("GeneralCanvas").transform.Find ("PopDownInviteSmall").gameObject;
		GameObject inviteToast = GameObject.Find ("GeneralCanvas").transform.Find ("PopDownInvite").gameObject;

		// Remembered so that CancelDirectFriendlyHandler can match the sender and
		// RejectDirectFriendlyGame can name the requester.
		friendlyRequesterCid = opponentCustomerId;

		// The full, animated toast appears only when no modal is open; otherwise the small toast
		// appears. Both toasts are filled with text either way.
		if (ModalController.Instance().ModalCount == 0) 
		{
			inviteToast.SetActive (true);
			inviteToast.GetComponent<Animator> ().enabled = true;
		} 
		else 
		{
			smallToast.SetActive (true);
		}

		GameObject playButton = inviteToast.transform.Find("FriendlyMatchPlayButton").gameObject;
		GameObject playButtonDisabled = inviteToast.transform.Find("FriendlyMatchPlayButtonDisabled").gameObject;
		GameObject cancelButton = inviteToast.transform.Find("FriendlyMatchCancelButton").gameObject;

		inviteToast.transform.Find("PlayerName").GetComponent<Text>().text = playerName;

		smallToast.transform.Find("PlayerName").GetComponent<Text>().text = playerName;

		inviteToast.transform.Find("PointsPanel").gameObject.transform.Find("GamePoints").GetComponent<Text>().text = gamePoints.ToString();

		smallToast.transform.Find("PointsPanel").gameObject.transform.Find("GamePoints").GetComponent<Text>().text = gamePoints.ToString();

		inviteToast.transform.Find("FriendlyMatchText").GetComponent<Text>().text = Translation.GetText("looking-for-friendly");
		smallToast.transform.Find("FriendlyMatchText").GetComponent<Text>().text = Translation.GetText("looking-for-friendly");

		playButton.transform.Find("AmountText").GetComponent<Text>().text = betAmount.ToString();

		playButton.transform.Find("Text").GetComponent<Text>().text = Translation.GetText("fixture-join");
		playButton.transform.Find("BetText").GetComponent<Text>().text = Translation.GetText("fixture-join");
		cancelButton.transform.Find("Text").GetComponent<Text>().text = Translation.GetText("dp-canc");

		// A nonzero bet shows BetText with the coin image and amount. A bet of 0 shows only the
		// plain join text.
		if (betAmount != 0)
		{
			playButton.transform.Find("Text").gameObject.SetActive(false);
			playButton.transform.Find("BetText").gameObject.SetActive(true);
			playButton.transform.Find("CoinImage").gameObject.SetActive(true);
			playButton.transform.Find("AmountText").gameObject.SetActive(true);
		}
		else
		{
			playButton.transform.Find("Text").gameObject.SetActive(true);
			playButton.transform.Find("BetText").gameObject.SetActive(false);
			playButton.transform.Find("CoinImage").gameObject.SetActive(false);
			playButton.transform.Find("AmountText").gameObject.SetActive(false);
		}

		var multiplayer = GameObject.Find ("Multiplayer").GetComponent<PhotonMultiplayer> ();

		// The toast objects are reused for every invite, so old listeners are removed first.
		// Otherwise a tap would also act on earlier invites.
		playButton.GetComponent<Button> ().onClick.RemoveAllListeners ();
		// Joining uses the club, room and bet captured for this invite, then hides the toast.
		playButton.GetComponent<Button> ().onClick.AddListener (() => { multiplayer.JoinFriendlyGame (opponentClubId, roomID, betAmount); inviteToast.SetActive (false); });

		cancelButton.GetComponent<Button> ().onClick.RemoveAllListeners ();
		cancelButton.GetComponent<Button> ().onClick.AddListener (() =>
			{ 
				RejectDirectFriendlyGame ();
				inviteToast.SetActive (false);
			});
	}

	private void RejectDirectFriendlyGame()
	{
		var multiplayer = GameObject.Find ("Multiplayer").GetComponent<PhotonMultiplayer> ();
		// The rejection is posted only when a requester id above 0 is stored, and its response is
		// ignored by CancelDirectFriendlyGameCallback.
		if (friendlyRequesterCid > 0)
		{
			//let server know that the request was rejected
			AjaxRequest ajax = gameObject.AddComponent<AjaxRequest>();

			Dictionary<string, string> headerParams = new Dictionary<string, string>();
			headerParams.Add("postaction", "rejectDirectFriendly");
			headerParams.Add("requesterCid", friendlyRequesterCid.ToString());

			ajax.Post(headerParams, new AjaxRequestWWWCallback(CancelDirectFriendlyGameCallback));
		}
	}

	private void CancelDirectFriendlyGameCallback(UnityWebRequest response)
	{

	}

	public void DirectFriendlyHandler(string data)
	{
		// The JSON object is expected to carry customerID, gamePoints, betAmount, clubName, roomID
		// and clubID. The invite is kept where JoinFriendlyGame reads it.
		gameData.activeDirectFriendlyRequest = JsonUtility.FromJson<DirectFriendlyData> (data);

		// The same JSON is read twice, once into activeDirectFriendlyRequest and once through
		// SimpleJSON, and the toast is fed from the second reading.
		JSONNode dataJson = JSON.Parse(data);
		int opponentCustomerId = dataJson["customerID"].AsInt;
		int gamePoints = dataJson["gamePoints"].AsInt;
		int betAmount = dataJson["betAmount"].AsInt;
		string clubName = dataJson["clubName"];
		string roomID = dataJson["roomID"];

		int opponentClubId = dataJson["clubID"].AsInt;

		ShowFriendlyInviteToast (string.Empty, clubName, gamePoints, betAmount, roomID, opponentClubId, opponentCustomerId);

	}

	public void CancelDirectFriendlyHandler(string data)
	{
		JSONNode dataJson = JSON.Parse(data);
		int requesterCid = dataJson["requesterCid"].AsInt;
		// A cancel from an earlier requester leaves the invite shown now.
		if (requesterCid != friendlyRequesterCid) {
			return;
		}
		// Replaced with an empty DirectFriendlyData, so no invite is left active.
		gameData.activeDirectFriendlyRequest = new DirectFriendlyData ();

		// Hides the invite toast, full or small: closing a modal would bring a small one back full.
		GameObject popupToast = GameObject.Find ("GeneralCanvas").transform.Find ("PopDownInvite").gameObject;
		if (popupToast != null)
		{
			popupToast.SetActive (false);
		}
		GameObject.Find ("GeneralCanvas").transform.Find ("PopDownInviteSmall").gameObject.SetActive (false);
	}

	public void RejectDirectFriendlyHandler(string data)
	{
		JSONNode dataJson = JSON.Parse(data);
		int requestedCid = dataJson["requestedCid"].AsInt;

		// Only an open FriendlyModal clone reacts: the top modal is closed and a
		// "friendly-rejected" toast is shown.
		GameObject friendlyModal = GameObject.Find ("FriendlyModal(Clone)");
		if (friendlyModal != null)
		{
			ModalController.Instance ().closeModal ();
			ShowToast (Translation.GetText ("friendly-rejected"), false);
		}
	}

	public void SendDirectFriendlyRequest( string roomName, string message, int betAmount, int requestedId )
	{
		AjaxRequest ajax = gameObject.AddComponent<AjaxRequest>();

		Dictionary<string, string> headerParams = new Dictionary<string, string>();
		headerParams.Add("postaction", "directFriendly");
		headerParams.Add("requestedCid", requestedId.ToString());
		// Stores the id of the club being asked before the request is sent.
		friendlyRequestedCid = requestedId;
		headerParams.Add("betAmount", betAmount.ToString());
		headerParams.Add("roomID", roomName);

		ajax.Post(headerParams, new AjaxRequestWWWCallback(SendDirectFriendlyRequestCallback));
	}

	private void SendDirectFriendlyRequestCallback(UnityWebRequest response)
	{

	}

	/// <summary>
	/// Snapshot of a PackData reward: cash from CashBonus, coins from CreditBonus, per-player XP
	/// counts, player IDs, added players and the reward count.
	/// </summary>
	private class PackDataArchive
	{
		public int cash;
		public int coins;
		public int[] xpPerPlayer;
		public int[] playerIDs;
		public int[] newPlayers;
		public int totalCards;

		public PackDataArchive(PackData data) 
		{
			cash = data.CashBonus;
			coins = data.CreditBonus;
			xpPerPlayer = data.levelProgressPlayersCount;
			playerIDs = data.levelProgressPlayers;
			newPlayers = data.addedPlayers;
			totalCards = data.rewardCount;
		}
	}
}
