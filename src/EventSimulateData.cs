/*
 * Keeps the server's event simulation result in one static field: the player's rank and points
 * before and after, plus a next rank with its point value; Initialize hands the JSON to LitJson.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using LitJson;

/// <summary>
/// イベントシミュレートデータ
/// </summary>
public class EventSimulateData
{
	/// <summary>
	/// サーバレスポンスデータ
	/// </summary>
	public struct EventSimulateResponseData
	{
		public string eventId;
		public int beforeRank;
		public long beforePoint;
		public int afterRank;
		public long afterPoint;
		public int nextRank;
		public long nextPoint;
	}

	/// <summary>
	/// サーバレスポンスデータ
	/// </summary>
	public static EventSimulateResponseData EventSimulateResponse;
	public static void Initialize(string json)
	{
		JsonMapper.ToObject<EventSimulateData>(json);

	}
}
