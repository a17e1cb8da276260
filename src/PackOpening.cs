using UnityEngine;

/// <summary>On the "GameManager" object: puts the pack opening screen up and takes it down.</summary>
public class PackOpening : MonoBehaviour
{
	// The screen's parts that the tap code uses. "PackOpenModel" holds the pack (child 0) and the
	// four burst particles PackOpeningController.PlayParticleExplosion plays (children 1-4); the
	// info holder needs a child 0 for the first reveal to remove.
	static readonly string[] screenParts = {
		"OpenPackScreen-CardStack/CardStackHolder",
		"OpenPackScreen-CardStack/ParticlesFireflies",
		"OpenPackScreen-CardStack/ParticlesNewCard2",
		"OpenPackScreen-CardStack/ParticlesNewCard3",
		"OpenPackScreen-CardStack/ParticlesNewCardInitialBurst",
		"PackOpenModel/Pack",
		"PackOpenModel/Burst1",
		"PackOpenModel/Burst2",
		"PackOpenModel/Burst3",
		"PackOpenModel/Burst4",
		"SunBurst",
		"OpenPackScreen-CardHolder/OpenPackScreen-DetailsHolder/OpenPackScreen-Upgrade",
		"OpenPackScreen-CardHolder/OpenPackScreen-DetailsHolder/OpenPackScreen-InfoHolder/Info",
		"RewardOuter-Text/RewardCount-Text",
		"Summary/Contents",
		"Summary/Text",
		"Summary/PackImage",
		"IntiPackTitle",
		"IntiPackSetText"
	};

	/// <summary>
	/// Instantiates the pack screen (GameManager.openPackScreen) on "OverlayCanvas" as
	/// "OpenPackScreen" and keeps it in GameManager.openPackScreenTemp. The parts of screenParts the
	/// prefab lacks are added; the card stack and the summary start hidden. The starter-pack title
	/// and text show only for the initial pack.
	/// </summary>
	public void DrawPackOpeningScreen(int packLevel, bool initialPack)
	{
		GameManager gm = GameManager.instance;
		GameObject screen = Instantiate(gm.openPackScreen, GameObject.Find("OverlayCanvas").transform, false);
		screen.name = "OpenPackScreen";
		gm.openPackScreenTemp = screen;
		Transform t = screen.transform;

		foreach (string part in screenParts)
		{
			Build(t, part);
		}
		// The card stack's opening animation sends its events to a SkipCardAnimation.
		GameObject cardStack = t.Find("OpenPackScreen-CardStack").gameObject;
		if (cardStack.GetComponent<SkipCardAnimation>() == null)
		{
			cardStack.AddComponent<SkipCardAnimation>();
		}
		t.Find("OpenPackScreen-CardStack/CardStackHolder").GetComponent<CanvasGroup>().alpha = 0f;
		t.Find("Summary").GetComponent<CanvasGroup>().alpha = 0f;
		t.Find("Summary/PackImage").gameObject.SetActive(false);

		Transform pack = t.Find("PackOpenModel").GetChild(0);
		pack.GetComponent<PackOpeningController>().initialPack = initialPack;
		pack.GetComponent<PackAppearance>().LoadPackMaterial(packLevel);
		t.Find("Summary/PackImage").GetComponent<PackImageController>().LoadPackImage(packLevel);
		t.Find("IntiPackTitle").gameObject.SetActive(initialPack);
		t.Find("IntiPackSetText").gameObject.SetActive(initialPack);
	}

	/// <summary>After a failed pack purchase: the pack screen goes.</summary>
	public void ReturnToMainMenu()
	{
		Destroy(GameManager.instance.openPackScreenTemp);
	}

	// Walks the path from t, adding each part that is not there yet.
	static void Build(Transform t, string path)
	{
		foreach (string name in path.Split('/'))
		{
			Transform next = null;
			foreach (Transform child in t)
			{
				if (child.name == name)
				{
					next = child;
				}
			}
			if (next == null)
			{
				next = new GameObject(name).transform;
				next.SetParent(t, false);
			}
			t = next;
		}
	}
}
