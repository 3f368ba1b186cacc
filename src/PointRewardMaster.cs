/*
 * Loads point rewards per event area from JSON and works out which rewards a point gain unlocks.
 * Initialize stores each reward's position in index. GetPosIndexByPoint finds the highest reward
 * reached, and GetPointRewadByGotPoint returns the rewards between two such positions.
 */
using UnityEngine;
using LitJson;


//　報酬情報
public class PointRewardMaster
{
	public  class POINT_REWARD										// イベント別報酬
	{
		public int 			areaId;									// イベントエリアID
		public REWARD[]		pointRewardData;						// 報酬情報
	}

	public  class REWARD
	{
		public int			eventPoint;								// 報酬に必要な獲得ポイント数
		public int 			itemType;								// 報酬種別ID
		public int 			itemId;									// 報酬アイテムID
		public int 			itemCount;								// 報酬アイテム所持数
		public int			index;									// 報酬インデックス
		public bool			isShownAnimation;						// 報酬獲得モーション表示済みフラグ	
		public bool			isGotNow;								// 今回獲得した報酬かどうか
	}
	
	// マスターデータ
	public static POINT_REWARD[] pointRewardMaster;

	// 初期化-------------------------------------------------------------
	public static void Initialize(string json)
	{
		PointRewardMaster data = JsonMapper.ToObject<PointRewardMaster>(json);

		for (int j = 0; j < pointRewardMaster.Length; j++)
		{
			for (int i = 0; i < pointRewardMaster[j].pointRewardData.Length; i++)
			{
				pointRewardMaster[j].pointRewardData[i].index = i;	
			}
		}
	}

    // イベントエリアIdから報酬を返す
	public static POINT_REWARD GetPointRewardByAreaId(int iAreaId)
	{
		for (int i = 0; i < pointRewardMaster.Length; i++)
		{
			if (pointRewardMaster[i].areaId == iAreaId)
			{
				return pointRewardMaster[i];
			}
		}
		return null;
	}

	// ポイントから報酬見込みを返す
	public static int GetPosIndexByPoint(int iAreaId , long iPoint)
	{
		POINT_REWARD reward = GetPointRewardByAreaId(iAreaId);
		if (reward != null)
		{
			// Scans from the end, so the result is the last reward whose eventPoint is reached. It
			// returns -1 for an unknown area or when no reward is reached.
			for (int i = reward.pointRewardData.Length-1; i >= 0; i--)
			{
				if (iPoint >= reward.pointRewardData[i].eventPoint)
				{
					return i;
				}
			}
		}

		return -1;
	}

	// ポイントから獲得報酬を返す
	public static REWARD[] GetPointRewadByGotPoint(int iAreaId , long iFromPoint , long iToPoint)
	{
		POINT_REWARD reward = GetPointRewardByAreaId(iAreaId);

		if (reward != null)
		{
			int fromIndex = GetPosIndexByPoint(iAreaId , iFromPoint);
			int toIndex = GetPosIndexByPoint(iAreaId , iToPoint);
			
			// For example, with thresholds 100, 200 and 300 and points going from 150 to 320, the
			// indices are 0 and 2, which yields the rewards at 1 and 2. When no new threshold is
			// crossed, the method returns null rather than an empty array.
			if (toIndex > fromIndex)
			{
				REWARD[] getReaward = new REWARD[toIndex - fromIndex];
				for (int i = 0; i < toIndex - fromIndex; i++)
				{	
					getReaward[i] = reward.pointRewardData[fromIndex+i+1];
				}
				return getReaward;
			}
		}		

		return null;
	}
}
