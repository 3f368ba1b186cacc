using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Game.Tests
{
	/// <summary>
	/// Runs the game as a user does: the host program (the start) with taps on standard input, against the game
	/// server stand-in it starts, on a device data folder of the test's own.
	/// </summary>
	public sealed class GameRun
	{
		public string DataPath { get; }
		public string Output { get; private set; }

		/// <summary>The game server stand-in's setting GAME_SERVER_CONFIG for the runs: keys replacing its config.json.</summary>
		public string ServerConfig { get; set; }

		public GameRun()
		{
			DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(DataPath);
		}

		/// <summary>
		/// Puts the account of the server's default player (past the first tutorial) on this device, as a device
		/// that has played before holds it: its uuid and friend code in PlayerPrefs.
		/// </summary>
		public GameRun AsDefaultPlayer()
		{
			File.WriteAllText(Path.Combine(DataPath, "PlayerPrefs.json"),
				"{\"pro_uuid\":[\"string\",\"00000000-0000-4000-8000-000000000001\"],\"pro_friendCode\":[\"string\",\"100000001\"]}");
			return this;
		}

		/// <summary>Starts the game from its first scene, taps the given lines and returns what the run printed.</summary>
		public string Play(params string[] taps)
		{
			var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Host.dll") + "\"")
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				WorkingDirectory = AppContext.BaseDirectory,
			};
			start.Environment["UNITY_PERSISTENT_DATA_PATH"] = DataPath;
			start.Environment["GAME_SERVER_URL"] = "";
			start.Environment["HOST_MAX_FRAMES"] = "20000";
			start.Environment["GAME_SERVER_CONFIG"] = ServerConfig ?? "";
			using (Process host = Process.Start(start))
			{
				var error = host.StandardError.ReadToEndAsync();
				foreach (string tap in taps)
				{
					host.StandardInput.WriteLine(tap);
				}
				host.StandardInput.Close();
				Output = host.StandardOutput.ReadToEnd() + error.Result;
				host.WaitForExit();
			}
			File.AppendAllText(Path.Combine(DataPath, "runs.log"), Output);	// what the runs printed, to read when a test fails
			return Output;
		}

		/// <summary>The API paths requested, in order ("user/status", ...).</summary>
		public string[] Requests()
		{
			const string api = "https://api.game.example/v1/";
			return Output.Split('\n').Where(l => l.StartsWith("request: POST " + api))
				.Select(l => l.Substring(("request: POST " + api).Length).Split(' ')[0]).ToArray();
		}

		/// <summary>The server's saved state: its users with their status and free data.</summary>
		public string ServerState()
		{
			return File.ReadAllText(Path.Combine(DataPath, "gameserver-state.json"));
		}

		/// <summary>The default player from the title to the main menu, its pop-ups closed (bonuses, news, pickup).</summary>
		public static readonly string[] Home =
		{
			"tap Title.OnMain", "wait MainScene", "tap DailyBonusDialog.OnPressClose", "tap LimitedLoginBonusDialog.OnPressClose",
			"tap BeginnerBonusDialog.OnPressClose", "wait NewsScene", "tap NewsScene.OnPressBack", "wait PickupDialog",
			"tap PickupDialog.OnPressClose",
		};

		public static readonly string[] NewPlayer =
		{
			"tap Title.OnMain", "tap Title.OnPressNew", "tap QueryDialog.OnPressOK",
			"when InputCanvas.isShow", "type InputCanvas.inputField Taro", "tap InputCanvas.OnOK", "wait MainScene",
		};

		/// <summary>A page of a scenario (the navigator's talk): waits for it, reads it, lets its text run out and taps on.</summary>
		public static readonly string[] ScenarioPage = { "when Scenario.IsShow", "read Scenario.BalloonLMessage", "frames 60", "tap Scenario.OnClickStage" };

		/// <summary>
		/// A new player's first tutorial after the name entry: the main menu's pages, the first dungeon with a supporter,
		/// the battle (each hook's page), its results and a friend request to the supporter; it ends on the dungeon menu.
		/// </summary>
		public static readonly string[] Tutorial = ScenarioPage.Concat(ScenarioPage).Concat(new[]
		{
			"tap Footer.SelectButton 1", "wait DungeonMenuScene", "tap DungeonMenuScene.OnClickNormal",
			"wait DungeonMenuAreaSelectorScene", "tap AreaUnit#0.OnClickArea", "wait DungeonMenuDungeonSelectorScene",
		}).Concat(ScenarioPage).Concat(new[]
		{
			"tap DungeonUnit#0.OnSelectDungeon", "wait SupporterScene", "tap SupporterUnit#1.OnPressSupporterUnit", "wait DungeonConfirmScene",
		}).Concat(ScenarioPage).Append("tap DungeonConfirmScene.OnClickGameStartButton").Concat(ScenarioPage)
			.Append("when EnemyInfoBalloon.IsShow").Concat(ScenarioPage).Append("tap EnemyInfoBalloon.HideBalloon").Concat(ScenarioPage)
			.Concat(Enumerable.Repeat(new[] { "drag 3", "frames 100" }, 30).SelectMany(m => m)).Concat(ScenarioPage)
			.Concat(new[] { "when ResultScreen.IsShow", "frames 200", "tap ResultScreen.OnTapScreen" }).Concat(ScenarioPage)
			.Concat(new[] { "tap ResultScreen.ShowNextPage", "frames 200", "tap ResultScreen.OnTapScreen" }).Concat(ScenarioPage)
			.Concat(new[]
			{
				"tap ResultScreen.ShowNextPage", "wait ShimobeDetailDialog", "tap ShimobeDetailDialog.OnPressClose", "frames 100",
				"tap ResultScreen.ShowNextPage", "frames 200", "tap ResultScreen.OnTapScreen",
			}).Concat(ScenarioPage).Concat(new[]
			{
				"tap ResultScreen.ShowNextPage", "wait QueryDialog", "tap QueryDialog.OnPressOK", "wait MessageReceiveDialog", "tap MessageReceiveDialog.OnPressClose",
			}).ToArray();
	}
}
