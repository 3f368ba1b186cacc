/*
 * Shows the unlock screen for one creature's next unlock stage and decides which buttons the
 * player may use. The static Show instantiates the prefab, stores the creature data and save flag
 * on it, and hands it to DialogManager. PreInitialize reads that data to fill the price and the
 * required-item list, and to enable blocking buttons and warnings. The item and gem press handlers
 * repeat the status and cost checks before opening DappiConfirmDialog. On success OnComplete
 * reports through the static delegate and closes this dialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DappiInfoDialog : BaseDialog
{
	public static DappiInfoDialog Instance = null;

	public delegate void OnCompleteDelegate( bool iSuccess );

	/// <summary>
	/// Static, so each Show call replaces the callback of any earlier instance; OnComplete invokes
	/// it with true.
	/// </summary>
	public static OnCompleteDelegate onCompleteDelegate;

    public GameObject[] dappiItemUnit;
	public TextureLoader GemIcon;

	public Text description;
	public Text attention;
	public Text priceText;
	public ShimobeData shimobeData;
    private bool IsSave;

	public GameObject disableButton1;
	public GameObject disableButton2;

	public GameObject itemButton;
	public GameObject gemButton;

	public ItemInfoUnit itemInfoUnit;

	//	共通ページ表示
	public static GameObject Show ( ShimobeData data, OnCompleteDelegate OnComplete=null, bool isSave = true)
	{
		GameObject obj = Instantiate(Resources.Load("Prefabs/UI/Dialog/DappiInfoDialog")) as GameObject;
		obj.GetComponent<DappiInfoDialog>().shimobeData = data;
		obj.GetComponent<DappiInfoDialog>().IsSave = isSave;
		onCompleteDelegate = OnComplete;

		DialogManager.Instance.Show(obj, true);
		return obj;
	}


	//最初に１度だけ実行
	public override void PreInitialize()
	{
		// Instance is overwritten by each newly initialized dialog.
		Instance = this;
		
		description.text = SystemSettings.Words.Descriptions.DAPPI_INFO;
		attention.text = string.Empty;
		disableButton1.SetActive(false);
		disableButton2.SetActive(false);

		// Price and item list both depend on the creature id and its current unlock count, so they
		// describe the next stage only.
		priceText.text = DappiLockItemMaster.GetDappiLockPrice((int)shimobeData.shimobeId, shimobeData.DappiCount).ToString();

        List<DappiLockItemMaster.DAPPI_LOCK_ITEM> items = DappiLockItemMaster.GetDappiLockItems((int)shimobeData.shimobeId, shimobeData.DappiCount);
        // Slots beyond the item count are hidden; with 3 slots and 2 items, slot 2 is deactivated.
        for (int i = 0; i < dappiItemUnit.Length; i++)
        {
            if (items.Count > i)
            {
                this.dappiItemUnit[i].GetComponent<DappiItemUnit>().Initialize(items[i]);
            }
            else {
                dappiItemUnit[i].SetActive(false);
            }
        }
        
       

		// The gem route is off either for this creature or globally.
		bool isDisableGemDappi = ShimobeMaster.GetIsDisableGemDappi((int)shimobeData.shimobeId) || !SystemSettings.Parameters.ENABLE_GEMDAPPI;
		if ( isDisableGemDappi ) {
			gemButton.SetActive( false );
			// With the gem button gone, the blocking button and the item button move to x = 0,
			// keeping their y.
			disableButton2.GetComponent<RectTransform>().anchoredPosition = new Vector2( 0.0f, disableButton2.GetComponent<RectTransform>().anchoredPosition.y );			
			itemButton.GetComponent<RectTransform>().anchoredPosition = new Vector2( 0.0f, itemButton.GetComponent<RectTransform>().anchoredPosition.y );
			// A failing unlock status covers the item button and shows the general attention text
			// instead of checking items.
			if (shimobeData.CheckDappi ()!= ShimobeData.DappiStatus.Success)
			{
				attention.text = SystemSettings.Words.Descriptions.DAPPI_INFO_ATTENTION;
				disableButton2.SetActive(true);
			}
			else {
				bool isEnough = true;
                // Any single required item the player lacks enough of stops the loop and blocks
                // the item route.
                for(int i=0;i<items.Count;i++){
                    if (!SGUtils.GetIsEnoughPrice(3, items[i].Value, items[i].Id))
                    {
                        isEnough = false;
                        break;
                    }
                }
				if (isEnough == false){
					disableButton2.SetActive(true);
					attention.text=SystemSettings.Words.Descriptions.DAPPI_INFO_ITEM_WARNING;
				}
			}
		} else {
			SGUtils.LoadPriceSmallIcon( GemIcon, 2);
			if (shimobeData.CheckDappi ()!= ShimobeData.DappiStatus.Success)
			{
				attention.text = SystemSettings.Words.Descriptions.DAPPI_INFO_ATTENTION;
				disableButton1.SetActive(true);
				disableButton2.SetActive(true);
				// Both routes are blocked here; the price label and gem icon are moved under
				// disableButton2.
				priceText.transform.SetParent(disableButton2.transform);
				GemIcon.transform.SetParent(disableButton2.transform);
			}
			else {
				bool isEnoughItem = true;
                for(int i=0;i<items.Count;i++){
                    if (!SGUtils.GetIsEnoughPrice(3, items[i].Value, items[i].Id))
                    {
                        isEnoughItem = false;
                        break;
                    }
                }
				// In the gem-enabled case a shortage only shows the warning; OnPressItem still
				// refuses to open the confirmation.
				if (isEnoughItem == false){
					attention.text=SystemSettings.Words.Descriptions.DAPPI_INFO_ITEM_WARNING;
				}
			}	
		}
	}

	//毎回実行
	public override void Initialize()
	{

		Scenario.Instance.PlayScenario("DappiInfo");
	}

	private void OnLoaded(bool success, UnityEngine.Object obj)
	{
		GameObject prefab = obj as GameObject;

		if (shimobeData.CheckDappi() != ShimobeData.DappiStatus.Success)
		{
			prefab.GetComponent<Image>().color = SystemSettings.Parameters.ICON_NOT_SELECT_COLOR;
		}
	}
    public void OnPressItem()
    {
        // Repeats the PreInitialize status and item checks, so a press on an unblocked button does
        // nothing unless every item is sufficient.
        if (shimobeData.CheckDappi() == ShimobeData.DappiStatus.Success)
        {
            List<DappiLockItemMaster.DAPPI_LOCK_ITEM> items = DappiLockItemMaster.GetDappiLockItems((int)shimobeData.shimobeId, shimobeData.DappiCount);
            bool isEnough = true;
            for (int i = 0; i < items.Count; i++)
            {
                if (!SGUtils.GetIsEnoughPrice(3, items[i].Value, items[i].Id))
                {
                    isEnough = false;
                    break;
                }
            }
            if (isEnough == true)
            {
                // The item route passes true as the third argument; the gem route passes false.
                DappiConfirmDialog.Show(shimobeData, OnComplete, true, IsSave);
            }
        }
    }

    	public void OnClickItem( MyStatus.ItemData iItemData  ){

	}

	// ダッピ解放
	public void OnPressGemButton()
	{
		if (shimobeData.CheckDappi () == ShimobeData.DappiStatus.Success) {
			// Uses the same price that PreInitialize wrote into priceText.
			int price = DappiLockItemMaster.GetDappiLockPrice ((int)shimobeData.shimobeId, shimobeData.DappiCount);			
			if (SGUtils.GetIsEnoughPrice(2, price))	{
				DappiConfirmDialog.Show (shimobeData, OnComplete, false, IsSave);
			}
		}
	}
    private void OnComplete()
    {
        // Sends a retention event tagged with the creature's rarity before notifying and closing.
        IGAWorks.Retention("dappi_" + shimobeData.Rarity);
        if (onCompleteDelegate != null)
        {
            onCompleteDelegate(true);
        }
        CloseForAnimation();
    }
}
