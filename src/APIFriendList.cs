/*
 * Fetches a friend list of the chosen type from friend/list, loads the parsed parts into
 * FriendList, and records the earliest time of the next call. The type and friend code reach the
 * instance Exec through static fields. Only the fb and search types add a post field beyond
 * "type".
 */
using System.Collections;

public class APIFriendList : APIBase
{
	/// <summary>
	/// APIの呼び出し間隔
	/// </summary>
	private const long CALL_INTERVAL = 1200000;//20分
	/// <summary>
	/// 次にAPIを呼び出せる時刻
	/// </summary>
	public static long interval = 0;
	/// <summary>
	/// Read by the instance Exec to choose the posted type number and any extra field.
	/// </summary>
	private static FriendScene.FriendListType type;
	private static string friendCode;
	public APIFriendList() : base() { }

	protected override string GetUrl()
	{
		return URLs.GetAPIURL("friend/list");
	}

	/// <summary>
	/// API The exec.
	/// </summary>
	/// <returns>The exec.</returns>
	/// <param name="iHandler">I handler.</param>
	/// <param name="iFriendType">I friend type.</param>
	public static APIFriendList Exec(IAPIBaseEventHandler iHandler, FriendScene.FriendListType iFriendType, string iFriendCode = "")
	{
		type = iFriendType;
		friendCode = iFriendCode;
		return Create<APIFriendList>(iHandler);
	}

	public override IEnumerator Exec()
	{
		// リストの種類を引数から選んでセットする
		postData["type"] = (int)type + 1;
		if (type == FriendScene.FriendListType.fb)
		{
			string jsonStr = LitJson.JsonMapper.ToJson(MyStatus.status.facebookIdList);
			// Round-trips the ID list through LitJson text and MiniJSON, so postData holds the
			// generic list form that MiniJSON produces rather than a JSON string.
			postData["facebookIdList"] = MiniJSON.Json.Deserialize(jsonStr);
		}
		else if (type == FriendScene.FriendListType.search)
		{
			postData["friendCode"] = friendCode;
		}
		return base.Exec();
	}

	protected override void process()
	{
		FriendList.Initialize(responseJsonParts);
		// Set only after a response is processed. For example, if GetEpochMills returns 1,000,000,
		// the next allowed call time becomes 2,200,000.
		interval = APIBase.GetEpochMills() + CALL_INTERVAL;
	}
}
