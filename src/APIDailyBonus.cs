/*
 * Requests the daily bonus, then loads the DailyBonusResponse part into DailyBonusData and copies
 * its next receivable time into nextDay.
 */
using UnityEngine;
using LitJson;

/// <summary>
/// デイリーボーナス構造体
/// </summary>
public class APIDailyBonus : APIBase
{
	/// <summary>
	/// 次に受け取れる時間
	/// </summary>
	public static long nextDay = 0;


	protected override string GetUrl()
	{
		return URLs.GetAPIURL("user/dailybonus");
	}

	public static APIDailyBonus Exec(IAPIBaseEventHandler iHandler)
	{
		return APIBase.Create<APIDailyBonus>(iHandler);
	}

	protected override void process()
	{
		// Reparses the full response to reach parts.DailyBonusResponse, not the whole parts object
		// held in responseJsonParts.
		JsonData jdata = JsonMapper.ToObject(responseJson);
		DailyBonusData.Initialize(jdata["response"]["parts"]["DailyBonusResponse"].ToJson());
		nextDay = DailyBonusData.nextReceivableTime;
	}
}
