/*
 * Marks messages as read via message/read. The static Exec copies the given IDs and stores an
 * optional callback, both in static fields. The instance Exec posts the list, and process only
 * invokes the callback without reading the response.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// メッセージを既読にする
/// </summary>
public class APIMessageRead : APIBase
{
	public APIMessageRead() : base() { }

	protected override string GetUrl()
	{
		return URLs.GetAPIURL("message/read");
	}

	public delegate void OnDelegate();

	public static OnDelegate onDelegate = null;
	public static List<int> messageIdList;

	/// <summary>
	/// 既読メッセージIDリストの設定値
	/// </summary>
	public static APIMessageRead Exec(IAPIBaseEventHandler iHandler, List<int> idList, OnDelegate iDelegate = null)
	{
		// A new list is made on each call, so later changes to the caller's idList do not alter
		// what is posted. A null idList throws at idList.Count.
		messageIdList = new List<int>();
		for (int i = 0; i < idList.Count; i++)
		{
			messageIdList.Add(idList[i]);
		}
		onDelegate = iDelegate;

		return Create<APIMessageRead>(iHandler);
	}

	/// <summary>
	/// 既読にする
	/// </summary>
	public override IEnumerator Exec()
	{
		postData["messageIdList"] = messageIdList;

		return base.Exec();
	}

	protected override void process()
	{
		// A null callback is allowed and is skipped.
		if (onDelegate != null) { onDelegate(); }
	}
	
} // class MessageRead
