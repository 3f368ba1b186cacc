/*
 * Shows one small shimobe icon as a scroll item. The icon comes from given shimobe data, from the
 * user's shimobe with an id, or from an enemy's first wave resource. The scroll paths add one to
 * the wait count before loading and remove it in the load callback, or remove one at once when the
 * lookup fails. InitializeByShimobeData reports through its own callback instead.
 */
using UnityEngine;

public class ShimobeUnitSimple : InfiniteScrollBaseItem {

	[SerializeField] protected TextureLoader iconObj;

	protected ShimobeData MyShimobeData;

	public void InitializeByShimobeId(int iShimobeId) {

		MyShimobeData = new ShimobeData();
		MyShimobeData = MyStatus.status.GetUserShimobeData(iShimobeId);

		if (MyShimobeData != null) {
			InitializeForInfiniteScroll(MyShimobeData.ResourceName);
		}
		else {
			DecWaitInitializeCount(1);
		}
	}

	public void InitializeByShimobeData(ShimobeData iShimobeData, InfiniteScrollBaseItem.OnInitialized iOnInitialized) {
		MyShimobeData = iShimobeData;
		OnInitializedDelegate = iOnInitialized;

		if (MyShimobeData == null) {
			if (OnInitializedDelegate != null) {
				OnInitializedDelegate();
			}
		}
		else {
			string resName = MyShimobeData.ResourceName;
			iconObj.LoadImage(URLs.GetShimobeTextureURL(resName, URLs.TEXTURE_SIZE.small), OnLoaded);			
		}
		return;
	}

	public void InitializeByEnemyId(int iEnemyId) {
		
		EnemyData.ENEMY_DATA enData = EnemyData.GetEnmyDataByEnemyId(iEnemyId);
		
		if (enData != null) {
			// Only the first wave entry's resource is used for the icon.
			InitializeForInfiniteScroll(enData.enemyWaveData[0].resourceName);
		}
		else {
			DecWaitInitializeCount(1);
		}
	}
	
	void InitializeForInfiniteScroll(string iResourceName) {
		IncWaitInitializeCount(1);
		
		iconObj.LoadImage(URLs.GetShimobeTextureURL(iResourceName, URLs.TEXTURE_SIZE.small), OnLoadedForInfiniteScroll);
	}

	void OnLoaded(bool iSuccess, Object obj) {
		if (OnInitializedDelegate != null) {
			OnInitializedDelegate();
		}
	}
	
	void OnLoadedForInfiniteScroll(bool iSuccess, Object obj) {
		DecWaitInitializeCount(1);
	}
	
	public override void UpdateItem(InfiniteScroll parent, int count) {
	}
}
