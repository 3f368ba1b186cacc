/// <summary>
/// Calls gem/balance and keeps the free and paid gem counts from GemBalanceResponse in public
/// static fields. Unlike gem/spend, it does not write them into MyStatus.status.
/// </summary>
public class APIGemBalance : APIBase
{
	public static int freeGem;
	public static int paidGem;

	public APIGemBalance() : base() { }

	protected override string GetUrl()
	{
		return URLs.GetAPIURL("gem/balance");
	}

	public static APIGemBalance Exec(IAPIBaseEventHandler iHandler)
	{
		return Create<APIGemBalance>(iHandler);
	}

	protected override void process()
	{
		LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(responseJson);
		freeGem = ((LitJson.IJsonWrapper)jsonData["response"]["parts"]["GemBalanceResponse"]["freeGem"]).GetInt();
		paidGem = ((LitJson.IJsonWrapper)jsonData["response"]["parts"]["GemBalanceResponse"]["paidGem"]).GetInt();
	}
}
