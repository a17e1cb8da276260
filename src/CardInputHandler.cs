/*
 * Drives one card in the match hand through press, select and play. A press shows the
 * ValidPlayZone object, sized by this card's ID, and the release marks the card selected. A second
 * release on a selected card deselects it. While selected, Update reads the event system's
 * selected object each frame. Picking the zone plays the card through the SeController on
 * PitchHolder. Picking another card drops this one but keeps the zone shown. Picking anything else
 * drops it and hides the zone.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class CardInputHandler : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

    /// <summary>
    /// Smaller zone, used by ShowPlayableZone for IDs above 1000: same width as the full zone, but
    /// 240 high and placed lower.
    /// </summary>
    private Vector2 SIZE_YOUR_HALF = new Vector2(359, 240);
    private Vector3 POS_YOUR_HALF = new Vector3(3, -88, 0);

    private Vector2 SIZE_FULL_PITCH = new Vector2(359, 474);
    private Vector3 POS_FULL_PITCH = new Vector3(3, 29, 0);

    /// <summary>
    /// Screen pixels per canvas unit on each axis, set in the first Update. Use divides the pointer
    /// position by these to place its label on the canvas.
    /// </summary>
    private float screenWidthScale;
    private float screenHeightScale;
    private GameObject pitchCollider;
    private Animator localAnimator;
    private GameObject selected;
    /// <summary>
    /// True from the selecting release until Use succeeds or Deselect runs; it gates both pointer
    /// handlers and the checks in Update.
    /// </summary>
    private bool isSelected;
    private bool zoneLock;
    private int cardID;
    private int slotNumber;
    private string cardName;
    private bool runOnce = true;



    // Use this for initialization
    void Start () {
        localAnimator = GetComponent<Animator>();
        isSelected = false;
        pitchCollider = GameObject.Find("ValidPlayZone");
    }

    /// <summary>
    /// The ID chosen here picks both the zone size and the branch Use takes, so it must be set
    /// before the card is pressed.
    /// </summary>
    public void SetupData(int slot, string name, int id)
    {
        cardName = name;
        cardID = id;
        slotNumber = slot;


    }

    #region button functions

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!isSelected)
        {
            Press();
        }


    }

    /// <summary>
    /// Release completes the tap: an unselected card becomes selected, while a selected card is
    /// reset and the zone hidden, so a second tap cancels.
    /// </summary>
    void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
    {
        if (!isSelected)
        {
            Select();
        } else
        {

            Deselect(true);


        }

    }

    #endregion

    // Update is called once per frame
    void Update () {

        // Done on the first frame rather than in Start, so the canvas rect has been laid out. The
        // scales turn the pointer's screen position into the canvas units of the card's label.
        if (runOnce)
        {
            Rect canvasRectSize = GameObject.Find("MatchCanvas").GetComponent<RectTransform>().rect;
            // Example: a 1080-pixel-wide screen over a 360-unit canvas gives a scale of 3, so a
            // tap at x 540 lands at canvas x 180.
            screenWidthScale = Screen.width / canvasRectSize.width; // same as doing screenWidth / canvasRectSize.width
            screenHeightScale = Screen.height / canvasRectSize.height; // same as doing screenHeight / canvasRectSize.height
            runOnce = false;
        }

        if (isSelected)
        {
            // The zone and other cards are chosen through Unity's selection, not this component's
            // handlers, so the choice is read back here.
            selected = EventSystem.current.currentSelectedGameObject;

            if (selected != null)
            {
                 if (selected == pitchCollider)
                {
                    Use();
                }
                 else if (selected != gameObject)
                {
                    // Another card taking the selection still needs the zone, so only this card's
                    // animator is reset.
                    if(selected.GetComponent<CardInputHandler>() != null)
                    {
                        //Deselect no hide as it is a card

                        Deselect(false);

                    } else
                    {
                        //zone not selected yet, reset to deslect state

                        Deselect(true);
                    }
                   
                }
            }
        }
    }


    private void Press()
    {
        localAnimator.SetBool("Selected", true);

        //show playable zone
        ShowPlayableZone();
    }

    private void Select()
    {
        localAnimator.SetBool("Released", true);
        localAnimator.SetBool("Selected", false);
        localAnimator.SetBool("Confirmed", false);
        localAnimator.SetBool("Reset", false);

        isSelected = true;
    }

    /// <summary>
    /// Plays the card if the team can afford it: reads the local team, its power, the card's cost
    /// and its replacement from SeController, hands them to playCard, and shows a label at the
    /// pointer. On failure the card stays selected.
    /// </summary>
    private void Use()
    {

        SeController seController = GameObject.Find("PitchHolder").GetComponent<SeController>();
        // The local user's side: 0 home, 1 away.
        int team = seController.GetLocalTeam();
        float currentTeamsPower = seController.getTeamsPower(team);
        int cost = seController.getPowerCost(cardID);

        // The comparison is strict: with power 5 and cost 5 the card is not played.
        if (currentTeamsPower > cost) {

            int nextCardID = seController.getNextCard(cardID, team);

            string newCardName = Util.getPowerCardName(nextCardID);
            localAnimator.SetBool("Confirmed", true);
            localAnimator.SetBool("Selected", false);
            localAnimator.SetBool("Released", false);

            HidePlayableZone();

            // The z of 10 is the distance in front of the camera at which ScreenToWorldPoint
            // places the point.
            Vector3 correctedPosition = new Vector3(Input.mousePosition.x, Input.mousePosition.y,10);
            Vector3 startingPosition = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 10);

            print("Clicked at: " + correctedPosition.x + " , " + correctedPosition.y); 


            // IDs below 1000 get a tinted bubble and a translated label keyed "m-" plus the card
            // name; other IDs show the player surname for this team.
            if (cardID < 1000)
            {
                GameObject bubble = Instantiate(seController.powerupCircle);

                bubble.transform.SetParent(GameObject.Find("MatchCanvas").transform, false); // to be parented in local coordinates
                Vector3 cardWorldPos = Camera.main.ScreenToWorldPoint(startingPosition);

                bubble.transform.position = cardWorldPos;

                bubble.GetComponent<Image>().color = new Color(1f, 0.2f, 0.2f, 0.4f);

                bubble.GetComponent<ParticleSystem>().startColor = new Color(1f, 0.5f, 0.5f);

                string powerUpText = Translation.GetText("m-" + cardName);

                seController.playCard(slotNumber, newCardName, nextCardID, cardID, cardName, cardWorldPos, team, cost);
                GameObject text = Instantiate(seController.powerUpTextPrefab);
                Text textBubble = text.GetComponent<Text>();
                textBubble.text = powerUpText;

                text.transform.SetParent(GameObject.Find("MatchCanvas").transform, false); // to be parented in local coordinates
                text.GetComponent<RectTransform>().anchoredPosition = new Vector2(correctedPosition.x / screenWidthScale, correctedPosition.y / screenHeightScale);
                text.GetComponent<Text>().color = new Color(1f, 0.2f, 0.2f, 0.8f);


                // Both effects remove themselves after three seconds.
                Destroy(bubble, 3f);
                Destroy(text, 3f);

            } else
            {

                Vector3 cardWorldPos = Camera.main.ScreenToWorldPoint(correctedPosition);
                seController.playCard(slotNumber, newCardName, nextCardID, cardID, cardName, cardWorldPos, team, cost);

                //player power up
                GameObject text = Instantiate(seController.powerUpTextPrefab);
                Text textBubble = text.GetComponent<Text>();
                textBubble.text = seController.getPlayerSurname(team,cardID);

                text.transform.SetParent(GameObject.Find("MatchCanvas").transform, false); // to be parented in local coordinates
                text.GetComponent<RectTransform>().anchoredPosition = new Vector2(correctedPosition.x / screenWidthScale, correctedPosition.y / screenHeightScale);
                text.GetComponent<Text>().color = new Color(1f, 0.2f, 0.2f, 0.8f);

                Destroy(text, 3f);
            }

            isSelected = false;

        }

        else
        {
            print("Not enough energy!");
        }

    }

    /// <summary>
    /// The flag controls whether the zone is hidden; Update passes false when another card has
    /// taken the selection.
    /// </summary>
    private void Deselect(bool hidePlayable)
    {
        localAnimator.SetBool("Reset", true);
        localAnimator.SetBool("Released", false);

        if (hidePlayable)
        {
            HidePlayableZone();
        }
        isSelected = false;

    }

    #region pitchcollider functions
    /// <summary>
    /// Enables the zone's image and Selectable, then sizes and places it: IDs above 1000 get the
    /// lower, shorter zone, all others the full one.
    /// </summary>
    private void ShowPlayableZone()
    {

        pitchCollider.GetComponent<Image>().enabled = true;
        pitchCollider.GetComponent<Selectable>().enabled = true;
        zoneLock = true;


        Vector2 zoneSize;
        Vector3 zonePosition;

        if (cardID > 1000)
        {
            zoneSize = SIZE_YOUR_HALF;
            zonePosition = POS_YOUR_HALF;
        } else
        {
            zoneSize = SIZE_FULL_PITCH;
            zonePosition = POS_FULL_PITCH;
        }
        pitchCollider.GetComponent<RectTransform>().sizeDelta = zoneSize;
        pitchCollider.GetComponent<RectTransform>().localPosition = zonePosition;
    }

    private void HidePlayableZone()
    {

        pitchCollider.GetComponent<Image>().enabled = false;
        pitchCollider.GetComponent<Selectable>().enabled = false;

    }
    #endregion
}
