/// <summary>
/// Requests user/deck for a target user ID and passes the response parts to UserDeckData. The ID
/// reaches the instance Exec through the public static TargetUId.
/// </summary>
public class APIUserDeck : APIBase
{
	
	public static long TargetUId;
	
	public APIUserDeck() : base() { }

	protected override string GetUrl()
	{
		return URLs.GetAPIURL("user/deck");
	}

	public static APIUserDeck Exec(IAPIBaseEventHandler iHandler, long iTargetUId)
	{
		TargetUId = iTargetUId;
		return Create<APIUserDeck>(iHandler);
	}

	public override System.Collections.IEnumerator Exec()
	{
		postData["targetUid"] = TargetUId;
		return base.Exec();
	}

	protected override void process()
	{
		UserDeckData.Initialize(responseJsonParts);
	}
}
