using System.Collections;
using UnityEngine;

/// <summary>
/// The menu's side-by-side screens on "ScreenScroller": -2 shop, -1 squad, 0 main, 1 clubs,
/// 2 challenges and tournaments. Moving to a screen slides the scroller by whole screen widths;
/// the vertical offset scrolls within the shop, up to shopMaxY.
/// </summary>
public class ScreenController : MonoBehaviour
{
    public int currentScreen;
    public float shopMaxY;
    public float squadMaxY;

    public void MoveToScreen(int screen)
    {
        currentScreen = screen;
        transform.localPosition = new Vector3(-screen * Screen.width, 0f, transform.localPosition.z);
        Util.DebugLog("Screen: " + screen);
    }

    /// <summary>
    /// Opens the shop scrolled to a section ("CashBuySection", "CoinsBuySection").
    /// </summary>
    public void MoveCameraToShopLink(string section)
    {
        MoveToScreen(-2);
        GameObject sectionObject = GameObject.Find(section);
        float y = sectionObject != null ? System.Math.Min(System.Math.Abs(sectionObject.transform.localPosition.y), shopMaxY) : 0f;
        transform.localPosition = new Vector3(transform.localPosition.x, y, transform.localPosition.z);
        Util.DebugLog("Shop section: " + section);
    }

    /// <summary>
    /// Keeps the top bar on screen for the given time, then restores it as it was.
    /// </summary>
    public void ShowTopBarForDuration(float seconds)
    {
        Transform topBar = GameObject.Find("OverlayCanvas").transform.Find("TopBar2(Clone)");
        if (topBar != null)
        {
            StartCoroutine(ShowTopBar(topBar.gameObject, seconds));
        }
    }

    IEnumerator ShowTopBar(GameObject topBar, float seconds)
    {
        bool wasActive = topBar.activeSelf;
        topBar.SetActive(true);
        yield return new WaitForSeconds(seconds);
        if (topBar != null)
        {
            topBar.SetActive(wasActive);
        }
    }
}
