/*
 * Checks missions and event rankings. A shared tap script extends GameRun.Home with mission
 * collection and then an event's booster, ranking, ranked deck, ranking rewards and point rewards;
 * two whole runs play it, the second only as far as the ranking screen with 25 bot rankers set up.
 * The rule tests load masters from data/ through Master and check the mission rank thresholds,
 * saved mission parsing and the grouping of event rewards in the static UserMissionData,
 * MissionMaster and EventRewardData.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace Game.Tests
{
	public class MissionTests
	{
		/// <summary>
		/// Static and shared: the ranking test plays a prefix of this same list, cut at the ranking
		/// screen's wait.
		/// </summary>
		static readonly string[] Taps = GameRun.Home.Concat(new[]
		{
			// missions: the daily login mission, then on the special tab the login group's mission and the group itself, then rank 2's reward
			"tap MainScene.OnPressMission", "wait MissionScene",
			"tap MissionUnit.OnPressReceivePrizeButton", "wait GotItemDialog", "tap GotItemDialog.OnPressClose",
			"tap TabItem#2.OnClickTab", "frames 60", "tap MissionGroupUnit#1.OnPressDetailButton", "frames 60",
			"tap MissionUnit.OnPressReceivePrizeButton", "wait GotItemDialog", "tap GotItemDialog.OnPressClose",
			"tap CompMissionUnit.OnPressReceivePrizeButton", "wait GotItemDialog", "tap GotItemDialog.OnPressClose",
			"tap MissionScene.OnPressReceiveMissionRankRewardButton", "wait MissionRankRewardScene", "frames 60",
			"tap MissionRankRewardItemUnit.OnPressGotReward", "wait GotItemDialog", "tap GotItemDialog.OnPressClose",
			"tap MissionRankRewardItemUnit.OnPressGotReward", "frames 60",
			// the event: a ranking point booster, its ranking, a ranked deck, the ranking rewards and the point rewards
			"tap Footer.SelectButton 1", "wait DungeonMenuScene", "tap DungeonMenuScene.OnClickEvent",
			"wait DungeonMenuAreaSelectorScene", "tap AreaUnit.OnClickArea", "wait DungeonMenuDungeonSelectorEvent2Scene",
			"tap RPBoostButton#0.OnClickRPBoostButton", "wait QueryDialog", "tap QueryDialog.OnPressOK", "frames 60",
			"tap RankingEventUnit.OnClickShowRankingButton", "wait EventRankingScene",
			"tap EventRankingUnit.OnPressDeckButton", "wait DeckInfoDialog", "tap DeckInfoDialog.OnPressClose",
			"tap EventRankingUnit.OnTapLeaderShimobeIcon", "wait ShimobeDetailDialog", "read ShimobeDetailDialog.ShimobeName",
			"tap ShimobeDetailDialog.OnPressClose",
			"tap EventRankingScene.OnPressPresent", "wait RankingRewardScene", "frames 60",
			"tap RankingRewardScene.OnPressBack", "frames 120", "tap EventRankingScene.OnPressBack", "frames 120",
			"tap RankingEventUnit.OnClickEventPointRewardButton", "wait PointRewardScene",
		}).ToArray();

		[Fact]
		public void MissionsAreCollectedOnceRaiseTheMissionRankAndTheEventsRankingComesFromTheServer()
		{
			var run = new GameRun().AsDefaultPlayer();
			string output = run.Play(Taps);
			string[] requests = run.Requests();
			Assert.DoesNotContain("Exception", output);
			string[] afterMenu = requests.SkipWhile(r => r != "mission/status").ToArray();
			// the home's two (news read, pickup shown), four rewards (the second rank reward tap is refused) and the booster
			Assert.Equal(2 + 5, afterMenu.Count(r => r == "user/save"));
			int deck = Array.IndexOf(requests, "event/deck");
			// Skip(deck - 1) starts one call before event/deck, so the ranking request must come
			// just before the deck request, followed by medal and reward.
			Assert.Equal(new[] { "event/ranking", "event/deck", "user/medal", "event/reward" }, requests.Skip(deck - 1).Take(4));
			Assert.Contains("touch: PointRewardScene is live", output);
			// the ranker's leader, as the row draws it
			Assert.Matches("touch: ShimobeDetailDialog.ShimobeName reads \"[^\"]+\"", output);

			JsonNode user = JsonNode.Parse(run.ServerState())["Users"].AsArray().First(u => (long)u["Uid"] == 100001);
			// Starting coins and gems plus what the collected rewards gave; the sum must match
			// exactly, so a reward collected twice would show here.
			Assert.Equal(3000 + 500 + 1000, (int)user["Coin"]);
			Assert.Equal(50 + 5 + 5, (int)user["TotalGem"]);
			JsonNode missions = JsonNode.Parse((string)user["MissionData"]);
			// 25 exp is past rank 2's threshold of 20, and rank 2's reward is the only one
			// recorded as collected.
			Assert.Equal(25, (long)missions["exp"]);
			Assert.Equal(new[] { 2 }, missions["gotRewards"].AsArray().Select(r => (int)r));
			Assert.Contains(missions["missionDatas"].AsArray(), m => (int)m["missionId"] == 2001 && (bool)m["gotReward"]);
			Assert.Contains(missions["missionGroupDatas"].AsArray(), g => (int)g["groupId"] == 4 && (bool)g["gotReward"]);
			Assert.True((long)JsonNode.Parse((string)user["FreeData"])["rpBoostTimes"][0] > 0);
		}

		[Fact]
		public void TheEventRankingLoadsItsPagesUpToTheWholeRankingsCount()
		{
			// 25 rankers: the first page holds 20; rank 21 is on the second page and rank 41 past the ranking's end.
			var run = new GameRun().AsDefaultPlayer();
			// Bots with uids 900001 to 900025 score 1000 to 1024 points in event 100001, which
			// makes 25 rankers.
			run.ServerConfig = "{\"bots\":[" + string.Join(",", Enumerable.Range(0, 25).Select(i => "{\"uid\":" + (900001 + i)
				+ ",\"userName\":\"Bot" + i + "\",\"deck\":[{\"id\":1001}],\"eventPoints\":{\"100001\":" + (1000 + i) + "}}")) + "]}";
			// The index just past the wait makes Take play the script through the ranking screen's
			// wait and no further.
			int rank = Array.IndexOf(Taps, "wait EventRankingScene") + 1;
			string output = run.Play(Taps.Take(rank).Concat(new[]
			{
				"frames 30", "tap EventRankingScene.CallEventRankingAPI 20", "frames 30", "tap EventRankingScene.CallEventRankingAPI 40", "frames 30",
			}).ToArray());
			Assert.DoesNotContain("Exception", output);
			// after[0] is the page-20 tap itself. The next line must be a single ranking request,
			// then the page-40 tap makes no request because 41 is past 25 rankers, and the host
			// stops.
			string[] after = output.Substring(output.IndexOf("CallEventRankingAPI(20)")).Split('\n');
			Assert.Equal("request: POST https://api.game.example/v1/event/ranking -> HTTP/1.1 200 OK", after[1]);
			Assert.StartsWith("touch: tap EventRankingScene.CallEventRankingAPI(40)", after[2]);
			Assert.StartsWith("host: stopped", after[3]);
		}

		static void LoadMasters()
		{
			SystemSettings.Initialize(Master("systemSettings"));
			AccessoryRankMasterData.Initialize(Master("accessoryRankMaster"));
			MissionMaster.Initialize(Master("missionMaster"));
			MissionRankMaster.Initialize(Master("missionRankMaster"));
		}

		/// <summary>
		/// Walks up DirectoryInfo parents until one holds both data and src, and returns the
		/// master's JSON text; if none does, Parent becomes null and the loop throws.
		/// </summary>
		internal static string Master(string name)
		{
			var dir = new DirectoryInfo(AppContext.BaseDirectory);
			while (!Directory.Exists(Path.Combine(dir.FullName, "data")) || !Directory.Exists(Path.Combine(dir.FullName, "src")))
			{
				dir = dir.Parent;
			}
			return File.ReadAllText(Path.Combine(dir.FullName, "data", "res_json_v2_" + name + ".json"));
		}

		/// <summary>
		/// Thresholds come from missionRankMaster: 19 is still rank 1, exactly 20 is rank 2 and
		/// 3800 is the top rank, 20.
		/// </summary>
		[Theory]
		[InlineData(19, 1)]		// below a threshold
		[InlineData(20, 2)]		// at it
		[InlineData(3800, 20)]	// at the last: the top rank
		public void MissionRankRisesAtEachThreshold(long exp, int rank)
		{
			LoadMasters();
			Assert.Equal(rank, MissionRankMaster.GetMissionRankByExp(exp));
		}

		[Fact]
		public void SavedMissionsGiveTheRankChainsAndRewardsLeft()
		{
			LoadMasters();
			// As the server hands it back: the saved JSON inside a JSON string.
			string saved = "{\"missionDatas\":[{\"groupId\":1,\"subGroupId\":0,\"missionId\":1001,\"val\":1,\"clear\":true,\"gotReward\":true,\"lastDate\":\"\"}],"
				+ "\"missionGroupDatas\":[],\"exp\":25,\"gotRewards\":[],\"sumLoginDay\":1}";
			// Escaping each quote and adding outer quotes gives a JSON string literal, whose
			// content Initialize has to parse a second time.
			UserMissionData.Instance.Initialize("\"" + saved.Replace("\"", "\\\"") + "\"");

			Assert.Equal(2, UserMissionData.Level);
			Assert.Equal(1, UserMissionData.Instance.GetEnableAndNotYetGetRewardCount());
			Assert.True(UserMissionData.Instance.GetIsCleardAndGotRewardById(1, 1001));
			// 1004 follows 1001 (keyMissionId): the head is gone once collected, the next link shows.
			var shown = MissionMaster.GetFilteringMissionsForList(MissionMaster.GetMissionsByType(MissionMaster.MissionType.normal)).Select(m => m.id).ToArray();
			Assert.DoesNotContain(1001, shown);
			Assert.Contains(1004, shown);

			// A preview adds nothing; exp stops at the last rank's threshold.
			Assert.Equal(3, UserMissionData.Instance.AddExp(40, true).afterLevel);
			Assert.Equal(3800, UserMissionData.Instance.AddExp(100000, true).afterExp);
			// Both previews left the saved exp at 25, so the level is still 2.
			Assert.Equal(2, UserMissionData.Level);
		}

		[Fact]
		public void EventRewardsAreGroupedByRankRangeInRankOrder()
		{
			// The rewards come in unsorted, and two entries share the range 1 to 1.
			EventRewardData.Initialize("{\"EventRewardResponse\":{\"currentEventId\":\"100001\",\"rewards\":["
				+ "{\"fromRank\":11,\"toRank\":100,\"messageType\":1,\"itemId\":0,\"num\":5000},"
				+ "{\"fromRank\":1,\"toRank\":1,\"messageType\":2,\"itemId\":0,\"num\":100},"
				+ "{\"fromRank\":2,\"toRank\":10,\"messageType\":2,\"itemId\":0,\"num\":50},"
				+ "{\"fromRank\":1,\"toRank\":1,\"messageType\":3,\"itemId\":101,\"num\":1}]}}");

			// Groups come out ordered by fromRank: 1, 2, 11.
			Assert.Equal(new[] { 1, 2, 11 }, EventRewardData.GroupedRewards.Select(g => g[0].fromRank));
			// Rank 1's group keeps both of its entries in input order: 100 then 1.
			Assert.Equal(new[] { 100, 1 }, EventRewardData.GroupedRewards[0].Select(r => r.num));
			// The 11 to 100 range has a single entry.
			Assert.Single(EventRewardData.GroupedRewards[2]);
		}
	}
}
