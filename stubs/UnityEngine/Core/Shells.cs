// Stand-in for the Unity engine: SHELLS ONLY, to be replaced by the core helper (object model, player loop).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		public string name { get; set; }
		public static bool operator ==(Object x, Object y) { return ReferenceEquals(x, y); }
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object exists) { return !ReferenceEquals(exists, null); }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public static void Destroy(Object obj) { }
		public static Object Instantiate(Object original) { return original; }
		public static T Instantiate<T>(T original) where T : Object { return original; }
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return null; }
	}

	public class YieldInstruction { }
	public sealed class Coroutine : YieldInstruction { }

	public sealed class GameObject : Object
	{
		public GameObject() { }
		public GameObject(string name) { this.name = name; }
		public Transform transform { get; internal set; }
		public T GetComponent<T>() { return default(T); }
		public T AddComponent<T>() where T : Component { return null; }
		public void SetActive(bool value) { }
	}

	public class Transform : Component, IEnumerable
	{
		public Vector3 localPosition { get; set; }
		public IEnumerator GetEnumerator() { yield break; }
	}

	public sealed class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; }
	}
}
