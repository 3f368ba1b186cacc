/*
 * Sends an area id to the challenge users endpoint and hands the whole response text to
 * ChallengeUsersData.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// チャレンジ
/// </summary>
public class APIChallengeUsers : APIBase
{
	static public int AreaId;

	protected override string GetUrl()
	{
		return URLs.GetAPIURL("challenge/users");
	}

	public static APIChallengeUsers Exec(IAPIBaseEventHandler iHandler, int iAreaId)
	{
		// Static, so it is read only when Exec builds the post body; a later call before then
		// changes it for this request too.
		AreaId = iAreaId;
		return APIBase.Create<APIChallengeUsers>(iHandler);
	}

	public override IEnumerator Exec()
	{
		postData["areaId"] = AreaId;
		return base.Exec();
	}

	protected override void process()
	{
		ChallengeUsersData.Initialize(responseJson);
	}
}
