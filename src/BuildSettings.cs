/*
 * Builds one per-app configuration of ad flags and service keys, chosen by comparing the running
 * application identifier against three fixed values the first time instance is read. Each builder
 * creates a new BuildSettings, turns ads on, fills a new BelraLorSettings with app keys and
 * banner, interstitial and rewarded ad unit ids, and attaches it. The result is kept in a static
 * field, so later reads return the same object, and any change made through it is seen by every
 * caller.
 */
using UnityEngine;

public class BuildSettings
{
    /// <summary>
    /// Each of the three builders sets this to true; they leave debugEnabled and videoProduction at
    /// false.
    /// </summary>
    public bool adsEnabled;
    public bool debugEnabled;
    public bool videoProduction;

    public BelraLorSettings belraLorSettings;

    private static BuildSettings _instance = null;

    public static BuildSettings instance
    {
        get
        {
            // The selection runs only while _instance is null. When no identifier matches, it
            // stays null, so each read repeats the comparisons and returns null.
            if (_instance == null)
            {
                // String == is case-sensitive, so the iOS and Android identifiers, which differ
                // only in letter case, select different builders.
                if (Application.identifier == "com.brararel.BallsControl")
                {
                    Debug.Log("Found config for iOS com.brararel.BallsControl");
                    _instance = GetBallsControl();
                }
                else if (Application.identifier == "com.lansaza.IdleColorBalls")
                {
                    Debug.Log("Found config for iOS com.lansaza.IdleColorBalls");
                    _instance = GetIdleColorBalls();
                }
                else if (Application.identifier == "com.brararel.ballscontrol")
                {
                    Debug.Log("Found config for Android com.brararel.ballscontrol");
                    _instance = GetBallsControlAndroid();
                }
            }

            return _instance;
        }
    }

    /// <summary>
    /// iOS builder for the first identifier: it sets the iOS analytics key pair and picks debug or
    /// release ad unit ids from debugEnabled.
    /// </summary>
    private static BuildSettings GetBallsControl()
    {
        var buildSettings = new BuildSettings();

        buildSettings.adsEnabled = true;

        var belraLorSettings = new BelraLorSettings();

        belraLorSettings.FacebookID = "YOUR_FACEBOOK_APP_ID";
        belraLorSettings.GameAnalyticsIOSGameKey = "YOUR_GAMEANALYTICS_IOS_GAME_KEY";
        belraLorSettings.GameAnalyticsIOSSecretKey = "YOUR_GAMEANALYTICS_IOS_SECRET_KEY";
        if (buildSettings.debugEnabled)
        {
            belraLorSettings.AdUnitBanner = "YOUR_IOS_DEBUG_BANNER_AD_UNIT";
            belraLorSettings.AdUnitInterstitial = "YOUR_IOS_DEBUG_INTERSTITIAL_AD_UNIT";
            belraLorSettings.AdUnitRewarded = "YOUR_IOS_DEBUG_REWARDED_AD_UNIT";
        }
        else
        {
            belraLorSettings.AdUnitBanner = "YOUR_IOS_BANNER_AD_UNIT";
            belraLorSettings.AdUnitInterstitial = "YOUR_IOS_INTERSTITIAL_AD_UNIT";
            belraLorSettings.AdUnitRewarded = "YOUR_IOS_REWARDED_AD_UNIT";
        }
        buildSettings.belraLorSettings = belraLorSettings;

        return buildSettings;
    }

    /// <summary>
    /// Android counterpart of GetBallsControl: it fills the Android analytics key pair instead of
    /// the iOS pair and leaves the iOS fields unset.
    /// </summary>
    private static BuildSettings GetBallsControlAndroid()
    {
        var buildSettings = new BuildSettings();

        buildSettings.adsEnabled = true;

        var belraLorSettings = new BelraLorSettings();

        belraLorSettings.FacebookID = "YOUR_FACEBOOK_APP_ID";
        belraLorSettings.GameAnalyticsAndroidGameKey = "YOUR_GAMEANALYTICS_ANDROID_GAME_KEY";
        belraLorSettings.GameAnalyticsAndroidSecretKey = "YOUR_GAMEANALYTICS_ANDROID_SECRET_KEY";
        if (buildSettings.debugEnabled)
        {
            belraLorSettings.AdUnitBanner = "YOUR_ANDROID_DEBUG_BANNER_AD_UNIT";
            belraLorSettings.AdUnitInterstitial = "YOUR_ANDROID_DEBUG_INTERSTITIAL_AD_UNIT";
            belraLorSettings.AdUnitRewarded = "YOUR_ANDROID_DEBUG_REWARDED_AD_UNIT";
        }
        else
        {
            belraLorSettings.AdUnitBanner = "YOUR_ANDROID_BANNER_AD_UNIT";
            belraLorSettings.AdUnitInterstitial = "YOUR_ANDROID_INTERSTITIAL_AD_UNIT";
            belraLorSettings.AdUnitRewarded = "YOUR_ANDROID_REWARDED_AD_UNIT";
        }
        buildSettings.belraLorSettings = belraLorSettings;

        return buildSettings;
    }

    /// <summary>
    /// Unlike the other two builders, this one has no debug branch and always assigns its single
    /// set of ad unit ids.
    /// </summary>
    private static BuildSettings GetIdleColorBalls()
    {
        var buildSettings = new BuildSettings();

        buildSettings.adsEnabled = true;

        var belraLorSettings = new BelraLorSettings();

        belraLorSettings.FacebookID = "YOUR_IDLE_FACEBOOK_APP_ID";
        belraLorSettings.GameAnalyticsIOSGameKey = "YOUR_IDLE_GAMEANALYTICS_IOS_GAME_KEY";
        belraLorSettings.GameAnalyticsIOSSecretKey = "YOUR_IDLE_GAMEANALYTICS_IOS_SECRET_KEY";
        belraLorSettings.AdUnitBanner = "YOUR_IDLE_BANNER_AD_UNIT";
        belraLorSettings.AdUnitInterstitial = "YOUR_IDLE_INTERSTITIAL_AD_UNIT";
        belraLorSettings.AdUnitRewarded = "YOUR_IDLE_REWARDED_AD_UNIT";
        buildSettings.belraLorSettings = belraLorSettings;

        return buildSettings;
    }
}
