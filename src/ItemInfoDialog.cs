/*
 * Opens an info dialog for a single owned item, but only when the item's master entry exists and
 * its type is ITEMTYPE_ITEM. In every other case it returns null and creates nothing.
 */
using UnityEngine;

public class ItemInfoDialog : BaseDialog
{
	public static ItemInfoDialog Instance;
	public ItemInfoUnit itemInfoUnit;
	public GameObject AttachIconObject;
	private MyStatus.ItemData itemData;

	public override void PreInitialize()
	{
	}

	public static GameObject Show(MyStatus.ItemData iItemData)
	{
		var itemMasterData = ItemMaster.GetItemMasterDataById((int)iItemData.id);
		// An itemId of 0 means the lookup failed. Any other item type is also turned away, and
		// both cases return null.
		if(itemMasterData.itemId != 0 && ItemMaster.GetItemTypeByItemId(itemMasterData.itemId) == Types.ITEMTYPE_ITEM)
		{
			GameObject obj = Instantiate(Resources.Load("Prefabs/UI/Dialog/ItemInfoDialog")) as GameObject;
			ItemInfoDialog itemInfoDialog = obj.GetComponent<ItemInfoDialog>();
			itemInfoDialog.itemData = iItemData;
		
			// Fills ItemInfoUnit through its static method, before the dialog is passed to
			// DialogManager.
			ItemInfoUnit.ShowItemInfo(3, (int)iItemData.id, false);

			SGTextureLoader.LoadImage(itemInfoDialog.AttachIconObject, URLs.GetItemMiddleURL((int)iItemData.id), null);
		
			DialogManager.Instance.Show(obj);
			return obj;
		}
		return null;
	}
}
