// Stand-in for the Unity engine's Time and Input: a simulated clock of 1/60 s frames and touches set by the Player.
using System.Collections.Generic;

namespace UnityEngine {
	public static class Time {
		public static int frameCount { get; internal set; }
		public static float time => (float)(frameCount / 60.0);
		public static float deltaTime => 1f / 60;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode { None = 0, Space = 32 }

	public struct Touch {
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input {
		internal static Touch[] current = new Touch[0];
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

		public static int touchCount => current.Length;
		public static Touch GetTouch(int index) => current[index];
		public static Touch[] touches => (Touch[])current.Clone();
		public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
	}
}
