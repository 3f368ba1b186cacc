/*
 * Groups the event requests, which share one pattern: a static Exec stores its arguments in static
 * fields and creates the request, the coroutine Exec copies them into postData before running the
 * base request, and process loads the reply parts into a matching data class. Since the arguments
 * are static, a second call before the first request runs overwrites them. The friend ranking
 * request keeps nothing from its reply, and the ranking request also updates the player's weekly
 * rank.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using LitJson;

/// <summary>
/// Fetches an event deck for a given event, user and day.
/// </summary>
public class APIEventDeck : APIBase
{
	private static string EventId;
	private static long Uid;
	private static int Day;

	protected override string GetUrl()
	{
		return URLs.GetAPIURL("event/deck");
	}

	public static APIEventDeck Exec(IAPIBaseEventHandler iHandler,string iEventId, long iUid, int iDay)
	{
		EventId = iEventId;
		Uid = iUid;
		Day = iDay;
		return APIBase.Create<APIEventDeck>(iHandler);
	}

	public override IEnumerator Exec()
	{
		postData["eventId"] = EventId;
		// The uid argument is posted under the deckUid key.
		postData["deckUid"] = Uid;
		postData["day"] = Day;

		return base.Exec();
	}

	protected override void process()
	{
		EventDeckData.Initialize(responseJsonParts);
	}
}

/// <summary>
/// Requests the event ranking among the player's Facebook friends.
/// </summary>
public class APIEventFriendRanking : APIBase
{
	protected override string GetUrl()
	{
		return URLs.GetAPIURL("event/friend/ranking");
	}

	public static APIEventFriendRanking Exec(IAPIBaseEventHandler iHandler)
	{
		return APIBase.Create<APIEventFriendRanking>(iHandler);
	}

    public override System.Collections.IEnumerator Exec()
    {
        // Converts the id list through JSON into a MiniJSON list before adding it to the post
        // body.
        string lFuidListStr = JsonMapper.ToJson(MyStatus.status.facebookIdList);
		postData["fuidList"] = MiniJSON.Json.Deserialize(lFuidListStr);
		return base.Exec();
    }

	/// <summary>
	/// Keeps nothing from the reply; success still runs the handlers.
	/// </summary>
	protected override void process()
	{
	}
}

/// <summary>
/// Requests event info with no extra post fields; the Exec override only calls the base.
/// </summary>
public class APIEventInfo : APIBase
{
	protected override string GetUrl()
	{
		return URLs.GetAPIURL("event/info");
	}

	public static APIEventInfo Exec(IAPIBaseEventHandler iHandler)
	{
		return APIBase.Create<APIEventInfo>(iHandler);
	}

	public override IEnumerator Exec()
	{
		return base.Exec();
	}

	protected override void process()
	{
		EventInfoData.Initialize(responseJsonParts);
	}
}

/// <summary>
/// Requests the player's points for a given event id.
/// </summary>
public class APIEventPoint : APIBase
{
	private static string EventId;

	protected override string GetUrl()
	{
		return URLs.GetAPIURL("event/point");
	}

	public static APIEventPoint Exec(IAPIBaseEventHandler iHandler ,string iEventId)
	{
		EventId = iEventId;
		return APIBase.Create<APIEventPoint>(iHandler);
	}

	public override IEnumerator Exec()
	{
		postData["eventId"] = EventId;
		return base.Exec();
	}

	protected override void process()
	{
		EventPointData.Initialize(responseJsonParts);
	}
}

/// <summary>
/// Requests one page of event ranking for a day, using the shared page size.
/// </summary>
public class APIEventRanking : APIBase
{
    private static int page;
    private static int day;

	protected override string GetUrl()
	{
		return URLs.GetAPIURL("event/ranking");
	}

    /// <summary>
    /// iDay defaults to 0, and only that value updates the weekly rank in process.
    /// </summary>
    public static APIEventRanking Exec(APIBase.IAPIBaseEventHandler iHandler, int pageIndex, int iDay = 0)
    {
        page = pageIndex;
        day = iDay;
        return APIBase.Create<APIEventRanking>(iHandler);
    }

	public override IEnumerator Exec()
	{
        postData["page"] = page;
        postData["size"] = EventRankingScene.PAGESIZE;
        postData["day"] = day;
        return base.Exec();
	}

    protected override void process()
    {
        EventRankingData.Initialize(responseJsonParts);
        // Any other day fills EventRankingData alone and leaves weeklyRank as it was.
        if (day == 0)
        {
			MyStatus.status.weeklyRank = EventRankingData.EventRankingResponse.selfInfo.rank;
        }
    }
}

/// <summary>
/// Requests the event reward for an event id and day.
/// </summary>
public class APIEventReward : APIBase
{
    private static string eventId;
    private static int day;

    protected override string GetUrl()
    {
		return URLs.GetAPIURL("event/reward");
    }

    public static APIEventReward Exec(APIBase.IAPIBaseEventHandler iHandler, int iEventId, int iDay = 0)
    {
        // The int id is stored as a string, so it is posted as a JSON string.
        eventId = iEventId.ToString();
        day = iDay;
        return APIBase.Create<APIEventReward>(iHandler);
    }

    public override System.Collections.IEnumerator Exec()
    {
        postData["eventId"] = eventId;
        postData["day"] = day;
        return base.Exec();
    }

    /// <summary>
    /// Returns the day from the latest Exec call, shared by all instances rather than tied to one
    /// request.
    /// </summary>
    public static int GetDay()
    {
        return day;
    }

    protected override void process()
    {
        EventRewardData.Initialize(responseJsonParts);
    }
}

/// <summary>
/// Requests the event schedule with no extra post fields and loads the reply parts into
/// EventScheduleData.
/// </summary>
public class APIEventSchedule : APIBase
{
	protected override string GetUrl()
	{
		return URLs.GetAPIURL("event/schedule");
	}

	public static APIEventSchedule Exec(IAPIBaseEventHandler iHandler)
	{
		return APIBase.Create<APIEventSchedule>(iHandler);
	}

	public override IEnumerator Exec()
	{
		return base.Exec();
	}

	protected override void process()
	{
		EventScheduleData.Initialize(responseJsonParts);
	}
}
