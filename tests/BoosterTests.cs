/*
 * Drives the game through the Play harness with scripted commands ("wait s", "click name [n]",
 * "hold x y s", "show") and checks boosters, the booster quest and its tutorial, and ads against
 * the rendered screen text and the lines in Play.log. Each test begins at Play.FreshToLevel1;
 * Play.EditSave changes or reads the save, and Play.Start restarts from it, so only saved state
 * carries across a restart. Count and Logged turn screen text and log lines into numbers the
 * asserts can compare.
 */
using System.Linq;
using Xunit;

public class BoosterTests
{
	/// <summary>
	/// Counts the screen lines whose trimmed end is the given text; each booster button that can be
	/// started shows a line ending in ": Boost", so four such lines mean all four are free.
	/// </summary>
	static int Count(string text, string end) { return text.Split('\n').Count(line => line.TrimEnd().EndsWith(end)); }

	/// <summary>
	/// Plain substring match, so "tag booster" counts every ad shown for any booster.
	/// </summary>
	static int Logged(string part) { return Play.log.Count(line => line.Contains(part)); }

	// A saved level of two spots at level 1's places: spot 1 (-1.5, 1.5) and spot 2 (1.5, 1.5).
	static void SavedLevel(GameStorage s, int level, int ball2, int goal) {
		// The spots below belong to this same level: spot 1 always holds ball 1 (red), spot 2
		// holds ball2, and both get the same goal.
		s.level = s.level_saved_id = level;
		s.level_spots_v3 = new[] { new GameStorageSpot { ball = 1, spot = 1, score = 0, goal = goal },
			new GameStorageSpot { ball = ball2, spot = 2, score = 0, goal = goal } };
		// Marks the tutorials and the review request as already seen, as a returning player's save
		// would have them.
		s.tutorial_unlocks = s.tutorial_upgrades = false;
		s.reviewRequestShowed = true;
	}

	[Fact]
	public void BoostersRunTwoAtOnceAfterTheirAdsTakeEffectAndIgnoreATapWhileHeld()
	{
		Play.FreshToLevel1();
		// ball_levels is indexed by ball id, as LevelTests.StartAt uses it; entries 1 to 6 are at
		// level 1 here.
		Play.EditSave(s => { s.ball_levels = new[] { 0, 1, 1, 1, 1, 1, 1 }; s.tutorial_unlocks = s.tutorial_upgrades = false; });
		Play.Start();
		string screen = Play.Do("wait 2", "show");
		Assert.Equal(4, Count(screen, ": Boost"));
		Assert.All(new[] { ": Score x2", ": Flood", ": Rainbow", ": Magnet" }, title => Assert.Contains(title, screen));

		Play.log.Clear();
		// Each click plays a rewarded ad tagged booster before its booster starts; the two started
		// boosters then stop showing Boost, leaving two.
		screen = Play.Do("click UIBoosterBoostBorder 1", "click UIBoosterBoostBorder 2", "show");
		Assert.Equal(2, Logged("AdsManager.Show incentivized tag booster"));
		Assert.Equal(2, Count(screen, ": Boost"));
		Assert.True(BoostManager.IsScore && BoostManager.IsFlood);
		int most = 0;
		// Samples the ball count every 0.05 s for 3 s and keeps the highest count seen.
		for (int i = 0; i < 60; i++) {
			Play.Do("wait 0.05");
			most = System.Math.Max(most, Play.Game.balls.Count);
		}
		Assert.True(most > 17, "flood: up to 10 balls more than the 12 of a wave, " + most);
		// Score x2: each red ball counts 2, so each spot (goal 3) bursts at 4.
		Assert.Contains("UIScoreText (0, 600): 8", Play.Do("hold -1.5 1.5 3", "hold 1.5 1.5 3", "show"));
		// Skipping the bonus leaves the play before the save below is edited.
		Play.Do("wait 3", "click LevelBonusSkipButton");

		// Saved: flood runs on, score is held; then rainbow and magnet start.
		Play.EditSave(s => {
			// A goal of 1000 keeps both spots from bursting for the rest of the test.
			SavedLevel(s, 2, 2, 1000);
			// The score booster ended one second ago but is still held, so the click below plays
			// no ad and starts nothing, while flood keeps running from its saved end time.
			s.SetBoostEndAt(1, GameStorage.getTimestamp(false) - 1);
		});
		Play.Start();
		Play.log.Clear();
		Play.Do("wait 2", "click UIBoosterBoostBorder 1");
		Assert.Equal(0, Logged("tag booster"));
		Assert.True(BoostManager.IsFlood && !BoostManager.IsScore && BoostManager.score.AvaliableIn() > 0);
		// Two boosts have run in all: score x2 and flood from the first part.
		Assert.Equal(2, Play.Game.storage.boosts_run);

		Play.Do("click UIBoosterBoostBorder 3", "click UIBoosterBoostBorder 4");
		Assert.True(BoostManager.IsColor && BoostManager.IsMagneto);
		float farthest = 0;
		// Waits at most 5 s, stopping as soon as a ball steered towards its spot is seen more than
		// 1.2 away from it.
		for (int i = 0; i < 100 && farthest < 1.2f; i++) {
			Play.Do("wait 0.05");
			foreach (Ball b in Play.Game.balls.Where(b => b.autoTarget && b.targetSpot != null)) {
				farthest = System.Math.Max(farthest, (b.transform.position - b.targetSpot.transform.position).magnitude);
			}
		}
		Assert.True(farthest > 1.2f, "magnet: a ball pulled from beyond the normal 0.8, " + farthest);
		// Spot 1 holds the red ball (id 1) and sits at (-1.5, 1.5), the point held next.
		Spot red = Play.Game.spots.First(s => s.ball.id == 1);
		Play.Do("hold -1.5 1.5 0.5");
		// Rainbow: the red spot pulls the orange balls too (all but one that may come in the last frame).
		Ball[] orange = Play.Game.balls.Where(b => b.settings.id == 2).ToArray();
		// At least one orange ball must be pulled by the red spot, and at most one may still be
		// missing.
		Assert.InRange(orange.Count(b => b.targetSpot == red), System.Math.Max(1, orange.Length - 1), orange.Length);

		// A UI refresh shows the score booster free again at once.
		Play.Game.storage.SetBoostEndAt(1, 1);
		Play.Game.storage.SetBoostAvailableAt(1, 1);
		Play.Game.DoUpdateUI();
		Assert.Equal(1, Count(Play.Do("show"), ": Boost"));
		Play.NoExceptions();
	}

	[Fact]
	public void BoosterQuestCountsBallsItsPopupGivesTheFirstBoostAndTheTutorialPointsAtIt()
	{
		Play.FreshToLevel1();
		// The score of 200 is there for the click on the third ball panel below, which takes the
		// quest from 1/2 to 2/2.
		Play.EditSave(s => { s.ball_levels = new[] { 0, 1, 1 }; s.scoreBI = 200; s.tutorial_unlocks = s.tutorial_upgrades = false; });
		Play.Start();
		Assert.Contains("QuestBoosterButtonText (320, 370): 1/2", Play.Do("wait 2", "show"));
		// The quest's booster is still locked: a tap on it does nothing, OK closes.
		string screen = Play.Do("click QuestBoosterButton", "wait 1", "click UIBoosterBoostBorder", "show");
		Assert.Contains("AchievementTitle (0, 400): Booster quest", screen);
		Assert.False(BoostManager.IsScore);
		Assert.DoesNotContain("AchievementTitle", Play.Do("click AchievementOKButton", "show"));

		Play.log.Clear();
		screen = Play.Do("click UIBallPanel(Clone) 3", "wait 1", "show");
		Assert.Contains("QuestBoosterButtonText (320, 370): 2/2", screen);
		Assert.Equal(1, Count(screen, ": Score x2"));
		// Until the booster is tapped the popup's OK button refuses the click, and the harness
		// reports it as not interactable.
		Assert.Contains("not interactable", Play.Do("click AchievementOKButton"));
		// The first score boost is given by the quest, so it starts without an ad, the popup
		// closes and the next quest begins at 0/1.
		screen = Play.Do("click UIBoosterBoostBorder", "click AchievementOKButton", "wait 1", "show");
		Assert.True(BoostManager.IsScore);
		Assert.Equal(0, Logged("tag booster"));
		Assert.DoesNotContain("AchievementTitle", screen);
		Assert.Contains("QuestBoosterButtonText (320, 370): 0/1", screen);
		Assert.Contains("UIBoosterTitle (-260, -432): Score x2", screen);

		// Saved, level 4, the score booster available again: the tutorial points at it until it runs.
		Play.EditSave(s => { s.level = 4; s.SetBoostEndAt(1, 1); s.SetBoostAvailableAt(1, 1); });
		Play.Start();
		Assert.Contains("Tap the booster to double your score", Play.Do("wait 2", "show"));
		Assert.DoesNotContain("Tap the booster", Play.Do("click UIBoosterBoostBorder", "wait 1", "show"));
		Assert.True(BoostManager.IsScore);
		Assert.False(Play.Game.storage.tutorial_booster);
		Play.NoExceptions();
	}

	[Fact]
	public void BannerAfterStartInterstitialsPastLevel5RewardedForX2AndNoAdsHidesTheBanner()
	{
		Play.FreshToLevel1();
		// A fresh start shows the banner once, and the bottom message sits at y -327 above it.
		Assert.Equal(1, Logged("Unity Ads: banner YOUR_ANDROID_BANNER_AD_UNIT shown"));
		Assert.Contains("UIBottomMessage (0, -327)", Play.Do("show"));
		Play.log.Clear();
		// On level 1 both interstitial points are skipped as locked and only the rewarded ad of
		// the bonus chest plays.
		Play.Do("hold -1.5 1.5 4", "hold 1.5 1.5 4", "wait 4", "click LevelBonusCollectButton", "click LevelBonusSkipButton");
		Assert.Equal(2, Logged("skipping cause of isVideoLocked"));
		Assert.Equal(1, Logged("Unity Ads: ad rewardedVideo Finished"));
		Assert.Equal(0, Logged("Unity Ads: ad video"));

		// Level 6 lies past level 5, so interstitials now play.
		Play.EditSave(s => SavedLevel(s, 6, 1, 3));
		Play.Start();
		Play.log.Clear();
		// The first tap closes the no-ads offer that covers the level at this point.
		Play.Do("wait 2", "click NoAdsCloseButton", "hold -1.5 1.5 4", "hold 1.5 1.5 4", "wait 4");
		Assert.Equal(1, Logged("AdsManager.Show video tag level_complete"));
		Assert.Equal(1, Logged("Unity Ads: ad video Finished"));
		Play.Do("click LevelBonusCollectButton", "click LevelBonusSkipButton");
		Assert.Equal(1, Logged("Unity Ads: ad rewardedVideo Finished"));
		Assert.Equal(1, Logged("skipping cause of isVideoSkipPeriodPassed"));

		UnityEngine.Purchasing.StoreStandIn.Pay("noads");
		string screen = Play.Do("wait 1", "click QuestNoAdsButton", "click NoAdsBuyButton", "show");
		Assert.Equal(1, Logged("Unity Ads: banner hidden"));
		Assert.Contains("UIBottomMessage (0, -437)", screen);
		Play.log.Clear();
		Play.Start();
		Play.Do("wait 2");
		Assert.Equal(0, Logged("banner YOUR_ANDROID_BANNER_AD_UNIT shown"));
		Play.NoExceptions();
	}

	[Fact]
	public void ABoosterRunsThenIsHeldThenIsAvailableAgainAndAnAdPushesItsTimesOn()
	{
		Play.FreshToLevel1();
		GameStorage storage = Play.Game.storage;
		Booster flood = BoostManager.flood;
		int now = GameStorage.getTimestamp();
		Assert.Equal((0, 0, false), (flood.AvaliableIn(), flood.EndsIn(), flood.Boosted()));

		flood.StartBoost();
		// Flood runs for 60 s and is held until 180 s, after which it can start again.
		Assert.Equal((60, 180), (flood.EndsIn(), flood.AvaliableIn()));
		Assert.True(BoostManager.IsFlood && !BoostManager.IsScore);

		// Ended 40 s ago, held 100 s more; a 30 s ad pushes both on.
		storage.SetBoostEndAt(2, now - 40);
		storage.SetBoostAvailableAt(2, now + 100);
		Assert.Equal((0, 100, false), (flood.EndsIn(), flood.AvaliableIn(), flood.Boosted()));
		// 30 s pushes the end from now-40 to now-10 and the available time from now+100 to
		// now+130; EndsIn stays 0 because now-10 is already past.
		BoostManager.AddTimeToRunning(30);
		Assert.Equal((0, 130, now - 10), (flood.EndsIn(), flood.AvaliableIn(), storage.BoostEndAt(2)));
		// EditSave sees now+130, so the pushed time was written to the save and not only kept in
		// memory.
		Play.EditSave(s => Assert.Equal(now + 130, s.BoostAvailableAt(2)));

		// Available again: an ad then moves nothing.
		storage.SetBoostAvailableAt(2, now - 1);
		Assert.Equal(0, flood.AvaliableIn());
		// With the booster already free (available at now-1), both stored times stay as they are.
		BoostManager.AddTimeToRunning(30);
		Assert.Equal((now - 10, now - 1), (storage.BoostEndAt(2), storage.BoostAvailableAt(2)));
	}
}
