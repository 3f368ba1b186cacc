/*
 * Shows one item cell with its icon, count and rarity. One public Initialize shows an owned item
 * from player data, and the other shows an owned-versus-required pair. Both go through the private
 * Initialize, which sets up the rarity image and starts the icon load, and the completion callback
 * fires at most once per Initialize.
 */
using UnityEngine;
using UnityEngine.UI;


public class ItemUnit : MonoBehaviour {
	public delegate void OnInitialized();

	[SerializeField]
	private TextureLoader iconObj;
	[SerializeField]
	private Text Count;
	[SerializeField]
	private ImageSwitcher Rare;

	private int ItemCategory;
	private int ItemId;
	private bool Useable;

	public OnInitialized OnInitializedDelegate{ get; private set;}

	private ItemMaster.ItemData MasterData;

	public void Initialize(MyStatus.ItemData iItemData, OnInitialized iOnInitialized) {
		gameObject.SetActive (true);

		this.Count.text = iItemData.num.ToString ();
		MasterData = ItemMaster.GetItemMasterDataById (iItemData.id);
		Useable = false;
		if (iItemData != null) {
			Useable = iItemData.id != 0 && MasterData.usable;
		}
		// An owned item counts as usable only when at least one is held.
		Useable = Useable && iItemData.num > 0;

		// Owned items always load under category 3.
		Initialize (3, iItemData.id, iOnInitialized);
	}

	public void RedrawHaveCount() {
		Count.text = MyStatus.status.GetHaveItemCount (ItemId).ToString();
	}

	public void Initialize(ItemMaster.ItemData iItemData, int iHaveCount, int iCount, OnInitialized iOnInitialized) {
		gameObject.SetActive (true);
		// Having 5 with 5 needed shows "5/5"; having 2 with 5 needed shows "2/5" in red.
		if (iHaveCount >= iCount) {
			this.Count.text = iHaveCount + "/" + iCount;
		} else {
			this.Count.text = "<color=#FF0000>" + iHaveCount + "/" + iCount + "</color>";
		}
		// The rarity below is taken from the given master data.
		MasterData = iItemData;
		Useable = false;
		Initialize (iItemData.itemCategory, iItemData.itemId, iOnInitialized);
	}

	private void Initialize(int iItemCategory, int iItemId, OnInitialized iOnInitialized) {
		OnInitializedDelegate = iOnInitialized;
		ItemCategory = iItemCategory;
		ItemId = iItemId;

		if (Rare != null) {
			// The rarity is one-based, so rarity 1 selects image 0. A rarity of 0 or less hides
			// the rarity image.
			if (MasterData.rarity > 0) {
				Rare.gameObject.SetActive (true);
				Rare.ChangeImage (MasterData.rarity - 1);
				Rare.GetComponent<Image> ().SetNativeSize ();
			} else {
				Rare.gameObject.SetActive (false);
			}
		}
			

		SGUtils.LoadIcon(iconObj, iItemCategory, iItemId, OnLoaded, 0);
	
	}

	/// <summary>
	/// The callback is cleared after its first call, so a repeated load callback cannot release the
	/// owner's wait twice.
	/// </summary>
	private void OnLoaded(bool success, UnityEngine.Object obj) {
		if (OnInitializedDelegate != null) {
			OnInitializedDelegate ();
			OnInitializedDelegate = null;
		}
	}

	public void OnClickItem() {
		// The info popup always uses category 3 and the id stored by the last Initialize.
		ItemInfoUnit.ShowItemInfo(3, ItemId, Useable, Useable ? UnityEngine.Vector3.zero : UnityEngine.Vector3.zero, true, !Useable);
	}

	public void OnLongPressButton() {
	}

	public int GetItemId() {
		return ItemId;
	}
}
