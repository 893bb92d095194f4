// Stand-in for the Unity engine's Resources, TextAsset and ScreenCapture: text assets from the shipped Resources folder.
using System;
using System.IO;
using System.Text;

namespace UnityEngine {
	public class TextAsset : Object {
		readonly byte[] data;
		public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] data) { this.data = data; }
		public string text => Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
		public byte[] bytes => data;
	}

	public static class Resources {
		// Resources/<path>.json, .txt or .bytes under the program folder; null when missing.
		public static T Load<T>(string path) where T : Object {
			foreach (string ext in new[] { ".json", ".txt", ".bytes" }) {
				string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
				if (File.Exists(file)) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) } as T;
			}
			return null;
		}
	}

	public static class ScreenCapture {
		// Nothing is drawn, so the shot is a blank 1x1 PNG at that path.
		public static void CaptureScreenshot(string filename, int superSize = 1) {
			File.WriteAllBytes(filename, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR4nGP4DwABAQEAsTj2FAAAAABJRU5ErkJggg=="));
		}
	}
}
