/*
 * Tracks which worlds are unlocked and which have been opened, deriving unlocks from ball levels.
 * World 2 opens once world 1's configured unlock ball is bought, and world 3 once world 2's is.
 * UpdateUnlocked refreshes the shared static flags, shows a message when they change, and redraws
 * the notification badge through UpdateUI. UpdatePlayed records a first visit in storage.
 */
using UnityEngine;
using System;

// world events like unlock world, congrats, etc

public class GameWorldManager
{
    private const int WORLD_FIRST = 1;
    private const int WORLD_PLANETS = 2;
    private const int WORLD_SPORTS = 3;
    /// <summary>
    /// Indexed by world number, so slot 0 is unused and slot 1, the first world, stays true.
    /// </summary>
    private static bool[] isUnlocked = { false, true, false, false };

    public GameWorldManager()
    {
    }

    public static bool IsUnlocked(int world)
    {
        return isUnlocked[world];
    }

    public static void UpdateUnlocked(bool initRun=false)
    {
        GameWorld gameWorldFirst = new GameWorld(WORLD_FIRST);

        // A level above 0 means the ball has been bought.
        bool planetsUnlocked = gameWorldFirst.BallLevel(gameWorldFirst.Settings().world2_unlock_ball) > 0;

        GameWorld gameWorldPlanets = new GameWorld(WORLD_PLANETS);

        bool sportsUnlocked = gameWorldPlanets.BallLevel(gameWorldPlanets.Settings().world3_unlock_ball) > 0;

        // On the initial run the flags only get their starting values, so no unlock message
        // appears at launch.
        if (!initRun)
        {
            if (isUnlocked[WORLD_PLANETS] != planetsUnlocked || isUnlocked[WORLD_SPORTS] != sportsUnlocked)
            { // state changed
              // new world is unlocked
                Messages.instance.AddColoredMessage(GameSettings.instance.GetMessage("world_unlocked"), "ffffff");
            }
        }
            
        isUnlocked[WORLD_PLANETS] = planetsUnlocked;
        isUnlocked[WORLD_SPORTS] = sportsUnlocked;

        UpdateUI();
    }

    public static void AddDailyBonus(BigInteger bonus)
    {
        // The first world's saved bonus is always multiplied, for example 50 times a bonus of 2
        // gives 100. The other worlds are multiplied only when unlocked, which relies on
        // UpdateUnlocked having run.
        GameState.instance.storage.dailyBonusSavedBI *= bonus;
        if(isUnlocked[WORLD_PLANETS])
        {
            GameState.instance.storage.dailyBonusSavedBI2 *= bonus;
        }
        if(isUnlocked[WORLD_SPORTS])
        {
            GameState.instance.storage.dailyBonusSavedBI3 *= bonus;
        }
    }

    public static void UpdateUI()
    {
        bool needNotification = false;
        // The badge shows when any unlocked world has not been opened yet.
        if(isUnlocked[WORLD_PLANETS] && !IsPlayed(WORLD_PLANETS))
        {
            needNotification = true;
        }
        else if(isUnlocked[WORLD_SPORTS] && !IsPlayed(WORLD_SPORTS))
        {
            needNotification = true;
        }

        GameState.instance.uiWorldNotification.SetActive(needNotification);
    }

    public static bool IsPlayed(int world)
    {
        if(world == WORLD_FIRST)
        {
            return true;
        }
        // When the stored array is shorter than the world number, the missing entry counts as not
        // opened.
        if (GameState.instance.storage.worlds_opened.Length <= world
            || !GameState.instance.storage.worlds_opened[world])
        {
            return false;
        }
        return true;
    }

    public static void UpdatePlayed(int world)
    {
        // Returning early means each world's achievement is reported only on its first opening.
        if(IsPlayed(world))
        {
            return;
        }

        if (world == WORLD_PLANETS)
        {
            GameCenterManager.SaveAchievement("ACHIEVEMENT_PLANETS_ID"); // Planets
        }
        if (world == WORLD_SPORTS)
        {
            GameCenterManager.SaveAchievement("ACHIEVEMENT_SPORTS_ID"); // Sports
        }

        // Grows the stored array only when needed, so the world number is a valid index.
        if (GameState.instance.storage.worlds_opened.Length <= world)
        {
            Array.Resize(ref GameState.instance.storage.worlds_opened, world + 1);
        }
        GameState.instance.storage.worlds_opened[world] = true;

        GameState.instance.storage.Save();

        // Refreshes the badge so it reflects the newly opened world.
        UpdateUI();
    }

}
