using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	public class SystemTests
	{
		[Fact]
		public void UpdateAnswersBulkDownloadBackKeyRemindersRetryAndReviewRewardAreHandled()
		{
			var run = new GameRun { ServerConfig = "{\"versionCode\":1,\"downloadMode\":1}" };
			string first = run.Play(new[] { "tap Title.OnMain", "wait QueryDialog", "tap QueryDialog.OnPressCancel", "frames 60",
				"tap Title.OnPressNew", "tap QueryDialog.OnPressOK", "when ResourceLoader.IsShow", "frames 30", "tap ResourceLoader.OnPressCharacterLeft", "tap ResourceLoader.OnPressExitButton",
				"when InputCanvas.isShow", "type InputCanvas.inputField Taro", "tap InputCanvas.OnOK", "wait MainScene",
			}.Concat(GameRun.Tutorial).Append("tap Footer.SelectButton 0")
				.Concat(GameRun.Home.Skip(1).SelectMany(t => t == "tap NewsScene.OnPressBack" ? new[] { "frames 60", "back" } : new[] { t })).Concat(new[]
			{
				"frames 30", "back", "wait QueryDialog", "tap QueryDialog.OnPressCancel", "frames 30",
				"tap Footer.SelectButton 5", "wait MenuScene", "frames 60", "tap MenuScene.OnPressOption", "wait OptionScene", "frames 60",
				"tap OptionScene.OnPressPush", "back", "frames 60", "pause", "frames 30", "resume", "frames 30", "back", "frames 300",
			}).ToArray());
			Assert.Contains("user/signup", run.Requests());
			// The back key closes the news, which brings the rest of the home's refresh.
			Assert.EndsWith("/v1/gacha/list -> HTTP/1.1 200 OK", first.Substring(first.IndexOf("touch: back")).Split('\n')[1]);
			Assert.DoesNotContain("[Application.OpenURL]", first);
			Assert.Contains("\"resver\":[\"int\",\"1\"]", File.ReadAllText(Path.Combine(run.DataPath, "PlayerPrefs.json")));
			// the bulk download stored the index's files that it takes (no "_" in their address)
			Assert.True(File.Exists(Path.Combine(run.DataPath, "cache", "res_game_example_texture_1_download1_png")));
			string paused = first.Substring(first.IndexOf("touch: pause"));
			// Minutes after install (type 1, a new player): 1440 and 4320 from the notification table, less the time played.
			Assert.Matches(new Regex(@"local notification 300 in 86[0-3]\d\d s"), paused);
			Assert.Matches(new Regex(@"local notification 301 in 259[01]\d\d s"), paused);
			string resumed = paused.Substring(paused.IndexOf("touch: resume"));
			Assert.Contains("local notification 300 cancelled", resumed);
			Assert.Contains("v1/gacha/list", resumed.Substring(resumed.IndexOf("touch: back")));
			Assert.DoesNotContain("Exception", first);

			// The player had pressed the store review button before the app was last closed.
			string prefs = Path.Combine(run.DataPath, "PlayerPrefs.json");
			File.WriteAllText(prefs, File.ReadAllText(prefs).TrimEnd('}') + ",\"pro_reviewPresent\":[\"int\",\"1\"]}");
			run.ServerConfig = "{\"emptyReplyOnce\":\"message/list\"}";
			string second = run.Play("tap Title.OnMain", "wait MainScene", "wait QueryDialog", "tap QueryDialog.OnPressOK", "frames 300",
				"pause", "frames 30", "resume", "wait MessageReceiveDialog", "tap MessageReceiveDialog.OnPressCloseDialog", "frames 30",
				"back", "frames 60", "pause", "frames 30", "resume", "frames 300");
			string[] requests = run.Requests();
			Assert.Equal(new[] { "message/list", "message/list", "mission/save" }, requests.SkipWhile(r => r != "message/list").Take(3));
			// The first request after the resume is the review reward's save.
			string afterResume = second.Substring(second.IndexOf("touch: resume"));
			Assert.EndsWith("/v1/user/save -> HTTP/1.1 200 OK", afterResume.Split('\n').First(l => l.StartsWith("request: POST")));
			Assert.Contains("gem 55", second);
			Assert.Contains("\"pro_reviewPresent\":[\"int\",\"0\"]", File.ReadAllText(prefs));
			JsonNode user = JsonNode.Parse(run.ServerState())["Users"].AsArray().Single(u => u["UserName"].ToString() == "Taro");
			Assert.Equal(55, (int)user["TotalGem"]);

			run.ServerConfig = "{\"versionCode\":2}";
			string third = run.Play("tap Title.OnMain", "wait MessageReceiveDialog", "tap MessageReceiveDialog.OnPressCloseDialog", "frames 60", "wait MessageReceiveDialog");
			Assert.Contains("[Application.OpenURL]", third);
			Assert.Equal(new[] { "system/resolver" }, run.Requests());
			Assert.Equal(2, Regex.Matches(third, "touch: MessageReceiveDialog is live").Count);

			// gacha/list answers past the client's timeout: the retry dialog shows before that late reply, its retry re-sends;
			// message/list answers behaviorCode 2: the message, then back to the title.
			run.ServerConfig = "{\"stallOnce\":\"gacha/list\",\"errorOnce\":{\"path\":\"message/list\",\"errorCode\":10100,\"behaviorCode\":2,\"clientMessage\":\"メンテナンス中です。\"}}";
			string fourth = run.Play("tap Title.OnMain", "wait MainScene", "wait QueryDialog", "tap QueryDialog.OnPressOK",
				"wait MessageReceiveDialog", "tap MessageReceiveDialog.OnPressCloseDialog", "frames 60");
			Assert.Matches(new Regex(@"QueryDialog is live\nrequest: POST \S+/gacha/list -> HTTP/1.1 200 OK\ntouch: tap QueryDialog.OnPressOK\(\)\nrequest: POST \S+/gacha/list "), fourth);
			Assert.Equal("message/list", run.Requests().Last());
			Assert.Contains("scene: Title", fourth.Substring(fourth.IndexOf("tap MessageReceiveDialog")));
			Assert.DoesNotContain("Exception", fourth);
		}

		[Theory]
		[InlineData(93784500, 93784)]	// 1 d 2 h 3 min 4.5 s: days, hours, minutes and whole seconds
		public void ReminderDelaysAreWholeSecondsFromNow(long fromNowMs, int seconds)
		{
			// The scheduler's own conversion, on a Loader that the engine never started.
			var loader = (Loader)RuntimeHelpers.GetUninitializedObject(typeof(Loader));
			MethodInfo convert = typeof(Loader).GetMethod("GetSecondByTime", BindingFlags.NonPublic | BindingFlags.Instance);
			Assert.InRange((int)convert.Invoke(loader, new object[] { APIBase.GetEpochMills() + fromNowMs }), seconds - 1, seconds);
		}

		[Theory]
		[InlineData("http://res.game.example/texture/banner_1_3_0.png", 2)]
		[InlineData("http://res.game.example/voice/BGM22_1_0.wav", 0)]
		public void AnUpdatedResourceReplacesTheCachedFilesOfItsEarlierVersions(string url, int earlier)
		{
			string current = WWWUtils.UrlToFilename(url);
			var previous = WWWUtils.UrlToPrevFilenameList(url);
			Assert.EndsWith("res_game_example_" + url.Substring(url.IndexOf(".example/") + 9).Replace('/', '_').Replace('.', '_'), current);
			Assert.Equal(earlier, previous.Count(p => p.Length == current.Length));
			for (int version = 1; version <= earlier; version++)
			{
				Assert.Contains(current.Replace("_3_0_png", "_" + version + "_0_png"), previous);
			}
			Assert.DoesNotContain(current, previous);
		}

		[Fact]
		public void ACachedSoundLoadsAtOnceHoweverOftenItIsPlayed()
		{
			// BGM and voices go through WaitLoad on each play; a cached file takes no loading slot (16 at once).
			WWWUtils.Initialize();
			string url = "http://res.game.example/voice/BGM21_1_0.wav";
			File.WriteAllBytes(WWWUtils.UrlToFilename(url), new byte[] { 1 });
			for (int play = 1; play <= 20; play++)
			{
				Assert.False(WWWUtils.WaitLoad(url, WWWUtils.GetWaitId()).MoveNext(), "play " + play + " waits for a loading slot");
			}
		}
	}
}
