/*
 * Exposes the per-world sprites and clips through a static instance that Awake sets. That object
 * must be awake before any caller reads instance.
 */
using UnityEngine;

// keeping all world graphical and sound objects for assignments in UnityEditor

public class GameWorldObjects : MonoBehaviour
{
    public static GameWorldObjects instance;

    public Sprite firstBackground;
    public AudioClip firstWin;

    // planets
    public Sprite planetsBackground;
    public AudioClip planetsWin;
    public Sprite[] planets;
    public Sprite planetLocked;

    // sport
    public Sprite[] sports;
    public Sprite sportLocked;
    public Sprite sportBackground;
    public AudioClip sportsStart;
    public AudioClip sportsWin;

    public GameWorldObjects()
    {
    }

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Ball numbers start at 1, so ball 1 maps to planets[0] and ball 0 is out of range; the same
    /// holds for sports.
    /// </summary>
    public Sprite getPlanetSprite(int ball)
    {
        return planets[ball - 1];
    }

    public Sprite getSportsSprite(int ball)
    {
        return sports[ball - 1];
    }
}
