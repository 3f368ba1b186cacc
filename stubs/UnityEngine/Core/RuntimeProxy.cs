// Part of the stand-in for the Unity engine: the runtime's own HTTP clients (WebClient, HttpWebRequest), which
// the code also calls, are pointed at this machine as WWW is: a proxy on 127.0.0.1 that sends each request for
// the code's own hosts to GAME_SERVER_URL (path kept) and refuses every other address.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	static class RuntimeProxy
	{
		static TcpListener listener;

		internal static void Install()
		{
			if (listener != null)
			{
				return;
			}
			listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/");
			Task.Run(async () =>
			{
				while (true)
				{
					TcpClient client = await listener.AcceptTcpClientAsync();
					_ = Task.Run(() => Forward(client));
				}
			});
		}

		// Reads the request head, rewrites its absolute address to the server's path and passes the rest through.
		static async Task Forward(TcpClient client)
		{
			using (client)
			{
				NetworkStream down = client.GetStream();
				var head = new StringBuilder();
				int b;
				while (!head.ToString().EndsWith("\r\n\r\n") && (b = down.ReadByte()) >= 0)
				{
					head.Append((char)b);
				}
				string[] lines = head.ToString().Split("\r\n");
				string[] first = lines[0].Split(' ');
				Uri target = first.Length == 3 && Uri.IsWellFormedUriString(first[1], UriKind.Absolute) ? WWW.Redirect(new Uri(first[1])) : null;
				if (target == null)
				{
					byte[] refused = Encoding.ASCII.GetBytes("HTTP/1.1 502 Bad Gateway\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
					await down.WriteAsync(refused, 0, refused.Length);
					return;
				}
				var request = new StringBuilder(first[0] + " " + target.PathAndQuery + " " + first[2] + "\r\n");
				foreach (string line in lines)
				{
					string name = line.Split(':')[0].ToLowerInvariant();
					if (line != lines[0] && line.Length > 0 && name != "host" && name != "connection" && name != "proxy-connection")
					{
						request.Append(line + "\r\n");
					}
				}
				request.Append("Host: " + target.Authority + "\r\nConnection: close\r\n\r\n");
				using (var server = new TcpClient())
				{
					await server.ConnectAsync(target.Host, target.Port);
					NetworkStream up = server.GetStream();
					byte[] bytes = Encoding.ASCII.GetBytes(request.ToString());
					await up.WriteAsync(bytes, 0, bytes.Length);
					_ = down.CopyToAsync(up);
					await up.CopyToAsync(down);
				}
			}
		}
	}
}
