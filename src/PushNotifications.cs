using UnityEngine;

/// <summary>
/// Push notifications on "NotificationManager". This platform has no notification service.
/// </summary>
public class PushNotifications : MonoBehaviour
{
    public void Startup()
    {
        Util.DebugLog("PushNotifications: no notification service on this platform");
    }
}
