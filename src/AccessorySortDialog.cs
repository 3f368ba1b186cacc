/*
 * Dialog for choosing the accessory list's filter, sort key and sort order, reading and writing
 * them directly in UserFreeData.freeData.aSortData. Show creates the prefab, records it in a
 * static field and displays it. PreInitialize mirrors the saved settings onto the buttons, and
 * each button handler updates both the buttons and the saved data. Filter index 0 is an All
 * toggle; the remaining filters toggle independently.
 */
using UnityEngine;

/// <summary>
/// アクセサリーソートダイアログ
/// </summary>
public class AccessorySortDialog : BaseDialog
{
	private static AccessorySortDialog							instance_ = null;

	[SerializeField]
	private SGButtonEx[]	FilterTypeButtons;
	
	[SerializeField]
    private SGButtonEx[]	SortTypeButtons;
	
	[SerializeField]
    private SGButtonEx[]	SortOrderButtons;

	/// <summary>
	/// These values are stored as ints in aSortData.sort and match the sort button indexes. Only
	/// time and hp change the order labels.
	/// </summary>
	public enum SORTTYPE
	{
		rare	= 0,		// レアリティ順
		level,				// キャラLv順
		time,				// 所有時間の長さ順
		hp,					// HP
		attack,				// 攻撃
		healing,			// 回復
	};

	public static AccessorySortDialog Instance
	{
		get
		{
			return instance_;
		}
	}

	public void OnPressCloseDialog()
	{
		CloseWithAnimation();
	}

	public static GameObject Show(OnCloseDelegate iOnClose)
	{
		// ソート画面を作成
		GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/UI/Dialog/AccessorySortDialog"));
		
		// This is overwritten on every Show, so Instance refers to the most recently created
		// dialog; nothing here resets it.
		instance_ = go.GetComponent<AccessorySortDialog>();
		instance_.OnClose		= iOnClose;
	
		// ダイアログを表示する
		DialogManager.Instance.Show(go);
		return go;
	}
	
	// Use this for initialization
	public override void PreInitialize()
	{
        SetFilterType(UserFreeData.freeData.aSortData.filter);
        SetSortType(UserFreeData.freeData.aSortData.sort);
        SetSortOrderAllType(UserFreeData.freeData.aSortData.sortorder);
	}

    /*****************************************************/
    /// プレハブイベントレシーバー

    // フィルタ
    public void OnClickFilterTypeButton(int iIndex)
    {
        SetFilterType(iIndex);
    }

    // ソート
    public void OnClickSortTypeButton(int iIndex)
    {
        SetSortType(iIndex);
    }

    // ソート順
    public void OnClickSortOrderTypeButton(int iIndex)
    {
        SetSortOrderAllType(iIndex);
    }

    /*****************************************************/

    private void SetFilterType(bool[] iData)
    {
        // iData must have at least as many entries as there are filter buttons.
        for (int i = 0; i < FilterTypeButtons.Length; i++)
        {
            FilterTypeButtons[i].SetEnabled(iData[i], true);
        }
    }

    private void SetFilterType(int iChangeIndex)
    {
        // createdata is the saved array itself, so it is edited in place, and the final assignment
        // stores the same reference.
        bool[] createdata = UserFreeData.freeData.aSortData.filter;
        
        // Pressing All turns it on and every other filter off.
        if(iChangeIndex == 0)
        {
            FilterTypeButtons[0].SetEnabled(true, true);        // Allボタンはオンにする
            createdata[0] = true;

            for (int i = 1; i < FilterTypeButtons.Length; i++)
            {
                FilterTypeButtons[i].SetEnabled(false, true);
                createdata[i] = false;
            }
        }
        else
        {
            FilterTypeButtons[0].SetEnabled(false, true);       // Allボタンはオフにする
            createdata[0] = false;
            
            // To turn a filter off, onCount first counts the filters 1..n that are on. If only the
            // pressed one was on (onCount 1), All comes back on so the filter is never empty. With
            // filters 1 and 3 on, pressing 3 gives onCount 2, so only 3 turns off and All stays
            // off.
            if (FilterTypeButtons[iChangeIndex].GetIsEnabled() == true)
            {
                // 表示状態取得

                int onCount = 0;
                for (int i = 1; i < FilterTypeButtons.Length; i++)
                {
                    onCount += (FilterTypeButtons[i].GetIsEnabled() == true) ? 1 : 0;
                }

                // 切り替え

                FilterTypeButtons[iChangeIndex].SetEnabled(false, true);
                createdata[iChangeIndex] = false;

                if (onCount <= 1)
                {
                    FilterTypeButtons[0].SetEnabled(true, true);
                    createdata[0] = true;
                }
            }
            else
            {
                FilterTypeButtons[iChangeIndex].SetEnabled(true, true);
                createdata[iChangeIndex] = true;
            }
        }

        UserFreeData.freeData.aSortData.filter = createdata;
    }

    private void SetSortType(int iType)
    {
        for (int i = 0; i < SortTypeButtons.Length; i++)
        {
            SortTypeButtons[i].SetEnabled((i == iType), true);
        }

        UserFreeData.freeData.aSortData.sort = iType;

		// Only the first two order buttons are relabelled, using the texts for the new sort key.
		SortOrderButtons[0].SetButtonText(GetSortOrderText(iType, 0));
		SortOrderButtons[1].SetButtonText(GetSortOrderText(iType, 1));
    }

    private void SetSortOrderAllType(int iType)
    {
        for (int i = 0; i < SortOrderButtons.Length; i++)
        {
            SortOrderButtons[i].SetEnabled( (i == iType), true);
        }
	
        
        UserFreeData.freeData.aSortData.sortorder = iType;
    }

	/// <summary>
	/// The time key gives newest or oldest, hp gives most or least, and every other key gives high
	/// or low. Order 0 takes the first label and any non-zero order the second.
	/// </summary>
	public static string GetSortOrderText(int iSortType, int iSortOrder)
	{
		if(iSortType == (int)AccessorySortDialog.SORTTYPE.time)
		{
			if(iSortOrder == 0) return "新しい順";
			else                return "古い順";
		}
		else if(iSortType == (int)AccessorySortDialog.SORTTYPE.hp)
		{
			if(iSortOrder == 0) return "多い順";
			else                return "少ない順";
        }
		else
		{
			if(iSortOrder == 0) return "高い順";
			else                return "低い順";
		}
	}
}
