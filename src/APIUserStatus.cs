/*
 * Requests the user status with no extra parameters and passes the reply parts to
 * Loader.Instance.LoadStatusData.
 */
using UnityEngine;
using MiniJSON;
using LitJson;

public class APIUserStatus : APIBase
{
	protected override string GetUrl() { return URLs.GetAPIURL("user/status"); }

	public static APIUserStatus Exec( IAPIBaseEventHandler iHandler)
	{
		return Create<APIUserStatus>(iHandler);
	}
	
	protected override void process()
	{
		Loader.Instance.LoadStatusData(responseJsonParts);
	}
}
