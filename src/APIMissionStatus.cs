/// <summary>
/// ミッション進捗確認
/// </summary>
public class APIMissionStatus : APIBase
{
	public APIMissionStatus() : base() { }

	protected override string GetUrl()
	{
		return URLs.GetAPIURL("mission/status");
	}

	public static APIMissionStatus Exec(IAPIBaseEventHandler iHandler)
	{
		return Create<APIMissionStatus>(iHandler);
	}

	public override System.Collections.IEnumerator Exec()
	{
		// Adds no post fields before calling the base Exec.
		return base.Exec();
	}

	protected override void process()
	{
		LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(responseJson);
		// Only the missionData subtree is serialized back to JSON text for
		// UserMissionData.Instance.
		UserMissionData.Instance.Initialize(jsonData["response"]["parts"]["MissionStatusResponse"]["missionData"].ToJson());
	}
}
