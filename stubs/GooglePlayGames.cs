// Stand-in for Google Play Games (GooglePlayGames) and UnityEngine.Social: sign-in succeeds; scores and achievements are kept.
using System;
using System.Collections.Generic;

namespace GooglePlayGames
{
	public class PlayGamesPlatform {
		public static bool DebugLogEnabled;
		// What was reported: leaderboard id -> best score, achievement id -> progress.
		public static readonly Dictionary<string, long> scores = new Dictionary<string, long>();
		public static readonly Dictionary<string, double> achievements = new Dictionary<string, double>();

		public static void Activate() { UnityEngine.Debug.Log("Google Play Games: activated"); }
	}
}

namespace GooglePlayGames.OurUtils
{
	public class Logger {
		public static bool WarningLogEnabled = true;
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser {
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}
}

namespace UnityEngine
{
	using GooglePlayGames;
	using UnityEngine.SocialPlatforms;

	public static class Social {
		class User : ILocalUser {
			public bool authenticated { get; private set; }
			/// <summary>
			/// Always succeeds at once with no sign-in screen; on a real device the result depends
			/// on the player's account.
			/// </summary>
			public void Authenticate(Action<bool> callback) {
				authenticated = true;
				callback(true);
			}
		}

		public static readonly ILocalUser localUser = new User();

		public static void ReportScore(long score, string board, Action<bool> callback) {
			if (localUser.authenticated)
				PlayGamesPlatform.scores[board] = Math.Max(score, PlayGamesPlatform.scores.TryGetValue(board, out long s) ? s : long.MinValue);
			callback(localUser.authenticated);
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) {
			if (localUser.authenticated)
				PlayGamesPlatform.achievements[achievementID] = Math.Max(progress, PlayGamesPlatform.achievements.TryGetValue(achievementID, out double p) ? p : 0);
			callback(localUser.authenticated);
		}

		/// <summary>
		/// Only logs the kept scores; Unity's version opens the platform's leaderboard screen.
		/// </summary>
		public static void ShowLeaderboardUI() {
			Debug.Log("Leaderboards:");
			foreach (var kv in PlayGamesPlatform.scores) Debug.Log("  " + kv.Key + " " + kv.Value);
		}

		public static void ShowAchievementsUI() {
			Debug.Log("Achievements:");
			foreach (var kv in PlayGamesPlatform.achievements) Debug.Log("  " + kv.Key + " " + kv.Value + "%");
		}
	}
}
