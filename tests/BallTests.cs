using System;
using System.Linq;
using Xunit;

public class BallTests
{
	// Every active spot held until the level is done, then the level bonus collected.
	static void FinishLevel(int level)
	{
		for (int i = 0; i < 30 && Play.Game.storage.level == level; i++) {
			foreach (Spot spot in Play.Game.spots.Where(s => s.isActive()).ToArray()) {
				Play.Do(FormattableString.Invariant($"hold {spot.transform.position.x} {spot.transform.position.y} 1"));
			}
			Play.Do("wait 0.1");
		}
		Play.Do("wait 2", "click LevelBonusCollectCoinsButton", "wait 6");
	}

	// The texts of every shown object whose name starts so, in the order show lists them.
	static string[] Texts(string screen, string name)
	{
		return screen.Split('\n').Where(l => l.StartsWith(name)).Select(l => l.Substring(l.IndexOf("): ") + 3)).ToArray();
	}

	// Runs the game a second at a time until done, at most the given seconds.
	static bool WaitFor(Func<bool> done, int seconds)
	{
		for (int i = 0; i < seconds && !done(); i++) {
			Play.Do("wait 1");
		}
		return done();
	}

	[Fact]
	public void BallsAreBoughtUpgradedUnlockedAndTurnAutoWithTheNextBall()
	{
		Play.FreshToLevel1();
		string screen = Play.Do("click UIBallPanel(Clone) 2", "show");
		Assert.Equal("20", Texts(screen, "UIBallCost")[1]);
		Assert.Equal(0, Play.Game.world.BallLevel(2));
		Assert.Equal(2, Play.Game.spots.Count);

		Play.EditSave(s => { s.scoreBI = 200; s.tutorial_unlocks = false; });
		Play.Start();
		Play.Do("wait 2", "click UIBallPanel(Clone) 2", "wait 1");
		Assert.Equal(1, Play.Game.world.BallLevel(2));
		Assert.Equal(3, Play.Game.spots.Count);
		Assert.Contains(Play.Game.spots, s => s.ball.id == 2);
		screen = Play.Do("show");
		Assert.Equal("30", Texts(screen, "UIBallCost")[1]);
		Assert.Equal("1/3", Texts(screen, "UIBallAutoText")[0]);

		// Ball 1 reaches its auto_level with ball 2 bought; ball 2 at its own auto_level is not auto
		// while ball 3 is not bought.
		screen = Play.Do("click UIBallPanel(Clone) 1", "click UIBallPanel(Clone) 1", "click UIBallPanel(Clone) 2",
			"click UIBallPanel(Clone) 2", "wait 1", "show");
		Assert.Equal(new[] { "Auto", "3", "" }, Texts(screen, "UIBallAutoText").Take(3));
		Assert.True(Play.Game.world.BallAuto(1));
		Assert.False(Play.Game.world.BallAuto(2));

		// Level 1's red spots fill by themselves; the next level has auto spots for red, at the auto
		// places, and they fill without a touch.
		Spot[] red = Play.Game.spots.Where(s => s.ball.id == 1).ToArray();
		Assert.All(red, s => Assert.True(s.isAutoSpot));
		Assert.True(WaitFor(() => red.All(s => s == null || !s.isActive()), 20));
		FinishLevel(1);
		Assert.Equal(2, Play.Game.storage.level);
		Spot[] auto = Play.Game.spots.Where(s => s.isAutoSpot).ToArray();
		Assert.NotEmpty(auto);
		Assert.All(auto, s => Assert.Equal(1, s.settings.is_auto_spot));
		// Red balls on screen, near or far, are pulled to an auto spot.
		Assert.All(Play.Game.balls.Where(b => b.ballEnabled && b.settings.id == 1 && Math.Abs(b.transform.position.x) < 4.5f),
			b => Assert.True(b.targetSpot != null && b.targetSpot.isAutoSpot));
		Assert.True(WaitFor(() => auto.All(s => s == null || !s.isActive()), 20));

		Play.Start();
		Play.Do("wait 2");
		Assert.True(Play.Game.world.BallAuto(1));
		Assert.Equal(3, Play.Game.world.BallLevel(2));
		Play.NoExceptions();
	}

	[Fact]
	public void World2UnlocksWithItsBallAndEachWorldKeepsItsLevelAndScore()
	{
		Play.FreshToLevel1();
		Play.EditSave(s => {
			s.level = 2;
			s.scoreBI = 1000;
			s.ball_levels = new[] { 0, 1, 1, 1 };
			s.tutorial_unlocks = s.tutorial_booster = false;
		});
		Play.Start();
		string screen = Play.Do("wait 2", "click WorldButton", "wait 1", "show");
		Assert.Equal(new[] { "Colours", "Planets\\nLocked", "Sports\\nLocked" }, Texts(screen, "World").Skip(1).Take(3));
		Assert.Contains("not interactable", Play.Do("click World2Button"));
		Assert.Equal(1, Play.Game.world.id);
		Assert.False(Play.Game.uiWorldNotification.activeSelf);

		// Ball 4 also completes a booster quest, whose popup is closed after a boost.
		Play.Do("click WorldCloseButton", "click UIBallPanel(Clone) 4", "wait 1", "click UIBoosterBoostBorder", "click AchievementOKButton");
		Assert.False(UIAchievementPopup.showed);
		Assert.True(Play.Game.uiWorldNotification.activeSelf);
		// A spot burst just before switching stays burst after coming back.
		Spot spot = Play.Game.spots.Where(s => s.isActive() && !s.isAutoSpot).OrderBy(s => s.goal - s.score).First();
		for (int i = 0; i < 40 && spot.isActive(); i++) {
			Play.Do(FormattableString.Invariant($"hold {spot.transform.position.x} {spot.transform.position.y} 0.2"));
		}
		int spotsLeft = Play.Game.spots.Count(s => s.isActive());
		BigInteger score1 = Play.Game.storage.scoreBI;
		screen = Play.Do("click WorldButton", "wait 1", "show");
		Assert.Equal("Planets\\nNew!", Texts(screen, "World2ButtonText")[0]);
		screen = Play.Do("click World2Button", "wait 2", "show");
		Assert.Equal(2, Play.Game.world.id);
		Assert.Equal(new[] { "0", "Level 1" }, Texts(screen, "UI").Take(2));
		Assert.Equal("Mercury", Texts(screen, "UIBallLevel")[0]);
		Assert.False(Play.Game.uiWorldNotification.activeSelf);
		for (int i = 0; i < 10 && Play.Game.storage.scoreBI2 == 0; i++) {
			Play.Do("hold -1.5 1.5 1");
		}
		Play.Do("click WorldButton");
		BigInteger score2 = Play.Game.storage.scoreBI2;
		Assert.True(score2 > 0);
		Assert.Equal(score1, Play.Game.storage.scoreBI);

		screen = Play.Do("click World1Button", "show");
		Assert.Equal("Level 2", Texts(screen, "UILevelText")[0]);
		Assert.Equal("Red", Texts(screen, "UIBallLevel")[0]);
		Assert.Equal(score1, Play.Game.storage.scoreBI);
		Assert.Equal(spotsLeft, Play.Game.spots.Count(s => s.isActive()));
		Play.Do("wait 2"); // the game saves a second after a change

		Play.Start();
		screen = Play.Do("wait 2", "click WorldButton", "wait 1", "show");
		Assert.Equal("Planets", Texts(screen, "World2ButtonText")[0]);
		screen = Play.Do("click World2Button", "show");
		Assert.Equal(new[] { score2.ToString(), "Level 1" }, Texts(screen, "UI").Take(2));
		Play.NoExceptions();
	}

	[Fact]
	public void TutorialsShowHoldingThenUpgradingThenUnlockingOnce()
	{
		Play.FreshToLevel1();
		Assert.Equal("Hold a spot to pull in the balls of its colour", Texts(Play.Do("show"), "UIMessageText")[0]);

		FinishLevel(1);
		string screen = Play.Do("show");
		Assert.Equal("Upgrade your ball to earn more", Texts(screen, "UITutorialUpgradeText")[0]);
		Assert.Equal(GState.LevelPaused, Play.Game.state);
		Assert.True(Play.Game.uiFinger.activeSelf);
		screen = Play.Do("click UIBallPanel(Clone) 2", "click UIBallPanel(Clone) 1", "show");
		Assert.Equal("", Texts(screen, "UITutorialUpgradeText")[0]);
		Assert.Equal(GState.LevelPlaying, Play.Game.state);
		Assert.False(Play.Game.uiFinger.activeSelf);
		Assert.Equal(2, Play.Game.world.BallLevel(1));

		// Score enough for ball 2, as caught balls would bring it: only ball 2 may be bought now.
		GameState.AddScore(30);
		screen = Play.Do("wait 2", "show");
		Assert.Equal("Unlock a new colour", Texts(screen, "UITutorialUpgradeText")[0]);
		screen = Play.Do("click UIBallPanel(Clone) 1", "wait 1", "click UIBallPanel(Clone) 2", "show");
		Assert.Equal("", Texts(screen, "UITutorialUpgradeText")[0]);
		Assert.Equal(2, Play.Game.world.BallLevel(1));
		Assert.Equal(1, Play.Game.world.BallLevel(2));

		Play.EditSave(s => s.scoreBI = 1000);
		Play.Start();
		screen = Play.Do("wait 3", "show");
		Assert.Equal("", Texts(screen, "UITutorialUpgradeText")[0]);
		Assert.False(Play.Game.storage.tutorial_upgrades || Play.Game.storage.tutorial_unlocks);
		Play.NoExceptions();
	}
}
