/*
 * Fills one row of the scrolling daily-bonus list with up to LINE_COUNT bonus cells taken from the
 * bonus sheet, hiding cells past the end of the sheet. Each shown cell reports back through
 * OnInitializedOne when its icon load finishes, and the row reports to the scroll parent through
 * the delegate set at the top of UpdateItem.
 */
using UnityEngine;

public class DailyBonusLineUnit : InfiniteScrollBaseItem {

	[SerializeField]
	private RectTransform content;

	public static int LINE_COUNT = 6;

	[SerializeField]
	private DailyBonusUnit[] item;

	public override void UpdateItem(InfiniteScroll parent, int count) {
		int itemCount = 0;
		
		OnInitializedDelegate = new OnInitialized (parent.DecWaitInitializeCount);
		
		for(int i = 0; i < item.Length; i++) {
			// Row count covers sheet indices count*LINE_COUNT+i; with LINE_COUNT 6, row 2 covers
			// indices 12 to 17.
			if (count * LINE_COUNT + i < DailyBonusData.sheet.bonusItems.Length) {
				IncWaitInitializeCount();
				item[i].gameObject.SetActive(true);
				itemCount++;
			} else {
				item[i].gameObject.SetActive(false);
			}
		}

		// Waits for all shown cells are counted in the first loop, before any cell starts loading
		// in this one, so a load callback can never decrement a count that is missing later cells.
		for (int i = 0; i < item.Length; i++) {
			if (count * LINE_COUNT + i < DailyBonusData.sheet.bonusItems.Length) {
				item[i].GetComponent<DailyBonusUnit>().Initialize (DailyBonusData.sheet.bonusItems[count * LINE_COUNT + i], OnInitializedOne);
			}
		}
	}

	public void StartGetAnimation() {
		for (int i = 0; i < item.Length; i++) {
			item [i].StartGetAnimation ();
		}
	}

	private void OnInitializedOne() {
		DecWaitInitializeCount ();
	}
}
