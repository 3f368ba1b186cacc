/*
 * Exercises the battle two ways: scripted play through GameRun, whose tap, wait, when, drag,
 * frames and back commands run the game before the test checks its console output, the order of
 * server requests, the server's state as JSON text and the saved _big_prefs.dat; and direct calls
 * into battle logic, from RandomManager reseeding and DungeonPlayDataManager's resume counters to
 * AttackData.CheckSkill, enemy attack patterns, resistance and reward sums. The direct tests write
 * the static data they read (DungeonPlayData.DungeonPlayDatas, RandomManager, MyStatus.status,
 * EnemyData.EnemyDatas, loaded settings) before calling, since these are shared across tests.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Game.Tests
{
	public class BattleTests
	{
		[Fact]
		public void ABattleIsWonByThePlayersMovesAndItsRewardsReachTheServer()
		{
			var run = new GameRun().AsDefaultPlayer();
			// Starts from DungeonTests.ToBattle and closes the enemy info balloon before any drag.
			var moves = new List<string>(DungeonTests.ToBattle) { "tap EnemyInfoBalloon.HideBalloon" };
			// Sixteen drag rounds are sent while the check below expects twelve logged drags, so
			// not every round has to land as a drag.
			moves.AddRange(Enumerable.Repeat(new[] { "drag 3", "frames 100" }, 16).SelectMany(m => m));	// the second wave's balloon is tapped away
			moves.Add("when ResultScreen.IsShow");
			// Take(12) keeps three of ThroughResults' six four-step rounds; the later result pages
			// are passed after the minion dialog below.
			moves.AddRange(ThroughResults.Take(12));
			// the first clear's minion, then a friend request to the supporter
			moves.AddRange(new[] { "wait ShimobeDetailDialog", "tap ShimobeDetailDialog.OnPressClose", "frames 100", "tap ResultScreen.ShowNextPage",
				"wait QueryDialog", "tap QueryDialog.OnPressOK", "wait MessageReceiveDialog", "tap MessageReceiveDialog.OnPressClose", "frames 300" });
			// the missions' normal tab: the dungeon's mission is cleared and its reward taken (its row: after the daily
			// tab's three and the first login's)
			moves.AddRange(new[] { "tap Footer.SelectButton 0", "wait MainScene", "tap MainScene.OnPressMission", "wait MissionScene", "frames 60",
				"tap TabItem#1.OnClickTab", "frames 60", "tap MissionUnit#4.OnPressReceivePrizeButton", "wait GotItemDialog", "tap GotItemDialog.OnPressClose" });
			string output = run.Play(moves.ToArray());
			string[] requests = run.Requests();
			// The ping must not be the first request, and the rewards' user/save must be the
			// request straight after it.
			int ping = System.Array.IndexOf(requests, "system/ping");
			Assert.True(ping > 0);
			Assert.Equal("user/save", requests[ping + 1]);
			// Counts the drags the game logged, one per line of output.
			Assert.Equal(12, output.Split('\n').Count(l => l.StartsWith("touch: drag over 3 blocks")));
			// The rewards are computed on the device and saved: coins, exp and the first clear.
			string state = run.ServerState();
			Assert.Contains("\"Coin\":3170,", state);
			Assert.Contains("\"Exp\":10,", state);
			Assert.Contains("clearedDungeon\\\":[[101,1]]", state);
			Assert.Contains("{\\\"id\\\":1005,", state);
			Assert.Contains("{\\\"id\\\":101001,\\\"exp\\\":85,", state);		// the minions' exp
			Assert.Contains("\"Friends\":[900003]", state);		// the last supporter of the list
			// friend/request, mission/save and user/save must come back to back in that order,
			// starting at the first friend/request.
			Assert.Equal(new[] { "friend/request", "mission/save", "user/save" }, requests.SkipWhile(r => r != "friend/request").Take(3));
			Assert.Contains("missionId\\\":1002,\\\"val\\\":1,\\\"clear\\\":true,\\\"gotReward\\\":true", state);
			// Once the results are through, no battle is left to resume (BigPrefs dungeonPlayData21 is emptied).
			string saved = System.IO.File.ReadAllText(System.IO.Path.Combine(run.DataPath, "_big_prefs.dat"));
			Assert.Contains("dungeonPlayData21", saved);
			Assert.DoesNotContain("IsGameClear", saved);
		}

		/// <summary>
		/// Gives count rounds of a three-block drag followed by 50 frames, so Drags(12) is 24
		/// commands.
		/// </summary>
		static string[] Drags(int count)
		{
			return Enumerable.Repeat(new[] { "drag 3", "frames 50" }, count).SelectMany(m => m).ToArray();
		}

		/// <summary>
		/// Six rounds of waiting, tapping the result screen and turning its page: 24 commands in
		/// all.
		/// </summary>
		static readonly string[] ThroughResults =
			Enumerable.Repeat(new[] { "frames 200", "tap ResultScreen.OnTapScreen", "frames 100", "tap ResultScreen.ShowNextPage" }, 6).SelectMany(m => m).ToArray();

		[Fact]
		public void AnEventBattleWonSimulatesAndSendsItsEventPointsAndSavesItsAccessory()
		{
			var run = new GameRun().AsDefaultPlayer();
			var taps = new List<string>(GameRun.Home)
			{
				"tap Footer.SelectButton 1", "wait DungeonMenuScene", "tap DungeonMenuScene.OnClickEvent",
				"wait DungeonMenuAreaSelectorScene", "tap AreaUnit.OnClickArea", "wait DungeonMenuDungeonSelectorEvent2Scene",
				"tap DungeonUnit#0.OnSelectDungeon", "wait SupporterScene", "tap SupporterUnit#1.OnPressSupporterUnit",
				"wait DungeonConfirmScene", "tap DungeonConfirmScene.OnClickGameStartButton",
			};
			taps.AddRange(Drags(24));	// two waves, the second a boss; what the battle no longer needs is left out
			taps.Add("when ResultScreen.IsShow");
			taps.AddRange(ThroughResults);
			string output = run.Play(taps.ToArray());
			Assert.DoesNotContain("Exception", output);
			Assert.Contains("custom gameclear {\"id\":\"100101\"}", output);
			string[] requests = run.Requests();
			// event/simulate must not be the first request, event/reward must follow it at once,
			// and a user/save must come somewhere after those two.
			int simulate = System.Array.IndexOf(requests, "event/simulate");
			Assert.True(simulate > 0);
			Assert.Equal("event/reward", requests[simulate + 1]);
			Assert.Contains("user/save", requests.Skip(simulate + 2));
			string state = run.ServerState();
			Assert.Contains("\"EventPoints\":{\"100001\":20}", state);
			// the first clear's accessory is saved on the way out
			Assert.Equal("accessory/save", requests[System.Array.LastIndexOf(requests, "event/ranking") + 1]);
			Assert.Contains("\\\"id\\\":5201,", state);
		}

		[Fact]
		public void ALostBattleOffersAPaidAndAnAdContinueThenEndsUncleared()
		{
			var run = new GameRun().AsDefaultPlayer();
			// Dungeons 101 and 102 cleared: 103 comes first, its boss hits hard enough to end the battle.
			run.ServerConfig = "{\"defaultUser\":{\"uuid\":\"00000000-0000-4000-8000-000000000001\",\"userId\":\"100000001\",\"userName\":\"テスト\","
				+ "\"freeData\":{\"clearedScenario\":[1000,1100,1001,1002,2101,2201,2302,2303,2304,2401,2402,2403,3001],\"clearedDungeon\":[[101,1],[102,1]]},\"shimobe\":[101001,101002,101003,101004]}}";
			// Keeps only ToBattle's steps before its "when Scenario.IsShow" line; that line and
			// all after it are dropped.
			var taps = new List<string>(DungeonTests.ToBattle.TakeWhile(t => t != "when Scenario.IsShow"));
			taps.AddRange(Drags(12));
			taps.AddRange(new[] { "wait GameRetryDialog", "tap GameRetryDialog.OnPressOK" });				// gems: full HP
			taps.AddRange(Drags(12));
			taps.AddRange(new[] { "wait GameRetryDialog", "tap GameRetryDialog.OnPressOKForMovie" });		// an ad: half HP
			taps.AddRange(Drags(12));
			taps.AddRange(new[] { "wait GameRetryDialog", "tap GameRetryDialog.OnPressCancel", "when ResultScreen.IsShow" });
			taps.AddRange(ThroughResults);
			string output = run.Play(taps.ToArray());
			Assert.DoesNotContain("Exception", output);
			// One gameover event per loss: the two continued ones and the final one.
			Assert.Equal(3, output.Split('\n').Count(l => l.Contains("custom gameover {\"id\":\"103\"}")));
			Assert.Contains("[Advertisement] shown", output);
			string state = run.ServerState();
			Assert.Contains("\"FreeGem\":45,", state);		// the continue's price
			// Losing leaves the cleared list as configured, adds 103 to playedDungeon, and counts
			// one loss even though three gameovers were logged.
			Assert.Contains("clearedDungeon\\\":[[101,1],[102,1]]", state);
			Assert.Contains("playedDungeon\\\":[103]", state);
			Assert.Contains("losecount\\\":1,", state);
			string saved = System.IO.File.ReadAllText(System.IO.Path.Combine(run.DataPath, "_big_prefs.dat"));
			// With no IsGameOver left in the saved prefs, the next start has no battle to offer;
			// compare the test below, where a battle stopped midway leaves it there.
			Assert.DoesNotContain("IsGameOver", saved);
		}

		[Fact]
		public void ThePauseDialogResumesShowsHelpAndGivesUpWithNoBattleLeftToResume()
		{
			var run = new GameRun().AsDefaultPlayer();
			// The two "back" steps each open GameOptionDialog, once to resume and once to give up,
			// which is why the check below counts two.
			var taps = new List<string>(DungeonTests.ToBattle)
			{
				"tap EnemyInfoBalloon.HideBalloon", "drag 3", "frames 100", "back", "wait GameOptionDialog",
				"tap GameOptionDialog.OnClickResume", "frames 30", "tap GameManager.ShowHelp", "wait PickupDialog",
				"tap PickupDialog.OnPressClose", "frames 30", "back", "wait GameOptionDialog",
				"tap GameOptionDialog.OnClickGiveupButton", "wait QueryDialog", "tap QueryDialog.OnPressOK", "frames 300",
			};
			string output = run.Play(taps.ToArray());
			Assert.DoesNotContain("Exception", output);
			Assert.Equal(2, output.Split('\n').Count(l => l.StartsWith("touch: GameOptionDialog is live")));
			// Only output after the give-up's OK is searched, so the user/save found must come
			// from giving up.
			string afterGiveup = output.Substring(output.IndexOf("tap QueryDialog.OnPressOK"));
			Assert.Contains("v1/user/save", afterGiveup);
			// Giving up clears no dungeon.
			Assert.Contains("clearedDungeon\\\":[]", run.ServerState());
			string saved = System.IO.File.ReadAllText(System.IO.Path.Combine(run.DataPath, "_big_prefs.dat"));
			Assert.DoesNotContain("IsGameOver", saved);
		}

		[Fact]
		public void ABattleLeftWhenTheAppStopsIsResumedAtTheNextStart()
		{
			var run = new GameRun().AsDefaultPlayer();
			// Play stops mid-battle here, and the saved prefs then hold IsGameOver.
			run.Play(new List<string>(DungeonTests.ToBattle) { "tap EnemyInfoBalloon.HideBalloon", "drag 3", "frames 100" }.ToArray());
			Assert.Contains("IsGameOver", System.IO.File.ReadAllText(System.IO.Path.Combine(run.DataPath, "_big_prefs.dat")));
			// The next start asks to go on with it; yes brings the board back on the player's turn.
			string output = run.Play("tap Title.OnMain", "wait MainScene", "wait QueryDialog", "tap QueryDialog.OnPressOK", "drag 3", "frames 100");
			Assert.DoesNotContain("Exception", output);
			// Only drags after the QueryDialog OK count, so the drag has to reach a live board in
			// the resumed battle.
			Assert.Contains("touch: drag over 3 blocks", output.Substring(output.IndexOf("tap QueryDialog.OnPressOK")));
		}

		[Fact]
		public void AResumedBattleDrawsTheSameRandomNumbersFromItsSavedSeedAndCounter()
		{
			// Seed 1234 from counter 0: six draws move the counter to 6, one per draw.
			RandomManager.InitializeSeedAndCounter(1234, 0);
			int[] first = Enumerable.Range(0, 6).Select(_ => RandomManager.Range(0, 100)).ToArray();
			Assert.Equal(6, RandomManager.Counter);

			// Saved after two draws, the resumed game goes on with the third.
			DungeonPlayData.DungeonPlayDatas = new DungeonPlayData.DUNGEON_PLAY_DATA { randomSeed = 1234, randomCounter = 2 };
			// true takes the seed and counter from the saved play data, so with counter 2 the next
			// four draws repeat first[2] to first[5].
			DungeonPlayDataManager.InitializeRandomManager(true);
			Assert.Equal(first.Skip(2).Take(4), Enumerable.Range(0, 4).Select(_ => RandomManager.Range(0, 100)));
			// false does not resume at counter 2: its first draw equals first[0], the opening draw
			// of seed 1234.
			DungeonPlayDataManager.InitializeRandomManager(false);
			Assert.Equal(first[0], RandomManager.Range(0, 100));
		}

		[Fact]
		public void TheResumeDataCountsCombosCrushedBlocksAndEnemiesShownOnce()
		{
			DungeonPlayData.DungeonPlayDatas = new DungeonPlayData.DUNGEON_PLAY_DATA { missionData = new DungeonPlayData.MISSION_DATA() };
			DungeonPlayDataManager.SetCombo(1);
			DungeonPlayDataManager.SetCombo(3);
			DungeonPlayDataManager.SetCombo(2);
			// maxCombo keeps the largest of 1, 3 and 2.
			Assert.Equal((3, 5), (DungeonPlayData.DungeonPlayDatas.missionData.maxCombo, DungeonPlayData.DungeonPlayDatas.missionData.totalCombo));

			// Each call adds a count at the index of a block type: type 2 gets 3 + 4 = 7, type 0
			// gets 1, and the untouched type 1 stays 0 in a list reaching index 2.
			DungeonPlayDataManager.CrushBlock(2, 3);
			DungeonPlayDataManager.CrushBlock(0, 1);
			DungeonPlayDataManager.CrushBlock(2, 4);
			Assert.Equal(new List<int> { 1, 0, 7 }, DungeonPlayData.DungeonPlayDatas.missionData.blockCrushCounts);

			Assert.False(DungeonPlayDataManager.GetIsShownByEnemyId(11));
			DungeonPlayDataManager.AddShownEnemyId(11);
			DungeonPlayDataManager.AddShownEnemyId(12);
			// The repeated 11 is not added again, and the ids keep the order they were first shown
			// in.
			DungeonPlayDataManager.AddShownEnemyId(11);
			Assert.Equal(new[] { 11, 12 }, DungeonPlayData.DungeonPlayDatas.shownEnemyId);
			Assert.True(DungeonPlayDataManager.GetIsShownByEnemyId(12));
		}

		[Theory]
		// A chain as the board hands it on (sorted, moved to the origin): its shape picks the skill, its length the level.
		[InlineData(new[] { 0, 1, 1, 0, 1, 1, 1, 2, 2, 1 }, AttackData.TYPE_METEO, 1)]				// a cross
		[InlineData(new[] { 0, 0, 0, 1, 1, 0, 1, 1 }, AttackData.TYPE_BIG_EXPLOSION, 1)]			// a square of four
		[InlineData(new[] { 0, 0, 0, 1, 0, 2, 1, 0, 1, 1, 1, 2 }, AttackData.TYPE_BIG_EXPLOSION, 2)]	// a rectangle of six
		[InlineData(new[] { 0, 0, 0, 1, 0, 2, 0, 3, 0, 4 }, AttackData.TYPE_LASOR_VER, 2)]			// a straight line of five
		[InlineData(new[] { 0, 3, 1, 2, 2, 1, 3, 0 }, AttackData.TYPE_LASOR_TIL, 1)]				// a diagonal of four
		[InlineData(new[] { 0, 0, 1, 0, 2, 0, 2, 1, 2, 2, 2, 3, 2, 4 }, AttackData.TYPE_DARK_EXPLOSION, 3)]	// any other shape of seven
		[InlineData(new[] { 0, 0, 0, 1, 0, 2 }, -1, 0)]													// three in a row: none
		public void AChainsShapeAndLengthPickTheSkillAndItsLevel(int[] yx, int skill, int level)
		{
			GameSettings.Initialize(File.ReadAllText(Path.Combine(AccessoryTests.Root(), "data", "res_json_v2_gameSettings.json")));
			// its last step tells the battle's start (GameManager) to go on
			typeof(GameManager).GetProperty("Instance").SetValue(null, System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(GameManager)));
			AttackData.InitializeSkillData();
			// Turns the flat y, x pairs into an n by 2 array, column 0 y and column 1 x: the
			// cross's ten numbers become rows (0,1), (1,0), (1,1), (1,2), (2,1).
			var chain = new int[yx.Length / 2, 2];
			for (int i = 0; i < chain.GetLength(0); i++)
			{
				chain[i, 0] = yx[2 * i];
				chain[i, 1] = yx[2 * i + 1];
			}
			AttackData.SKILL_DATA found = AttackData.CheckSkill(chain);
			// A null result is written as (-1, 0), so the three-in-a-row case can be compared like
			// the others.
			Assert.Equal((skill, level), found == null ? (-1, 0) : (found.SkillID, found.SkillLevel));
		}

		[Fact]
		public void AnEnemysAttackCyclesComeInTurnEachPickingAPatternByWeight()
		{
			System.Func<int, EnemyData.ENEMY_ATTACK_PATTERN> pattern = weight => new EnemyData.ENEMY_ATTACK_PATTERN { weight = weight };
			// never and firstOfNone both weigh 0; never sits beside a pattern of weight 1,
			// firstOfNone beside another of weight 0.
			EnemyData.ENEMY_ATTACK_PATTERN never = pattern(0), weighed = pattern(1), alone = pattern(3), firstOfNone = pattern(0);
			EnemyData.EnemyDatas = new[] { new EnemyData.ENEMY_DATA { enemyId = 7, enemyWaveData = new[] { new EnemyData.ENEMY_WAVE_DATA
			{
				attackptn = new[] { new[] { never, weighed }, new[] { alone }, new[] { firstOfNone, pattern(0) } },
			} } } };
			var enemy = new Wave.WAVE_ENEMY_DATA { enemyId = 7 };
			// A fixed seed keeps the weighted picks the same on every run.
			RandomManager.InitializeSeedAndCounter(5, 0);
			var expected = new[] { weighed, alone, firstOfNone };
			// Cycles 0 to 6 walk the three lists in turn, cycle % 3 picking one: weight 0 loses to
			// weight 1, a lone pattern is taken, and a list all of weight 0 gives its first.
			for (int cycle = 0; cycle < 7; cycle++)
			{
				Assert.Same(expected[cycle % 3], enemy.GetAttackPtnByAttackCycle(0, cycle));
			}
		}

		[Fact]
		public void AResistanceScalesTheDamageOfItsAttackTypeButLeavesAtLeastOne()
		{
			var resistance = new[] { new EnemyData.RESISTANCE_DATA { type = "fire", resist = 0.5f }, new EnemyData.RESISTANCE_DATA { type = "ice", resist = 0f } };
			// Resist 0.5 on 101 gives 50.5, cut to 50; resist 0 on 300 gives 0, raised to the
			// floor of 1; a type not listed, magic, keeps all 300.
			Assert.Equal(50, EnemyData.GetDamageByResistance(resistance, "fire", 101));
			Assert.Equal(1, EnemyData.GetDamageByResistance(resistance, "ice", 300));
			Assert.Equal(300, EnemyData.GetDamageByResistance(resistance, "magic", 300));
			// an enemy's strength multiplies its attack, the fraction dropped
			var enemy = new EnemyData.ENEMY_DATA { enemyWaveData = new[] { new EnemyData.ENEMY_WAVE_DATA { attack = 105 } } };
			// Wave 0's attack 105 times 1.5 is 157.5.
			Assert.Equal(157, EnemyData.GetAttackByStrong(enemy, 0, 1.5f));
		}

		[Fact]
		public void AClearsGemsAndEventPointsAddChestsOnlyAsBattleRewardsAndTheFirstRewardByClearCount()
		{
			SystemSettings.Initialize(File.ReadAllText(Path.Combine(AccessoryTests.Root(), "data", "res_json_v2_systemSettings.json")));
			// The selected dungeon gives 20 clear points, and its first reward is 5 of type 2, id
			// 2.
			MyStatus.status.DungeonManager.SetSelectedDungeonData(new DungeonData.DUNGEON_DATA
			{
				reward = new DungeonData.STAGEREWARD { clearPoint = 20 },
				firstReward = new DungeonData.FIRSTREWARD { type = 2, id = 2, value = 5 },
			});
			// Chests: type 2 counts as gems (3), type 6 as event points (4), and the type 1 chest
			// of 50 adds to neither sum below.
			var got = new GameManager.GOT_DATA { ClearPoint = 7, Chests = new List<EnemyData.ENEMY_CHEST>
			{
				new EnemyData.ENEMY_CHEST { type = 2, value = 3 }, new EnemyData.ENEMY_CHEST { type = 6, value = 4 }, new EnemyData.ENEMY_CHEST { type = 1, value = 50 },
			} };
			Assert.Equal(5 + 3, got.GetSumGem(true, true, 1));		// the dungeon's first reward and the gem chest
			// With both flags false, gems drop the chest's 3 but keep the first reward's 5, and
			// event points keep only ClearPoint 7, without the chest's 4 or the dungeon's 20.
			Assert.Equal(5, got.GetSumGem(false, false, 1));
			Assert.Equal(2 + 3, got.GetSumGem(true, true, 2));		// a second clear: the difficulty bonus's
			// A clear count of 0 adds no first reward, leaving only the chest's 3.
			Assert.Equal(3, got.GetSumGem(true, true, 0));
			Assert.Equal(7 + 4 + 20, got.GetSumEventPoint(true, true, 1));
			Assert.Equal(7, got.GetSumEventPoint(false, false, 1));
			// a first reward without an id gives none
			MyStatus.status.DungeonManager.GetSelectedDungeonData().firstReward = new DungeonData.FIRSTREWARD { type = 2, id = 0, value = 5 };
			Assert.Equal(3, got.GetSumGem(true, true, 1));
		}
	}
}
