using System.Collections;

/// <summary>
/// Removes the given user id from the friend list.
/// </summary>
public class APIFriendUnfriend : APIBase
{

	private static long TargetUId;

	public APIFriendUnfriend() : base() { }

	protected override string GetUrl()
	{
		return URLs.GetAPIURL("friend/unfriend");
	}

	/// <summary>
	/// API The exec.
	/// </summary>
	/// <returns>The exec.</returns>
	/// <param name="iHandler">I handler.</param>
	/// <param name="iTargetUId">I target U id.</param>
	public static APIFriendUnfriend Exec(IAPIBaseEventHandler iHandler, long iTargetUId)
	{
		// Stored statically so Exec() can post it and GetTargetUId can report whose removal was
		// requested.
		TargetUId = iTargetUId;
		return Create<APIFriendUnfriend>(iHandler);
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
