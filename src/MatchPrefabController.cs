using UnityEngine;

/// <summary>On "SceneManager" in the match scene: prefabs the match screens instantiate.</summary>
public class MatchPrefabController : MonoBehaviour
{
	public GameObject cashFlying;
}
