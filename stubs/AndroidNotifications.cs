// Stand-in for the Simple Android Notifications plug-in (Assets.SimpleAndroidNotifications): keeps what is scheduled and cancelled.
using System;
using System.Collections.Generic;

namespace Assets.SimpleAndroidNotifications
{
	public enum NotificationIcon { Bell, Clock, Diamond, Dollar, Event, Heart, Message, Star }

	public class NotificationParams {
		public int Id;
		public TimeSpan Delay;
		public string Title, Message, LargeIcon, CallbackData;
		public NotificationIcon SmallIcon;
	}

	public class NotificationCallback {
		public int Id;
		public string Data;
	}

	public static class NotificationManager {
		// What is pending (in the order sent) and every id cancelled, for tests to read.
		public static readonly List<NotificationParams> scheduled = new List<NotificationParams>();
		public static readonly List<int> cancelled = new List<int>();
		static NotificationCallback opened;

		// Test-only hook: the user opens the app by tapping the pending notification with this id.
		public static void Open(int id) {
			NotificationParams p = scheduled.Find(n => n.Id == id);
			if (p != null) { scheduled.Remove(p); opened = new NotificationCallback { Id = p.Id, Data = p.CallbackData }; }
		}

		public static NotificationCallback GetNotificationCallback() { return opened; }

		public static void CancelAllDisplayed() { opened = null; }

		public static void Cancel(int id) {
			scheduled.RemoveAll(n => n.Id == id);
			cancelled.Add(id);
		}

		public static void SendCustom(NotificationParams notificationParams) {
			scheduled.Add(notificationParams);
			UnityEngine.Debug.Log("Notification " + notificationParams.Id + " in " + notificationParams.Delay + ": " + notificationParams.Message);
		}
	}
}
