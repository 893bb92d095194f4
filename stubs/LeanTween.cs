// Stand-in for LeanTween (tweening library): tweens ticked once per frame by LeanTween.update() on the simulated clock.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public enum LeanTweenType { notUsed, once, clamp, pingPong, linear, easeOutQuad, easeInCubic, easeOutCubic, easeOutQuart,
	easeOutQuint, easeOutSine, easeInExpo, easeOutExpo, easeInCirc, easeOutBack }

public class LTDescr {
	public int id;
	internal GameObject obj;
	internal bool hasObj, started, back, dead, isCallback, loop, pingPong, completeOnRepeat;
	internal float time, passed, delay;
	internal int loops;
	internal float[] from, to;
	internal Func<float[]> read;
	internal Action<float[]> write;
	internal LeanTweenType ease = LeanTweenType.linear;
	internal Action onComplete;
	internal Action<float> onUpdate;

	public LTDescr setFrom(float from) { this.from = new[] { from }; return this; }
	public LTDescr setEase(LeanTweenType ease) { this.ease = ease; return this; }
	public LTDescr setDelay(float delay) { this.delay = delay; return this; }
	public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
	public LTDescr setOnUpdate(Action<float> onUpdate) { this.onUpdate = onUpdate; return this; }

	// Ping-pong legs: n round trips are 2n legs; -1 (the default) runs until cancelled.
	public LTDescr setLoopPingPong(int loops = -1) {
		loop = pingPong = true;
		this.loops = loops == -1 ? -1 : loops * 2;
		return this;
	}

	// Repeats from the start; a delayed call runs its callback on every repeat; -1 repeats until cancelled.
	public LTDescr setRepeat(int repeat) {
		loops = repeat;
		if (repeat > 1 || repeat < 0) loop = true;
		if (isCallback) completeOnRepeat = true;
		return this;
	}
}

public class LeanTween {
	static readonly List<LTDescr> tweens = new List<LTDescr>();
	static int lastId;

	/// <summary>
	/// Unlike the library, whose own component runs this every frame, nothing moves here until the
	/// host calls it.
	/// </summary>
	public static void update() {
		float dt = Time.deltaTime;
		foreach (LTDescr t in tweens.ToArray()) {
			if (t.dead) continue;
			if (t.hasObj && t.obj == null) { Remove(t); continue; }
			float step = dt;
			if (t.delay > 0f) {
				t.delay -= dt;
				if (t.delay > 0.0001f) continue;
				step = Math.Max(0f, -t.delay);
				t.delay = 0f;
			}
			if (!t.started) {
				t.started = true;
				if (t.from == null && t.read != null) t.from = t.read();
			}
			t.passed += step;
			bool legEnd = t.time <= 0f || t.passed >= t.time - 0.0001f;
			float r = legEnd ? 1f : t.passed / t.time;
			if (t.write != null) {
				float e = Ease(t.ease, t.back ? 1f - r : r);
				float[] v = new float[t.to.Length];
				for (int i = 0; i < v.Length; i++) {
					float f = t.from[Math.Min(i, t.from.Length - 1)];
					v[i] = f + (t.to[i] - f) * e;
				}
				t.write(v);
				if (t.onUpdate != null) t.onUpdate(v[0]);
			}
			if (!legEnd) continue;
			if (!t.loop || t.loops == 1) {
				Remove(t);
				if (t.onComplete != null) t.onComplete();
			} else {
				if (t.completeOnRepeat && t.onComplete != null) t.onComplete();
				if (t.loops > 0) t.loops--;
				if (t.pingPong) t.back = !t.back;
				t.passed = 0f;
			}
		}
	}

	// Drops every tween (the host calls it when it starts a fresh game).
	public static void reset() {
		foreach (LTDescr t in tweens) t.dead = true;
		tweens.Clear();
	}

	static void Remove(LTDescr t) {
		t.dead = true;
		tweens.Remove(t);
	}

	static float Ease(LeanTweenType ease, float t) {
		double u = 1.0 - t;
		switch (ease) {
			case LeanTweenType.easeOutQuad: return (float)(1 - u * u);
			case LeanTweenType.easeInCubic: return t * t * t;
			case LeanTweenType.easeOutCubic: return (float)(1 - u * u * u);
			case LeanTweenType.easeOutQuart: return (float)(1 - u * u * u * u);
			case LeanTweenType.easeOutQuint: return (float)(1 - u * u * u * u * u);
			case LeanTweenType.easeOutSine: return (float)Math.Sin(t * Math.PI / 2);
			case LeanTweenType.easeInExpo: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1));
			case LeanTweenType.easeOutExpo: return t >= 1f ? 1f : (float)(1 - Math.Pow(2, -10 * t));
			case LeanTweenType.easeInCirc: return (float)(1 - Math.Sqrt(1 - t * t));
			case LeanTweenType.easeOutBack: return (float)(1 - 2.70158 * u * u * u + 1.70158 * u * u);
			default: return t;
		}
	}

	static LTDescr Push(GameObject obj, float time, float[] to, Func<float[]> read, Action<float[]> write) {
		var t = new LTDescr { id = ++lastId, obj = obj, hasObj = obj != null, time = time, to = to, read = read, write = write };
		tweens.Add(t);
		return t;
	}

	static float[] F(Vector3 v) { return new[] { v.x, v.y, v.z }; }
	static float[] F(Color c) { return new[] { c.r, c.g, c.b, c.a }; }
	static Color C(float[] v) { return new Color(v[0], v[1], v[2], v[3]); }

	// Colour or alpha of the object's T (and its children's, if asked); the first one gives the start value.
	static LTDescr Paint<T>(GameObject go, float time, float[] to, Func<T, Color> get, Action<T, Color> set, bool children) where T : class {
		return Push(go, time, to, () => {
			T first = go.GetComponent<T>() ?? (children ? go.GetComponentInChildren<T>() : null);
			Color c = first != null ? get(first) : Color.white;
			return to.Length == 1 ? new[] { c.a } : F(c);
		}, v => {
			foreach (T x in children ? go.GetComponentsInChildren<T>() : new[] { go.GetComponent<T>() }) {
				if (x == null) continue;
				Color c = get(x);
				if (v.Length == 1) c.a = v[0]; else c = C(v);
				set(x, c);
			}
		});
	}

	public static LTDescr moveX(RectTransform rt, float to, float time) {
		return Push(rt.gameObject, time, new[] { to }, () => new[] { rt.anchoredPosition.x },
			v => rt.anchoredPosition = new Vector2(v[0], rt.anchoredPosition.y));
	}

	public static LTDescr moveY(RectTransform rt, float to, float time) {
		return Push(rt.gameObject, time, new[] { to }, () => new[] { rt.anchoredPosition.y },
			v => rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, v[0]));
	}

	public static LTDescr move(RectTransform rt, Vector3 to, float time) {
		return Push(rt.gameObject, time, new[] { to.x, to.y }, () => new[] { rt.anchoredPosition.x, rt.anchoredPosition.y },
			v => rt.anchoredPosition = new Vector2(v[0], v[1]));
	}

	public static LTDescr move(GameObject go, Vector3 to, float time) {
		return Push(go, time, F(to), () => F(go.transform.position), v => go.transform.position = new Vector3(v[0], v[1], v[2]));
	}

	public static LTDescr scale(RectTransform rt, Vector3 to, float time) {
		return scale(rt.gameObject, to, time);
	}

	public static LTDescr scale(GameObject go, Vector3 to, float time) {
		return Push(go, time, F(to), () => F(go.transform.localScale), v => go.transform.localScale = new Vector3(v[0], v[1], v[2]));
	}

	// UI alpha: every Graphic (Image, Text, TMP) of the object and its children.
	public static LTDescr alpha(RectTransform rt, float to, float time) {
		return Paint<Graphic>(rt.gameObject, time, new[] { to }, g => g.color, (g, c) => g.color = c, true);
	}

	// Scene alpha: the object's own SpriteRenderer, else its own TextMeshPro.
	public static LTDescr alpha(GameObject go, float to, float time) {
		if (go.GetComponent<SpriteRenderer>() != null)
			return Paint<SpriteRenderer>(go, time, new[] { to }, s => s.color, (s, c) => s.color = c, false);
		return Paint<TMP_Text>(go, time, new[] { to }, m => m.color, (m, c) => m.color = c, false);
	}

	public static LTDescr alphaText(RectTransform rt, float to, float time) {
		return Paint<Text>(rt.gameObject, time, new[] { to }, x => x.color, (x, c) => x.color = c, true);
	}

	public static LTDescr textAlpha(RectTransform rt, float to, float time) {
		return alphaText(rt, to, time);
	}

	public static LTDescr colorText(RectTransform rt, Color to, float time) {
		return Paint<Text>(rt.gameObject, time, F(to), x => x.color, (x, c) => x.color = c, true);
	}

	public static LTDescr color(RectTransform rt, Color to, float time) {
		return Paint<Image>(rt.gameObject, time, F(to), x => x.color, (x, c) => x.color = c, false);
	}

	public static LTDescr alphaCanvas(CanvasGroup cg, float to, float time) {
		return Push(cg.gameObject, time, new[] { to }, () => new[] { cg.alpha }, v => cg.alpha = v[0]);
	}

	public static LTDescr value(GameObject go, float from, float to, float time) {
		LTDescr t = Push(go, time, new[] { to }, null, v => { });
		t.from = new[] { from };
		return t;
	}

	public static LTDescr delayedCall(float delay, Action callback) {
		return delayedCall(null, delay, callback);
	}

	public static LTDescr delayedCall(GameObject go, float delay, Action callback) {
		LTDescr t = Push(go, delay, null, null, null);
		t.isCallback = true;
		t.onComplete = callback;
		return t;
	}

	public static void cancel(int id) {
		LTDescr t = tweens.Find(x => x.id == id);
		if (t != null) Remove(t);
	}

	public static void cancel(GameObject go) {
		foreach (LTDescr t in tweens.FindAll(x => x.hasObj && ReferenceEquals(x.obj, go))) Remove(t);
	}

	public static bool isTweening(int id) {
		return tweens.Exists(x => x.id == id);
	}

	public static bool isTweening(GameObject go) {
		return tweens.Exists(x => x.hasObj && ReferenceEquals(x.obj, go));
	}
}
