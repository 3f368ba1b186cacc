// Part of the stand-in for the Unity engine: GameObject (components, activation, SendMessage, Find).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's GameObject by keeping its components in a list and passing activation,
	/// component setup and lookups on to Engine.
	/// </summary>
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		internal bool live;
		internal bool placeholder;
		internal bool keepOnLoad;
		readonly RectTransform rectTransform;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, true)
		{
		}

		internal GameObject(string name, bool live)
		{
			this.name = name;
			// Every object here gets a RectTransform, unlike Unity, where only UI objects carry
			// one and the rest a plain Transform.
			rectTransform = new RectTransform();
			Attach(rectTransform);
			if (live)
			{
				Engine.MakeLive(this);
			}
		}

		public Transform transform { get { return rectTransform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfValue; } }

		public bool activeInHierarchy
		{
			get
			{
				Transform p = rectTransform.parent;
				return activeSelfValue && (ReferenceEquals(p, null) || p.gameObject.activeInHierarchy);
			}
		}

		internal void Attach(Component c)
		{
			c.gameObjectValue = this;
			components.Add(c);
		}

		public void SetActive(bool value)
		{
			if (value == activeSelfValue)
			{
				return;
			}
			bool before = activeInHierarchy;
			activeSelfValue = value;
			if (live && !destroyed && before != activeInHierarchy)
			{
				if (value)
				{
					Engine.Activate(this);
				}
				else
				{
					Engine.Deactivate(this, true);
				}
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			int before = components.Count;
			Component c = Engine.AddInternal(this, componentType);
			for (int i = before; i < components.Count; i++)
			{
				Engine.FillFields(components[i], components[i], 0, placeholder);
			}
			for (int i = before; i < components.Count && live && activeInHierarchy; i++)
			{
				Engine.Wake(components[i]);
			}
			return c;
		}

		internal Component Find(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c) && !c.destroyed)
				{
					return c;
				}
			}
			// A placeholder may add the asked-for component here, so GetComponent can create one,
			// which Unity's never does.
			if (placeholder && Engine.IsPlaceholderPart(type))
			{
				return Engine.AddPart(this, type);
			}
			return null;
		}

		public Component GetComponent(Type type)
		{
			return Find(type);
		}

		public T GetComponent<T>()
		{
			object c = Find(typeof(T));
			return c == null ? default(T) : (T)c;
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			Collect(this, false, true, list);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>(false);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			if (includeInactive || activeInHierarchy)
			{
				Collect(this, includeInactive, false, list);
				// The missing prefab held one: a placeholder with none under it answers with one made on itself.
				if (list.Count == 0 && placeholder && Engine.IsEngineComponent(typeof(T)))
				{
					list.Add((T)(object)Engine.AddPart(this, typeof(T)));
				}
			}
			return list.ToArray();
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; !ReferenceEquals(t, null); t = t.parent)
			{
				if (!t.gameObject.activeInHierarchy)
				{
					continue;
				}
				foreach (Component c in t.gameObject.components)
				{
					if (c is T && !c.destroyed)
					{
						return (T)(object)c;
					}
				}
			}
			// The missing prefab held it above: a placeholder answers with one made on itself.
			if (placeholder && Engine.IsPlaceholderPart(typeof(T)))
			{
				return (T)(object)Engine.AddPart(this, typeof(T));
			}
			return default(T);
		}

		static void Collect<T>(GameObject go, bool includeInactive, bool selfOnly, List<T> list)
		{
			foreach (Component c in go.components)
			{
				if (c is T && !c.destroyed)
				{
					list.Add((T)(object)c);
				}
			}
			if (selfOnly)
			{
				return;
			}
			foreach (Transform child in go.transform.children)
			{
				if (includeInactive || child.gameObject.activeSelfValue)
				{
					Collect(child.gameObject, includeInactive, false, list);
				}
			}
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			if (activeInHierarchy)
			{
				foreach (Component c in components.ToArray())
				{
					if (c is MonoBehaviour && !c.destroyed)
					{
						received |= Engine.SendWithValue((MonoBehaviour)c, methodName, value);
					}
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in Engine.LiveObjects())
			{
				// Only the bare name is compared, unlike Unity, which also accepts a
				// slash-separated path through the hierarchy.
				if (go.activeInHierarchy && go.name == name)
				{
					return go;
				}
			}
			return null;
		}
	}
}
