/*
 * Routes ad calls to one provider, created once consent handling is done, and forwards game and
 * purchase events to BelraLorTenjin. InitBeforeGDPR stores the settings, the GDPR calls set flags
 * on BelraLorGDPR, and InitAfterGDPR creates and initializes the Unity Ads provider. Every ad call
 * checks for that provider first.
 */
using System.Collections;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using ZalleNex;

/// <summary>
/// Ads, consent and attribution. Ads go to the provider made in InitAfterGDPR; until then no
/// rewarded video is available and ad requests are skipped.
/// </summary>
public static class BelraLor {
    public static BelraLorSettings settings;

    private static IBelraLorAdsProvider adsProvider = null;

    public static void InitBeforeGDPR(BelraLorSettings belraLorSettings) {
        settings = belraLorSettings;
    }

    /// <summary>
    /// Sets the initialized flag and finishes without waiting, so yielding on it never holds a
    /// caller up.
    /// </summary>
    public static IEnumerator GDPRInitialize() {
        BelraLorGDPR.initialized = true;
        yield break;
    }

    public static bool GDPRIsApplicable() {
        return Advertisement.IsGDPRApplicable();
    }

    public static void GDPRSetResolved() {
        BelraLorGDPR.resolved = true;
    }

    /// <summary>
    /// Passes consent to Unity Ads through its gdpr metadata before marking consent resolved.
    /// </summary>
    public static void GDPRGrantConsent() {
        MetaData gdprMetaData = new MetaData("gdpr");
        gdprMetaData.Set("consent", "true");
        Advertisement.SetMetaData(gdprMetaData);

        BelraLorGDPR.resolved = true;
    }

    public static void InitAfterGDPR() {
        adsProvider = new BelraLorAdsUnity();
        adsProvider.Init();

        BelraLorTenjin.Connect();
    }

    public static void ShowBanner(System.Action<float> onBannerDisplayed) {
        if (adsProvider == null) {
            // Unlike the video calls, no callback fires here while the provider is missing.
            return;
        }
        adsProvider.ShowBanner(onBannerDisplayed);
    }

    public static void HideBanner() {
        if (adsProvider == null) {
            return;
        }
        adsProvider.HideBanner();
    }

    public static bool IsRewardedVideoAvailable() {
        return adsProvider != null && adsProvider.IsRewardedVideoAvailable();
    }

    public static void ShowRewardedVideo(System.Action<bool> onComplete) {
        if (adsProvider == null) {
            // Callers still get their callback, reporting no reward, when ads are not yet set up.
            onComplete(false);
            return;
        }
        adsProvider.ShowRewardedVideo(onComplete);
    }

    public static void ShowInterstitial(System.Action onComplete) {
        if (adsProvider == null) {
            // Completes at once, so any flow that waits on the interstitial carries on.
            onComplete();
            return;
        }
        adsProvider.ShowInterstitial(onComplete);
    }

    public static void GameFinished(int level) {
        BelraLorTenjin.GameFinished(level);
    }

    public static void OnProcessPurchase(PurchaseEventArgs args) {
        BelraLorTenjin.OnProcessPurchase(args);
    }
}
