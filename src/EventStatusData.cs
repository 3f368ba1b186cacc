using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using LitJson;

public class EventStatusData
{
	public struct EventStatusResponseData
	{
		/// <summary>
		/// イベント名
		/// </summary>
		public string eventId;
		/// <summary>
		/// デイリーのみに利用、何日目のイベント情報か
		/// </summary>
		public int currentDay;
		/// <summary>
		/// currentRankInfo and totalRankInfo are single rows. dailyRankInfo holds one row per day.
		/// </summary>
		public RankInfo currentRankInfo;
		public RankInfo totalRankInfo;
		public RankInfo[] dailyRankInfo;
	}

	public class RankInfo
	{
		/// <summary>
		/// プレイヤーのUID
		/// </summary>
		public int uid;
		/// <summary>
		/// プレイヤーの神もべ名前
		/// </summary>
		public string userName;
		/// <summary>
		/// プレイヤーの神もべサムネイル
		/// </summary>
		public string thumbnail;
		/// <summary>
		/// 経験値
		/// </summary>
		public int exp;
		/// <summary>
		/// Sent with the player's thumbnail data, like plus in the friend ranking content.
		/// </summary>
		public int plus;
		/// <summary>
		/// 螢
		/// </summary>
		public int star;
		/// <summary>
		/// 自分の Rank
		/// </summary>
		public int rank;
		/// <summary>
		/// 現在のイベント或は日次のポイント
		/// </summary>
		public int score;
		/// <summary>
		/// イベント累積ポイント
		/// </summary>
		public int rankingPoint;
		/// <summary>
		/// true：所持デッキあり
		/// </summary>
		public bool hasDeck;
	}


	/// <summary>
	/// サーバレスポンスデータ
	/// </summary>
	public static EventStatusResponseData EventStatusResponse;
	public static void Initialize(string json)
	{
		JsonMapper.ToObject<EventStatusData>(json);
		
	}


	/// <summary>
	/// 今日が何日目のイベントかを取得するよ
	/// </summary>
	/// <returns>The current day.</returns>
	public static int GetCurrentDay()
	{
		// A day count is only given for ranking type 2. Any other type, or no running schedule,
		// gives 0.
		if(EventScheduleData.GetCurrentScheduleRankingType() != 2)
		{
			return 0;
		}

		// A null or empty eventId means no status has been received, so 0 is returned instead of a
		// stale currentDay.
		if(string.IsNullOrEmpty(EventStatusResponse.eventId) == false)
		{
			return EventStatusResponse.currentDay;
		}
		return 0;
	}
}
