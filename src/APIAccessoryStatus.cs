/*
 * Fetches the player's accessory status and passes the nested accessoryData node, re-serialized as
 * JSON, to the user accessory store.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// APIAccessoryStatus
/// </summary>
public class APIAccessoryStatus : APIBase {
    protected override string GetUrl()
    {
        return URLs.GetAPIURL("accessory/status");
    }

	public static APIAccessoryStatus Exec(IAPIBaseEventHandler iHandler) {
		return Create<APIAccessoryStatus> (iHandler);
	}

	public override IEnumerator Exec() {
		return base.Exec ();
    }

	protected override void process() {
		JsonData responseData = JsonMapper.ToObject(responseJson);
		// If any key on the path response → parts → AccessoryStatusResponse → accessoryData is
		// missing, the LitJson indexer throws before the store is touched.
		UserAccessoryData.Instance.Initialize(responseData["response"]["parts"]["AccessoryStatusResponse"]["accessoryData"].ToJson());
	}
}
