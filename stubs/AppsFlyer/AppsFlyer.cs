// Stand-in for the AppsFlyer attribution SDK (legacy Unity plugin, global class AppsFlyer): logs each call.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Each call only logs, where the AppsFlyer plugin hands it to its native SDK.
/// </summary>
public static class AppsFlyer
{
	static void Record(string call) => Debug.Log("[AppsFlyer] " + call);

	public static void setAppsFlyerKey(string key) => Record("setAppsFlyerKey " + key);
	public static void setAppID(string appID) => Record("setAppID " + appID);
	public static void init(string devKey) => Record("init " + devKey);
	public static void trackAppLaunch() => Record("trackAppLaunch");
	public static void setCustomerUserID(string id) => Record("setCustomerUserID " + id);
	public static void trackEvent(string eventName, string eventValue) => Record("trackEvent " + eventName + " " + eventValue);

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues) =>
		Record("trackRichEvent " + eventName + " {" + string.Join(", ", eventValues.Select(p => p.Key + "=" + p.Value)) + "}");
}
