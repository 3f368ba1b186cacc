/*
 * Sends AppleReviewCode to system/resolver. A non-empty result turns on review mode: PlayerPrefs
 * keys switch to the review prefix, URLs switch to the server named by the result, and Title
 * re-initializes for review. An empty or null result only sets IsReview false.
 */
using UnityEngine;

/// <summary>
/// アップル審査コード
/// </summary>
public class APIResolver : APIBase
{

	public static bool IsReview;
	
	public static string Result;

	public APIResolver() : base() { }

	protected override string GetUrl()
	{
		return URLs.GetAPIURL("system/resolver");
	}

	/// <summary>
	/// API The exec.
	/// </summary>
	/// <returns>The exec.</returns>
	/// <param name="iHandler">I handler.</param>
	public static APIResolver Exec(IAPIBaseEventHandler iHandler)
	{
		string code = AppleReviewCode;
		return Create<APIResolver>(iHandler, CreateParams("reviewCode", code));
	}

	protected override void process()
	{
		LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(responseJson);
		Result = ((LitJson.IJsonWrapper)jsonData["response"]["parts"]["ResolverResponse"]["result"]).GetString();
		// A null or empty Result means review mode stays off.
		IsReview = !string.IsNullOrEmpty(Result);

		if(IsReview)
		{
			// The prefix is changed before the server switch and the Title re-initialization.
			PlayerPrefsKey.SetPrifix(PlayerPrefsKey.PrifixReview);
			URLs.ChangeServer(Result);
			Title.Instance.ReviewInitialize();
		}
	}
}
