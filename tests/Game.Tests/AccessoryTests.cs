using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using Xunit;

namespace Game.Tests
{
	public class AccessoryTests
	{
		internal static string Root()
		{
			string dir = AppContext.BaseDirectory;
			while (!File.Exists(Path.Combine(dir, "host", "taps-accessories.txt")))
			{
				dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
			}
			return dir;
		}

		/// <summary>The masters of the job as the game loads them from data/.</summary>
		static void LoadMasters()
		{
			Func<string, string> table = name => File.ReadAllText(Path.Combine(Root(), "data", "res_json_v2_" + name + ".json"));
			AccessoryMaster.Initialize(table("accessoryMaster"));
			AccessoryRankMasterData.Initialize(table("accessoryRankMaster"));
			ItemExchangeMaster.Initialize(table("itemExchangeMaster"));
			UserRankMaster.Initialize(table("userRankMaster"));
			SystemSettings.Initialize(table("systemSettings"));
		}

		[Fact]
		public void EquipReinforceExtendTheBoxExchangeShellsAndMedalsForAMinionAsAPlayerDoes()
		{
			var run = new GameRun().AsDefaultPlayer();
			string output = run.Play(File.ReadAllLines(Path.Combine(Root(), "host", "taps-accessories.txt")));
			string[] requests = run.Requests();
			Assert.DoesNotContain("Exception", output);
			Assert.Contains("touch: tap ItemPurchaseConfirmDialog.OnPressClose()", output);
			Assert.Contains("touch: ItemExchangeShimobeInfoScene is live", output);
			Assert.Contains("touch: ShimobeDetailScene is live", output);	// the minion got, on its detail screen
			Assert.DoesNotContain("(frame limit)", output);
			Assert.Equal(2, requests.Count(r => r == "accessory/save"));	// the reinforce, and the refused exchange of an accessory

			JsonElement user = JsonDocument.Parse(run.ServerState()).RootElement.GetProperty("Users").EnumerateArray()
				.First(u => u.GetProperty("Uid").GetInt32() == 100001);
			JsonElement free = JsonDocument.Parse(user.GetProperty("FreeData").GetString()).RootElement;
			string accessories = JsonDocument.Parse(user.GetProperty("AccessoryData").GetString()).RootElement.GetProperty("accessories").ToString();
			// Equipped: the first character's first slot holds the 5102 (instance 3).
			Assert.Equal("[[3],[],[],[]]", free.GetProperty("accessories").ToString());
			// Reinforced: the 5101 (instance 1) took the other 5101 (50 exp, one plus) for level 1 x 10 x 1 = 10 coins.
			Assert.Contains("{\"insId\":1,\"id\":5101,\"exp\":50,\"plus\":1,", accessories);
			Assert.DoesNotContain("\"insId\":2", accessories);
			Assert.Equal(2990, user.GetProperty("Coin").GetInt32());
			// The box took 5 slots for 10 gems.
			Assert.Equal(5, free.GetProperty("accessoryExtensionCount").GetInt32());
			Assert.Equal(40, user.GetProperty("FreeGem").GetInt32());
			// 5 of the 15 shells bought an energy potion; the accessory for 30 was refused with 10 left.
			Assert.Equal(10, user.GetProperty("EmptyShell").GetInt32());
			Assert.StartsWith("[[101,2],[201,3],[301,10],", user.GetProperty("Items").ToString());
			// 50 medals bought the minion 3001 (exchange 1), saved with the player's minions.
			Assert.Contains("[701,0]", user.GetProperty("Items").ToString());
			Assert.Contains(free.GetProperty("shimobe").EnumerateArray(), s => s.GetProperty("id").GetInt32() == 3001);
			Assert.Equal("[[5,1],[1,1]]", free.GetProperty("itemExchangeCount").ToString());
			Assert.DoesNotContain("5103", accessories);
		}

		static UserAccessoryData.UserAccessory Accessory(int id, long exp = 0, int plus = 0)
		{
			return new UserAccessoryData.UserAccessory(new UserAccessoryData.Accessory { id = id, exp = exp, plus = plus });
		}

		// An AccessoryUnit holding the accessory, as the screen's slots hold one (no engine object behind it).
		static AccessoryUnit Unit(UserAccessoryData.UserAccessory data)
		{
			var unit = (AccessoryUnit)RuntimeHelpers.GetUninitializedObject(typeof(AccessoryUnit));
			typeof(AccessoryUnit).GetField("MyAccessoryData", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(unit, data);
			return unit;
		}

		static int Call(AccessoryReinforceScene scene, string method)
		{
			return (int)typeof(AccessoryReinforceScene).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(scene, null);
		}

		[Theory]
		// same id: 50 exp and one plus, level 1 -> 2; 1 x rate 10 x 1 material
		[InlineData(5101, 0, new[] { 5101 }, 10, 50, 1, 2, 11)]
		// another id gives no plus; rarity 2 costs 20 a level and material: 1 x 20 x 2
		[InlineData(5102, 0, new[] { 5101, 5101 }, 40, 100, 0, 2, 33)]
		// level 10 is rarity 1's cap: 10 x 10 x 1; the plus lifts the cap to 11
		[InlineData(5101, 3700, new[] { 5101 }, 100, 3750, 1, 11, 20)]
		public void ReinforceAddsTheMaterialsExpAndSameIdPlusesForLevelTimesRateTimesMaterialsCoins(int baseId, long baseExp, int[] materials,
			int price, long exp, int plus, int level, int attack)
		{
			LoadMasters();
			var scene = (AccessoryReinforceScene)RuntimeHelpers.GetUninitializedObject(typeof(AccessoryReinforceScene));
			UserAccessoryData.UserAccessory baseAccessory = Accessory(baseId, baseExp);
			AccessoryUnit[] slots = materials.Select(id => Unit(Accessory(id))).Concat(new[] { Unit(null) }).ToArray();
			typeof(AccessoryReinforceScene).GetField("BaseAccessory", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(scene, Unit(baseAccessory));
			typeof(AccessoryReinforceScene).GetField("MaterialAccessories", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(scene, slots);

			Assert.Equal(price, Call(scene, "GetReinforcePrice"));
			Result preview = baseAccessory.AddExp(Call(scene, "GetSumReinforceExp"), Call(scene, "GetSumReinforcePlus"), true);
			Assert.Equal(baseExp, baseAccessory.exp);
			Assert.Equal(exp, preview.afterExp);
			Assert.Equal(level, preview.afterLevel);
			baseAccessory.AddExp(Call(scene, "GetSumReinforceExp"), Call(scene, "GetSumReinforcePlus"));
			Assert.Equal(new long[] { exp, plus, level, attack }, new long[] { baseAccessory.exp, baseAccessory.plus, baseAccessory.level, baseAccessory.attack });
		}

		[Fact]
		public void ASlotTakesAnAccessoryFromItsRankAndReleaseEmptiesIt()
		{
			LoadMasters();
			UserFreeData.freeData = new UserFreeData.FreeData { accessories = new List<List<long>>(), shimobe = new UserFreeData.Shimobe[0] };
			MyStatus.status.exp = 0;	// rank 1: the first slot only (CHARACTER_ACCESSORY_RANK 1, 10, 30)
			MyStatus.status.EquipAccessoryToCharacter(1, 0, 7L);
			MyStatus.status.EquipAccessoryToCharacter(1, 1, 8L);
			Assert.Equal(new[] { 7L }, UserFreeData.freeData.accessories[1]);
			Assert.Equal(1, MyStatus.status.GetIsEquipedByAccessoryInstanceId(7L));
			Assert.True(AccessoryMaster.GetIsEquiped(7L));
			Assert.False(AccessoryMaster.GetIsEquiped(8L));

			MyStatus.status.EquipAccessoryToCharacter(1, 0, -1L);
			Assert.Equal(-1, MyStatus.status.GetIsEquipedByAccessoryInstanceId(7L));
			Assert.False(AccessoryMaster.GetIsEquiped(7L));
		}

		[Fact]
		public void AnExchangeIsPricedInShellsAndHasALeftCount()
		{
			LoadMasters();
			UserFreeData.freeData = new UserFreeData.FreeData();
			Assert.Equal(Types.ITEMTYPE_EMPTYSHELL, ItemExchangeMaster.GetItemExchangeDataById(5).priceItemType);

			Assert.Equal(10, MyStatus.status.GetEnableItemExchangeCountById(5));
			MyStatus.status.AddItemExchangedCount(5, 1);
			MyStatus.status.AddItemExchangedCount(6, 2);
			MyStatus.status.AddItemExchangedCount(5, 3);
			Assert.Equal(6, MyStatus.status.GetEnableItemExchangeCountById(5));
			Assert.Equal(1, MyStatus.status.GetEnableItemExchangeCountById(6));
			MyStatus.status.AddItemExchangedCount(6, 5);
			Assert.Equal(0, MyStatus.status.GetEnableItemExchangeCountById(6));
		}
	}
}
