using UnityEngine;

/// <summary>The shot meter's shoot button ("MatchCanvas/ShotAimer/AimerShootButton").</summary>
public class SwingometerButton : MonoBehaviour
{
	public void SwingometerButtonClicked()
	{
		transform.parent.GetComponent<SwingometerController>().TakeShot();
	}
}
