/// <summary>
/// ログインボーナス受け取りAPI
/// </summary>
public class APILimitedBonus : APIBase
{
	/// <summary>
	/// 次回ログインボーナス受取可能日時
	/// </summary>
	public static long nextDay;

	public APILimitedBonus() : base() { }

	protected override string GetUrl()
	{
		// Posts no fields; the request is only the endpoint call.
		return URLs.GetAPIURL("user/limitedbonus");
	}

	public static APILimitedBonus Exec(IAPIBaseEventHandler iHandler)
	{
		return Create<APILimitedBonus>(iHandler);
	}

	protected override void process()
	{
		// 通信内容をもとにデータを初期化、実際はHandlerから呼ばれる
		LimitedBonusData.Initialize(responseJsonParts);
		// Copied after LimitedBonusData.Initialize has filled LimitedBonusResponse, so nextDay
		// mirrors the latest response.
		nextDay = LimitedBonusData.LimitedBonusResponse.nextDay;
	}
}
