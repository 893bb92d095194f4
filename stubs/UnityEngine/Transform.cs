// Stand-in for the Unity engine's Transform and RectTransform: a 2D tree (rotation about z) with uGUI anchoring.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component, IEnumerable {
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		// Anchored position (x, y) and local z; localPosition adds the anchor point.
		internal float ax, ay, az;

		public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);
		public Vector3 localEulerAngles { get; set; }

		internal virtual Vector2 AnchorPoint() => new Vector2(0, 0);

		public Vector3 localPosition {
			get { Vector2 a = AnchorPoint(); return new Vector3(ax + a.x, ay + a.y, az); }
			set { Vector2 a = AnchorPoint(); ax = value.x - a.x; ay = value.y - a.y; az = value.z; }
		}
		public Vector3 position {
			get => parentT == null ? localPosition : parentT.TransformPoint(localPosition);
			set => localPosition = parentT == null ? value : parentT.InverseTransformPoint(value);
		}

		public Transform parent { get => parentT; set => SetParent(value); }
		public int childCount => children.Count;
		/// <summary>
		/// An out-of-range index throws the list's ArgumentOutOfRangeException here, where Unity
		/// throws a UnityException.
		/// </summary>
		public Transform GetChild(int index) => children[index];
		/// <summary>
		/// Enumeration walks a copy of the child list, so a foreach that reparents or destroys
		/// children still visits every original child; Unity's enumerator reads the live children
		/// by index.
		/// </summary>
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays) {
			if (p == null) p = null; // a destroyed parent counts as none
			for (Transform t = p; t != null; t = t.parentT) if (t == this) return;
			Vector3 world = position, scale = LossyScale();
			float angle = Angle();
			bool was = gameObject.activeInHierarchy;
			parentT?.children.Remove(this);
			parentT = p;
			p?.children.Add(this);
			if (worldPositionStays) {
				Vector3 ps = p == null ? new Vector3(1, 1, 1) : p.LossyScale();
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
				Vector3 e = localEulerAngles;
				localEulerAngles = new Vector3(e.x, e.y, angle - (p == null ? 0 : p.Angle()));
				position = world;
			}
			if (was != gameObject.activeInHierarchy) Engine.Activated(gameObject, !was);
		}

		public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
		public Vector3 TransformPoint(Vector3 p) {
			Vector3 s = localScale, l = localPosition;
			// Only localEulerAngles.z turns the point; x and y are stored but never applied, while
			// Unity rotates about all three axes.
			Vector2 r = Rotate(p.x * s.x, p.y * s.y, localEulerAngles.z);
			var local = new Vector3(l.x + r.x, l.y + r.y, l.z + p.z * s.z);
			return parentT == null ? local : parentT.TransformPoint(local);
		}
		public Vector3 InverseTransformPoint(Vector3 p) {
			Vector3 q = parentT == null ? p : parentT.InverseTransformPoint(p), s = localScale, l = localPosition;
			Vector2 r = Rotate(q.x - l.x, q.y - l.y, -localEulerAngles.z);
			return new Vector3(Div(r.x, s.x), Div(r.y, s.y), Div(q.z - l.z, s.z));
		}

		// Space.Self: the move is turned by the world rotation, not scaled.
		public void Translate(Vector3 translation) {
			Vector2 r = Rotate(translation.x, translation.y, Angle());
			Vector3 p = position;
			position = new Vector3(p.x + r.x, p.y + r.y, p.z + translation.z);
		}

		internal void CopyFrom(Transform s) {
			ax = s.ax; ay = s.ay; az = s.az;
			localScale = s.localScale;
			localEulerAngles = s.localEulerAngles;
			if (this is RectTransform d && s is RectTransform o) {
				d.anchorMin = o.anchorMin; d.anchorMax = o.anchorMax; d.pivot = o.pivot; d.sizeDelta = o.sizeDelta;
			}
		}

		float Angle() => localEulerAngles.z + (parentT == null ? 0 : parentT.Angle());
		Vector3 LossyScale() {
			Vector3 s = localScale, p = parentT == null ? new Vector3(1, 1, 1) : parentT.LossyScale();
			return new Vector3(s.x * p.x, s.y * p.y, s.z * p.z);
		}
		static float Div(float a, float b) => b == 0 ? 0 : a / b;
		static Vector2 Rotate(float x, float y, float degrees) {
			if (degrees == 0) return new Vector2(x, y);
			double a = degrees * Math.PI / 180, c = Math.Cos(a), s = Math.Sin(a);
			return new Vector2((float)(x * c - y * s), (float)(x * s + y * c));
		}
	}

	public sealed class RectTransform : Transform {
		public enum Axis { Horizontal, Vertical }

		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);

		public Vector2 anchoredPosition { get => new Vector2(ax, ay); set { ax = value.x; ay = value.y; } }

		public Rect rect {
			get {
				Vector2 s = Size();
				return new Rect(-pivot.x * s.x, -pivot.y * s.y, s.x, s.y);
			}
		}

		// Corners relative to the anchors.
		public Vector2 offsetMin {
			get => new Vector2(ax - sizeDelta.x * pivot.x, ay - sizeDelta.y * pivot.y);
			set {
				Vector2 o = offsetMin, d = new Vector2(value.x - o.x, value.y - o.y);
				sizeDelta = new Vector2(sizeDelta.x - d.x, sizeDelta.y - d.y);
				ax += d.x * (1 - pivot.x); ay += d.y * (1 - pivot.y);
			}
		}
		public Vector2 offsetMax {
			get => new Vector2(ax + sizeDelta.x * (1 - pivot.x), ay + sizeDelta.y * (1 - pivot.y));
			set {
				Vector2 o = offsetMax, d = new Vector2(value.x - o.x, value.y - o.y);
				sizeDelta = new Vector2(sizeDelta.x + d.x, sizeDelta.y + d.y);
				ax += d.x * pivot.x; ay += d.y * pivot.y;
			}
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size) {
			Vector2 p = ParentSize(), d = sizeDelta;
			if (axis == Axis.Horizontal) d.x = size - p.x * (anchorMax.x - anchorMin.x);
			else d.y = size - p.y * (anchorMax.y - anchorMin.y);
			sizeDelta = d;
		}

		Vector2 ParentSize() {
			if (!(parentT is RectTransform p)) return new Vector2(0, 0);
			Rect r = p.rect;
			return new Vector2(r.width, r.height);
		}
		Vector2 Size() {
			Vector2 p = ParentSize();
			return new Vector2(sizeDelta.x + p.x * (anchorMax.x - anchorMin.x), sizeDelta.y + p.y * (anchorMax.y - anchorMin.y));
		}
		internal override Vector2 AnchorPoint() {
			if (!(parentT is RectTransform p)) return new Vector2(0, 0);
			Rect r = p.rect;
			return new Vector2(r.x + r.width * (anchorMin.x + (anchorMax.x - anchorMin.x) * pivot.x),
				r.y + r.height * (anchorMin.y + (anchorMax.y - anchorMin.y) * pivot.y));
		}
	}
}
