/*
 * Lists the player's items of type ITEMTYPE_ITEM in an infinite scroll with five items per row,
 * along with the empty-shell count. It also sends item taps on to the right shop or dialog.
 * Tapping or pressing an item records it as shown through MyStatus. If any of those calls reports
 * a new entry, Hide saves the user data through APIUserSave while an input-blocking Disabler is
 * up, and APIEventHandler removes the Disabler when that save reports back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class ItemListDialog : BaseDialog, APIBase.IAPIBaseEventHandler
{
	public static ItemListDialog Instance;
	public InfiniteScroll infiniteScroll;
	public ItemControllerLimited itemController;
	/// <summary>
	/// Copies of the owned entries, ordered like the master item list rather than like the player's
	/// inventory.
	/// </summary>
	public List<MyStatus.ItemData> itemDataList = new List<MyStatus.ItemData>();
	public Text description;
	public Text noItemMessage;
	/// <summary>
	/// Static, so the row count is shared by every instance.
	/// </summary>
	public static int itemCount = 0;

	public Text itemDescription;
	public Text itemObtaining;
	public Text itemName;
	public ItemInfoUnit itemInfoUnit;

	public TextureLoader emptyShellIcon;
	public Text emptyShellText;

	/// <summary>
	/// Becomes true once any AddShownItem call reports an addition, and then stays true.
	/// </summary>
	bool IsAddedShownId = false;
	
	public override void PreInitialize()
	{
		Instance = this;
		IsAddedShownId = false;
		
		// For each master item of item type, takes the first owned entry with the same id and
		// copies its id and count. Owned entries of other types are left out.
		for(int k = 0; k < ItemMaster.GetItemsByType(Types.ITEMTYPE_ITEM).Length; k++)
		{
			for(int i = 0; i < MyStatus.status.itemDataList.Count; i++)
			{
				if(ItemMaster.GetItemsByType(Types.ITEMTYPE_ITEM)[k].itemId == (int)MyStatus.status.itemDataList[i].id)
				{
					MyStatus.ItemData itemData = new MyStatus.ItemData();
					itemData.id = MyStatus.status.itemDataList[i].id;
					itemData.num = MyStatus.status.itemDataList[i].num;
					itemDataList.Add(itemData);
					break;
				}
			}
		}
		
		// Full rows of five. The wait count is that number times five, capped at 10. For example,
		// 7 items gives 1 full row and 5 waits, and 12 items gives 2 full rows and 10 waits.
		itemCount = itemDataList.Count / 5;
		if(itemCount * 5 < 10)
			IncWaitInitializeCount(itemCount * 5);
		else
			IncWaitInitializeCount(10);
		
		// A partial row is added afterwards: 7 items becomes 2 rows and 12 becomes 3. This final
		// count is used for SetMax and for the empty check.
		if(itemDataList.Count % 5 != 0)
			itemCount += 1;

		itemController.SetMax(itemCount);
		infiniteScroll.Clear();
		infiniteScroll.Initialize();
		
		description.text = SystemSettings.Words.Descriptions.ITEM_LIST;
		if (itemCount > 0)
			noItemMessage.text = string.Empty;
		else
			noItemMessage.text = SystemSettings.Words.Descriptions.ITEM_LIST_EMPTY;

		// エンプティシェル・カウント
		SGUtils.LoadPriceSmallIcon(this.emptyShellIcon, 9);
		this.emptyShellText.text = MyStatus.status.emptyShell.ToString();
	}

	public void OnDownItem(ItemListScript iSelectedTarget, MyStatus.ItemData iItemData)
	{
		var isAdd = MyStatus.status.AddShownItem((int)iItemData.id);
		// Once the flag is true it stays true, even when a later AddShownItem returns false.
		IsAddedShownId = IsAddedShownId ? true : isAdd;

		for(int i = 0; i < infiniteScroll.m_itemList.Count; i++)
		{
		}
	}

	public void OnClickItem(ItemListScript iSelectedTarget, MyStatus.ItemData iItemData)
	{
		var isAdd = MyStatus.status.AddShownItem((int)iItemData.id);
		IsAddedShownId = IsAddedShownId ? true : isAdd;

		for(int i = 0; i < infiniteScroll.m_itemList.Count; i++)
		{
		}
	}

	public override void OnFront()
	{
		this.RefreshItemCount();
	}

	public static GameObject Show()
	{
			GameObject obj = Instantiate(Resources.Load("Prefabs/UI/Dialog/ItemListDialog")) as GameObject;
			DialogManager.Instance.Show(obj);
			return obj;
	}

	public override void Initialize()
	{
		Scenario.Instance.PlayScenario("ItemList", null);
	}

	public override void Hide(Component iSender, Hashtable aData)
	{
		// Saves only when a new shown item was recorded. The Disabler blocks input until
		// APIEventHandler hides it.
		if(this.IsAddedShownId)
		{
			MyStatus.status.UpdateFreeData();
			Disabler.Instance.Show(false, true);
			APIUserSave.Exec("ItemListDialog.Hide", this);
		}

		base.Hide(iSender, aData);
	}

	public void APIEventHandler(APIBase iSender, bool iSuccess)
	{
		NetLog.Log.d("ItemListDialog.APIEventHandler...", iSender, iSuccess);

		// The Disabler is removed as soon as the APIUserSave call reports back, whether it
		// succeeded or failed.
		if(iSender is APIUserSave)
		{
			Disabler.Instance.Hide();
		}
	}

	public void OnClickUseableItem(MyStatus.ItemData iItemData)
	{
		var itemData = ItemMaster.GetItemMasterDataById((int)iItemData.id);
		
		if(itemData.itemId != 0)
		{
			// Only categories 1, 201 and 301 open something. Category 301 opens the exp-stone
			// shimobe selector, and any other category does nothing.
			switch(itemData.itemCategory)
			{
			// ガチャチケット
			case 1:
				GameObject obj = Instantiate(Resources.Load("Prefabs/UI/Dialog/TicketGachaDialog")) as GameObject;
				DialogManager.Instance.Show(obj, true, null, 0, true);
				break;
			// エネルギー
			case 201:
				HeaderAndFooter.Instance.Header.OnPressEnergyShop();
				break;
			case 301:
				GameObject selectShimobeDialog = Instantiate(Resources.Load("Prefabs/UI/Dialog/SelectShimobeForExpStoneDialog")) as GameObject;
				DialogManager.Instance.Show(selectShimobeDialog);
				break;
			}
		}
	}

	public void RefreshItemCount()
	{
		for (int count = infiniteScroll.m_itemList.Count, i = 0; i < count; i++)
		{
		}
	}
}
