using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A message box over everything else: "InfoBoxCanvas/InfoBox" with the Texts "Title" and "Text"
/// and one Button per InfoBoxButton ("Button0", "Button1", ...). Only one box is open at a time.
/// </summary>
public static class InfoBox
{
    static GameObject box;
    static bool boxCloseable;

    /// <summary>
    /// closeable: the back button may close the box. closeOnAction: any button closes it before its
    /// action runs (a close button always does).
    /// </summary>
    public static void Show(string title, string text, InfoBoxButton[] buttons, bool closeable, bool closeOnAction)
    {
        Close();

        box = new GameObject("InfoBox");
        box.transform.SetParent(GameObject.Find("InfoBoxCanvas").transform, false);
        boxCloseable = closeable;
        AddChild(box, "Title", title);
        AddChild(box, "Text", text);

        string labels = string.Empty;
        for (int i = 0; i < buttons.Length; i++)
        {
            InfoBoxButton infoButton = buttons[i];
            GameObject buttonObject = AddChild(box, "Button" + i, null);
            AddChild(buttonObject, "Text", infoButton.label);
            buttonObject.AddComponent<Button>().onClick.AddListener(delegate {
                if (closeOnAction || infoButton.action == 0)
                {
                    Close();
                }
                RunAction(infoButton.action);
            });
            labels += " [" + infoButton.label + "]";
        }

        Util.DebugLog("InfoBox: " + title + " | " + text + labels);
    }

    /// <summary>
    /// True when a box was open. A box that may not be closed stays open but still takes the back
    /// button.
    /// </summary>
    public static bool CloseIfOpen()
    {
        if (box == null)
        {
            return false;
        }
        if (boxCloseable)
        {
            Close();
        }
        return true;
    }

    static GameObject AddChild(GameObject parent, string name, string text)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        if (text != null)
        {
            child.AddComponent<Text>().text = text;
        }
        return child;
    }

    static void Close()
    {
        if (box != null)
        {
            // Hidden at once, so that a lookup by path finds the next box and not this one.
            box.SetActive(false);
            Object.Destroy(box);
        }
        box = null;
    }

    static void RunAction(int action)
    {
        switch (action)
        {
            case 1:
                GameManager.instance.AuthenticateUser();
                break;
            case 2:
                Application.Quit();
                break;
            case 6:
                GameObject.Find("Multiplayer").GetComponent<PhotonMultiplayer>().StartTutorialGame(0, 0);
                break;
        }
    }
}
