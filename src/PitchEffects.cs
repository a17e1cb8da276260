using UnityEngine;

/// <summary>On "EffectsController": effects played on objects of the pitch for a while (the sub's teleport).</summary>
public class PitchEffects : MonoBehaviour
{
	public GameObject subTPEffect;

	public void AddEffectToGameObject(GameObject target, GameObject effect, float seconds)
	{
		GameObject copy = Instantiate(effect, target.transform, false);
		Destroy(copy, seconds);
	}
}
