/*
 * Reports an Android purchase to payment/android/purchase. The purchase data and signature go
 * through CreateParams, and the transaction ID goes through a static field posted by the instance
 * Exec. The returned totalGem is stored in a static field and in MyStatus.status.
 */
using UnityEngine;

public class APIPurchase : APIBase
{
	public static long transactionId;
	public static int totalGem;

	public APIPurchase() : base() { }

	protected override string GetUrl()
	{
		return URLs.GetAPIURL("payment/android/purchase");
	}

	public static APIPurchase Exec(IAPIBaseEventHandler iHandler, long id, string purchaseData, string purchaseSignature = "")
	{
		transactionId = id;
		// The signature defaults to an empty string when the caller omits it.
		return Create<APIPurchase>(iHandler, CreateParams("purchaseData", purchaseData, "purchaseSignature", purchaseSignature));
	}

	public override System.Collections.IEnumerator Exec()
	{
		// 通信内容のPOSTDataに必要なパラメタをセットしてから通信処理を呼び出す
		postData["transactionId"] = transactionId;
		
		return base.Exec();
	}

	protected override void process()
	{
		LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(responseJson);
		totalGem = ((LitJson.IJsonWrapper)jsonData["response"]["parts"]["PurchaseResponse"]["totalGem"]).GetInt();
		// Only the total is updated; the free and paid counts in MyStatus are not touched.
		MyStatus.status.totalGem = totalGem;
	}
}
