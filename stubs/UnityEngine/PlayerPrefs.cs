// Stand-in for Unity's PlayerPrefs: the values live in a JSON file under Application.persistentDataPath,
// written on every change and read again when that path changes.
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static readonly object gate = new object();
		static JObject prefs;
		static string file;

		static JObject Prefs
		{
			get
			{
				string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
				if (prefs == null || file != path)
				{
					file = path;
					prefs = File.Exists(path)
						? JObject.Load(new JsonTextReader(new StringReader(File.ReadAllText(path))) { DateParseHandling = DateParseHandling.None })
						: new JObject();
				}
				return prefs;
			}
		}

		static void Change(System.Action<JObject> edit)
		{
			lock (gate)
			{
				edit(Prefs);
				Directory.CreateDirectory(Path.GetDirectoryName(file));
				// Written to disk on every change here; Unity keeps changes in memory until
				// PlayerPrefs.Save or quit.
				File.WriteAllText(file, prefs.ToString());
			}
		}

		static JValue Get(string key) { lock (gate) return Prefs[key] as JValue; }

		public static int GetInt(string key, int defaultValue = 0)
		{
			var v = Get(key);
			return v != null && v.Type == JTokenType.Integer ? (int)v : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			var v = Get(key);
			return v != null && v.Type == JTokenType.String ? (string)v : defaultValue;
		}

		public static void SetInt(string key, int value) => Change(p => p[key] = value);
		public static void SetString(string key, string value) => Change(p => p[key] = value ?? "");
		public static bool HasKey(string key) { lock (gate) return Prefs.ContainsKey(key); }
		public static void DeleteKey(string key) => Change(p => p.Remove(key));
		public static void DeleteAll()
		{
			UnityStandIn.EngineLoop.Trace("PlayerPrefs.DeleteAll");
			Change(p => p.RemoveAll());
		}
	}
}
