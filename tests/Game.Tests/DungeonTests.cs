using System.Collections.Generic;
using System.IO;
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
			"tap DungeonUnit#0.OnSelectDungeon", "wait SupporterScene", "tap SupporterUnit#3.OnPressSupporterUnit",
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
		public void APaidDungeonStopsAPlayerWithTooLittleEnergyAndSpendsTheEnergyOtherwise()
		{
			// The default player with the first dungeon cleared and 2 energy: the second (3 energy) comes first in the list.
			var run = new GameRun().AsDefaultPlayer();
			run.ServerConfig = "{\"defaultUser\":{\"uuid\":\"00000000-0000-4000-8000-000000000001\",\"userId\":\"100000001\",\"userName\":\"テスト\","
				+ "\"freeData\":{\"clearedScenario\":[1000,1100,1001,1002,2101,2201,2302,2303,2304,2401,2402,2403,3001],\"clearedDungeon\":[[101,1]]}},"
				+ "\"newUser\":{\"energy\":2,\"shimobe\":[1001,1002,1003,1004],\"deckName\":\"デッキ1\"}}";
			string[] toStart = ToBattle.Take(System.Array.IndexOf(ToBattle, "when Scenario.IsShow")).ToArray();
			string output = run.Play(toStart.Append("wait ItemPurchaseConfirmDialog").ToArray());
			Assert.Contains("ItemPurchaseConfirmDialog is live", output);		// the energy purchase is offered
			Assert.DoesNotContain("custom dungeon", output);
			Assert.Contains("\"FriendPoint\":0,", run.ServerState());
			Assert.Contains("\"Energy\":2,", run.ServerState());

			// With 20 energy the start goes on: 3 are spent and saved.
			File.WriteAllText(Path.Combine(run.DataPath, "gameserver-state.json"), run.ServerState().Replace("\"Energy\":2,", "\"Energy\":20,"));
			output = run.Play(new[] { "tap Title.OnMain", "wait MainScene" }.Concat(toStart.Skip(GameRun.Home.Length))
				.Append("when EnemyInfoBalloon.IsShow").ToArray());	// the same day: no bonuses, news or pickup
			Assert.Contains("custom dungeon {\"id\":\"102_0\"}", output);
			Assert.DoesNotContain("Exception", output);
			Assert.Contains("\"Energy\":17,", run.ServerState());
		}

		[Fact]
		public void TheTowerOpensFromRankFiveAndItsFloorTakesATowerKey()
		{
			var run = new GameRun().AsDefaultPlayer();
			string[] toTower = { "tap Footer.SelectButton 1", "wait DungeonMenuScene", "tap DungeonMenuScene.OnClickTower" };
			string output = run.Play(GameRun.Home.Concat(toTower).Append("wait MessageReceiveDialog").ToArray());
			Assert.Contains("MessageReceiveDialog is live", output);		// rank 1: locked
			Assert.DoesNotContain("DungeonMenuChallengeScene", output);

			// 230 exp make rank 5 (the user rank master).
			File.WriteAllText(Path.Combine(run.DataPath, "gameserver-state.json"), run.ServerState().Replace("\"Exp\":0,", "\"Exp\":230,"));
			output = run.Play(new[] { "tap Title.OnMain", "wait MainScene" }.Concat(toTower).Concat(new[] { "wait DungeonMenuChallengeScene",
				"tap DungeonMenuChallengeScene.OnPressTower 0", "wait DungeonMenuChallengeDungeonSelectorScene",
				"tap ChallengeUnit#0.OnSelectDungeon", "frames 30",	// a row above the top floor: no floor, the list stays usable
				"tap ChallengeUnit#7.OnSelectDungeon", "tap ChallengeInfoUnit.OnPressEnter", "wait DungeonConfirmScene",	// floor 1 (the list runs top-down)
				"tap DungeonConfirmScene.OnClickGameStartButton", "when EnemyInfoBalloon.IsShow" }).ToArray());
			Assert.DoesNotContain("Exception", output);
			Assert.Contains("rank 5,", output);
			Assert.Contains("challenge/users", run.Requests());
			Assert.Contains("custom dungeon {\"id\":\"300201_0\"}", output);
			Assert.Contains("{\\\"keyType\\\":1,\\\"energy\\\":2,", run.ServerState());	// one of the 3 tower keys spent
		}

		[Fact]
		public void AFreeDungeonsEntryIsPaidAtOnce()
		{
			// Nothing is spent and both completions of the start arrive.
			int saved = 0, effect = 0;
			Assert.True(MyStatus.status.ConsumeItem(Types.ITEMTYPE_ENERGY, 0, false, ok => saved += ok ? 1 : 0, 0, true, () => effect++));
			Assert.Equal((1, 1), (saved, effect));
		}
	}
}
