using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using Xunit;

namespace Game.Tests
{
	public class GachaTests
	{
		/// <summary>The gem gacha as a player draws it: the footer's gacha tab, a draw, the reveal, then a draw without gems;
		/// then the coin gacha's multi draw (its group's second button).</summary>
		public static readonly string[] DrawTaps =
		{
			"tap Title.OnMain", "wait MainScene", "frames 600", "tap DailyBonusDialog.OnPressClose",
			"tap Footer.SelectButton 3", "wait GachaUnit", "tap GachaUnit.OnPressTurnGacha 0",
			// The reveal's animation events (no animation clip exists) and the player's taps on it.
			"tap GachaEffect.OnEndStartAnimation", "tap GachaEffect.OnPressScene", "tap GachaEffect.OnPressSkipButton",
			"tap GachaEffect.OnPressScene", "tap GachaEffect.OnEndHideAnimation",
			"tap GachaUnit.OnPressTurnGacha 0", "wait ItemPurchaseConfirmDialog", "tap ItemPurchaseConfirmDialog.OnPressClose",
			"tap GachaUnit#1.OnPressTurnGacha 1", "tap GachaEffect.OnEndStartAnimation", "tap GachaEffect.OnPressScene",
			"tap GachaEffect.OnPressSkipButton", "tap GachaEffect.OnPressScene", "tap GachaEffect.OnEndHideAnimation", "frames 60",
		};

		[Fact]
		public void DrawAddsTheDrawnMinionAndSavesItADrawWithoutGemsIsRefusedAndAMultiDrawGivesItsCount()
		{
			var run = new GameRun().AsDefaultPlayer();
			string output = run.Play(DrawTaps);
			string[] requests = run.Requests().SkipWhile(r => r != "gacha/draw").ToArray();
			Assert.DoesNotContain("Exception", output);
			Assert.Equal(2, requests.Count(r => r == "gacha/draw"));
			Assert.Contains("user/save", requests);
			Assert.Contains("touch: ItemPurchaseConfirmDialog is live", output);

			JsonElement user = JsonDocument.Parse(run.ServerState()).RootElement.GetProperty("Users")[0];
			Assert.Equal(0, user.GetProperty("TotalGem").GetInt32());
			Assert.Equal(1, user.GetProperty("GachaDrawn").GetProperty("1").GetInt32());
			JsonElement box = JsonDocument.Parse(user.GetProperty("FreeData").GetString()).RootElement.GetProperty("shimobe");
			int[] ids = box.EnumerateArray().Select(s => s.GetProperty("id").GetInt32()).ToArray();
			Assert.Equal(8 + 1, ids.Length);	// the default player's eight and the drawn one
			Assert.Contains(ids[8], new[] { 2003, 2002, 2001, 1005, 1006, 3001 });
			// the multi draw: 3 of the coin gacha's minions (1001-1004, owned already: each raises a plus level) for 3000 coins
			Assert.Equal(1, user.GetProperty("GachaDrawn").GetProperty("5").GetInt32());
			Assert.Equal(0, user.GetProperty("Coin").GetInt32());
			Assert.Equal(3, box.EnumerateArray().Where(s => s.GetProperty("id").GetInt32() < 1005).Sum(s => s.GetProperty("plus").GetInt32()));
		}

		static void LoadMasters()
		{
			string data = Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "..", "data");
			SystemSettings.Initialize(File.ReadAllText(Path.Combine(data, "res_json_v2_systemSettings.json")));
			ShimobeMaster.Initialize(File.ReadAllText(Path.Combine(data, "res_json_v2_shimobeMaster.json")));
			ShimobeRankMasterData.Initialize(File.ReadAllText(Path.Combine(data, "res_json_v2_shimobeRankMaster.json")));
			UserFreeData.freeData = new UserFreeData.FreeData { shimobe = new UserFreeData.Shimobe[0] };
		}

		static ShimobeData.AddShimobeResult AddShimobe(MyStatus status, int id)
		{
			MethodInfo add = typeof(MyStatus).GetMethod("AddShimobe", BindingFlags.NonPublic | BindingFlags.Instance);
			return (ShimobeData.AddShimobeResult)add.Invoke(status, new object[] { id });
		}

		/// <summary>A drawn minion is new the first time, a duplicate raises its plus level, and past the rarity's
		/// plus cap it is reported as over (the draw then gives the conversion item instead).</summary>
		[Fact]
		public void DrawnMinionIsNewThenDuplicateRaisesPlusThenOverTheCap()
		{
			LoadMasters();
			var status = new MyStatus();
			ShimobeData.AddShimobeResult first = AddShimobe(status, 1001);
			Assert.True(first.isNew);
			Assert.Single(status.userShimobeData);

			ShimobeData.AddShimobeResult second = AddShimobe(status, 1001);
			Assert.False(second.isNew);
			Assert.Equal(second.beforePlus + 1, second.afterPlus);
			Assert.False(second.isPlusLevelOver);
			Assert.Single(status.userShimobeData);

			int cap = ShimobeRankMasterData.GetMaxPlus(ShimobeMaster.GetShimobeDataById(1002).rarity);
			var full = new ShimobeData();
			full.Init(1002, 0, cap, 0);
			status.userShimobeData.Add(full);
			ShimobeData.AddShimobeResult over = AddShimobe(status, 1002);
			Assert.True(over.isPlusLevelOver);
			Assert.Equal(cap, over.afterPlus);
		}
	}
}
