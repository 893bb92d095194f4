/*
 * Checks UITools number shortening and countdown text at their boundaries.
 */
using Xunit;

public class UIToolsTests
{
	/// <summary>
	/// NumberToText keeps three significant digits and NumberToText2 two, cutting rather than
	/// rounding: 999999 gives 999K.
	/// </summary>
	[Theory]
	[InlineData("999", "999", "999")]
	[InlineData("1000", "1K", "1K")]
	[InlineData("1234", "1.23K", "1.2K")]
	[InlineData("12345", "12.3K", "12K")]
	[InlineData("999999", "999K", "999K")]
	[InlineData("1500000", "1.5M", "1.5M")]
	[InlineData("1000000000000000", "1aa", "1aa")]
	[InlineData("-2500", "-2.5K", "-2.5K")]
	public void ShortensNumbersAtTheirBoundaries(string number, string text, string text2)
	{
		Assert.Equal(text, UITools.NumberToText(new BigInteger(number)));
		Assert.Equal(text2, UITools.NumberToText2(new BigInteger(number)));
	}

	/// <summary>
	/// Minutes carry no padding, hours appear from 3600, and negative seconds show 0:00.
	/// </summary>
	[Theory]
	[InlineData(0, "0:00")]
	[InlineData(59, "0:59")]
	[InlineData(60, "1:00")]
	[InlineData(3599, "59:59")]
	[InlineData(3600, "1:00:00")]
	[InlineData(-5, "0:00")]
	public void CountsDownBoosterSeconds(int seconds, string text)
	{
		Assert.Equal(text, UITools.SecondsToText(seconds));
	}
}
