using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using LitJson;

public class EventScheduleData
{
	public struct EventScheduleResponseData
	{
		public Schedule[] schedules;
	}

	/// <summary>
	/// スケジュール情報
	/// </summary>
	public class Schedule
	{
		/// <summary>
		/// ランキング情報になぜかSTRING,APIは文字列が帰ってくる。
		/// </summary>
		public string eventId;
		/// <summary>
		/// イベントのタイプ（ランキングタイプ）
		/// </summary>
		public int eventType;
		/// <summary>
		/// 要約
		/// </summary>
		public string summary;
		public int rewardId;
		/// <summary>
		/// シーズン 開始日時
		/// </summary>
		public long startDate;
		/// <summary>
		/// シーズン 終了日時
		/// </summary>
		public long endDate;

		/// <summary>
		/// Parsed again on every read. A null or non-numeric eventId makes int.Parse throw here
		/// rather than return a default.
		/// </summary>
		public int areaId
		{
			get
			{
				return int.Parse(eventId);
			}
		}
	}

	/// <summary>
	/// サーバレスポンスデータ
	/// </summary>
	public static EventScheduleResponseData EventScheduleResponse;
	/// <summary>
	/// Called with the raw schedule response JSON. The lookups below read only
	/// EventScheduleResponse.
	/// </summary>
	public static void Initialize(string json)
	{
		JsonMapper.ToObject<EventScheduleData>(json);

	}
	
	
	/// <summary>
	/// 現在開催中のエリアIDが取れるよ
	/// </summary>
	/// <returns></returns>
	public static int GetCurrentEventAreaId()
	{
		Schedule schedule = GetCurrentSchedule();
		if(schedule != null)
		{
			return schedule.areaId;
		}
		// -1 means no schedule is running now. Callers compare area ids against it, so no real
		// area may use -1.
		return -1;
	}

	/// <summary>
	/// 引数のアリアがイベント開催中かどうか
	/// </summary>
	/// <param name="iAreaId">I area identifier.</param>
	public static bool GetIsCurrentEvent(int iAreaId)
	{
		return GetCurrentEventAreaId() == iAreaId;
	}

	/// <summary>
	/// 現在開催中のシーズン情報を取得するよ
	/// </summary>
	/// <returns></returns>
	public static Schedule GetCurrentSchedule()
	{
		// Null schedules means nothing has been received yet. Every lookup then gives null or -1
		// instead of throwing.
		if(EventScheduleResponse.schedules != null)
		{
			for(int i = 0; i < EventScheduleResponse.schedules.Length ; i ++)
			{
				// Both bounds are exclusive, so at exactly startDate or endDate nothing is
				// current. If ranges overlap, the first entry in array order wins.
				if(APIBase.GetEpochMills() > EventScheduleResponse.schedules[i].startDate
				   && APIBase.GetEpochMills() < EventScheduleResponse.schedules[i].endDate)
				{
					return EventScheduleResponse.schedules[i];
				}
			}
		}

		return null;
	}

	/// <summary>
	/// 現在シーズン中のランキングタイプを返すよ。シーズンスケジュールになければマイナス1
	/// </summary>
	/// <returns></returns>
	public static int GetCurrentScheduleRankingType()
	{
		Schedule schedule = GetCurrentSchedule();
		if(schedule != null)
		{
			return schedule.eventType;
		}
		return -1;
	}

	/// <summary>
	/// エリアIDからスケジュール情報を取得するよ。いなかったらヌルるよ
	/// </summary>
	/// <returns>The schecule by area identifier.</returns>
	/// <param name="iAreaId">I area identifier.</param>
	public static Schedule GetScheculeByAreaId(int iAreaId)
	{
		if(EventScheduleResponse.schedules != null)
		{
			for(int i = 0; i < EventScheduleResponse.schedules.Length; i++)
			{
				// Every entry is parsed in order. A non-numeric eventId before the match throws,
				// even if a later entry would match.
				if(int.Parse(EventScheduleResponse.schedules[i].eventId) == iAreaId)
				{
					return EventScheduleResponse.schedules[i];
				}
			}
		}
		return null;
	}

	/// <summary>
	/// エリアIDからランキングのタイプが取れるよ。
	/// </summary>
	/// <returns>The ranking type by area identifier.</returns>
	/// <param name="iAreaId">I area identifier.</param>
	public static int GetRankingTypeByAreaId(int iAreaId)
	{
		// -1 covers both an unknown area and no schedules at all.
		Schedule schedule = GetScheculeByAreaId (iAreaId);
		if(schedule != null)
		{
			return schedule.eventType;
		}
		return -1;
	}

	/// <summary>
	/// 次回開催されるシーズン情報が取れるよ
	/// </summary>
	/// <returns></returns>
	public static Schedule GetNextSchedule()
	{
		if(EventScheduleResponse.schedules != null)
		{
			for(int i = 0; i < EventScheduleResponse.schedules.Length ; i ++)
			{
				// The endDate test adds nothing when endDate is after startDate. The result is the
				// first future entry in array order, not the earliest start.
				if(APIBase.GetEpochMills() < EventScheduleResponse.schedules[i].startDate
				   && APIBase.GetEpochMills() < EventScheduleResponse.schedules[i].endDate)
				{
					return EventScheduleResponse.schedules[i];
				}
			}
		}
		
		return null;
	}

	/// <summary>
	/// エリアIDからスプライトのインデックスをゲットするよ
	/// </summary>
	/// <returns>The sprite index by area identifier.</returns>
	/// <param name="iAreaId">I area identifier.</param>
	public static int GetEventSpriteIndexByAreaId(int iAreaId)
	{
		// Only 0 or 1 is returned. Any area not running now, including an unknown one, gets the
		// next-event sprite.
		if(GetIsCurrentEvent(iAreaId))
		{
			//現在開催中
			return 0;
		}
		else
		{
			//次回開催
			return 1;
		}
	}
}
