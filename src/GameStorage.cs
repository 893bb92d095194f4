/*
 * Holds all of the player's saved progress in one JSON-serializable object, stored in a fixed file
 * under the app's persistent data folder. Load reads and deserializes that file, runs Migrate on
 * the result, and falls back to a fresh default instance if anything fails. Save stamps the global
 * and per-world save times, then writes the object back. Per-index data lives in int arrays whose
 * setters grow them on write and whose getters return 0 or a default past their end, so saves with
 * shorter arrays still load and read correctly.
 */
using System;
using System.IO;
using UnityEngine;

[System.Serializable]
public class GameStorageSpot
{
	public int ball;
	public int spot;
	public BigInteger score;
	public BigInteger goal;
}

[System.Serializable]
public class GameStorage
{
	public bool GDPRconsent;
	public string device_id = "";
	public BigInteger scoreBI = 0;
	public BigInteger scoreBI2 = 0;
	public BigInteger scoreBI3 = 0;
	public int pullLevel = 1;
    public int[] ball_levels = new int[] { };
    public int[] ball2_levels = new int[] { };
    public int[] ball3_levels = new int[] { };
	public int lastSavedTime = 0;
	public int[] worlds_last_saved_time = new int[] { };
	public BigInteger offlineCollectValue = 0;

	public int[] boosts_start_v3 = new int[] { };
	public int[] boosts_hold_v3 = new int[] { }; // time to become availlable, zero = available now
	public int dailyBonusLastDay = 0;
	public string dailyBonusStart = "";
	public string dailyBonusUpdate = "";
	public int dailyBonusSaved = 1;
	public BigInteger dailyBonusSavedBI = 1;
	public BigInteger dailyBonusSavedBI2 = 1;
	public BigInteger dailyBonusSavedBI3 = 1;
	public int boosts_run = 0;
	public int tutorial = 3;
	public bool tutorial_upgrades = true;
	public bool tutorial_unlocks = true;
	public bool tutorial_booster = true;

	public int level = 1;
	public int level2 = 1;
	public int level3 = 1;
	public int level_saved_id = 0;
	public int level_saved_id2 = 0;
	public int level_saved_id3 = 0;
	public int level_time_attempt = 0;
	public int level_time_last = 0;
	public GameStorageSpot[] level_spots_v3 = new GameStorageSpot[] { };
	public GameStorageSpot[] level_spots2_v3 = new GameStorageSpot[] { };
	public GameStorageSpot[] level_spots3_v3 = new GameStorageSpot[] { };
	public bool[] worlds_opened = new bool[] { };

	public bool vibroEnabled = false;
	public bool noAdsEnabled = false;

    public int level_last_spots_count = GameConstants.spotCount;
	public bool soundEnabled = true;

	public bool notificationWaitStart = true;

	/// <summary>
	/// Frame number at which _last_timestamp was last computed; getTimestamp compares it with
	/// Time.frameCount so every call within one frame gets the same second.
	/// </summary>
	private static float _last_timestamp_frame = 0;
	private static int _last_timestamp;

	public bool reviewRequestShowed = false;
    public int noads_special_start_time = 0;

    public DailyWordStorage dailyWord = new DailyWordStorage();

	/// <summary>
	/// Returns whole seconds since the Unix epoch in UTC, rounded by Convert.ToInt32. With
	/// cachedDuringFrame true, all calls in one frame share a value; passing false forces a fresh
	/// read and also refreshes the cache.
	/// </summary>
	public static int getTimestamp(bool cachedDuringFrame = true)
	{
		if (_last_timestamp_frame != Time.frameCount || !cachedDuringFrame)
		{
			_last_timestamp_frame = Time.frameCount;
			_last_timestamp = System.Convert.ToInt32(System.DateTime.UtcNow.Subtract(new System.DateTime(1970, 1, 1)).TotalSeconds);
		}
		return _last_timestamp;
	}

	private static string GetFilePath()
	{
		return Application.persistentDataPath + "/game.json";
	}

	public static GameStorage Load()
	{
		try
		{
			// A missing or unreadable file throws here and lands in the catch, so a first launch
			// gets a new default GameStorage.
			using var streamReader = new StreamReader(GetFilePath());
			var json = streamReader.ReadToEnd();
			streamReader.Close();
			var storage = JsonUtility.FromJson<GameStorage>(json);
			// Only a non-null result is migrated and returned; otherwise control falls through to
			// the default instance.
			if (storage != null)
			{
				storage.Migrate();
				return storage;
			}
		}
		catch (System.Exception e)
		{
			Debug.Log(e);
		}
		return new GameStorage();
	}

	/// <summary>
	/// Copies the legacy int daily bonus into dailyBonusSavedBI, then resets the int to its default
	/// 1, so the step runs only once per old save. A stored value of 0 or below is not copied, and
	/// dailyBonusSavedBI keeps its loaded value.
	/// </summary>
	private void Migrate()
	{
		if (dailyBonusSaved != 1) // migrate big int
		{
			if (dailyBonusSaved > 1)
			{
				dailyBonusSavedBI = dailyBonusSaved;
			}
			Debug.Log("Migration daily bonus = " + dailyBonusSavedBI);
			dailyBonusSaved = 1;
		}
	}

	/// <summary>
	/// Missing or non-positive entries count as unlevelled: ball 1 then reports level 1 and any
	/// other ball 0. For balls {0,0,3}, ball 2 gives 3, ball 1 gives 1 and ball 5 gives 0.
	/// </summary>
	public int BallLevel(int[] balls, int ball)
	{
		if (balls.Length > ball && balls[ball] > 0)
		{
			return balls[ball];
		}
		return ball == 1 ? 1 : 0;
	}

	/// <summary>
	/// The level is read before resizing, so raising ball 1 in an empty array gives {0,2}. balls is
	/// passed by ref because Array.Resize swaps in a new array, and the caller's field must see it.
	/// </summary>
	public void IncreaseBallLevel(ref int[] balls, int ball)
	{
		var lvl = BallLevel(balls, ball) + 1;
		if (balls.Length <= ball)
		{
			Array.Resize(ref balls, ball + 1);
		}
		balls [ball] = lvl;
	}

	/// <summary>
	/// Reads a timestamp from boosts_hold_v3; zero, negative or absent entries all read as 0.
	/// </summary>
	public int BoostAvailableAt(int boost)
	{
		if (boosts_hold_v3.Length > boost && boosts_hold_v3[boost] > 0)
		{
			return boosts_hold_v3[boost];
		}
		return 0;
	}

	public void SetBoostAvailableAt(int boost, int timestamp)
	{
		if (boosts_hold_v3.Length <= boost)
		{
			Array.Resize(ref boosts_hold_v3, boost + 1);
		}
		boosts_hold_v3[boost] = timestamp;
	}

	/// <summary>
	/// Same pattern over boosts_start_v3, which holds the stored end timestamp of a running boost.
	/// </summary>
	public int BoostEndAt(int boost)
	{
		if (boosts_start_v3.Length > boost && boosts_start_v3[boost] > 0)
		{
			return boosts_start_v3[boost];
		}
		return 0;
	}

	public void SetBoostEndAt(int boost, int timestamp)
	{
		if (boosts_start_v3.Length <= boost)
		{
			Array.Resize(ref boosts_start_v3, boost + 1);
		}
		boosts_start_v3[boost] = timestamp;
	}

	/// <summary>
	/// Shifts stored boost end and hold times later by seconds; slot 0 is left untouched because
	/// the loop starts at 1.
	/// </summary>
	public void AddTimeToBoosts(int seconds)
	{
		for (int i = 1; i < boosts_start_v3.Length; ++i)
		{
			boosts_start_v3[i] += seconds;
			boosts_hold_v3[i] += seconds;
		}
	}

	/// <summary>
	/// Worlds 1 to 3 map to their own stored multiplier; any other id gets the neutral 1.
	/// </summary>
	public BigInteger GetDailyBonusCoefficient(int world)
	{
		if (world == 1) return dailyBonusSavedBI;
		if (world == 2) return dailyBonusSavedBI2;
		if (world == 3) return dailyBonusSavedBI3;
		return 1;
	}

	/// <summary>
	/// A world with no stored entry reads as 0.
	/// </summary>
	public int WorldSavedTime(int world)
	{
		if (worlds_last_saved_time.Length <= world)
		{
			return 0;
		}
		return worlds_last_saved_time[world];
	}

	private void UpdateWorldSavedTime(int world, int time)
	{
		if (worlds_last_saved_time.Length <= world)
		{
			Array.Resize(ref worlds_last_saved_time, world + 1);
		}
		worlds_last_saved_time[world] = time;
	}

	public void Save()
	{
		// The frame-cached timestamp is used, so the global and per-world save times match
		// exactly.
		lastSavedTime = getTimestamp(true);
		// The per-world time is recorded only while a world is active; otherwise only
		// lastSavedTime changes.
		if (GameState.instance.world != null) {
			UpdateWorldSavedTime(GameState.instance.world.id, lastSavedTime);
		}

		Debug.Log("Saving settings to " + GetFilePath());
		try
		{
			using var streamWriter = new StreamWriter(GetFilePath());
			streamWriter.Write(JsonUtility.ToJson(this));
			streamWriter.Close();
		}
		catch (System.Exception e)
		{
			Debug.Log(e);
		}
	}
}
