using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

namespace ZalleNex
{
    public class BelraLorAdsUnity : IBelraLorAdsProvider
    {
        // Implement from IBelraLorAdsProvider

        private BelraLorAdsBanner _banner;

        // placement names
        const string PLACEMENT_INTERSTITIAL = "video";
        const string PLACEMENT_REWARDED = "rewardedVideo";

        public BelraLorAdsUnity()
        {
        }

        public void Init()
        {
            Debug.Log("Initializing Unity Ads ...");

#if UNITY_IOS
        var platformGameId = "YOUR_IOS_GAME_ID";
#elif UNITY_ANDROID
            var platformGameId = "YOUR_ANDROID_GAME_ID";
#else
        var platformGameId = "";
#endif

            Advertisement.Initialize(platformGameId);

            _banner = new BelraLorAdsBanner(BelraLor.settings.AdUnitBanner);
        }


        public void ShowBanner(System.Action<float> onBannerDisplayed)
        {
            if (_banner == null) { return; }

            Debug.Log("Showing banner ...");
            _banner.OnAdShown += onBannerDisplayed;
            _banner.Show();
        }

        public void HideBanner()
        {
            if (_banner == null) { return; }

            Debug.Log("Hiding banner ...");
            _banner.Hide();
        }

        public bool IsRewardedVideoAvailable()
        {
            return Advertisement.IsReady(PLACEMENT_REWARDED);
        }

        public void ShowRewardedVideo(System.Action<bool> onComplete)
        {
            if (!Advertisement.IsReady(PLACEMENT_REWARDED))
            {
                Debug.Log("Rewarded video ad is not loaded yet.");
                onComplete?.Invoke(false);
                return;
            }

            var options = new ShowOptions();

            if (onComplete != null)
            {
                options.resultCallback = (result) =>
                {
                    onComplete.Invoke(result == ShowResult.Finished);
                };
            }

            Debug.Log("Displaying a rewarded video ad ...");

            Advertisement.Show(PLACEMENT_REWARDED, options);
        }

        public void ShowInterstitial(System.Action onComplete)
        {
            if (!Advertisement.IsReady(PLACEMENT_INTERSTITIAL))
            {
                Debug.Log("Interstitial ad is not loaded yet.");
                onComplete?.Invoke();
                return;
            }

            var options = new ShowOptions();

            if (onComplete != null)
            {
                options.resultCallback = (result) =>
                {
                    onComplete.Invoke();
                };
            }

            Debug.Log("Displaying a interstitial ad ...");

            Advertisement.Show(PLACEMENT_INTERSTITIAL, options);
        }
    }
}
