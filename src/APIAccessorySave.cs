/*
 * Posts an accessory string to the save endpoint. The static Exec stores it in a static field, and
 * the instance Exec copies that field into the post data, so only the latest stored value is sent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using LitJson;

/// <summary>
/// APIAccessorySave
/// </summary>
public class APIAccessorySave : APIBase {
	private static string accessoryData;

	protected override string GetUrl()
	{
		return URLs.GetAPIURL("accessory/save");
	}

	public static APIAccessorySave Exec(IAPIBaseEventHandler iHandler, string iAccessoryData)
	{
		accessoryData = iAccessoryData;
        return Create<APIAccessorySave>(iHandler);
	}

	public override IEnumerator Exec()
	{
		postData["accessoryData"] = accessoryData;

		return base.Exec();
	}
}
