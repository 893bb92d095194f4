// Stand-in for the Unity engine's Animator, RuntimeAnimatorController, AnimationClip and AnimationEvent: clips play on the frame clock and send their events.
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class AnimationEvent {
		public string functionName = "";
		public float time;
		public string stringParameter = "";
		public int intParameter;
		public float floatParameter;
		public Object objectReferenceParameter;
	}

	public sealed class AnimationClip : Object {
		readonly List<AnimationEvent> list = new List<AnimationEvent>();

		public AnimationClip() { }
		// Stand-in only: a clip has no curves here, so the scene gives its name and length.
		public AnimationClip(string name, float length) { this.name = name; this.length = length; }

		public float length { get; set; }
		public AnimationEvent[] events => list.ToArray();

		// Kept in time order.
		public void AddEvent(AnimationEvent evt) {
			int i = list.Count;
			while (i > 0 && list[i - 1].time > evt.time) i--;
			list.Insert(i, evt);
		}
	}

	public class RuntimeAnimatorController : Object {
		readonly AnimationClip[] clips;
		// Stand-in only: the controller's states are its clips, one state per clip name.
		public RuntimeAnimatorController(params AnimationClip[] clips) { this.clips = clips ?? new AnimationClip[0]; }
		public AnimationClip[] animationClips => clips;
	}

	public sealed class Animator : Behaviour {
		[field: SerializeField] public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		AnimationClip clip;
		float startTime, clipTime;
		int ticks, plays;

		// Unity plays the default state whenever the object is enabled; here the controller's first clip is that state.
		void OnEnable() {
			if (runtimeAnimatorController != null && runtimeAnimatorController.animationClips.Length > 0)
				Play(runtimeAnimatorController.animationClips[0].name);
		}

		public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
		public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);
		public void Play(string stateName, int layer, float normalizedTime) {
			AnimationClip found = null;
			if (runtimeAnimatorController != null)
				foreach (AnimationClip c in runtimeAnimatorController.animationClips) if (c != null && c.name == stateName) found = c;
			if (found == null) {
				Debug.LogWarning("Animator.GotoState: State could not be found");
				return;
			}
			clip = found;
			clipTime = startTime = float.IsNegativeInfinity(normalizedTime) ? 0 : normalizedTime * found.length;
			ticks = 0;
			plays++;
		}

		// Called by the frame loop: sends the events whose time falls in this frame's step; the clip holds its last pose.
		internal void Tick(float deltaTime) {
			if (clip == null) return;
			int play = plays;
			bool first = ticks == 0;
			float from = clipTime, to = (float)(startTime + ++ticks * (double)deltaTime);
			foreach (AnimationEvent e in clip.events) {
				if ((first ? e.time >= from : e.time > from) && e.time <= to) {
					Engine.SendEvent(gameObject, e, clip.name);
					if (plays != play || destroyed) return;
				}
			}
			clipTime = to;
		}
	}
}
