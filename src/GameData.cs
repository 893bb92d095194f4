/*
 * Data records for game configuration, filled from serialized rows where large numbers are held as
 * strings, plus the formulas that turn them into per-level costs, goals, speeds and multipliers.
 * BallSettings parses its numeric strings into BigInteger on first read. It keeps one-entry caches
 * for Cost, Goal and WaveMultiplier and recomputes only when the level, the world's current level
 * or the world's daily bonus changes. Goal and WaveMultiplier read the live GameState for ball
 * level and bonus, so they need GameState.instance, its world and its storage to exist.
 * CommonSettings turns its float coefficients into per-level goals, pull strength and pull costs.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// Cost, reward, goal and wave values are kept as strings and read through the b-prefixed
/// properties, which parse them into BigInteger so they can exceed int and float range.
/// </summary>
[System.Serializable]
public class BallSettings
{
    public int world;
    public int id;
    public int parent_id;
    public int parent_level;
    public int auto_level;
    public string cost;
    public string cost_auto;
    public string reward;
    public string goal;
    public string goal_max;
    public float speed;
    public float speed_increment;
    public float speed_max;
    public string color;
    public int sprite;
    public float size;
    public float cost_coefficient;
    public float reward_coefficient;
    public int spots_count_max;
    public string wave_multiplier_start;
    public string wave_multiplier_increment;
    public int level_step;
    public float level_step_coefficient;

    private BigInteger _bCost;
    private BigInteger _bCostAuto;
    private BigInteger _bReward;
    private BigInteger _bGoal;
    private BigInteger _bGoalMax;
    private BigInteger _bWaveMultiplierStart;
    private BigInteger _bWaveMultiplierIncrement;

    /// <summary>
    /// Each new instance starts at level 1; Cost, Speed and WaveMultiplier take their level as an
    /// argument instead of reading this field.
    /// </summary>
    public int level = 1;

    public string GetTitle()
    {
        return GameSettings.instance.GetMessage("ball_" + world + "_" + id);
    }

    /// <summary>
    /// color is stored without the leading #, which is added here; the success flag of
    /// TryParseHtmlString is ignored, so c is returned either way.
    /// </summary>
    public Color Color()
    {
        Color c;
        ColorUtility.TryParseHtmlString("#" + color, out c);
        return c;
    }

    /// <summary>
    /// One-entry caches keep only the inputs of the last call, so alternating between two levels
    /// recomputes on every call.
    /// </summary>
    int _CostLastLevel = -1;
    BigInteger _CostLast;
    int _GoalLastLevel = -1;
    int _GoalLastBallLevel = -1;
    BigInteger _GoalLastDailyBonus = 0;
    BigInteger _GoalLast;
    BigInteger _WaveMultiplierLast;
    int _WaveMultiplierLastHash = 0;
    BigInteger _WaveMultiplierLastDailyBonus = 0;

    private BigInteger bCost
    {
        get
        {
            // Parsed on the first read only; the setter replaces the parsed value without touching
            // the cost string.
            if (_bCost == null) _bCost = new BigInteger(cost);
            return _bCost;
        }
        set
        {
            _bCost = value;
        }
    }

    public BigInteger bCostAuto
    {
        get
        {
            if (_bCostAuto == null) _bCostAuto = new BigInteger(cost_auto);
            return _bCostAuto;
        }
        set
        {
            _bCostAuto = value;
        }
    }

    private BigInteger bReward
    {
        get
        {
            if (_bReward == null) _bReward = new BigInteger(reward);
            return _bReward;
        }
        set
        {
            _bReward = value;
        }
    }

    public BigInteger bGoal
    {
        get
        {
            if (_bGoal == null) _bGoal = new BigInteger(goal);
            return _bGoal;
        }
        set
        {
            _bGoal = value;
        }
    }

    public BigInteger bGoalMax
    {
        get
        {
            if (_bGoalMax == null) _bGoalMax = new BigInteger(goal_max);
            return _bGoalMax;
        }
        set
        {
            _bGoalMax = value;
        }
    }


    private BigInteger bWaveMultiplierStart
    {
        get
        {
            if (_bWaveMultiplierStart == null) _bWaveMultiplierStart = new BigInteger(wave_multiplier_start);
            return _bWaveMultiplierStart;
        }
        set
        {
            _bWaveMultiplierStart = value;
        }
    }

    private BigInteger bWaveMultiplierIncrement
    {
        get
        {
            if (_bWaveMultiplierIncrement == null) _bWaveMultiplierIncrement = new BigInteger(wave_multiplier_increment);
            return _bWaveMultiplierIncrement;
        }
        set
        {
            _bWaveMultiplierIncrement = value;
        }
    }

    public BigInteger Cost(int level)
    {
        if (_CostLastLevel == level) return _CostLast;
        // The coefficient is kept to one decimal place so the power stays in integers, e.g. 1.53
        // becomes 15, meaning 1.5.
        int coefficientTenths = Mathf.RoundToInt(cost_coefficient * 10);
        // At level 1 both powers are 1, so the base cost comes back unchanged; the final division
        // truncates.
        BigInteger coefficientPower = BigInteger.Pow(coefficientTenths, level - 1);
        // Cost = base * (coefficientTenths/10)^(level-1) in integer math; base 100, coefficient 1.5,
        // level 3 gives 100*225/100 = 225.
        _CostLast = bCost * coefficientPower / BigInteger.Pow(10, level - 1);
        _CostLastLevel = level;
        return _CostLast;
    }

    /// <summary>
    /// Reward has no formula of its own and returns the same value as Goal.
    /// </summary>
    public BigInteger Reward()
    {
        return Goal();
    }

    public BigInteger Goal()
    {
        // ball_level comes from the world's record for this id, not from this object's level
        // field.
        int ball_level = GameState.instance.world.BallLevel(id);

        BigInteger dailyBonus = GameState.instance.storage.GetDailyBonusCoefficient(world);

        // The cache key is the world level, this ball's level and the daily bonus.
        if (_GoalLastLevel == GameState.instance.world.Level() && _GoalLastBallLevel == ball_level && _GoalLastDailyBonus == dailyBonus)
            return _GoalLast;

        // Goal is the wave multiplier at the ball's level times the base goal: base goal 5 with
        // the multiplier of 36 from the example below gives 180.
        _GoalLast = WaveMultiplier(ball_level) * bGoal;
        _GoalLastLevel = GameState.instance.world.Level();
        _GoalLastBallLevel = ball_level;
        _GoalLastDailyBonus = dailyBonus;
        return _GoalLast;
    }

    /// <summary>
    /// Linear growth capped at speed_max: speed 2, increment 0.5 and max 3 at level 5 give min(3,
    /// 4) = 3.
    /// </summary>
    public float Speed(int level)
    {
        return Mathf.Min(speed_max, speed + speed_increment * (level - 1));
    }

    public BigInteger WaveMultiplier(int level)
    {
        // Passes the world's current level as game_level, which enters only the cache key below,
        // not the formula.
        return WaveMultiplier(level, GameState.instance.world.Level());
    }

    public BigInteger WaveMultiplier(int level, int game_level)
    {
        BigInteger dailyBonus = GameState.instance.storage.GetDailyBonusCoefficient(world);

        // Packs both levels into one int key: level 5 at game level 3 gives 3005000.
        int cacheKey = level * 1000 + game_level * 1000 * 1000;

        if (cacheKey != _WaveMultiplierLastHash || dailyBonus != _WaveMultiplierLastDailyBonus)
        {
            _WaveMultiplierLastHash = cacheKey;
            _WaveMultiplierLastDailyBonus = dailyBonus;
            // Integer division counts whole steps: with level_step 5, levels 1–4 give 0 steps and
            // a multiplier of 1, and levels 5–9 give 1 step. level_step must not be zero.
            int steps = level / level_step;
            BigInteger stepMultiplier = BigInteger.Pow(Mathf.RoundToInt(level_step_coefficient * 10), steps);

            BigInteger levelIndex = new BigInteger(level - 1);

            // e.g. start 10, increment 2, level 5, step 5, coefficient 2.0: steps 1, bonus 1 gives
            // 1*(10+8)*20/10 = 36.
            _WaveMultiplierLast = dailyBonus * (bWaveMultiplierStart + bWaveMultiplierIncrement * levelIndex) * stepMultiplier / BigInteger.Pow(10, steps);
        }

        return _WaveMultiplierLast;
    }
}

[System.Serializable]
public class SpotSettings
{
    public int id;
    public int level_id;
    public int ball;
    public float x;
    public float y;
    public float angle;
    public float size;
    public float size_autopull;
    public int balls_count;
    public int is_auto_spot;
}

[System.Serializable]
public class LevelSettings
{
    public int id;
    public int time;
    public string goal;
    public string bonus;
    public int goal_coefficient;

    public int score_bonus_num;
    public int score_bonus_min;
    public int score_bonus_max;

    private BigInteger _bGoal;
    private BigInteger _bBonus;

    /// <summary>
    /// Goal and Bonus parse their strings once and return the cached BigInteger afterwards.
    /// </summary>
    public BigInteger Goal()
    {
        if (_bGoal == null) _bGoal = new BigInteger(goal);
        return _bGoal;
    }

    public BigInteger Bonus()
    {
        if (_bBonus == null) _bBonus = new BigInteger(bonus);
        return _bBonus;
    }
}

[System.Serializable]
public class BoostSettings
{
    public int id;
    public string code;
    public int duration;
    public int hold;
    public int value;
    public int value2;
    public int balls;

    public string GetTitle() {
        return GameSettings.instance.GetMessage("boost_" + code);
    }
}

[System.Serializable]
public class DailyBonusSettings
{
    public int day;
    public int coefficient;
}

[System.Serializable]
public class CommonSettings
{
    public int id;
    public float generation_y_min;
    public float generation_y_max;
    public float pull;
    public float pull_increment;
    public float pull_cost;
    public float pull_cost_coefficient;
    public float hold_delay;
    public float hold_pull_increment;
    public float hold_pull_max;
    public float hold_cooldown;
    public int hold_one;
    public int hold_complete;
    public int hold_line;
    public int keep_direction;
    public int tap_only;
    public int offline_cap_min;
    public int offline_cap_max;
    public int offline_balls_per_spot;
    public int init_spots;
    public int level_goal;
    public float level_goal_coefficient;
    public float level_spot_goal_coefficient;
    public float wave_period_ball1;
    public float wave_period_ball2;
    public float wave_period_ball3;
    public float wave_ball_delay;
    public float wave_period_force;
    public int wave_balls_count_ball1;
    public int wave_balls_count_ball2;
    public int wave_balls_count_ball3;
    public int wave_balls_low;
    public int colors_limit;
    public int top_colors_limit;
    public float spot_collider_size;
    public int tutorial_boost_level;
    public int time_level_ball_coefficient;
    public int time_level_time_increment;
    public float time_level_goal_loss_coefficient;
    public float ball_speed_decrease_after_attraction;
    public int booster_scheme = 1;
    public int notification_daily_bonus_enabled;
    public int notification_daily_bonus_hour;
    public int notification_offline_collect_enabled;
    public int balls_count_nonauto;
    public int balls_count_auto;
    public int review_request_level;
    public int world2_unlock_ball;
    public int world3_unlock_ball;
    public int daily_word_start_level;
    public int daily_word_spots_min;
    public int daily_word_spots_max;
    public int daily_word_multiplier;

    public int noads_special_start_level;
    public int noads_special_active_hours;
    public int noads_special_nonactive_hours;

    /// <summary>
    /// Computed in float and rounded to int before widening to BigInteger: level_goal 100,
    /// coefficient 1.2 at level 3 gives 100 × 1.44 = 144.
    /// </summary>
    public BigInteger LevelGoal(int level)
    {
        return Mathf.RoundToInt(level_goal * Mathf.Pow(level_goal_coefficient, level - 1));
    }
    public float Pull(int level)
    {
        return pull + pull_increment * (level - 1);
    }
    /// <summary>
    /// Geometric growth, like LevelGoal: pull_cost 10, coefficient 2 at level 4 gives 80.
    /// </summary>
    public int PullCost(int level)
    {
        return Mathf.RoundToInt(pull_cost * Mathf.Pow(pull_cost_coefficient, level - 1));
    }
}

[System.Serializable]
public class GameDailyWords : GameLocalizedStrings
{
    public int id;
    public int spots_min;
    public int spots_max;
}

[System.Serializable]
public class GameMessages : GameLocalizedStrings
{
    public int id;
}

/// <summary>
/// Per-language text fields; GameMessages and GameDailyWords inherit them and add their own id, and
/// for words a spot range.
/// </summary>
[System.Serializable]
public class GameLocalizedStrings
{
    public string code;
    public string text_en;
    public string text_ru;
    public string text_de;
    public string text_fr;
    public string text_es;
    public string text_it;
    public string text_pt;
    public string text_ja;
    public string text_zh;
    public string text_zh_tr;
    public string text_ko;
    public string text_ar;
}
