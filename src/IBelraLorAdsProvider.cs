/// <summary>
/// The ad network that BelraLor hands its banner, interstitial and rewarded videos to.
/// </summary>
public interface IBelraLorAdsProvider
{
    void Init();
    void ShowBanner(System.Action<float> onBannerDisplayed);
    void HideBanner();
    bool IsRewardedVideoAvailable();
    void ShowRewardedVideo(System.Action<bool> onComplete);
    void ShowInterstitial(System.Action onComplete);
}
