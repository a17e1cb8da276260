using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A short message on a toast object: shown at full opacity, hidden again after a few seconds.
/// </summary>
public class Toast : MonoBehaviour
{
    const float SHOW_SECONDS = 3f;

    public void Show(string message)
    {
        GetComponent<Text>().text = message;
        ShowSelf();
    }

    /// <summary>
    /// For the top toast panel: the message goes into the panel's Text.
    /// </summary>
    public void ShowTop(string message)
    {
        GetComponentInChildren<Text>().text = message;
        ShowSelf();
    }

    /// <summary>
    /// Shows whatever the toast's Text holds; callers may set it transparent first.
    /// </summary>
    public void ShowSelf()
    {
        gameObject.SetActive(true);
        Text text = GetComponentInChildren<Text>();
        Color colour = text.color;
        colour.a = 1f;
        text.color = colour;
        Util.DebugLog("Toast: " + text.text);

        StopAllCoroutines();
        StartCoroutine(HideAfterDelay());
    }

    IEnumerator HideAfterDelay()
    {
        yield return new WaitForSeconds(SHOW_SECONDS);
        gameObject.SetActive(false);
    }
}
