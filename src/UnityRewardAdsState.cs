/// <summary>
/// State of rewarded videos: the name of the button that started the last one, where its reward is
/// shown. Set by GameManager.giveRewardVideoCash from the button name it sends.
/// </summary>
public static class UnityRewardAdsState
{
    public static string activeButton;
}
