/// <summary>
/// ミッションを進捗
/// </summary>
public class APIMissionSave : APIBase
{
	/// <summary>
	/// Holds the latest mission data string for the instance Exec to post.
	/// </summary>
	private static string missionData;

	public APIMissionSave() : base() { }

	protected override string GetUrl()
	{
		return URLs.GetAPIURL("mission/save");
	}

	public static APIMissionSave Exec(IAPIBaseEventHandler iHandler, string iMissionData)
	{
		missionData = iMissionData;
		return Create<APIMissionSave>(iHandler);
	}

	public override System.Collections.IEnumerator Exec()
	{
		// Posted as given. This class does not override process, so it reads nothing from the
		// response.
		postData["missionData"] = missionData;
		
		return base.Exec();
	}
}
