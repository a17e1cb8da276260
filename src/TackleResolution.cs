using UnityEngine;

/// <summary>
/// On the tackle bar prefab: the two bars of a tackle, the tackler's and the player on the ball's, with
/// their attribute boxes (child 0 / child 0: "BarLeft", "BarRight", "LeftBox/AttrLeftBox",
/// "RightBox/AttrRightBox"); the left side is the local side's.
/// </summary>
public class TackleResolution : MonoBehaviour
{
	public bool tutorialMode;

	TackleInfo tackle;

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

	public void SetTackling(TackleInfo info)
	{
		tackle = info;
		transform.GetChild(0).gameObject.SetActive(true);
		// stage 2: lay the bars out from the tackle (each player's tackling/dribbling attribute into
		// the boxes) and start them unless tutorialMode waits for StartBarsMoving.
	}

	public void StartBarsMoving()
	{
		// stage 2: run the bars towards the tackle's result; PlayTackleResultAnimation at the end.
	}

	public void BounceTacklingBarValues()
	{
		// stage 2: the tutorial's bounce of the two values before the result.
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
