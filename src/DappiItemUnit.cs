/*
 * Shows one dappi cost item: its name, its icon, and an "owned/required" count that turns red when
 * the player has too few. On pointer down it passes the item id and the required amount to
 * DappiInfoDialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class DappiItemUnit : MonoBehaviour
{
	public Text itemName;
	public Text itemCount;
	public GameObject attachImage;
	
	MyStatus.ItemData myItemData;
	
	public void Initialize(DappiLockItemMaster.DAPPI_LOCK_ITEM item)
	{
		itemName.text = ItemMaster.GetItemMasterDataById(item.Id).itemName;

		int num = 0;
		for(int i = 0; i < MyStatus.status.itemDataList.Count; ++i)
		{
			if((int)MyStatus.status.itemDataList[i].id == item.Id)
			{
				num = MyStatus.status.itemDataList[i].num;
				break;
			}
		}
		// For example, owning 2 of a required 5 shows "2/5" in red, while owning 5 shows "5/5" in
		// the normal colour.
		if(num >= item.Value)
		{
			itemCount.text = num + "/" + item.Value;
		}
		else
		{
			itemCount.text = "<color=#FF0000>" + num + "/" + item.Value + "</color>";
		}

		SGTextureLoader.LoadImage(attachImage, URLs.GetItemMiddleURL(item.Id), null, false);

		myItemData = new MyStatus.ItemData();
		myItemData.id = item.Id;
		// The required amount is stored here, not the owned count, so the dialog receives the
		// cost.
		myItemData.num = item.Value;

		GetComponent<SGButton>().OnPointerDownDelegate = OnPointerDown;
	}
	
	void OnPointerDown()
	{
		DappiInfoDialog.Instance.OnClickItem(myItemData);
	}
}
