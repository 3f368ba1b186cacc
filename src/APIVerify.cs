/*
 * Sends a friend uid as "fuid" and stores the VerifyResponse alreadyLinked flag in a static field.
 */
using UnityEngine;
using LitJson;

public class APIVerify : APIBase
{
	/// <summary>
	/// Overwritten by each reply; it is only meaningful after the latest request has been
	/// processed.
	/// </summary>
	public static bool alreadyLinked;

	protected override string GetUrl()
	{
		return URLs.GetAPIURL("friend/verify");
	}

	public static APIVerify Exec(IAPIBaseEventHandler iHandler, string fuid)
	{
		return Create<APIVerify>(iHandler, CreateParams( "fuid", fuid));
	}

	protected override void process()
	{
		JsonData responseJsonData = JsonMapper.ToObject( responseJson );
		
		alreadyLinked = bool.Parse( responseJsonData["response"]["parts"]["VerifyResponse"]["alreadyLinked"].ToString() );

	}
}
