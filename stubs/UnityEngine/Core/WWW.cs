// Part of the stand-in for the Unity engine: WWW, real HTTP through HttpClient and file:// reads, run on a
// background task. The setting GAME_SERVER_URL points the code's own server hosts at this machine; no other
// outside address is ever reached (such a request answers an error).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(30) };
		static readonly string[] serverHosts = { "api.game.example", "res.game.example" };

		readonly Dictionary<string, string> headers = new Dictionary<string, string>();
		byte[] data;
		string errorText;
		volatile bool done;

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			string method = postData == null ? "GET" : "POST";
			Engine.RequestStarted();
			Task.Run(() => Run(method, postData, headers));
		}

		public string url { get; private set; }
		public bool isDone { get { return done; } }
		/// <summary>
		/// Progress is only 0 until the request is done and 1 after it in this stub, while Unity
		/// reports the fraction downloaded so far.
		/// </summary>
		public float progress { get { return done ? 1f : 0f; } }
		public string error { get { return done ? errorText : null; } }
		public byte[] bytes { get { return done ? data ?? new byte[0] : new byte[0]; } }
		public Dictionary<string, string> responseHeaders { get { return done ? headers : new Dictionary<string, string>(); } }

		public string text
		{
			get
			{
				byte[] b = bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}

		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(2, 2);
				t.LoadImage(bytes);
				return t;
			}
		}

		/// <summary>
		/// This returns an empty clip carrying only the file name and ignores all three arguments,
		/// unlike Unity, which decodes the downloaded bytes into audio.
		/// </summary>
		public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType)
		{
			AudioClip clip = (AudioClip)Engine.CreateInstance(typeof(AudioClip));
			clip.name = Path.GetFileNameWithoutExtension(url.Split('?')[0]);
			return clip;
		}

		/// <summary>
		/// Dispose does nothing here, whereas Unity's Dispose aborts a download that is still
		/// running.
		/// </summary>
		public void Dispose()
		{
		}

		async Task Run(string method, byte[] postData, Dictionary<string, string> requestHeaders)
		{
			string status = "";
			try
			{
				Uri uri = new Uri(url);
				if (uri.IsFile)
				{
					data = File.ReadAllBytes(uri.LocalPath);
					return;
				}
				uri = Redirect(uri);
				if (uri == null)
				{
					errorText = "Cannot resolve destination host";
					return;
				}
				using (HttpRequestMessage request = new HttpRequestMessage(method == "GET" ? HttpMethod.Get : HttpMethod.Post, uri))
				{
					if (postData != null)
					{
						request.Content = new ByteArrayContent(postData);
					}
					if (requestHeaders != null)
					{
						foreach (KeyValuePair<string, string> h in requestHeaders)
						{
							if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
							{
								request.Content.Headers.Remove(h.Key);
								request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
							}
						}
					}
					using (HttpResponseMessage response = await client.SendAsync(request))
					{
						data = await response.Content.ReadAsByteArrayAsync();
						status = "HTTP/" + response.Version.Major + "." + response.Version.Minor + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
						headers["STATUS"] = status;
						foreach (var h in response.Headers)
						{
							headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
						}
						foreach (var h in response.Content.Headers)
						{
							headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
						}
						if (!response.IsSuccessStatusCode)
						{
							errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
						}
					}
				}
			}
			catch (Exception e)
			{
				errorText = e is FileNotFoundException || e is DirectoryNotFoundException ? "Couldn't open file " + url : e.Message;
			}
			finally
			{
				done = true;
				Engine.RequestDone(method + " " + url, status, errorText);
			}
		}

		// The code's own hosts go to GAME_SERVER_URL (path and query kept); only this machine is ever reached.
		internal static Uri Redirect(Uri uri)
		{
			string setting = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			if (Array.IndexOf(serverHosts, uri.Host) >= 0)
			{
				if (string.IsNullOrEmpty(setting))
				{
					return null;
				}
				uri = new Uri(setting.TrimEnd('/') + uri.PathAndQuery);
			}
			return uri.IsLoopback ? uri : null;
		}
	}
}
