using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Help and support: opens the help screen ("OverlayCanvas/HelpScreen(Clone)") and fills its
/// "FAQText" with the questions and answers the server sends for postaction "getfaq".
/// </summary>
public class HelpController : MonoBehaviour
{
    static HelpController instance;

    public static HelpController Instance()
    {
        if (instance == null)
        {
            instance = new GameObject("HelpController").AddComponent<HelpController>();
        }
        return instance;
    }

    public void LoadFAQ()
    {
        GameObject.Find("OverlayCanvas").transform.Find("HelpScreen(Clone)").gameObject.SetActive(true);

        Dictionary<string, string> formData = new Dictionary<string, string>();
        formData.Add("postaction", "getfaq");
        gameObject.AddComponent<AjaxRequest>().Post(formData, LoadFAQCallback);
    }

    void LoadFAQCallback(UnityWebRequest response)
    {
        FAQData faq = JsonUtility.FromJson<FAQDataDownload>(response.downloadHandler.text).faqData;
        if (faq == null)
        {
            return;
        }

        // catCnt[c] questions of category c follow each other in title and answer.
        string text = string.Empty;
        int question = 0;
        for (int c = 0; c < faq.catTitle.Count && c < faq.catCnt.Count; c++)
        {
            text += faq.catTitle[c] + "\n";
            for (int q = 0; q < faq.catCnt[c] && question < faq.title.Count && question < faq.answer.Count; q++, question++)
            {
                text += faq.title[question] + "\n" + faq.answer[question] + "\n\n";
            }
        }

        Transform helpScreen = GameObject.Find("OverlayCanvas").transform.Find("HelpScreen(Clone)");
        helpScreen.Find("FAQText").GetComponent<Text>().text = text;
        Util.DebugLog("FAQ:\n" + text);
        // The server counts the support messages as read once the help screen is shown.
        GameManager.instance.ResetSupportNotificationCount();
    }
}
