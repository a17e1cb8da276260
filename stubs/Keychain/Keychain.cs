// Stand-in for the iOS keychain plugin (FSG.iOSKeychain): the values live in memory for the run.
using System.Collections.Generic;

namespace FSG.iOSKeychain
{
	public static class Keychain
	{
		static readonly Dictionary<string, string> values = new Dictionary<string, string>();

		// "" for a key that was never set.
		public static string GetValue(string key) => values.TryGetValue(key, out string v) ? v : "";

		public static void SetValue(string key, string value) => values[key] = value;
	}
}
