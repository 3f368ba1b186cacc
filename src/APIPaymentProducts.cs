/// <summary>
/// Fetches the product list from payment/android/products and passes only the ProductResponse
/// subtree, as JSON text, to IxsavelProductList.
/// </summary>
public class APIPaymentProducts : APIBase
{

	public APIPaymentProducts() : base() { }

	protected override string GetUrl()
	{
		return URLs.GetAPIURL("payment/android/products");
	}

	public static APIPaymentProducts Exec(IAPIBaseEventHandler iHandler)
	{
		return Create<APIPaymentProducts>(iHandler);
	}

	protected override void process()
	{
		LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(responseJson);
		IxsavelProductList.Initialize(jsonData["response"]["parts"]["ProductResponse"].ToJson());
	}
}
