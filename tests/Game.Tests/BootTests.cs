using System.Linq;
using Xunit;

namespace Game.Tests
{
	public class BootTests
	{
		[Fact]
		public void NewPlayerSignsUpAndReturningPlayerLogsInAsTheSameUser()
		{
			var run = new GameRun();
			string first = run.Play(GameRun.NewPlayer);
			string[] requests = run.Requests();
			Assert.Contains("scene: Title", first);
			Assert.Equal(39, requests.Count(r => r == "system/config"));
			Assert.Equal(new[] { "user/challenge_token", "user/signup", "user/session/start", "system/info", "user/status" },
				requests.SkipWhile(r => r != "user/challenge_token").Take(5));
			Assert.Contains("user/username/save", requests);
			Assert.Contains("scene: SceneManager", first);
			Assert.Contains("touch: MainScene is live", first);
			Assert.Contains("\"Taro\", rank 1, coin 3000", first);
			Assert.DoesNotContain("Exception", first);

			string second = run.Play("tap Title.OnMain", "wait MainScene");
			string[] again = run.Requests();
			Assert.DoesNotContain("user/signup", again);
			Assert.DoesNotContain("system/config", again);
			Assert.Contains("user/session/start", again);
			Assert.Contains("touch: MainScene is live", second);
			Assert.Contains("\"Taro\"", second);
		}
	}
}
