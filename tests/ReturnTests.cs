/*
 * Drives the game through coming back after time away and checks offline earnings, the daily bonus
 * streak, the daily word, the coins quest and notification scheduling. Return saves the running
 * game, rewinds the timestamps in that save through Play.EditSave and restarts, so each return
 * reads what the game has just written. Results come from the screen dump that the "show" command
 * returns, with Text picking out one object's text, and from Play.Game state. Tests start from
 * Play.FreshToLevel1 and end with Done.
 */
using System;
using System.Linq;
using UnityEngine.UI;
using Xunit;
using Plugin = Assets.SimpleAndroidNotifications.NotificationManager;

public class ReturnTests
{
	static int Now() { return GameStorage.getTimestamp(false); }

	const string F = "yyyy-MM-dd HH:mm:ss";
	/// <summary>
	/// Parses a stored date in format F and writes it back in the same format, days earlier; days 0
	/// leaves the text as it is, and a stored value not in format F makes ParseExact throw.
	/// </summary>
	static string Ago(string date, int days) { return DateTime.ParseExact(date, F, null).AddDays(-days).ToString(F); }

	// Closes the game, moves its last save `seconds` back (with the score booster then `boostLeft` s
	// from its end) and the daily bonus `days` back, and starts it again.
	static string Return(int seconds, int boostLeft = 0, int days = 0, Action<GameStorage> more = null) {
		Play.Game.storage.Save();
		Play.EditSave(s => {
			// Only index 1 of the per-world arrays is set and index 0 stays 0. With seconds 600
			// and boostLeft 60 the booster ends at at + 60, so it ran for the first minute of the
			// absence.
			int at = Now() - seconds;
			s.tutorial = 0;
			s.tutorial_upgrades = s.tutorial_unlocks = false;
			s.lastSavedTime = at;
			s.worlds_last_saved_time = new[] { 0, at };
			s.boosts_start_v3 = new[] { 0, boostLeft > 0 ? at + boostLeft : 0 };
			s.dailyBonusStart = Ago(s.dailyBonusStart, days);
			s.dailyBonusUpdate = Ago(s.dailyBonusUpdate, days);
			if (more != null) more(s);
		});
		Play.Start();
		return Play.Do("wait 2", "show");
	}

	// The text of the named object on a shown screen, or null.
	static string Text(string screen, string name) {
		// Dump lines read "Name (x, y): text"; requiring " (" after the name keeps it from
		// matching a longer name that starts with it, and only the first match counts.
		string line = screen.Split('\n').FirstOrDefault(l => l.StartsWith(name + " ("));
		return line == null ? null : line.Substring(line.IndexOf("): ") + 3);
	}

	static int Gain(BigInteger before) { return int.Parse((Play.Game.world.Score() - before).ToString()); }

	static void HoldUntilBurst() {
		// The list is copied because holding can change Play.Game.spots. The walk stops at the
		// first spot that is not active, whether it never was or the 4 s hold burst it.
		foreach (Spot s in Play.Game.spots.ToArray()) {
			if (s.state == SpotState.Active) Play.Do(FormattableString.Invariant($"hold {s.transform.position.x} {s.transform.position.y} 4"));
			if (s.state != SpotState.Active) return;
		}
	}

	// The highlighted chest of the daily bonus popup.
	static int BonusDay() {
		Text[] texts = Play.Game.uiDailyBonusPopup.GetComponentsInChildren<Text>();
		// Reads the Text at index day * 2 + 1, e.g. 7 for day 3; Single throws unless exactly one
		// of the seven is fully opaque.
		return Enumerable.Range(1, 7).Single(day => texts[day * 2 + 1].color.a == 1f);
	}

	// Nothing threw and no popup is left open (Play.Start does not reset their flags).
	static void Done() {
		Play.NoExceptions();
		// GetValue(null) reads the field as static, so every field named showed must be a static
		// bool; the failure lists the types whose flag is still true.
		Assert.Empty(typeof(GameState).Assembly.GetTypes().Where(t => t.GetField("showed") is var f && f != null && (bool)f.GetValue(null)).Select(t => t.Name));
	}

	[Fact]
	public void OfflineEarningsPaidOnStartAfterTheInterstitialAndX2OnResumeThenTheDailyBonus()
	{
		Play.FreshToLevel1();
		string screen = Return(600, days: 1, more: s => s.level = 6);
		Assert.Equal("20", Text(screen, "OfflineValue"));
		Assert.DoesNotContain("DailyBonusCaption", screen);
		BigInteger before = Play.Game.world.Score();
		screen = Play.Do("click OfflineCollectButton", "show");
		Assert.Contains(Play.log, line => line.Contains("Displaying a interstitial ad"));
		Assert.InRange(Gain(before), 20, 22);
		Assert.True(Play.Game.storage.offlineCollectValue.IsZero);
		Assert.DoesNotContain("OfflineValue", screen);
		Assert.Contains("DailyBonusCaption", screen);

		Play.Do("click DailyBonusCollectButton", "pause");
		// Rewinds the save 900 s while paused, so resume counts 900 s away: 900 * 2 / 60 = 30,
		// doubled by the bonus to 60.
		Play.Game.storage.worlds_last_saved_time[1] -= 900;
		Assert.Equal("60", Text(Play.Do("resume", "show"), "OfflineValue"));  // 900 s at x2 from the daily bonus
		before = Play.Game.world.Score();
		Play.Do("click OfflineCollectX2Button", "wait 1");
		Assert.Contains(Play.log, line => line.Contains("rewardedVideo Finished"));
		Assert.InRange(Gain(before), 120, 122);
		Play.Do("click NoAdsCloseButton");  // the no-ads offer that level 6 adds
		Done();
	}

	/// <summary>
	/// The booster's minute is added on top of the cap: 240 + 2 = 242.
	/// </summary>
	[Theory]
	[InlineData(30, 0, null)]      // under offline_cap_min: nothing
	[InlineData(600, 0, "20")]     // 600 s * 2 balls a spot * x1 / 60
	[InlineData(36000, 0, "240")]  // offline_cap_max: 120 min
	[InlineData(600, 60, "22")]    // a running score booster x2 adds its minute
	[InlineData(36000, 60, "242")]
	public void OfflineEarningsAreCappedAndTheScoreBoosterAddsTime(int seconds, int boostLeft, string paid)
	{
		Play.FreshToLevel1();
		Assert.Equal(paid, Text(Return(seconds, boostLeft), "OfflineValue"));
		Play.Do("click OfflineCollectButton");
		Done();
	}

	[Fact]
	public void DailyBonusCountsDaysOneToSevenAndASkippedDayStartsAgain()
	{
		Play.FreshToLevel1();
		// bonus tracks the expected multiplier: x2 on days 1 to 6 and x3 on day 7, so 2^6 * 3 =
		// 192 after the week.
		BigInteger bonus = 1;
		for (int day = 1; day <= 7; day++) {
			string screen = Return(0, days: 1, more: s => s.ball_levels = new[] { 0, 1, 1, 1, 1 });
			Assert.Equal("Mega", Text(screen, "DailyBonusDay7Value"));
			Assert.Equal(day, BonusDay());
			Play.Do("click DailyBonusCollectButton", "wait 1");
			bonus *= day == 7 ? 3 : 2;
			GameStorage st = Play.Game.storage;  // world 2 is unlocked, world 3 is not
			Assert.Equal(bonus + " " + bonus + " 1", st.dailyBonusSavedBI + " " + st.dailyBonusSavedBI2 + " " + st.dailyBonusSavedBI3);
		}
		Assert.Equal("192", Text(Play.Do("wait 2", "show"), "UIBallMultiplier"));  // red x1, six days x2, the seventh x3
		// After the seventh chest one more day brings no popup; a two-day gap brings it back at
		// chest 1.
		Assert.DoesNotContain("DailyBonusCaption", Return(0, days: 1));
		Assert.Contains("DailyBonusCaption", Return(0, days: 2));
		Assert.Equal(1, BonusDay());
		Play.Do("click DailyBonusCollectButton");
		Done();
	}

	[Fact]
	public void DailyWordOpensLettersFromItsLevelCompletesAndANewDayBringsANewWord()
	{
		Play.FreshToLevel1();
		int steps = Play.Game.dailyWord.storage.stepIteraionsLeft;
		// Finishing level 1 and skipping its bonus reaches level 2 without using a step of the
		// daily word.
		Play.Do("hold -1.5 1.5 4", "hold 1.5 1.5 4", "wait 4", "click LevelBonusSkipButton");
		Assert.Equal(2, Play.Game.world.Level());
		Assert.Equal(steps, Play.Game.dailyWord.storage.stepIteraionsLeft);

		// Four letters open with one step left, so bursting one spot completes the word.
		string screen = Return(0, more: s => {
			s.dailyWord.letters = new[] { 1, 1, 1, 1, 2 };
			s.dailyWord.stepLetter = 4;
			s.dailyWord.stepIteraionsLeft = 1;
		});
		Assert.Equal("4/5", Text(screen, "QuestWordButtonText"));
		HoldUntilBurst();
		screen = Play.Do("wait 3", "show");
		Assert.Equal("x2", Text(screen, "DailyWordRewardValue"));
		Assert.Equal("Collect", Text(screen, "DailyWordOKButtonText"));
		Assert.DoesNotContain("QuestWordButtonText", screen);
		Assert.Contains(Play.log, line => line.EndsWith("submit achievement " + GameConstants.GAMECENTER_ACHIEVEMENT_WORD));
		Assert.Equal("OK", Text(Play.Do("click DailyWordOKButton", "wait 2.5", "show"), "DailyWordOKButtonText"));
		BigInteger goal = Play.Game.world.GetBall(1).Goal();
		Play.Do("click DailyWordOKButton");
		Assert.Equal("2", Play.Game.storage.dailyBonusSavedBI.ToString());
		// New spots of the same level get goals of the doubled bonus.
		Assert.True(Play.Game.world.GetBall(1).Goal() == goal * 2);

		// Clearing the stored day makes the resume choose a new word with no letters open.
		Play.Game.storage.dailyWord.day = "";
		Play.Do("pause", "resume");
		Assert.NotEqual("BALLS", Play.Game.dailyWord.storage.word);
		Assert.Equal(0, Play.Game.dailyWord.OpenLetters());
		Done();
	}

	[Fact]
	public void CoinsQuestShowsOnABonusLevelAndItsChestPaysOnceAfterTheAd()
	{
		Play.FreshToLevel1();
		Assert.DoesNotContain("QuestCoinsButton", Play.Do("wait 2", "show"));
		Assert.Contains("QuestCoinsButtonText", Return(0, more: s => s.level = 2));

		string screen = Play.Do("click QuestCoinsButton", "wait 1.5", "show");
		int reward = int.Parse(Text(screen, "CoinsRewardValue"));
		Assert.InRange(reward, 10, 19);  // 50..99% of level 2's bonus of 20
		Assert.Equal("Collect", Text(Play.Do("click CoinsChestButton", "wait 2.5", "show"), "CoinsChestButtonText"));
		Assert.Contains(Play.log, line => line.Contains("rewardedVideo Finished"));
		BigInteger before = Play.Game.world.Score();
		// Two clicks pay the reward only once.
		Play.Do("click CoinsChestButton", "click CoinsChestButton");
		Assert.Equal(reward, Gain(before));
		Assert.DoesNotContain("QuestCoinsButton", Play.Do("wait 3", "show"));
		Done();
	}

	[Fact]
	public void NotificationsAreRescheduledAndATappedOneIsTrackedOnResume()
	{
		Play.FreshToLevel1();
		var daily = Plugin.scheduled.Single(n => n.Id == 1);
		var offline = Plugin.scheduled.Single(n => n.Id == 2);
		Assert.Equal(TimeSpan.FromMinutes(120), offline.Delay);
		// The daily notification is due at 10:00 the next day, within a minute; the offline one
		// waits the 120-minute cap.
		Assert.Equal(DateTime.Now.Date.AddDays(1).AddHours(10), DateTime.Now.Add(daily.Delay), TimeSpan.FromMinutes(1));

		Play.Do("wait 10");
		Assert.NotSame(daily, Plugin.scheduled.Single(n => n.Id == 1));
		Assert.NotSame(offline, Plugin.scheduled.Single(n => n.Id == 2));

		Play.Do("pause");
		// Opening notification 2 while paused acts as a tap; resume posts its track event and
		// clears the callback.
		Plugin.Open(2);
		Play.Do("resume");
		Assert.Contains(GameEventsPool.pool, e => e.eventName == "notification_track_2");
		Assert.Null(Plugin.GetNotificationCallback());
		Done();
	}
}
