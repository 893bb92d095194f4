// Stand-in for the Unity engine's Application, SystemInfo, Screen and QualitySettings: an Android device without ad id or browser.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.Json.Nodes;

namespace UnityEngine {
	public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11 }

	public enum SystemLanguage { Arabic, Chinese, English, French, German, Italian, Japanese, Korean, Portuguese, Russian, Spanish, ChineseSimplified, ChineseTraditional }

	public static class Application {
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

		static JsonNode settings;

		// Read from the player settings file shipped beside the program.
		static string Setting(string key) {
			if (settings == null) {
				string path = Path.Combine(AppContext.BaseDirectory, "ProjectSettings.json");
				settings = File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)) : new JsonObject();
			}
			return settings[key]?.ToString() ?? "";
		}

		public static string identifier => Setting("identifier");
		public static string version => Setting("version");
		public static string productName => Setting("productName");
		public static RuntimePlatform platform => RuntimePlatform.Android;
		/// <summary>
		/// Always English here, whatever the machine's language; Unity reports the device's
		/// language.
		/// </summary>
		public static SystemLanguage systemLanguage => SystemLanguage.English;
		public static int targetFrameRate { get; set; } = -1;

		// PERSISTENT_DATA_PATH if set, else a folder named after the identifier in the user's local app data.
		public static string persistentDataPath {
			get {
				string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), identifier);
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static event LogCallback logMessageReceived;
		internal static void Logged(string message, string stackTrace, LogType type) => logMessageReceived?.Invoke(message, stackTrace, type);
		internal static void Reset() => logMessageReceived = null;

		public static void OpenURL(string url) => Debug.Log("OpenURL: no browser on this device, " + url + " not opened");

		public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod) {
			delegateMethod?.Invoke("", false, "not supported");
			return false;
		}
	}

	public static class SystemInfo {
		static string idPath, id;

		// Made once and kept in persistentDataPath.
		public static string deviceUniqueIdentifier {
			get {
				string path = Path.Combine(Application.persistentDataPath, "device_id");
				if (path != idPath) {
					id = File.Exists(path) ? File.ReadAllText(path).Trim() : "";
					// A random id is made and stored on first use; Unity takes it from the device
					// itself.
					if (id == "") File.WriteAllText(path, id = Guid.NewGuid().ToString("N"));
					idPath = path;
				}
				return id;
			}
		}
		public static string operatingSystem => RuntimeInformation.OSDescription;
		public static string deviceModel => Environment.MachineName;
	}

	public static class Screen {
		/// <summary>
		/// Fixed at 750 by 1334 whatever the window; Unity reports the real screen size.
		/// </summary>
		public static int width => 750;
		public static int height => 1334;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SleepTimeout {
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class QualitySettings {
		public static int antiAliasing { get; set; }
	}
}
