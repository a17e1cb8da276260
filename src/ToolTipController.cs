using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tool tips: a hidden "ToolTip" object with a Text under the element it explains; tapping the
/// element shows its tip (hiding any other) and tapping again hides it.
/// </summary>
public class ToolTipController
{
    static ToolTipController instance;
    GameObject shownToolTip;

    public static ToolTipController Instance()
    {
        if (instance == null)
        {
            instance = new ToolTipController();
        }
        return instance;
    }

    public GameObject CreateToolTip(string text, Transform anchor)
    {
        GameObject toolTip = new GameObject("ToolTip");
        toolTip.transform.SetParent(anchor, false);
        toolTip.AddComponent<Text>().text = text;
        toolTip.SetActive(false);
        return toolTip;
    }

    public void ShowToolTip(GameObject toolTip, Transform anchor)
    {
        bool show = !toolTip.activeSelf;
        if (shownToolTip != null && shownToolTip != toolTip)
        {
            shownToolTip.SetActive(false);
        }
        toolTip.transform.SetParent(anchor, false);
        toolTip.SetActive(show);
        shownToolTip = show ? toolTip : null;
        if (show)
        {
            Util.DebugLog("ToolTip: " + toolTip.GetComponent<Text>().text);
        }
    }
}
