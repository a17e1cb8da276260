using UnityEngine;

/// <summary>
/// Touch swipes on "TouchInput" that scroll the menu screens; off while modals and overlays are
/// open.
/// </summary>
public class MobileInput : MonoBehaviour
{
    bool swipeEnabled = true;
    bool horizontalSwipeEnabled = true;

    public void SetSwipeState(bool enabled)
    {
        swipeEnabled = enabled;
    }

    public void SetHorizontalSwipeState(bool enabled)
    {
        horizontalSwipeEnabled = enabled;
    }
}
