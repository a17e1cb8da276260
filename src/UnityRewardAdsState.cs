/// <summary>
/// State of rewarded videos: the name of the button that started the last one, where its reward is
/// shown. Set by the rewarded-video code.
/// </summary>
public static class UnityRewardAdsState
{
    public static string activeButton;
}
