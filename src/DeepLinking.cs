/// <summary>
/// Opens the part of the game a link asked for. This platform has no source of deep links.
/// </summary>
public static class DeepLinking
{
    public static void HandleDeepLinks()
    {
        Util.DebugLog("DeepLinking: no deep link to handle");
    }
}
