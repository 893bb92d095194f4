// Stand-in for the Unity engine's GameObject: a named node of the tree with a RectTransform and components.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class GameObject : Object {
		internal readonly List<Component> comps = new List<Component>();
		internal bool self = true;

		public Transform transform { get; }
		public string tag { get; set; } = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components) {
			this.name = name;
			Engine.objects.Add(this);
			// Every object gets a RectTransform here; Unity gives a new GameObject a plain
			// Transform.
			transform = new RectTransform { gameObject = this, awoken = true };
			comps.Add(transform);
			Engine.components.Add(transform);
			foreach (Type t in components) AddComponent(t);
		}

		public bool activeSelf => self;
		public bool activeInHierarchy => !destroyed && self && (transform.parentT == null || transform.parentT.gameObject.activeInHierarchy);
		public bool active { get => activeInHierarchy; set => SetActive(value); }
		public bool CompareTag(string t) => tag == t;

		public void SetActive(bool value) {
			if (self == value || destroyed) return;
			bool was = activeInHierarchy;
			self = value;
			if (was != activeInHierarchy) Engine.Activated(this, !was);
		}

		// Awake runs at once when the object is active (deferred while a scene loads).
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type) {
			// [RequireComponent] is ignored here; Unity's AddComponent also adds the components it
			// names.
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			comps.Add(c);
			Engine.components.Add(c);
			if (Engine.loading == 0 && activeInHierarchy) Engine.Awake(c);
			return c;
		}

		public T GetComponent<T>() {
			foreach (Component c in comps) if (c is T t && !c.destroyed) return t;
			return default(T);
		}
		public Component GetComponent(Type type) {
			foreach (Component c in comps) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public T[] GetComponents<T>() {
			var list = new List<T>();
			foreach (Component c in comps) if (c is T t && !c.destroyed) list.Add(t);
			return list.ToArray();
		}

		// Self first, then depth first in child order; only active objects unless includeInactive.
		public T GetComponentInChildren<T>(bool includeInactive = false) {
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
			var list = new List<T>();
			if (includeInactive || activeInHierarchy) Collect(this, list, includeInactive);
			return list.ToArray();
		}
		static void Collect<T>(GameObject g, List<T> list, bool all) {
			foreach (Component c in g.comps) if (c is T t && !c.destroyed) list.Add(t);
			foreach (Transform child in g.transform.children)
				if (all || child.gameObject.self) Collect(child.gameObject, list, all);
		}

		// The first active object of that name.
		public static GameObject Find(string name) {
			// Names match whole here; Unity's Find also reads a name with '/' as a hierarchy path.
			foreach (GameObject g in Engine.objects) if (g.name == name && g.activeInHierarchy) return g;
			return null;
		}
	}
}
