/*
 * Triggers light or medium haptic feedback through TapticPlugin, only when vibration is enabled in
 * the stored settings.
 */
using UnityEngine;
using Assets.SimpleAndroidNotifications;

public class VibrationManager
{
    public VibrationManager()
    {
    }

    public static void LightFeedback()
    {
        if (GameState.instance.storage.vibroEnabled)
        {
            TapticPlugin.LightFeedback();
        }
    }

    public static void MediumFeedback()
    {
        if (GameState.instance.storage.vibroEnabled)
        {
            TapticPlugin.MediumFeedback();
        }
    }
}
