/*
 * Reports an aborted Android payment to the server. The static Exec stores the transaction id and
 * reason in static fields and builds the request with the error message, and the instance Exec
 * adds both values to the posted fields.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using LitJson;

/// <summary>
/// APIAbortTransaction
/// </summary>
public class APIAbortTransaction : APIBase {
	/// <summary>
	/// Shared by every instance, so the values posted are the ones from the latest static Exec
	/// call.
	/// </summary>
	public static long transactionId;
	public static int reason;

	protected override string GetUrl ()
	{
		return URLs.GetAPIURL( "payment/android/abort" );
	}

	public static APIAbortTransaction Exec (IAPIBaseEventHandler iHandler, long id, int reasonId, string error)
	{
		transactionId = id;
		reason = reasonId;
		return Create<APIAbortTransaction>(iHandler, CreateParams("errMessage", error));
	}

	public override IEnumerator Exec()
	{
		postData["transactionId"] = transactionId;
		postData["reason"] = reason;
		return base.Exec();
	}

	/// <summary>
	/// The response body is not read.
	/// </summary>
	protected override void process()
	{
	}
}
