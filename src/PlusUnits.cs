/*
 * Drives a fixed set of PlusUnit rows assigned in the Inspector. Row i is paired with the i-th
 * plus item from the master by position. It reports readiness after every row's icon load. It also
 * collects selected counts, sums all rows' stat bonuses and passes counter and button resets to
 * each row.
 */
using UnityEngine;

/// <summary>
/// プラス値アップアイテム全種を管理するクラス
/// </summary>
public class PlusUnits : MonoBehaviour
{
	private static Vector2 BASE_UNIT_POS = new Vector2(-240, 10);
	private static Vector2 OFFSET_UNIT = new Vector2(120, 0);
	
	public PlusUnits Instance;
	
	[SerializeField]
	private PlusUnit[] units;
	private int WaitInitializeCount;
	
	public delegate void OnInitialized();
	private OnInitialized OnInitializedDelegate;

	void awake() {
		Instance = this;
	}
	
	public void Initialize(UsePlusScene iParent, OnInitialized iOnInitialized) {

		OnInitializedDelegate = iOnInitialized;
		
		var plusStoneList = ItemMaster.GetItemsByType(Types.ITEMTYPE_ITEM, Types.ITEMITEMCATEGORY_PLUS);
		
		// The master list must have at least as many entries as there are rows, because it is
		// indexed by row position.
		WaitInitializeCount = units.Length;
		
		for(int i = 0; i < units.Length; i++) {
			
			MyStatus.ItemData itemData = new MyStatus.ItemData();
			itemData.id = plusStoneList[i].itemId;
			itemData.num = MyStatus.status.GetHaveItemCount((int)itemData.id);
			
			units[i].Initialize(iParent, itemData, OnInitializedPlusUnit);
		}
	}
	
	void OnInitializedPlusUnit() {
		
		WaitInitializeCount--;
		if ((WaitInitializeCount <= 0) && (OnInitializedDelegate != null)) {
			OnInitializedDelegate();
		}
	}
	
	public PlusUnit.USE_ITEM_INFO[] GetUseItemInfos() {
		
		PlusUnit.USE_ITEM_INFO[] infos = new PlusUnit.USE_ITEM_INFO[units.Length];
		
		for(int i = 0; i < units.Length; i++) {
			
			infos[i] = units[i].GetUseItemInfo();
		}
		
		return infos;
	}

	/// <summary>
	/// 選択された場合に獲得できるプラス値の総和
	/// </summary>
	public ItemMaster.PLUS GetSumPlus() {
		// Each row already multiplies its bonuses by its count, so this only adds them: rows
		// giving 30 HP and 20 HP total 50 HP.
		ItemMaster.PLUS sumPlus = new ItemMaster.PLUS();
		
		for(int i = 0; i < units.Length; i++) {
			ItemMaster.PLUS plus = units[i].GetSumPlus();
			sumPlus.plushp += plus.plushp;
			sumPlus.plusattack += plus.plusattack;
			sumPlus.plushealing += plus.plushealing;
		}
		
		return sumPlus;
	}
	
	public void InitializeCounters() {
		
		for(int i = 0; i < units.Length; i++) {
			units[i].InitializeCounter();
		}
	}

	public void ResetPlusMinusButton(bool iIsPlusHPMax, bool iIsPlusAttackMax, bool iIsPlusHealingMax) {
		
		for(int i = 0; i < units.Length; i++) {
			units[i].ResetPlusMinusButton(iIsPlusHPMax, iIsPlusAttackMax, iIsPlusHealingMax);
		}
	}
}
