/*
 * Checks the first start, where the consent screen blocks play and its OK button ignores clicks
 * until Accept is pressed, then level 1 with two spots; a restart with consent saved skips the
 * screen. Also checks that the score groups digits with a thin space.
 */
using Xunit;

public class StartTests
{
	[Fact]
	public void FreshStartAsksConsentThenPlaysLevel1AndASavedStartGoesStraightOn()
	{
		Play.Fresh();
		string screen = Play.Do("wait 2", "show");
		Assert.Contains("GDPRTitle", screen);
		Assert.DoesNotContain("Level 1", screen);
		Assert.Contains("not interactable", Play.Do("click GDPROKButton"));

		screen = Play.Do("click GDPRAcceptButton", "click GDPROKButton", "wait 2", "show");
		Assert.DoesNotContain("GDPRTitle", screen);
		Assert.Contains("UILevelText (0, 540): Level 1", screen);
		Assert.Equal(2, Play.Game.spots.Count);
		Assert.True(Play.Game.storage.GDPRconsent);

		Play.Start();
		screen = Play.Do("wait 2", "show");
		Assert.DoesNotContain("GDPRTitle", screen);
		Assert.Contains("Level 1", screen);
		Assert.Contains(Play.log, line => line.Contains("Consent was given earlier"));
		Play.NoExceptions();
	}

	[Fact]
	public void ScoreTextGroupsDigitsInThreesFromTheRight()
	{
		Play.FreshToLevel1();
		GameState.AddScore(10000);
		// Balls that drift into a spot may add a little on their own.
		Assert.Matches("UIScoreText \\(0, 600\\): 10\u2009\\d{3}\n", Play.Do("wait 1", "show").Replace("\r", ""));
		GameState.AddScore(999990000);
		// 10000 + 999990000 reaches one billion, shown as 1B.
		Assert.Matches("UIScoreText \\(0, 600\\): 1B\n", Play.Do("wait 1", "show").Replace("\r", ""));
	}
}
