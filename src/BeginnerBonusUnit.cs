/*
 * Scroll row that shows a group of bonus days. Slot j shows list entry count*4+j, and slots past
 * the end of the list are hidden. Each active slot adds one to the wait count and later reports
 * back through OnInitializedOne. The content is then shifted by the number of active cells: four
 * cells give x = 232 - 234 = -2, and one cell gives x = 232.
 */
using UnityEngine;
using UnityEngine.UI;

public class BeginnerBonusUnit : InfiniteScrollBaseItem
{
	[SerializeField]
	RectTransform content;
	[SerializeField]
	GameObject[] item;

	public override void UpdateItem( InfiniteScroll parent, int count ){
		int itemCount = 0;
		// The row passes its own completion to the parent scroll's DecWaitInitializeCount.
		OnInitializedDelegate = parent.DecWaitInitializeCount;

		// アイテム数でOn/Off
		for (int j = 0; j < item.Length; j++) {
			// Same index test as the second loop, so every counted slot is initialized exactly
			// once.
			if( count * 4 + j < BeginnerBonusData.BeginnerBonusResponse.beginnerBonus.beginnerBonusList.Length) {
				item[j].SetActive(true);
				IncWaitInitializeCount(1);
				itemCount++;
			} else {
				item[j].SetActive(false);
			}
		}
		// Every count is added in the first loop before any Initialize starts, so the counter
		// covers all active cells before any of them can report back.
		for( int j = 0; j < item.Length; j++) {
			
			if (count * 4 + j < BeginnerBonusData.BeginnerBonusResponse.beginnerBonus.beginnerBonusList.Length) {
				item[ j ].GetComponent<BeginnerBonusScript>().Initialize( 
					BeginnerBonusData.BeginnerBonusResponse.beginnerBonus.beginnerBonusList[ count * 4 + j ],
					OnInitializedOne );
			}
		}
		// アイテム数で中央にして表示する
		content.anchoredPosition = new Vector2( 232 - ( 78 * ( itemCount - 1) ), content.anchoredPosition.y );
	}
	
	private void OnInitializedOne( ){
		DecWaitInitializeCount( 1 );
	}
}
