/*
 * Shows one toggleable booster item slot, placed by index along a row, with an icon, an
 * owned-count text, a buy marker when none are owned and a check mark. Initialize must run before
 * any click, because SetIsSelected reads ItemData. Selection flips only while at least one is
 * owned; with none, a non-forced change opens a purchase confirmation dialog instead. The owner
 * learns of each non-forced change through OnChangeSelected, and learns that the icon loaded
 * through OnInitialized.
 */
using System;
using UnityEngine;

public class BoosterItemUnit : MonoBehaviour
{
	public delegate void OnInitialized();
	public delegate void OnChangeSelected(BoosterItemUnit iItem, bool iIsSelected);

	private const int MIN_X = -246;
	private const int OFFSET_X = 164;

	[SerializeField]
	private ImageSwitcher CheckMark; // □のスイッチ
	[SerializeField]
	private TextureLoader Icon;
	[SerializeField]
	private GameObject BuyIcon; // 所持数が０のときにON
	[SerializeField]
	private UnityEngine.UI.Text HaveCount;

	private OnInitialized OnInitializedDelegate;
	private OnChangeSelected OnChangeSelectedDelegate;

	public bool IsSelected { get; private set; }
	public SystemSettings.ITEM ItemData { get; private set; }


	private void Awake()
	{
	}

	/** Interface ******************************/
	// 初期化
	public void Initialize(Transform iParent, SystemSettings.ITEM iBoostItem, int iPosIndex, 
	                       int iMaxCount, OnInitialized iOnInitialized, OnChangeSelected iOnChangeSelected)
	{
		transform.SetParent(iParent);
		transform.localScale = Vector3.one;
		// Slots step 164 apart from -246, so index 2 sits at x = 82.
		transform.localPosition = new Vector3(MIN_X + iPosIndex * OFFSET_X, 0, 0);

		OnInitializedDelegate = iOnInitialized;
		OnChangeSelectedDelegate = iOnChangeSelected;

		ItemData = iBoostItem;
		// The forced call clears the selection without sound, dialog or owner callback.
		SetIsSelected(false, true);

		// 画像の読み込み
		ItemMaster.ItemData itemMaster = ItemMaster.GetItemMasterDataById(iBoostItem.type, iBoostItem.id);
		// An itemId of 0 means no master entry; no icon load starts, so OnInitialized is not
		// raised for this unit.
		if (itemMaster.itemId != 0)
		{
			HaveCount.text = SGUtils.GetHaveCountString(3, 
			                                            1, 
			                                            itemMaster.itemId, 
			                                            99, 
			                                            string.Empty, 
			                                            0);
			
			string itemIconUrl = URLs.GetItemMiddleURL(itemMaster.itemId);
			Icon.LoadImage(itemIconUrl, OnLoaded);

			int applyCount = MyStatus.status.GetHaveItemCount(ItemData.id);
			BuyIcon.SetActive(applyCount == 0);
		}
	}

	public void InitializeImage(SystemSettings.ITEM iBoostItem)
	{
		ItemData = iBoostItem;

		ItemMaster.ItemData itemMaster = ItemMaster.GetItemMasterDataById(iBoostItem.type, iBoostItem.id);
		if (itemMaster.itemId != 0)
		{
			string itemIconUrl = URLs.GetItemMiddleURL(itemMaster.itemId);
			Icon.LoadImage(itemIconUrl, OnLoaded);
		}
	}

	public void Reload()
	{
		ItemMaster.ItemData itemMaster = ItemMaster.GetItemMasterDataById(ItemData.type, ItemData.id);
		if (itemMaster.itemId != 0)
		{
			HaveCount.text = SGUtils.GetHaveCountString(3, 
			                                            1, 
			                                            itemMaster.itemId,
			                                            99, 
			                                            string.Empty,
			                                            0);
			
			// Acts like a normal click toward selected: the owner callback always runs, but the
			// state only changes if some are now owned.
			SetIsSelected(true, false);

			int applyCount = MyStatus.status.GetHaveItemCount(ItemData.id);
			BuyIcon.SetActive(applyCount == 0);
		}
	}

	// 画像の読み込みがおわったとき
	private void OnLoaded(bool success, UnityEngine.Object obj)
	{
		if (OnInitializedDelegate != null)
		{
			OnInitializedDelegate();
		}
	}

	// 選択状態の変更
	private void SetIsSelected(bool iIsSelected, bool iIsForce)
	{
		int applyCount = MyStatus.status.GetHaveItemCount(ItemData.id);

		// A forced call skips the ownership check, so even an unowned item can be set unchecked.
		if (applyCount > 0 || iIsForce)
		{
			IsSelected = iIsSelected;
			// Image 0 is the empty box and image 1 is the checked box.
			CheckMark.ChangeImage(!iIsSelected ? 0 : 1);
		}

		// The callback reports IsSelected after the attempt, so with zero owned it reports the
		// unchanged state.
		if (OnChangeSelectedDelegate != null && iIsForce == false)
		{
			OnChangeSelectedDelegate(this, IsSelected);
		}

		// With none owned, a click plays a sound and instantiates the purchase dialog from
		// Resources instead of toggling.
		if (applyCount == 0 && iIsForce == false)
		{
			SoundManager.Instance.PlaySe("SE01");
			
			GameObject confirmBuyBoostItemDialog = Instantiate(
				Resources.Load("Prefabs/UI/Dialog/ConfirmBuyBoostItemDialog")) as GameObject;
			DialogManager.Instance.Show(confirmBuyBoostItemDialog);
		}
		else if (iIsForce == false)
		{
			if (IsSelected)
			{
				SoundManager.Instance.PlaySe("SE01");
			}
			else
			{
				SoundManager.Instance.PlaySe("SE02");
			}
		}
	}

	public void OnClicked()
	{
		SetIsSelected(!IsSelected, false);
	}

	public void OnDown()
	{
		ItemMaster.ItemData itemMaster = ItemMaster.GetItemMasterDataById(ItemData.type, ItemData.id);
		if (itemMaster.itemId != 0)
		{
			// Pressing down shows this item's master description in the confirm scene.
			DungeonConfirmScene.Instance.SetBoosterItemDescription(itemMaster.description);
		}
	}
}
