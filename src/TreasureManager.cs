/*
 * Computes treasure-chest stock and timers from each box's healingTime, a millisecond epoch moment
 * compared against APIBase.GetEpochMills. Each method walks forward from that moment in steps of
 * TREASURE_INTERVAL times the chest's time value and counts one stock per step already reached, up
 * to the chest's stock limit. Boxes live in UserFreeData.freeData.treasureBoxes and are mostly
 * indexed in step with OmikujiMaster.ChestMaster.chestData. InitTreasureBox and AddTreasureBox
 * create the list and append boxes for newly unlocked chests.
 */
using System.Collections.Generic;
using UnityEngine;

public class TreasureManager : MonoBehaviour
{
	/* ============================================================ *
	 * 宝箱メソッド
	 * ============================================================ */
	// 宝箱が次解放される時間を取得
	public static string GetTreasureHealingTime(int iType)
	{

		//ロックレベルが解放されている場合
		if (OmikujiMaster.ChestMaster.chestData[iType].lockLevel <= OmikujiScene.GetPlayerRank())
		{
			//時間を求める
			long TimeData = UserFreeData.freeData.treasureBoxes[iType].healingTime - APIBase.GetEpochMills();

			//更にストックが溜まっているかを求める
			long resultTimeData = UserFreeData.freeData.treasureBoxes[iType].healingTime;//時間
			// Returns null while the chest is locked. Trace with now 1000, healingTime 400, step
			// 300 and limit 5: the loop counts 3 stocks and stops at 1300, giving TimeData 400 -
			// 1000 + 300 * 3 + 1 = 301.
			int stockCount = 0;//現在のストック数

			//まず解放時間を過ぎているか
			while (resultTimeData <= APIBase.GetEpochMills() &&
			//開けられるストック数を超えていないか
			stockCount < OmikujiMaster.ChestMaster.chestData[iType].stock &&
			UserFreeData.freeData.treasureBoxes[iType].healingTime != 0)
			{
				//ストック数を増やす
				stockCount++;
				//解放された時間の続きから、必要な時間分足す
				resultTimeData = resultTimeData + SystemSettings.Parameters.TREASURE_INTERVAL * OmikujiMaster.ChestMaster.chestData[iType].time;
			}

			//残ストック
			if (stockCount == OmikujiMaster.ChestMaster.chestData[iType].stock)
			{//満タンの場合
				// With the same numbers but a limit of 3, the loop stops at 3, which equals the
				// limit, so FULL is returned.
				return SystemSettings.Words.FULL;
			}
			else if (stockCount > 0)
			{//溜まっている場合
				// Moves the remaining time past the stocks already counted, so it measures until
				// the next stock rather than until the stored healingTime.
				TimeData = TimeData + SystemSettings.Parameters.TREASURE_INTERVAL *
					OmikujiMaster.ChestMaster.chestData[iType].time * stockCount + 1;
			}
			return SGUtils.getSimpleTimeStringByMilliSeconds(TimeData, true);
		}
		return null;
	}
	/// <summary>
	/// Sums ready stock over every box for the badge. Box i is matched to chestData[i] by position
	/// and checked against MyStatus rank, and a box whose healingTime is 0 adds nothing.
	/// </summary>
	public static int GetTreasureBadge()
	{
		int TotalStock = 0;
		if (UserFreeData.freeData.treasureBoxes != null &&
		OmikujiMaster.ChestMaster != null && OmikujiMaster.ChestMaster.chestData != null)
		{
			for (int i = 0; i < UserFreeData.freeData.treasureBoxes.Count; i++)
			{

				if (MyStatus.status.userRank >= OmikujiMaster.ChestMaster.chestData[i].lockLevel)
				{

					long resultTimeData = UserFreeData.freeData.treasureBoxes[i].healingTime;//時間
					int stockCount = 0;//現在のストック数
					while (resultTimeData <= APIBase.GetEpochMills() &&
					stockCount < OmikujiMaster.ChestMaster.chestData[i].stock)
					{
						if (UserFreeData.freeData.treasureBoxes[i].healingTime != 0)
						{
							resultTimeData = resultTimeData + SystemSettings.Parameters.TREASURE_INTERVAL * OmikujiMaster.ChestMaster.chestData[i].time;
							TotalStock++;
							stockCount++;
						}
						else
						{
							break;
						}
					}
				}
			}
		}
		return TotalStock;
	}

	//ストック数を求める
	public static int GetTreasureStockCount(int iType)
	{
		// Returns 0 when the chest is locked, when the list or the master is missing, or when
		// healingTime is 0.
		int stockCount = 0;
		if (UserFreeData.freeData.treasureBoxes != null &&
		OmikujiMaster.ChestMaster != null &&
		OmikujiScene.GetPlayerRank() >= OmikujiMaster.ChestMaster.chestData[iType].lockLevel)
		{
			//宝箱の番号を割り出す
			int count = 0;
			// Takes the last box whose type equals iType; if none matches, it falls back to box 0.
			for (int f = 0; f < UserFreeData.freeData.treasureBoxes.Count; f++)
			{
				if (UserFreeData.freeData.treasureBoxes[f].type == iType)
				{
					count = f;
				}
			}
			long resultTimeData = UserFreeData.freeData.treasureBoxes[count].healingTime;//時間

			//現在のストック数
			int scount = 0;
			// stockCount and scount rise together, so their values are always equal.
			while (resultTimeData <= APIBase.GetEpochMills() &&
			//開けられるストック数を超えていないか
			scount < OmikujiMaster.ChestMaster.chestData[iType].stock)
			{
				if (UserFreeData.freeData.treasureBoxes[count].healingTime != 0)
				{
					//解放された時間の続きから、必要な時間分足す
					resultTimeData = resultTimeData + SystemSettings.Parameters.TREASURE_INTERVAL * OmikujiMaster.ChestMaster.chestData[iType].time;
					stockCount++;
					scount++;
				}
				else
				{
					break;
				}
			}
		}
		return stockCount;
	}
	//前回ストック数を求める
	public static int GetBeforeTreasureStockCount(int iType)
	{
		// Starts from OmikujiScene.GetBeforeHealingTime instead of the stored time, yet still
		// stops when the stored box's healingTime is 0.
		int stockCount = 0;
		if (UserFreeData.freeData.treasureBoxes != null &&
		OmikujiMaster.ChestMaster != null &&
		MyStatus.status.userRank >= OmikujiMaster.ChestMaster.chestData[iType].lockLevel)
		{
			long resultTimeData = OmikujiScene.GetBeforeHealingTime(iType);//時間
			if (resultTimeData == 0)
			{
				return 0;
			}
			//現在のストック数
			int scount = 0;
			while (resultTimeData <= APIBase.GetEpochMills() &&
			//開けられるストック数を超えていないか
			scount < OmikujiMaster.ChestMaster.chestData[iType].stock)
			{
				if (UserFreeData.freeData.treasureBoxes[iType].healingTime != 0)
				{
					//解放された時間の続きから、必要な時間分足す
					resultTimeData = resultTimeData + SystemSettings.Parameters.TREASURE_INTERVAL * OmikujiMaster.ChestMaster.chestData[iType].time;
					stockCount++;
					scount++;
				}
				else
				{
					break;
				}
			}
		}
		return stockCount;
	}
	// 右上の数
	public static long GetTreasureStockTime(int iType)
	{
		// Returns the milliseconds until the next stock, 0 when full and -1 when locked or data is
		// missing. With now 1000, healingTime 400, step 300 and limit 5, it returns 1300 - 1000 =
		// 300.
		int stockCount = 0;
		if (UserFreeData.freeData.treasureBoxes != null &&
		OmikujiMaster.ChestMaster != null &&
		MyStatus.status.userRank >= OmikujiMaster.ChestMaster.chestData[iType].lockLevel)
		{
		
			long resultTimeData = UserFreeData.freeData.treasureBoxes[iType].healingTime;//時間
			//現在のストック数
			int scount = 0;
			while (resultTimeData <= APIBase.GetEpochMills() &&
			//開けられるストック数を超えていないか
			scount < OmikujiMaster.ChestMaster.chestData[iType].stock)
			{
				if (UserFreeData.freeData.treasureBoxes[iType].healingTime != 0)
				{
					//解放された時間の続きから、必要な時間分足す
					resultTimeData = resultTimeData + SystemSettings.Parameters.TREASURE_INTERVAL * OmikujiMaster.ChestMaster.chestData[iType].time;
					stockCount++;
					scount++;
				}
				else
				{
					break;
				}
			}
			// A stock limit of 0 counts as full at once.
			if (scount == OmikujiMaster.ChestMaster.chestData[iType].stock)
			{
				return 0;
			}
			else
			{
				return resultTimeData - APIBase.GetEpochMills();
			}
		}
		return -1;
	}

	/* ============================================================ *
	 * 宝箱メソッド
	 * ============================================================ */
	public static UserFreeData.TREASURE_BOX InitTreasure(int itype, int iExp, long iHealingTime)
	{
		// Builds a box without adding it to any list.
		UserFreeData.TREASURE_BOX treasureBox = new UserFreeData.TREASURE_BOX();
		treasureBox.type = itype;
		treasureBox.exp = iExp;
		treasureBox.healingTime = iHealingTime;

		return treasureBox;
	}
	/// <summary>
	/// Indexes by list position, not by the box's type field.
	/// </summary>
	public static int GetTreasureBoxExp(int iType)
	{
		return UserFreeData.freeData.treasureBoxes[iType].exp;
	}

	public static void InitTreasureBox()
	{
		// An existing list, even an empty one, is left untouched.
		if (UserFreeData.freeData.treasureBoxes == null)
		{
			UserFreeData.freeData.treasureBoxes = new List<UserFreeData.TREASURE_BOX>();
		}
	}

	public static void AddTreasureBox()
	{
		if (UserFreeData.freeData.treasureBoxes != null)
		{
			// If the list already holds more boxes than chestData has entries, the loop below
			// never runs.
			if (OmikujiMaster.ChestMaster.chestData.Length != UserFreeData.freeData.treasureBoxes.Count)
			{
				List<UserFreeData.TREASURE_BOX> addTreasureBoxes = new List<UserFreeData.TREASURE_BOX>();
				// Adds only boxes missing from the end of the list; adding stops at the first
				// locked one so indexes stay matched to chestData.
				for (int i = UserFreeData.freeData.treasureBoxes.Count; i < OmikujiMaster.ChestMaster.chestData.Length; i++)
				{
					if(OmikujiMaster.ChestMaster.chestData[i].lockLevel <= MyStatus.status.userRank)
					{
						// The first stock is due after the chest's time in minutes, so time 5
						// gives now + 300000 ms.
						addTreasureBoxes.Add(InitTreasure(i, 0, APIBase.GetEpochMills() + OmikujiMaster.ChestMaster.chestData[i].time * 60 * 1000));
					}
					else
					{
						break;
					}
				}
				if (addTreasureBoxes.Count > 0)
				{
					UserFreeData.freeData.treasureBoxes.AddRange(addTreasureBoxes);
				}
			}
		}
	}
}
