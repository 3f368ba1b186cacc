// Part of the stand-in for the Unity engine: Transform and RectTransform (a real parent/child tree with
// position, rotation and scale arithmetic; RectTransform's layout values are kept as plain data).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentValue;

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Q(0f, 0f, 0f, 1f);
		public Vector3 localScale { get; set; } = V(1f, 1f, 1f);

		internal Transform()
		{
		}

		public Transform parent
		{
			get { return parentValue; }
			set { SetParent(value); }
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (!ReferenceEquals(t.parentValue, null))
				{
					t = t.parentValue;
				}
				return t;
			}
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= children.Count)
			{
				throw new UnityException("Transform child out of bounds");
			}
			return children[index];
		}

		/// <summary>
		/// This walks a snapshot of the children, so reparenting inside a foreach does not change
		/// which children the loop visits; Unity's enumerator reads the live child list by index.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}

		public void SetAsLastSibling()
		{
			// A root has no sibling list in this stub, so both sibling moves do nothing for it,
			// while Unity reorders a root among the scene's root objects.
			if (!ReferenceEquals(parentValue, null))
			{
				parentValue.children.Remove(this);
				parentValue.children.Add(this);
			}
		}

		public void SetAsFirstSibling()
		{
			if (!ReferenceEquals(parentValue, null))
			{
				parentValue.children.Remove(this);
				parentValue.children.Insert(0, this);
			}
		}

		public int GetSiblingIndex()
		{
			// Every root gives 0 here, whereas Unity gives a root its place among the scene's root
			// objects.
			return ReferenceEquals(parentValue, null) ? 0 : parentValue.children.IndexOf(this);
		}

		public void SetParent(Transform parent)
		{
			SetParent(parent, true);
		}

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (ReferenceEquals(parent, null) ? ReferenceEquals(parentValue, null) : ReferenceEquals(parent, parentValue))
			{
				return;
			}
			for (Transform p = parent; !ReferenceEquals(p, null); p = p.parentValue)
			{
				if (ReferenceEquals(p, this))
				{
					return;
				}
			}
			GameObject go = gameObject;
			bool before = go.activeInHierarchy;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			AttachTo(parent);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = ReferenceEquals(parent, null) ? V(1f, 1f, 1f) : parent.lossyScale;
				localScale = V(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			if (!ReferenceEquals(parent, null) && parent.gameObject.live && !go.live)
			{
				Engine.MakeLive(go);
			}
			else if (go.live && !go.destroyed && before != go.activeInHierarchy)
			{
				if (before)
				{
					Engine.Deactivate(go, true);
				}
				else
				{
					Engine.Activate(go);
				}
			}
		}

		internal void AttachTo(Transform parent)
		{
			if (!ReferenceEquals(parentValue, null))
			{
				parentValue.children.Remove(this);
			}
			parentValue = parent;
			if (!ReferenceEquals(parent, null))
			{
				parent.children.Add(this);
			}
		}

		internal virtual void CopyFrom(Transform src)
		{
			localPosition = src.localPosition;
			localRotation = src.localRotation;
			localScale = src.localScale;
		}

		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.children)
				{
					if (c.gameObject.name == part)
					{
						next = c;
						break;
					}
				}
				// On a placeholder object, a missing name is created as a new child unless
				// Engine.BeyondSeries rejects it; Unity gives null for any missing path part.
				if (next == null)
				{
					if (!t.gameObject.placeholder || Engine.BeyondSeries(part))
					{
						return null;
					}
					next = Engine.NewChild(t.gameObject, part).transform;
				}
				t = next;
			}
			return t;
		}

		public Transform FindChild(string n)
		{
			return Find(n);
		}

		public Vector3 position
		{
			get { return ReferenceEquals(parentValue, null) ? localPosition : parentValue.TransformPoint(localPosition); }
			set { localPosition = ReferenceEquals(parentValue, null) ? value : parentValue.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return ReferenceEquals(parentValue, null) ? localRotation : Mul(parentValue.rotation, localRotation); }
			set { localRotation = ReferenceEquals(parentValue, null) ? value : Mul(Inverse(parentValue.rotation), value); }
		}

		public Vector3 eulerAngles
		{
			get { return ToEuler(rotation); }
			set { rotation = Euler(value); }
		}

		public Vector3 localEulerAngles
		{
			get { return ToEuler(localRotation); }
			set { localRotation = Euler(value); }
		}

		public Vector3 lossyScale
		{
			get
			{
				Vector3 s = localScale;
				if (ReferenceEquals(parentValue, null))
				{
					return s;
				}
				Vector3 p = parentValue.lossyScale;
				return V(s.x * p.x, s.y * p.y, s.z * p.z);
			}
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 s = localScale;
			Vector3 r = Rotate(localRotation, V(p.x * s.x, p.y * s.y, p.z * s.z));
			Vector3 lp = localPosition;
			Vector3 local = V(r.x + lp.x, r.y + lp.y, r.z + lp.z);
			return ReferenceEquals(parentValue, null) ? local : parentValue.TransformPoint(local);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 q = ReferenceEquals(parentValue, null) ? p : parentValue.InverseTransformPoint(p);
			Vector3 lp = localPosition;
			Vector3 r = Rotate(Inverse(localRotation), V(q.x - lp.x, q.y - lp.y, q.z - lp.z));
			Vector3 s = localScale;
			return V(Div(r.x, s.x), Div(r.y, s.y), Div(r.z, s.z));
		}

		public void Rotate(Vector3 eulers)
		{
			Rotate(eulers, Space.Self);
		}

		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			Quaternion e = Euler(eulers);
			if (relativeTo == Space.Self)
			{
				localRotation = Mul(localRotation, e);
			}
			else
			{
				rotation = Mul(e, rotation);
			}
		}

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
		internal static Vector3 V(float x, float y, float z) { return new Vector3 { x = x, y = y, z = z }; }
		static Quaternion Q(float x, float y, float z, float w) { return new Quaternion { x = x, y = y, z = z, w = w }; }
		static Quaternion Inverse(Quaternion q) { return Q(-q.x, -q.y, -q.z, q.w); }

		static Quaternion Mul(Quaternion a, Quaternion b)
		{
			return Q(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		static Vector3 Rotate(Quaternion q, Vector3 v)
		{
			float tx = 2f * (q.y * v.z - q.z * v.y), ty = 2f * (q.z * v.x - q.x * v.z), tz = 2f * (q.x * v.y - q.y * v.x);
			return V(v.x + q.w * tx + (q.y * tz - q.z * ty), v.y + q.w * ty + (q.z * tx - q.x * tz), v.z + q.w * tz + (q.x * ty - q.y * tx));
		}

		// Unity's order: around z, then x, then y.
		static Quaternion Euler(Vector3 e)
		{
			float r = (float)Math.PI / 360f;
			Quaternion qx = Q((float)Math.Sin(e.x * r), 0f, 0f, (float)Math.Cos(e.x * r));
			Quaternion qy = Q(0f, (float)Math.Sin(e.y * r), 0f, (float)Math.Cos(e.y * r));
			Quaternion qz = Q(0f, 0f, (float)Math.Sin(e.z * r), (float)Math.Cos(e.z * r));
			return Mul(Mul(qy, qx), qz);
		}

		static Vector3 ToEuler(Quaternion q)
		{
			double sx = Math.Max(-1.0, Math.Min(1.0, 2.0 * (q.w * q.x - q.y * q.z)));
			double x = Math.Asin(sx);
			double y = Math.Atan2(2.0 * (q.w * q.y + q.x * q.z), 1.0 - 2.0 * (q.x * q.x + q.y * q.y));
			double z = Math.Atan2(2.0 * (q.w * q.z + q.x * q.y), 1.0 - 2.0 * (q.x * q.x + q.z * q.z));
			return V(Deg(x), Deg(y), Deg(z));
		}

		static float Deg(double rad)
		{
			double d = rad * 180.0 / Math.PI % 360.0;
			return (float)(d < 0 ? d + 360.0 : d);
		}
	}

	public sealed class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; }
		public Vector2 pivot { get; set; } = new Vector2 { x = 0.5f, y = 0.5f };
		public Vector2 anchorMin { get; set; } = new Vector2 { x = 0.5f, y = 0.5f };
		public Vector2 anchorMax { get; set; } = new Vector2 { x = 0.5f, y = 0.5f };

		// With the anchors together, as placeholders have them, the anchored position is the local position.
		public Vector2 anchoredPosition
		{
			get { Vector3 p = localPosition; return new Vector2 { x = p.x, y = p.y }; }
			set { localPosition = V(value.x, value.y, localPosition.z); }
		}

		internal override void CopyFrom(Transform src)
		{
			base.CopyFrom(src);
			RectTransform r = src as RectTransform;
			if (r != null)
			{
				sizeDelta = r.sizeDelta;
				pivot = r.pivot;
				anchorMin = r.anchorMin;
				anchorMax = r.anchorMax;
			}
		}
	}

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message)
		{
		}
	}
}
