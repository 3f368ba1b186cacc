using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using Xunit;

namespace Game.Tests
{
	[Collection("game statics")]
	public class MenuTests
	{
		static JsonNode Player(JsonNode state)
		{
			return state["Users"].AsArray().First(u => (long)u["Uid"] == 100001);
		}

		static void Load()
		{
			EnergyTests.Setup(DateTime.UtcNow);
			OmikujiMaster.Initialize(File.ReadAllText(Path.Combine(EnergyTests.DataDir(), "res_json_v2_omikujiData.json")));
			UserRankMaster.Initialize(File.ReadAllText(Path.Combine(EnergyTests.DataDir(), "res_json_v2_userRankMaster.json")));
			UserFreeData.freeData.treasureBoxes = new System.Collections.Generic.List<UserFreeData.TREASURE_BOX>();
		}

		[Fact]
		public void ChestOptionsAndCacheClearThroughTheMenus()
		{
			var run = new GameRun().AsDefaultPlayer();
			run.Play("tap Title.OnMain", "wait MainScene");	// the day's login bonuses
			// The coin chest (60 x TREASURE_INTERVAL 60000 ms, 3 in stock) last filled 2 hours ago: all 3 are ready.
			JsonNode state = JsonNode.Parse(run.ServerState());
			JsonNode freeData = JsonNode.Parse((string)Player(state)["FreeData"]);
			freeData["treasureBoxes"] = new JsonArray(new JsonObject { ["type"] = 0, ["exp"] = 0,
				["healingTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - 7200000 });
			Player(state)["FreeData"] = freeData.ToJsonString();
			File.WriteAllText(Path.Combine(run.DataPath, "gameserver-state.json"), state.ToJsonString());

			string output = run.Play("tap Title.OnMain", "tap NewsScene.OnPressBack", "wait MainScene",
				"tap Footer.SelectButton 5", "wait MenuScene", "tap MenuScene.OnPressOption",
				"tap OptionScene.OnPressBgm", "tap OptionScene.OnPressPush", "tap OptionScene.OnPressBack",
				"tap Footer.SelectButton 0", "wait MainScene", "tap MainScene.OnPressOmikuji",
				"tap OmikujiScene.OnPressTreasureCoin", "tap GotItemDialog.OnPressClose", "tap OmikujiExpDialog.OnPressClose");
			Assert.DoesNotContain("Exception", output);
			JsonNode saved = Player(JsonNode.Parse(run.ServerState()));
			JsonNode box = JsonNode.Parse((string)saved["FreeData"])["treasureBoxes"][0];
			Assert.Equal(3, (int)box["exp"]);
			Assert.InRange((long)box["healingTime"] - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), 3500000, 3600000);
			// Three draws from the chest's level 1 table (exp 0 is level 1: 200, 600 or 2000 coins each).
			int[] values = { 200, 600, 2000 };
			Assert.Contains((int)saved["Coin"] - 3000, values.SelectMany(a => values.SelectMany(b => values.Select(c => a + b + c))));
			Assert.Equal(1, (int)JsonNode.Parse((string)saved["FreeData"])["pushFlag"]);	// sent with the chest's save

			// After a restart the options screen starts from the saved BGM off (a tap turns it on); the cache clear
			// goes back to the title.
			output = run.Play("tap Title.OnMain", "wait MainScene", "tap Footer.SelectButton 5", "wait MenuScene",
				"tap MenuScene.OnPressOption", "tap OptionScene.OnPressBgm", "tap OptionScene.OnPressBack",
				"tap MenuScene.OnPressOther", "tap OtherMenuScene.OnPressCacheClearButton", "tap QueryDialog.OnPressOK",
				"tap MessageReceiveDialog.OnPressCloseDialog", "wait Title");
			Assert.DoesNotContain("Exception", output);
			Assert.Contains("\"pro_bgm\":[\"int\",\"1\"]", File.ReadAllText(Path.Combine(run.DataPath, "PlayerPrefs.json")));
			Assert.Contains("scene: Title", output.Substring(output.IndexOf("tap QueryDialog.OnPressOK")));
			Assert.Contains("touch: Title is live", output);
			Assert.Empty(Directory.GetFiles(Path.Combine(run.DataPath, "cache")));
		}

		// A chest holds one more stock each time x TREASURE_INTERVAL after its due time, up to its stock; the badge
		// counts them and the stock time tells how long to the next (0 when full).
		[Theory]
		[InlineData(60000, 0, 60000)]
		[InlineData(-1, 1, 3600000 - 1)]
		[InlineData(-36000000, 3, 0)]
		public void ChestStockRefillsWithTime(long dueFromNow, int stock, long toNext)
		{
			Load();
			UserFreeData.freeData.treasureBoxes.Add(TreasureManager.InitTreasure(0, 0, APIBase.GetEpochMills() + dueFromNow));
			Assert.Equal(stock, TreasureManager.GetTreasureBadge());
			Assert.InRange(TreasureManager.GetTreasureStockTime(0), Math.Max(0, toNext - 1000), toNext);
		}

		// Only the chests open at the player's rank get a box, first due one chest time (minutes) from now.
		[Fact]
		public void NewBoxesOnlyForOpenChests()
		{
			Load();
			TreasureManager.AddTreasureBox();
			Assert.Single(UserFreeData.freeData.treasureBoxes);
			Assert.InRange(UserFreeData.freeData.treasureBoxes[0].healingTime - APIBase.GetEpochMills(), 3599000, 3600000);
		}

		// The draw picks each entry with its weight's share of the table; a zero weight is never picked.
		[Theory]
		[InlineData(new[] { 70, 25, 5 })]
		[InlineData(new[] { 0, 90, 10 })]
		public void ChestDrawFollowsTheWeights(int[] weights)
		{
			MethodInfo lottery = typeof(OmikujiScene).GetMethod("TreasureLottery", BindingFlags.NonPublic | BindingFlags.Instance);
			var scene = (OmikujiScene)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(OmikujiScene));
			UnityEngine.Random.InitState(7);
			var counts = new int[weights.Length];
			for (int i = 0; i < 20000; i++)
			{
				counts[(int)lottery.Invoke(scene, new object[] { weights })]++;
			}
			for (int i = 0; i < weights.Length; i++)
			{
				Assert.InRange(counts[i] / 20000.0, weights[i] / 100.0 - 0.015, weights[i] / 100.0 + 0.015);
			}
			Assert.All(Enumerable.Range(0, weights.Length).Where(i => weights[i] == 0), i => Assert.Equal(0, counts[i]));
		}
	}
}
