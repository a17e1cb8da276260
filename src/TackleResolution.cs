using UnityEngine;

/// <summary>
/// On the tackle bar prefab: the two bars of a tackle, the tackler's and the player on the ball's, with
/// their attribute boxes (child 0 / child 0: "BarLeft", "BarRight", "LeftBox/AttrLeftBox",
/// "RightBox/AttrRightBox"); the left side is the local side's.
/// </summary>
public class TackleResolution : MonoBehaviour
{
	public bool tutorialMode;

	// Seconds the bars take to grow, and again to reach the result.
	const float BAR_SECONDS = 0.75f;

	TackleInfo tackle;
	float leftAttr;
	float rightAttr;
	bool leftWins;
	float progress;
	bool moving;

	Transform Bars()
	{
		return transform.GetChild(0).GetChild(0);
	}

	public void HideTacklingBars()
	{
		transform.GetChild(0).gameObject.SetActive(false);
	}

	public void SetAttributeBoxColours(Color left, Color right)
	{
		Bars().Find("LeftBox/AttrLeftBox").GetComponent<SpriteRenderer>().color = left;
		Bars().Find("RightBox/AttrRightBox").GetComponent<SpriteRenderer>().color = right;
	}

	/// <summary>
	/// The bars start empty, the local side's player on the left; they run unless tutorialMode waits for
	/// StartBarsMoving.
	/// </summary>
	public void SetTackling(TackleInfo info)
	{
		tackle = info;
		transform.GetChild(0).gameObject.SetActive(true);
		bool home = GameManager.instance.gameData.mpData.isHome;
		leftAttr = home ? info.homeAttr : info.awayAttr;
		rightAttr = home ? info.awayAttr : info.homeAttr;
		leftWins = info.homeWins == home;
		progress = 0f;
		ShowBars(0f);
		moving = false;
		if (!tutorialMode)
		{
			StartBarsMoving();
		}
	}

	/// <summary>
	/// The bars grow to the two players' attributes; then the winner's fills and the loser's empties, and
	/// the players play the tackle's result.
	/// </summary>
	public void StartBarsMoving()
	{
		moving = true;
	}

	/// <summary>The tutorial's bounce of the two values before the result.</summary>
	public void BounceTacklingBarValues()
	{
		Bars().GetComponent<Animator>().SetTrigger("Bounce");
	}

	void Update()
	{
		if (!moving)
		{
			return;
		}
		progress += Time.deltaTime / BAR_SECONDS;
		ShowBars(progress);
		if (progress >= 2f)
		{
			moving = false;
			GameObject.Find("PitchHolder").GetComponent<SeController>().PlayTackleResultAnimation(tackle.homePlayer, tackle.awayPlayer, tackle.homeWins, tackle.homeOnBall);
		}
	}

	// Up to 1 the bars grow to the attributes, from 1 to 2 they go to the result.
	void ShowBars(float at)
	{
		float grow = Mathf.Clamp(at, 0f, 1f);
		float settle = Mathf.Clamp(at - 1f, 0f, 1f);
		SetBar("BarLeft", Mathf.Lerp(leftAttr / 100f * grow, leftWins ? 1f : 0f, settle));
		SetBar("BarRight", Mathf.Lerp(rightAttr / 100f * grow, leftWins ? 0f : 1f, settle));
	}

	void SetBar(string bar, float fill)
	{
		Transform t = Bars().Find(bar);
		t.localScale = new Vector3(fill, t.localScale.y, t.localScale.z);
	}

	/// <summary>A tackle as the engine resolves it, for the bars to show.</summary>
	public class TackleInfo
	{
		public cPlayer homePlayer;
		public cPlayer awayPlayer;
		// Their tackling (the defender) and dribbling (the player on the ball) attributes, 0..100.
		public float homeAttr;
		public float awayAttr;
		public bool homeOnBall;
		public bool homeWins;
	}
}
