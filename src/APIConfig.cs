/*
 * Fetches a config entry by key and version with an empty session key; IsConfig makes APIBase skip
 * reading the response envelope, version code and error code.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class APIConfig : APIBase
{
	static public string configKey;
	static public int version;
	static public string res;

	protected override string GetUrl()
	{
		return URLs.GetAPIURL("system/config");
	}

	protected override bool SetSessionKey { get { return false; } }
	protected override bool IsConfig { get { return true; } }

	public static APIConfig Exec(IAPIBaseEventHandler iHandler, string iKey, int iVersion)
	{
		APIConfig.configKey = iKey;
		APIConfig.version = iVersion;
		return APIBase.Create<APIConfig>(iHandler);
	}

	public override IEnumerator Exec()
	{
		postData["configKey"] = configKey;
		postData["version"] = version;
		return base.Exec();
	}

	protected override void process()
	{
		// res keeps the whole raw response, because preProcess does not fill responseJsonParts
		// when IsConfig is true.
		res = responseJson;
	}
}
