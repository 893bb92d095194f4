/*
 * Wraps Unity Ads banner display for one ad unit. Show places the banner at bottom centre and,
 * through showCallback, passes the fixed height to whatever subscribed to OnAdShown. Hide hides it
 * again.
 */
using UnityEngine;
using UnityEngine.Advertisements;

namespace ZalleNex
{
    public class BelraLorAdsBanner
    {
        // Unity Ads banners are 320x50.
        const float BANNER_HEIGHT = 50f;

        // Called once, on the next shown banner, with the banner's height.
        public event System.Action<float> OnAdShown;

        private string _adUnit;

        public BelraLorAdsBanner(string adUnit)
        {
            _adUnit = adUnit;
        }

        public void Show()
        {
            var options = new BannerOptions();
            options.showCallback = () =>
            {
                var onAdShown = OnAdShown;
                // Cleared before invoking, so a handler that subscribes again during the call
                // waits for the next banner instead of being dropped.
                OnAdShown = null;
                onAdShown?.Invoke(BANNER_HEIGHT);
            };

            Advertisement.Banner.SetPosition(BannerPosition.BOTTOM_CENTER);
            Advertisement.Banner.Show(_adUnit, options);
        }

        public void Hide()
        {
            Advertisement.Banner.Hide();
        }
    }
}
