/*
 * Lets the player choose a type filter, a show-all option, a sort key and a sort order for the
 * shimobe list, and writes each choice straight into UserFreeData.freeData.sortData. PreInitialize
 * replays the saved settings through the setters, so the buttons match the saved data when the
 * dialog opens. The button handlers call the same setters, except for the filter, where the
 * bool-array overload used at start only mirrors saved flags onto the buttons. Show stores the
 * instance statically, along with the close callback and whether the show-all choice may be
 * changed.
 */
using UnityEngine;

public class ShimobeSortDialog : BaseDialog
{
	static ShimobeSortDialog instance_;

	[SerializeField]
	SGButtonEx[] FilterTypeButtons;
	[SerializeField]
	SGButtonEx[] ShowTypeButtons;
	[SerializeField]
	SGButtonEx[] SortTypeButtons;
	[SerializeField]
	SGButtonEx[] SortOrderButtons;

	[SerializeField]
	GameObject ShowTypeOnDisabled;

	bool EnableSelectShowAllOption = false;

	public static ShimobeSortDialog Instance{
		get{
			return instance_;
		}
	}
	
	public void OnPressCloseDialog()
	{
		CloseWithAnimation();
	}

	public static GameObject Show(bool iEnableSelectShowAllOption, BaseDialog.OnCloseDelegate iOnClose)
	{
		GameObject prefab = Instantiate(Resources.Load("Prefabs/UI/Dialog/ShimobeSortDialog")) as GameObject;
		
		instance_ = prefab.GetComponent<ShimobeSortDialog>();
		instance_.OnClose = iOnClose;
		instance_.EnableSelectShowAllOption = iEnableSelectShowAllOption;
		
		DialogManager.Instance.Show(prefab);
		return prefab;
	}
	
	public override void PreInitialize()
	{
		// The bool array selects the overload that copies each saved flag onto its button without
		// applying the toggle rules of the int overload.
		this.SetFilterType(UserFreeData.freeData.sortData.filter);
		this.SetShowAllType(UserFreeData.freeData.sortData.showall);
		this.SetSortType(UserFreeData.freeData.sortData.sort);
		this.SetSortOrderAllType(UserFreeData.freeData.sortData.sortorder);
	}

	public void OnClickFilterTypeButton(int iIndex)
	{
		SetFilterType(iIndex);
	}

	public void OnClickShowAllTypeButton(int iIndex)
	{
		SetShowAllType(iIndex);
	}

	public void OnClickSortTypeButton(int iIndex)
	{
		SetSortType(iIndex);
	}

	public void OnClickSortOrderTypeButton(int iIndex)
	{
		SetSortOrderAllType(iIndex);
	}

	//フィルターボタンを初回初期化するためだけに使う
	void SetFilterType(bool[] iData)
	{
		// iData needs at least as many entries as there are filter buttons.
		for(int i = 0; i < this.FilterTypeButtons.Length; i++){
			this.FilterTypeButtons[i].SetEnabled(iData[i]);
		}
	}

	public enum SORTTYPE
	{
		rare,
		level,
		time,
		hp,
		attack,
		healing
	}

	void SetFilterType(int iChangeIndex)
	{
		// The saved array is edited in place and assigned back at the end.
		bool[] data = UserFreeData.freeData.sortData.filter;
		//全ボタンが解除されていたら、解除したボタンを0番目にする
		if(iChangeIndex == 0){
			// Index 0 acts as the catch-all filter: choosing it switches every other filter off.
			this.FilterTypeButtons[0].SetEnabled(true);
			data[0] = true;
			for(int i = 1; i < this.FilterTypeButtons.Length; i++){
				this.FilterTypeButtons[i].SetEnabled(false);
				data[i] = false;
			}
		} else {
			// Choosing any specific filter turns index 0 off; the chosen button then toggles.
			this.FilterTypeButtons[0].SetEnabled(false);
			data[0] = false;
			if(this.FilterTypeButtons[iChangeIndex].GetIsEnabled()){
				// count is the number of specific filters that were on before this one is turned
				// off. If it was 1 or fewer, turning it off would leave none, so index 0 comes
				// back on. For example, with filters 2 and 3 on, turning off 3 gives a count of 2,
				// and index 0 stays off.
				int count = 0;
				for(int i = 1; i < this.FilterTypeButtons.Length; i++){
					count += this.FilterTypeButtons[i].GetIsEnabled() ? 1 : 0;
				}
				this.FilterTypeButtons[iChangeIndex].SetEnabled(false);
				data[iChangeIndex] = false;

				if(count <= 1){
					this.FilterTypeButtons[0].SetEnabled(true);
					data[0] = true;
				}
			} else {
				this.FilterTypeButtons[iChangeIndex].SetEnabled(true);
				data[iChangeIndex] = true;
			}
		}
		UserFreeData.freeData.sortData.filter = data;
	}

	void SetShowAllType(int iType)
	{
		// When the option is locked, the second show button is forced on and the first off,
		// nothing is written to sortData, and an overlay is shown.
		if(this.EnableSelectShowAllOption){
			for(int i = 0; i < this.ShowTypeButtons.Length; i++){
				this.ShowTypeButtons[i].SetEnabled(i == iType);
			}
			UserFreeData.freeData.sortData.showall = iType;
			this.ShowTypeOnDisabled.SetActive(false);
		} else {
			this.ShowTypeButtons[0].SetEnabled(false, false);
			this.ShowTypeButtons[1].SetEnabled(true, false);
			this.ShowTypeOnDisabled.SetActive(true);
		}
	}

	void SetSortType(int iType)
	{
		for(int i = 0; i < this.SortTypeButtons.Length; i++){
			this.SortTypeButtons[i].SetEnabled(i == iType);
		}
		UserFreeData.freeData.sortData.sort = iType;
		// The order labels depend on the sort key, so they are rewritten whenever the key changes.
		this.SortOrderButtons[0].SetButtonText(GetSortOrderText(iType, 0));
		this.SortOrderButtons[1].SetButtonText(GetSortOrderText(iType, 1));
	}

	void SetSortOrderAllType(int iType)
	{
		for(int i = 0; i < this.SortOrderButtons.Length; i++){
			this.SortOrderButtons[i].SetEnabled(i == iType);
		}
		UserFreeData.freeData.sortData.sortorder = iType;
	}

	public static string GetSortOrderText(int iSortType, int iSortOrder)
	{
		// Time sorts read newest/oldest first, hp sorts read most/fewest first, and every other
		// key falls through to highest/lowest first. Order 0 always gets the first of each pair,
		// and any other value gets the second.
		switch(iSortType){
			case (int)ShimobeSortDialog.SORTTYPE.time:
				if(iSortOrder == 0){
					return "新しい順";
				} else {
					return "古い順";
				}
			case (int)ShimobeSortDialog.SORTTYPE.hp:
				if(iSortOrder == 0){
					return "多い順";
				} else {
					return "少ない順";
				}
		}
		if(iSortOrder == 0){
			return "高い順";
		} else {
			return "低い順";
		}
	}
}
