/*
 * Manages one experience-stone row: an icon, a name and a "selected/owned" count that plus and
 * minus buttons change. Initialize reports back through its callback once the icon load finishes.
 * Each accepted change notifies the parent scene. A long press starts a repeat that Update steps
 * every 0.1 seconds until the pointer is released.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 豆石一個を管理するクラス
/// </summary>
public class ExpStoneUnit : MonoBehaviour
{
	public struct USE_ITEM_INFO {
		public int itemId;
		public int count;
	}

	public TextureLoader	attachImage;
	public Text itemName;
	public Text itemCount;
	public SGButtonEx PlusButton;
	public SGButtonEx MinusButton;
	
	private MyStatus.ItemData myItemData;
	private ItemMaster.ItemData MasterData;
	private int HaveCount;

	private UseExpStoneScene ParentScene;
	
	public delegate void OnInitialized();
	private OnInitialized OnInitializedDelegate;

	public int SelectedCounter {get; private set;}

	//自動加減速用
	private int AutoChangeNum;
	/// <summary>
	/// Paired with AutoChangeNum, where +1 repeats increments, -1 repeats decrements and 0 stops.
	/// This field holds the real time of the last repeat step.
	/// </summary>
	private float LastAutoChangeTime;
	public void Initialize(UseExpStoneScene iParent, MyStatus.ItemData itemData, OnInitialized iOnInitialized) {

		ParentScene = iParent;
		myItemData = itemData;
		OnInitializedDelegate = iOnInitialized;

		attachImage.LoadImage(URLs.GetItemMiddleURL((int)itemData.id), OnLoaded);
		itemName.text = SGUtils.GetName(Types.ITEMTYPE_ITEM, (int)itemData.id);

		AutoChangeNum = 0;
		MasterData = ItemMaster.GetItemMasterDataById((int)itemData.id);
		
		// Overwritten right away by InitializeCounter, which reads the owned count again from
		// MyStatus.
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
	/// Plus is off when nothing is owned, the level is capped or every owned stone is selected.
	/// Minus is off when nothing is owned or nothing is selected.
	/// </summary>
	public void ResetPlusMinusButton(bool iIsLevelMax) {

		bool isEnablePlus = true, isEnableMinus = true;
		
		if (HaveCount <= 0) {
			isEnablePlus = false;
			isEnableMinus = false;
		}
		
		if (SelectedCounter == 0) {
			isEnableMinus = false;
		}
		
		if ((iIsLevelMax == true)
			|| (SelectedCounter == HaveCount)) {
			isEnablePlus = false;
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

	/// <summary>
	/// Checked here as well, so the auto-repeat from Update stops once the button is disabled or
	/// hidden, and the count never passes the owned count.
	/// </summary>
	void IncUseCount() {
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

	/// <summary>
	/// 背の高いゲージになるように残りの豆石を追加
	/// </summary>
	/// <returns><c>true</c>, if inc count was autoed, <c>false</c> otherwise.</returns>
	public bool AutoIncCount(bool iIsEnableOver) {

		// Adds one stone per step and checks the scene's max-level state after each step. Example:
		// owning 5, with max first reported at 3 selected, the row ends at 2 and false without
		// overshoot, or at 3 and true with it.
		while (SelectedCounter < HaveCount) {
			
			if (UseExpStoneScene.Instance.GetIsMaxLevel() == false) {
				SetSelectedCount(SelectedCounter + 1);
			}
			else {
				if ((iIsEnableOver == false) && (SelectedCounter > 0)) {

					SetSelectedCount(SelectedCounter- 1);
					return false;
				}

				return true;
			}
		}

		//すでにMAXになった後はこのルートに来る
		if (UseExpStoneScene.Instance.GetIsMaxLevel() == true) {
			
			if ((iIsEnableOver == false) && (SelectedCounter > 0)) {
				SetSelectedCount(SelectedCounter - 1);
				return false;
			}
			
			return true;
		}

		// Reached when every owned stone is selected and max is still not reported.
		return false;
	}
	
	/// <summary>
	/// オーバー分が見えるまで削りすぎた豆石を一つ戻らせる
	/// </summary>
	public void AutoDecCount() {
		
		// Removes stones while max is still reported and restores the first removal that drops
		// below max. Example: 4 selected, max first reached at 3: 4→3 is still max, 3→2 is not, so
		// the count goes back to 3.
		while(SelectedCounter > 0) {
			SetSelectedCount(SelectedCounter - 1);
			
			if (UseExpStoneScene.Instance.GetIsMaxLevel() == false) {
				SetSelectedCount(SelectedCounter + 1);
				break;
			}
		}
	}

	void Update() {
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
	/// 現在選択されている豆石でもらえる経験値の計算
	/// </summary>
	public int GetSumExp() {
		// Example: a stone worth 100 with 3 selected gives 300.
		return (int)MasterData.value * SelectedCounter;
	}
}
