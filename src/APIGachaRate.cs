/// <summary>
/// ガチャ排出レート
/// </summary>
public class APIGachaRate : APIBase
{
	public static int gachaId;

	public APIGachaRate() : base() { }

	protected override string GetUrl()
	{
		return URLs.GetAPIURL("gacha/rate");
	}

	public static APIGachaRate Exec(IAPIBaseEventHandler iHandler, int iGachaId)
	{
		// Public, so it still shows which gacha the latest rate request was for.
		gachaId = iGachaId;
		return Create<APIGachaRate>(iHandler);
	}

	public override System.Collections.IEnumerator Exec()
	{
		postData["gachaId"] = gachaId;
		return base.Exec();
	}

	protected override void process()
	{
		// Parses the full responseJson rather than using responseJsonParts.
		LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(responseJson);
		// Only the DropRateResponse subtree is serialized back to JSON text for GachaRateData.
		GachaRateData.Initialize(jsonData["response"]["parts"]["DropRateResponse"].ToJson());
	}
}
