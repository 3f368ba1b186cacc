/*
 * Shows the dappi step for a shimobe: the items it consumes with owned and required counts, a
 * looping arrow animation, and, for the player's own shimobe, a status message and the dappi
 * button. Initialize counts each shown item as a pending load and reports completion when all of
 * them have called back. A press runs CheckDappi and an affordability check, then opens a
 * confirmation dialog. A confirmed press spends the items, raises the dappi counters, optionally
 * saves to the server, and then plays the animation dialog with back navigation locked.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class DappiInfoUnit : MonoBehaviour
{
	[SerializeField]
	ItemUnit[] DappiItemUnits;

	[SerializeField]
	SGButtonEx DappiButton;
	
	[SerializeField]
	UnityEngine.UI.Text InfoLabel;

	[SerializeField] GameObject Arrow;

	public delegate void OnInitialized();
	OnInitialized OnInitializedDelegate;

	/// <summary>
	/// Number of item units still loading; OnInitializedItem fires the callback when it reaches
	/// zero.
	/// </summary>
	int WaitInitializeCount = 0;

	Color ArrowColor;

	ShimobeData DappiShimobeData;
	ShimobeData MyShimobeData;

	bool IsSave = false;

	public void Initialize(ShimobeData iShimobeData, ShimobeData iMyShimobeData, ShimobeDetailScene.ShowType iShowType, OnInitialized iOnInitialized, bool iIsSave)
	{
		DappiShimobeData = iShimobeData;
		MyShimobeData = iMyShimobeData;
		OnInitializedDelegate = iOnInitialized;
		IsSave = iIsSave;

		// The cost list depends on the shimobe's current dappi count, so it describes the next
		// step from the shown state.
		List<DappiLockItemMaster.DAPPI_LOCK_ITEM> items = DappiLockItemMaster.GetDappiLockItems((int)iShimobeData.shimobeId, iShimobeData.DappiCount);

		for(int i = 0; i < DappiItemUnits.Length; ++i)
		{
			if(items.Count > i)
			{
				// Owned count is found by a linear scan of the inventory; an item the player does
				// not hold stays at 0.
				int num = 0;
				for(int j = 0; j < MyStatus.status.itemDataList.Count; ++j)
				{
					if((int)MyStatus.status.itemDataList[j].id == items[i].Id)
					{
						num = MyStatus.status.itemDataList[j].num;
						break;
					}
				}
				WaitInitializeCount++;
				ItemMaster.ItemData itemMasterData = ItemMaster.GetItemMasterDataById(3, items[i].Id);
				DappiItemUnits[i].Initialize(itemMasterData, num, items[i].Value, OnInitializedItem);
			}
			else
			{
				// Slots beyond the number of cost items are hidden, and they add nothing to the
				// wait count.
				DappiItemUnits[i].gameObject.SetActive(false);
			}
		}

		//Arrow Animation.
		LeanTween.value(gameObject, 64, 346, 2).setEase(LeanTweenType.linear).setLoopCount(-1)
			.setOnUpdate(OnUpdateArrowAnimation);


		if(iShowType == ShimobeDetailScene.ShowType.MyShimobe)
		{
			InfoLabel.gameObject.SetActive(true);
			DappiButton.gameObject.SetActive(true);
			
			// Eligibility is judged on the player's own copy, using the displayed shimobe's dappi
			// count. The label text and button text both come from the same status.
			ShimobeData.DappiStatus isEnableDappi = iMyShimobeData.CheckDappi(iShimobeData.DappiCount, true);
			InfoLabel.text = iShimobeData.GetErrorMessage(isEnableDappi);
			DappiButton.SetEnabled(isEnableDappi == ShimobeData.DappiStatus.Success);
			DappiButton.SetButtonText(iShimobeData.GetDappiButtonText(isEnableDappi));
		}
		else
		{
			InfoLabel.gameObject.SetActive(false);
			DappiButton.gameObject.SetActive(false);
		}
		
		ArrowColor = new Color(1, 1, 1, 1);

		// With no cost items, no item callback will ever arrive, so completion is reported here
		// directly.
		if(items.Count == 0 && OnInitializedDelegate != null) OnInitializedDelegate();
	}

	void OnDestroy()
	{
		LeanTween.cancel(gameObject);
	}

	void OnUpdateArrowAnimation(float iValue)
	{
		Arrow.GetComponent<RectTransform>().sizeDelta = new Vector2(Arrow.GetComponent<RectTransform>().sizeDelta.x, iValue);

		// Alpha ramps linearly from 0 at height 64 to 1 at height 164 and then stays opaque. For
		// example, a value of 114 gives (114 - 64) / 100 = 0.5.
		if(iValue < 164)
		{
			ArrowColor.a = (iValue - 64) * (1 / 100.0f);
		}
		else
		{
			ArrowColor.a = 1;
		}
		Arrow.GetComponent<UnityEngine.UI.Image>().color = ArrowColor;
	}

	void OnInitializedItem()
	{
		WaitInitializeCount--;
		if(WaitInitializeCount <= 0 && OnInitializedDelegate != null) OnInitializedDelegate();
	}

	public void OnClickDappiButton()
	{
		// Eligibility is checked again at press time because the state may have changed since
		// Initialize.
		ShimobeData.DappiStatus isEnableDappi = MyShimobeData.CheckDappi(-1, false);

		NetLog.Log.d("DappiInfoUnit.OnClickDappiButton ...", (int)isEnableDappi);
		if(isEnableDappi == ShimobeData.DappiStatus.Success)
		{
			List<DappiLockItemMaster.DAPPI_LOCK_ITEM> items = DappiLockItemMaster.GetDappiLockItems((int)MyShimobeData.shimobeId, MyShimobeData.DappiCount);

			bool isEnoughCost = true;
			// Each cost item must be affordable. The first shortfall stops the loop, and then no
			// confirmation dialog appears.
			for(int i = 0; i < items.Count; ++i)
			{
				if(!SGUtils.GetIsEnoughPrice(3, items[i].Value, items[i].Id))	//CF costtype Item
				{
					isEnoughCost = false;
					break;
				}
			}

			if(isEnoughCost)
			{
				QueryDialog.Show(SystemSettings.Words.Descriptions.DAPPI_ITEM_CONFIRM, OnCloseDappiQueryDialog);
			}
		}
	}

	void OnCloseDappiQueryDialog(bool iPositive)
	{
		if(iPositive)
		{
			//Consume resources.
			List<DappiLockItemMaster.DAPPI_LOCK_ITEM> items = DappiLockItemMaster.GetDappiLockItems((int)MyShimobeData.shimobeId, MyShimobeData.DappiCount);
			for(int i = 0; i < items.Count; ++i)
			{
				MyStatus.status.ConsumeItem(3, items[i].Value, false, null, items[i].Id);
			}

			//Improved.
			MyShimobeData.AddDappiCount();
			MyStatus.status.TotalDappiCount += 1;
			
			//Special skill boil.
			MyStatus.status.emptyShell = MyStatus.status.emptyShell + 1;
			
			// When saving, input is blocked and OnSaveComplete runs from the API callback. Without
			// saving, the same continuation runs at once with success.
			if(IsSave)
			{
				MyStatus.status.UpdateFreeData();
				APIUserSave.Exec("DappiConfirmDialog.OnPressButton", null, OnSaveComplete, false);
				Disabler.Instance.Show(false, true);
			}
			else
			{
				OnSaveComplete(true);
			}
		}
	}

	void OnSaveComplete(bool iSuccess)
	{
		if(iSuccess)
		{
			// Back navigation stays locked until OnCloseDappiAnimationDialog turns it on again. A
			// failed save skips both the lock and the animation.
			SceneManager.Instance.SetIsEnableBack(false);			//Prohibit the status of the scene that started the animation from changing.
			
			DappiAnimationDialog.Show(MyShimobeData, OnCloseDappiAnimationDialog);
		}
	}

	void OnCloseDappiAnimationDialog()
	{
		SceneManager.Instance.SetIsEnableBack(true);
	}

	void OnCompleteDappi()
	{
		IGAWorks.Retention("dappi_" + MyShimobeData.Rarity);
	}

	public void OnPressDappiItem(int iIndex)
	{
		int itemId = DappiItemUnits[iIndex].GetItemId();
		
		ItemMaster.ItemData item = ItemMaster.GetItemMasterDataById(itemId);
		// A zero itemId from the lookup skips the info popup.
		if(item.itemId != 0)
		{
			ItemInfoUnit.ShowItemInfo(3, item.itemId, false, Vector3.zero, false, true);	//CF cost Item
		}
	}
}
