using UnityEngine;

/// <summary>The stands' crowd animation (where the pitch has one); held still during the shot views.</summary>
public class CrowdUVAnimator : MonoBehaviour
{
	public void SetCrowdPaused(bool paused)
	{
		GetComponent<Animator>().speed = paused ? 0f : 1f;
	}
}
