// Stand-in for the Taptic plug-in (TapticPlugin, haptic feedback): records and logs what it is asked.
using System.Collections.Generic;
using UnityEngine;

public static class TapticPlugin {
	// Every feedback asked for, in order, for tests to read.
	public static readonly List<string> calls = new List<string>();

	static void Record(string call) {
		calls.Add(call);
		Debug.Log("Taptic: " + call);
	}

	public static void LightFeedback() { Record("LightFeedback"); }
	public static void MediumFeedback() { Record("MediumFeedback"); }
}
