// Stand-in for the Facebook SDK (Facebook.Unity, Facebook.MiniJSON): it starts at once, and app events are
// logged and go nowhere.
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public static class FB
	{
		public static bool IsInitialized { get; private set; }

		public static void Init(InitDelegate onInitComplete)
		{
			IsInitialized = true;
			Debug.Log("[Facebook] Init");
			onInitComplete();
		}

		public static void ActivateApp() => Debug.Log("[Facebook] ActivateApp");

		public static void LogPurchase(float logPurchase, string currency = null) =>
			Debug.Log("[Facebook] LogPurchase " + logPurchase + " " + currency);
	}
}

namespace Facebook.MiniJSON
{
	// Only imported by the game, never used; this keeps the namespace in place.
	static class NamespaceMarker { }
}
