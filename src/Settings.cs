using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On "Settings": the settings modal's toggles. Music and Sfx are the 0/1 prefs "Music" and
/// "Sfx"; each toggle relabels its button on/off (green/red) as the modal draws it.
/// </summary>
public class Settings : MonoBehaviour
{
	static readonly Color green = new Color(0.0f, 1.0f, 0.0f);
	static readonly Color red = new Color(1.0f, 0.0f, 0.0f);

	// The stored Facebook id; a missing or zero id is not connected.
	const string facebookIDPref = "234asdf2143sadfb1";

	public void ShowCredits()
	{
		transform.Find("CreditsPanel").gameObject.SetActive(true);
	}

	public void MusicEnabled(Button button)
	{
		PlayerPrefs.SetInt("Music", 1 - PlayerPrefs.GetInt("Music"));
		GameObject.Find("MainScreen").transform.Find("Audio Source").GetComponent<AudioSource>().volume = PlayerPrefs.GetInt("Music") * 0.5f;
		SetLabel(button, "MusicEnabledText", PlayerPrefs.GetInt("Music") == 1, "settings-on", "settings-off");
	}

	public void SfxEnabled(Button button)
	{
		PlayerPrefs.SetInt("Sfx", 1 - PlayerPrefs.GetInt("Sfx"));
		SetLabel(button, "SfxEnabledText", PlayerPrefs.GetInt("Sfx") == 1, "settings-on", "settings-off");
	}

	/// <summary>Connected: forgets the Facebook id. Not connected: starts the Facebook SDK.</summary>
	public void FacebookConnectToggle(Button button)
	{
		long facebookID;
		if (long.TryParse(PlayerPrefs.GetString(facebookIDPref), out facebookID) && facebookID != 0L)
		{
			PlayerPrefs.DeleteKey(facebookIDPref);
		}
		else
		{
			FacebookManager.FacebookActivate();
		}
		bool connected = long.TryParse(PlayerPrefs.GetString(facebookIDPref), out facebookID) && facebookID != 0L;
		SetLabel(button, "FacebookConnectedText", connected, "settings-connected", "settings-disconnected");
	}

	/// <summary>Signs in to Google Play when signed out (the plugin gives no sign-out here).</summary>
	public void SocialUserConnectToggle(Button button)
	{
		if (!Social.localUser.authenticated)
		{
			PlayGamesPlatform.Instance.Authenticate((bool success) => {
				SetLabel(button, "PlayServicesConnectedText", success, "settings-connected", "settings-disconnected");
			});
		}
	}

	static void SetLabel(Button button, string textName, bool on, string onKey, string offKey)
	{
		button.transform.Find(textName).GetComponentInChildren<Text>().text = Translation.GetText(on ? onKey : offKey);
		button.GetComponent<SpriteRenderer>().color = on ? green : red;
	}
}
