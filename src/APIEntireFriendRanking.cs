/*
 * Requests the clear-point ranking among the player's Facebook friends and loads the reply parts
 * into FriendRankingData.
 */
using System.Collections.Generic;
using LitJson;
using System.Collections;
using UnityEngine;

public class APIEntireFriendRanking : APIBase
{
	protected override string GetUrl()
	{
		return URLs.GetAPIURL("ranking/friend/clearpoint");
	}

	public static APIEntireFriendRanking Exec(APIBase.IAPIBaseEventHandler iHandler)
	{
		return APIBase.Create<APIEntireFriendRanking>(iHandler);
	}

	public override IEnumerator Exec()
	{
		// The id list is turned into JSON and back so it is stored as a MiniJSON list inside
		// postData.
		string lFuidListStr = JsonMapper.ToJson(MyStatus.status.facebookIdList);
		postData["fuidList"] = MiniJSON.Json.Deserialize(lFuidListStr);
		return base.Exec();
	}

	protected override void process()
	{
		FriendRankingData.Initialize(responseJsonParts);
	}
}
