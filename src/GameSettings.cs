/*
 * Holds the game configuration parsed from JSON and answers lookups on it: per-world ball, spot
 * and level arrays, boosts, common settings, daily bonuses and localized messages. LoadConfig is a
 * coroutine that downloads the text, replaces the static instance, builds the two message managers
 * and stamps each ball with its world number. The message methods rely on that coroutine having
 * finished. Most lookups are linear searches that return null when nothing matches.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class GameRuntimeSettings {
    public int debug;
    public int segment;
}

[Serializable]
public class GameSettings {
    public static GameSettings instance;

    public BallSettings[] balls1;
    public BallSettings[] balls2;
    public BallSettings[] balls3;

    public SpotSettings[] spots1;
    public SpotSettings[] spots2;
    public SpotSettings[] spots3;

    public LevelSettings[] levels1;
    public LevelSettings[] levels2;
    public LevelSettings[] levels3;

    public BoostSettings[] boosts;
    public BoostSettings[] boosts2;
    public CommonSettings[] settings;
    public AdsSettings ads_settings;
    public GameMessages[] messages;
    public GameDailyWords[] dailywords;
    public GameMessagesManager messagesManager;
    public GameMessagesManager dailywordsManager;

    public DailyBonusSettings[] dailybonuses;

    public GameRuntimeSettings runtime_settings;

    /// <summary>
    /// Returns the coefficient for the given day, or 0 when no bonus is configured for it.
    /// </summary>
    public int GetDailyBonus(int day) {
        DailyBonusSettings bonus = Array.Find(dailybonuses, item => item.day == day);

        if (bonus == null) {
            return 0;
        }

        return bonus.coefficient;
    }

    public GameDailyWords GetDailyWord(string code) {
        return Array.Find(dailywords, item => item.code == code);
    }

    public string GetMessage(string code) {
        return messagesManager.GetMessage(code);
    }

    /// <summary>
    /// Falls back to the nearest lower id: with ids 1 to 10, asking for 15 recurses down to 10. If
    /// nothing down to 1 matches, a default LevelSettings is returned rather than null.
    /// </summary>
    public LevelSettings GetLevel(LevelSettings[] levels, int level) {
        foreach (LevelSettings lvl in levels) {
            if (lvl.id == level) {
                return lvl;
            }
        }
        if (level > 1) {
            return GetLevel(levels, level - 1);
        } else {
            return new LevelSettings();
        }
    }

    /// <summary>
    /// Counts levels with an id below the given one and a positive time; for level 5 with timed
    /// levels 2 and 4 the result is 2.
    /// </summary>
    public int GetTimeLevels(LevelSettings[] levels, int level) {
        int count = 0;
        foreach (LevelSettings lvl in levels) {
            if (lvl.id < level && lvl.time > 0) {
                count++;
            }
        }
        return count;
    }

    public SpotSettings[] GetSpotPlaces(SpotSettings[] spots) {
        return Array.FindAll(spots, (sp) => sp.level_id == 5);
    }

    public BallSettings GetBall(BallSettings[] balls, int ball, int level) {
        for (int i = 0; i < balls.Length; i++) {
            if (balls[i].id == ball) {
                return balls[i];
            }
        }
        return null;
    }

    public BallSettings[] GetPrimaryBalls(BallSettings[] balls) {
        return Array.FindAll(balls, (ball) => ball.parent_level == 0);
    }

    public SpotSettings GetSpot(SpotSettings[] spots, int id) {
        return Array.Find(spots, (item) => item.id == id);
    }

    public BoostSettings GetBoost(int id) {
        return Array.Find(boosts, (item) => item.id == id);
    }

    /// <summary>
    /// Sums the balls of boosts 1 through id, so every id in that range must exist in boosts; id 3
    /// adds boosts 1, 2 and 3, and id 0 gives 0.
    /// </summary>
    public int GetBoostBallsSum(int id) {
        int sum = 0;
        for (int i = 1; i <= id; i++) {
            sum += GetBoost(i).balls;
        }
        return sum;
    }

    public CommonSettings GetSettings(int id) {
        return Array.Find(settings, (item) => item.id == id);
    }

    public static string ConfigName() {
        return "config_" + Application.version;
    }

    public static int lastConfigID = 0;

    public static IEnumerator LoadConfig() {
        // The query carries the app version, the device identifier and a random nine-digit number,
        // so each request URL differs.
        string url = "https://config.example/endpoint?version=" + Application.version + "&device_id=" + SystemInfo.deviceUniqueIdentifier + "&_=" + UnityEngine.Random.Range(100000000, 900000000);
        WebLoader loader = new WebLoader(ConfigName(), url);
        yield return loader.LoadText(true, true);

        instance = JsonUtility.FromJson<GameSettings>(loader.text);

        // The parsed object replaces the static instance wholesale, and the two managers are then
        // built from its parsed message and daily word arrays.
        instance.messagesManager = new GameMessagesManager(instance.messages);
        instance.dailywordsManager = new GameMessagesManager(instance.dailywords);

        // World numbers come from the array a ball sits in, so ball settings carry the world they
        // belong to.
        for (int i = 0; i < instance.balls1.Length; i++) {
            instance.balls1[i].world = 1;
        }
        for (int i = 0; i < instance.balls2.Length; i++) {
            instance.balls2[i].world = 2;
        }
        for (int i = 0; i < instance.balls3.Length; i++) {
            instance.balls3[i].world = 3;
        }
        // When the first common settings entry selects booster scheme 2, the second boost table
        // replaces the first for GetBoost and GetBoostBallsSum.
        if (instance.settings[0].booster_scheme == 2) {
            instance.boosts = instance.boosts2;
        }
        Debug.Log("Config loaded. Segment = " + instance.runtime_settings.segment);
    }
}
