/*
 * Manages one plus-material row: an icon, a "selected/owned" count, and plus and minus buttons
 * that change the selection. Like the experience-stone row, it auto-repeats every 0.1 seconds
 * during a long press and notifies the parent after each change. Here, though, the plus button
 * also depends on which stats the item raises and whether they are capped. GetSumPlus scales the
 * per-unit bonuses by the selected count.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// プラス素材一個を管理するクラス
/// </summary>
public class PlusUnit : MonoBehaviour
{
	public struct USE_ITEM_INFO {
		public int itemId;
		public int count;
	}

	[SerializeField]
	private TextureLoader	attachImage;
	[SerializeField]
	private Text itemCount;
	[SerializeField]
	private SGButtonEx PlusButton;
	[SerializeField]
	private SGButtonEx MinusButton;
	
	private MyStatus.ItemData myItemData;
	private ItemMaster.ItemData MasterData;
	private int HaveCount;

	private UsePlusScene ParentScene;
	
	public delegate void OnInitialized();
	private OnInitialized OnInitializedDelegate;

	public int SelectedCounter {get; private set;}

	//自動加減速用
	private int AutoChangeNum;
	private float LastAutoChangeTime;
	public void Initialize(UsePlusScene iParent, MyStatus.ItemData itemData, OnInitialized iOnInitialized) {

		ParentScene = iParent;
		myItemData = itemData;
		OnInitializedDelegate = iOnInitialized;

		attachImage.LoadImage(URLs.GetItemMiddleURL((int)itemData.id), OnLoaded);

		AutoChangeNum = 0;
		MasterData = ItemMaster.GetItemMasterDataById((int)itemData.id);
		
		// Overwritten by InitializeCounter, which reads the owned count again from MyStatus.
		HaveCount = (int)itemData.num;
		
		InitializeCounter();

		PlusButton.IsForceEnableClickTime = true;
		MinusButton.IsForceEnableClickTime = true;
		PlusButton.OnPointerUpDelegate = OnPointerUpButton;
		MinusButton.OnPointerUpDelegate = OnPointerUpButton;
	}
	
	void SetSelectedCount(int iValue) {

		SelectedCounter = iValue;
		itemCount.text = SelectedCounter.ToString() + "/" + HaveCount.ToString();
	}

	void OnLoaded(bool success, Object obj) {
		if (OnInitializedDelegate != null) {
			OnInitializedDelegate();
		}
	}
	
	public void InitializeCounter() {

		HaveCount = MyStatus.status.GetHaveItemCount((int)myItemData.id);
		SetSelectedCount(0);
	}
	
	/// <summary>
	/// MAX値になったら＋ボタンを押せないように設定する
	/// </summary>
	/// <param name="iIsPlusHPMax">If set to <c>true</c> i is plus H.</param>
	/// <param name="iIsPlusAttackMax">If set to <c>true</c> i is plus attack max.</param>
	/// <param name="iIsPlusHealingMax">If set to <c>true</c> i is plus healing max.</param>
	public void ResetPlusMinusButton(bool iIsPlusHPMax, bool iIsPlusAttackMax, bool iIsPlusHealingMax) {

		bool isEnablePlus = true, isEnableMinus = true;

		if (HaveCount <= 0) {
			isEnablePlus = false;
			isEnableMinus = false;
		}
		
		if (SelectedCounter == 0) {
			isEnableMinus = false;
		}

		if (SelectedCounter == HaveCount) {
			isEnablePlus = false;
		}

		// Once the count rules allow plus, it stays enabled only if the item raises at least one
		// stat that is not yet at max. Example: an item raising only HP is blocked when
		// iIsPlusHPMax is true, even if attack and healing have room.
		if (isEnablePlus) {
			isEnablePlus = false;

			ItemMaster.PLUS plus = ItemMaster.GetPlusByValue(MasterData.value);
			
			if ((plus.plusattack > 0) 
			    && (iIsPlusAttackMax == false)) {
				isEnablePlus = true;
			}
			
			if ((plus.plushp > 0) 
			    && (iIsPlusHPMax == false)) {
				isEnablePlus = true;
			}
			
			if ((plus.plushealing > 0) 
			    && (iIsPlusHealingMax == false)) {
				isEnablePlus = true;
			}
		}
		
		PlusButton.SetEnabled(isEnablePlus, false);
		MinusButton.SetEnabled(isEnableMinus, false);
	}
	
	public void OnPressPlusButton() {
		IncUseCount();
		AutoChangeNum = 0;
	}
	
	public void OnPresMinussButton() {
		DecUseCount();
		AutoChangeNum = 0;
	}
	
	void IncUseCount() {
		// Checked here too, so Update's auto-repeat stops when the button is disabled or hidden,
		// and the count never exceeds the owned count.
		if (PlusButton.GetIsEnabled() == false || PlusButton.gameObject.activeSelf==false) {
			return;
		}
		if (SelectedCounter >= HaveCount) {
			return;
		}
		
		SetSelectedCount(SelectedCounter + 1);
		ParentScene.OnPressPlusMinusButton();
	}
	
	void DecUseCount() {
		if (MinusButton.GetIsEnabled() == false || MinusButton.gameObject.activeSelf==false) {
			return;
		}
		if (SelectedCounter <= 0) {
			return;
		}
		
		SetSelectedCount(SelectedCounter - 1);
		ParentScene.OnPressPlusMinusButton();
	}

	void Update() {
		// Steps at most once per 0.1 seconds of real time while AutoChangeNum is nonzero.
		// Releasing either button sets it back to 0.
		if ((AutoChangeNum != 0) && ((Time.realtimeSinceStartup - LastAutoChangeTime) > 0.1f)) {
			LastAutoChangeTime = Time.realtimeSinceStartup;
			
			if (AutoChangeNum > 0) {
				IncUseCount();
			}
			else {
				DecUseCount();
			}
		}
	}
	
	public void OnLongPressPlusButton() {
		if (PlusButton.GetIsEnabled()) {
			AutoChangeNum = 1;
			// A zero timestamp makes the first repeat step fire on the next Update.
			LastAutoChangeTime = 0;
		}
	}
	
	public void OnLongPressMinusButton() {
		if (MinusButton.GetIsEnabled()) {
			AutoChangeNum = -1;
			LastAutoChangeTime = 0;
		}
	}
	
	void OnPointerUpButton() {
		AutoChangeNum = 0;
	}
	
	public void OnPressIcon() {
		ItemInfoUnit.ShowItemInfo(Types.ITEMTYPE_ITEM, MasterData.itemId, false, Vector3.zero, true, true);
	}
	
	public USE_ITEM_INFO GetUseItemInfo() {
		USE_ITEM_INFO sendInfo = new USE_ITEM_INFO();
		sendInfo.itemId = (int)myItemData.id;
		sendInfo.count = SelectedCounter;
		return sendInfo;
	}
	
	/// <summary>
	/// 選択された場合に獲得できるプラス値の総和
	/// </summary>
	public ItemMaster.PLUS GetSumPlus() {
		// Example: an item giving 10 HP, 2 attack and no healing, with 3 selected, returns 30 HP,
		// 6 attack and 0 healing.
		ItemMaster.PLUS itemPlus = ItemMaster.GetPlusByValue(MasterData.value);
		
		itemPlus.plushp *= SelectedCounter;
		itemPlus.plusattack *= SelectedCounter;
		itemPlus.plushealing *= SelectedCounter;
		
		return itemPlus;
	}
}
