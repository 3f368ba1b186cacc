/// <summary>
/// リプレイボーナス通信クラス
/// </summary>
public class APIReplayBonus : APIBase
{
	/// <summary>
	/// リプレイボーナス通信用
	/// </summary>
	public static int messageType;
	/// <summary>
	/// Each value is read as text and parsed with int.Parse, which throws FormatException on
	/// non-numeric content.
	/// </summary>
	public static int num;
	public static int itemId;
	public static bool IsShowable;

	public APIReplayBonus() : base() { }

	protected override string GetUrl()
	{
		return URLs.GetAPIURL("user/replaybonus");
	}

	public static APIReplayBonus Exec(IAPIBaseEventHandler iHandler)
	{
		return Create<APIReplayBonus>(iHandler);
	}

	protected override void process()
	{
		// 通信内容をセットする
		// 通信内容をもとにデータを初期化、実際はHandlerから呼ばれる
		LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(responseJson);
		messageType = int.Parse(jsonData["response"]["parts"]["ReplayBonusResponse"]["messageType"].ToString());
		num = int.Parse(jsonData["response"]["parts"]["ReplayBonusResponse"]["num"].ToString());
		itemId = int.Parse(jsonData["response"]["parts"]["ReplayBonusResponse"]["itemId"].ToString());

		// Set only after all three values parse. This class only ever sets it to true.
		IsShowable = true;
	}
}
