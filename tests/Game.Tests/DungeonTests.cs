using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Game.Tests
{
	public class DungeonTests
	{
		/// <summary>From the main menu to the first normal dungeon with a supporter, up to the battle's start.</summary>
		public static readonly string[] ToBattle = GameRun.Home.Concat(new[]
		{
			"tap Footer.SelectButton 1", "wait DungeonMenuScene", "tap DungeonMenuScene.OnClickNormal",
			"wait DungeonMenuAreaSelectorScene", "tap AreaUnit#0.OnClickArea", "wait DungeonMenuDungeonSelectorScene",
			"tap DungeonUnit#0.OnSelectDungeon", "wait SupporterScene", "tap SupporterUnit#1.OnPressSupporterUnit",
			"wait DungeonConfirmScene", "tap DungeonConfirmScene.OnClickGameStartButton",
			"when Scenario.IsShow", "tap Scenario.OnClickStage", "tap Scenario.OnClickStage",
			"when EnemyInfoBalloon.IsShow",
		}).ToArray();

		[Fact]
		public void APlayerPicksADungeonAndASupporterAndTheBattleStarts()
		{
			var run = new GameRun().AsDefaultPlayer();
			string output = run.Play(ToBattle);
			string[] all = run.Requests();
			string[] requests = all.Skip(System.Array.LastIndexOf(all, "friend/list")).ToArray();	// the supporter list
			Assert.Equal(new[] { "friend/list", "friend/select", "user/save", "system/ping", "user/save" },
				requests.Where(r => r != "mission/save").Take(5));
			Assert.Contains("touch: EnemyInfoBalloon.IsShow is true", output);
			Assert.DoesNotContain("at Dungeon", output);
			string state = run.ServerState();
			Assert.Contains("\"FriendPoint\":5,", state);		// the supporter's friend points
			Assert.Contains("playedDungeon\\\":[101]", state);
		}

		[Fact]
		public void TheEntryCostIsPaidOnlyWhenEnoughIsHeld()
		{
			UserFreeData.freeData = new UserFreeData.FreeData { energyKeys = new List<UserFreeData.ENERGY_KEY>() };
			UserFreeData.GetEnergyKeyByType(UserFreeData.EnergyKeyType.Tower).energy = 2;
			Assert.True(SGUtils.GetIsEnoughPrice(Types.ITEMTYPE_TOWERDUNGEONENERGYKEY, 2));
			Assert.False(SGUtils.GetIsEnoughPrice(Types.ITEMTYPE_TOWERDUNGEONENERGYKEY, 3));
			Assert.False(SGUtils.GetIsEnoughPrice(Types.ITEMTYPE_DAILYDUNGEONENERGYKEY, 1));	// no daily key held
			Assert.True(SGUtils.GetIsEnoughPrice(Types.ITEMTYPE_DAILYDUNGEONENERGYKEY, 0));

			// A free dungeon is paid at once: nothing is spent and both completions of the start arrive.
			int saved = 0, effect = 0;
			Assert.True(MyStatus.status.ConsumeItem(Types.ITEMTYPE_ENERGY, 0, false, ok => saved += ok ? 1 : 0, 0, true, () => effect++));
			Assert.Equal((1, 1), (saved, effect));
		}
	}
}
