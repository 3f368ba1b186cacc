/// <summary>
/// メッセージを全件取得
/// </summary>
public class APIMessageList : APIBase
{
	public APIMessageList() : base() { }

	protected override string GetUrl()
	{
		return URLs.GetAPIURL("message/list");
	}

	public static APIMessageList Exec(IAPIBaseEventHandler iHandler)
	{
		return Create<APIMessageList>(iHandler);
	}

	protected override void process()
	{
		// Loads all messages from the response parts into MessageList; the request posts no extra
		// fields.
		MessageList.Initialize(responseJsonParts);
	}
	
} // class MessageList
