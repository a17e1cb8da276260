// Stand-in for Unity Analytics (UnityEngine.Analytics.Analytics): logs each event.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		static void Record(string e) => Debug.Log("[Analytics] " + e);

		public static void CustomEvent(string customEventName) => Record(customEventName);

		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) =>
			Record(customEventName + " {" + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)) + "}");

		/// <summary>
		/// Logs only, ignoring receipt and signature, which Unity Analytics sends with the
		/// transaction.
		/// </summary>
		public static void Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature) =>
			Record("Transaction " + productId + " " + amount + " " + currency);

		public static void SetUserId(string userId) => Record("SetUserId " + userId);
	}
}
