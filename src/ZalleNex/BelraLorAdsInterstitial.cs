namespace ZalleNex
{
    public static class BelraLorAdsInterstitial
    {
        // Extras the ad server sent with the last interstitial; Unity Ads sends none.
        public static string lastServerExtras = string.Empty;
    }
}
