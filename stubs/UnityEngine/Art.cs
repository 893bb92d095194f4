// Stands in for Unity's art and sound types (Sprite, Texture2D, AudioClip, AudioSource, Material, renderers, Collider2D, ParticleSystem, CanvasGroup): they hold values, nothing is drawn or heard.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object {
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture {
		Color[] pixels;
		public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }
		public void SetPixel(int x, int y, Color color) {
			if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
		}
		// Outside the texture the nearest edge pixel is read (clamp).
		public Color GetPixel(int x, int y) {
			if (width == 0 || height == 0) return Color.clear;
			return pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
		}
		/// <summary>
		/// Does nothing here; in Unity it uploads the set pixels to the graphics card.
		/// </summary>
		public void Apply() { }
	}

	public class Sprite : Object {
		public Texture2D texture { get; private set; }
		public Rect textureRect { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100f;
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) {
			return new Sprite { texture = texture, textureRect = rect, pixelsPerUnit = pixelsPerUnit };
		}
	}

	public class AudioClip : Object { }

	// Records what it was asked to play.
	public class AudioSource : Behaviour {
		public List<AudioClip> played { get; } = new List<AudioClip>();
		public void PlayOneShot(AudioClip clip) { played.Add(clip); }
	}

	public class Material : Object {
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public void SetColor(string name, Color value) { colors[name] = value; }
		public Color GetColor(string name) => colors.TryGetValue(name, out Color c) ? c : default(Color);
		public void SetFloat(string name, float value) { floats[name] = value; }
		public float GetFloat(string name) => floats.TryGetValue(name, out float f) ? f : 0f;
		public void SetInt(string name, int value) { floats[name] = value; }
		public int GetInt(string name) => (int)GetFloat(name);
	}

	public class Renderer : Component {
		[field: SerializeField] public bool enabled { get; set; } = true;
		public Material material { get; set; } = new Material();
		/// <summary>
		/// Always exactly one material here; Unity returns every material the renderer has.
		/// </summary>
		public Material[] materials => new[] { material };
		[field: SerializeField] public int sortingOrder { get; set; }
	}

	public class SpriteRenderer : Renderer {
		[field: SerializeField] public Sprite sprite { get; set; }
		[field: SerializeField] public Color color { get; set; } = Color.white;
	}

	public class MeshRenderer : Renderer { }

	public class Collider2D : Behaviour { }

	public class ParticleSystem : Component {
		[SerializeField] MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);
		public bool isPlaying { get; private set; }
		public MainModule main => new MainModule(this);
		/// <summary>
		/// Once started it stays playing here; in Unity isPlaying turns false when the system
		/// finishes or is stopped.
		/// </summary>
		public void Play() { isPlaying = true; }

		public struct MainModule {
			readonly ParticleSystem system;
			internal MainModule(ParticleSystem system) { this.system = system; }
			public MinMaxGradient startColor { get => system.m_StartColor; set => system.m_StartColor = value; }
		}

		[Serializable]
		public struct MinMaxGradient {
			public Color color;
			public MinMaxGradient(Color color) { this.color = color; }
		}
	}

	public class CanvasGroup : Behaviour {
		[field: SerializeField] public float alpha { get; set; } = 1f;
	}
}
