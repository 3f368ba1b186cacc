// Stand-in for the game's server (not the real one): starts Server on 127.0.0.1 and runs until killed.
// Settings: GAME_SERVER_PORT (default 5080, 0 = any free port), GAME_DATA_DIR, GAME_RES_DIR.
using System;
using System.Threading;

namespace GameServer;

public static class Program
{
	public static void Main(string[] args)
	{
		int port = 5080;
		string setting = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
		if (!string.IsNullOrEmpty(setting))
		{
			port = int.Parse(setting);
		}
		Server server = new Server();
		server.OnRequest = (path, code) => Console.WriteLine("api " + path + " " + code);
		server.Start(port);
		Console.WriteLine("GameServer listening on " + server.BaseUrl + " (data: " + server.DataDir + ")");
		Thread.Sleep(Timeout.Infinite);
	}
}
