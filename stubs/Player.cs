// Stand-in for the Unity player loop: loads a scene built in code, runs frames on the simulated clock and reads typed commands.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host {
	public static class Player {
		// Drops every object, puts the clock back to 0 and clears input.
		public static void Reset() {
			Engine.Reset();
			Time.frameCount = 0;
			Input.current = new Touch[0];
			Input.keysDown.Clear();
			Application.Reset();
			LeanTween.reset();
		}

		// Runs build with Awake deferred, then Awake for the components of every active object in creation order.
		public static void Load(Action build) {
			// Unity runs Awake as each active object is created, but here Awake waits until build
			// has returned, so every object the build makes exists before any Awake runs.
			Engine.loading++;
			try {
				build();
			} finally {
				Engine.loading--;
			}
			foreach (Component c in Engine.components.ToArray())
				if (!c.destroyed && c.gameObject.activeInHierarchy) Engine.Awake(c);
		}

		public static void Frame() {
			Time.frameCount++;
			foreach (Component c in Engine.components.ToArray())
				if (c is MonoBehaviour m && !m.started && m.awoken && Runs(m)) {
					m.started = true;
					if (Engine.Send(m, "Start") is IEnumerator routine) m.StartCoroutine(routine);
				}
			Each("Update");
			foreach (Coroutine co in Engine.coroutines.ToArray()) {
				if (co.done) continue;
				if (Object.Dead(co.owner) || !co.owner.gameObject.activeInHierarchy) co.done = true;
				else if (co.Ready()) co.Step();
			}
			Engine.coroutines.RemoveAll(co => co.done);
			try {
				LeanTween.update();
			} catch (Exception e) {
				Debug.LogException(e);
			}
			foreach (Component c in Engine.components.ToArray())
				if (c is Animator a && a.isActiveAndEnabled) a.Tick(Time.deltaTime);
			Each("LateUpdate");
			Object[] doomed = Engine.pendingDestroy.ToArray();
			Engine.pendingDestroy.Clear();
			foreach (Object o in doomed) Engine.DestroyNow(o);
			Engine.Compact();
		}

		static bool Runs(MonoBehaviour m) => !m.destroyed && m.enabled && m.gameObject.activeInHierarchy;

		static void Each(string message) {
			foreach (Component c in Engine.components.ToArray())
				if (c is MonoBehaviour m && m.started && Runs(m)) Engine.Send(m, message);
		}

		public static void Wait(float seconds) {
			// Time is stepped in whole frames at 60 per second rather than by real time: Wait(0.5)
			// runs 30 frames, and any shorter wait still runs one.
			int frames = Math.Max(1, (int)Math.Round(seconds * 60));
			for (int i = 0; i < frames; i++) Frame();
		}

		// Runs one typed command (at least one frame) and returns its output.
		public static string Command(string line) {
			var output = new StringBuilder();
			string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#")) return "";
			try {
				switch (words[0]) {
				case "wait": Wait(Number(words[1])); break;
				case "tap": Touch(Number(words[1]), Number(words[2]), 0, output); break;
				case "hold": Touch(Number(words[1]), Number(words[2]), Number(words[3]), output); break;
				case "click": Click(line.Trim().Substring(5).Trim(), output); Frame(); break;
				case "key":
					if (words[1] != "space") { output.AppendLine("error: unknown key " + words[1]); break; }
					Input.keysDown.Add(KeyCode.Space);
					Frame();
					Input.keysDown.Clear();
					break;
				case "pause":
				case "resume":
					foreach (Component c in Engine.components.ToArray())
						if (c.awoken && !c.destroyed && c.gameObject.activeInHierarchy) Engine.Send(c, "OnApplicationPause", words[0] == "pause");
					Frame();
					break;
				case "show": Frame(); Show(output); break;
				case "quit": break;
				default: output.AppendLine("error: unknown command " + words[0]); break;
				}
			} catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException) {
				output.AppendLine("error: bad arguments: " + line.Trim());
			}
			return output.ToString();
		}

		// Reads commands until the end of input or quit.
		public static void Run(TextReader input, TextWriter output) {
			string line;
			while ((line = input.ReadLine()) != null && line.Trim() != "quit") {
				output.Write(Command(line));
				output.Flush();
			}
		}

		static float Number(string s) => float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);

		// A touch at a world point: Began for one frame, Stationary for the held seconds, then Ended.
		static void Touch(float x, float y, float seconds, StringBuilder output) {
			Camera cam = Camera.main;
			if (cam == null) { output.AppendLine("error: no camera"); return; }
			Vector2 point = cam.WorldToScreenPoint(new Vector3(x, y, 0));
			// Held seconds become frames at 60 per second, so hold x y 1 runs 62 frames: one
			// Began, 60 Stationary and one Ended.
			int held = (int)Math.Round(seconds * 60);
			for (int i = 0; i <= held + 1; i++) {
				TouchPhase phase = i == 0 ? TouchPhase.Began : i > held ? TouchPhase.Ended : TouchPhase.Stationary;
				Input.current = new[] { new Touch { fingerId = 0, position = point, phase = phase } };
				Frame();
			}
			Input.current = new Touch[0];
		}

		// NAME alone is the first active object of that name; NAME N the Nth, in creation order (clones share a name).
		static void Click(string name, StringBuilder output) {
			int n = 1, space = name.LastIndexOf(' ');
			if (space > 0 && int.TryParse(name.Substring(space + 1), out n)) name = name.Substring(0, space);
			else n = 1;
			GameObject g = null;
			foreach (GameObject o in Engine.objects)
				if (o.name == name && o.activeInHierarchy && --n == 0) { g = o; break; }
			if (g == null) { output.AppendLine("error: no active object " + name); return; }
			try {
				Button button = g.GetComponent<Button>();
				if (button != null && button.isActiveAndEnabled && button.interactable) { button.onClick.Invoke(); return; }
				bool clicked = false;
				foreach (IPointerDownHandler h in g.GetComponents<IPointerDownHandler>()) {
					if (h is Behaviour b && !b.isActiveAndEnabled) continue;
					h.OnPointerDown(new PointerEventData(EventSystem.current));
					clicked = true;
				}
				if (!clicked) output.AppendLine(button != null ? "error: button " + name + " is not interactable" : "error: nothing to click on " + name);
			} catch (Exception e) {
				Debug.LogException(e);
			}
		}

		// Every active Text and TMP_Text in tree order: name, position, text.
		static void Show(StringBuilder output) {
			foreach (GameObject g in Engine.objects)
				if (g.transform.parent == null)
					foreach (Component c in g.GetComponentsInChildren<Component>()) {
						string text = c is Text t ? t.text : c is TMP_Text m ? m.text : null;
						if (text == null || !((Behaviour)c).enabled) continue;
						Vector3 p = c.transform.position;
						output.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0} ({1:0.##}, {2:0.##}): {3}", c.name, p.x, p.y, text.Replace("\n", "\\n")));
					}
		}
	}
}
