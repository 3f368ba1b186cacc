/// <summary>
/// Calls system/info and lets InfoData parse the response parts. It then copies the link, naming,
/// replay-bonus and campaign values into public static fields. When the header exists, it redraws
/// the header's gem sale tag.
/// </summary>
public class APIInfo : APIBase
{

	public static bool Linked;

	public static bool Named;

	public static bool ReceivableReplayBonus;

	public static int campaignId;

	public static long campaignEndTime;

	public APIInfo() : base() { }

	protected override string GetUrl()
	{
		return URLs.GetAPIURL("system/info");
	}

	public static APIInfo Exec(IAPIBaseEventHandler iHandler)
	{
		return Create<APIInfo>(iHandler);
	}

	protected override void process()
	{
		// 通信内容をもとにデータを初期化、実際はHandlerから呼ばれる
		InfoData.Initialize(responseJsonParts);
		// These copies must follow InfoData.Initialize, which fills SystemInfoResponse.
		Linked = InfoData.SystemInfoResponse.linked;
		Named = InfoData.SystemInfoResponse.named;
		ReceivableReplayBonus = InfoData.SystemInfoResponse.receivableReplayBonus;
		campaignId = InfoData.SystemInfoResponse.campaignId;
		campaignEndTime = InfoData.SystemInfoResponse.campaignEndTime;

		// Either reference may be null, for example when no header exists yet; the redraw is then
		// skipped.
		if (HeaderAndFooter.Instance != null && HeaderAndFooter.Instance.Header != null)
		{
			HeaderAndFooter.Instance.Header.RedrawGemSaleTag();
		}
	}
}
