/// <summary>
/// Starts the Facebook SDK. This platform has no Facebook app, so there is nothing to start.
/// </summary>
public static class FacebookManager
{
    public static void FacebookActivate()
    {
        Util.DebugLog("FacebookManager: no Facebook SDK on this platform");
    }
}
