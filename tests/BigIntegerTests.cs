/*
 * Checks the game's BigInteger: arithmetic past the range of long with int operands, comparison
 * with ints and with null, and a score that is written by JsonUtility and read back through
 * GameStorage.Load. BigInteger is a reference type here, so a variable can hold null and == null
 * has to work.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class BigIntegerTests
{
	[Fact]
	public void ParsesAndComputesPastLongWithInts()
	{
		BigInteger big = new BigInteger("123456789012345678901234567890");
		Assert.Equal("123456789012345678901234567891", (big + 1).ToString());
		Assert.Equal("246913578024691357802469135780", (big * 2).ToString());
		// The dividend is an exact multiple of 3, so the asserted quotient involves no rounding.
		Assert.Equal("41152263004115226300411522630", (big / 3).ToString());
		Assert.Equal("-123456789012345678901234567890", (-big).ToString());
		Assert.Equal("1000000000", BigInteger.Pow(10, 9).ToString());
		Assert.Equal(new BigInteger("7"), (BigInteger)7);
		Assert.True(new BigInteger("0").IsZero);
		Assert.True(new BigInteger("").IsZero);
	}

	[Fact]
	public void ComparesWithIntsAndNull()
	{
		BigInteger five = 5;
		Assert.True(five > 4 && five < 6 && five >= 5 && five <= 5);
		Assert.True(five != 4 && five == 5);
		// A null reference compares equal to null and a live value does not, so the equality
		// operators deal with null on either side.
		BigInteger notParsed = null;
		Assert.True(notParsed == null);
		Assert.False(five == null);
	}

	[Fact]
	public void ScoreSurvivesJsonUtilityAndAReload()
	{
		string dir = Path.Combine(Path.GetTempPath(), "bi-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		// Points the save folder at a new temp directory, so the file written below is the one
		// Load reads; the finally clears the variable again for the other tests.
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dir);
		try {
			GameStorage storage = new GameStorage();
			storage.scoreBI = new BigInteger("98765432109876543210");
			// The expected value follows from 98765432109876543210 × 3 = 296296296329629629630.
			storage.offlineCollectValue = storage.scoreBI * 3;
			File.WriteAllText(Path.Combine(Application.persistentDataPath, "game.json"), JsonUtility.ToJson(storage));

			GameStorage loaded = GameStorage.Load();

			Assert.Equal(storage.scoreBI, loaded.scoreBI);
			Assert.Equal("296296296329629629630", loaded.offlineCollectValue.ToString());
			// scoreBI2 was never set, yet after the reload IsZero can be called on it and returns
			// true, so it does not come back as null.
			Assert.True(loaded.scoreBI2.IsZero);
		}
		finally {
			Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", null);
		}
	}
}
