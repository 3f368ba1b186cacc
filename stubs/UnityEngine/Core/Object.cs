// Part of the stand-in for the Unity engine: the base of every engine object (fake null after Destroy,
// Instantiate as a deep clone of a GameObject hierarchy, Destroy deferred to the end of the frame).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string objectName;
		internal bool destroyed;

		public string name
		{
			get { return GetObjectName(); }
			set { SetObjectName(value); }
		}

		internal virtual string GetObjectName() { return objectName; }
		internal virtual void SetObjectName(string value) { objectName = value; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			if (xn || yn)
			{
				return xn && yn;
			}
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object exists) { return !IsNull(exists); }

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (o == null && other != null && !(other is Object))
			{
				return false;
			}
			return this == o;
		}

		public override int GetHashCode() { return base.GetHashCode(); }
		/// <summary>
		/// The ID comes from the runtime hash code in this stub, and two objects may share one;
		/// Unity gives each object its own ID.
		/// </summary>
		public int GetInstanceID() { return base.GetHashCode(); }
		public override string ToString() { return (name ?? "") + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj)
		{
			if (IsNull(obj))
			{
				return;
			}
			Engine.QueueDestroy(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			Component c = target as Component;
			if (c != null)
			{
				go = c.gameObject;
			}
			if (go != null)
			{
				// This marks the root of the hierarchy even when given a child, unlike Unity,
				// which keeps only root objects (or components on them) across loads and warns for
				// any other.
				go.transform.root.gameObject.keepOnLoad = true;
			}
		}

		public static Object Instantiate(Object original)
		{
			if (IsNull(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			return Cloner.Clone(original);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in Engine.LiveObjects())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				foreach (Component c in go.components)
				{
					if (type.IsInstanceOfType(c) && (!(c is Behaviour) || ((Behaviour)c).enabled))
					{
						return c;
					}
				}
				if (type == typeof(GameObject))
				{
					return go;
				}
			}
			return null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}
	}

	// Deep clone of a GameObject hierarchy (or a plain asset) with references inside the hierarchy remapped.
	static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		public static Object Clone(Object original)
		{
			GameObject srcGo = original as GameObject;
			Component srcComp = original as Component;
			if (srcComp != null)
			{
				srcGo = srcComp.gameObject;
			}
			if (srcGo == null)
			{
				Object copy = (Object)Engine.MemberwiseCopy(original);
				copy.destroyed = false;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = CloneTree(srcGo, null, map);
			root.name = srcGo.name + "(Clone)";
			foreach (var pair in new List<KeyValuePair<Object, Object>>(map))
			{
				if (pair.Key is Component && !(pair.Key is Transform))
				{
					CopyFields(pair.Key, pair.Value, map);
				}
			}
			Engine.MakeLive(root);
			return srcComp != null ? map[srcComp] : root;
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name, false);
			go.activeSelfValue = src.activeSelfValue;
			go.placeholder = src.placeholder;
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.CopyFrom(src.transform);
			if (parent != null)
			{
				go.transform.AttachTo(parent);
			}
			foreach (Component c in src.components)
			{
				if (c is Transform)
				{
					continue;
				}
				Component copy = (Component)Engine.CreateInstance(c.GetType());
				go.Attach(copy);
				if (c is Behaviour)
				{
					((Behaviour)copy).enabledValue = ((Behaviour)c).enabledValue;
				}
				map[c] = copy;
			}
			foreach (Transform child in src.transform.children)
			{
				CloneTree(child.gameObject, go.transform, map);
			}
			return go;
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (engine ? f.IsInitOnly : !Engine.IsSerialized(f))
					{
						continue;
					}
					object value;
					if (CopyValue(f.GetValue(src), f.FieldType, map, 0, out value))
					{
						f.SetValue(dst, value);
					}
				}
			}
		}

		static bool CopyValue(object v, Type type, Dictionary<Object, Object> map, int depth, out object result)
		{
			result = v;
			if (v == null || v is string || type.IsPrimitive || type.IsEnum)
			{
				return true;
			}
			Object o = v as Object;
			if (o != null)
			{
				Object mapped;
				if (map.TryGetValue(o, out mapped))
				{
					result = mapped;
				}
				return true;
			}
			Type vt = v.GetType();
			bool gameStruct = vt.IsValueType && vt.Assembly != typeof(Object).Assembly && vt.Assembly != typeof(object).Assembly
				&& vt.IsDefined(typeof(SerializableAttribute), false);
			if (type.IsValueType && !gameStruct)
			{
				return true;
			}
			if (depth > 8 || v is Delegate)
			{
				return false;
			}
			Array array = v as Array;
			if (array != null)
			{
				Type et = array.GetType().GetElementType();
				Array copy = Array.CreateInstance(et, array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					object item;
					CopyValue(array.GetValue(i), et, map, depth + 1, out item);
					copy.SetValue(item, i);
				}
				result = copy;
				return true;
			}
			if (vt.Assembly == typeof(object).Assembly && !(vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>)))
			{
				return false;
			}
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type et = vt.GetGenericArguments()[0];
				IList copy = (IList)Activator.CreateInstance(vt);
				foreach (object item in (IList)v)
				{
					object c;
					CopyValue(item, et, map, depth + 1, out c);
					copy.Add(c);
				}
				result = copy;
				return true;
			}
			bool engine = vt.Assembly == typeof(Object).Assembly;
			if (!engine && !vt.IsDefined(typeof(SerializableAttribute), false))
			{
				return false;
			}
			object dst = Engine.MemberwiseCopy(v);
			for (Type t = vt; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (f.IsInitOnly || (!engine && !Engine.IsSerialized(f)))
					{
						continue;
					}
					object fv;
					if (CopyValue(f.GetValue(v), f.FieldType, map, depth + 1, out fv))
					{
						f.SetValue(dst, fv);
					}
				}
			}
			result = dst;
			return true;
		}
	}
}
