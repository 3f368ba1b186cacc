/// <summary>
/// 全国ランキング
/// </summary>
public class APIStarRanking : APIBase
{
	/// <summary>
	/// ランキングページ番号
	/// </summary>
	public static int page;

	/// <summary>
	/// 次に更新する時間
	/// </summary>
	public static long NextUpdateTime;

	public APIStarRanking() : base() { }

	protected override string GetUrl()
	{
		return URLs.GetAPIURL("ranking/entire/star");
	}

	/// <summary>
	/// API The exec.
	/// </summary>
	/// <returns>The exec.</returns>
	/// <param name="iHandler">I handler.</param>
	/// <param name="pageIndex">Page index.</param>
	public static APIStarRanking Exec(IAPIBaseEventHandler iHandler, int pageIndex)
	{
		page = pageIndex;
		return Create<APIStarRanking>(iHandler);
	}

	public override System.Collections.IEnumerator Exec()
	{
		postData["page"] = page;
		// The page size is shared with EventRankingScene, so both screens page the same way.
		postData["size"] = EventRankingScene.PAGESIZE;

		return base.Exec();
	}

	protected override void process()
	{
		// 通信内容をもとにデータを初期化、実際はHandlerから呼ばれる
		EntireRankingData.Initialize(responseJsonParts);
	}
}
