/*
 * Fills one row of the limited-bonus dialog with up to four bonus cells from the response list. It
 * counts a wait for each shown cell and centers the row's content by the number of cells shown.
 */
using UnityEngine;

public class LimitedBonusUnit : InfiniteScrollBaseItem {

	[SerializeField]
	private RectTransform content;

	[SerializeField]
	private GameObject[] item;

	public override void UpdateItem(InfiniteScroll parent, int count) {
		int itemCount = 0;

		OnInitializedDelegate = new OnInitialized (parent.DecWaitInitializeCount);

		for (int i = 0; i < item.Length; i++) {
			// Row count covers list indices count*4 to count*4+3. All waits are counted here,
			// before any cell loads in the loop below.
			if (count * 4 + i < LimitedBonusData.LimitedBonusResponse.limitedBonus.limitedBonusList.Length) {
				IncWaitInitializeCount ();
				item [i].SetActive (true);	
				itemCount++;
			} else {
				item [i].SetActive (false);
			}
		}
		for (int i = 0; i < item.Length; i++) {
			if (count * 4 + i < LimitedBonusData.LimitedBonusResponse.limitedBonus.limitedBonusList.Length) {
				item [i].GetComponent<LimitedBonusScript> ().Initialize (LimitedBonusData.LimitedBonusResponse.limitedBonus.limitedBonusList [count * 4 + i], OnInitializedOne);
			} 
		}

		// アイテム数によってx座標を決める
		content.anchoredPosition = new Vector2 (232 - 78 * (itemCount - 1), content.anchoredPosition.y);
	}

	private void OnInitializedOne() {
		DecWaitInitializeCount ();
	}
}
