/*
 * Fills one row of the item list with up to five item cells from the scene's item data list,
 * hiding cells past its end. Each shown cell's icon load releases one wait, and the row reports to
 * the scroll parent when all of them are done.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemLineUnit : InfiniteScrollBaseItem {
	public static ItemLineUnit Instance;

	public ItemUnit[] itemUnits;

	public override void UpdateItem(InfiniteScroll parent, int count) {
		index = count;

		OnInitializedDelegate = new OnInitialized (parent.DecWaitInitializeCount);

		for (int i = 0; i < itemUnits.Length; i++) {
			// Row count covers list indices count*5 to count*5+4; row 3 covers 15 to 19. Each wait
			// is counted just before its own cell starts loading.
			if (count * 5 + i < ItemListScene.Instance.itemDataList.Count) {
				IncWaitInitializeCount ();
				itemUnits [i].gameObject.SetActive (true);
				itemUnits [i].Initialize (ItemListScene.Instance.itemDataList [count * 5 + i], OnInitializedItemUnit);
			} else {
				itemUnits [i].gameObject.SetActive (false);
			}
		}
	}

	private void OnInitializedItemUnit() {
		DecWaitInitializeCount ();
	}

	public void SetSelected(ItemListScript iSelectedTarget, bool iIsClick) {
		for(int i = 0; i < itemUnits.Length; i++) {

		}
	}

	/// <summary>
	/// Re-reads each cell's owned count from the player status without reloading icons.
	/// </summary>
	public void RefreshItemCount() {
		for (int i = 0; i < itemUnits.Length; i++) {
			itemUnits [i].RedrawHaveCount ();
		}
	}

	public void OnClickItemInfoDisabler() {
		ItemInfoUnit.HideItemInfo ();
	}

}
