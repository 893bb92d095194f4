// Stand-in for the Unity engine's native core: the object registry, messages by name, activation, destroy and clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
	internal static class Engine {
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static int loading;
		internal static bool dirty;
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static void Reset() {
			foreach (GameObject g in objects) g.destroyed = true;
			foreach (Component c in components) c.destroyed = true;
			objects.Clear(); components.Clear(); pendingDestroy.Clear(); coroutines.Clear();
			loading = 0;
		}

		internal static void Compact() {
			if (!dirty) return;
			dirty = false;
			objects.RemoveAll(g => g.destroyed);
			components.RemoveAll(c => c.destroyed);
		}

		// A message is a method of that name on the script's class or its bases, private ones too.
		internal static MethodInfo Method(Type type, string name, int args) {
			if (methods.TryGetValue((type, name, args), out MethodInfo found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(All))
					if (m.Name == name && m.GetParameters().Length == args) { found = m; break; }
			return methods[(type, name, args)] = found;
		}

		internal static object Send(Component c, string name, params object[] args) {
			if (!(c is MonoBehaviour || c is Animator)) return null;
			MethodInfo m = Method(c.GetType(), name, args.Length);
			if (m == null) return null;
			try {
				return m.Invoke(c, args.Length == 0 ? null : args);
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}

		// Like SendMessage for an animation event: the parameter is taken by the receiver's parameter type.
		internal static void SendEvent(GameObject g, AnimationEvent ev, string clip) {
			bool received = false;
			foreach (Component c in g.comps.ToArray()) {
				if (!(c is MonoBehaviour) || c.destroyed) continue;
				MethodInfo m = Method(c.GetType(), ev.functionName, 1) ?? Method(c.GetType(), ev.functionName, 0);
				if (m == null) continue;
				received = true;
				object[] args = null;
				if (m.GetParameters().Length == 1) {
					Type p = m.GetParameters()[0].ParameterType;
					args = new[] { p == typeof(string) ? ev.stringParameter : p == typeof(int) ? ev.intParameter
						: p == typeof(float) ? ev.floatParameter : p == typeof(AnimationEvent) ? ev : (object)ev.objectReferenceParameter };
				}
				try { m.Invoke(c, args); } catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			}
			if (!received) Debug.LogError("'" + g.name + "' AnimationEvent '" + ev.functionName + "' on animation '" + clip + "' has no receiver! Are you missing a component?");
		}

		internal static void Awake(Component c) {
			if (c.awoken || c.destroyed) return;
			c.awoken = true;
			Send(c, "Awake");
			if (c is Behaviour b && b.enabled && c.gameObject.activeInHierarchy) Send(c, "OnEnable");
		}

		internal static void AwakeTree(GameObject g) {
			if (!g.activeInHierarchy) return;
			foreach (Component c in g.comps.ToArray()) Awake(c);
			foreach (Transform t in g.transform.children.ToArray()) AwakeTree(t.gameObject);
		}

		// Called when g's activeInHierarchy changed; children that are themselves inactive stay as they were.
		internal static void Activated(GameObject g, bool on) {
			foreach (Component c in g.comps.ToArray()) {
				if (on && (loading > 0 || !g.activeInHierarchy)) return;
				if (on && !c.awoken) Awake(c);
				else if (on && c is Behaviour b && b.enabled) Send(c, "OnEnable");
				else if (!on && c.awoken && c is Behaviour d && d.enabled) Send(c, "OnDisable");
				if (!on) StopCoroutines(c);
			}
			foreach (Transform t in g.transform.children.ToArray())
				if (t.gameObject.activeSelf) Activated(t.gameObject, on);
		}

		internal static void StopCoroutines(Component owner) {
			foreach (Coroutine co in coroutines) if (co.owner == owner) co.done = true;
		}

		internal static void DestroyNow(Object o) {
			if (Object.Dead(o)) return;
			if (o is GameObject g) {
				bool active = g.activeInHierarchy;
				foreach (Component c in g.comps.ToArray()) Kill(c, active);
				foreach (Transform t in g.transform.children.ToArray()) DestroyNow(t.gameObject);
				g.transform.parentT?.children.Remove(g.transform);
				g.destroyed = true;
				dirty = true;
			} else if (o is Transform) {
				Debug.LogError("Can't destroy Transform component of '" + o.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
			} else if (o is Component c) {
				Kill(c, c.gameObject.activeInHierarchy);
				c.gameObject.comps.Remove(c);
			} else {
				o.destroyed = true;
			}
		}

		static void Kill(Component c, bool active) {
			if (c.awoken && active && c is Behaviour b && b.enabled) Send(c, "OnDisable");
			if (c.awoken) Send(c, "OnDestroy");
			StopCoroutines(c);
			c.destroyed = true;
			dirty = true;
		}

		// Clones the tree of original, copies serialized fields (references into the tree go to the clones), then Awake.
		internal static Object Clone(Object original, Transform parent) {
			if (Object.Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original is GameObject go ? go : (original as Component)?.gameObject;
			if (source == null) return original.Copy();
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root;
			loading++;
			try {
				root = CopyTree(source, parent, map);
				root.name = source.name + "(Clone)";
				if (parent == null) root.transform.position = source.transform.position;
				foreach (KeyValuePair<object, object> pair in map)
					if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
			} finally {
				loading--;
			}
			if (loading == 0) AwakeTree(root);
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject s, Transform parent, Dictionary<object, object> map) {
			var d = new GameObject(s.name) { self = s.self, tag = s.tag };
			map[s] = d;
			map[s.transform] = d.transform;
			d.transform.CopyFrom(s.transform);
			if (parent != null) { d.transform.parentT = parent; parent.children.Add(d.transform); }
			foreach (Component c in s.comps)
				if (!(c is Transform) && !c.destroyed) map[c] = d.AddComponent(c.GetType());
			foreach (Transform t in s.transform.children) CopyTree(t.gameObject, d.transform, map);
			return d;
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map) {
			foreach (FieldInfo f in SerializedFields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
		}

		static object CopyValue(object v, Dictionary<object, object> map, int depth) {
			// A null string, array, list or serializable class field stays null in this stub's
			// clone; Unity's serializer keeps no null for these, so its Instantiate gives an empty
			// string, an empty array or list, or a new instance.
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out object clone) ? clone : o;
			Type t = v.GetType();
			if (t.IsValueType || v is string) return v;
			if (depth > 10) return null;
			if (v is Array a) {
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
				return n;
			}
			if (v is IList list) {
				var n = (IList)Activator.CreateInstance(t);
				foreach (object x in list) n.Add(CopyValue(x, map, depth + 1));
				return n;
			}
			object copy = Create(t);
			foreach (FieldInfo f in SerializedFields(t)) f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
			return copy;
		}

		internal static object Create(Type t) {
			try { return Activator.CreateInstance(t, true); } catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
		}

		// Unity's serialization rule: public or [SerializeField], not static, readonly or [NonSerialized], of a serializable type.
		internal static FieldInfo[] SerializedFields(Type type) {
			if (fields.TryGetValue(type, out FieldInfo[] found)) return found;
			var chain = new List<Type>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
			var list = new List<FieldInfo>();
			foreach (Type t in chain)
				foreach (FieldInfo f in t.GetFields(All))
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType))
						list.Add(f);
			return fields[type] = list.ToArray();
		}

		internal static bool Serializable(Type t) {
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			Type e = ElementType(t);
			if (e != null) return ElementType(e) == null && Serializable(e);
			if (t.IsValueType && t.Assembly == typeof(Object).Assembly) return true;
			return t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly
				&& !typeof(Delegate).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters;
		}

		// The element type of T[] or List<T>, else null.
		internal static Type ElementType(Type t) {
			if (t.IsArray) return t.GetArrayRank() == 1 ? t.GetElementType() : null;
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
			return null;
		}
	}
}
