using UnityEngine;
using UnityStandIn;

// Each scene's start script on its object, and the few objects a scene file must hold before that
// script looks them up: what a scene file would hold, and nothing more.
public static class Scenes
{
	public static void Register()
	{
		EngineLoop.SceneStarters["GhostLogin"] = () => new GameObject("GhostLogin").AddComponent<GhostLogin>();
		EngineLoop.SceneStarters["GeneratedMenu"] = () =>
		{
			// The audio player's three sources: music, effects, background.
			var audioPlayer = new GameObject("AudioPlayer");
			for (int i = 0; i < 3; i++) audioPlayer.AddComponent<AudioSource>();
			audioPlayer.AddComponent<MatchAudioController>();
			new GameObject("Tournaments").AddComponent<Tournaments>();
			// The modals open on the overlay canvas, beside their controller.
			GameObject.Find("OverlayCanvas/ModalController").AddComponent<ModalController>();
			new GameObject("GameManager").AddComponent<GameManager>();
		};
	}
}
