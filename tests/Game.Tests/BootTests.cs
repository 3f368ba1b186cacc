/*
 * Plays whole game runs through GameRun from the title screen and checks the boot and tutorial
 * flows. Each test plays a script of taps, waits and frame counts, then checks some of the
 * requests sent, the printed output lines and the saved server state. In that state, each user's
 * FreeData is a JSON string inside the user record.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using LitJson;
using Xunit;

namespace Game.Tests
{
	public class BootTests
	{
		[Fact]
		public void NewPlayerSignsUpAndReturningPlayerLogsInAsTheSameUser()
		{
			// The first Play signs up a new player. The second Play reuses this same run, so the
			// player should log in as the same user.
			var run = new GameRun();
			string first = run.Play(GameRun.NewPlayer);
			string[] requests = run.Requests();
			Assert.Contains("scene: Title", first);
			// The same count as the res_json_* cache files that the next test finds after its
			// retry.
			Assert.Equal(39, requests.Count(r => r == "system/config"));
			// SkipWhile starts at the first challenge token request, and the next five must follow
			// in exactly this order, so any request placed between them fails the test.
			Assert.Equal(new[] { "user/challenge_token", "user/signup", "user/session/start", "system/info", "user/status" },
				requests.SkipWhile(r => r != "user/challenge_token").Take(5));
			Assert.Contains("user/username/save", requests);
			Assert.Contains("scene: SceneManager", first);
			Assert.Contains("touch: MainScene is live", first);
			Assert.Contains("\"Taro\", rank 1, coin 3000", first);
			Assert.DoesNotContain("Exception", first);

			// A returning session sends no sign-up and no system/config, but still starts a new
			// session.
			string second = run.Play("tap Title.OnMain", "wait MainScene");
			string[] again = run.Requests();
			Assert.DoesNotContain("user/signup", again);
			Assert.DoesNotContain("system/config", again);
			Assert.Contains("user/session/start", again);
			Assert.Contains("touch: MainScene is live", second);
			Assert.Contains("\"Taro\"", second);
		}

		[Fact]
		public void AFailedTableLoadStopsAtTheTitleAndTheRetryReadsEachTableOnce()
		{
			// errorOnce fails the first system/config request once. The run then plays 100 frames
			// before the second tap retries from the title.
			var run = new GameRun { ServerConfig = "{\"errorOnce\":{\"path\":\"system/config\",\"errorCode\":10100,\"behaviorCode\":1}}" }.AsDefaultPlayer();
			string output = run.Play("tap Title.OnMain", "frames 100", "tap Title.OnMain", "wait MainScene");
			Assert.Contains("touch: MainScene is live", output);
			// The failed load left nothing waiting for the resource table's cache file: only the retry reads it, and it stays.
			Assert.Single(output.Split('\n').Where(l => l.Contains("/cache/res_json_resource_1 ")));
			// After the retry, all 39 tables are left in the cache folder.
			Assert.Equal(39, Directory.GetFiles(Path.Combine(run.DataPath, "cache"), "res_json_*").Length);
		}

		[Fact]
		public void ANewPlayersTutorialScriptsTheFirstBoardPlaysAPageOnEachHookAndOpensTheTabs()
		{
			var run = new GameRun();
			string output = run.Play(GameRun.NewPlayer.Concat(GameRun.Tutorial)
				.Concat(new[] { "tap Footer.SelectButton 2", "wait ShimobeMenuScene" }).Concat(GameRun.ScenarioPage)
				.Concat(new[] { "tap Footer.SelectButton 3", "wait GachaScene" }).ToArray());
			Assert.DoesNotContain("Exception", output);
			Assert.DoesNotContain("(frame limit)", output);
			var master = JsonMapper.ToObject<Scenario.SCENARIO_MASTER>(File.ReadAllText(Path.Combine(AccessoryTests.Root(), "data", "res_json_v2_scenarioData.json")));

			// The first move is on the board that dungeon 101's script lays (7 blocks a row), not a random one.
			int[] board = master.tutorialDungeonData.Single(t => t.dungeonId == 101).colorBlocks;
			// The board is row-major, so row 4, column 2 is index 4 * 7 + 2 = 30, printed as
			// (2,4).
			Assert.Equal("touch: drag over 3 blocks of colour " + board[4 * 7 + 2] + " from (2,4)", output.Split('\n').First(l => l.StartsWith("touch: drag over")));

			// A page on each hook, in the order the new player passes them, then the scene scenario of the minion tab.
			Scenario.TUTORIAL_DATA hooks = master.tutorialData;
			var pages = new List<string>();
			// Only the first element of each hook array is used, as the start of that hook's chain
			// of pages.
			foreach (int[] hook in new[] { hooks.Main, hooks.AreaSelected, hooks.DungeonConfirm, hooks.GameStart, hooks.GameShownEnemyInfo,
				hooks.GameMyTurn, hooks.GameClear, hooks.GameGotChest, hooks.GameGotReward, hooks.GameGotExp,
				hooks.SceneScenarios.Single(s => s.SceneName == "ShimobeMenuScene").Scenario })
			{
				// Follows each page's Next until it reaches 0, taking the page's first message.
				// Single throws if an id is missing or repeated.
				for (int id = hook[0]; id != 0; id = master.scenarioDatas.Single(d => d.ScenarioId == id).Next)
				{
					pages.Add(master.scenarioDatas.Single(d => d.ScenarioId == id).Message[0]);
				}
			}
			const string read = "touch: Scenario.BalloonLMessage reads ";
			// The balloon must read exactly these pages, in this order, once the quotes are
			// trimmed.
			Assert.Equal(pages, output.Split('\n').Where(l => l.StartsWith(read)).Select(l => l.Substring(read.Length).Trim('"')));
			Assert.Contains("touch: GachaScene is live", output);
			JsonNode user = JsonNode.Parse(run.ServerState())["Users"].AsArray().Single(u => (string)u["UserName"] == "Taro");
			// FreeData is stored as a string, so it is parsed a second time to reach
			// clearedScenario.
			int[] cleared = JsonNode.Parse((string)user["FreeData"])["clearedScenario"].AsArray().Select(n => (int)n).ToArray();
			Assert.Contains(hooks.FirstClearTutorialId, cleared);
			Assert.Contains(hooks.FirstClearRailedTutorialId, cleared);
			Assert.Contains(hooks.SceneScenarios.Single(s => s.SceneName == "ShimobeMenuScene").Scenario[0], cleared);
			// The battle was fought by the first tutorial's team (dungeons 101-104 put it in the deck), whose results run clean.
			Assert.Contains("{\"id\":101001,\"exp\":85,", (string)user["FreeData"]);
		}
	}
}
