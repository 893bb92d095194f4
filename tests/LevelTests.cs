/*
 * Plays levels through the Play harness: finishing level 1 by holding its spots, the level bonus
 * chest, timed levels with their retries, saved spots coming back after a restart, and what one
 * caught ball adds. The helpers build on one another: At formats points for "hold" commands, Fill
 * and FinishLevel1 hold spots until they burst, Until polls the game in 0.1 s steps, StartAt loads
 * a saved level, and CatchOne feeds a single ball straight into a spot.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LevelTests
{
	/// <summary>
	/// Invariant culture keeps a dot as the decimal sign, matching the command syntax and the
	/// screen text; for example At(-1.5f, 1.5f) gives "-1.5 1.5" and At(2f, 0.333f) gives "2 0.33".
	/// </summary>
	static string At(float x, float y) { return FormattableString.Invariant($"{x:0.##} {y:0.##}"); }

	// Holds the spot, as a player would, until it bursts.
	static void Fill(Spot spot)
	{
		Vector3 p = spot.transform.position;
		// At most ten holds of 2 s each; the loop ends once the spot leaves Active, that is, once
		// it has started to burst.
		for (int i = 0; i < 10 && spot.state == SpotState.Active; i++) {
			Play.Do("hold " + At(p.x, p.y) + " 2");
		}
	}

	static void FinishLevel1()
	{
		// Loops over a copy, since bursting spots leave Play.Game.spots.
		foreach (Spot spot in Play.Game.spots.ToArray()) {
			Fill(spot);
		}
		// Gives the burst animations time to end and the level to finish.
		Play.Do("wait 2");
	}

	static void Until(Func<bool> done)
	{
		// Gives up silently after 100 steps (10 s of game time); callers check the outcome
		// themselves.
		for (int i = 0; i < 100 && !done(); i++) {
			Play.Do("wait 0.1");
		}
	}

	// A saved game at a level, with the tutorials (which pause play) already seen.
	static void StartAt(int level, int ballLevel = 1)
	{
		Play.FreshToLevel1();
		// ball_levels is indexed by ball id, so ballLevel applies to ball 1, the red one.
		Play.EditSave(s => { s.level = level; s.ball_levels = new[] { 0, ballLevel }; s.tutorial_unlocks = s.tutorial_upgrades = false; });
		Play.Start();
		Until(() => Play.Game.world != null);
	}

	// One ball of the spot's colour let into it, the others gone; returns the ball's reward multiplier.
	static BigInteger CatchOne(Spot spot)
	{
		// Destroys over a copy of the list, so only the new ball can reach the spot.
		Play.Game.balls.ToList().ForEach(b => b.Destroy());
		Ball ball = Play.Game.PlaceBall(spot.ball.id);
		ball.transform.position = spot.transform.position;
		ball.targetSpot = spot;
		// One 0.02 s step is enough for the ball, placed on the spot and aimed at it, to be
		// caught.
		Play.Do("wait 0.02");
		return ball.rewardMultiplier;
	}

	[Fact]
	public void HoldingBothSpotsOfLevel1GoesToLevel2AndASavedStartStaysThere()
	{
		Play.FreshToLevel1();
		string screen = Play.Do("show");
		Assert.Contains("UILevelText (0, 540): Level 1", screen);
		Assert.Contains("SpotFirstText (-1.5, 1.5): 3", screen);
		Assert.Contains("SpotFirstText (1.5, 1.5): 3", screen);

		// Level 2 with a goal coefficient: a goal of 90 red (value 1) shared by 9 spots, each at the red maximum of 10.
		Play.Game.world.GetLevel(2).goal_coefficient = 90;
		FinishLevel1();
		screen = Play.Do("show");
		// Level 1's two spots with goal 3 each give the score of 6.
		Assert.Contains("UIScoreText (0, 600): 6", screen);
		Assert.DoesNotContain("SpotFirstText", screen);
		Assert.Contains("LevelBonusReward (0, 300): Level bonus", screen);
		Assert.Equal(2, Play.Game.storage.level);

		screen = Play.Do("click LevelBonusSkipButton", "wait 2", "show");
		Assert.Contains("UILevelText (0, 540): Level 2", screen);
		Assert.Equal(9, Play.Game.spots.Count);
		Assert.All(Play.Game.spots, s => Assert.True(s.goal == 10));

		// After the restart the game stays on level 2, the saved level.
		Play.Start();
		screen = Play.Do("wait 2", "show");
		Assert.Contains("UILevelText (0, 540): Level 2", screen);
		Play.NoExceptions();
	}

	[Fact]
	public void LevelBonusChestOpensAfterARewardedAdAndItsBonusReachesTheScoreOnceOrIsSkipped()
	{
		Play.FreshToLevel1();
		FinishLevel1();
		string screen = Play.Do("show");
		// A bonus of 10 taken once gives the 16 asserted below (6 + 10), even though the collect
		// button is clicked twice.
		Assert.Contains("LevelBonusAmount (0, 200): 10", screen);
		Assert.Contains("LevelBonusCollectButtonText (-65, -275): Open", screen);
		Assert.Contains("LevelBonusSkipButtonText (0, -400): No, thanks", screen);
		Play.Do("wait 4");
		// Within those 4 s the level_complete ad check has run and been logged.
		Assert.Contains(Play.log, l => l.Contains("level_complete ads"));

		Play.Do("click LevelBonusCollectButton");
		Assert.Contains(Play.log, l => l.Contains("AdsManager.Show incentivized tag level_bonus_collectx2"));
		screen = Play.Do("click LevelBonusCollectCoinsButton", "click LevelBonusCollectCoinsButton", "wait 2", "show");
		Assert.Contains("UIScoreText (0, 600): 16", screen);
		screen = Play.Do("wait 1", "show");
		Assert.DoesNotContain("LevelBonus", screen);
		Assert.Contains("UILevelText (0, 540): Level 2", screen);
		Assert.True(Play.Game.storage.scoreBI == 16);

		Play.FreshToLevel1();
		FinishLevel1();
		// Skipping the chest leaves the score at 6 with no bonus added.
		screen = Play.Do("wait 4", "click LevelBonusSkipButton", "wait 1", "show");
		Assert.DoesNotContain("LevelBonus", screen);
		Assert.Contains("UILevelText (0, 540): Level 2", screen);
		Assert.Contains("UIScoreText (0, 600): 6", screen);
		Play.NoExceptions();
	}

	[Fact]
	public void TimedLevelStartsOnTapTimesOutAndReplaysWithMoreTimeAndASmallerGoal()
	{
		StartAt(3);
		string screen = Play.Do("show");
		Assert.Contains("LevelTimeText1 (0, 100): Finish the level in", screen);
		Assert.Contains("LevelTimeText2 (0, 0): 45 sec", screen);
		Assert.Contains("LevelTimeTextBottom (0, -400): Tap to start", screen);
		// A timed level places no spots until the start tap.
		Assert.Empty(Play.Game.spots);

		Play.Do("click LevelTimeTapButton", "wait 0.1");
		Assert.Equal(9, Play.Game.spots.Count);
		Assert.All(Play.Game.spots, s => Assert.True(s.goal == 8));
		Image timer = Play.Game.uiTimerPanel.GetComponentInChildren<Image>();
		// After 12 of 45 s a fill counting down from 1 stands near 1 - 12/45 ≈ 0.73; the range
		// leaves room for frame timing.
		Play.Do("wait 12");
		Assert.InRange(timer.fillAmount, 0.6f, 0.85f);

		// 52 s in all passes the 45 s limit, so the level times out.
		screen = Play.Do("wait 40", "show");
		Assert.Contains("LevelTimeTextBottom (0, -400): Tap to try again", screen);
		Assert.False(Play.Game.uiTimerPanel.activeSelf);
		BigInteger score = Play.Game.world.Score();
		Vector3 p = Play.Game.spots[0].transform.position;
		Play.Do("hold " + At(p.x, p.y) + " 1");
		// Holding a spot after the time-out adds nothing to the score.
		Assert.True(Play.Game.world.Score() == score);

		Play.Do("click LevelTimeTapButton", "wait 0.1");
		// The retry gets 10 s more (55) and a goal one lower (7), and the spots start empty with
		// the timer full.
		Assert.Contains(Play.log, l => l.Contains("time level, limit = 55"));
		Assert.Equal(2, Play.Game.storage.level_time_attempt);
		Assert.All(Play.Game.spots, s => Assert.True(s.goal == 7 && s.score == 0));
		Assert.Equal(1f, timer.fillAmount);
		Play.NoExceptions();
	}

	[Fact]
	public void LevelSpotsAndScoresComeBackAfterARestartButATimedLevelStartsAgain()
	{
		StartAt(2);
		Vector3 p = Play.Game.spots[0].transform.position;
		// Three seconds of holding the first spot, enough for some catches.
		Play.Do("hold " + At(p.x, p.y) + " 3");
		// A level is saved one second after its last catch.
		GameStorage saved = null;
		// Reads the save at each step until it shows either a spot gone (fewer than 9) or a spot
		// with a score.
		Until(() => { Play.EditSave(s => saved = s); return saved.level_spots_v3.Length < 9 || saved.level_spots_v3.Any(s => s.score > 0); });
		Assert.Equal(2, saved.level_saved_id);

		Play.Start();
		Until(() => Play.Game.spots.Count > 0);
		string screen = Play.Do("show");
		Assert.Equal(saved.level_spots_v3.Length, Play.Game.spots.Count);
		foreach (GameStorageSpot s in saved.level_spots_v3) {
			Spot spot = Play.Game.spots.Single(x => x.settings.id == s.spot);
			Assert.True(spot.score == s.score && spot.goal == s.goal);
			string at = FormattableString.Invariant($"({spot.settings.x:0.##}, {spot.settings.y:0.##})");
			// Each spot's text shows what is left of its goal, goal minus score.
			Assert.Contains("SpotFirstText " + at + ": " + (s.goal - s.score), screen);
		}
		Assert.Contains("UIScoreText (0, 600): " + saved.scoreBI, screen);

		// A timed level is left 5 s after its start; the restart below shows the 55 s of a second
		// attempt, so the started attempt was counted, and no spot was kept.
		Play.EditSave(s => s.level = 3);
		Play.Start();
		Play.Do("wait 2", "click LevelTimeTapButton", "wait 5");
		Play.Start();
		screen = Play.Do("wait 2", "show");
		Assert.Contains("LevelTimeText2 (0, 0): 55 sec", screen);
		Assert.Empty(Play.Game.spots);
		Play.Do("click LevelTimeTapButton", "wait 0.1");
		Assert.Equal(9, Play.Game.spots.Count);
		Assert.All(Play.Game.spots, s => Assert.True(s.goal == 7 && s.score == 0));
		Play.NoExceptions();
	}

	[Fact]
	public void CaughtBallAddsItsRewardToSpotAndScoreTimesTheRunningScoreBooster()
	{
		// Ball 1 at level 3 brings a reward multiplier of 3.
		StartAt(1, 3);
		Spot spot = Play.Game.spots[0];
		foreach (int times in new[] { 1, 2 }) {
			BigInteger spotScore = spot.score, score = Play.Game.world.Score();
			Assert.True(CatchOne(spot) == 3);
			// The first pass has no booster, so it adds 3; the second runs with score x2, so it
			// adds 6 to both the spot and the score.
			Assert.True(spot.score - spotScore == 3 * times && Play.Game.world.Score() - score == 3 * times);
			BoostManager.score.StartBoost();
		}
	}

	[Fact]
	public void SpotAtItsGoalBurstsThenGoesAndTheLevelEndsWhenNoSpotIsLeft()
	{
		Play.FreshToLevel1();
		Spot first = Play.Game.spots[0], second = Play.Game.spots[1];
		for (int i = 0; i < 10 && first.state == SpotState.Active; i++) {
			// Taken before the catch: the ball that reaches the goal turns the spot to Animating
			// rather than Active.
			bool last = first.score + 1 >= first.goal;
			CatchOne(first);
			Assert.Equal(last ? SpotState.Animating : SpotState.Active, first.state);
		}
		// A bursting spot stays in the list until its animation ends.
		Assert.Contains(first, Play.Game.spots);

		Play.Do("wait 2");
		Assert.DoesNotContain(first, Play.Game.spots);
		// The spot has been destroyed, and a destroyed UnityEngine.Object compares equal to null.
		Assert.True(first == null);
		// The level does not advance while one spot remains.
		Assert.Equal(1, Play.Game.storage.level);

		for (int i = 0; i < 10 && second.state == SpotState.Active; i++) {
			CatchOne(second);
		}
		Play.Do("wait 2");
		Assert.Empty(Play.Game.spots);
		Assert.Equal(2, Play.Game.storage.level);
		Assert.True(UILevelBonusPopup.showed);
		Play.Do("click LevelBonusSkipButton");
		// Skipping the bonus closes the popup, clearing its static showed flag.
		Assert.False(UILevelBonusPopup.showed);
	}
}
