/// <summary>
/// ガチャのリクエスト
/// </summary>
public class APIGachaList : APIBase
{
	/// <summary>
	/// When true, the request asks the server for the compact form of the list. It defaults to
	/// false.
	/// </summary>
	private static bool IsCompact;

	public APIGachaList() : base() { }

	protected override string GetUrl()
	{
		return URLs.GetAPIURL("gacha/list");
	}
	
	/// <summary>
	/// API The exec.
	/// </summary>
	/// <returns>The exec.</returns>
	/// <param name="iHandler">I handler.</param>
	/// <param name="iIsCompact">If set to <c>true</c> i is compact.</param>
	public static APIGachaList Exec(IAPIBaseEventHandler iHandler, bool iIsCompact = false)
	{
		IsCompact = iIsCompact;
		return Create<APIGachaList>(iHandler);
	}

	public override System.Collections.IEnumerator Exec()
	{
		// The flag is always sent, even when false, so the server always receives an explicit
		// value.
		postData["compact"] = IsCompact;
		return base.Exec();
	}

	protected override void process()
	{
		GachaList.Initialize(responseJsonParts);
	}
}
