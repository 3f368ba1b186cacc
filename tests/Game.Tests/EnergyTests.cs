using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace Game.Tests
{
	[Collection("game statics")]
	public class EnergyTests
	{
		/// <summary>The settings and a player's free data as the client holds them, at a server time given.</summary>
		internal static void Setup(DateTime utcNow)
		{
			if (SystemSettings.Parameters == null)
			{
				SystemSettings.Initialize(File.ReadAllText(Path.Combine(DataDir(), "res_json_v2_systemSettings.json")));
			}
			UserFreeData.freeData = new UserFreeData.FreeData { energyKeys = new System.Collections.Generic.List<UserFreeData.ENERGY_KEY>() };
			APIBase.SetDiffTime(new DateTimeOffset(utcNow).ToUnixTimeMilliseconds());
		}

		internal static string DataDir()
		{
			var dir = new DirectoryInfo(AppContext.BaseDirectory);
			while (!Directory.Exists(Path.Combine(dir.FullName, "data")) || !Directory.Exists(Path.Combine(dir.FullName, "src")))
			{
				dir = dir.Parent;
			}
			return Path.Combine(dir.FullName, "data");
		}

		static JsonObject Player(GameRun run)
		{
			return (JsonObject)JsonNode.Parse(run.ServerState())["Users"].AsArray().First(u => (long)u["Uid"] == 100001);
		}

		[Fact]
		public void EnergyRegeneratesAndShopAdAndKeyAdRewardsAreSaved()
		{
			var run = new GameRun().AsDefaultPlayer();
			run.Play("tap Title.OnMain", "wait MainScene");	// the day's login bonuses
			// Energy 5 of 20 whose next point fell due 10 minutes ago: 10 min / 3 min (ENERGY_TIME_M_SEC) + 1 = 4 points.
			JsonNode state = JsonNode.Parse(run.ServerState());
			JsonNode player = state["Users"].AsArray().First(u => (long)u["Uid"] == 100001);
			player["Energy"] = 5;
			player["HealingTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - 600000;
			File.WriteAllText(Path.Combine(run.DataPath, "gameserver-state.json"), state.ToJsonString());

			string output = run.Play("tap Title.OnMain", "tap NewsScene.OnPressBack", "wait MainScene",
				"tap Header.OnPressEnergyShop", "wait EnergyShopScene",
				"tap EnergyShopUnit#3.OnPressButtonForMovie", "tap MessageReceiveDialog.OnPressCloseDialog",
				"tap EnergyShopUnit#2.OnPressButton", "tap QueryDialog.OnPressOK", "tap MessageReceiveDialog.OnPressCloseDialog",
				"tap Footer.SelectButton 1", "wait DungeonMenuScene",
				"tap DungeonMenuScene.OnPressMovieButton", "tap RecoverKeyByMovieDialog.OnPressRecoverDailyKey",
				"tap MessageReceiveDialog.OnPressCloseDialog");

			Assert.DoesNotContain("Exception", output);
			// The gem purchase and the key by ad are saved (the ad's energy rides with the next save).
			Assert.Equal(2, output.Split('\n').SkipWhile(l => !l.StartsWith("touch: tap Header.OnPressEnergyShop")).Count(l => l.Contains("/v1/user/save")));
			JsonObject saved = Player(run);
			Assert.Equal(5 + 4 + 10 + 50, (int)saved["Energy"]);	// regenerated, an ad's 10, 5 gems' 50
			Assert.Equal(0, (long)saved["HealingTime"]);	// over the maximum: no timer
			Assert.Equal(45, (int)saved["TotalGem"]);
			var keys = JsonNode.Parse((string)saved["FreeData"])["energyKeys"].AsArray();
			Assert.Equal(3 + 1, (int)keys.First(k => (int)k["keyType"] == 0)["energy"]);	// daily key: full 3, one by ad
			Assert.Equal(3, (int)keys.First(k => (int)k["keyType"] == 1)["energy"]);
			string prefs = File.ReadAllText(Path.Combine(run.DataPath, "_big_prefs.dat"));
			Assert.Contains("pro_lastRecoverDayDaily;" + DateTime.UtcNow.AddHours(9).ToString("yyyyMMdd"), prefs);
			Assert.DoesNotContain("pro_lastRecoverDayChallenge", prefs);
			Assert.Contains("pro_lastRecoverByMovieTime;", prefs);
		}

		// The home refresh refills every key to its maximum (ENERGY_KEY_DATAS: daily 3, tower 3, dungeon 5) once per
		// server day (JST); keys over the maximum (won by ads) stay as they are.
		[Theory]
		[InlineData(UserFreeData.EnergyKeyType.Daily, 0, "20261213", true, 3)]
		[InlineData(UserFreeData.EnergyKeyType.Daily, 1, "20261214", false, 1)]
		[InlineData(UserFreeData.EnergyKeyType.Daily, 4, "20261213", true, 4)]
		public void KeysRefillOncePerServerDay(UserFreeData.EnergyKeyType type, int energy, string lastDate, bool refilled, int after)
		{
			Setup(new DateTime(2026, 12, 14, 3, 0, 0, DateTimeKind.Utc));	// 12:00 JST on the 14th
			UserFreeData.ENERGY_KEY key = UserFreeData.GetEnergyKeyByType(type);
			key.energy = energy;
			key.lastDate = lastDate;
			Assert.Equal(refilled, UserFreeData.FullRecoverEnergyAllIfChangeDay());
			Assert.Equal(after, UserFreeData.GetEnergyByType(type));
			Assert.Equal("20261214", key.lastDate);
		}

		// A key by ad is added past the maximum; the day that it is recorded under (one a day per type) turns at
		// midnight JST, and each type keeps its own record.
		[Fact]
		public void AdKeysGoPastTheMaximumAndTheirDayTurnsAtServerMidnight()
		{
			Setup(new DateTime(2026, 12, 14, 14, 59, 0, DateTimeKind.Utc));
			UserFreeData.GetEnergyKeyByType(UserFreeData.EnergyKeyType.Tower).energy = 3;
			Assert.True(UserFreeData.AddEnergyByType(UserFreeData.EnergyKeyType.Tower, 1, false));
			Assert.Equal(4, UserFreeData.GetEnergyByType(UserFreeData.EnergyKeyType.Tower));
			Assert.False(UserFreeData.AddEnergyByType(UserFreeData.EnergyKeyType.Tower, 1, true));
			Assert.Equal("20261214", SGUtils.GetDateStringByServerTime());
			APIBase.SetDiffTime(new DateTimeOffset(2026, 12, 14, 15, 0, 0, TimeSpan.Zero).ToUnixTimeMilliseconds());
			Assert.Equal("20261215", SGUtils.GetDateStringByServerTime());
		}
	}
}
