using UnityEngine;

/// <summary>
/// Holds a Booster per GameSettings.boosts entry; the four whose effects the game reads are found
/// by code. Also starts the booster tutorial once the player reaches tutorial_boost_level.
/// </summary>
public class BoostManager {
    public static Booster color;
    public static Booster score;
    public static Booster flood;
    public static Booster magneto;

    private static Booster[] boosters = new Booster[0];
    private static bool wasBoosted = false;

    public static bool IsColor { get { return color != null && color.Boosted(); } }
    public static bool IsScore { get { return score != null && score.Boosted(); } }
    public static bool IsFlood { get { return flood != null && flood.Boosted(); } }
    public static bool IsMagneto { get { return magneto != null && magneto.Boosted(); } }

    /// <summary>
    /// Extra balls the flood booster allows on top of the normal ball count.
    /// </summary>
    public static int floodValue { get { return flood != null ? flood.value : 0; } }

    public static void InitAll() {
        boosters = System.Array.ConvertAll(GameSettings.instance.boosts, item => new Booster(item));

        color = FindByCode("color");
        score = FindByCode("score");
        flood = FindByCode("flood");
        magneto = FindByCode("magneto");
    }

    private static Booster FindByCode(string code) {
        return System.Array.Find(boosters, item => item.settings.code == code);
    }

    public static Booster GetBoosterByID(int id) {
        return System.Array.Find(boosters, item => item.settings.id == id);
    }

    /// <summary>
    /// While a booster runs or is held, the ad time is added to the boosters' times, so a boost
    /// does not run out while an ad is on screen.
    /// </summary>
    public static void AddTimeToRunning(int seconds) {
        if (seconds <= 0 || !System.Array.Exists(boosters, item => item.AvaliableIn() > 0)) {
            return;
        }
        GameState.instance.storage.AddTimeToBoosts(seconds);
        GameState.instance.storage.Save();
    }

    /// <summary>
    /// Runs every frame: when a boost starts or ends the panels and the UI are refreshed at once.
    /// </summary>
    public static void UpdateAll() {
        bool boosted = System.Array.Exists(boosters, item => item.Boosted());
        if (boosted != wasBoosted) {
            wasBoosted = boosted;
            UIBoosterPanelScript.RefreshAll();
            GameState.instance.UpdateUI();
        }

        CheckTutorial();
    }

    /// <summary>
    /// The tutorial points at the score booster once, in the first world, from tutorial_boost_level
    /// on, when its panel is shown and it can be started.
    /// </summary>
    private static void CheckTutorial() {
        GameState gs = GameState.instance;
        if (!gs.storage.tutorial_booster || score == null || gs.world == null || !gs.world.isFirst()) {
            return;
        }
        int level = gs.world.Settings().tutorial_boost_level;
        if (level <= 0 || gs.world.Level() < level || !gs.IsLevelPlaying() ||
            Messages.instance.blockTap || UIAchievementPopup.showed) {
            return;
        }
        if (score.AvaliableIn() > 0 || !AdsManager.IsAvailable(GameSettings.instance.ads_settings.booster_ads)) {
            return;
        }
        UIBoosterPanelScript[] panels = gs.uiBoosterScrollView.GetComponentsInChildren<UIBoosterPanelScript>();
        if (!System.Array.Exists(panels, item => item.booster == score)) {
            return;
        }

        gs.storage.tutorial_booster = false;
        gs.storage.Save();

        GameEvent.DefaultCommit("tutorial_booster_start", "");
        Messages.instance.RunBoosterTutorial();
    }
}
