/*
 * One entry in the item list dialog. It loads the item image and shows the name, colored by
 * whether the item is usable, along with the owned count, a "new" badge and a selection frame.
 * Pointer-down and click events go to ItemListDialog, which reports the selected entry back
 * through SetSelected.
 */
using UnityEngine;
using UnityEngine.UI;


public class ItemListScript : MonoBehaviour {
	public GameObject attachImage;
	public Text itemName;
	public Text itemCount;
	public GameObject newIcon;
	public GameObject SelectedUseable;
	public GameObject SelectedUseableCount0;
	public GameObject SelectedUnUseable;

	private MyStatus.ItemData myItemData;
	private bool IsSelected;

	private bool IsSelectedAtDown;

	private bool Useable;

	public void Initialize(MyStatus.ItemData itemData) {
		this.myItemData = itemData;
		SGTextureLoader.LoadImage (attachImage, URLs.GetItemMiddleURL(itemData.id), OnLoaded, false);
		ItemMaster.ItemData masterData = ItemMaster.GetItemMasterDataById (itemData.id);
		// An itemId of 0 means no master entry was found, and the name text is left unchanged.
		if (masterData.itemId != 0) {
			string itemNameColorCode = !masterData.usable ? "<color=#ffffff>" : "<color=" + SystemSettings.Parameters.USABLE_ITEMNAME_COLOR + ">";
			this.itemName.text = itemNameColorCode + masterData.itemName + "</color>";
		}
		this.itemCount.text = itemData.num.ToString();

		IsSelected = false;
		// The badge shows until the status records the item as shown; pointer-down hides it.
		newIcon.SetActive (!MyStatus.status.GetIsShownByItemId (itemData.id));

		GetComponent<SGButton> ().OnPointerDownDelegate = this.OnPointerDown;
		GetComponent<SGButton> ().IsForceEnableClickTime = true;

		Useable = false;
		if (myItemData != null) {
			Useable = masterData.itemId != 0 && masterData.usable;
		}

		SetSelected (null, false);

	}

	public void HideNewIcon() {
		newIcon.SetActive (false);
	}

	public int GetItemId() {
		return myItemData.id;
	}

	/// <summary>
	/// A call with iIsClick false records whether this entry was selected at that moment. A later
	/// click uses the item only if the entry was already selected then, is the target, is usable
	/// and has at least one owned.
	/// </summary>
	public void SetSelected(ItemListScript iSelectedTarget, bool iIsClick) {
		if (!iIsClick) {
			IsSelectedAtDown = IsSelected;
		}

		int haveCount = myItemData == null ? 0 : MyStatus.status.GetHaveItemCount (myItemData.id);

		if (Useable && haveCount > 0 && IsSelectedAtDown && this == iSelectedTarget) {
			if (iIsClick) {
				ItemListDialog.Instance.OnClickUseableItem (myItemData);
			}
		}

		// Selection is exclusive: only the entry equal to the target stays selected.
		IsSelected = (this == iSelectedTarget);

		RefreshSelectedFrame (haveCount);
	}

	/// <summary>
	/// While selected, exactly one of the three frames is shown: usable with stock, usable with
	/// none owned, or not usable.
	/// </summary>
	private void RefreshSelectedFrame(int iHaveCount) {
		if (IsSelected) {
			SelectedUseable.SetActive (Useable && iHaveCount > 0);
			SelectedUseableCount0.SetActive (Useable && !(iHaveCount > 0));
			SelectedUnUseable.SetActive (!Useable);
		} else {
			SelectedUseable.SetActive (false);
			SelectedUnUseable.SetActive (false);
			SelectedUseableCount0.SetActive (false);
		}
	}


	private void OnPointerDown() {
		ItemListDialog.Instance.OnDownItem (this, myItemData);
		HideNewIcon ();
	}

	public void OnClickItem() {
		ItemListDialog.Instance.OnClickItem (this, myItemData);
	}

	public void RefreshItemCount() {
		if (myItemData != null) {
			int count = MyStatus.status.GetHaveItemCount (myItemData.id);
			itemCount.text = count.ToString ();
			RefreshSelectedFrame (count);
		}
	}

	/// <summary>
	/// Each finished image load, whatever the result, releases one wait on the dialog that is
	/// current at that moment.
	/// </summary>
	private void OnLoaded(bool success, UnityEngine.Object obj) {
		DialogManager.Instance.Current.GetComponent<BaseDialog> ().DecWaitInitializeCount ();
	}
}
