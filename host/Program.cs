// The start: does the engine's part. It starts the game server stand-in (unless GAME_SERVER_URL names one),
// registers the scene table, loads the first scene and runs frames. The touch screen is a device: its plain
// stand-in reads lines from standard input (see Touch.cs).
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		GameServer.Server server = null;
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER_URL")))
		{
			server = new GameServer.Server();
			if (string.IsNullOrEmpty(server.StateFile))
			{
				// The server's users live as long as the device's data, so a second run logs in as the same player.
				server.StateFile = Path.Combine(Application.persistentDataPath, "gameserver-state.json");
			}
			server.Start(0);
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.BaseUrl);
		}
		Console.WriteLine("host: game server at " + Environment.GetEnvironmentVariable("GAME_SERVER_URL"));
		Console.WriteLine("host: persistent data at " + Application.persistentDataPath);

		int maxFrames = 30000;
		int.TryParse(Environment.GetEnvironmentVariable("HOST_MAX_FRAMES"), out maxFrames);
		if (maxFrames <= 0)
		{
			maxFrames = 30000;
		}

		Engine.SceneLoaded += name => Console.WriteLine("scene: " + name);
		Engine.RequestFinished += (request, status, error) => Console.WriteLine("request: " + ShortUrl(request) + " -> " + status + (string.IsNullOrEmpty(error) ? "" : " (" + error + ")"));

		// The device's store (the billing stand-in) sells the game's products at the prices of its own catalogue.
		Prime31.GoogleIAB.SkuPrices["gem_100"] = "¥120";
		Prime31.GoogleIAB.SkuPrices["gem_600"] = "¥600";
		Prime31.GoogleIAB.SkuPrices["package_beginner"] = "¥120";
		Prime31.GoogleIAB.SkuPrices["package_weekly"] = "¥360";
		var touch = new Touch(Console.In);
		Scenes.Register();
		Engine.LoadFirstScene(Loader.SCENE_LOADER);
		int frame = 0;
		for (; frame < maxFrames; frame++)
		{
			Engine.Frame();
			touch.Step();
			if (touch.Ended && touch.IdleFrames > 300)
			{
				break;
			}
		}
		Console.WriteLine("host: stopped after " + frame + " frames" + (frame < maxFrames ? "" : " (frame limit)") + "; scene " + Application.loadedLevelName);
		if (Loader.Instance != null && Loader.Instance.IsLogin)
		{
			MyStatus status = MyStatus.status;
			Console.WriteLine("host: logged in as uid " + (long)status.uid + " \"" + UserStatusData.UserStatusResponse.userName + "\", rank " + status.userRank
				+ ", coin " + status.coin + ", gem " + status.totalGem + ", energy " + status.energy + ", friend points " + status.friendPoint);
		}
		Engine.Quit();
		if (server != null)
		{
			server.Stop();
		}
		return 0;
	}

	/// <summary>Drops the server's base from a printed url: "POST /v1/user/status".</summary>
	static string ShortUrl(string request)
	{
		string baseUrl = Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "";
		return request.Replace(baseUrl.TrimEnd('/'), "");
	}
}
