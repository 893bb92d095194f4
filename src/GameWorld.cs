/*
 * Gives one of three worlds, picked by id 1 to 3, a single interface over per-world data. It binds
 * that world's spot, ball and level settings from GameSettings. It routes level, score, ball-level
 * and saved-level reads and writes to the matching fields of GameState storage. It also caches
 * which balls may be automated, recomputing that in the constructor and after each ball-level
 * increase, and then asks GameWorldManager to re-check world unlocks.
 */
using UnityEngine;

// all object management for a single world

public class GameWorld : IGameWorld
{
    public int id;

    /// <summary>
    /// Per-world settings arrays; these are shared references to the arrays held by GameSettings,
    /// not copies.
    /// </summary>
    private SpotSettings[] spots;
    private BallSettings[] balls;
    private LevelSettings[] levels;
    private CommonSettings settings;

    /// <summary>
    /// Values stored in ball_auto: 0 when no higher ball is bought, 1 when a higher ball is bought
    /// but this ball has not reached its auto_level, 2 when it has.
    /// </summary>
    private const int BALL_AUTO_TRUE = 2;
    private const int BALL_AUTO_NOT_ELIGIBLE = 0;
    private const int BALL_AUTO_ELIGIBLE = 1;
    /// <summary>
    /// Indexed by ball number starting at 1, with index 0 unused; it starts empty and is sized by
    /// BallAutoUpdate.
    /// </summary>
    private int[] ball_auto = new int[0];

    public GameWorld(int id)
    {
        this.id = id;

        // Only ids 1, 2 and 3 are mapped, and balls must be set by the end because BallAutoUpdate
        // below reads balls.Length.
        if (id == 1)
        {
            spots = GameSettings.instance.spots1;
            balls = GameSettings.instance.balls1;
            levels = GameSettings.instance.levels1;
        }
        else if (id == 2)
        {
            spots = GameSettings.instance.spots2;
            balls = GameSettings.instance.balls2;
            levels = GameSettings.instance.levels2;
        }
        else if (id == 3)
        {
            spots = GameSettings.instance.spots3;
            balls = GameSettings.instance.balls3;
            levels = GameSettings.instance.levels3;
        }
        settings = GameSettings.instance.GetSettings(id);

        BallAutoUpdate();
    }

    public void UpdateBackground()
    {

        // In video production mode the first world's background is used whatever the world.
        if (BuildSettings.instance.videoProduction)
        {
            GameState.instance.background.GetComponent<SpriteRenderer>().sprite = GameWorldObjects.instance.firstBackground;
            GameState.instance.background.GetComponent<SpriteRenderer>().color = GameConstants.backgroundColor;
            GameState.instance.background.transform.localScale = new Vector2(24f, 32f);
        }
        else
        {
            if (isFirst())
            {
                // The first world's sprite is stretched to 24 by 32 and tinted with
                // backgroundColor; the planets and sports sprites are shown at scale 1 with a
                // white tint, which leaves their colours unchanged.
                GameState.instance.background.GetComponent<SpriteRenderer>().sprite = GameWorldObjects.instance.firstBackground;
                GameState.instance.background.GetComponent<SpriteRenderer>().color = GameConstants.backgroundColor;
                GameState.instance.background.transform.localScale = new Vector2(24f, 32f);
            }
            else if (isPlanets())
            {
                GameState.instance.background.GetComponent<SpriteRenderer>().sprite = GameWorldObjects.instance.planetsBackground;
                GameState.instance.background.GetComponent<SpriteRenderer>().color = Color.white;
                GameState.instance.background.transform.localScale = new Vector2(1f, 1f);
            }
            else if (isSports())
            {
                GameState.instance.background.GetComponent<SpriteRenderer>().sprite = GameWorldObjects.instance.sportBackground;
                GameState.instance.background.GetComponent<SpriteRenderer>().color = Color.white;
                GameState.instance.background.transform.localScale = new Vector2(1f, 1f);
            }
        }

    }

    #region Spots
    public SpotSettings[] SpotSettings()
    {
        return spots;
    }

    public SpotSettings[] GetSpotPlaces()
    {
        return GameSettings.instance.GetSpotPlaces(spots);
    }

    public SpotSettings GetSpot(int id)
    {
        return GameSettings.instance.GetSpot(spots, id);
    }

    public LevelSettings GetLevel(int level)
    {
        return GameSettings.instance.GetLevel(levels, level);
    }
    #endregion Spots

    #region Balls
    public BallSettings[] BallSettings()
    {
        return balls;
    }

    public BallSettings[] GetPrimaryBalls()
    {
        return balls;
    }

    public BallSettings GetBall(int ball)
    {
        // Resolves the ball's settings at its current stored level in this world.
        int level = BallLevel(ball);

        return GameSettings.instance.GetBall(balls, ball, level);
    }

    public BallSettings GetBall(int ball, int level)
    {
        return GameSettings.instance.GetBall(balls, ball, level);
    }
    #endregion Balls


    #region Score

    public int Level()
    {
        // Each world keeps its own counter in storage; an id with no branch reads as level 0.
        if (id == 1)
        {
            return GameState.instance.storage.level;
        }
        else if (id == 2)
        {
            return GameState.instance.storage.level2;
        }
        else if (id == 3)
        {
            return GameState.instance.storage.level3;
        }
        return 0;
    }

    public void NextLevel()
    {
        if (id == 1)
        {
            GameState.instance.storage.level++;
        }
        else if (id == 2)
        {
            GameState.instance.storage.level2++;
        }
        else if (id == 3)
        {
            GameState.instance.storage.level3++;
        }
    }

    public BigInteger Score()
    {
        if (id == 1)
        {
            return GameState.instance.storage.scoreBI;
        }
        else if (id == 2)
        {
            return GameState.instance.storage.scoreBI2;
        }
        else if (id == 3)
        {
            return GameState.instance.storage.scoreBI3;
        }
        return 0;
    }

    /// <summary>
    /// Only updates the storage object; nothing here calls Save, so persistence depends on a later
    /// storage.Save such as the one in SaveLevel.
    /// </summary>
    public void AddScore(BigInteger points)
    {
        if (id == 1)
        {
            GameState.instance.storage.scoreBI += points;
        }
        else if (id == 2)
        {
            GameState.instance.storage.scoreBI2 += points;
        }
        else if (id == 3)
        {
            GameState.instance.storage.scoreBI3 += points;
        }
    }

    #endregion Score

    #region BallLevel

    public int BallLevel(int ball)
    {
        // Each world has its own level array in storage, which is passed to the shared lookup
        // helper.
        if (id == 1)
        {
            return GameState.instance.storage.BallLevel(GameState.instance.storage.ball_levels, ball);
        }
        else if (id == 2)
        {
            return GameState.instance.storage.BallLevel(GameState.instance.storage.ball2_levels, ball);
        }
        else if (id == 3)
        {
            return GameState.instance.storage.BallLevel(GameState.instance.storage.ball3_levels, ball);
        }
        return 0;
    }

    public void IncreaseBallLevel(int ball)
    {
        if (id == 1)
        {
            // Passed by ref so the helper may replace the stored array itself.
            GameState.instance.storage.IncreaseBallLevel(ref GameState.instance.storage.ball_levels, ball);
        }
        else if (id == 2)
        {
            GameState.instance.storage.IncreaseBallLevel(ref GameState.instance.storage.ball2_levels, ball);
        }
        else if (id == 3)
        {
            GameState.instance.storage.IncreaseBallLevel(ref GameState.instance.storage.ball3_levels, ball);
        }
        // Buying a ball can make the next lower ball eligible for automation, so the cache is
        // rebuilt first. UpdateUnlocked then re-checks world unlocks, which depend on ball levels.
        BallAutoUpdate();
        GameWorldManager.UpdateUnlocked();
    }

    #endregion BallLevel


    #region BallAuto
    /// <summary>
    /// Rebuilds ball_auto from the stored ball levels, walking from the last ball down to ball 1. A
    /// ball can be automated only when the next higher ball has been bought (level above 0).
    /// Example with 3 balls at levels 2, 1, 0: ball 3 is not eligible, ball 2 is not eligible since
    /// ball 3 has level 0, and ball 1 is checked against its auto_level because ball 2 has level 1.
    /// </summary>
    private void BallAutoUpdate()
    {
        // One extra slot because balls are numbered from 1; every slot from 1 to balls.Length is
        // rewritten below, so values kept by Resize do not matter.
        System.Array.Resize(ref ball_auto, balls.Length + 1);

        bool found = false;

        for (int ballFromLast = balls.Length; ballFromLast >= 1; --ballFromLast)
        {
            int level = BallLevel(ballFromLast);

            if (found)
            {
                // The auto_level threshold is read from the settings for the ball's current level.
                if (level >= GetBall(ballFromLast, level).auto_level)
                {
                    ball_auto[ballFromLast] = BALL_AUTO_TRUE;
                }
                else
                {
                    ball_auto[ballFromLast] = BALL_AUTO_ELIGIBLE;
                }
            }
            else
            {
                ball_auto[ballFromLast] = BALL_AUTO_NOT_ELIGIBLE;
            }

            // Set after the ball is handled so the next, lower ball sees whether this one has been
            // bought.
            found = level > 0;
        }
    }

    public bool BallAuto(int ball)
    {
        // The length check makes ball numbers beyond the last ball return false instead of
        // throwing.
        if (ball_auto.Length > ball && ball_auto[ball] == BALL_AUTO_TRUE)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True only in the middle state: a higher ball is bought but this ball is still below its
    /// auto_level.
    /// </summary>
    public bool BallAutoEligible(int ball)
    {
        if (ball_auto.Length > ball && ball_auto[ball] == BALL_AUTO_ELIGIBLE)
        {
            return true;
        }
        return false;
    }
    #endregion BallAuto

    #region Save Level

    public void SaveLevel()
    {
        System.Collections.Generic.List<GameStorageSpot> spotsToSave = new System.Collections.Generic.List<GameStorageSpot>();
        // Builds a snapshot of the live spots in GameState; spots whose ShouldBeSaved is false are
        // left out, so a board with none to save stores an empty array.
        GameState.instance.spots.ForEach(spot => {

            if (spot.ShouldBeSaved())
            { 
                GameStorageSpot gameStorageSpot = new GameStorageSpot();
                gameStorageSpot.ball = spot.ball.id;
                gameStorageSpot.spot = spot.settings.id;
                gameStorageSpot.score = spot.score;
                gameStorageSpot.goal = spot.goal;

                spotsToSave.Add(gameStorageSpot);
            }
        });

        if (id == 1)
        {
            // Tagging the snapshot with the current level lets LevelIsSaved reject it once the
            // level advances.
            GameState.instance.storage.level_saved_id = Level();
            GameState.instance.storage.level_spots_v3 = spotsToSave.ToArray();
        }
        else if (id == 2)
        {
            GameState.instance.storage.level_saved_id2 = Level();
            GameState.instance.storage.level_spots2_v3 = spotsToSave.ToArray();
        }
        else if (id == 3)
        {
            GameState.instance.storage.level_saved_id3 = Level();
            GameState.instance.storage.level_spots3_v3 = spotsToSave.ToArray();
        }

        // The snapshot is persisted immediately.
        GameState.instance.storage.Save();
    }

    /// <summary>
    /// True only while the stored snapshot belongs to the current level; after NextLevel it reads
    /// false until SaveLevel runs again.
    /// </summary>
    public bool LevelIsSaved()
    {
        if (id == 1)
        {
            return GameState.instance.storage.level_saved_id == Level();
        }
        else if (id == 2)
        {
            return GameState.instance.storage.level_saved_id2 == Level();
        }
        else if (id == 3)
        {
            return GameState.instance.storage.level_saved_id3 == Level();
        }
        return false;
    }
     
    /// <summary>
    /// Returns the stored array as is, even if it belongs to an earlier level; LevelIsSaved tells
    /// whether it matches. Null for ids outside 1 to 3.
    /// </summary>
    public GameStorageSpot[] LevelSavedSpots()
    {
        if (id == 1)
        {
            return GameState.instance.storage.level_spots_v3;
        }
        else if (id == 2)
        {
            return GameState.instance.storage.level_spots2_v3;
        }
        else if (id == 3)
        {
            return GameState.instance.storage.level_spots3_v3;
        }
        return null;
    }
    #endregion Save Level


    #region Special Tests
    public bool isFirst()
    {
        return id == 1;
    }
    public bool isPlanets()
    {
        return id == 2;
    }
    public bool isSports()
    {
        return id == 3;
    }
    #endregion Special Tests

    public CommonSettings Settings()
    {
        return settings;
    }

    public void PlayWin()
    {
        GameState.instance.GetComponent<SoundManager>().PlayWin(id);
    }
    public void PlayStart()
    {
        GameState.instance.GetComponent<SoundManager>().PlayStart(id);
    }

    public string MessageNewColor()
    {
        // For example world 2 looks up the message key world2_new_color.
        return GameSettings.instance.GetMessage("world" + id + "_new_color");
    }

    #region GameCenter
    /// <summary>
    /// Reports the level number as the score on this world's leaderboard; GameCenterManager sends
    /// it only after a successful login.
    /// </summary>
    public void GameCenterSaveLevel(int level)
    {
        if (id == 1)
        {
            GameCenterManager.SaveScore("LEADERBOARD_WORLD1_ID", level);
        }
        else if (id == 2)
        {
            GameCenterManager.SaveScore("LEADERBOARD_WORLD2_ID", level);
        }
        else if (id == 3)
        {
            GameCenterManager.SaveScore("LEADERBOARD_WORLD3_ID", level);
        }
    }

    /// <summary>
    /// Only balls 10 and 20 unlock achievements; any other ball number reports nothing.
    /// </summary>
    public void GameCenterSaveBall(int ball)
    {
        if (id == 1)
        {
            if (ball == 10)
            {
                GameCenterManager.SaveAchievement("ACHIEVEMENT_WORLD1_BALL10_ID");
            }
            else if (ball == 20)
            {
                GameCenterManager.SaveAchievement("ACHIEVEMENT_WORLD1_BALL20_ID");
            }
        }
        else if (id == 2)
        {
            if (ball == 10)
            {
                GameCenterManager.SaveAchievement("ACHIEVEMENT_WORLD2_BALL10_ID");
            }
            else if (ball == 20)
            {
                GameCenterManager.SaveAchievement("ACHIEVEMENT_WORLD2_BALL20_ID");
            }
        }
        else if (id == 3)
        {
            if (ball == 10)
            {
                GameCenterManager.SaveAchievement("ACHIEVEMENT_WORLD3_BALL10_ID");
            }
            else if (ball == 20)
            {
                GameCenterManager.SaveAchievement("ACHIEVEMENT_WORLD3_BALL20_ID");
            }
        }
    }
    #endregion GameCenter
}
