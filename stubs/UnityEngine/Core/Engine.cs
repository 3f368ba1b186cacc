// Part of the stand-in for the Unity engine: the host-facing runner (not a Unity API). It keeps the live
// objects, sends the engine messages by name, steps coroutines and Invoke timers, advances Time by a fixed
// step per frame, loads scenes from a table the host registers, and fills placeholders where no scene or
// prefab data exists.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static class Engine
	{
		const int MaxDepth = 5;
		const BindingFlags AllInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		class InvokeEntry
		{
			public MonoBehaviour owner;
			public string method;
			public float at;
			public float repeat;
			public bool cancelled;
		}

		static readonly List<GameObject> live = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, Type> prefabTypes = new Dictionary<string, Type>();
		static readonly Dictionary<string, List<Type>> prefabParts = new Dictionary<string, List<Type>>();
		static readonly Dictionary<string, List<Type>> fieldParts = new Dictionary<string, List<Type>>();
		static readonly Dictionary<string, Type> typesByName = new Dictionary<string, Type>();
		static readonly Dictionary<string, int> arrayLengths = new Dictionary<string, int>();
		static readonly Dictionary<string, Type> heldOnlyUnder = new Dictionary<string, Type>();
		static readonly HashSet<Type> notSingletons = new HashSet<Type>();
		static readonly List<KeyValuePair<Type, string[]>> animationEvents = new List<KeyValuePair<Type, string[]>>();
		static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static readonly ConcurrentQueue<string[]> finished = new ConcurrentQueue<string[]>();
		static readonly MainThreadContext mainThread = new MainThreadContext();
		static readonly Stopwatch clock = Stopwatch.StartNew();
		static string pendingScene;
		static int pending;
		static long holdUntil;

		public static float FrameStep { get; set; } = 1f / 30f;
		public static int PendingRequests { get { return Volatile.Read(ref pending); } }
		public static string PendingScene { get { return pendingScene; } }
		public static bool QuitRequested { get; private set; }
		// How many children of a numbered series ("num0", "num1" ...) a placeholder holds: code that probes a
		// series until a name is missing stops there.
		public static int SeriesLength { get; set; } = 8;
		public static event Action<string> SceneLoaded;
		public static event Action<string, string, string> RequestFinished;

		// ---- host API ----

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }
		// resourceName: the resource's last name, its whole path, or a folder ("Prefabs/Game/Particles/") whose
		// resources carry componentType unless a class bears their own name.
		public static void MapPrefab(string resourceName, Type componentType) { prefabTypes[resourceName] = componentType; }
		// The prefab of that name (its last name) also holds a child carrying the part (a unit the code reaches only
		// through the part's Instance).
		public static void AddPrefabPart(string resourceName, Type part)
		{
			List<Type> parts;
			if (!prefabParts.TryGetValue(resourceName, out parts))
			{
				prefabParts[resourceName] = parts = new List<Type>();
			}
			parts.Add(part);
		}
		// The placeholder made for a field of that name anywhere under an object carrying holder also carries the
		// part (a list's item prefab: AddFieldPart(typeof(DailyBonusDialog), "itemBase", typeof(DailyBonusLineUnit))).
		public static void AddFieldPart(Type holder, string fieldName, Type part)
		{
			List<Type> parts;
			if (!fieldParts.TryGetValue(holder.FullName + "." + fieldName, out parts))
			{
				fieldParts[holder.FullName + "." + fieldName] = parts = new List<Type>();
			}
			parts.Add(part);
		}
		// A class with a static Instance that many objects carry (the last one woken sets it): its fields get their own.
		public static void SetNotSingleton(Type type) { notSingletons.Add(type); }
		// The animation event that the clip of a state raises at its end: a trigger or Play of that state on an Animator
		// on or under the component's object calls the component's method in the next frame (AddAnimationEvent(typeof(GameFooter), "Show", "OnShownAnimation")).
		// The state "" is the default state, entered when the Animator is enabled or made active again.
		public static void AddAnimationEvent(Type component, string state, string method, string animatorField = null) { animationEvents.Add(new KeyValuePair<Type, string[]>(component, new[] { state, method, animatorField })); }
		internal static void RaiseAnimationEvents(Animator animator, string state)
		{
			foreach (KeyValuePair<Type, string[]> e in animationEvents)
			{
				// The component stands on the Animator's object, or above it holding the Animator in the field named.
				for (Transform t = animator.transform; e.Value[0] == state && !ReferenceEquals(t, null); t = t.parent)
				{
					// Only a component already there (GetComponent would make one on a placeholder).
					MonoBehaviour target = null;
					foreach (Component c in t.gameObject.components)
					{
						if (target == null && e.Key.IsInstanceOfType(c) && !c.destroyed)
						{
							target = c as MonoBehaviour;
						}
					}
					if (target != null && (e.Value[2] == null ? t == animator.transform
						: Holds(target, e.Value[2], animator) || (t == animator.transform && animator.gameObject.name == e.Value[2])))
					{
						AddInvoke(target, e.Value[1], 0f, -1f);
						break;
					}
				}
			}
		}

		static bool Holds(object owner, string fieldName, object value)
		{
			FieldInfo f = owner.GetType().GetField(fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			return f != null && ReferenceEquals(f.GetValue(owner), value);
		}
		public static void SetArrayLength(Type componentType, string fieldName, int length) { arrayLengths[componentType.FullName + "." + fieldName] = length; }
		// That field of the component is held only under an object carrying holder; elsewhere it stays unset, as the
		// missing prefabs left it (HoldOnlyUnder(typeof(DeckScene), typeof(ShimobeUnit), "SelectedFrame")).
		public static void HoldOnlyUnder(Type holder, Type component, string fieldName) { heldOnlyUnder[component.FullName + "." + fieldName] = holder; }

		public static GameObject CreatePlaceholder(string name, params Type[] components)
		{
			return CreatePlaceholder(name, null, components);
		}

		// setup runs once the fields are filled, before the object becomes live (before Awake).
		public static GameObject CreatePlaceholder(string name, Action<GameObject> setup, params Type[] components)
		{
			GameObject go = new GameObject(name, false);
			go.placeholder = true;
			foreach (Type t in components)
			{
				AddInternal(go, t);
			}
			foreach (Component c in go.components.ToArray())
			{
				FillFields(c, c, 0, true);
			}
			if (setup != null)
			{
				setup(go);
			}
			MakeLive(go);
			return go;
		}

		/// <summary>As Unity's own: what another thread posts to the main thread (the runtime's WebClient
		/// completions) runs there once a frame, after Update.</summary>
		class MainThreadContext : SynchronizationContext
		{
			readonly ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>> posted = new ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>>();

			public override void Post(SendOrPostCallback d, object state)
			{
				posted.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state));
			}

			public void Run()
			{
				KeyValuePair<SendOrPostCallback, object> p;
				while (posted.TryDequeue(out p))
				{
					try
					{
						p.Key(p.Value);
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
				}
			}
		}

		public static void LoadFirstScene(string name)
		{
			SynchronizationContext.SetSynchronizationContext(mainThread);
			RuntimeProxy.Install();
			LoadSceneNow(name);
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (!b.destroyed && b.gameObject.activeInHierarchy)
				{
					Send(b, "OnApplicationPause", false);
				}
			}
		}

		static void StartNew()
		{
			// Behaviours made during a Start get theirs in the same frame, as in Unity.
			bool startedAny = true;
			while (startedAny)
			{
				startedAny = false;
				foreach (MonoBehaviour b in behaviours.ToArray())
				{
					if (!b.destroyed && !b.started && b.isActiveAndEnabled)
					{
						b.started = true;
						startedAny = true;
						Send(b, "Start");
					}
				}
			}
		}

		public static void Frame()
		{
			WaitForRequests();
			ReportRequests();
			Time.Advance(FrameStep);
			MonoBehaviour[] all;
			StartNew();
			all = behaviours.ToArray();
			CallAll(all, "FixedUpdate");
			CallAll(all, "Update");
			mainThread.Run();
			RunCoroutines(false);
			RunInvokes();
			// Behaviours made during Update (a tap, a key) get their Start before the frame ends, as in Unity.
			StartNew();
			CallAll(all, "LateUpdate");
			RunCoroutines(true);
			FlushDestroys();
			if (pendingScene != null)
			{
				LoadSceneNow(pendingScene);
			}
			ReportRequests();
		}

		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (!b.destroyed && b.gameObject.activeInHierarchy)
				{
					Send(b, "OnApplicationPause", paused);
				}
			}
		}

		public static void Quit()
		{
			if (QuitRequested)
			{
				return;
			}
			QuitRequested = true;
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (!b.destroyed)
				{
					Send(b, "OnApplicationQuit");
				}
			}
			PlayerPrefs.Save();
		}

		public static void Reset()
		{
			foreach (GameObject go in live.ToArray())
			{
				if (!go.destroyed && ReferenceEquals(go.transform.parent, null))
				{
					DestroyNow(go);
				}
			}
			live.Clear();
			behaviours.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroyQueue.Clear();
			scenes.Clear();
			prefabTypes.Clear();
			prefabParts.Clear();
			fieldParts.Clear();
			arrayLengths.Clear();
			heldOnlyUnder.Clear();
			resources.Clear();
			pendingScene = null;
			QuitRequested = false;
			string[] dropped;
			while (finished.TryDequeue(out dropped))
			{
			}
			SceneLoaded = null;
			RequestFinished = null;
			Time.Reset();
			Application.loadedLevelNameValue = "";
			PlayerPrefs.Unload();
		}

		// Live behaviours (active and enabled), for the host's tap stand-in.
		public static IEnumerable<MonoBehaviour> LiveBehaviours()
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (!b.destroyed && b.isActiveAndEnabled)
				{
					yield return b;
				}
			}
		}

		public static MonoBehaviour FindLive(string typeName)
		{
			foreach (MonoBehaviour b in LiveBehaviours())
			{
				if (b.GetType().Name == typeName || b.GetType().FullName == typeName)
				{
					return b;
				}
			}
			return null;
		}

		// ---- object model ----

		internal static IEnumerable<GameObject> LiveObjects()
		{
			foreach (GameObject go in live.ToArray())
			{
				if (!go.destroyed)
				{
					yield return go;
				}
			}
		}

		internal static object CreateInstance(Type type)
		{
			return Activator.CreateInstance(type, true);
		}

		static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		internal static object MemberwiseCopy(object o)
		{
			return memberwiseClone.Invoke(o, null);
		}

		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
			{
				return false;
			}
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		internal static bool IsEngineComponent(Type type)
		{
			return type.Assembly == typeof(Object).Assembly && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract
				&& type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour);
		}

		internal static bool BeyondSeries(string name)
		{
			int i = name.Length;
			while (i > 0 && char.IsDigit(name[i - 1]))
			{
				i--;
			}
			int index;
			return i < name.Length && int.TryParse(name.Substring(i), out index) && index >= SeriesLength;
		}

		// A placeholder answers what the missing prefab would have held: any concrete component but a singleton's.
		internal static bool IsPlaceholderPart(Type type)
		{
			return IsEngineComponent(type) || (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract
				&& type.Assembly != typeof(Object).Assembly && !IsSingleton(type));
		}

		internal static void MakeLive(GameObject root)
		{
			MarkLive(root);
			if (root.activeInHierarchy)
			{
				Activate(root);
			}
		}

		static void MarkLive(GameObject go)
		{
			if (!go.live)
			{
				go.live = true;
				live.Add(go);
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				MarkLive(child.gameObject);
			}
		}

		internal static void Activate(GameObject go)
		{
			if (!go.activeSelfValue || go.destroyed)
			{
				return;
			}
			foreach (Component c in go.components.ToArray())
			{
				if (!c.destroyed && go.activeInHierarchy)
				{
					Wake(c);
					EnterDefaultState(c as Behaviour);
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				if (go.activeInHierarchy)
				{
					Activate(child.gameObject);
				}
			}
		}

		internal static void Wake(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null)
			{
				return;
			}
			if (!b.awoken)
			{
				b.awoken = true;
				behaviours.Add(b);
				Send(b, "Awake");
			}
			if (!b.destroyed && b.enabledValue && !b.enableSent && b.gameObject.activeInHierarchy)
			{
				b.enableSent = true;
				Send(b, "OnEnable");
			}
		}

		internal static void Deactivate(GameObject go, bool isRoot)
		{
			if (!isRoot && !go.activeSelfValue)
			{
				return;
			}
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null)
				{
					continue;
				}
				if (b.enableSent)
				{
					b.enableSent = false;
					Send(b, "OnDisable");
				}
				StopCoroutines(b, x => true);
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				Deactivate(child.gameObject, false);
			}
		}

		// An Animator enabled or made active again starts over in its default state (named "" in AddAnimationEvent).
		static void EnterDefaultState(Behaviour behaviour)
		{
			Animator animator = behaviour as Animator;
			if (animator != null && animator.enabled && animator.gameObject.activeInHierarchy)
			{
				RaiseAnimationEvents(animator, "");
			}
		}

		internal static void EnabledChanged(Behaviour behaviour)
		{
			EnterDefaultState(behaviour);
			MonoBehaviour b = behaviour as MonoBehaviour;
			if (b == null || !b.awoken || b.destroyed || !b.gameObject.live || !b.gameObject.activeInHierarchy)
			{
				return;
			}
			if (b.enabledValue && !b.enableSent)
			{
				b.enableSent = true;
				Send(b, "OnEnable");
			}
			else if (!b.enabledValue && b.enableSent)
			{
				b.enableSent = false;
				Send(b, "OnDisable");
			}
		}

		internal static Component AddInternal(GameObject go, Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type))
			{
				return go.transform;
			}
			if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
			{
				throw new ArgumentException("AddComponent of " + type + ": not a concrete Component type");
			}
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
				{
					if (t != null && !t.IsAbstract && !HasComponent(go, t))
					{
						AddInternal(go, t);
					}
				}
			}
			Component c = (Component)CreateInstance(type);
			go.Attach(c);
			return c;
		}

		static bool HasComponent(GameObject go, Type t)
		{
			foreach (Component c in go.components)
			{
				if (t.IsInstanceOfType(c))
				{
					return true;
				}
			}
			return false;
		}

		// Adds a component (and the ones it requires) to an object not yet live and fills their fields.
		static Component AddFilled(GameObject go, Type type, int depth, bool placeholders)
		{
			int before = go.components.Count;
			Component c = AddInternal(go, type);
			for (int i = before; i < go.components.Count; i++)
			{
				FillFields(go.components[i], go.components[i], depth, placeholders);
				var renderer = go.components[i] as SpriteRenderer;
				if (placeholders && renderer != null && renderer.sprite == null)
				{
					renderer.sprite = new Sprite();	// the missing art
				}
			}
			return c;
		}

		// A part that a placeholder holds, made on first ask and woken if its object is live.
		internal static Component AddPart(GameObject go, Type type)
		{
			int before = go.components.Count;
			Component c = AddFilled(go, type, 1, true);
			// The prefab's part woke when the prefab loaded, even where its object is hidden now (OnEnable only if shown).
			for (int i = before; i < go.components.Count && go.live; i++)
			{
				Wake(go.components[i]);
			}
			return c;
		}

		internal static GameObject NewChild(GameObject parent, string name)
		{
			GameObject child = new GameObject(name, false);
			child.placeholder = true;
			child.transform.AttachTo(parent.transform);
			if (parent.live)
			{
				MakeLive(child);
			}
			return child;
		}

		static Component NewChildWith(GameObject parent, string name, Type type, int depth)
		{
			GameObject child = new GameObject(name, false);
			child.placeholder = true;
			child.transform.AttachTo(parent.transform);
			Component c = AddFilled(child, type, depth, true);
			if (parent.live)
			{
				MakeLive(child);
			}
			return c;
		}

		// Gives the fields that Unity would serialize their default state: strings "", arrays and lists empty,
		// serializable classes created; with placeholders also a blank engine object for each null reference.
		internal static void FillFields(object target, Component owner, int depth, bool placeholders)
		{
			for (Type t = target.GetType(); t != null && t != typeof(object) && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				if (t.Assembly == typeof(Object).Assembly)
				{
					continue;
				}
				foreach (FieldInfo f in t.GetFields(AllInstance))
				{
					if (!IsSerialized(f) || f.GetValue(target) != null || (placeholders && LeftEmpty(owner, t, f.Name)))
					{
						continue;
					}
					object value = DefaultValue(f.FieldType, f.Name, ArrayLength(owner.GetType(), f), owner, depth, placeholders);
					if (value != null)
					{
						f.SetValue(target, value);
					}
				}
			}
		}

		static bool LeftEmpty(Component owner, Type type, string name)
		{
			Type holder;
			if (!heldOnlyUnder.TryGetValue(type.FullName + "." + name, out holder))
			{
				return false;
			}
			for (Transform a = owner.transform; !ReferenceEquals(a, null); a = a.parent)
			{
				foreach (Component c in a.gameObject.components)
				{
					if (holder.IsInstanceOfType(c))
					{
						return false;
					}
				}
			}
			return true;
		}

		static bool IsSingleton(Type type)
		{
			if (notSingletons.Contains(type))
			{
				return false;
			}
			const BindingFlags statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(statics))
				{
					if (f.FieldType == t)
					{
						return true;
					}
				}
				foreach (PropertyInfo p in t.GetProperties(statics))
				{
					if (p.PropertyType == t)
					{
						return true;
					}
				}
			}
			return false;
		}

		static int ArrayLength(Type ownerType, FieldInfo f)
		{
			for (Type t = ownerType; t != null; t = t.BaseType)
			{
				int n;
				if (arrayLengths.TryGetValue(t.FullName + "." + f.Name, out n))
				{
					return n;
				}
			}
			return 0;
		}

		static object DefaultValue(Type ft, string name, int length, Component owner, int depth, bool placeholders)
		{
			if (ft == typeof(string))
			{
				return "";
			}
			if (ft.IsArray && ft.GetArrayRank() == 1)
			{
				Type et = ft.GetElementType();
				int n = placeholders ? length : 0;
				Array a = Array.CreateInstance(et, n);
				for (int i = 0; i < n; i++)
				{
					a.SetValue(DefaultValue(et, name + i, 0, owner, depth, placeholders), i);
				}
				return a;
			}
			if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type et = ft.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(ft);
				for (int i = 0; placeholders && i < length; i++)
				{
					list.Add(DefaultValue(et, name + i, 0, owner, depth, placeholders));
				}
				return list;
			}
			if (typeof(Object).IsAssignableFrom(ft))
			{
				return placeholders && depth < MaxDepth ? Placeholder(owner, ft, name, depth) : null;
			}
			bool serializableStruct = ft.IsValueType && !ft.IsPrimitive && !ft.IsEnum && ft.IsDefined(typeof(SerializableAttribute), false);
			if ((serializableStruct || (ft.IsClass && !ft.IsAbstract && ft.GetConstructor(Type.EmptyTypes) != null)) && depth < MaxDepth
				&& ft.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(ft)
				&& (ft.IsDefined(typeof(SerializableAttribute), false) || ft.Assembly == typeof(Object).Assembly))
			{
				object o = Activator.CreateInstance(ft);
				if (ft.Assembly != typeof(Object).Assembly)
				{
					FillFields(o, owner, depth + 1, placeholders);
				}
				return o;
			}
			return null;
		}

		static bool Requires(Type type, Type other)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
				{
					// Engine parts (Image, Transform ...) stand on many objects: only the game's own pair is joined.
					if (t != null && t.Assembly != typeof(Object).Assembly && t.IsAssignableFrom(other))
					{
						return true;
					}
				}
			}
			return false;
		}

		// The parts that the host's table gives the placeholder of this field under the owner's ancestors.
		static GameObject WithFieldParts(Component owner, string name, GameObject go)
		{
			// A name may also carry the path of objects from the holder ("infiniteScrollForDeck/itemBase"), where
			// one holder has two lists.
			string path = name;
			for (Transform t = owner.transform; !ReferenceEquals(t, null); t = t.parent)
			{
				foreach (Component c in t.gameObject.components.ToArray())
				{
					List<Type> parts;
					if (fieldParts.TryGetValue(c.GetType().FullName + "." + path, out parts) || fieldParts.TryGetValue(c.GetType().FullName + "." + name, out parts))
					{
						foreach (Type part in parts)
						{
							AddPart(go, part);
						}
						return go;
					}
				}
				path = t.gameObject.name + "/" + path;
			}
			return go;
		}

		static object Placeholder(Component owner, Type ft, string name, int depth)
		{
			if (ft == typeof(GameObject))
			{
				return WithFieldParts(owner, name, NewChild(owner.gameObject, name));
			}
			if (typeof(Transform).IsAssignableFrom(ft))
			{
				return WithFieldParts(owner, name, NewChild(owner.gameObject, name)).transform;
			}
			if (typeof(Component).IsAssignableFrom(ft))
			{
				if (ft.IsAbstract || ft == typeof(Component) || ft == typeof(Behaviour) || ft == typeof(MonoBehaviour))
				{
					return null;
				}
				// A reference back up the tree (a unit to its manager) is the ancestor's own component.
				for (Transform t = owner.transform; !ReferenceEquals(t, null); t = t.parent)
				{
					foreach (Component c in t.gameObject.components)
					{
						if (ft.IsInstanceOfType(c))
						{
							return c;
						}
					}
				}
				// A scene holds one of a singleton class (one with a static field or property of its own type).
				if (IsSingleton(ft))
				{
					foreach (GameObject go in LiveObjects())
					{
						foreach (Component c in go.components)
						{
							if (ft.IsInstanceOfType(c) && !c.destroyed)
							{
								return c;
							}
						}
					}
				}
				// A component that requires another (a list's controller and the list) shares the object made for it: the
				// last one made that holds no such component yet (a screen may hold several lists).
				for (int i = owner.transform.childCount - 1; i >= 0; i--)
				{
					GameObject child = owner.transform.GetChild(i).gameObject;
					if (child.placeholder && !HasComponent(child, ft) && child.components.Exists(c => Requires(ft, c.GetType()) || Requires(c.GetType(), ft)))
					{
						Component shared = AddFilled(child, ft, depth + 1, true);
						if (child.live && child.activeInHierarchy)
						{
							Wake(shared);
						}
						return shared;
					}
				}
				return NewChildWith(owner.gameObject, name, ft, depth + 1);
			}
			if (ft.IsAbstract || ft == typeof(Object))
			{
				return null;
			}
			try
			{
				Object blank = (Object)CreateInstance(ft);
				blank.name = name;
				return blank;
			}
			catch (MissingMethodException)
			{
				return null;
			}
		}

		// ---- destruction ----

		internal static void QueueDestroy(Object obj)
		{
			if (!destroyQueue.Contains(obj))
			{
				destroyQueue.Add(obj);
			}
		}

		static void FlushDestroys()
		{
			while (destroyQueue.Count > 0)
			{
				Object[] batch = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in batch)
				{
					DestroyNow(o);
				}
			}
			live.RemoveAll(g => g.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
		}

		static void DestroyNow(Object obj)
		{
			if (obj.destroyed)
			{
				return;
			}
			GameObject go = obj as GameObject;
			Component c = obj as Component;
			if (go != null)
			{
				if (go.live && go.activeInHierarchy)
				{
					Deactivate(go, true);
				}
				DestroyTree(go);
				go.transform.AttachTo(null);
			}
			else if (c is Transform)
			{
				Debug.LogError("Destroying the transform component is not allowed.");
			}
			else if (c != null)
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && b.enableSent)
				{
					b.enableSent = false;
					Send(b, "OnDisable");
				}
				DestroyComponent(c);
				c.gameObject.components.Remove(c);
			}
			else
			{
				obj.destroyed = true;
			}
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Transform child in go.transform.children.ToArray())
			{
				DestroyTree(child.gameObject);
			}
			foreach (Component c in go.components.ToArray())
			{
				DestroyComponent(c);
			}
			go.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null)
			{
				if (b.awoken)
				{
					Send(b, "OnDestroy");
				}
				StopCoroutines(b, x => true);
				CancelInvokes(b, null);
			}
			c.destroyed = true;
		}

		// ---- scenes ----

		internal static void RequestScene(string name)
		{
			pendingScene = name;
		}

		static void LoadSceneNow(string name)
		{
			pendingScene = null;
			Action build;
			if (!scenes.TryGetValue(name, out build))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (GameObject go in live.ToArray())
			{
				if (!go.destroyed && ReferenceEquals(go.transform.parent, null) && !go.keepOnLoad)
				{
					DestroyNow(go);
				}
			}
			FlushDestroys();
			Application.loadedLevelNameValue = name;
			build();
			if (SceneLoaded != null)
			{
				SceneLoaded(name);
			}
		}

		// ---- messages ----

		static MethodInfo FindMethod(Type type, string name, int args)
		{
			string key = type.FullName + ":" + name + ":" + args;
			MethodInfo m;
			if (methods.TryGetValue(key, out m))
			{
				return m;
			}
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo mi in t.GetMethods(AllInstance))
				{
					if (mi.Name == name && mi.GetParameters().Length == args && !mi.IsGenericMethodDefinition)
					{
						m = mi;
						break;
					}
				}
			}
			methods[key] = m;
			return m;
		}

		static object Call(MonoBehaviour b, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(b, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}

		internal static bool Send(MonoBehaviour b, string name, params object[] args)
		{
			MethodInfo m = FindMethod(b.GetType(), name, args.Length);
			if (m == null)
			{
				return false;
			}
			object result = Call(b, m, args);
			IEnumerator routine = result as IEnumerator;
			if (routine != null && b.gameObject.activeInHierarchy)
			{
				StartCoroutine(b, routine, name);
			}
			return true;
		}

		internal static bool SendWithValue(MonoBehaviour b, string name, object value)
		{
			MethodInfo m = FindMethod(b.GetType(), name, 1) ?? FindMethod(b.GetType(), name, 0);
			if (m == null)
			{
				return false;
			}
			Call(b, m, m.GetParameters().Length == 1 ? new[] { value } : new object[0]);
			return true;
		}

		static void CallAll(MonoBehaviour[] all, string name)
		{
			foreach (MonoBehaviour b in all)
			{
				if (!b.destroyed && b.started && b.isActiveAndEnabled)
				{
					Send(b, name);
				}
			}
		}

		internal static IEnumerator CallForRoutine(MonoBehaviour b, string name, object value)
		{
			MethodInfo m = value == null ? FindMethod(b.GetType(), name, 0) ?? FindMethod(b.GetType(), name, 1) : FindMethod(b.GetType(), name, 1);
			if (m == null)
			{
				return null;
			}
			return Call(b, m, m.GetParameters().Length == 1 ? new[] { value } : new object[0]) as IEnumerator;
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
			{
				return null;
			}
			if (owner.destroyed || !owner.gameObject.live || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine();
			co.owner = owner;
			co.routine = routine;
			co.methodName = methodName;
			co.stack.Push(routine);
			coroutines.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			while (!co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					co.done = true;
					return;
				}
				if (co.done)
				{
					return;
				}
				if (!moved)
				{
					co.stack.Pop();
					if (co.stack.Count == 0)
					{
						co.done = true;
					}
					continue;
				}
				object y = top.Current;
				IEnumerator nested = y as IEnumerator;
				if (nested != null)
				{
					co.stack.Push(nested);
					continue;
				}
				co.wait = y;
				co.waitFrame = Time.frameCount;
				WaitForSeconds w = y as WaitForSeconds;
				co.resumeAt = w == null ? 0f : Time.time + w.seconds;
				return;
			}
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			object w = co.wait;
			if (w is WaitForEndOfFrame)
			{
				return endOfFrame;
			}
			if (endOfFrame)
			{
				return false;
			}
			if (w is WWW)
			{
				return ((WWW)w).isDone;
			}
			if (w is Coroutine)
			{
				return ((Coroutine)w).done;
			}
			if (Time.frameCount <= co.waitFrame)
			{
				return false;
			}
			return !(w is WaitForSeconds) || Time.time >= co.resumeAt;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done)
				{
					continue;
				}
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
				{
					co.done = true;
					continue;
				}
				if (Ready(co, endOfFrame))
				{
					co.wait = null;
					Step(co);
				}
			}
			coroutines.RemoveAll(c => c.done);
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine co in coroutines)
			{
				if (co.owner == (object)owner && match(co))
				{
					co.done = true;
				}
			}
		}

		// ---- Invoke ----

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			invokes.Add(new InvokeEntry { owner = owner, method = method, at = Time.time + time, repeat = repeat });
		}

		internal static void CancelInvokes(MonoBehaviour owner, string method)
		{
			foreach (InvokeEntry e in invokes)
			{
				if (e.owner == (object)owner && (method == null || e.method == method))
				{
					e.cancelled = true;
				}
			}
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return invokes.Exists(e => !e.cancelled && e.owner == (object)owner && (method == null || e.method == method));
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry e in invokes.ToArray())
			{
				if (e.cancelled || e.owner.destroyed)
				{
					e.cancelled = true;
					continue;
				}
				if (Time.time >= e.at)
				{
					if (e.repeat > 0f)
					{
						e.at += e.repeat;
					}
					else
					{
						e.cancelled = true;
					}
					Send(e.owner, e.method);
				}
			}
			invokes.RemoveAll(e => e.cancelled);
		}

		// ---- resources ----

		internal static Object LoadResource(string path, Type type)
		{
			string key = path + "|" + (type == null ? "" : type.FullName);
			Object found;
			if (resources.TryGetValue(key, out found) && !found.destroyed)
			{
				return found;
			}
			if (type == null || type == typeof(Object))
			{
				type = path.StartsWith("Sprites/") ? typeof(Sprite)
					: path.StartsWith("Textures/") ? typeof(Texture2D)
					: path.StartsWith("Sounds/") ? typeof(AudioClip)
					: path.StartsWith("Animations/") ? typeof(RuntimeAnimatorController)
					: typeof(GameObject);
			}
			string last = path.Substring(path.LastIndexOf('/') + 1);
			Object result;
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject prefab = new GameObject(last, false);
				prefab.placeholder = true;
				Type ct = PrefabType(path, last);
				if (ct != null)
				{
					AddFilled(prefab, ct, 0, true);
				}
				List<Type> parts;
				if (prefabParts.TryGetValue(last, out parts))
				{
					foreach (Type part in parts)
					{
						NewChildWith(prefab, part.Name, part, 1);
					}
				}
				result = type == typeof(GameObject) ? prefab : prefab.GetComponent(type);
			}
			else if (type.IsAbstract)
			{
				result = null;
			}
			else
			{
				result = (Object)CreateInstance(type);
				result.name = last;
			}
			if (result != null)
			{
				resources[key] = result;
			}
			return result;
		}

		// The host's table first (by the resource's name, its whole path, or a folder ending in '/'), then the
		// class that bears the resource's name.
		static Type PrefabType(string path, string last)
		{
			Type ct;
			if (prefabTypes.TryGetValue(last, out ct) || prefabTypes.TryGetValue(path, out ct))
			{
				return ct;
			}
			for (int i = path.LastIndexOf('/'); i > 0; i = path.LastIndexOf('/', i - 1))
			{
				if (prefabTypes.TryGetValue(path.Substring(0, i + 1), out ct))
				{
					return ResolveComponentType(last) ?? ct;
				}
			}
			return ResolveComponentType(last);
		}

		static Type ResolveComponentType(string name)
		{
			Type found;
			if (typesByName.TryGetValue(name, out found))
			{
				return found;
			}
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				string an = a.GetName().Name;
				if (a.IsDynamic || an.StartsWith("System") || an.StartsWith("Microsoft") || an == "netstandard" || an == "mscorlib")
				{
					continue;
				}
				Type[] types;
				try
				{
					types = a.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = Array.FindAll(e.Types, t => t != null);
				}
				foreach (Type t in types)
				{
					if (t.Name == name && !t.IsAbstract && typeof(Component).IsAssignableFrom(t) && (found == null || found.Assembly == typeof(Object).Assembly))
					{
						found = t;
					}
				}
			}
			typesByName[name] = found;
			return found;
		}

		// ---- requests ----

		internal static void RequestStarted()
		{
			Interlocked.Increment(ref pending);
			holdUntil = clock.ElapsedMilliseconds + 5000;
		}

		internal static void RequestDone(string request, string status, string error)
		{
			finished.Enqueue(new[] { request, status, error });
			Interlocked.Decrement(ref pending);
		}

		// Requests in flight hold the game clock up to 5 s real time from the newest one's start (WWW gives up at 30 s);
		// past that the game clock runs with real time, as on a slow network, so the game's own timeouts can fire.
		static void WaitForRequests()
		{
			while (PendingRequests > 0 && clock.ElapsedMilliseconds < holdUntil)
			{
				Thread.Sleep(1);
			}
			if (PendingRequests > 0)
			{
				Thread.Sleep((int)(FrameStep * 1000));
			}
		}

		static void ReportRequests()
		{
			string[] r;
			while (finished.TryDequeue(out r))
			{
				if (RequestFinished != null)
				{
					RequestFinished(r[0], r[1], r[2]);
				}
			}
		}
	}
}
