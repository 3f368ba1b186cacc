/*
 * Checks minion management against the masters in data/. One run plays the menus through GameRun
 * and reads the saved server state; the rule tests work on MyStatus.status directly. The static
 * constructor finds the folder that holds both data and src and loads the system, minion, rank and
 * lock-item masters once for the class. Hold then replaces the player's minion and item lists, so
 * each rule test starts from its own holdings, and one test reaches the private AddShimobe through
 * reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using Xunit;

namespace Game.Tests
{
	/// <summary>Minion management: plus items, exp stones, limit break, evolution (dappi) and the deck as the player uses them, and the rules under them.</summary>
	public class MinionTests
	{
		[Fact]
		public void PlayerRaisesAMinionWithItemsARefusedLimitBreakSpendsNothingAndTheNewDeckIsSaved()
		{
			var run = new GameRun().AsDefaultPlayer();
			// The taps list every type, open the first minion, use one item on plus row 0 and two
			// on row 1, spend exp stones up to the maximum, break the limit once, and try again
			// until the purchase dialog opens and is closed. The run then evolves the minion and
			// lets the deck screen pick the deck.
			string output = run.Play(
				"tap Title.OnMain", "wait MainScene", "frames 600",
				"tap FooterButton.OnClickButton 2", "wait ShimobeMenuScene",
				"tap ShimobeMenuScene.OnClickShimobeListButton", "wait ShimobeListScene",
				"tap ShimobeListScene.OnClickSortButton", "wait ShimobeSortDialog",
				"tap ShimobeSortDialog.OnClickShowAllTypeButton 1", "tap ShimobeSortDialog.OnPressCloseDialog", "frames 60",
				"tap ShimobeUnit.OnPressButton", "wait ShimobeDetailScene",
				"tap ShimobeDetailScene.OnClickUsePlusButton", "wait UsePlusScene", "tap PlusUnit#0.OnPressPlusButton",
				"tap PlusUnit#1.OnPressPlusButton", "tap PlusUnit#1.OnPressPlusButton", "tap UsePlusScene.OnClickUseItemButton", "frames 200",
				"tap UsePlusScene.OnPressBack", "frames 30",
				"tap ShimobeDetailScene.OnClickOooButton", "wait MessageReceiveDialog", "tap MessageReceiveDialog.OnPressClose", "frames 30",
				"tap ShimobeDetailScene.OnClickUseExpStoneButton", "wait UseExpStoneScene",
				"tap UseExpStoneScene.OnPressMaxButton", "tap UseExpStoneScene.OnClickUseItemButton", "frames 200",
				"tap UseExpStoneScene.OnPressBack", "frames 30",
				"tap ShimobeDetailScene.OnClickUseLimitBreakButton", "wait UseLimitBreakDialog",
				"tap UseLimitBreakDialog.OnClickLimitBreakButton", "frames 200", "tap LimitBreakAnimationDialog.OnPressClose", "frames 30",
				"tap ShimobeDetailScene.OnClickUseLimitBreakButton", "wait UseLimitBreakDialog",
				"tap UseLimitBreakDialog.OnClickLimitBreakButton", "wait ItemPurchaseConfirmDialog",
				"tap ItemPurchaseConfirmDialog.OnPressClose", "frames 30",
				"tap ShimobeDetailScene.OnClickRebirthButton", "wait DappiInfoScene",
				"tap DappiInfoUnit.OnClickDappiButton", "wait QueryDialog", "tap QueryDialog.OnPressOK", "frames 300",
				"tap DappiAnimationDialog.OnPressClose", "frames 30", "tap DappiInfoScene.OnPressBack", "frames 30",
				"tap ShimobeDetailScene.OnPressBack", "frames 30", "tap ShimobeListScene.OnPressBack", "frames 30",
				"tap ShimobeMenuScene.OnClickShimobeDeckButton", "wait DeckScene",
				"tap DeckScene.OnClickOmakaseButton", "tap DeckScene.OnPressBack", "frames 100");

			Assert.DoesNotContain("Exception", output);
			Assert.Contains("touch: ItemPurchaseConfirmDialog is live", output);
			// Only requests from message/list onward count, which leaves out the home screen's own
			// calls; each menu action that changes the minion or items saves once.
			string[] afterMenu = run.Requests().SkipWhile(r => r != "message/list").ToArray();
			Assert.True(afterMenu.Count(r => r == "user/save") >= 6, string.Join(",", afterMenu));

			// The player row is the one with Uid 100001 in the saved Users array; its FreeData is
			// itself a JSON string and is parsed a second time.
			JsonObject user = JsonNode.Parse(run.ServerState())["Users"].AsArray().First(u => (int)u["Uid"] == 100001).AsObject();
			JsonNode free = JsonNode.Parse((string)user["FreeData"]);
			JsonObject minion = free["shimobe"].AsArray().First(s => (int)s["id"] == 1001).AsObject();
			Assert.Equal(1, (int)minion["plus"]);
			Assert.Equal(1, (int)minion["dappi"]);
			// Exp is 0 because evolution resets it after the exp stones were spent.
			Assert.Equal(0, (long)minion["exp"]);
			// One tap on PlusUnit#0 and two on PlusUnit#1 leave tasu at 1 and 2, with the third
			// slot untouched.
			Assert.Equal(new[] { 1, 2, 0 }, minion["tasu"].AsArray().Select(t => (int)t).ToArray());
			var items = user["Items"].AsArray().ToDictionary(i => (int)i[0], i => (int)i[1]);
			// Counting item 301 as 500 exp and 302 as 3000, at least 7980, the exp for level 20,
			// was spent from the 10 and 15 held.
			Assert.True(items[301] * 500 + items[302] * 3000 <= 10 * 500 + 15 * 3000 - 7980);
			Assert.Equal(0, items[314]);
			// The evolution took 4 of item 401 from the 10 held.
			Assert.Equal(10 - 4, items[401]);
			Assert.Equal(new[] { 2, 1, 3 }, new[] { items[311], items[312], items[313] });
			Assert.Equal(15 + 1, (int)user["EmptyShell"]);
			// the deck picked by strength: the evolved minion leads (it was 1001, 1002, 1003, 1004)
			Assert.Equal(new[] { 1001, 1003, 101003, 1004 }, free["deckArray"][0]["decks"].AsArray().Select(d => (int)d).ToArray());
		}

		// ---- rules (the masters of data/, the player's minions in MyStatus) ----

		static MinionTests()
		{
			// Same upward search as the home tests, but the stop is a folder that contains both
			// data and src.
			string dir = AppContext.BaseDirectory;
			while (!Directory.Exists(Path.Combine(dir, "data")) || !Directory.Exists(Path.Combine(dir, "src")))
			{
				dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
			}
			// Each master is read from data/res_json_v2_<name>.json.
			Func<string, string> master = name => File.ReadAllText(Path.Combine(dir, "data", "res_json_v2_" + name + ".json"));
			SystemSettings.Initialize(master("systemSettings"));
			ShimobeMaster.Initialize(master("shimobeMaster"));
			ShimobeRankMasterData.Initialize(master("shimobeRankMaster"));
			DappiLockItemMaster.Initialize(master("dappiLockItemMaster"));
		}

		/// <summary>The player holds this minion (and only it) and these items.</summary>
		static ShimobeData Hold(int id, long exp, int plus, int dappi, params int[] items)
		{
			var data = new ShimobeData();
			// Starts with all three tasu values at zero.
			data.Init(id, exp, plus, dappi, new int[3]);
			// Clearing first leaves this minion as the only one held.
			MyStatus.status.userShimobeData.Clear();
			MyStatus.status.userShimobeData.Add(data);
			MyStatus.status.itemDataList.Clear();
			// Items come as id and count pairs; the i + 1 bound leaves out a trailing odd value.
			for (int i = 0; i + 1 < items.Length; i += 2)
			{
				MyStatus.status.itemDataList.Add(new MyStatus.ItemData { id = items[i], num = items[i + 1] });
			}
			return data;
		}

		/// <summary>
		/// 3500 + 500 = 4000 stays below 7980, so the level is 15 and not the maximum. 0 + 100000
		/// is cut to 7980, which gives level 20 and the maximum.
		/// </summary>
		[Theory]
		// rarity 2 before evolution: the exp table is the rarity's own times 0.6 (0, 24, 75 ... 7980 at level 20), capped at level 20
		[InlineData(3500, 500, 15, 4000, false)]
		[InlineData(0, 100000, 20, 7980, true)]
		public void ExpStonesRaiseTheLevelUpToTheCap(long exp, int add, int level, long afterExp, bool max)
		{
			ShimobeData data = Hold(1001, exp, 0, 0);
			// With true the call is only a preview: it reports the level it would reach and leaves
			// exp as it was.
			Result preview = data.AddExp(add, true);
			Assert.Equal(exp, (long)data.exp);
			Assert.Equal(level, preview.afterLevel);

			Result result = data.AddExp(add, false);
			Assert.Equal(level, result.afterLevel);
			Assert.Equal(level, data.Level);
			Assert.Equal(afterExp, (long)data.exp);
			Assert.Equal(max, result.isMaxLevel);
			Assert.Equal(max, data.IsMaxLevel);
		}

		/// <summary>
		/// 98 + 5 life stops at 99 and the preview sets the life flag; at 99 another point still
		/// gives 99, and attack has no such stop below 99 here.
		/// </summary>
		[Theory]
		// tasu (life, attack) before, the items' gains, tasu after: each stops at MAX_TASU (99); attack is worth 5 a point
		[InlineData(0, 0, 1, 2, 1, 2, false)]
		[InlineData(98, 10, 5, 0, 99, 10, true)]
		[InlineData(99, 0, 1, 1, 99, 1, true)]
		public void PlusItemsRaiseTasuUpToTheMaximum(int life, int attack, int addLife, int addAttack, int afterLife, int afterAttack, bool lifeMax)
		{
			ShimobeData data = Hold(1001, 0, 0, 1);
			data.Tasu = new[] { life, attack, 0 };
			Result preview = data.AddPlus(addLife, addAttack, 0, true);
			Assert.Equal(life, data.LifePlus);
			Assert.Equal(lifeMax, preview.isMaxLifePlus);

			data.AddPlus(addLife, addAttack, 0, false);
			Assert.Equal(new[] { afterLife, afterAttack, 0 }, data.Tasu);
			// Dappi 1 means no 0.8 factor at level 1, so the base is 120 attack and 400 life, plus
			// 5 and 10 for each tasu point.
			Assert.Equal(120 + afterAttack * 5, data.Attack);
			Assert.Equal(400 + afterLife * 10, data.Life);
		}

		[Fact]
		public void LimitBreakAddsAPlusThatRaisesTheLevelCapUntilTheRaritysMaximum()
		{
			// AddShimobe is non-public and is called by reflection: receiving a minion the player
			// already holds adds a plus instead of a new entry.
			MethodInfo addShimobe = typeof(MyStatus).GetMethod("AddShimobe", BindingFlags.NonPublic | BindingFlags.Instance);
			ShimobeData data = Hold(1001, 100000, 0, 0);
			// 100000 exp, but with plus 0 the true cap is level 20.
			Assert.Equal(20, data.TrueMaxLevel);

			var result = (ShimobeData.AddShimobeResult)addShimobe.Invoke(MyStatus.status, new object[] { 1001 });
			Assert.Equal(1, data.Plus);
			// The plus raises TrueMaxLevel to 21 while MaxLevel still reads 20.
			Assert.Equal(21, data.TrueMaxLevel);
			Assert.False(result.isNew);
			Assert.False(result.isPlusLevelOver);
			Assert.Equal(20, data.MaxLevel);

			data.SetPlus(ShimobeRankMasterData.GetMaxPlus(data.Rarity));
			Assert.True(data.IsMaxPlus);
			result = (ShimobeData.AddShimobeResult)addShimobe.Invoke(MyStatus.status, new object[] { 1001 });
			// At the rarity's maximum plus, 20 here, another copy sets isPlusLevelOver and leaves
			// the plus at 20, and TrueMaxLevel is 30.
			Assert.True(result.isPlusLevelOver);
			Assert.Equal(20, data.Plus);
			Assert.Equal(20 + 10, data.TrueMaxLevel);

			var capped = new ShimobeData();
			capped.Init(1001, 0, 99, 0, null);
			// Init brings a plus of 99 down to the rarity's maximum of 20; tasu null is accepted.
			Assert.Equal(20, capped.Plus);
		}

		[Fact]
		public void EvolutionNeedsTheMaxLevelAndTheLockItemsThenResetsExpAndRaisesTheCap()
		{
			// 7979 is one short of the level-20 exp, so the level error comes first even with the
			// 4 lock items held.
			ShimobeData data = Hold(1001, 7979, 0, 0, 401, 4);
			Assert.Equal(ShimobeData.DappiStatus.Error_Level, data.CheckDappi(-1, true));

			data = Hold(1001, 7980, 0, 0, 401, 3);
			// Passing false skips the item check, so 3 of item 401 passes; with the check the lock
			// item's 4 are required and 3 fail.
			Assert.Equal(ShimobeData.DappiStatus.Success, data.CheckDappi(-1, false));
			Assert.Equal(ShimobeData.DappiStatus.Error_Item, data.CheckDappi(-1, true));

			data = Hold(1001, 7980, 0, 0, 401, 4);
			var lockItem = DappiLockItemMaster.GetDappiLockItems(1001, 0).Single();
			Assert.Equal(401, lockItem.Id);
			Assert.Equal(4, lockItem.Value);
			Assert.Equal(ShimobeData.DappiStatus.Success, data.CheckDappi(-1, true));

			// The evolution resets exp to 0 and level to 1 and raises the cap to 30. A second
			// check gives Error_Already because this minion has only one evolution.
			data.AddDappiCount();
			Assert.Equal(1, data.DappiCount);
			Assert.Equal(0, (long)data.exp);
			Assert.Equal(1, data.Level);
			Assert.Equal(30, data.MaxLevel);
			Assert.True(data.IsDappiMax);
			Assert.Equal(ShimobeData.DappiStatus.Error_Already, data.CheckDappi(0, true));
		}

		/// <summary>
		/// Level 20 before evolution: (120 + 6 x 19) x 0.8 = 187.2 gives 187, (400 + 20 x 19) x 0.8
		/// = 624 and (40 + 2 x 19) x 0.8 = 62.4 gives 62. After evolution level 30 gives 294, 980
		/// and 98; a plus adds level 31. Tasu 1, 2, 3 add 10, 10 and 9.
		/// </summary>
		[Theory]
		// 1001: attack 120 +6, life 400 +20, healing 40 +2 a level; before its one evolution x0.8; tasu (life, attack, healing) x10, x5, x3
		[InlineData(7980, 0, 0, 0, 20, 187, 624, 62)]
		[InlineData(100000, 0, 1, 0, 30, 294, 980, 98)]
		[InlineData(100000, 1, 1, 0, 31, 300, 1000, 100)]
		[InlineData(0, 0, 1, 1, 1, 130, 410, 49)]
		public void StatsComeFromTheMastersByLevelEvolutionAndTasu(long exp, int plus, int dappi, int tasu, int level, int attack, int life, int healing)
		{
			var data = new ShimobeData();
			data.Init(1001, exp, plus, dappi, tasu == 0 ? new int[3] : new[] { 1, 2, 3 });
			Assert.Equal(level, data.Level);
			Assert.Equal(attack, data.Attack);
			Assert.Equal(life, data.Life);
			Assert.Equal(healing, data.Healing);
		}

		[Fact]
		public void AMissingOrShortItemIsRefusedAndNothingIsSpent()
		{
			Hold(1001, 0, 0, 0, 301, 2);
			// Item 302 is not held and 3 is more than the 2 held of 301; both calls return false
			// and leave the count at 2.
			Assert.False(MyStatus.status.UseItem(302, 1));
			Assert.False(MyStatus.status.UseItem(301, 3));
			Assert.Equal(2, MyStatus.status.GetHaveItemCount(301));
			Assert.True(MyStatus.status.UseItem(301, 2));
			Assert.Equal(0, MyStatus.status.GetHaveItemCount(301));
		}

		[Fact]
		public void TheSavedFreeDataHoldsTheMinionsAndTheDeckOrder()
		{
			// Level 20 exp with plus 1, then evolved, so the saved exp is 0 and the saved dappi 1.
			ShimobeData first = Hold(1001, 7980, 1, 0);
			first.AddDappiCount();
			var second = new ShimobeData();
			second.Init(1002, 450, 0, 0, new int[] { 0, 4, 0 });
			MyStatus.status.userShimobeData.Add(second);
			// A fresh FreeData leaves no earlier minions or decks in the output of UpdateFreeData.
			UserFreeData.freeData = new UserFreeData.FreeData();
			var deck = new MyStatus.DeckData { name = "デッキ1", shimobeList = new List<ShimobeData> { second, first, null } };
			MyStatus.status.deckDataList.Clear();
			MyStatus.status.deckDataList.Add(deck);

			MyStatus.status.UpdateFreeData();
			UserFreeData.Shimobe saved = UserFreeData.freeData.shimobe.Single(s => s.id == 1001);
			Assert.Equal(new long[] { 0, 1, 1 }, new long[] { saved.exp, saved.plus, saved.dappi });
			Assert.Equal(new[] { 0, 4, 0 }, UserFreeData.freeData.shimobe.Single(s => s.id == 1002).tasu);
			// The deck keeps its slot order, and the null slot is written as 0.
			Assert.Equal(new[] { 1002, 1001, 0 }, UserFreeData.freeData.deckArray[0].decks);
			// MyStatus.status is static, and clearing keeps this deck out of later tests.
			MyStatus.status.deckDataList.Clear();
		}
	}
}
