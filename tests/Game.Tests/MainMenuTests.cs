/*
 * Checks the home screen through whole play-throughs and its filtering rules through direct calls.
 * The first test plays a recorded tap script, checks the requests made after the product list, the
 * saved server state and the header line, then rewrites the saved state to stand for a later visit
 * and plays again. A last run covers a new player who leaves the name empty. The banner and news
 * tests set the static BannerData, NewsList and UserFreeData values directly and read back what
 * the game code derives from them.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	public class MainMenuTests
	{
		[Fact]
		public void HomeRefreshesBonusesNewsBannersAndNameAndANewDayBringsTheNextBonus()
		{
			var run = new GameRun().AsDefaultPlayer();
			string dir = AppContext.BaseDirectory;
			// Walks up from the test binary's folder until it finds host/taps-main-menu.txt; if no
			// parent holds it, GetDirectoryName ends in null and Path.Combine throws.
			while (!File.Exists(Path.Combine(dir, "host", "taps-main-menu.txt")))
			{
				// BaseDirectory ends with a separator, and without TrimEnd GetDirectoryName would
				// return the same folder, so the loop would never move up.
				dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
			}
			string output = run.Play(File.ReadAllLines(Path.Combine(dir, "host", "taps-main-menu.txt")));
			string[] requests = run.Requests();
			Assert.DoesNotContain("Exception", output);
			// SkipWhile drops every request before payment/android/products and Skip(1) drops that
			// call itself, so these are the nine calls right after it, in order.
			Assert.Equal(new[] { "system/info", "system/version", "event/info", "gacha/list", "user/dailybonus", "user/limitedbonus",
				"user/beginnerbonus", "event/schedule", "message/list" }, requests.SkipWhile(r => r != "payment/android/products").Skip(1).Take(9));
			Assert.Equal(1, requests.Count(r => r == "user/username/save"));	// the empty name makes no call
			Assert.Contains("[Application.OpenURL] http://res.game.example/help/event.html", output);
			// The player's FreeData is a JSON string nested inside the state JSON, so its keys
			// show up with escaped quotes (\") and the name check unescapes first.
			string state = run.ServerState();
			Assert.Contains("\"DailyDay\":1", state);
			Assert.Contains("\"UserName\":\"Hanako\"", Regex.Unescape(state));
			Assert.Contains("shownAutoPickup\\\":[3]", state);
			Assert.Contains("twitter\\\":true", state);
			// The bonuses went to the message box; received, they are the header's values: 3000 + 5000 + 1000 coins,
			// 50 + 50 + 10 gems and the follow reward's 100.
			Assert.Contains("\"Hanako\", rank 1, coin 9000, gem 210", output);
			Assert.Contains("\"Coin\":9000", state);

			// The next day, back after weeks away and placed in the last event: the sheets advance, the replay bonus is
			// given and the event's result is shown; news and the once-per-account pickup are not shown again.
			File.WriteAllText(Path.Combine(run.DataPath, "gameserver-state.json"),
				Regex.Replace(state, "\"(DailyNext|BeginnerNext|LimitedNext|LastAccess)\":\\d+", "\"$1\":0")
					.Replace("\"EventPoints\":{}", "\"EventPoints\":{\"100000\":500}"));
			// The state file was rewritten so the bonus sheets' next times and the last access are
			// 0, which makes every sheet due and the absence long, and so event 100000 holds 500
			// points. This play closes each bonus dialog in turn, then the message box and the
			// event result.
			string next = run.Play("tap Title.OnMain", "wait MainScene", "tap DailyBonusDialog.OnPressClose",
				"tap LimitedLoginBonusDialog.OnPressClose", "tap BeginnerBonusDialog.OnPressClose", "wait MessageReceiveDialog",
				"tap MessageReceiveDialog.OnPressCloseDialog", "wait RankingResultDialog", "tap RankingResultDialog.OnPressClose", "frames 200");
			Assert.DoesNotContain("Exception", next);
			Assert.Contains("user/replaybonus", run.Requests());
			Assert.DoesNotContain("NewsScene is live", next);
			Assert.DoesNotContain("PickupDialog", next);
			state = run.ServerState();
			// DailyDay moves from the first visit's 1 to 2.
			Assert.Contains("\"DailyDay\":2", state);
			Assert.Contains("\"LimitedPointer\":2", state);
			Assert.Contains("\"BeginnerPointer\":2", state);
			Assert.Contains("eventId\\\":\\\"100000\\\"", state);	// the last event's result, seen once
			Assert.Contains("\"title\":\"おかえりなさい\"", Regex.Unescape(state));

			// A new player who leaves the name empty is asked again; skipping saves the default name.
			var fresh = new GameRun();
			// A GameRun without AsDefaultPlayer starts a new player. The first type step enters no
			// text, so the input canvas comes back, and Cancel then saves the default name, which
			// makes exactly one username save.
			string named = fresh.Play("tap Title.OnMain", "tap Title.OnPressNew", "tap QueryDialog.OnPressOK", "when InputCanvas.isShow",
				"type InputCanvas.inputField", "tap InputCanvas.OnOK", "when InputCanvas.isShow", "tap InputCanvas.OnCancel", "wait MainScene");
			Assert.Equal(1, fresh.Requests().Count(r => r == "user/username/save"));
			Assert.Contains("\"名無しさん\", rank 1", named);
		}

		/// <summary>
		/// Defaults: shown on Android, no weekday limit (null) and no auto pickup (0).
		/// </summary>
		static BannerData.Banner Banner(int id, long start, long end, bool hidden = false, int[] week = null, int autopickup = 0)
		{
			return new BannerData.Banner { id = id, startDate = start, endDate = end, hideAtAndroid = hidden, weekLimits = week, autopickup = autopickup };
		}

		[Fact]
		public void BannersShowOnlyInTheirTimeOnAndroidOnTheirWeekdays()
		{
			// All times are epoch milliseconds; today is the server's DayOfWeek number, 0 for
			// Sunday to 6, which is why the week lists wrap with % 7.
			long now = APIBase.GetEpochMills();
			const long day = 86400000L;
			int today = (int)SGUtils.GetServerDateTime().DayOfWeek;
			BannerData.bannerList = new[]
			{
				Banner(1, now - day, now + day),
				Banner(2, now + day, now + 2 * day),
				Banner(3, now - 2 * day, now - day),
				Banner(4, now - day, now + day, hidden: true),
				Banner(5, now - day, now + day, week: new[] { (today + 1) % 7 }),
				Banner(6, now - day, now + day, week: new[] { (today + 3) % 7, today }, autopickup: 2),
			};
			BannerData.InitializeBannerList();
			// Banner 2 has not started, 3 has ended, 4 is hidden on Android and 5 runs only on
			// tomorrow's weekday. Banner 6 stays because today is in its list.
			Assert.Equal(new[] { 1, 6 }, BannerData.bannerDataList.Select(b => b.id));
			// Banner 6 is shown and has a nonzero autopickup.
			Assert.True(BannerData.PickUpShow);

			BannerData.bannerList = new[] { Banner(1, now - day, now + day), Banner(6, now + day, now + 2 * day, autopickup: 1) };
			BannerData.InitializeBannerList();
			// Banner 6 still has an autopickup but has not started, so it is filtered out and no
			// pickup is shown.
			Assert.False(BannerData.PickUpShow);
		}

		[Fact]
		public void TheNewestVisibleNewsIsNewUntilItsIdIsSaved()
		{
			long now = APIBase.GetEpochMills();
			UserFreeData.freeData = new UserFreeData.FreeData { newsId = 5, shownAutoPickup = new int[0] };
			NewsList.newsList = new[]
			{
				new NewsList.News { newsId = 9, startDate = now + 60000 },
				new NewsList.News { newsId = 8, startDate = now - 60000, hideAtAndroid = true },
				new NewsList.News { newsId = 7, startDate = 0 },
				new NewsList.News { newsId = 5, startDate = now - 60000 },
			};
			// Id 9 starts a minute from now, 8 is hidden on Android, and a start of 0 counts as
			// already started, so 7 is the highest shown id.
			Assert.Equal(7, NewsList.GetCurrentNewsId());
			Assert.Equal(new[] { 7, 5 }, NewsList.newsDataList.Select(n => n.newsId));
			Assert.True(NewsList.GetIsExistShowableNews);
			UserFreeData.freeData.newsId = 7;
			// Once the saved newsId equals the current id, nothing counts as new.
			Assert.False(MyStatus.status.GetIsExistNewNews());

			NewsList.newsList = new[] { new NewsList.News { newsId = 9, startDate = now + 60000 } };
			// With no started news the current id is 0.
			Assert.Equal(0, NewsList.GetCurrentNewsId());

			// An auto pickup once shown is kept once.
			Assert.True(MyStatus.status.AddShownAutoPickup(3));
			// A second add of the same id returns false and does not add a duplicate, as the
			// single-entry array below shows.
			Assert.False(MyStatus.status.AddShownAutoPickup(3));
			Assert.True(MyStatus.status.GetIsShownAutoPickup(3));
			Assert.False(MyStatus.status.GetIsShownAutoPickup(4));
			Assert.Equal(new[] { 3 }, UserFreeData.freeData.shownAutoPickup);
		}
	}
}
