/*
 * Requests one page of the weekly entire ranking and passes the reply parts to
 * EntireRankingData.Initialize. The page size comes from EventRankingScene.PAGESIZE.
 */
using System.Collections;
using MiniJSON;

public class APIWeeklyEntireRanking : APIBase
{
	/// <summary>
	/// Static, so when two calls overlap, the page of the later static Exec is the one sent.
	/// </summary>
	public static int page;

	protected override string GetUrl() { return URLs.GetAPIURL( "ranking/entire/wclearpoint" ); }

	public static APIWeeklyEntireRanking Exec( IAPIBaseEventHandler iHandler,int pageIndex = 0 )
	{
		page = pageIndex;
		return Create<APIWeeklyEntireRanking>( iHandler );
	}

	public override IEnumerator Exec() {
		postData["page"] = page;
		postData["size"] = EventRankingScene.PAGESIZE;
		return base.Exec();
	}

	protected override void process()
	{
		EntireRankingData.Initialize(responseJsonParts);
	}
}
