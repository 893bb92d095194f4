// Stand-in for the Unity engine's coroutines and yield instructions: Coroutine, WaitForSeconds, CustomYieldInstruction, WaitWhile.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	// Unity runs these as nested routines: waiting one frame at a time while keepWaiting.
	public abstract class CustomYieldInstruction : IEnumerator {
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}

	public sealed class WaitWhile : CustomYieldInstruction {
		readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => predicate();
	}

	public sealed class Coroutine : YieldInstruction {
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal bool done;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object waitFor;
		int waitFrame;
		float waitUntil;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
			this.owner = owner;
			this.routine = routine;
			stack.Push(routine);
		}

		// Every wait lasts at least until the next frame.
		internal bool Ready() {
			if (Time.frameCount <= waitFrame) return false;
			if (waitFor is WaitForSeconds) return Time.time >= waitUntil - 1e-4f;
			if (waitFor is Coroutine c) return c.done;
			// Any other yielded value resumes on the next frame in this stub, so a
			// WaitForEndOfFrame or an AsyncOperation waits just one frame, unlike Unity, which
			// waits for the end of the frame or for the operation to finish.
			return true;
		}

		internal void Step() {
			try {
				while (!done) {
					IEnumerator top = stack.Peek();
					if (!top.MoveNext()) {
						stack.Pop();
						if (stack.Count == 0) done = true;
						continue;
					}
					object y = top.Current;
					if (y is IEnumerator nested) { stack.Push(nested); continue; }
					waitFor = y;
					waitFrame = Time.frameCount;
					if (y is WaitForSeconds w) waitUntil = Time.time + w.seconds;
					return;
				}
			} catch (Exception e) {
				done = true;
				Debug.LogException(e);
			}
		}
	}
}
