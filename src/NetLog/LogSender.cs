/*
 * Streams log lines and screenshots over TCP to a remote log host. Init stores the settings,
 * creates a child GameObject carrying this component and hooks Unity's log callback; that
 * component's Start opens the socket and the queue. Send and the callback split messages into
 * framed lines and queue them in the shared data list under its lock. Update drains that list each
 * frame within a time budget, and Flush drains it all on pause or quit.
 */
namespace NetLog
{
	using System;
	using System.IO;
	using System.Net.Sockets;
	using System.Text;
	using System.Threading;
	using System.Collections.Generic;
	using UnityEngine;

	public class LogSender : MonoBehaviour
	{
		public delegate void OnConnect(bool iSuccess);
		
		public enum LogLevel
		{
			None = -1,
			Verborse = 0,
			Debug,
			Info,
			Warn,
			Error,
			Fatal,
		}

		/// <summary>
		/// Separates timestamp, level and message within one line; STACK_SEP replaces newlines in
		/// the stack trace and comes before it.
		/// </summary>
		private const string SEP = "\u001d";
		private const string STACK_SEP = "\u001e";
		private const string IMAGE_START = "IMG0";
		private const string IMAGE_END = "IMG9";
		/// <summary>
		/// Chunk size in characters used by Send; each chunk becomes a line of its own.
		/// </summary>
		public static int MAX_PACKET_SIZE = 24 * 1024;

		private static GameObject NetLogObject;
		private static string host;
		private static int port;
		/// <summary>
		/// Per-frame send budget in ticks, compared with a DateTime.Ticks difference, where one
		/// tick is 100 ns.
		/// </summary>
		private static int limit;
		private static TcpClient client;
		private static StreamWriter writer;
		private static List<string> data;
		private const string SCREENSHOT_FILENAME = "log_screenshot.png";
		private static string imgfile;
		private static bool screenshoting = false;
		private static OnConnect onConnect;

		public static string LogLevelToString(LogLevel iLevel)
		{
			string ret = "-";
			
			switch(iLevel)
			{
			case LogLevel.Verborse: ret = "V"; break;
			case LogLevel.Debug: ret = "D"; break;
			case LogLevel.Info: ret = "I"; break;
			case LogLevel.Warn: ret = "W"; break;
			case LogLevel.Error: ret = "E"; break;
			case LogLevel.Fatal: ret = "F"; break;
			}
			return ret;
		}
		
		/// <summary>
		/// Must be called before logging. Only the settings are stored here; the connection is made
		/// later, in Start of the new component. A second call destroys the earlier object first.
		/// </summary>
		public static void Init(string iHost, int iPort, int iLimitTime, bool iNeedStackTrace, OnConnect iOnConnect, GameObject iTarget)
		{
			host = iHost;
			port = iPort;
			limit = iLimitTime;
			onConnect = iOnConnect;
			
			// 既に表示されていたら消す
			if (LogSender.NetLogObject != null)
			{
				Destroy(LogSender.NetLogObject);
			}
			
			LogSender.NetLogObject = new GameObject();
			LogSender.NetLogObject.name = "NetLogObject";
			LogSender.NetLogObject.AddComponent<LogSender>();
			LogSender.NetLogObject.transform.SetParent(iTarget.transform);

			Application.logMessageReceived += ApplicationLogCallback;
		}
		
		/**
		 * スクリーンショットを撮る。
		 * スクリーンショットはUploadDataメソッドで送られるので、
		 * なるべく定期的に呼んで処理を止めた方が良い。
		*/
		public static void ScreenShot()
		{
			// Without a connection no screenshot is taken.
			if (writer == null)
			{
				return;
			}
			
			// スクリーンショット撮る
			string filename = DateTime.Now.Ticks + ".png";
			try
			{
				Application.CaptureScreenshot(filename);
			}
			catch
			{
				return;
			}
			// Update polls for this file while the flag is set, and sends it once it appears on
			// disk.
			screenshoting = true;

			string path = Application.dataPath;
			if (Application.platform == RuntimePlatform.Android)
			{
				path = Application.persistentDataPath;
			}
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				path = path.Substring(0, path.LastIndexOf('/')) + "/Documents";
			}
			if (Application.platform == RuntimePlatform.WindowsEditor ||
			    Application.platform == RuntimePlatform.WindowsPlayer ||
			    Application.platform == RuntimePlatform.WindowsPlayer)
			{
				// なんか、エディタだとフォルダは消えないっぽいです。
				// Assetsはそのままでした。
				path = path.Substring(0, path.LastIndexOf('/'));
			}
			
			imgfile = path + "/" + filename;
		}

		/// <summary>
		/// Maps Unity log types onto LogLevel; a type not listed stays None and is dropped by Send.
		/// Until Start has connected, data is null and every message is ignored.
		/// </summary>
		private static void ApplicationLogCallback(string condition, string stackTrace, LogType type)
		{
			if(data == null)
			{
				return;
			}

			LogLevel iLevel = LogLevel.None;
			switch (type) {
				case LogType.Error:
					iLevel = LogLevel.Error;
					break;

				case LogType.Assert:
					iLevel = LogLevel.Info;
					break;
					
				case LogType.Warning:
					iLevel = LogLevel.Warn;
					break;
					
				case LogType.Log:
					iLevel = LogLevel.Debug;
					break;

				case LogType.Exception:
					iLevel = LogLevel.Fatal;
					break;
			}
			
			Send(iLevel, condition, stackTrace);
		}

		public static void SendWithStack(LogLevel iLevel, string iData)
		{
			Send(iLevel, iData, StackTraceUtility.ExtractStackTrace());
		}

		/// <summary>
		/// Splits iData into MAX_PACKET_SIZE-character chunks, each a line of timestamp, level
		/// letter, chunk with newlines shown as [LF], then the stack. With the default 24576, a
		/// 50000-character message gives chunks of 24576, 24576 and 848, each repeating the full
		/// stack. An empty message queues nothing.
		/// </summary>
		public static void Send(LogLevel iLevel, string iData, string iStack)
		{
			if (IsConnected())
			{
				lock (data)
				{
					if (iLevel != LogLevel.None)
					{
						iStack = iStack.Replace("\n", STACK_SEP);

						StringBuilder sb = new StringBuilder(iData);
						int index = 0;
						int len = iData.Length;
						int partLimit = MAX_PACKET_SIZE;
						// 1回のSendの上限は24kBっぽい。
						// あまりデカいと落ちる。24kBのときはOK。
						while (index < len)
						{
							StringBuilder part = new StringBuilder();
							part.Append(DateTime.Now.ToString("MM-dd HH:mm:ss.fff"));
							part.Append(SEP);
							part.Append(LogLevelToString(iLevel));
							part.Append(SEP);
							if (len - index < partLimit)
							{
								partLimit = len - index;
							}
							part.Append(sb.ToString(index, partLimit).Replace("\n", "[LF]"));
							index += MAX_PACKET_SIZE;

							part.Append(STACK_SEP);
							part.Append(iStack);
							data.Add(part.ToString());
						}
					}
				}
			}
		}

		/// <summary>
		/// Writes the whole queue synchronously. The queue is cleared even when a write fails, so
		/// those lines are lost.
		/// </summary>
		public static void Flush()
		{
			if (IsConnected())
			{
				lock (LogSender.data)
				{
					try
					{
						for (int i = 0; i < LogSender.data.Count; ++i)
						{
							LogSender.writer.Write(LogSender.data[i]);
							LogSender.writer.Write("\n");
						}
						LogSender.writer.Flush();
					}
					catch{}

					LogSender.data.Clear();
				}
			}
		}
		
		public static bool IsConnected()
		{
			return data != null && writer != null && client.Connected;
		}

		void OnApplicationPause(bool iPaused)
		{
			if (iPaused)
			{
				Flush();
			}
		}
		
		void OnApplicationQuit()
		{
			Flush();
			if (client != null && client.Connected)
			{
				client.Close();
			}
		}

		/// <summary>
		/// Runs on the object Init created. On any failure data stays null, so logging stays off
		/// and onConnect receives false.
		/// </summary>
		void Start()
		{
			try
			{
				client = new TcpClient (host, port);
				writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false));
				LogSender.data = new List<string> ();
				Log.Enabled = true;
				if (onConnect != null)
				{
					onConnect(true);
				}
			}
			catch
			{
				if (onConnect != null)
				{
					onConnect(false);
				}
			}
		}
		
		void Update()
		{
			if (IsConnected())
			{
				// スクリーンショットを送る
				if (screenshoting && File.Exists(imgfile)) {
					Debug.Log("IST, f = " + imgfile);
					byte[] buf = new byte[512];
					FileStream fs = File.OpenRead(imgfile);
					writer.Write(LogSender.IMAGE_START);
					writer.Write("\n");

					for(;;) {
						int n = fs.Read(buf, 0, buf.Length);
						if (n < 1)
						{
							break;
						}
						for(int i = 0; i < n; i ++)
						{
							byte b = buf[i];
							if (b < 0x10)
							{
								writer.Write("0");
							}
							writer.Write(Convert.ToString(b, 16));
						}
						writer.Write("\n");
						writer.Flush();
					}
					fs.Close();
					writer.Write(LogSender.IMAGE_END);
					writer.Write("\n");
					writer.Flush();
					
					File.Delete(imgfile);
					screenshoting = false;
				}

				// 送信データを送る
				if (Monitor.TryEnter(data))
				{
					try
					{
						DateTime now = DateTime.Now;
						long ta = now.Ticks;
						
						try
						{
							while (data.Count > 0)
							{
								string dat = data[0];
								writer.Write(dat);
								writer.Write("\n");
								data.RemoveAt(0);
								if (DateTime.Now.Ticks - ta > limit)
								{
									break;
								}
							}
							writer.Flush();
						}
						catch{}
					}
					finally
					{
						Monitor.Exit(data);
					}
				}
			}
		}
	}
}
