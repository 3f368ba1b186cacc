/*
 * Requests one page of the overall clear-point ranking and loads the reply parts into
 * EntireRankingData.
 */
using System.Collections.Generic;
using System.Collections;
using LitJson;
using UnityEngine;

public class APIEntireRanking : APIBase
{
	static public int page;

	protected override string GetUrl()
	{
		return URLs.GetAPIURL("ranking/entire/clearpoint");
	}

	public static APIEntireRanking Exec(APIBase.IAPIBaseEventHandler iHandler, int pageIndex)
	{
		page = pageIndex;
		return APIBase.Create<APIEntireRanking>(iHandler);
	}

	public override IEnumerator Exec()
	{
		postData["page"] = page;
		// Page size comes from EventRankingScene, so this request and the event ranking request
		// use the same size.
		postData["size"] = EventRankingScene.PAGESIZE;
		return base.Exec();
	}

	protected override void process()
	{
		EntireRankingData.Initialize(responseJsonParts);
	}
}
