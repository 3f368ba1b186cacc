// Stand-in for the game's server (not the real one): plain HTTP on 127.0.0.1 that answers the client's
// API paths with the envelope its API classes read, the master tables from data/, and the resource
// host's files. Signing follows APIBase.Exec: lowercase hex HMAC-SHA256 over the body.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer;

/// <summary>An error answered as an envelope with errorCode, behaviorCode and clientMessage.</summary>
public class ServerError : Exception
{
	public int ErrorCode { get; }
	public int BehaviorCode { get; }

	public ServerError(int errorCode, int behaviorCode, string message) : base(message)
	{
		ErrorCode = errorCode;
		BehaviorCode = behaviorCode;
	}
}

public partial class Server
{
	/// <summary>The text of APIBase.V2SecretKey; the AvoEx stand-in hands it on unchanged.</summary>
	public const string SignKey = "YOUR_V2_SECRET_KEY";

	// behaviorCode values read by APIBase.ErrorResponce
	public const int BehaviorDialog = 1;
	public const int BehaviorReturnTitle = 2;

	// errorCode values of this stand-in (10052 and 10080 are the ones the client reacts to)
	public const int ErrorBadSignature = 10001;
	public const int ErrorBadRequest = 10002;
	public const int ErrorUnknownPath = 10003;
	public const int ErrorUnknownUser = 10004;
	public const int ErrorSession = 10052;
	public const int ErrorNotEnough = 10060;
	public const int ErrorNoGacha = 10080;
	public const int ErrorReceipt = 10035;

	/// <summary>Writes text as it is (UTF-8), escaping only what JSON needs.</summary>
	static readonly JsonSerializerOptions Plain = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	HttpListener listener;
	readonly object gate = new object();
	readonly Dictionary<string, Route> routes = new Dictionary<string, Route>();

	public int Port { get; private set; }
	public string BaseUrl { get { return "http://127.0.0.1:" + Port + "/"; } }
	/// <summary>The folder holding the master tables (one JSON file per configKey).</summary>
	public string DataDir { get; set; }
	/// <summary>The folder holding the server's own content (gacha, events, products, messages …).</summary>
	public string ContentDir { get; set; }
	/// <summary>The folder whose files the resource host serves.</summary>
	public string ResourceDir { get; set; }
	/// <summary>A file keeping the users between runs (empty = in memory only).</summary>
	public string StateFile { get; set; }
	/// <summary>Called once per API request with its path and errorCode (for logs).</summary>
	public Action<string, int> OnRequest { get; set; }

	delegate JsonObject Handler(Ctx ctx);

	class Route
	{
		public bool Session;
		public Handler Handle;
	}

	/// <summary>One request: its body, the user it names (if the route needs a session) and the time.</summary>
	class Ctx
	{
		public JsonObject Body;
		public User User;
		public long Now;
	}

	public Server()
	{
		ContentDir = Path.Combine(AppContext.BaseDirectory, "Content");
		ResourceDir = Environment.GetEnvironmentVariable("GAME_RES_DIR");
		if (string.IsNullOrEmpty(ResourceDir))
		{
			ResourceDir = Path.Combine(ContentDir, "res");
		}
		StateFile = Environment.GetEnvironmentVariable("GAME_SERVER_STATE");
		DataDir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
		if (string.IsNullOrEmpty(DataDir))
		{
			DataDir = FindDataDir();
		}
		RegisterRoutes();
	}

	/// <summary>Walks up from the current folder and the program's folder to a folder holding data/ beside src/.</summary>
	static string FindDataDir()
	{
		foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
		{
			DirectoryInfo dir = new DirectoryInfo(start);
			while (dir != null)
			{
				if (Directory.Exists(Path.Combine(dir.FullName, "data")) && Directory.Exists(Path.Combine(dir.FullName, "src")))
				{
					return Path.Combine(dir.FullName, "data");
				}
				dir = dir.Parent;
			}
		}
		return Path.Combine(Directory.GetCurrentDirectory(), "data");
	}

	/// <summary>Starts serving on 127.0.0.1:port (0 = any free port) and returns at once.</summary>
	public void Start(int port)
	{
		LoadState();
		LoadContent();
		if (port == 0)
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		Port = port;
		listener = new HttpListener();
		listener.Prefixes.Add(BaseUrl);
		listener.Start();
		Task.Run(AcceptLoop);
	}

	public void Stop()
	{
		if (listener != null)
		{
			listener.Close();
			listener = null;
		}
	}

	async Task AcceptLoop()
	{
		HttpListener current = listener;
		while (current != null && current.IsListening)
		{
			HttpListenerContext context;
			try
			{
				context = await current.GetContextAsync();
			}
			catch (Exception)
			{
				return;
			}
			_ = Task.Run(() => Serve(context));
		}
	}

	void Serve(HttpListenerContext context)
	{
		try
		{
			HttpListenerRequest request = context.Request;
			byte[] body;
			using (MemoryStream ms = new MemoryStream())
			{
				request.InputStream.CopyTo(ms);
				body = ms.ToArray();
			}
			string path = request.Url.AbsolutePath;
			string apiPath = ApiPath(path);
			if (request.HttpMethod == "POST" && apiPath != null)
			{
				string signature = request.Headers["X-Signature"];
				byte[] reply = Answer(apiPath, body, signature);
				Send(context.Response, reply, "application/json; charset=utf-8", true);
			}
			else
			{
				Send(context.Response, Resource(path), ContentType(path), false);
			}
		}
		catch (Exception e)
		{
			Console.Error.WriteLine("GameServer: " + e);
			try
			{
				context.Response.StatusCode = 500;
				context.Response.Close();
			}
			catch (Exception)
			{
			}
		}
	}

	static void Send(HttpListenerResponse response, byte[] bytes, string contentType, bool sign)
	{
		response.StatusCode = 200;
		response.ContentType = contentType;
		if (sign)
		{
			response.Headers["X-SIGNATURE"] = Sign(bytes);
		}
		response.ContentLength64 = bytes.Length;
		response.OutputStream.Write(bytes, 0, bytes.Length);
		response.Close();
	}

	/// <summary>"/v1/user/status" or "/v1/api/user/status" gives "user/status"; other paths give null.</summary>
	static string ApiPath(string path)
	{
		string p = path.TrimStart('/');
		if (!p.StartsWith("v1/"))
		{
			return null;
		}
		p = p.Substring(3);
		if (p.StartsWith("api/"))
		{
			p = p.Substring(4);
		}
		return p.TrimEnd('/');
	}

	/// <summary>Lowercase hex HMAC-SHA256 of the bytes with the sign key.</summary>
	public static string Sign(byte[] bytes)
	{
		using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(SignKey)))
		{
			return Convert.ToHexString(hmac.ComputeHash(bytes)).ToLowerInvariant();
		}
	}

	readonly HashSet<string> emptyReplied = new HashSet<string>();

	/// <summary>Answers one API request: the reply body (an envelope, or the raw table for system/config).</summary>
	public byte[] Answer(string path, byte[] body, string signature)
	{
		long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		int code = 0;
		string text;
		// The setting's "emptyReplyOnce": the first request to that path gets an empty reply, as from a failing network.
		if (path == Str(config, "emptyReplyOnce") && emptyReplied.Add(path))
		{
			return new byte[0];
		}
		// "stallOnce": the first request to that path is answered only after 20 s: the engine stand-in holds the game clock
		// 5 s for it, then the client's own timeout (10 s) fires first.
		if (path == Str(config, "stallOnce") && emptyReplied.Add("stall " + path))
		{
			Thread.Sleep(20000);
		}
		try
		{
			if (signature == null || signature != Sign(body))
			{
				throw new ServerError(ErrorBadSignature, BehaviorDialog, "署名が正しくありません。");
			}
			// "errorOnce": {"path", "errorCode", "behaviorCode", "clientMessage"}: the first request to that path gets that error.
			if (config["errorOnce"] is JsonObject error && path == Str(error, "path") && emptyReplied.Add("error " + path))
			{
				throw new ServerError(Int(error, "errorCode"), Int(error, "behaviorCode"), Str(error, "clientMessage"));
			}
			JsonObject request;
			try
			{
				request = JsonNode.Parse(body) as JsonObject;
			}
			catch (Exception)
			{
				request = null;
			}
			if (request == null)
			{
				throw new ServerError(ErrorBadRequest, BehaviorDialog, "リクエストが読めません。");
			}
			if (path == "system/config")
			{
				text = Config(Str(request, "configKey"));
			}
			else
			{
				Route route;
				if (!routes.TryGetValue(path, out route))
				{
					throw new ServerError(ErrorUnknownPath, BehaviorDialog, "不明なAPIです。(" + path + ")");
				}
				JsonObject parts;
				lock (gate)
				{
					Ctx ctx = new Ctx { Body = request, Now = now };
					ctx.User = route.Session ? SessionUser(request) : null;
					try
					{
						parts = route.Handle(ctx);
						SaveState();
					}
					catch (ServerError)
					{
						throw;
					}
					catch (Exception e)
					{
						Console.Error.WriteLine("GameServer: " + path + ": " + e.Message);
						throw new ServerError(ErrorBadRequest, BehaviorDialog, "リクエストを処理できません。");
					}
				}
				text = Envelope(now, 0, 0, "", parts ?? new JsonObject());
			}
		}
		catch (ServerError e)
		{
			code = e.ErrorCode;
			text = Envelope(now, e.ErrorCode, e.BehaviorCode, e.Message, new JsonObject());
		}
		if (OnRequest != null)
		{
			OnRequest(path, code);
		}
		return Encoding.UTF8.GetBytes(text);
	}

	string Envelope(long now, int errorCode, int behaviorCode, string message, JsonObject parts)
	{
		JsonObject common = new JsonObject
		{
			["errorCode"] = errorCode,
			["versionCode"] = versionCode,
			["behaviorCode"] = behaviorCode,
			["clientMessage"] = message,
			["epochTime"] = now,
		};
		JsonObject root = new JsonObject { ["response"] = new JsonObject { ["common"] = common, ["parts"] = parts } };
		return root.ToJsonString(Plain);
	}

	/// <summary>system/config: the raw table data/&lt;configKey&gt;.json, no envelope.</summary>
	string Config(string key)
	{
		if (string.IsNullOrEmpty(key) || key.IndexOfAny(new[] { '/', '\\' }) >= 0 || key.Contains(".."))
		{
			throw new ServerError(ErrorBadRequest, BehaviorDialog, "configKey がありません。");
		}
		foreach (string name in new[] { key, key.Replace("res_json_v2_", "") })
		{
			string file = Path.Combine(DataDir, name + ".json");
			if (File.Exists(file))
			{
				return File.ReadAllText(file);
			}
		}
		throw new ServerError(ErrorBadRequest, BehaviorDialog, "マスターデータがありません。(" + key + ")");
	}

	/// <summary>A resource host file from the resource folder, or a small blank one of its kind.</summary>
	byte[] Resource(string path)
	{
		string rel = Uri.UnescapeDataString(path).TrimStart('/');
		if (!rel.Contains(".."))
		{
			foreach (string candidate in new[] { rel, rel.StartsWith("v1/") ? rel.Substring(3) : null })
			{
				if (candidate == null || candidate.Length == 0)
				{
					continue;
				}
				string file = Path.Combine(ResourceDir, candidate);
				if (File.Exists(file))
				{
					return File.ReadAllBytes(file);
				}
			}
		}
		string ext = Path.GetExtension(rel).ToLowerInvariant();
		if (ext == ".png" || ext == ".jpg" || ext == ".jpeg")
		{
			return BlankPng;
		}
		if (ext == ".wav")
		{
			return BlankWav();
		}
		if (ext == ".json")
		{
			return Encoding.UTF8.GetBytes("{}");
		}
		return new byte[0];
	}

	static string ContentType(string path)
	{
		switch (Path.GetExtension(path).ToLowerInvariant())
		{
			case ".png": return "image/png";
			case ".jpg":
			case ".jpeg": return "image/png";
			case ".wav": return "audio/wav";
			case ".json": return "application/json";
			default: return "application/octet-stream";
		}
	}

	/// <summary>A 1x1 transparent PNG.</summary>
	static readonly byte[] BlankPng = Convert.FromBase64String(
		"iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

	/// <summary>A tenth of a second of silence: 16-bit mono PCM at 8 kHz.</summary>
	static byte[] BlankWav()
	{
		int samples = 800;
		int dataBytes = samples * 2;
		using (MemoryStream ms = new MemoryStream())
		using (BinaryWriter w = new BinaryWriter(ms))
		{
			w.Write(Encoding.ASCII.GetBytes("RIFF"));
			w.Write(36 + dataBytes);
			w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
			w.Write(16);
			w.Write((short)1);
			w.Write((short)1);
			w.Write(8000);
			w.Write(16000);
			w.Write((short)2);
			w.Write((short)16);
			w.Write(Encoding.ASCII.GetBytes("data"));
			w.Write(dataBytes);
			w.Write(new byte[dataBytes]);
			w.Flush();
			return ms.ToArray();
		}
	}

	// ---- request field helpers: typed fields arrive as numbers, CreateParams fields as strings ----

	static string Str(JsonObject o, string key)
	{
		JsonNode n = o[key];
		if (n == null)
		{
			return "";
		}
		if (n is JsonValue v && v.TryGetValue(out string s))
		{
			return s;
		}
		return n.ToJsonString();
	}

	static long Long(JsonObject o, string key)
	{
		JsonNode n = o[key];
		if (n == null)
		{
			return 0;
		}
		if (n is JsonValue v)
		{
			if (v.TryGetValue(out int i))
			{
				return i;
			}
			if (v.TryGetValue(out long l))
			{
				return l;
			}
			if (v.TryGetValue(out double d))
			{
				return (long)d;
			}
			if (v.TryGetValue(out string s) && long.TryParse(s, out l))
			{
				return l;
			}
			if (v.TryGetValue(out bool b))
			{
				return b ? 1 : 0;
			}
		}
		return 0;
	}

	static int Int(JsonObject o, string key)
	{
		return (int)Long(o, key);
	}

	static bool Bool(JsonObject o, string key)
	{
		JsonNode n = o[key];
		if (n is JsonValue v)
		{
			if (v.TryGetValue(out bool b))
			{
				return b;
			}
			if (v.TryGetValue(out string s))
			{
				return string.Equals(s, "true", StringComparison.OrdinalIgnoreCase);
			}
		}
		return Long(o, key) != 0;
	}

	static List<long> Longs(JsonObject o, string key)
	{
		List<long> list = new List<long>();
		if (o[key] is JsonArray a)
		{
			foreach (JsonNode n in a)
			{
				JsonObject holder = new JsonObject { ["v"] = n == null ? null : n.DeepClone() };
				list.Add(Long(holder, "v"));
			}
		}
		return list;
	}
}
