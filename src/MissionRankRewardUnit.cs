/*
 * Fills one scroll row with several rank reward items, taking rewards from consecutive
 * MissionRankMaster entries and hiding items past the end of the table.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

public class MissionRankRewardUnit : InfiniteScrollBaseItem 
{
	[SerializeField]
	private MissionRankRewardItemUnit[] Items;
	
	public override void UpdateItem( InfiniteScroll parent , int count )
	{
		index = count;

		OnInitializedDelegate = parent.DecWaitInitializeCount;

		MissionRankMaster.MissionRankData[] missionRankDatas = MissionRankMaster.missionRankMaster;

		for( int i = 0 ; i < Items.Length ; i ++ )
		{
			// Rows start at entry 1: with three items, row 0 uses entries 1 to 3 and row 2 uses
			// entries 7 to 9.
			int rankIndex = count * Items.Length + i + 1;

			if( missionRankDatas.Length > rankIndex )
			{
				IncWaitInitializeCount();
				Items[i].gameObject.SetActive( true );
				Items[i].Initialize( rankIndex , missionRankDatas[rankIndex].reward , OnInitializedReward);
			}
			else
			{
				Items[i].gameObject.SetActive( false );
			}
		}
	}

	void OnInitializedReward( bool success , UnityEngine.Object obj )
	{
		DecWaitInitializeCount();
	}
}
