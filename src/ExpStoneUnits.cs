/*
 * Builds one ExpStoneUnit per experience-stone item in the master, laid out in a row under this
 * object. It reports readiness once every row's icon has loaded. It also collects the selected
 * counts, sums their experience and passes counter and button resets to each row.
 * SetAutoMaxCounter fills selections toward max level using each row's auto helpers.
 */
using UnityEngine;

/// <summary>
/// 豆石全種を管理するクラス
/// </summary>
public class ExpStoneUnits : MonoBehaviour
{
	private static Vector2 BASE_UNIT_POS = new Vector2(-240, 0);
	private static Vector2 OFFSET_UNIT = new Vector2(120, 0);
	
	public ExpStoneUnits Instance;
	
	public ExpStoneUnit OrgExpStoneUnit;
	
	private ExpStoneUnit[] units;
	private int WaitInitializeCount;
	
	public delegate void OnInitialized();
	private OnInitialized OnInitializedDelegate;
	
	void awake() {
		Instance = this;
	}
	
	public void Initialize(UseExpStoneScene iParent, OnInitialized iOnInitialized) {
		
		OnInitializedDelegate = iOnInitialized;
		
		// 取得した豆石リストを取得する
		var beanStoneList = ItemMaster.GetItemsByType(Types.ITEMTYPE_ITEM, Types.ITEMITEMCATEGORY_EXPSTONE);
		units = new ExpStoneUnit[beanStoneList.Count];
		
		// Decremented by each row's callback. With an empty stone list no row exists, and the
		// readiness callback is not invoked.
		WaitInitializeCount = units.Length;
		
		for(int i = 0; i < units.Length; i++) {

			// 豆石プレハブをインスタンスする
			units[i] = Instantiate(OrgExpStoneUnit);
			
			// 自分を親にする
			units[i].gameObject.transform.SetParent(this.gameObject.transform);
			units[i].gameObject.transform.localScale = Vector3.one;
			// Rows sit 120 apart starting at x = -240, so the fifth row (i = 4) lands at x = 240.
			units[i].gameObject.transform.localPosition = BASE_UNIT_POS + OFFSET_UNIT * i;
			
			MyStatus.ItemData itemData = new MyStatus.ItemData();
			itemData.id = beanStoneList[i].itemId;
			itemData.num = MyStatus.status.GetHaveItemCount((int)itemData.id);
			
			units[i].Initialize(iParent, itemData, OnInitializedExpStoneUnit);
		}
	}
	
	void OnInitializedExpStoneUnit() {
		
		WaitInitializeCount--;
		if ((WaitInitializeCount <= 0) && (OnInitializedDelegate != null)) {
			OnInitializedDelegate();
		}
	}

	public ExpStoneUnit.USE_ITEM_INFO[] GetUseItemInfos() {

		ExpStoneUnit.USE_ITEM_INFO[] infos = new ExpStoneUnit.USE_ITEM_INFO[units.Length];

		for(int i = 0; i < units.Length; i++) {
			
			infos[i] = units[i].GetUseItemInfo();
		}
		
		return infos;
	}
	
	/// <summary>
	/// 選択された場合に獲得できる経験値の総和
	/// </summary>
	public int GetSumExp() {
		int sumExp = 0;

		for(int i = 0; i < units.Length; i++) {
			sumExp += units[i].GetSumExp();
		}

		return sumExp;
	}

	public void InitializeCounters() {

		for(int i = 0; i < units.Length; i++) {
			units[i].InitializeCounter();
		}
	}

	public void ResetPlusMinusButton(bool iIsLevelMax) {

		for(int i = 0; i < units.Length; i++) {
			units[i].ResetPlusMinusButton(iIsLevelMax);
		}
	}

	public void SetAutoMaxCounter() {

		bool isMax = false;

		// The first pass runs from the last row back and lets only row 0 overshoot max. It stops
		// at the first row that reports max. If none does, the second pass runs from row 0 with
		// overshoot allowed. Every row then trims surplus stones with AutoDecCount.
		for(int i = units.Length - 1; i >= 0; i--) {

			if (isMax == false) {
				isMax = units[i].AutoIncCount(i == 0 ? true : false);
			}
			else {
				break;
			}
		}

		for(int i = 0; i < units.Length; i++) {

			if (isMax == false) {
				isMax = units[i].AutoIncCount(true);
			}
			else {
				break;
			}
		}

		for(int i = 0; i < units.Length; i++) {
			units[i].AutoDecCount();
		}
	}
}
