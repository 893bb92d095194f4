// Stand-in for the Unity engine's Camera: an orthographic camera at its transform position over the 750x1334 screen.
namespace UnityEngine {
	public sealed class Camera : Behaviour {
		[field: SerializeField] public float orthographicSize { get; set; } = 5;
		[field: SerializeField] public bool orthographic { get; set; } = true;

		// The first enabled camera tagged MainCamera, else the first enabled camera.
		public static Camera main {
			get {
				Camera first = null;
				foreach (Component c in Engine.components)
					if (c is Camera cam && cam.isActiveAndEnabled) {
						if (cam.CompareTag("MainCamera")) return cam;
						if (first == null) first = cam;
					}
				return first;
			}
		}

		public Vector3 ScreenToWorldPoint(Vector3 p) {
			Vector3 c = transform.position;
			float h = orthographicSize, w = h * Screen.width / Screen.height;
			return new Vector3(c.x + (p.x / Screen.width * 2 - 1) * w, c.y + (p.y / Screen.height * 2 - 1) * h, c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p) {
			Vector3 c = transform.position;
			float h = orthographicSize, w = h * Screen.width / Screen.height;
			return new Vector3(((p.x - c.x) / w + 1) / 2 * Screen.width, ((p.y - c.y) / h + 1) / 2 * Screen.height, p.z - c.z);
		}
	}
}
