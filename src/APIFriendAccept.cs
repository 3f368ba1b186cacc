using System.Collections;

/// <summary>
/// Accepts a pending friend request from the given user id.
/// </summary>
public class APIFriendAccept : APIBase
{

	private static long TargetUId;

	public APIFriendAccept() : base() { }

	protected override string GetUrl()
	{
		return URLs.GetAPIURL("friend/accept");
	}

	/// <summary>
	/// API The exec.
	/// </summary>
	/// <returns>The exec.</returns>
	/// <param name="iHandler">I handler.</param>
	/// <param name="iTargetUId">I target U id.</param>
	public static APIFriendAccept Exec(IAPIBaseEventHandler iHandler, long iTargetUId)
	{
		// Stored statically so Exec() can post it and GetTargetUId can report which user was
		// accepted.
		TargetUId = iTargetUId;
		return Create<APIFriendAccept>(iHandler);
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
