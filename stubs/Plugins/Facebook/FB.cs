// Stand-in for the Facebook SDK for Unity (Facebook.Unity): a plain service stand-in, no account
// and no network. FB.Init completes at once (IsInitialized becomes true). No account is ever
// logged in: a login answers a cancelled result, and a Graph API call answers an error result;
// both answers come on the next frame, as the SDK's did.
using System.Collections.Generic;
using PluginStandIns;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public delegate void HideUnityDelegate(bool isUnityShown);

	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod
	{
		GET,
		POST,
		DELETE
	}

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		string RawResult { get; }
	}

	public interface ILoginResult : IResult
	{
	}

	public interface IGraphResult : IResult
	{
	}

	internal class StandInResult : ILoginResult, IGraphResult
	{
		public string Error { get; internal set; }
		public bool Cancelled { get; internal set; }
		public string RawResult { get; internal set; }
	}

	public sealed class FB
	{
		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn
		{
			get { return false; }
		}

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			IsInitialized = true;
			if (onInitComplete != null)
			{
				onInitComplete();
			}
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			StandInResult result = new StandInResult();
			result.Cancelled = true;
			result.RawResult = "{\"cancelled\":true}";
			Answer(callback, result);
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			StandInResult result = new StandInResult();
			result.Error = "No Facebook account is logged in";
			result.RawResult = "{\"error\":{\"message\":\"No Facebook account is logged in\",\"type\":\"OAuthException\",\"code\":190}}";
			Answer(callback, result);
		}

		private static void Answer<T>(FacebookDelegate<T> callback, T result) where T : IResult
		{
			if (callback != null)
			{
				NextFrame.Run(() => callback(result));
			}
		}
	}
}
