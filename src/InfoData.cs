using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using LitJson;

public class InfoData
{
	/// <summary>
	/// 情報を受け取るよ
	/// </summary>
	public struct Info
	{
		public string reviewUrl;
		public bool linked;
		public bool named;
		public bool receivableReplayBonus;
		public bool dailyBonusDebugMode;
		public bool limitedBonusDebugMode;
		public int campaignId;
        public long campaignEndTime;
		public long startingDate;
	}


	/// <summary>
	/// 情報を受け取るよ
	/// </summary>
	public struct LastWeekReward
	{
		/// <summary>
		/// 報酬を付与するインターフェースのタイプ(ただし現在isSystemByでしか付与しない前提）
		/// </summary>
		public int messageType;
		/// <summary>
		/// 付与するリソースID
		/// </summary>
		public int itemId;
		/// <summary>
		/// 付与する数量
		/// </summary>
		public int num;
	}

	/// <summary>
	/// サーバレスポンスデータ
	/// </summary>
	public static Info SystemInfoResponse;

	/// <summary>
	/// Called with the raw info response JSON. Readers use SystemInfoResponse.
	/// </summary>
	public static void Initialize(string json)
	{
		JsonMapper.ToObject<InfoData>(json);
	}

	/// <summary>
	/// ビギナーかどうかを取得するよ
	/// </summary>
	/// <returns><c>true</c>, if begginer was iised, <c>false</c> otherwise.</returns>
	public static bool GetIsBegginer()
	{
		long now = APIBase.GetEpochMills();
		// BEGINNER_DAY days converted to milliseconds: 7 days is 604,800,000 ms. The 1000L keeps
		// the product in long and avoids int overflow.
		long finish = InfoData.SystemInfoResponse.startingDate + (SystemSettings.Parameters.BEGINNER_DAY * 1000L * 60L * 60L * 24L);
		// The end is exclusive. At exactly startingDate plus the window the player is no longer a
		// beginner.
		return (now < finish);
	}
}
