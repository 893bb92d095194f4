// Stand-in for Unity Ads (UnityEngine.Advertisements): ready after Initialize, ads finish at once, banner, consent applies.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }
	public enum BannerPosition { TOP_LEFT, TOP_CENTER, TOP_RIGHT, BOTTOM_LEFT, BOTTOM_CENTER, BOTTOM_RIGHT, CENTER }

	public class ShowOptions {
		public Action<ShowResult> resultCallback;
	}

	public class BannerOptions {
		public delegate void BannerCallback();
		public BannerCallback showCallback, hideCallback, clickCallback;
	}

	public class MetaData {
		public string category;
		readonly Dictionary<string, object> values = new Dictionary<string, object>();
		public MetaData(string category) { this.category = category; }
		public void Set(string key, object value) { values[key] = value; }
		public object Get(string key) { return values.TryGetValue(key, out object v) ? v : null; }
		public IDictionary<string, object> Values() { return values; }
	}

	public static class Advertisement {
		public static bool isInitialized { get; private set; }

		public static void Initialize(string gameId, bool testMode = false) {
			Debug.Log("Unity Ads: initialized with game id " + gameId);
			isInitialized = true;
		}

		// Whether consent rules apply to this user, as the ad network answers it.
		public static bool IsGDPRApplicable() { return true; }

		public static void SetMetaData(MetaData metaData) {
			foreach (var kv in metaData.Values()) Debug.Log("Unity Ads: metadata " + metaData.category + "." + kv.Key + " = " + kv.Value);
		}

		/// <summary>
		/// Every placement counts as ready once initialized; in Unity Ads readiness is per
		/// placement and waits for an ad to load.
		/// </summary>
		public static bool IsReady(string placementId) { return isInitialized; }

		/// <summary>
		/// The result callback runs before Show returns; in Unity Ads it comes only after the ad
		/// has closed.
		/// </summary>
		public static void Show(string placementId, ShowOptions options) {
			ShowResult result = IsReady(placementId) ? ShowResult.Finished : ShowResult.Failed;
			Debug.Log("Unity Ads: ad " + placementId + " " + result);
			if (options != null && options.resultCallback != null) options.resultCallback(result);
		}

		public static class Banner {
			public static bool isLoaded { get; private set; }
			public static bool isShowing { get; private set; }
			public static BannerPosition position = BannerPosition.BOTTOM_CENTER;
			static BannerOptions shown;

			public static void SetPosition(BannerPosition bannerPosition) { position = bannerPosition; }

			public static void Show(string placementId, BannerOptions options = null) {
				if (!isInitialized) { Debug.Log("Unity Ads: banner " + placementId + " not shown, not initialized"); return; }
				Debug.Log("Unity Ads: banner " + placementId + " shown at " + position);
				isLoaded = isShowing = true;
				shown = options;
				if (options != null && options.showCallback != null) options.showCallback();
			}

			public static void Hide(bool destroy = false) {
				if (!isShowing) return;
				Debug.Log("Unity Ads: banner hidden");
				isShowing = false;
				if (destroy) isLoaded = false;
				if (shown != null && shown.hideCallback != null) shown.hideCallback();
			}
		}
	}
}
