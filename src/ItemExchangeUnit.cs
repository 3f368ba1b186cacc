/*
 * Fills one row of the item-exchange list from one of two master lists, chosen by whether the
 * scene has a shimobe id set. The row shows the reward's icon, name, count and rarity, and a
 * per-frame countdown when the entry has dates. It enables the exchange button from the remaining
 * exchange count and the time left. Shimobe rewards in the normal list get an info button instead,
 * which switches the scene to that shimobe's info screen.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ItemExchangeUnit : InfiniteScrollBaseItem {

	private int Index;

	[SerializeField]
	private TextureLoader IconObj;

	[SerializeField]
	private Text ItemCount;

	[SerializeField]
	private Image Rare;

	[SerializeField]
	private GameObject LimitCountUnit;

	[SerializeField]
	private Text LimitCount;

	[SerializeField]
	private SGButtonEx ExchangeButton;
	
	[SerializeField]
	private SGButtonEx ShimobeInfoButton;

	[SerializeField]
	private TextureLoader ExchangeButtonIcon;

	[SerializeField]
	private Text ExchangeButtonText;

	[SerializeField]
	private GameObject LimitTimeUnit;

	[SerializeField]
	private Text LimitTimeText;

	[SerializeField]
	private Text NoLimitTimeText;

	[SerializeField]
	private Text ItemName;

	private ItemExchangeMaster.ITEM_EXCHANGE_DATA Data;

	private bool IsExchangeable;

	private bool IsExistLeftTime;

	private ShimobeData MyShimobeData;

	private static Vector2 SHIMOBE_ICON_POS = new Vector2(0f, -14f);

	private static Vector2 OTHER_ICON_POS = new Vector2(0f, 0f);

	public override void UpdateItem(InfiniteScroll parent, int count) {
		index = count;

		OnInitializedDelegate = new OnInitialized (parent.DecWaitInitializeCount);

		bool isShimobe = false;

		// A shimobe id of -1 selects the normal list; any other id selects the list filtered for
		// the shimobe-info view.
		if (ItemExchangeScene.Instance.GetShimobeInfoShimobeId () == -1) {
			Data = ItemExchangeMaster.useableItemExchangeMaster [count];
		} else {
			Data = ItemExchangeMaster.useableItemExchangeMasterForShimobeInfo [count];
		}

		// A null entry returns before any wait is counted or any widget is changed, so the row
		// keeps whatever it showed before.
		if (Data == null) {
			return;
		}

		if (Data.itemType == Types.ITEMTYPE_SHIMOBE) {
			isShimobe = true;
			this.MyShimobeData = new ShimobeData ();
			MyShimobeData.Init (Data.itemId);
		}

		SGUtils.SetRaritySprite (Data.itemType, Data.itemId, Rare, -1);

		// One wait is counted for the icon, and OnInitializedShimobeUnit releases it when the load
		// finishes, whatever the result.
		IncWaitInitializeCount ();
		SGUtils.LoadIcon (IconObj, Data.itemType, Data.itemId, OnInitializedShimobeUnit, 0);


		ItemName.text = SGUtils.GetName (Data.itemType, Data.itemId);

		// Shimobe rewards show no count.
		ItemCount.text = isShimobe ? string.Empty : Data.itemCount.ToString();

		// Any non-zero start or end date makes the entry time-limited; Update then redraws the
		// countdown every frame.
		if (Data.startDate != 0 || Data.endDate != 0) {
			IsExistLeftTime = true;
			NoLimitTimeText.text = string.Empty;
			RedrawLeftTime ();
		} else {
			IsExistLeftTime = false;
			NoLimitTimeText.text = SystemSettings.Words.Descriptions.ITEMEXCHANGE_RESET_MESSAGE;
			LimitTimeText.text = string.Empty;
		}

		// In the normal list a shimobe reward shows only the info button and no limit count. In
		// the shimobe-info list the same reward gets the exchange button like any other item.
		if (isShimobe && ItemExchangeScene.Instance.GetShimobeInfoShimobeId () == -1) {
			ShimobeInfoButton.gameObject.SetActive (true);

			ExchangeButton.gameObject.SetActive (false);
			ExchangeButton.SetEnabled (true);
			LimitCountUnit.SetActive (false);
		} else {
			ExchangeButton.gameObject.SetActive (true);
			ExchangeButton.SetEnabled (true);
			ShimobeInfoButton.gameObject.SetActive (false);

			SGUtils.LoadPriceSmallIcon (ExchangeButtonIcon, Data.priceItemType, null, Data.priceItemId);

			LimitCountUnit.SetActive (true);

			UpdateUnit ();
		}

	}


	private void OnInitializedShimobeUnit(bool success, UnityEngine.Object obj) {
		DecWaitInitializeCount ();
	}

	private void OnLoadedIcon(bool success, UnityEngine.Object obj) {
		bool isShimobe = Data.itemType == Types.ITEMTYPE_SHIMOBE;
		(obj as GameObject).transform.localPosition = isShimobe ? SHIMOBE_ICON_POS : OTHER_ICON_POS;
	}

	/// <summary>
	/// Runs every frame, but only time-limited entries are redrawn.
	/// </summary>
	private void Update() {
		if (IsExistLeftTime) {
			RedrawLeftTime ();
		}
	}

	public void OnPressExchangeButton() {
		ItemExchangeMultipleConfirmDialog.Show (Data);
	}

	/// <summary>
	/// The shimobe id is stored on the scene before the info screen opens. The screen opens only if
	/// the master lookup returns a non-zero id, and it is given a max-initialized copy of that
	/// shimobe.
	/// </summary>
	public void OnPressShimobeInfoButton() {
		ItemExchangeScene.Instance.SetShimobeInfoShimobeId (Data.itemId);

		var shimobeData = ShimobeMaster.GetShimobeDataById ((int)MyShimobeData.shimobeId);
		if(shimobeData.shimobeId != 0) {
			var data = new ShimobeData();
			data.InitMax ((int)MyShimobeData.shimobeId);

			// Normal mode passes -1 for both the price item id and the tower id; otherwise the
			// scene's own values are passed on.
			if (ItemExchangeScene.Instance != null && ItemExchangeScene.Instance.GetIsNormalMode ()) {
				ItemExchangeShimobeInfoScene.Show(data, 0, false, -1, -1);
			} else {
				ItemExchangeShimobeInfoScene.Show(data, 0, false, ItemExchangeScene.Instance.GetPriceItemId(), ItemExchangeScene.Instance.GetTowerId());
			}
		}

	}

	private void RedrawLeftTime() {
		if (IsExistLeftTime) {
			// endDate is in seconds, so the epoch milliseconds are divided by 1000 before
			// subtracting.
			long leftSeconds = Data.endDate - APIBase.GetEpochMills () / 1000;
			// 31536000 is 365 days in seconds. An entry with a year or more left shows no
			// countdown.
			if (leftSeconds < 31536000L) {
				if (leftSeconds > 0) {
					LimitTimeText.text = "終了まであと" + SGUtils.getMinimumTimeStringBySeconds (leftSeconds);
					// Blinks the text: it is visible while the fractional part of the real time is
					// above 0.3, about 70% of each second.
					LimitTimeText.gameObject.SetActive (Time.realtimeSinceStartup % 1 > 0.3f);
				} else {
					LimitTimeText.text = "終了";
					// Once time has run out, UpdateUnit runs every frame from here and keeps the
					// exchange button disabled.
					UpdateUnit ();
				}
			} else {
				LimitTimeText.text = string.Empty;
			}
		}
	}

	public void OnPressIcon() {
		ItemInfoUnit.ShowItemInfo (Data.itemType, Data.itemId, false, Vector3.zero, false, true);
	}

	/// <summary>
	/// Refreshes the remaining exchange count and the price label, and enables the exchange button
	/// only while both exchanges and time remain.
	/// </summary>
	public void UpdateUnit() {
		if (Data == null) {
			return;
		}	

		int exchangeCount = MyStatus.status.GetEnableItemExchangeCountById (Data.id);
		LimitCount.text = exchangeCount.ToString ();
		// The default of 1 makes entries without a time limit count as never expired.
		long myLeftSeconds = 1;
		if(IsExistLeftTime) {
			myLeftSeconds = Data.endDate - APIBase.GetEpochMills () / 1000;
		}

		ExchangeButtonText.text = SGUtils.GetPriceString (Data.priceItemType, Data.priceItemCount, Data.priceItemId);
			

		// For example, 2 exchanges left with 10 s to go enables the button, but 0 exchanges or 0 s
		// left disables it.
		if (exchangeCount > 0 && myLeftSeconds > 0) {
			ExchangeButton.SetEnabled (true);
		} else {
			ExchangeButton.SetEnabled (false);
		}

	}
}
