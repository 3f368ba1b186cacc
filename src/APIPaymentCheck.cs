/*
 * Checks a product and campaign with payment/android/check, sending both through CreateParams. It
 * keeps the product ID in a static field and stores the transactionId from ProductCheckResponse.
 */
using UnityEngine;

public class APIPaymentCheck : APIBase
{
	public static int transactionId;
	public static string productId;
	public static long buyDateByPackage;

	public APIPaymentCheck() : base() { }

	protected override string GetUrl()
	{
		return URLs.GetAPIURL("payment/android/check");
	}
	
	public static APIPaymentCheck Exec(IAPIBaseEventHandler iHandler, string pId, int campaignId)
	{
		productId = pId;
		// The campaign ID is sent as its decimal string.
		return Create<APIPaymentCheck>(iHandler, CreateParams("productId", pId, "campaignId", campaignId.ToString()));
	}

	protected override void process()
	{
		LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(responseJson);
		transactionId = ((LitJson.IJsonWrapper)jsonData["response"]["parts"]["ProductCheckResponse"]["transactionId"]).GetInt();
	}
}
