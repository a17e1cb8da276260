// Stand-in for the Facebook SDK (Facebook.Unity, Facebook.MiniJSON): app events are logged and go nowhere.
using UnityEngine;

namespace Facebook.Unity
{
	public static class FB
	{
		public static void LogPurchase(float logPurchase, string currency = null) =>
			Debug.Log("[Facebook] LogPurchase " + logPurchase + " " + currency);
	}
}

namespace Facebook.MiniJSON
{
	// Only imported by the game, never used; this keeps the namespace in place.
	static class NamespaceMarker { }
}
