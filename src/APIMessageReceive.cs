/*
 * Receives messages via message/receive and applies the returned state to the local user. Coin,
 * total gem, empty shell, friend point, item list and accessory data are all updated. The ID list
 * and the callback are static and are set by the static Exec before the instance Exec posts them.
 * process updates the user status, runs the callback, then updates the footer's gacha badge.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// メッセージを受け取る
/// </summary>
public class APIMessageReceive : APIBase
{
	public APIMessageReceive() : base() { }

	protected override string GetUrl()
	{
		return URLs.GetAPIURL("message/receive");
	}

	public delegate void OnDelegate();

	public static OnDelegate onDelegate = null;
	/// <summary>
	/// One list is created once and reused: each Exec clears and refills it, so any reference to it
	/// sees the latest IDs.
	/// </summary>
	public static List<int> messageIdList = new List<int>();

	/// <summary>
	/// 受け取るメッセージIDリストの設定値
	/// </summary>
	public static APIMessageReceive Exec(IAPIBaseEventHandler iHandler, List<int> idList, OnDelegate iDelegate = null)
	{
		messageIdList.Clear();
		for (int i = 0; i < idList.Count; i++)
		{
			messageIdList.Add(idList[i]);
		}
		onDelegate = iDelegate;

		return Create<APIMessageReceive>(iHandler);
	}

	/// <summary>
	/// 受け取る
	/// </summary>
	public override IEnumerator Exec()
	{
		postData["messageIdList"] = messageIdList;
		
		return base.Exec();
	}

	protected override void process()
	{
		MessageReceiveData.Initialize(responseJsonParts);
		// ユーザーステータスを変更
		MyStatus.status.coin = MessageReceiveData.ReceiveResponse.afterCoin;
		MyStatus.status.totalGem = MessageReceiveData.ReceiveResponse.afterTotalGem;
		MyStatus.status.emptyShell = MessageReceiveData.ReceiveResponse.afterEmptyShell;
		MyStatus.status.friendPoint = MessageReceiveData.ReceiveResponse.afterFriendPoint;
		// Grows the local list to the server's length with empty ItemData entries. For example, 5
		// returned items and 3 local entries add 2 entries; a longer local list is not shrunk.
		if (MessageReceiveData.ReceiveResponse.afterItemList.Length != MyStatus.status.itemDataList.Count)
		{
			while (MessageReceiveData.ReceiveResponse.afterItemList.Length > MyStatus.status.itemDataList.Count)
			{
				MyStatus.status.itemDataList.Add(new MyStatus.ItemData());
			}
		}
		// Only the entries the server returned are updated; any extra local items are left as they
		// are.
		for (int i = 0; i < MessageReceiveData.ReceiveResponse.afterItemList.Length; i++)
		{
			MyStatus.status.itemDataList[i].id = MessageReceiveData.ReceiveResponse.afterItemList[i].itemId;
			MyStatus.status.itemDataList[i].num = MessageReceiveData.ReceiveResponse.afterItemList[i].num;
		}

		// The accessory data is wrapped in braces so UserAccessoryData receives it as a JSON
		// object.
		UserAccessoryData.Instance.Initialize("{" + MessageReceiveData.ReceiveResponse.afterAccessoryData + "}");

		UserStatusData.UpdateUserStatusData();

		// Runs after MyStatus and UserStatusData are updated, so the callback sees the new values.
		if (onDelegate != null) { onDelegate(); }

		HeaderAndFooter.Instance.Footer.UpdateGachaBadge();
	}
	
} // class MessageReceive
