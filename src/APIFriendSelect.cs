using System.Collections;

/// <summary>
/// Sends the friend the player selected, identified by user id.
/// </summary>
public class APIFriendSelect : APIBase
{

	private static long SelectedUId;

	public APIFriendSelect() : base() { }

	protected override string GetUrl()
	{
		return URLs.GetAPIURL("friend/select");
	}

	/// <summary>
	/// API The exec.
	/// </summary>
	/// <returns>The exec.</returns>
	/// <param name="iHandler">I handler.</param>
	/// <param name="iSelectedUId">I selected U id.</param>
	public static APIFriendSelect Exec(IAPIBaseEventHandler iHandler, long iSelectedUId)
	{
		// Stored statically so Exec() can post it and GetSelectedUId can return it after the
		// reply.
		SelectedUId = iSelectedUId;
		return Create<APIFriendSelect>(iHandler);
	}

	public override IEnumerator Exec()
	{
		postData["selectedUid"] = SelectedUId;
		return base.Exec();
	}

	public static long GetSelectedUId()
	{
		return SelectedUId;
	}
}
