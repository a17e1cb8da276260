using UnityEngine;

/// <summary>The shot meter's shoot button ("MatchCanvas/ShotAimer/AimerShootButton").</summary>
public class SwingometerButton : MonoBehaviour
{
	public void SwingometerButtonClicked()
	{
		// stage 2: take the shot at the arrow's current value of the SwingometerController above (when it
		// is swinging and clickable) and stop the meter.
	}
}
