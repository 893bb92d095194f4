// Stand-in for the Unity engine's Debug and LogType: messages go to standard output and to Application.logMessageReceived.
using System;

namespace UnityEngine {
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug {
		public static void Log(object message) => Write(message, LogType.Log, "");
		public static void Log(object message, Object context) => Log(message);
		public static void LogWarning(object message) => Write(message, LogType.Warning, Environment.StackTrace);
		public static void LogError(object message) => Write(message, LogType.Error, Environment.StackTrace);
		public static void LogException(Exception exception) {
			Console.WriteLine(exception);
			Application.Logged(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
		}
		/// <summary>
		/// Draws nothing in this stub; Unity draws the line in the Scene view of the Editor.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

		static void Write(object message, LogType type, string stackTrace) {
			string text = message == null ? "Null" : message.ToString();
			Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
			Application.Logged(text, stackTrace, type);
		}
	}
}
