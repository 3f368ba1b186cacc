/*
 * Calls the beginner-bonus endpoint through APIBase and, after a successful response, loads the
 * response parts into BeginnerBonusData.
 */
using UnityEngine;
using LitJson;

/// <summary>
/// 初心者ボーナス構造体
/// </summary>
public class APIBeginnerBonus : APIBase
{
	/// <summary>
	/// 次に受け取れる時間
	/// </summary>
	public static long nextDay = 0;

	protected override string GetUrl()
	{
		return URLs.GetAPIURL("user/beginnerbonus");
	}

	public static APIBeginnerBonus Exec(IAPIBaseEventHandler iHandler)
	{
		return APIBase.Create<APIBeginnerBonus>(iHandler);
	}

	protected override void process()
	{
		BeginnerBonusData.Initialize(responseJsonParts);
		// nextDay keeps its previous value, initially 0, unless this response marks the bonus as
		// received.
		if (BeginnerBonusData.BeginnerBonusResponse.beginnerBonus.received == true)
		{
			nextDay = BeginnerBonusData.BeginnerBonusResponse.nextDay;
		}
	}
}
