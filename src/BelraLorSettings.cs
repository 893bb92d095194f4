/*
 * Serializable holder for third-party keys and ad unit identifiers; every field defaults to an
 * empty string except the Tenjin key, which starts as placeholder text.
 */
using System;

[Serializable]
public class BelraLorSettings
{
	public string FacebookID = string.Empty;
	public string GameAnalyticsIOSGameKey = string.Empty;
	public string GameAnalyticsIOSSecretKey = string.Empty;
	public string GameAnalyticsAndroidGameKey = string.Empty;
	public string GameAnalyticsAndroidSecretKey = string.Empty;
	public string TenjinApiKey = "YOUR_TENJIN_API_KEY";
	public string AdUnitBanner = string.Empty;
	public string AdUnitInterstitial = string.Empty;
	public string AdUnitRewarded = string.Empty;
}
