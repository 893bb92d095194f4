/*
 * Holds ad settings as public fields with no methods or checks, so each value is exactly what a
 * caller or Unity's serializer assigns.
 */
using UnityEngine;
using System;

/// <summary>
/// Lets Unity's serializer read and write these public fields; without it the class cannot be
/// serialized as a nested field.
/// </summary>
[System.Serializable]
public class AdsSettings
{
    public int debug_ads;
    public string provider;
    public string booster_ads;
    public int booster_ads_skip_first;
    public string offline_collect_ads;
    public string offline_collectx2_ads;
    public string ball;
    public string level_bonus_ads;
    public string level_bonusx2_ads;
    public string level_bonus_close_ads;
    public string level_fail;
    public string level_complete;
    public float level_skip_button_delay;
    public int video_skip_after_video_period;
    public int video_skip_after_reward_period;
    public int level_complete_ignore_video_skip;
    public int reward_watchdog_timer;
}
