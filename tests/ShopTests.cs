/*
 * Checks the paid and account-side features: the no-ads quest and offer, the rate request, the
 * settings screen, analytics posting and screenshots. StartAtLevel writes a consented save at a
 * chosen level and restarts, so each scenario begins from a known level without playing up to it.
 * The no-ads test relies on the store declining a purchase until StoreStandIn.Pay is called for
 * that product. The analytics test routes the game's web traffic to a local HTTP server by setting
 * WWW_BASE_URL and unsets it afterwards.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class ShopTests
{
	static void Logged(string text) { Assert.Contains(Play.log, line => line.Contains(text)); }
	/// <summary>
	/// Plain UTC Unix seconds, used to place noads_special_start_time a number of hours back.
	/// </summary>
	static int Now { get { return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(); } }

	// A consented save at LEVEL whose level holds one spot at (-1.5, 1) one ball short of its goal.
	static void StartAtLevel(int level, Action<GameStorage> change = null)
	{
		Play.EditSave(s => {
			s.GDPRconsent = true;
			s.level = s.level_saved_id = level;
			// score 5 against goal 6 leaves the spot one ball from bursting, so a short hold
			// finishes the level.
			s.level_spots_v3 = new[] { new GameStorageSpot { ball = 1, spot = 1, score = 5, goal = 6 } };
			if (change != null) change(s);
		});
		Play.Start();
		Play.Do("wait 2");
	}

	[Fact]
	public void NoAdsQuestOffersFromItsLevelADeclinedPurchaseChangesNothingAPaidOneRemovesAdsForGood()
	{
		Play.FreshToLevel1();
		Assert.DoesNotContain("QuestNoAdsButtonText", Play.Do("show"));

		// Past the offer window the quest button buys the plain product, which the store declines.
		StartAtLevel(5, s => s.noads_special_start_time = Now - 25 * 3600);
		string screen = Play.Do("show");
		Assert.Contains("QuestNoAdsButtonText", screen);
		Assert.DoesNotContain("NoAdsTitle", screen);
		Play.Do("click QuestNoAdsButton");
		Logged("payment for " + Purchaser.productNoADS + " declined");

		// After the quiet hours a new offer window opens the special offer at once; declined, it changes nothing.
		StartAtLevel(5, s => s.noads_special_start_time = Now - 73 * 3600);
		screen = Play.Do("show");
		Assert.Contains("NoAdsTitle (0, 300): No ads: special offer", screen);
		Assert.Contains("NoAdsPrice (0, 100): $1.99", screen);
		Assert.DoesNotContain("NoAdsTitle", Play.Do("click NoAdsBuyButton", "show"));
		Assert.False(Play.Game.storage.noAdsEnabled);
		Assert.True(Advertisement.Banner.isShowing);

		// After this the store accepts the special product, so the next buy goes through.
		StoreStandIn.Pay(Purchaser.productNoADSSpecial);
		Assert.Contains("NoAdsTitle", Play.Do("click QuestNoAdsButton", "show"));
		screen = Play.Do("click NoAdsBuyButton", "wait 2", "show");
		Assert.DoesNotContain("QuestNoAdsButtonText", screen);
		Assert.True(Play.Game.storage.noAdsEnabled);
		Assert.False(Advertisement.Banner.isShowing);

		Play.Start();
		screen = Play.Do("wait 3", "show");
		Assert.DoesNotContain("NoAdsTitle", screen);
		Assert.DoesNotContain("QuestNoAdsButtonText", screen);
		Assert.False(Advertisement.Banner.isShowing);

		// On a new device the store's receipt turns no-ads on again.
		Play.Fresh();
		// Pay comes before the consent screen is answered; the no-ads purchase is taken up on a
		// brand new save.
		StoreStandIn.Pay(Purchaser.productNoADS);
		Play.Do("wait 1", "click GDPRAcceptButton", "click GDPROKButton", "wait 2");
		Assert.True(Play.Game.storage.noAdsEnabled);
		Assert.False(Advertisement.Banner.isShowing);
		Play.NoExceptions();
	}

	[Fact]
	public void RateRequestShowsOnceAtItsLevelRateOpensTheStorePageLaterCloses()
	{
		// Each button gets its own fresh save; the request shows at level 4 but not at level 2.
		foreach (string button in new[] { "RateLaterButton", "RateButton" }) {
			Play.Fresh();
			StartAtLevel(2);
			Assert.DoesNotContain("RateTitle", Play.Do("hold -1.5 1.5 3", "wait 1", "show"));
			StartAtLevel(4);
			Assert.Contains("RateTitle (0, 300): Enjoying the game?", Play.Do("hold -1.5 1.5 3", "wait 1", "show"));
			Assert.DoesNotContain("RateTitle", Play.Do("click " + button, "show"));
		}
		// One of the passes opens the store page, which only logs here because no browser is
		// present.
		Logged("OpenURL: no browser on this device, market://details?id=com.brararel.ballscontrol not opened");
		Assert.True(Play.Game.storage.reviewRequestShowed);

		StartAtLevel(5);
		// Once reviewRequestShowed is set, a later level shows no request.
		Assert.DoesNotContain("RateTitle", Play.Do("hold -1.5 1.5 3", "wait 1", "show"));
		Play.NoExceptions();
	}

	[Fact]
	public void SettingsToggleSoundAndVibrationRestoreShowLeaderboardsAndWithdrawConsent()
	{
		Play.FreshToLevel1();
		// Cleared so only the haptics from the settings clicks are counted.
		TapticPlugin.calls.Clear();
		string screen = Play.Do("click SettingsButton", "click SettingsSoundButton", "click SettingsVibroButton", "show");
		Assert.Contains("SettingsSoundButtonText (0, 180): Sound: off", screen);
		Assert.Contains("SettingsVibroButtonText (0, 80): Vibration: on", screen);
		Assert.Same(Play.Game.uiSoundOff, GameObject.Find("SettingsSoundButton").GetComponent<Image>().sprite);
		Assert.Equal(new[] { "LightFeedback" }, TapticPlugin.calls);
		Play.Do("click SettingsCloseButton");

		Play.Start();
		// The dump is taken twice, so the screen text holds the restored settings and then the
		// toggled ones. Turning vibration off adds no LightFeedback, so calls still holds one
		// entry.
		screen = Play.Do("wait 2", "click SettingsButton", "show", "click SettingsSoundButton", "click SettingsVibroButton", "show");
		Assert.Contains("Sound: off", screen);
		Assert.Contains("Sound: on", screen);
		Assert.Contains("Vibration: off", screen);
		Assert.Equal(new[] { "LightFeedback" }, TapticPlugin.calls);

		Play.Do("click SettingsRestoreButton", "click SettingsLeaderboardsButton");
		Logged("RestorePurchases FAIL. Not supported on this platform. Current = Android");
		Assert.Contains(Play.log, line => line.StartsWith("Log:   LEADERBOARD_WORLD1_ID "));

		screen = Play.Do("click SettingsWithdrawConsentButton", "click WithdrawConsentCancelButton", "show");
		Assert.Contains("SettingsTitle", screen);
		Assert.DoesNotContain("WithdrawConsentText", screen);
		screen = Play.Do("click SettingsWithdrawConsentButton", "click WithdrawConsentConfirmButton", "wait 1", "show");
		Assert.DoesNotContain("SettingsTitle", screen);
		Assert.Contains("GDPRTitle", screen);
		Assert.False(Play.Game.storage.GDPRconsent);

		// A score other than 0 after the hold shows play resumes once consent is given again.
		screen = Play.Do("click GDPRAcceptButton", "click GDPROKButton", "wait 2", "hold -1.5 1.5 3", "show");
		Assert.DoesNotContain("GDPRTitle", screen);
		Assert.DoesNotContain("UIScoreText (0, 600): 0\n", screen);
		Assert.True(Play.Game.storage.GDPRconsent);
		Play.NoExceptions();
	}

	[Fact]
	public void AnalyticsEventsArePostedAsJsonLinesAndAFailedPostLetsTheGameGoOn()
	{
		// Binding port 0 lets the system choose a free port, which the server then takes.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		HttpListener server = new HttpListener();
		server.Prefixes.Add(url + "/");
		server.Start();
		StringBuilder posted = new StringBuilder();
		Task.Run(() => {
			while (server.IsListening) {
				HttpListenerContext context = server.GetContext();
				// The config request (a GET) finds nothing, so the game keeps its shipped config.
				context.Response.StatusCode = context.Request.HttpMethod == "POST" ? 200 : 404;
				// Bodies are appended under a lock because the listener thread writes while the
				// test reads after Stop.
				lock (posted) posted.Append(new StreamReader(context.Request.InputStream).ReadToEnd());
				context.Response.Close(Encoding.UTF8.GetBytes("ok"), false);
			}
		});
		try {
			Environment.SetEnvironmentVariable("WWW_BASE_URL", url);
			Play.FreshToLevel1();
			Play.Do("wait 2");
		} finally {
			Environment.SetEnvironmentVariable("WWW_BASE_URL", null);
			server.Stop();
		}
		string[] lines = posted.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries);
		Assert.Contains(lines, line => JsonUtility.FromJson<GameEvent>(line).eventName == "game_start");
		GameEvent start = JsonUtility.FromJson<GameEvent>(Array.Find(lines, line => line.Contains("\"level_start\"")));
		Assert.Equal(1, start.world);
		Assert.Equal(1, start.level);
		Assert.DoesNotContain(Play.log, line => line.Contains("Bad response"));

		// With the server stopped the post fails; the game logs a bad response and still shows
		// level 1.
		Play.Start();
		Assert.Contains("UILevelText (0, 540): Level 1", Play.Do("wait 2", "show"));
		Logged("Bad response from analytics backend");
		Play.NoExceptions();
	}

	[Fact]
	public void SpaceKeyWritesAScreenshot()
	{
		Play.FreshToLevel1();
		Play.Do("key space", "key space");
		// Both files are checked before deletion, so they are removed even when the assert fails.
		bool written = File.Exists("Screenshot0000.png") && File.Exists("Screenshot0001.png");
		File.Delete("Screenshot0000.png");
		File.Delete("Screenshot0001.png");
		Assert.True(written);
	}
}
