/*
 * Sends energy to one friend or to a whole friend group, choosing the post fields by SendType, and
 * loads the reply parts into EnergySendData.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class APIEnergySend : APIBase
{
    public enum SendType
    {
        one, //ゲーム連携のフレンドに一人
        gameAll, //ゲーム連携フレンド全員に
        facebookAll //Facebookフレンド全員に
    }

	private static SendType sendType;
	private static string friendCode;
	private static long[] uids;

    protected override string GetUrl()
    {
        return URLs.GetAPIURL("energy/send");
    }

    public static APIEnergySend Exec(IAPIBaseEventHandler iHandler, SendType iFriendType, long[] iUids = null)
    {
		sendType = iFriendType;
        uids = iUids;

        return APIBase.Create<APIEnergySend>(iHandler);
    }

    public override System.Collections.IEnumerator Exec()
	{
		// The server type is the enum ordinal plus one: one sends 1, gameAll 2, facebookAll 3.
		postData["type"] = (int)(sendType + 1);

        string u = "";
        switch (sendType)
        {
            case SendType.one:
                // For one, uids must be non-null with at least one entry; only the first id is
                // sent.
                postData["toUid"] = uids[0];
                break;
            case SendType.gameAll:
                break;
            case SendType.facebookAll:
                // Round-trips the long array through LitJson and MiniJSON so postData holds a list
                // that MiniJSON can serialize; gameAll sends only the type.
                u = JsonMapper.ToJson(uids);
				postData["toUids"] = MiniJSON.Json.Deserialize(u);
                break;
        }

		return base.Exec();
	}

    protected override void process()
    {
        EnergySendData.Initialize(responseJsonParts);
    }
}
