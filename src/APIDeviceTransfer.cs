/*
 * Moves an account to this device: the static Exec stores the user id and transfer code, and the
 * coroutine Exec posts them with the device model and operating system.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// 端末引き継ぎ
/// </summary>
public class APIDeviceTransfer : APIBase
{
	static string Id;
	static string Pw;

	protected override string GetUrl()
	{
		return URLs.GetAPIURL("device/transfer");
	}

	public static APIDeviceTransfer Exec(IAPIBaseEventHandler iHandler, string iId, string iPw)
	{
		// Static fields, read only when the coroutine Exec runs, so every pending transfer request
		// shares them.
		Id = iId;
		Pw = iPw;
		return APIBase.Create<APIDeviceTransfer>(iHandler);
	}

	public override IEnumerator Exec()
	{
		string deviceModel = SystemInfo.deviceModel;
		postData["privateUserId"] = Id;
		postData["transferCode"] = Pw;
		postData["deviceModel"] = deviceModel;
		postData["operatingSystem"] = SystemInfo.operatingSystem;
		return base.Exec();
	}

	protected override void process()
	{
		// The transfer result from the reply parts goes to DeviceTransferData.
		DeviceTransferData.Initialize(responseJsonParts);
	}
}
