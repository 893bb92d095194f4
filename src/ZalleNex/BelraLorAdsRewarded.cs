namespace ZalleNex
{
    public static class BelraLorAdsRewarded
    {
        // Seconds a rewarded video may stay open without its callback (ads settings reward_watchdog_timer).
        public static int watchdogTimer = 0;

        // Extras the ad server sent with the last rewarded video; Unity Ads sends none.
        public static string lastServerExtras = string.Empty;
    }
}
