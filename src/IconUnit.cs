/*
 * Item icon with a count and rarity stars. Initialize stores the item, requests its icon and sets
 * count visibility and rarity by item type. The icon load callback then reports to the caller.
 * Type 8 loads only when its master entry exists, at either the last rebirth level or level 0.
 * Types 10 and 3 take their rarity from their masters, and any other type shows the count with no
 * rarity.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class IconUnit : MonoBehaviour {

	[SerializeField] private TextureLoader Icon;
	[SerializeField] private Text Count;
	[SerializeField] private RareStarsUnit RareStarsUnit;

	private int ItemType;
	private int ItemId;
	private int ItemCount;
	private OnInitialized OnInitializedDelegate;

	public delegate void OnInitialized();

	public void Initialize( int iItemType, int iItemId, int iItemCount, OnInitialized iOnInitialized, bool iIsMaxDappi = false ){
		ItemType 		= iItemType;
		ItemId 			= iItemId;
		ItemCount 		= iItemCount;
		OnInitializedDelegate = iOnInitialized;

		if( iItemType != 8 ) {	// 下部はSGUtilsのshimobeにてアイコンを読み込む
			SGUtils.LoadIcon(Icon, iItemType, iItemId, OnLoadedIcon);
		}

		int rarity = 0;
		int fixLv = -1;
		if( iItemType == 8 ){
			ShimobeMaster.ShimobeMasterData shimobeData =  ShimobeMaster.GetShimobeDataById( ItemId );
			// 下部の処理ではSGUtilsのshimobeにてアイコンを読み込む
			if( shimobeData.shimobeId != 0 ){
				rarity = shimobeData.rarity;
				if( iIsMaxDappi ){
					// Last rebirth index: a rebirth array of length 4 gives level 3.
					fixLv = shimobeData.rebirth.Length-1;
				}else{
					fixLv = 0;
				}
				SGUtils.LoadIcon(Icon, iItemType, iItemId, OnLoadedIcon, fixLv);
				Count.gameObject.SetActive( false );
			}
		}else if( iItemType == 10 ){
			AccessoryMaster.ACCESSORY_DATA data =  AccessoryMaster.GetAccessoryDataById( ItemId );
			// The count is hidden only when the accessory exists; otherwise its active state is
			// left as it was.
			if( data != null ){
				rarity = data.rarity;
				Count.gameObject.SetActive( false );
			}
		}else if( iItemType == 3 ){
			ItemMaster.ItemData data = ItemMaster.GetItemMasterDataById( ItemId );
			// For an itemId of 0, neither the rarity nor the count is changed.
			if( data.itemId != 0 ){
				rarity = data.rarity;
				Count.gameObject.SetActive( true );
				Count.text = iItemCount.ToString();
			}
		}else{
			Count.gameObject.SetActive( true );
			Count.text = iItemCount.ToString();
		}

		// fixLv stays -1 for every type except 8 with a found entry.
		RareStarsUnit.Initialize( rarity, fixLv );
	}
	public void ChangeHaveCount(int iCount ) {
        // Negative counts are shown red and others white, so -2 renders as a red "-2".
        Count.text = "<color=#" + (iCount < 0 ? "ff0000" : "ffffff") + ">" + iCount.ToString() + "</color>";
	}

	private void OnLoadedIcon( bool success, UnityEngine.Object obj ) {

		if( OnInitializedDelegate != null ){
			OnInitializedDelegate();
		}
	}

	/// <summary>
	/// アイコンUnitをクリックしたとき。
	/// </summary>
	public void OnPressIcon(){
		ItemInfoUnit.ShowItemInfo( ItemType, ItemId, false, Vector3.zero, true, true );
	}
}
