using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The game's texts by key, from the text asset Resources/translation (a JSON object of key to
/// English text). The table is read on the first lookup, so texts work before any Awake.
/// </summary>
public class Translation : MonoBehaviour
{
    static Dictionary<string, string> texts;

    /// <summary>
    /// The text for the key; a key that is not in the table comes back as it is.
    /// </summary>
    public static string GetText(string key)
    {
        if (texts == null)
        {
            TextAsset table = Resources.Load<TextAsset>("translation");
            texts = table != null ? JsonConvert.DeserializeObject<Dictionary<string, string>>(table.text) : new Dictionary<string, string>();
            if (table == null)
            {
                Util.DebugLog("Translation: no text table, keys are shown as they are");
            }
        }

        string text;
        return key != null && texts.TryGetValue(key, out text) ? text : key;
    }
}
