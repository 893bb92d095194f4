// Stand-in for the Unity engine's UnityEngine.Object: name, Instantiate, Destroy, and a destroyed object equals null.
namespace UnityEngine {
	public class Object {
		internal bool destroyed;
		string objectName = "";

		public virtual string name { get => objectName; set => objectName = value ?? ""; }

		internal static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
		internal Object Copy() { var o = (Object)MemberwiseClone(); o.destroyed = false; return o; }

		public static bool operator ==(Object a, Object b) {
			bool deadA = Dead(a), deadB = Dead(b);
			// Two different destroyed objects compare equal in this stub; Unity compares their
			// instance IDs there, so a destroyed object equals only itself or null.
			return deadA || deadB ? deadA && deadB : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !Dead(o);
		public override bool Equals(object o) => o is Object x ? this == x : o == null && destroyed;
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => Dead(this) ? "null" : name + " (" + GetType().FullName + ")";

		public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, parent);

		// Takes effect at the end of the frame.
		public static void Destroy(Object obj) {
			if (!Dead(obj)) Engine.pendingDestroy.Add(obj);
		}
		public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
	}
}
