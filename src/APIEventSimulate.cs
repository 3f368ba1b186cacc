/// <summary>
/// Posts an event ID, an acquired point count and a day to event/simulate, then hands the response
/// parts to EventSimulateData.Initialize. The static Exec stores its arguments in static fields.
/// The instance Exec later copies those fields into postData, so it always sends the values from
/// the latest static call.
/// </summary>
public class APIEventSimulate : APIBase
{

	private static long acquireEventPoint;

	private static string eventId;

	private static int day;

	public APIEventSimulate()
		: base()
	{
	}

	protected override string GetUrl()
	{
		return URLs.GetAPIURL("event/simulate");
	}

	public static APIEventSimulate Exec(APIBase.IAPIBaseEventHandler iHandler, string iEventId, long iAcquireEventPoint, int iDay)
	{
		acquireEventPoint = iAcquireEventPoint;
		eventId = iEventId;
		day = iDay;
		return APIBase.Create<APIEventSimulate>(iHandler);
	}

	public override System.Collections.IEnumerator Exec()
	{
		postData["eventId"] = eventId;
		// The field acquireEventPoint is posted under the key "acquiredPoint".
		postData["acquiredPoint"] = acquireEventPoint;
		postData["day"] = day;
		return base.Exec();
	}

	protected override void process()
	{
		EventSimulateData.Initialize(responseJsonParts);
	}
}
