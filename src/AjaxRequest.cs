using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The one client of the backend: posts a form to the server address, the action named by its
/// "postaction" field, and hands the reply to the callback. The address is a setting: the
/// GAME_SERVER_URL environment variable, or serverUrl.
/// </summary>
public class AjaxRequest : MonoBehaviour
{
    public static string serverUrl = Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://127.0.0.1:8080/";

    public void Post(Dictionary<string, string> form, AjaxRequestWWWCallback callback)
    {
        StartCoroutine(PostRequest(form, callback));
    }

    IEnumerator PostRequest(Dictionary<string, string> form, AjaxRequestWWWCallback callback)
    {
        WWWForm data = new WWWForm();
        foreach (KeyValuePair<string, string> field in form)
        {
            data.AddField(field.Key, field.Value);
        }
        // The signed-in customer identifies every request after sign-in.
        if (PlayerPrefs.HasKey("ASDFLKJASFD2321-S01zk") && !form.ContainsKey("customerid"))
        {
            data.AddField("customerid", PlayerPrefs.GetString("ASDFLKJASFD2321-S01zk"));
        }
        // A linked device signs in with the session the server gave it.
        if (PlayerPrefs.HasKey("ASDFLKJASFD2321-O1000zk"))
        {
            data.AddField("sessionid", PlayerPrefs.GetString("ASDFLKJASFD2321-O1000zk"));
        }

        UnityWebRequest www = UnityWebRequest.Post(serverUrl, data);
        yield return www.Send();

        Util.DebugLog("AjaxRequest " + form["postaction"] + " -> " + www.downloadHandler.text);
        callback(www);
        Destroy(this);
    }
}
