/*
 * Requests a device code from the device/code endpoint and loads the response parts into
 * DeviceCodeData; the Exec override adds nothing to the base request.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// COde振出
/// </summary>
public class APIDeviceCode : APIBase
{

	protected override string GetUrl()
	{
		return URLs.GetAPIURL("device/code");
	}

	public static APIDeviceCode Exec(IAPIBaseEventHandler iHandler)
	{
		return APIBase.Create<APIDeviceCode>(iHandler);
	}

	public override IEnumerator Exec()
	{
		return base.Exec();
	}

	protected override void process()
	{
		DeviceCodeData.Initialize(responseJsonParts);
	}
}
