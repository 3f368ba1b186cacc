using System.Collections;

/// <summary>
/// Sends a friend request to the given user id.
/// </summary>
public class APIFriendRequest : APIBase
{

	private static long TargetUId;

	public APIFriendRequest() : base() { }

	protected override string GetUrl()
	{
		return URLs.GetAPIURL("friend/request");
	}

	/// <summary>
	/// API The exec.
	/// </summary>
	/// <returns>The exec.</returns>
	/// <param name="iHandler">I handler.</param>
	/// <param name="iTargetUId">I target U id is Friend's UId</param>
	public static APIFriendRequest Exec(IAPIBaseEventHandler iHandler, long iTargetUId)
	{
		// Kept static so Exec() can post it and callers can read it back through GetTargetUId
		// after the reply.
		TargetUId = iTargetUId;
		return Create<APIFriendRequest>(iHandler);
	}

	public override IEnumerator Exec()
	{
		postData["targetUid"] = TargetUId;
		return base.Exec();
	}

	public static long GetTargetUId()
	{
		return TargetUId;
	}
}
