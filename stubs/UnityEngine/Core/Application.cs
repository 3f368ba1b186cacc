// Part of the stand-in for the Unity engine: Application, Time, Debug, Input, Screen, SystemInfo and the
// small static helpers around them (no device: no key, no touch; logs go to standard output).
using System;
using System.IO;

namespace UnityEngine
{
	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}

	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public enum KeyCode
	{
		None = 0,
		Escape = 27,
		LeftControl = 306
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		internal static string loadedLevelNameValue = "";

		public static event LogCallback logMessageReceived;

		public static string loadedLevelName { get { return loadedLevelNameValue; } }
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>
		/// Fixed at local area network in this stub; Unity reports the device's current connection.
		/// </summary>
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		/// <summary>
		/// Always Android in this stub, whatever the host; Unity reports the platform actually
		/// running.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static string temporaryCachePath { get { return Folder("cache"); } }

		// The setting UNITY_PERSISTENT_DATA_PATH names the folder; by default one under the system temp folder.
		public static string persistentDataPath
		{
			get
			{
				string setting = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				string path = string.IsNullOrEmpty(setting) ? Path.Combine(Path.GetTempPath(), "unity-persistent-data") : setting;
				Directory.CreateDirectory(path);
				return path;
			}
		}

		static string Folder(string name)
		{
			string path = Path.Combine(persistentDataPath, name);
			Directory.CreateDirectory(path);
			return path;
		}

		public static void LoadLevel(string name)
		{
			Engine.RequestScene(name);
		}

		public static void OpenURL(string url)
		{
			// Only prints the address in this stub; Unity hands it to the system to open.
			Console.WriteLine("[Application.OpenURL] " + url);
		}

		public static void Quit()
		{
			Engine.Quit();
		}

		public static void CaptureScreenshot(string filename)
		{
			// Writes no file in this stub, unlike Unity, which saves a screenshot.
			Console.WriteLine("[Application.CaptureScreenshot] " + filename + " (no screen)");
		}

		internal static void Log(string message, LogType type)
		{
			Console.WriteLine(type == LogType.Log ? message : type + ": " + message);
			LogCallback handler = logMessageReceived;
			if (handler != null)
			{
				handler(message, type == LogType.Log ? "" : StackTraceUtility.ExtractStackTrace(), type);
			}
		}
	}

	public static class Time
	{
		static double scaled, unscaled;

		public static float time { get { return (float)scaled; } }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float unscaledTime { get { return (float)unscaled; } }
		/// <summary>
		/// Same value as unscaledTime, so it grows only by the steps passed to Advance (three steps
		/// of 0.02 give 0.06); Unity counts real elapsed time instead.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)unscaled; } }
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;

		internal static void Advance(float step)
		{
			frameCount++;
			unscaledDeltaTime = step;
			unscaled += step;
			deltaTime = step * timeScale;
			scaled += (double)step * timeScale;
		}

		internal static void Reset()
		{
			scaled = unscaled = 0;
			deltaTime = unscaledDeltaTime = 0f;
			frameCount = 0;
			timeScale = 1f;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Application.Log(Text(message), LogType.Log); }
		public static void LogWarning(object message) { Application.Log(Text(message), LogType.Warning); }
		public static void LogError(object message) { Application.Log(Text(message), LogType.Error); }
		public static void LogException(Exception exception) { Application.Log(exception.ToString(), LogType.Exception); }

		static string Text(object message) { return message == null ? "Null" : message.ToString(); }
	}

	public static class StackTraceUtility
	{
		public static string ExtractStackTrace()
		{
			return Environment.StackTrace;
		}
	}

	public static class Input
	{
		public static bool multiTouchEnabled { get; set; } = true;
		public static int touchCount { get { return 0; } }
		public static Vector3 mousePosition { get { return new Vector3(); } }
		public static bool GetKey(KeyCode key) { return false; }
		public static bool GetKey(string name) { return false; }
		public static bool GetKeyDown(KeyCode key) { return key == pressedKey && Time.frameCount == pressedFrame; }

		static KeyCode pressedKey;
		static int pressedFrame = -1;

		/// <summary>The device's buttons (the host's back line): the key reads as pressed down during the next frame only.</summary>
		public static void PressKeyNextFrame(KeyCode key)
		{
			pressedKey = key;
			pressedFrame = Time.frameCount + 1;
		}
		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
		public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
	}

	public struct Touch
	{
		public TouchPhase phase;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public static class Screen
	{
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "Engine stand-in"; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
	}
}
