/*
 * Shows draw results in a scrolling grid and, on closing, opens item dialogs for any bonus items
 * of the drawn gacha.
 */
using UnityEngine;
using UnityEngine.UI;

public class GachaResultDialog : BaseDialog {
	public InfiniteScroll infiniteScroll;
	public ItemControllerLimited itemController;


	public override void PreInitialize()
	{
		isIgnorePressBack = true;

		int num = 0;
		// Rows of four, rounded up: 10 results give 3 rows and 8 give 2.
		if (GachaResultData.DrawResponse.resultItems.Length % 4 == 0) {
			num = GachaResultData.DrawResponse.resultItems.Length / 4;
		} else {
			num = GachaResultData.DrawResponse.resultItems.Length / 4 + 1;
		}
		itemController.SetMax(num);
		infiniteScroll.Initialize();
	}

	void onLoaded(bool success, Object obj) {
		DecWaitInitializeCount();
	}

	public override void Initialize()
	{
	}

	public void OnCloseDialog()
	{

		OnPressClose();

		if (GachaAnimationDialog.Instance != null) { 
			GachaAnimationDialog.Instance.CloseForAnimation();
		}
		bool isItemOpened = false;
		// Looks up the drawn gacha by id and shows one GotItemDialog per bonus item; a matching
		// entry with no bonus items does not end the search.
		for(int i=0; i<GachaList.GachaResponse.gachaList.Length; i++){
			if (GachaList.GachaResponse.gachaList[i].gachaId == APIGachaDraw.DrawedGacha.gachaId){
				if(GachaList.GachaResponse.gachaList[i].bonusItems.Length>0){
					for(int j=0; j<GachaList.GachaResponse.gachaList[i].bonusItems.Length; j++){
						Reward reward = new Reward(GachaList.GachaResponse.gachaList[i].bonusItems[j]);
						GotItemDialog.Show(reward);
						isItemOpened = true;
					}
					break;
				}
			}
		}
		// When no bonus dialog was opened, the stored bonus-opened data is cleared.
		if(isItemOpened==false){
			MyStatus.status.GachaBonusOpenedData.Clear();
		}
	}

	public override void OnPressBack()
	{
		OnCloseDialog();
	}
}
