using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using SimpleJSON;
using UnityEngine.SceneManagement;

public class GhostLogin : MonoBehaviour
{
	private const int cid = 0;
	
	// Use this for initialization
	void Start ()
	{
		// Every PlayerPrefs key is cleared, including any stored login, before the menu loads.
		PlayerPrefs.DeleteAll();
		SceneManager.LoadScene("GeneratedMenu");
	}
	
	
	
	// Authorizes our ghost by sending the cid to the Web service and awaits the client ID
    IEnumerator GLoginRequest()
    {
        Debug.Log ("GhostLogin.GLoginRequest()");
    
		    // Set parameters
        WWWForm form = new WWWForm();
        // gcid is sent both as a form field and in the query string; the token, a setting, only in the form.
        form.AddField("gcid", cid.ToString());
        form.AddField("tok", Environment.GetEnvironmentVariable("GHOST_LOGIN_TOKEN") ?? string.Empty);
        
		    // Send our login request
        var www = UnityWebRequest.Post("https://game.example/glog.php?gcid="+cid.ToString(), form);
        yield return www.Send();

        // The callback runs only when there is no network or HTTP error.
        if (www.isNetworkError || www.isHttpError)
        {
        } else 
		    {
			    GLoginRequestCallback (www);
        }
    }

    
		  // Callback from our login request
    public void GLoginRequestCallback(UnityWebRequest response)
    {
        Debug.Log ("###GhostLogin.GLoginRequestCallback() error: "+response.error);
        Debug.Log ("###GhostLogin.GLoginRequestCallback() response: "+response.downloadHandler.text);
        
        //Wrap response in JSON
        JSONNode responseJson = JSON.Parse(response.downloadHandler.text);

        JSONNode customerData = responseJson["Data"];
        
        //Check if data is correct
        if (customerData != null)
        {
            Debug.Log ("###GLoginRequestCallback customerData exists");
            
			Debug.Log ("###GLoginRequestCallback customerData.CustomerID: "+(string)customerData["CustomerID"]);
			Debug.Log ("###GLoginRequestCallback customerData.PlatformUserID: "+(string)customerData["PlatformUserID"]);
			Debug.Log ("###GLoginRequestCallback customerData.PlatformUserName: "+(string)customerData["PlatformUserName"]);
			Debug.Log ("###GLoginRequestCallback customerData.Language: "+(string)customerData["Language"]);
			Debug.Log ("###GLoginRequestCallback customerData.Registered: "+(string)customerData["Registered"]);

			// One stored key is cleared before the new login is written. PlatformUserID is written
			// under two keys, and all values are kept as strings.
			PlayerPrefs.DeleteKey ("ASDFLKJASFD2321-O1000zk");
            PlayerPrefs.SetString("ASDFLKJASFD2321-L03zk", (string)customerData["PlatformUserID"]);
			PlayerPrefs.SetString("ASDFLKJASFD2321-L04zk", (string)customerData["PlatformUserName"]);
            PlayerPrefs.SetString("ASDFLKJASFD2321-S01zk", (string)customerData["CustomerID"]);
			PlayerPrefs.SetString("ASDFLKJASFD2321-O2000zk", (string)customerData["PlatformUserID"]);

			Debug.Log ("Logged in as customer: "+PlayerPrefs.GetString("ASDFLKJASFD2321-S01zk"));

			//Load menu
            SceneManager.LoadScene("GeneratedMenu");
        }
    }
}
