using System.Collections.Generic;
using UnityEngine;

/// <summary>On "SceneManager" in the menu scene: prefabs the menu animations instantiate.</summary>
public class MenuPrefabController : MonoBehaviour
{
	public GameObject packReward;
	public GameObject ballFlying;
	public GameObject cashFlying;
	public GameObject coinsFlying;
	public GameObject ManagerLevelBillboard;

	// Scene objects the menu looks up by key.
	static readonly Dictionary<string, string> paths = new Dictionary<string, string>
	{
		{ "topBar", "OverlayCanvas/TopBar2(Clone)" }
	};

	public GameObject GetFromDictionary(string key)
	{
		return GameObject.Find(paths[key]);
	}
}
