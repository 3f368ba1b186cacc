// Part of the stand-in for the Unity engine: Resources. No asset data exists: a prefab path gives a placeholder
// prefab carrying the MonoBehaviour named by the path's last part, other paths a blank asset (see Engine).
using System;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path)
		{
			return Engine.LoadResource(path, null);
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			return Engine.LoadResource(path, systemTypeInstance);
		}

		public static T Load<T>(string path) where T : Object
		{
			return Engine.LoadResource(path, typeof(T)) as T;
		}

		// A folder of sprites or assets: none exists, so it holds nothing.
		public static T[] LoadAll<T>(string path) where T : Object
		{
			return new T[0];
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation();
		}
	}
}
