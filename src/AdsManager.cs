/*
 * Gates interstitial and rewarded video ads through static state, hands the actual display to
 * BelraLor, and reports outcomes through caller-supplied callbacks. Show picks ShowVideo or
 * ShowRewardedVideo by type string. Each records a start timestamp, sets isVideoShowing so later
 * requests are dropped, and stores the callbacks; the matching BelraLor callback then clears the
 * flag, credits elapsed time to BoostManager and runs the stored callback. Init must run first,
 * since every path checks isEnabled.
 */
using UnityEngine;
using System.Collections;

public class AdsManager {
    private enum LoadingState {
        None,
        Idle,
        Banner,
        Video,
        Incentivized
    }

    private static LoadingState loadingState = LoadingState.None;
    private static float loadingIdleStart = 0f;

    private const string TYPE_VIDEO = "video";
    private const string TYPE_INCENTIVIZED = "incentivized";

    /// <summary>
    /// Stays false unless Init sees adsEnabled. While false, show requests complete immediately and
    /// rewarded video reports as loaded.
    /// </summary>
    private static bool isEnabled = false;
    private static bool isVideoShowing = false;
    /// <summary>
    /// Starts true; once IsVideoLocked clears it, nothing in this class sets it true again.
    /// </summary>
    private static bool isVideoLocked = true;
    private static bool isFetching = false;
    public static bool isBannerHidden = true;
    public static bool isBannerLoading = false;

    private static int lastFetchingVideo = 0;
    private static int lastFetchingReward = 0;
    private static int lastShowedTs = 0;

    private static int videoStartedAt = 0;
    private static int videoLastViewed = 0;
    private static int incentivizedLastViewed = 0;
    private static int incentivizedStartedAt = 0;
    private static bool incentivizedCompleted = false;

    /// <summary>
    /// One slot serves both ad kinds, which works because isVideoShowing stops a second show from
    /// starting until the first callback clears the flag.
    /// </summary>
    private static System.Action videoComplete = null;
    private static System.Action videoIncomplete = null;
    private static System.Action videoOnReady = null;
    private static System.Action incentivizedOnReady = null;

    private static string lastVideoTag = string.Empty;
    private static string lastIncentivizedTag = string.Empty;

    public const string TAG_LEVEL_COMPLETE = "level_complete";

    public static void Init() {
        if (BuildSettings.instance.adsEnabled) {
            isEnabled = true;
            isBannerLoading = false;
        }
    }

    /// <summary>
    /// Clears the in-progress flag without running any stored callback, so a show whose callback
    /// never arrives stops blocking later shows.
    /// </summary>
    public static void ResetVideoShowing() {
        if (isVideoShowing) {
            Debug.Log("AdsManager ResetVideoShowing");
        }
        isVideoShowing = false;
    }

    /// <summary>
    /// Polls every half second. When a LoadReady caller is waiting and a rewarded video becomes
    /// available, it calls that callback once and clears it. It exits at once if Init has not
    /// enabled ads.
    /// </summary>
    public static IEnumerator UpdateAdRoutine() {
        if (!isEnabled)
            yield break;

        while (true) {
            if (incentivizedOnReady != null) {
                if (rewardBasedVideoIsLoaded()) {
                    incentivizedOnReady();
                    incentivizedOnReady = null;
                }
            }

            yield return new WaitForSeconds(0.5f);
        }
    }

    public static void ShowBanner() {
        isBannerHidden = false;
        if (isEnabled) {
            Debug.Log("AdsManager loading banner");
            // The callback clears isBannerLoading once the banner reports its height.
            BelraLor.ShowBanner((float height) => {
                Debug.Log("AdsManager banner callback. height = " + height);
                isBannerLoading = false;
            });
            isBannerLoading = true;
        }
    }

    public static void HideBanner() {
        isBannerHidden = true;
        isBannerLoading = false;

        BelraLor.HideBanner();
    }

    /// <summary>
    /// An empty tag commits no event.
    /// </summary>
    static private void TrackTag(string tag) {
        if (tag != string.Empty) {
            GameEvent.DefaultCommit("ads_tag_" + tag);
        }
    }

    public static bool IsEnabled() {
        return isEnabled;
    }

    public static bool IsFullscreenAdsShowing() {
        return isVideoShowing;
    }

    public static void ShowMediationTestSuite() {
    }

    /// <summary>
    /// When ads are disabled or no rewarded video is loaded, onComplete runs at once, so the caller
    /// proceeds as if the ad finished. A request made while another ad shows is dropped with
    /// neither callback run.
    /// </summary>
    public static void ShowRewardedVideo(string tag, System.Action onComplete, System.Action onIncomplete) {
        if (!isEnabled || !rewardBasedVideoIsLoaded()) {
            onComplete();
            Debug.Log("AdsManager.ShowRewardedVideo FAILED");
            return;
        }
        
        if (isVideoShowing) {
            Debug.Log("AdsManager.ShowVideo skipping cause of isVideoShowing");
            return;
        }
        
        incentivizedStartedAt = GameStorage.getTimestamp();
        isVideoShowing = true;
        videoComplete = onComplete;
        videoIncomplete = onIncomplete;
        lastIncentivizedTag = tag;

        BelraLor.ShowRewardedVideo(RewardedVideoCallback);
    }

    /// <summary>
    /// Reports true when ads are disabled, so LoadReady and IsAvailable treat rewarded video as
    /// ready.
    /// </summary>
    private static bool rewardBasedVideoIsLoaded() {
        if (!isEnabled)
            return true;
        return BelraLor.IsRewardedVideoAvailable();
    }
    
    /// <summary>
    /// Unlocks permanently once worldFirst.Level() exceeds 5. At level 5 it stays locked; at level
    /// 6 it unlocks, and later calls return false without reading the level.
    /// </summary>
    private static bool IsVideoLocked() {
        if (isVideoLocked) {
            if (GameState.instance.worldFirst.Level() > 5) {
                isVideoLocked = false;
            } else {
                isVideoLocked = true;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Both windows must have passed. With video_skip_after_video_period at 60, a video viewed 60
    /// seconds ago gives 60 &lt;= 60 and returns false. At 61 seconds it passes, if the rewarded
    /// window has also passed.
    /// </summary>
    public static bool isVideoSkipPeriodPassed() {
        if (GameStorage.getTimestamp() - videoLastViewed <= GameSettings.instance.ads_settings.video_skip_after_video_period ||
            GameStorage.getTimestamp() - incentivizedLastViewed <= GameSettings.instance.ads_settings.video_skip_after_reward_period) 
        { 
            return false;
        }
        
        return true;
    }

    /// <summary>
    /// Rejections run in order: disabled, already showing, locked, skip period. Only the
    /// already-showing case drops the call without running onComplete.
    /// </summary>
    public static void ShowVideo(string tag, System.Action onComplete) {
        if (!isEnabled) {
            onComplete();
            Debug.Log("AdsManager.ShowVideo FAILED");
            return;
        }
        
        if (isVideoShowing) {
            Debug.Log("AdsManager.ShowVideo skipping cause of isVideoShowing");
            return;
        }

        if (IsVideoLocked()) {
            onComplete();
            Debug.Log("AdsManager.ShowVideo skipping cause of isVideoLocked");
            
            GameEvent.DefaultCommit("ads_locked_video");
            return;
        }    

        bool ignoreSkipPeriod = false;
        // A level-complete ad bypasses the skip period when the setting equals 1.
        if (tag == TAG_LEVEL_COMPLETE && GameSettings.instance.ads_settings.level_complete_ignore_video_skip == 1) {
            ignoreSkipPeriod = true;
        }

        if (!ignoreSkipPeriod && !isVideoSkipPeriodPassed()) {
            onComplete();
            Debug.Log("AdsManager.ShowVideo skipping cause of isVideoSkipPeriodPassed");
            
            GameEvent.DefaultCommit("ads_skip_video");
            return;
        }

        isVideoShowing = true;
        videoStartedAt = GameStorage.getTimestamp();
        videoComplete = onComplete;
        lastVideoTag = tag;

        BelraLor.ShowInterstitial(VideoCallback);
    }

    /// <summary>
    /// Elapsed seconds since the start are credited to BoostManager. Only shows lasting at least 3
    /// seconds are logged, tagged and restart the skip window, but shorter ones still run
    /// videoComplete.
    /// </summary>
    private static void VideoCallback() {
        lastShowedTs = GameStorage.getTimestamp();
        
        BoostManager.AddTimeToRunning(GameStorage.getTimestamp() - videoStartedAt);

        isVideoShowing = false;

        if (GameStorage.getTimestamp() - videoStartedAt >= 3) {
            GameEvent.DefaultCommit("ads_showed_video", ZalleNex.BelraLorAdsInterstitial.lastServerExtras);
            TrackTag(lastVideoTag);
            videoLastViewed = GameStorage.getTimestamp();
        }

        if (videoComplete != null)
            videoComplete();
    }

    /// <summary>
    /// The tag is tracked whether or not the video was completed. Only completion updates
    /// incentivizedLastViewed, which starts the reward skip window.
    /// </summary>
    private static void RewardedVideoCallback(bool completed) {
        lastShowedTs = GameStorage.getTimestamp();
        TrackTag(lastIncentivizedTag);

        BoostManager.AddTimeToRunning(GameStorage.getTimestamp() - incentivizedStartedAt);

        isVideoShowing = false;

        if (completed) {
            incentivizedLastViewed = GameStorage.getTimestamp();
            
            GameEvent.DefaultCommit("ads_complete_reward", ZalleNex.BelraLorAdsRewarded.lastServerExtras);
            
            if (videoComplete != null)
                videoComplete();
        } else {
            GameEvent.DefaultCommit("ads_incomplete_reward");

            if (videoIncomplete != null)
                videoIncomplete();
        }
    }

    public static void Show(string type, string tag, System.Action onComplete) {
        Show(type, tag, onComplete, null);
    }

    /// <summary>
    /// Unknown type strings run onComplete directly. onIncomplete is passed only to rewarded video.
    /// </summary>
    public static void Show(string type, string tag, System.Action onComplete, System.Action onIncomplete) {
        Debug.Log("AdsManager.Show " + type + " tag " + tag);

        bool isAdTypeBlocked = false;

        if (type == TYPE_VIDEO && !isAdTypeBlocked)
            ShowVideo(tag, onComplete);
        else if (type == TYPE_INCENTIVIZED && !isAdTypeBlocked)
            ShowRewardedVideo(tag, onComplete, onIncomplete);
        else
            onComplete();
    }

    /// <summary>
    /// Interstitial is reported ready at once. A rewarded request that is not yet loaded is stored
    /// for UpdateAdRoutine, replacing any callback already waiting. Other types never call onReady.
    /// </summary>
    public static void LoadReady(string type, System.Action onReady) {
        if (type == TYPE_VIDEO)
            onReady();
        else if (type == TYPE_INCENTIVIZED) {
            if (rewardBasedVideoIsLoaded())
                onReady();
            else
                incentivizedOnReady = onReady;
        }
    }

    /// <summary>
    /// Only rewarded video depends on availability; any other type string reports true.
    /// </summary>
    public static bool IsAvailable(string type) {
        if (type == TYPE_VIDEO) {
            return true;
        }
        else if (type == TYPE_INCENTIVIZED) {
            return rewardBasedVideoIsLoaded();
        }
        return true;
    }
}
