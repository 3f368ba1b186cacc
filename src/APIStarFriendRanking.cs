/// <summary>
/// Fetches the friend star ranking from ranking/friend/star. It posts the user's Facebook ID list,
/// converted through LitJson and MiniJSON into generic objects, and passes the response parts to
/// FriendRankingData.
/// </summary>
public class APIStarFriendRanking : APIBase
{

	public APIStarFriendRanking()
		: base()
	{ }

	protected override string GetUrl()
	{
		return URLs.GetAPIURL("ranking/friend/star");
	}

	public static APIStarFriendRanking Exec(IAPIBaseEventHandler iHandler)
	{
		return Create<APIStarFriendRanking>(iHandler);
	}

	public override System.Collections.IEnumerator Exec()
	{
		string jsonStr = LitJson.JsonMapper.ToJson(MyStatus.status.facebookIdList);
		postData["fuidList"] = MiniJSON.Json.Deserialize(jsonStr);
		return base.Exec();
	}

	protected override void process()
	{
		FriendRankingData.Initialize(responseJsonParts);
	}
}
