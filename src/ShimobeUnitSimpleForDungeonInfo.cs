/*
 * Fills a dungeon-info scroll item from the enemy at the given index. The boss marker shows only
 * when the enemy's data marks a boss, and one wait count is released when no enemy is found.
 */
using UnityEngine;

public class ShimobeUnitSimpleForDungeonInfo : ShimobeUnitSimple {

	[SerializeField] GameObject BossIcon;
	
	public override void UpdateItem(InfiniteScroll parent, int count) {
		index = count;		
		OnInitializedDelegate = parent.DecWaitInitializeCount;
		
		DungeonData.ENEMY_DATA enData = DungeonInfoUnit.Instance.GetEnemyByIndex(count);
		if (enData != null) {
			InitializeByEnemyId(enData.id);
			EnemyData.ENEMY_DATA data = EnemyData.GetEnmyDataByEnemyId(enData.id);
			if (data != null) {
				BossIcon.SetActive(data.isBoss);
			}
			else {
				BossIcon.SetActive(false);
			}
		}
		else {
			DecWaitInitializeCount(1);
		}
	}
}
