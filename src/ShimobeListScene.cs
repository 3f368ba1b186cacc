/*
 * Lists shimobe in rows of ShimobeLineUnit.ITEM_COUNT inside a scroll. In normal mode it applies
 * the saved sort and filter settings; in every other mode it lists only the shimobe the player
 * owns. PreInitialize sets the title and sort label, then takes one wait that the scroll's
 * callback releases. Closing the sort dialog rebuilds the list without a wait, and Active
 * refreshes the single entry stored by SetSelectedShimobeData.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// シモベ一覧画面クラス
/// </summary>
public class ShimobeListScene : BaseScene
{
	public static ShimobeListScene Instance;					// ShimobeListSceneクラスのインスタンス

	[SerializeField]
	InfiniteScroll infiniteScroll;								// 無限スクロールオブジェクト

	[SerializeField]
	ItemControllerLimited itemController;						// シモベ一覧の表示クラスオブジェクト

	[SerializeField]
	SGButtonEx sortButton;

	public enum ShowType {
		normal,		// メニューから表示
		selector,		// リーダー選択ダイアログから表示
        gachacontent		// ガチャ排出シモベ表示
	}

	private List<ShimobeData> ShimobeDatas;											// 所持シモベデータリスト
	private ShowType MyShowType;
	private ShimobeData SelectedShimobeData;

	/// <summary>
	/// 初期化処理
	/// </summary>
	public void Awake ()
	{
		ShimobeListScene.Instance = this;
	}

	public override void Initialize()
	{
	}

	public ShowType GetShowType()
	{
		return MyShowType;
	}

	/// <summary>
	/// 表示
	/// </summary>
	public static void Show(ShowType iShowType, bool iIsDeleteAllScene = false, string iAreaType = "")
	{
        string sceneName = "ShimobeListScene";
        var duplicatedScene = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/Scene/" + sceneName)) as GameObject;
		ShimobeListScene script = duplicatedScene.GetComponent<ShimobeListScene>();
		script.MyShowType = iShowType;
		duplicatedScene.GetComponent<BaseScene>().BaseShow(sceneName, iIsDeleteAllScene);
	}

	/// <summary>
	/// 起動準備
	/// </summary>
	public override void PreInitialize()
	{
		NetLog.Log.d(new object[]{SceneName + ".PreInitialize"});
		
		if(MyShowType == ShowType.normal)
		{
			ChangeTitle("シモベ一覧");
		}
		else
		{
			ChangeTitle("シモベ選択");
		}
		RedrawSortButtonText();

		IncWaitInitializeCount(1);
		RedrawShimobeList(OnInitialized);
	}

	private void RedrawShimobeList(InfiniteScroll.OnInitialized iOnInitialized)
	{
		ShimobeDatas = new List<ShimobeData>();
		
		for(int i=0; i<ShimobeMaster.shimobeMaster.Length; i++)
		{
			ShimobeData shimobeData = new ShimobeData();
			shimobeData = MyStatus.status.GetUserShimobeData(ShimobeMaster.shimobeMaster[i].shimobeId);

			if(MyShowType == ShowType.normal)
			{
				// With every type selected (filter[0]) and showall at 0, each master entry is
				// added. Otherwise an entry passes when filter[0] is set or its type's flag at
				// index type + 1 is set, and it must also be owned unless showall is 0.
				if(UserFreeData.freeData.sortData.filter[0] == true && UserFreeData.freeData.sortData.showall == 0)
				{
					ShimobeDatas.Add(shimobeData);
				}
				else
				{
					bool filter = (UserFreeData.freeData.sortData.filter[0] == true || UserFreeData.freeData.sortData.filter[shimobeData.ShimobeType + 1] == true);
					bool show = (shimobeData.isUserData == true || UserFreeData.freeData.sortData.showall == 0);
					if(filter == true)
					{
						if(show == true)
						{
							ShimobeDatas.Add(shimobeData);
						}
					}
				}
			}
			else
			{
				// Non-normal modes ignore the filters and keep only owned shimobe.
				if (shimobeData.isUserData)
				{
					ShimobeDatas.Add(shimobeData);
				}
			}
		}

		SGUtils.SortShimobeListByUserSettings(ShimobeDatas);
		
		infiniteScroll.Clear();
		if(ShimobeDatas.Count > 0)
		{
			// Rows are the entry count divided by ITEM_COUNT, rounded up. With an ITEM_COUNT of 4,
			// 9 entries give 8 / 4 + 1 = 3 rows. An empty list would still give 1 row through this
			// formula, so it skips the scroll and calls the callback directly, which releases
			// PreInitialize's wait.
			itemController.SetMax((ShimobeDatas.Count - 1) / ShimobeLineUnit.ITEM_COUNT + 1);
			infiniteScroll.Initialize(iOnInitialized);
		}
		else if (iOnInitialized != null)
		{
			iOnInitialized();
		}

		// Scrolls back to the top after every rebuild.
		infiniteScroll.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
	}

	private void OnInitialized()
	{
		DecWaitInitializeCount(1);
	}

	public List<ShimobeData> GetShimobeDatas()
	{
		// Returns the list itself, so changes made by a caller show up in this scene.
		return ShimobeDatas;
	}

	public override void Active()
	{
		if(SelectedShimobeData != null)
		{
			// Updates only the first row unit that holds the selected id, leaving the rest of the
			// list as built.
			for(int i=0; i<infiniteScroll.m_itemList.Count; i++)
			{
				ShimobeUnit shimobeUnit = infiniteScroll.m_itemList[i].GetComponent<ShimobeLineUnit>().GetShimobeUnitById((int)SelectedShimobeData.shimobeId);
				if(shimobeUnit != null)
				{
					shimobeUnit.InitializeShimobeData(SelectedShimobeData);
					break;
				}
			}
		}
	}

	private void OnInitialized2()
	{
		DecWaitInitializeCountForActive(1);
	}

	public void OnClickSortButton()
	{
		ShimobeSortDialog.Show(MyShowType == ShowType.normal, OnCloseSortDialog);
	}

	private void OnCloseSortDialog()
	{
		RedrawSortButtonText();
		// No callback is passed, since this rebuild takes no wait.
		RedrawShimobeList(null);
	}

	private void RedrawSortButtonText()
	{
		sortButton.SetButtonText(SGUtils.GetSortButtonLabel(UserFreeData.freeData.sortData));
	}

	public void SetSelectedShimobeData(ShimobeData iShimobeData)
	{
		SelectedShimobeData = iShimobeData;
	}
}
