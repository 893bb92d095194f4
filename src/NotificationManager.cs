/*
 * Schedules two local Android notifications, a daily bonus reminder and an offline-collect
 * reminder, and logs taps on them. The Start coroutine reschedules both every ten seconds, so the
 * delays are measured from the latest pass. Each pass cancels the pending notification by its
 * fixed id and sends it anew. TrackNotifications reports a callback once per app session and
 * clears the notifications already shown.
 */
using System;
using UnityEngine;
using Assets.SimpleAndroidNotifications;
using System.Collections;
using System.Collections.Generic;

public class NotificationManager
{
    /// <summary>
    /// These type constants double as the notification ids, so Cancel removes only the matching
    /// reminder.
    /// </summary>
    const int NOTIFICATION_TYPE_DAILYBONUS = 1;
    const int NOTIFICATION_TYPE_OFFLINECOLLECT = 2;
    /// <summary>
    /// Callback data already reported in this session; it lives only in memory and is empty again
    /// after a restart.
    /// </summary>
    private static HashSet<string> _tracked = new HashSet<string>();

    public static IEnumerator Start()
    {
        while(true)
        {
            DailyBonus();
            OfflineCollect();
            yield return new WaitForSeconds(10f);
        }
    }

    public static void TrackNotifications()
    {
        NotificationCallback callback = Assets.SimpleAndroidNotifications.NotificationManager.GetNotificationCallback();
        // Each send gets a new Guid as callback data, so distinct notifications are counted
        // separately, for example as event notification_track_1 for the daily bonus.
        if (callback != null && !_tracked.Contains(callback.Data))
        {
            GameEvent.DefaultCommit("notification_track_" + callback.Id, string.Empty);
            _tracked.Add(callback.Data);
        }

        Assets.SimpleAndroidNotifications.NotificationManager.CancelAllDisplayed();
    }

    /// <summary>
    /// Notification for the next day at the daily bonus hour
    /// </summary>
    static void DailyBonus()
    {
        DateTime today = DateTime.Now.Date;
        // For example at 22:30 with a bonus hour of 10 this is tomorrow at 10:00, a delay of 11
        // hours 30 minutes.
        DateTime tomorrowAtBonusHour = today.AddDays(1).AddHours(GameState.instance.world.Settings().notification_daily_bonus_hour);
        TimeSpan fireTime = tomorrowAtBonusHour.Subtract(DateTime.Now);

        Assets.SimpleAndroidNotifications.NotificationManager.Cancel(NOTIFICATION_TYPE_DAILYBONUS);

        var notificationParams = new NotificationParams
        {
            Id = NOTIFICATION_TYPE_DAILYBONUS,
            Delay = fireTime,
            Title = Application.productName,
            Message = GameSettings.instance.GetMessage("notification_daily_bonus"),
            LargeIcon = "app_icon",
            SmallIcon = NotificationIcon.Diamond,
            CallbackData = Guid.NewGuid().ToString()
        };

        Assets.SimpleAndroidNotifications.NotificationManager.SendCustom(notificationParams);
    }

    /// <summary>
    /// Notification at the moment when offline collect limit is filled
    /// </summary>
    static void OfflineCollect()
    {
        Assets.SimpleAndroidNotifications.NotificationManager.Cancel(NOTIFICATION_TYPE_OFFLINECOLLECT);

        // The delay is the full offline cap from now, so while the loop keeps running the reminder
        // keeps moving forward.
        TimeSpan offlineCap = TimeSpan.FromMinutes(GameState.instance.world.Settings().offline_cap_max);

        var notificationParams = new NotificationParams
        {
            Id = NOTIFICATION_TYPE_OFFLINECOLLECT,
            Delay = offlineCap,
            Title = Application.productName,
            Message = GameSettings.instance.GetMessage("notification_offline_collect"),
            LargeIcon = "app_icon",
            SmallIcon = NotificationIcon.Dollar,
            CallbackData = Guid.NewGuid().ToString()
        };

        Assets.SimpleAndroidNotifications.NotificationManager.SendCustom(notificationParams);
    }
}
