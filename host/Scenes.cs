using UnityEngine;
using UnityStandIn;

// Each scene's start script on its object: what a scene file would hold, and nothing more.
public static class Scenes
{
	public static void Register()
	{
		EngineLoop.SceneStarters["GhostLogin"] = () => new GameObject("GhostLogin").AddComponent<GhostLogin>();
	}
}
