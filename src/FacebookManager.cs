using Facebook.Unity;

/// <summary>
/// Starts the Facebook SDK once, then tells it of each activation of the app.
/// </summary>
public static class FacebookManager
{
    public static void FacebookActivate()
    {
        if (FB.IsInitialized) {
            FB.ActivateApp();
        }
        else {
            FB.Init(FB.ActivateApp);
        }
    }
}
