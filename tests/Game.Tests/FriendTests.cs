/*
 * Plays two users against one game server in a shared data folder and checks their friend
 * requests, deck views, energy gifts and message receipt through the requests logged and the
 * server's saved state. Taro's device prefs are saved before the default player's prefs overwrite
 * the same file and are written back for his second run, so the three runs must go in this order.
 * The last two tests feed JSON straight into FriendList and MessageList and check what those
 * statics keep, mark and count.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace Game.Tests
{
	public class FriendTests
	{
		[Fact]
		public void ARequestAcceptedMakesFriendsAndEnergySentArrivesAsAMessageReceivedOnce()
		{
			// A second user on the same server: a new player (Taro) signs up on this device; the tutorial's results ask
			// its supporter, the default player, for friendship, so a search of that player finds none.
			var run = new GameRun();
			// Home.Skip(1) drops its title tap, since Taro is already past the title; the search
			// for the default player's friend code is expected to end on a not-found message.
			string taro = run.Play(GameRun.NewPlayer.Concat(GameRun.Tutorial).Append("tap Footer.SelectButton 0").Concat(GameRun.Home.Skip(1)).Concat(new[]
			{
				"tap MainScene.OnPressFriend", "wait FriendScene",
				"tap FriendScene.OnPressSeachFriendText", "when InputCanvas.isShow", "type InputCanvas.inputField 100000001", "tap InputCanvas.OnOK",
				"wait MessageReceiveDialog", "read MessageReceiveDialog.messageText", "tap MessageReceiveDialog.OnPressCloseDialog",
			}).ToArray());
			Assert.Contains("touch: MessageReceiveDialog.messageText reads \"ユーザーが見つかりませんでした。", taro);
			// Requests reads only the last Play's output, so this checks Taro's run alone.
			Assert.Contains("friend/request", run.Requests());
			string prefs = Path.Combine(run.DataPath, "PlayerPrefs.json");
			// Read now, because AsDefaultPlayer rewrites this same PlayerPrefs.json for the host
			// run.
			string taroDevice = File.ReadAllText(prefs);

			// The default player asks a stand-by player (who accepts at once), accepts Taro on the requests tab, looks
			// at Taro's deck, sends him energy and ends the friendship with the stand-by player.
			string host = run.AsDefaultPlayer().Play("tap Title.OnMain", "wait MainScene", "frames 600",
				"tap MainScene.OnPressFriend", "wait FriendScene",
				"tap FriendScene.OnPressSeachFriendText", "when InputCanvas.isShow", "type InputCanvas.inputField 900000001", "tap InputCanvas.OnOK",
				"wait FriendUnit", "tap FriendUnit.OnPressAddFriendButton", "wait QueryDialog", "tap QueryDialog.OnPressOK",
				"wait MessageReceiveDialog", "tap MessageReceiveDialog.OnPressCloseDialog",
				"tap TabItem#3.OnClickTab", "frames 30", "wait FriendUnit",
				"tap FriendUnit.OnPressRequestOKButton", "wait QueryDialog", "tap QueryDialog.OnPressOK",
				"wait MessageReceiveDialog", "tap MessageReceiveDialog.OnPressCloseDialog", "tap TabItem#0.OnClickTab", "frames 30",
				"wait FriendUnit", "tap FriendUnit#0.OnPressDeckButton", "wait DeckInfoDialog", "tap DeckInfoDialog.OnPressClose",
				"tap FriendUnit#1.OnPressDeckButton", "wait DeckInfoDialog", "tap DeckInfoDialog.OnPressClose",	// two minions, two empty slots
				"tap FriendUnit#0.OnPressEnergyButton", "wait GotItemDialog", "tap GotItemDialog.OnPressClose", "frames 60",
				"tap FriendUnit#1.OnPressRemoveFriendButton", "wait QueryDialog", "tap QueryDialog.OnPressOK",
				"wait MessageReceiveDialog", "tap MessageReceiveDialog.OnPressCloseDialog");
			// The expected order: the request to the stand-by player, the requests tab's list,
			// accepting Taro, the friends tab's list, two deck views, the energy and the
			// unfriending.
			string[] friendCalls = run.Requests().Where(r => r.StartsWith("friend/") || r == "user/deck" || r == "energy/send").ToArray();
			Assert.Equal(new[] { "friend/request", "friend/list", "friend/accept", "friend/list", "user/deck", "user/deck", "energy/send", "friend/unfriend" },
				friendCalls.SkipWhile(r => r != "friend/request"));
			JsonNode[] users = JsonNode.Parse(run.ServerState())["Users"].AsArray().ToArray();
			JsonNode me = users.First(u => (long)u["Uid"] == 100001), him = users.First(u => (string)u["UserName"] == "Taro");
			// After the stand-by player is unfriended, Taro is the only friend left.
			Assert.Equal(new[] { (long)him["Uid"] }, me["Friends"].AsArray().Select(f => (long)f));
			Assert.Contains(100001L, him["Friends"].AsArray().Select(f => (long)f));
			// Exactly one energy message (type 4) is expected, its title holding the sender's
			// name.
			Assert.Single(him["Messages"].AsArray(), m => (int)m["messageType"] == 4 && ((string)m["title"]).Contains("テスト"));

			// Taro reads a message and receives them all; a second press finds nothing left.
			File.WriteAllText(prefs, taroDevice);
			string received = run.Play("tap Title.OnMain", "wait MainScene", "frames 600", "tap MainScene.OnPressMessage", "wait MessageScene",
				"tap MessageUnit#0.OnPressMessage", "wait LongTextQueryDialog", "tap LongTextQueryDialog.OnPressClose",
				"tap MessageScene.OnPressReceiveAll", "wait GotItemDialog", "tap GotItemDialog.OnPressClose", "frames 60",
				"tap MessageScene.OnPressReceiveAll", "wait MessageReceiveDialog", "tap MessageReceiveDialog.OnPressCloseDialog");
			// Only this run's requests count here; the second Receive All press makes no request,
			// so one message/receive is expected.
			Assert.Equal(1, run.Requests().Count(r => r == "message/receive"));
			Assert.Contains("message/read", run.Requests());
			him = JsonNode.Parse(run.ServerState())["Users"].AsArray().First(u => (string)u["UserName"] == "Taro");
			Assert.Empty(him["Messages"].AsArray());
			Assert.Equal(21, (int)him["Energy"]);
			// The server's after-values reached the status that the game shows.
			Assert.Contains("\"Taro\", rank 1, coin " + (int)him["Coin"] + ", gem " + (int)him["TotalGem"] + ", energy 21", received);
			// All three runs are checked for exceptions at the end.
			foreach (string output in new[] { taro, host, received })
			{
				Assert.DoesNotContain("Exception", output);
			}
		}

		[Fact]
		public void FriendListsKeepEachTypeApartAndMarkAUserInAll()
		{
			string user = "{\"uid\":900001,\"friendCode\":\"900000001\",\"userName\":\"\",\"rank\":12,\"sendableDate\":0,\"leadShimobe\":{\"id\":2001,\"tasu\":[0,0,0]}}";
			FriendList.SetCurrentFriendListType(FriendScene.FriendListType.game);
			// The same user goes into both the game and search lists; the request list stays
			// empty.
			FriendList.Initialize("{\"FriendListResponse\":{\"friendList\":[" + user + "],\"maxFriendNum\":1,\"requestedNum\":0}}");
			FriendList.SetCurrentFriendListType(FriendScene.FriendListType.search);
			FriendList.Initialize("{\"FriendListResponse\":{\"friendList\":[" + user + "],\"maxFriendNum\":1,\"requestedNum\":0}}");
			FriendList.SetCurrentFriendListType(FriendScene.FriendListType.request);
			FriendList.Initialize("{\"FriendListResponse\":{\"friendList\":[],\"maxFriendNum\":1,\"requestedNum\":0}}");

			// Request is the current type after the last set, so its count is 0 while the game
			// list holds 1.
			Assert.Equal(1, FriendList.GetFriendCountByFriendListType(FriendScene.FriendListType.game));
			Assert.Equal(0, FriendList.GetCurrentFriendCount());
			Assert.Equal("***名無しさん***", FriendList.GetUserNameByUId(900001));
			// With maxFriendNum 1 and one game friend, the limit is reached.
			Assert.True(FriendList.GetIsMaxGameFriend());

			// Energy sent: the next sendable time reaches every copy of that user.
			FriendList.ResetSendableDate(12345, new long[] { 900001 });
			Assert.All(new[] { FriendScene.FriendListType.game, FriendScene.FriendListType.search },
				t => Assert.Equal(12345, FriendList.GetFriendListByFriendListType(t)[0].sendableDate));
			// Unfriended (or asked): every copy is covered and stops counting toward the limit.
			FriendList.ResetTargetDisableState(900001);
			Assert.True(FriendList.GetFriendListByFriendListType(FriendScene.FriendListType.search)[0].disabled);
			// With true, disabled entries are left out of the count, so 1 falls to 0 and the limit
			// is no longer reached.
			Assert.Equal(0, FriendList.GetFriendCountByFriendListType(FriendScene.FriendListType.game, true));
			Assert.False(FriendList.GetIsMaxGameFriend());
		}

		[Fact]
		public void MessagesKeepWhatCanBeGivenAndCountWhatIsLeft()
		{
			// The item master is needed to tell the known item 4 from the unknown 99999.
			ItemMaster.Initialize(MissionTests.Master("itemMaster"));
			MessageList.Initialize("{\"MessageResponse\":{\"limit\":100,\"messageList\":["
				+ "{\"id\":1,\"messageType\":4,\"itemId\":4,\"num\":1,\"title\":\"e\",\"message\":\"\"},"
				+ "{\"id\":2,\"messageType\":1,\"itemId\":0,\"num\":5000,\"title\":\"c\",\"message\":\"\"},"
				+ "{\"id\":3,\"messageType\":2,\"itemId\":0,\"num\":0,\"title\":\"none\",\"message\":\"\"},"
				+ "{\"id\":4,\"messageType\":4,\"itemId\":99999,\"num\":1,\"title\":\"unknown\",\"message\":\"\"},"
				+ "{\"id\":5,\"messageType\":7,\"itemId\":0,\"num\":0,\"title\":\"text\",\"message\":\"hi\",\"read\":false}]}}");

			// Message 3 gives nothing and message 4 names an item missing from the master; both
			// are dropped.
			Assert.Equal(new[] { 1, 2, 5 }, MessageList.messageDataList.Select(m => m.id));
			// All three kept messages count: two unreceived gifts and one unread text.
			Assert.Equal(3, MessageList.GetBadgeCount());
			MessageList.ReadMessage(5);
			// An id of -1 marks the gift as received, so only the coin message still counts after
			// the text is read.
			MessageList.messageDataList[0].id = -1;	// received
			Assert.Equal(1, MessageList.GetBadgeCount());
		}
	}
}
