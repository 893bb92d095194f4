// Stands in for Unity's math and colour types: Vector2, Vector3, Quaternion, Color, ColorUtility, Mathf, Random, Rect, Gradient.
using System;
using System.Globalization;

namespace UnityEngine {
	[Serializable]
	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero => new Vector2(0, 0);
		public static Vector2 one => new Vector2(1, 1);
		public static Vector2 up => new Vector2(0, 1);
		public float sqrMagnitude => x * x + y * y;
		public float magnitude => Mathf.Sqrt(sqrMagnitude);
		public Vector2 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
		public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
		public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);
		public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
		public static Vector2 operator *(float d, Vector2 a) => a * d;
		public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y);
	}

	[Serializable]
	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public Vector3(float x, float y) : this(x, y, 0) { }
		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 one => new Vector3(1, 1, 1);
		public float sqrMagnitude => x * x + y * y + z * z;
		public float magnitude => Mathf.Sqrt(sqrMagnitude);
		public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
		public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator *(float d, Vector3 a) => a * d;
		public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
	}

	[Serializable]
	public struct Quaternion {
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		// Unity's order: z first, then x, then y (q = qy * qx * qz).
		public static Quaternion Euler(float x, float y, float z) {
			float h = Mathf.Deg2Rad * 0.5f;
			float sx = Mathf.Sin(x * h), cx = Mathf.Cos(x * h), sy = Mathf.Sin(y * h), cy = Mathf.Cos(y * h);
			float sz = Mathf.Sin(z * h), cz = Mathf.Cos(z * h);
			return new Quaternion(cy * sx * cz + sy * cx * sz, sy * cx * cz - cy * sx * sz,
				cy * cx * sz - sy * sx * cz, cy * cx * cz + sy * sx * sz);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v) {
			var u = new Vector3(q.x, q.y, q.z);
			Vector3 t = Vector3.Cross(u, v) * 2f;
			return v + t * q.w + Vector3.Cross(u, t);
		}
	}

	[Serializable]
	public struct Color {
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) : this(r, g, b, 1f) { }
		public static Color white => new Color(1, 1, 1, 1);
		public static Color clear => new Color(0, 0, 0, 0);
		public static Color red => new Color(1, 0, 0, 1);
		public static Color green => new Color(0, 1, 0, 1);
		public static Color Lerp(Color p, Color q, float t) {
			t = Mathf.Clamp01(t);
			return new Color(p.r + (q.r - p.r) * t, p.g + (q.g - p.g) * t, p.b + (q.b - p.b) * t, p.a + (q.a - p.a) * t);
		}
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
	}

	public static class ColorUtility {
		// Reads #RGB, #RGBA, #RRGGBB and #RRGGBBAA.
		public static bool TryParseHtmlString(string htmlString, out Color color) {
			color = default(Color);
			// A string without '#' fails here; Unity also accepts a set of colour names such as
			// red, blue or white.
			if (htmlString == null || !htmlString.StartsWith("#")) {
				return false;
			}
			string hex = htmlString.Substring(1);
			if (hex.Length == 3 || hex.Length == 4) {
				string wide = "";
				foreach (char ch in hex) wide += new string(ch, 2);
				hex = wide;
			}
			if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out uint v)) {
				return false;
			}
			if (hex.Length == 6) v = (v << 8) | 0xFF;
			color = new Color((v >> 24) / 255f, ((v >> 16) & 0xFF) / 255f, ((v >> 8) & 0xFF) / 255f, (v & 0xFF) / 255f);
			return true;
		}
	}

	public static class Mathf {
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;
		public static float Abs(float f) => Math.Abs(f);
		public static int Abs(int i) => Math.Abs(i);
		public static float Min(float a, float b) => a < b ? a : b;
		public static int Min(int a, int b) => a < b ? a : b;
		public static float Max(float a, float b) => a > b ? a : b;
		public static int Max(int a, int b) => a > b ? a : b;
		public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
		public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
		public static float Clamp01(float v) => Clamp(v, 0f, 1f);
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
		public static float Floor(float f) => (float)Math.Floor(f);
		public static int FloorToInt(float f) => (int)Math.Floor(f);
		public static float Round(float f) => (float)Math.Round(f);
		public static int RoundToInt(float f) => (int)Math.Round(f);
		public static float Pow(float f, float p) => (float)Math.Pow(f, p);
		public static float Sqrt(float f) => (float)Math.Sqrt(f);
		public static float Sin(float f) => (float)Math.Sin(f);
		public static float Cos(float f) => (float)Math.Cos(f);
		public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
	}

	public static class Random {
		static System.Random rnd = new System.Random();
		/// <summary>
		/// A seed here starts a System.Random sequence, so the numbers it gives differ from Unity's
		/// for the same seed.
		/// </summary>
		public static void InitState(int seed) { rnd = new System.Random(seed); }
		// Max excluded for ints, included for floats, as in Unity.
		public static int Range(int min, int max) => min < max ? rnd.Next(min, max) : min;
		public static float Range(float min, float max) => min + (max - min) * (rnd.Next(0, (1 << 24) + 1) / (float)(1 << 24));
	}

	[Serializable]
	public struct Rect {
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public struct GradientColorKey {
		public Color color;
		public float time;
		public GradientColorKey(Color col, float time) { color = col; this.time = time; }
	}

	public struct GradientAlphaKey {
		public float alpha;
		public float time;
		public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
	}

	[Serializable]
	public class Gradient {
		public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) };
		public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) };

		public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) {
			this.colorKeys = (GradientColorKey[])colorKeys.Clone();
			this.alphaKeys = (GradientAlphaKey[])alphaKeys.Clone();
			Array.Sort(this.colorKeys, (p, q) => p.time.CompareTo(q.time));
			Array.Sort(this.alphaKeys, (p, q) => p.time.CompareTo(q.time));
		}

		// Linear blend between the keys on each side of time; outside the keys the end key holds.
		public Color Evaluate(float time) {
			// Evaluate always blends here; Unity's Gradient also has a fixed mode that steps from
			// key to key without blending.
			Color c = Color.white;
			if (colorKeys.Length > 0) {
				int i = 0;
				while (i < colorKeys.Length - 1 && colorKeys[i + 1].time <= time) i++;
				c = colorKeys[i].color;
				if (i < colorKeys.Length - 1 && time > colorKeys[i].time) {
					c = Color.Lerp(c, colorKeys[i + 1].color, (time - colorKeys[i].time) / (colorKeys[i + 1].time - colorKeys[i].time));
				}
			}
			c.a = 1f;
			if (alphaKeys.Length > 0) {
				int i = 0;
				while (i < alphaKeys.Length - 1 && alphaKeys[i + 1].time <= time) i++;
				c.a = alphaKeys[i].alpha;
				if (i < alphaKeys.Length - 1 && time > alphaKeys[i].time) {
					c.a = Mathf.Lerp(c.a, alphaKeys[i + 1].alpha, (time - alphaKeys[i].time) / (alphaKeys[i + 1].time - alphaKeys[i].time));
				}
			}
			return c;
		}
	}
}
