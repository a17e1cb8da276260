/*
 * Draws a card's level-progress bar: fill length, colour, count text and card-type artwork.
 * fillProgressBar sets the bar at rest from a level, rating and progress, picking a look: legacy,
 * upgrade available, maximum level or in progress. It also records the level and rating that later
 * transitions use. startProgressBarTransition then animates the fill and count between two values,
 * with Update advancing it each frame. A finished transition may recolour the bar or reset it for
 * the next level.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressBarController : MonoBehaviour {

    public Color inProgressColour; //eg 67E0F6
    public Color fullColour; //eg 00FF2A
    public Sprite greenArrow;
    public Sprite greenStar;
    public Sprite blueArrow;
    public Sprite blueStar;
    private int playerRating;
    private int playerLevel;
    private int playerLevelProgress;
    /// <summary>
    /// True for a transition that starts at or past the total and ends at 0, which is read as a
    /// level-up that drains the bar.
    /// </summary>
    private bool isUpgrade;
    private bool changeColour;
    /// <summary>
    /// Set by startProgressBarTransition and cleared when the transition ends; meanwhile a new
    /// transition is refused unless it overwrites.
    /// </summary>
    private bool transitionInProgress;
    private RectTransform barInner;
    private RectTransform barInnerContainer;
    private RectTransform barOuter;
    private SpriteRenderer barImage;
    private RectTransform barLevelOutterImage;

    private Text barText;
    /// <summary>
    /// Bar length, taken from the outer rect's height in fillProgressBar; a transition started
    /// before that call leaves the fill at zero.
    /// </summary>
    private float fullWidth;

    private float t;
    private float animateTime;
    /// <summary>
    /// barStart and barEnd are the transition values capped at the total, while the text values
    /// keep the raw ones.
    /// </summary>
    private int barStart;
    private int barEnd;
    private int barTextStart;
    private int barTextEnd;
    private int barTextTotal;
    private string barTextAppend;

    /// <summary>
    /// Bar length per progress unit, recomputed on the first frame of each transition.
    /// </summary>
    private float progressChunkWidth;
    private bool recalcBarChunkSize;

    private int barTotal;
    public bool keepImages;

    // Use this for initialization

    void Awake () {
        SetupProgressBarReferences();
	}

    /// <summary>
    /// Caches the bar parts by name and translates an optional sibling xp label. The sibling
    /// CardTemplate-LevelProgress and the children ProgressBarInner and ProgressBarInnerContainer
    /// must exist.
    /// </summary>
    private void SetupProgressBarReferences()
    {
        if (transform.parent.Find("xp"))
        {
            transform.parent.Find("xp").GetComponent<Text>().text = Translation.GetText("string-xp");
        }

        barLevelOutterImage = transform.GetComponent<RectTransform>();
        barInner = transform.Find("ProgressBarInner").GetComponent<RectTransform>();
        barInnerContainer = transform.Find("ProgressBarInnerContainer").GetComponent<RectTransform>();
        barOuter = transform.GetComponent<RectTransform>();
        barImage = barInner.GetComponent<SpriteRenderer>();
        barText = transform.parent.Find("CardTemplate-LevelProgress").GetComponent<Text>();
    }

	// Update is called once per frame
	void Update () {
        if (transitionInProgress)
        {

            if(progressChunkWidth == 0 || recalcBarChunkSize)
            {
                progressChunkWidth = fullWidth / barTotal;
                recalcBarChunkSize = false;
            }
            //set size of next bit to increment by.

            moveProgressBar();
        }
	}

    public void fillProgressBar(int level, int rating, int levelProgress, string retired, bool vertical = false)
    {
        if (barInnerContainer == null)
        {
            SetupProgressBarReferences();
        }

        // With keepImages set, the artwork already on the bar is left as is.
        if (!keepImages)
        {

            Sprite sprite;
            int cardType = SM.Player.PlayerFunctions.PlayerFunctions.GetPlayerCardType(rating, retired);

            string suffix = string.Empty;

            if (vertical)
            {
                suffix = "-vertical";
            }

            // Card types 0 to 4 map to standard, superb, elite, legend and legacy artwork, and any
            // other type uses standard. The same choice is repeated for the front overlay.
            switch (cardType)
            {
                case 0:
                    sprite = Resources.Load<Sprite>("standard-progress-overlayback" + suffix);
                    break;
                case 1:
                    sprite = Resources.Load<Sprite>("superb-progress-overlayback" + suffix);
                    break;
                case 2:
                    sprite = Resources.Load<Sprite>("elite-progress-overlayback" + suffix);
                    break;
                case 3:
                    sprite = Resources.Load<Sprite>("legend-progress-overlayback" + suffix);
                    break;
                case 4:
                    sprite = Resources.Load<Sprite>("legacy-progress-overlayback" + suffix);
                    break;
                default:
                    sprite = Resources.Load<Sprite>("standard-progress-overlayback" + suffix);
                    break;
            }

            barLevelOutterImage.GetComponent<SpriteRenderer>().sprite = sprite;

            switch (cardType)
            {
                case 0:
                    sprite = Resources.Load<Sprite>("standard-progress-overlayfront" + suffix);
                    break;
                case 1:
                    sprite = Resources.Load<Sprite>("superb-progress-overlayfront" + suffix);
                    break;
                case 2:
                    sprite = Resources.Load<Sprite>("elite-progress-overlayfront" + suffix);
                    break;
                case 3:
                    sprite = Resources.Load<Sprite>("legend-progress-overlayfront" + suffix);
                    break;
                case 4:
                    sprite = Resources.Load<Sprite>("legacy-progress-overlayfront" + suffix);
                    break;
                default:
                    sprite = Resources.Load<Sprite>("standard-progress-overlayfront" + suffix);
                    break;
            }

            barInnerContainer.GetComponent<SpriteRenderer>().sprite = sprite;
        }

        fullWidth = barLevelOutterImage.GetComponent<RectTransform>().rect.height;
        playerRating = rating;
        playerLevel = level;
        playerLevelProgress = levelProgress;

        bool maxLevel = level == SM.Player.PlayerFunctions.PlayerFunctions.GetMaximumLevel(rating);

        int levelTarget = SM.Player.PlayerFunctions.PlayerFunctions.GetLevelProgressTarget(level, rating);
        barText.text = levelProgress + " / " + levelTarget;

        float progressPercentage = 1f;

        if (retired == "Y" && !SM.Player.PlayerFunctions.PlayerFunctions.IsUpgradeAvailable(level, playerRating, levelProgress, "N"))
        {
            //keep progresspercentage at 1 to show activated state 
        }
        else if (!maxLevel)
        {
            //this is to account for the scenario where progress has been updated from the towels
            //but the UI persisted to the user has not allowing new upgrades, but still allowing the bar
            //to fill up.
            progressPercentage = (float)levelProgress / levelTarget;
            // Example: progress 30 of a target of 120 fills a quarter, so a bar 200 long gets
            // width 50. Progress above the target is capped at full.
            progressPercentage = progressPercentage > 1 ? 1 : progressPercentage;
        }

        barInner.sizeDelta = new Vector2(fullWidth * progressPercentage, barInner.sizeDelta.y);
        barImage.size = new Vector2(fullWidth * progressPercentage, barInner.sizeDelta.y);

        // Looks are checked in priority order: legacy for a retired card with no upgrade pending,
        // then upgrade available, then maximum level, otherwise in progress.
        if (retired == "Y" && !SM.Player.PlayerFunctions.PlayerFunctions.IsUpgradeAvailable(level, playerRating, levelProgress, "N"))
        {
            if (transform.parent.Find("xp")){ 
            
                transform.parent.Find("xp").GetComponent<Text>().text = string.Empty;
            }
            setLegacyLevel(rating);
        }
        else if (SM.Player.PlayerFunctions.PlayerFunctions.IsUpgradeAvailable(level, playerRating, levelProgress, "N"))
        {
            setUpgradeAvailable();
        }
        else if (maxLevel)
        {
            setMaxLevel();
        }
        else
        {
            setInProgress();
        }
    }

    public void startProgressBarTransition(int startVal, int endVal, int totalVals, float time, bool overwrite = false)
    {

        // Equal start and end values start nothing, and the bar keeps its current state.
        if (startVal != endVal)
        {
            if (!transitionInProgress || overwrite)
            {
                transitionInProgress = true;
                recalcBarChunkSize = true;
                animateTime = time;
                t = 0;
                barTextStart = startVal;
                barTextEnd = endVal;
                barTextTotal = totalVals;
                // Example: start 90, end 130, total 120 lets the count run from 90 to 130 while
                // the bar starts at 90 and stops at full.
                barStart = startVal > totalVals ? totalVals : startVal;
                barEnd = endVal > totalVals ? totalVals : endVal;
                barTotal = totalVals;

                barTextAppend = " / " + totalVals;

                // Example: start 120, end 0, total 120 is read as a level-up, so the bar empties
                // and the count runs down to 0.
                if (barStart >= barTotal && barEnd == 0)
                {
                    isUpgrade = true;
                }
                else
                {
                    isUpgrade = false;
                }
            }
            else
            {
                print("A transition is already in progress for this bar");
            }

        }
    }

    private void moveProgressBar()
    {
        // The bar moves toward the raw end value and is capped at the total, so it reaches full
        // once the count passes the target.
        float barWidth = Mathf.Lerp(barStart, barTextEnd, t);
        barWidth = barWidth < barTotal ? barWidth : barTotal;
        barInner.sizeDelta = new Vector2(barWidth * progressChunkWidth, barInner.sizeDelta.y);
        barImage.size = new Vector2(barWidth * progressChunkWidth, barImage.size.y);

        // Mathf.Lerp clamps t to 1, so the last frame draws the exact end values before the
        // transition finishes.
        float barTextVal = Mathf.Round(Mathf.Lerp(barTextStart, barTextEnd, t));
        barText.text = barTextVal.ToString() + barTextAppend;

        // In an ordinary transition the bar turns to the full colour as soon as the count reaches
        // the target.
        if (!isUpgrade && barStart < barTotal && barTextVal >= barTextTotal)
        {
            setUpgradeAvailable();
        }

        // An animateTime of 0 makes the step infinite, so the transition ends on the next frame.
        if (t < 1f)
        {
            //lerping
            t += Time.deltaTime / animateTime;
        }
        else
        {
            //complete transition
            transitionInProgress = false;
            completeProgressBarTransition();
        }
    }

    private void completeProgressBarTransition()
    {
        // The level-up case: the bar returns to the in-progress colour and shows either the
        // maximum-level text or 0 of the next level's target. Both use the level recorded by the
        // last fillProgressBar.
        if (barStart >= barTotal && barEnd == 0)
        {
            // this will happen in the scenario where a level has been upgraded and we need to reset the logic

            barImage.color = inProgressColour;
            int nextLevel = playerLevel + 1;
            if (nextLevel == SM.Player.PlayerFunctions.PlayerFunctions.GetMaximumLevel(playerRating))
            {
                setMaxLevel();
            }
            else
            {
                setInProgress();
                barText.text = "0 / " + SM.Player.PlayerFunctions.PlayerFunctions.GetLevelProgressTarget(playerLevel + 1, playerRating);
            }

        }
        else if (barEnd >= barTotal)
        {
            // this will happen in the scenario where a card has been unlocked for the first time, but not yet upgraded
            // change to green card back
            setUpgradeAvailable();
        }
    }

    private void setInProgress()
    {
        barImage.color = inProgressColour;
    }

    private void setUpgradeAvailable()
    {
        barImage.color = fullColour;
    }

    private void setLegacyLevel(int rating)
    {
        barImage.color =  Util.HexToColour(SM.Player.PlayerFunctions.PlayerFunctions.GetPlayerCardColour(rating, "N"));
        barText.text = Translation.GetText("card-upgrade-legacy").ToUpper();
    }

    private void setMaxLevel()
    {
        barImage.color = inProgressColour; //eg 67E0F6
        barText.text = getMaxLevelText();
    }

    private string getMaxLevelText()
    {
        return Translation.GetText("card-upgrade-max");
    }

}
