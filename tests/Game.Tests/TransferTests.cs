/*
 * Checks that an account moves to a new device and that cleared scenarios are recorded correctly.
 * The first test plays a new player through the tutorial and a scenario, taps the Facebook login,
 * asks for a transfer code and reads the ID and code from the dialog. It then copies the server
 * state into a second run, so a fresh device with no saved prefs claims the account, first with a
 * wrong code and then with the right one. The theory resets the static free data and checks how
 * cleared scenario IDs are stored and queried.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace Game.Tests
{
	public class TransferTests
	{
		[Fact]
		public void NewPlayerClearsTheFirstScenarioIssuesACodeAndTheAccountMovesToAFreshDevice()
		{
			var first = new GameRun();
			string output = first.Play(GameRun.NewPlayer.Concat(GameRun.Tutorial).Concat(new[] { "tap Footer.SelectButton 2", "wait ShimobeMenuScene" })
				.Concat(GameRun.ScenarioPage).Concat(new[]
			{
				"tap Footer.SelectButton 5", "wait MenuScene", "tap MenuScene.OnPressFacebook", "wait LoginFacebookDialog",
				"tap LoginFacebookDialog.OnLogin", "frames 60",
				"tap MenuScene.OnPressChangePhone", "tap LongTextQueryDialog.OnPressOK", "wait MessageReceiveDialog",
				"read MessageReceiveDialog.messageText", "tap MessageReceiveDialog.OnPressCloseDialog",
			}).ToArray());
			string[] requests = first.Requests();
			// Some user/save must come after the name is saved.
			Assert.Contains("user/save", requests.SkipWhile(r => r != "user/username/save"));
			Assert.Contains("touch: ShimobeMenuScene is live", output);
			Assert.DoesNotContain("friend/verify", requests);
			Assert.Contains("device/code", requests);
			Assert.DoesNotContain("Exception", output);
			// Login lines read "host: logged in as uid N …", so word 5 is the uid.
			string uid = output.Split('\n').Single(l => l.StartsWith("host: logged in as uid")).Split(' ')[5];
			JsonNode user = JsonNode.Parse(first.ServerState())["Users"].AsArray().Single(u => u["Uid"].ToString() == uid);
			// FreeData is JSON text held inside the server state, so it is parsed as its own
			// document.
			var freeData = JsonNode.Parse(JsonNode.Parse(user["FreeData"].ToString()).ToString());
			Assert.Contains(1000, freeData["clearedScenario"].AsArray().Select(n => (int)n));
			// The ID and code as the game shows them to the player.
			string[] shown = output.Split('\n').Single(l => l.StartsWith("touch: MessageReceiveDialog.messageText reads")).TrimEnd('"').Split("\\n");
			string transferId = shown.Single(l => l.StartsWith("ID:")).Substring(3);
			string transferCode = shown.Single(l => l.StartsWith("コード:")).Substring(4);
			Assert.Equal(10, transferCode.Length);

			var second = new GameRun();
			// Only the server state is shared; the second device starts without the first one's
			// PlayerPrefs.
			File.Copy(Path.Combine(first.DataPath, "gameserver-state.json"), Path.Combine(second.DataPath, "gameserver-state.json"));
			// The ten zeros are a wrong code, and two message dialogs are closed after it before
			// the real code is typed.
			string moved = second.Play("tap Title.OnMain", "tap Title.OnPressTransfer", "wait ChangePhoneIdPwDialog",
				"tap ChangePhoneIdPwDialog.OnPressEditId", "when InputCanvas.isShow", "type InputCanvas.inputField " + transferId,
				"tap InputCanvas.OnOK", "tap ChangePhoneIdPwDialog.OnPressEditPw", "when InputCanvas.isShow", "type InputCanvas.inputField 0000000000",
				"tap InputCanvas.OnOK", "tap ChangePhoneIdPwDialog.OnPressDecideButton", "wait MessageReceiveDialog",
				"tap MessageReceiveDialog.OnPressCloseDialog", "frames 60", "tap MessageReceiveDialog.OnPressCloseDialog", "frames 60",
				"tap ChangePhoneIdPwDialog.OnPressEditPw", "when InputCanvas.isShow",
				"type InputCanvas.inputField " + transferCode, "tap InputCanvas.OnOK", "tap ChangePhoneIdPwDialog.OnPressDecideButton",
				"wait MessageReceiveDialog", "tap MessageReceiveDialog.OnPressCloseDialog", "wait MainScene");
			string[] after = second.Requests();
			// A mistyped code is refused with a message (behaviorCode 1) and the dialog stays for another try.
			Assert.Equal(new[] { "device/transfer", "device/transfer", "system/version" }, after.SkipWhile(r => r != "device/transfer").Take(3));
			Assert.DoesNotContain("user/signup", after);
			Assert.Contains("user/status", after);
			Assert.Contains("touch: MainScene is live", moved);
			Assert.Contains("host: logged in as uid " + uid + " \"Taro\"", moved);
			// The friend code saved on the new device equals the moved account's server UserId.
			Assert.Contains("\"pro_friendCode\":[\"string\",\"" + user["UserId"] + "\"]", File.ReadAllText(Path.Combine(second.DataPath, "PlayerPrefs.json")));
		}

		[Theory]
		[InlineData(new[] { 1001, 1002, 1000, 1100 }, new[] { 1000 }, true)]
		[InlineData(new[] { 1001, 1001, 1002 }, new[] { 1000 }, false)]
		[InlineData(new int[0], new[] { 1100 }, false)]
		public void ClearedScenariosAreKeptOnceAndAskedByEveryId(int[] cleared, int[] asked, bool expected)
		{
			// The state is static, so it is reset here so that earlier tests leave nothing behind.
			UserFreeData.freeData = new UserFreeData.FreeData { clearedScenario = new List<int>() };
			MyStatus.status.ClearScenario(cleared);
			// Duplicates are dropped in first-seen order: {1001, 1001, 1002} is stored as {1001,
			// 1002}.
			Assert.Equal(cleared.Distinct(), UserFreeData.freeData.clearedScenario);
			Assert.Equal(expected, MyStatus.status.GetIsAllClearedByScenarioId(asked));
			// The single-ID check must agree with the all-IDs check: 1000 is absent in the second
			// case, so both are false.
			Assert.Equal(expected, asked.All(id => MyStatus.status.GetIsCelardByScenarioId(id)));
		}
	}
}
