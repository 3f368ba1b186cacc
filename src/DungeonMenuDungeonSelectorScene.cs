/*
 * Shows an area's dungeons filtered by the selected difficulty, with difficulty tabs and with
 * titles and backgrounds that change per difficulty. Show first drops the stored clear counts of a
 * repeating area when its current run start differs from the last recorded clear, then opens the
 * scene and draws the current difficulty. PreInitialize adds two waits: one for loading the
 * background sprites, whose callback rebuilds the list, and one for that list's scroll callback.
 * Difficulties above 0 are listed only when the previous difficulty is fully cleared; otherwise
 * the list is emptied and a warning is shown. Changing difficulty slides the item panel out to the
 * left, rebuilds the list and slides the panel in from the right, with the Disabler blocking input
 * until it settles.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class DungeonMenuDungeonSelectorScene : BaseScene
{
  public static DungeonMenuDungeonSelectorScene Instance;
  
  /// <summary>
  /// Item panel positions: on screen, or 1280 units off to the left or right for the slide
  /// transitions.
  /// </summary>
  public static Vector3 IN_POS     = new Vector3(0, 30, 0);
  public static Vector3 OUT_POS_L  = new Vector3(-1280, 30, 0);
  public static Vector3 OUT_POS_R  = new Vector3(1280, 30, 0);
  private static Vector3 TITLE_POS_L = new Vector3(-143, 0, 0);

  [SerializeField]
  private InfiniteScroll infiniteScroll = null;
  [SerializeField]
  private ItemControllerLimited itemController = null;

  [SerializeField]
  private ImageSwitcher TitleBaseImageSwitcher = null;
  [SerializeField]
  private ImageSwitcher TitleBaseLImageSwitcher = null;
  [SerializeField]
  private ImageSwitcher TitleBaseRImageSwitcher = null;
  [SerializeField]
  private ImageSwitcher[] DifficultyButtonImageSwitchers = null;
  [SerializeField]
  private GameObject[] DifficultyButtonSelectedFrames = null;
  [SerializeField]
  private ImageSwitcher BGImageSwicher = null;
  
  [SerializeField]
  private GameObject DifficultyButtons = null;
  
  [SerializeField]
  private GameObject ItemPanel = null;
  
  [SerializeField]
  private Text DifficultyWorning = null;
  
  private int AreaId = 0;
  /// <summary>
  /// True from PreInitialize until Active. It tells OnInitializedNewList whether to release an
  /// initialize wait or an activation wait.
  /// </summary>
  private bool IsInitialize = false;
  
  public void Awake() 
  {
    Instance = this;
  }

  public override void Initialize()
  {
	//フィールドエリア選択時のシナリオイベント
	  Scenario.Instance.PlayScenario("AreaSelected", null);
  }

  void OnDestroy()
  {
    // Cancels any slide still running on ItemPanel, so its completion callbacks do not run against
    // a destroyed scene.
    LeanTween.cancel(ItemPanel);
  }
  
  // Show を直接呼ばず、DungeonMenuDungeonSelectorSceneが シーケンス移動を管理することで制限チェックを行う。
  public static void Show(bool iIsDeleteAllScene = false, int iAreaId = 0)
  {
    string scene_name = "DungeonMenuDungeonSelectorScene";
    GameObject cloned_object = Instantiate(Resources.Load("Prefabs/UI/Scene/" + scene_name) as GameObject) as GameObject;

    DungeonMenuDungeonSelectorScene dungeon_menu_dungeon_selector_scene = cloned_object.GetComponent<DungeonMenuDungeonSelectorScene>();
    dungeon_menu_dungeon_selector_scene.AreaId = iAreaId;

    DungeonData.AREA_DATA areaData = DungeonData.GetAreaDataByAreaId(iAreaId);
    // Only areas flagged to clear at the next run are checked. Their clear count is deleted when
    // the stored last clear time string is not equal to the current run's start date string.
    if(areaData != null && areaData.clearFlagAtNextTime)
    {
      //繰り返し開催されるエリアの現在の開始日時を取得
      string previousAreaStartDate = DungeonData.GetCycleAreaCurrentStartDate(areaData);

      if(!string.IsNullOrEmpty(previousAreaStartDate))
      {
        // 前回のクリア時を確認
        string lastClearedTime = MyStatus.status.GetLastClearedAreaTime(iAreaId);
        // 前回のクリア時とエリアのスタート時が異なる場合クリア情報を削除
        if(lastClearedTime != previousAreaStartDate)
        {
          MyStatus.status.DeleteClearCountByAreaId(iAreaId);
          NetLog.Log.d("繰り返し開催されるエリアのクリア情報の削除...", iAreaId, lastClearedTime, previousAreaStartDate);
        }
      }
    }
    BaseScene base_scene = cloned_object.GetComponent<BaseScene>();
    // Automatic background loading is turned off because PreInitialize loads one background per
    // difficulty itself.
    base_scene.SetIsNotAutoLoadBG(true);
    base_scene.BaseShow(scene_name, iIsDeleteAllScene);
    // Draws the titles, frames and background for the difficulty already selected in
    // DungeonManager.
    base_scene.GetComponent<DungeonMenuDungeonSelectorScene>().RedrawDifficulty();
  }
  
  // 初期化
  public override void PreInitialize()
  {
    NetLog.Log.d(SceneName + ".PreInitialize [" + AreaId + "]");
    // Two waits: OnLoadedBGs releases one, and the list it builds releases the other through
    // OnInitializedNewList while IsInitialize is true.
    IncWaitInitializeCount();
    IncWaitInitializeCount();
    DungeonData.AREA_DATA areaData = DungeonData.GetAreaDataByAreaId(AreaId);
    string scene = SystemSettings.GetSceneBySceneName(SceneName);
    
    // One background per difficulty word. Each URL key is the scene string, then the area type,
    // then the index, so with three difficulties the suffixes are 0, 1 and 2. AreaId must resolve
    // to area data, because areaData.type is read without a null check.
    string[] bgURLs = new string[SystemSettings.Words.DIFFICULTY.Length];
    for(int i = 0;i < bgURLs.Length;i++)
    {
      string bgURL = URLs.GetSceneBgTextureURL(scene + areaData.type + i);
      bgURLs[i] = bgURL;
    }
    BGImageSwicher.InitializeSpritesByURLs(bgURLs, OnLoadedBGs);

    bool isShowDifficulty = true;
    // Area 1, and any area whose type is not "normal", hide the difficulty tabs and put the title
    // at zero. Otherwise the title moves to TITLE_POS_L.
    if(AreaId == 1 || areaData.type != "normal")
    {
      isShowDifficulty = false;
    }
    
    DifficultyButtons.SetActive(isShowDifficulty);
    if(isShowDifficulty)
    {
      GetTitle().transform.localPosition = TITLE_POS_L;
    }
    else
    {
      GetTitle().transform.localPosition = Vector3.zero;
    }

    IsInitialize = true;
    RedrawButtons();
  }
  // ボタンの再描画
  private void RedrawButtons()
  {
    // The loop starts at 1 because difficulty 0 has no prerequisite. Button i shows image 1 while
    // difficulty i-1 is not all cleared and image 0 once it is; for example, button 2 depends on
    // difficulty 1.
    for(int iDifficulty = 1;iDifficulty < DifficultyButtonImageSwitchers.Length; ++iDifficulty)
    {
      List<DungeonData.DUNGEON_DATA> TmpDungeonDates = DungeonData.GetDungeonDatasByAreaId(AreaId, 0, true, iDifficulty);
      
      if(!MyStatus.status.GetIsAllClearedByAreaIdAndDifficulty(AreaId, iDifficulty-1))
      {
        DifficultyButtonImageSwitchers[iDifficulty].ChangeImage(1);
      }
      else
      {
        DifficultyButtonImageSwitchers[iDifficulty].ChangeImage(0);
      }
    }
  }

  private void OnLoadedBGs()
  {
    // Redrawn once the sprites are loaded, so the background switches to the selected difficulty's
    // image.
    RedrawDifficulty();
    DecWaitInitializeCount();
    RedrawList();
  }

  public override void Active()
  {
    // One activation wait, released through OnInitializedNewList after RedrawList rebuilds the
    // scroll. IsInitialize is cleared before that, so the release goes to the activation count.
    IncWaitInitializeCountForActive();
    IsInitialize = false;
    RedrawDifficulty();
    RedrawList();
    RedrawButtons();
    BGMManager.Instance.Play("BGM22");
  }
  
  public void OnClickDifficultyButton(int iDifficulty)
  {
    // Selecting the current difficulty again does nothing. Otherwise the Disabler stays up until
    // OnShownItemPanel, after the panel has slid out, the list has been rebuilt and the panel has
    // slid back in.
    if(MyStatus.status.DungeonManager.GetSelectedDifficulty() != iDifficulty)
    {
      Disabler.Instance.Show(false, false);
      MyStatus.status.DungeonManager.SetSelectedDifficulty(iDifficulty);
      RedrawDifficulty();
      LeanTween.moveLocal(ItemPanel, OUT_POS_L, 0.1f).setEase(LeanTweenType.easeOutSine).setOnComplete(OnHiddenItemPanel);
    }
  }
  
  private void OnHiddenItemPanel()
  {
    RedrawList();
  }

  // 画面の描画
  private void RedrawList()
  {
    int iDifficulty = MyStatus.status.DungeonManager.GetSelectedDifficulty();
    List<DungeonData.DUNGEON_DATA> TmpDungeonDates = DungeonData.GetDungeonDatasByAreaId(AreaId, 0, true, iDifficulty);
    
    // Stored in DungeonManager so the shared dungeon list matches the difficulty being shown.
    DungeonManager.Instance.SetDungeonDatas(TmpDungeonDates);
    
    infiniteScroll.Clear();
    //クリアしていない
    bool isAreaNormal = true;
    // Difficulty 0 is always listed. Difficulty n is listed only when every dungeon of difficulty
    // n-1 in this area is cleared.
    if(iDifficulty > 0 && !MyStatus.status.GetIsAllClearedByAreaIdAndDifficulty(AreaId, iDifficulty-1))
    {
      isAreaNormal = false;
    }

    if(isAreaNormal)
    {
      itemController.SetMax(TmpDungeonDates.Count);
	    infiniteScroll.Initialize(OnInitializedNewList);
	    DifficultyWorning.gameObject.SetActive(false);
    }
    else
    {
      DifficultyWorning.gameObject.SetActive(true);
      DifficultyWorning.text = "この星の「" + SystemSettings.Words.DIFFICULTY[iDifficulty] + "」はこの星の「" + SystemSettings.Words.DIFFICULTY[(iDifficulty-1)] + "」を\n全てクリアするとプレイできるようになります。";
      // The scroll is still initialized, with zero items, so that OnInitializedNewList runs,
      // releases its wait and slides the panel back in.
      itemController.SetMax(0);
      infiniteScroll.Initialize(OnInitializedNewList);
    }
    
  }

  private void OnInitializedNewList()
  {
    if(IsInitialize)
    {
      DecWaitInitializeCount();
    }
    else
    {
      DecWaitInitializeCountForActive();
    }
    // The panel jumps to the right-hand position before the 0.1 second slide to IN_POS, so a
    // rebuilt list enters from the side opposite to where it left.
    ItemPanel.transform.localPosition = OUT_POS_R;
    LeanTween.moveLocal(ItemPanel, IN_POS, 0.1f).setEase(LeanTweenType.easeOutSine).setOnComplete(OnShownItemPanel);
  }
  
  private void OnShownItemPanel()
  {
    Disabler.Instance.Hide();
  }
  
  private void RedrawDifficulty()
  {
    int difficulty = MyStatus.status.DungeonManager.GetSelectedDifficulty();
    TitleBaseImageSwitcher.ChangeImage(difficulty);
    TitleBaseLImageSwitcher.ChangeImage(difficulty);
    TitleBaseRImageSwitcher.ChangeImage(difficulty);
    for(int i = 0;i < DifficultyButtonSelectedFrames.Length;i++)
    {
      // Only the frame whose index equals the selected difficulty is active.
      DifficultyButtonSelectedFrames[i].SetActive((i == difficulty));
    }
    BGImageSwicher.ChangeImage(difficulty);
  }
}
