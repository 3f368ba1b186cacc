/// <summary>
/// Requests event/status for one event ID and passes the response parts to
/// EventStatusData.Initialize. The ID reaches the instance Exec through a static field, so it is
/// the ID from the latest static call.
/// </summary>
public class APIEventStatus : APIBase
{

	private static string eventId;

	public APIEventStatus()
		: base()
	{
	}

	protected override string GetUrl()
	{
		return URLs.GetAPIURL("event/status");
	}

	public static APIEventStatus Exec(APIBase.IAPIBaseEventHandler iHandler, string iEventId)
	{
		eventId = iEventId;
		return APIBase.Create<APIEventStatus>(iHandler);
	}

	public override System.Collections.IEnumerator Exec()
	{
		postData["eventId"] = eventId;
		return base.Exec();
	}

	protected override void process()
	{
		EventStatusData.Initialize(responseJsonParts);
	}
}
