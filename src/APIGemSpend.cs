/// <summary>
/// Spends gems through gem/spend with a gem type and price, then writes the server's post-spend
/// free and paid counts into MyStatus.status.
/// </summary>
public class APIGemSpend : APIBase
{
	private static int gemType;
	private static int price;

	public APIGemSpend() : base() { }

	protected override string GetUrl()
	{
		return URLs.GetAPIURL("gem/spend");
	}

	public static APIGemSpend Exec(IAPIBaseEventHandler iHandler, int iGemType, int iPrice)
	{
		gemType = iGemType;
		price = iPrice;
		return Create<APIGemSpend>(iHandler);
	}
	
	public override System.Collections.IEnumerator Exec()
	{
		// The price is posted under the key "consumptionGem".
		postData["consumptionGem"] = price;
		postData["gemType"] = gemType;
		return base.Exec();
	}

	protected override void process()
	{
		LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(responseJson);
		int afterFreeGem = ((LitJson.IJsonWrapper)jsonData["response"]["parts"]["GemSpendResponse"]["afterFreeGem"]).GetInt();
		int afterPaidGem = ((LitJson.IJsonWrapper)jsonData["response"]["parts"]["GemSpendResponse"]["afterPaidGem"]).GetInt();
		MyStatus.status.freeGem = afterFreeGem;
		MyStatus.status.paidGem = afterPaidGem;
		// The total is the sum of the two returned counts; for example, 30 free plus 70 paid gives
		// 100.
		MyStatus.status.totalGem = afterFreeGem + afterPaidGem;
	}
}
