/*
 * Holds fixed values shared across the game: date and time format strings, a notification
 * endpoint, two small counts, opaque leaderboard and achievement identifiers, and a palette of UI
 * colours. The strings and ints are compile-time constants. The colours are static fields that any
 * code can reassign at runtime, which changes them for every later reader.
 */
using UnityEngine;

public class GameConstants
{
    /// <summary>
    /// These are .NET custom DateTime patterns with fixed-width numeric fields and a 24-hour clock,
    /// so formatted values of one kind sort correctly as plain strings.
    /// </summary>
    public const string timeFormat = "yyyy-MM-dd HH:mm:ss";
    public const string dateFormat = "yyyy-MM-dd";
    public const string notificationURL = "https://ball.elratra.example/notifications";

    /// <summary>
    /// As const values, these are embedded directly into any code compiled against them.
    /// </summary>
    public const int colorGroup = 3;
    public const int spotCount = 9;

    /// <summary>
    /// These are opaque identifiers kept verbatim. Renaming a constant is harmless, but changing a
    /// value changes which leaderboard or achievement it refers to.
    /// </summary>
    public const string GAMECENTER_LEADERBOARD_FIRST = "CgkIi4j_49cKEAIQAQ";
    public const string GAMECENTER_LEADERBOARD_PLANETS = "CgkIi4j_49cKEAIQAg";
    public const string GAMECENTER_LEADERBOARD_SPORTS = "CgkIi4j_49cKEAIQDg";

    public const string GAMECENTER_ACHIEVEMENT_FLOOD = "CgkIi4j_49cKEAIQAw";
    public const string GAMECENTER_ACHIEVEMENT_MAGNETO = "CgkIi4j_49cKEAIQBA";
    public const string GAMECENTER_ACHIEVEMENT_NOCOLOR = "CgkIi4j_49cKEAIQBQ";
    public const string GAMECENTER_ACHIEVEMENT_INCOME = "CgkIi4j_49cKEAIQBg";
    public const string GAMECENTER_ACHIEVEMENT_SPEED = "CgkIi4j_49cKEAIQBw";
    public const string GAMECENTER_ACHIEVEMENT_10_BALLS = "CgkIi4j_49cKEAIQCA";
    public const string GAMECENTER_ACHIEVEMENT_20_BALLS = "CgkIi4j_49cKEAIQCQ";
    public const string GAMECENTER_ACHIEVEMENT_DAY_7_BONUS = "CgkIi4j_49cKEAIQCg";

    public const string GAMECENTER_ACHIEVEMENT_PLANETS_WORLD = "CgkIi4j_49cKEAIQDQ";
    public const string GAMECENTER_ACHIEVEMENT_10_PLANETS = "CgkIi4j_49cKEAIQCw";
    public const string GAMECENTER_ACHIEVEMENT_20_PLANETS = "CgkIi4j_49cKEAIQDA";

    public const string GAMECENTER_ACHIEVEMENT_SPORTS_WORLD = "CgkIi4j_49cKEAIQDw";
    public const string GAMECENTER_ACHIEVEMENT_10_SPORTS = "CgkIi4j_49cKEAIQEA";
    public const string GAMECENTER_ACHIEVEMENT_20_SPORTS = "CgkIi4j_49cKEAIQEQ";

    public const string GAMECENTER_ACHIEVEMENT_WORD = "CgkIi4j_49cKEAIQEg";
    public const string GAMECENTER_ACHIEVEMENT_WORDS_10 = "CgkIi4j_49cKEAIQEw";
    public const string GAMECENTER_ACHIEVEMENT_WORDS_50 = "CgkIi4j_49cKEAIQFA";

    /// <summary>
    /// Colours are written as 0–255 channel values divided by 255 to fit Unity's 0–1 range, e.g.
    /// 41/255 ≈ 0.161. Without an alpha argument, the Color constructor gives full opacity.
    /// </summary>
    public static Color backgroundColor = new Color(41f / 255f, 42f / 255f, 43f / 255f);
    /// <summary>
    /// Uses the same RGB as backgroundColor with alpha 0.7 or 0, so fading between these three
    /// changes only transparency.
    /// </summary>
    public static Color backgroundColorFade = new Color(41f / 255f, 42f / 255f, 43f / 255f, 0.7f);
    public static Color backgroundColorAlpha = new Color(41f / 255f, 42f / 255f, 43f / 255f, 0f / 255f);
    public static Color uiPlateBackground = new Color(34f / 255f, 46f / 255f, 60f / 255f, 1);
    public static Color uiPlateBackgroundDisabled = new Color(34f / 255f, 46f / 255f, 60f / 255f, 0.50f);
    public static Color uiBottomBackground = new Color(61f / 255f, 74f / 255f, 89f / 255f, 1);
    /// <summary>
    /// 127/255 ≈ 0.498, roughly half opacity.
    /// </summary>
    public static Color uiBottomBackgroundSemi = new Color(61f / 255f, 74f / 255f, 89f / 255f, 127f / 255f);
    public static Color uiBoostActiveBackground = new Color(118f / 255f, 194f / 255f, 157f / 255f);
    public static Color uiBoostActiveTextFaded = new Color(54f / 255f, 143f / 255f, 108f / 255f);
    public static Color uiBoostShortcutFaded = new Color(152f / 255f, 162f / 255f, 172f / 255f);
    public static Color uiPlateTextFaded = new Color(179f / 255f, 179f / 255f, 179f / 255f);
    public static Color boostColor = new Color(148f / 255f, 148f / 255f, 149f / 255f);

    public static Color whiteSemiAlpha = new Color(1f, 1f, 1f, 0.5f);
    /// <summary>
    /// 0f / 255 is exactly 0, so this is fully transparent white.
    /// </summary>
    public static Color whiteAlpha = new Color(1f, 1f, 1f, 0f / 255);

    public static Color green = new Color(94f / 255f, 135f / 255f, 101f / 255f, 1f);
    /// <summary>
    /// 82 / 255f divides an int by a float, so the result is a float of about 0.322 rather than an
    /// integer division to zero.
    /// </summary>
    public static Color gold = new Color(243f / 255f, 202f / 255f, 82 / 255f, 1f);
}
