using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// ダンジョン選択画面の一番外側(ダメージランキング付きのイベント)
/// </summary>
public class DungeonMenuDungeonSelectorEvent3Scene : BaseScene, APIBase.IAPIBaseEventHandler
{
  public static DungeonMenuDungeonSelectorEvent3Scene Instance;

  #region 上部の日数ユニットを配置するリスト周り

  /// <summary>
  /// 日毎を配置するユニットを配置するInfiniteScroll
  /// </summary>
  [SerializeField]
  private InfiniteScroll infiniteScrollForDays = null;
		
  /// <summary>
  /// 日毎を配置するユニットの数を決定するItemController
  /// </summary>
  [SerializeField]
  private ItemControllerLimited itemControllerForDays = null;
		
  #endregion // 上部の日数ユニットを配置するリスト周り

  #region ダンジョン一覧を配置するリスト周り

  /// <summary>
  /// ダンジョンユニットを配置するInfiniteScroll
  /// </summary>
  [SerializeField]
  private InfiniteScroll infiniteScrollForDungeons = null;
		
  /// <summary>
  /// ダンジョンユニットの数を決定するItemController
  /// </summary>
  [SerializeField]
  private ItemControllerLimited itemControllerForDungeons = null;
		
  #endregion // ダンジョン一覧を配置するリスト周り
  
  /// <summary>
  /// 累計情報を表示するユニットの管理コンポーネント
  /// (各階層のユニットではなく、累計情報のユニット)
  /// </summary>
  [SerializeField]
  private DamageRankingDayUnit DayUnitTotal = null;


  [SerializeField]
  /// <summary>
  /// ランキング一覧
  /// </summary>
  private DamageRankingEventUnit rankingEventInfo = null;
  
  // 選択中のエリアID
  private int AreaId = 0;
  
  //ダンジョンのリスト
  private List<DungeonData.DUNGEON_DATA> DungeonDatas;
  
  // 初期化が保留中(True->再度APIを呼びなおす后ダンジョンリスト生成フェイズに移行するかの判定。Falseであれば現在はダンジョンリスト生成モードとして扱う)
  private bool IsWaitForInitialize = false;
  
  
  public void Awake() 
  {
    Instance = this;
  }
 
  public override void Initialize()
  {
	  //フィールドエリア選択時のシナリオイベント
	  Scenario.Instance.PlayScenario("AreaSelected", null);
  }
  
  // Show を直接呼ばず、DungeonMenuDungeonSelectorSceneが シーケンス移動を管理することで制限チェックを行う。
  public static void Show(bool iIsDeleteAllScene = false, int iAreaId = 0)
  {
    // Show is the only place AreaId is set, and it is set before BaseShow, so PreInitialize and
    // Active can read it.
    string scene_name = "DungeonMenuDungeonSelectorEvent3Scene";
    GameObject cloned_object = Instantiate(Resources.Load("Prefabs/UI/Scene/" + scene_name) as GameObject) as GameObject;
    
    DungeonMenuDungeonSelectorEvent3Scene dungeon_menu_dungeon_selector_eventscene = cloned_object.GetComponent<DungeonMenuDungeonSelectorEvent3Scene>();
    dungeon_menu_dungeon_selector_eventscene.AreaId = iAreaId;

    //NOTE: Sort API呼び出しが走るので, 表示前にDisablerを被せておく
    Disabler.Instance.Show(false, true);
    
    BaseScene base_scene = cloned_object.GetComponent<BaseScene>();
    base_scene.BaseShow(scene_name, iIsDeleteAllScene);
  }
	
  public override void Active()
  {
    BGMManager.Instance.Play("BGM22");
    //3
    IncWaitInitializeCountForActive(3);
    // False routes every completion callback to the Active counter rather than the initialize
    // counter.
    IsWaitForInitialize = false; //True というよりは、初期化初期にこの処理が呼ばれ『初期化モードかどうか』を判定するパラメータであり、ここではモードの解釈の為 False としている。
    //APIの呼び出し
    // 小さなダンジョンのソートがされます(その後、各ダンジョンの Unit の Initialize に詰まっているAPIの実行により、ダンジョンの一覧取得が走る)
    APIEventStatus.Exec(this, AreaId.ToString());
    //ランキング情報のリフレッシュ
    rankingEventInfo.Redraw ();
  }

  /// <summary>
  /// ダンジョンデータリストの取得
  /// </summary>
  /// <returns></returns>
  public List<DungeonData.DUNGEON_DATA> GetDungeonDatas()
  {
    return DungeonDatas;
  }

  // 初期化
  public override void PreInitialize()
  {
    NetLog.Log.d(SceneName + ".PreInitialize [" + AreaId + "]");
    // Three initialize waits: the status API reply, the dungeon scroll and the ranking info. The reply
    // adds one more for the days scroll only on damage-ranking events.
    IncWaitInitializeCount(3);
    // Must be set before the API call, because the reply handler picks its counter from this flag.
    IsWaitForInitialize = true; //初期化モードフラグ(初期メソッドを起動)
    //APIの呼び出し
    // 小さなダンジョンのソートがされます(その後、各ダンジョンの Unit の Initialize に詰まっているAPIの実行により、ダンジョンの一覧取得が走る)
    APIEventStatus.Exec(this, AreaId.ToString());
  }

  /// <summary>
  /// ソート済み小ダンジョン一覧取得後の初期化
  /// </summary>
  private void NextPreInitialize()
  {
    // There is no null check on areaData, so AreaId must name an existing area.
    DungeonData.AREA_DATA areaData = DungeonData.GetAreaDataByAreaId(AreaId);
    EventDataMaster.DAMAGERANKING_EVENT_DATA damageRankingEventData = EventDataMaster.GetDamageRankingEventDataByAreaId(areaData.areaId);

    // The per-day strip is built only for damage-ranking events. Otherwise its wait count is never
    // added, so the two counts still balance.
    if(damageRankingEventData != null) //ダメージランキング対象イベントの場合
    {
      //上部の日々の数
      if (IsWaitForInitialize)
      {
        IncWaitInitializeCount(1);
      }
      else
      {
        IncWaitInitializeCountForActive(1);
      }
      infiniteScrollForDays.Clear();
      itemControllerForDays.SetMax(damageRankingEventData.EventDayDatas.Count);
      infiniteScrollForDays.Initialize(OnInitializeInfiniteScrollForDays);
    }
		
    //ダンジョンユニットの数
    itemControllerForDungeons.SetMax(DungeonManager.Instance.GetDungeonDatas().Count);
    infiniteScrollForDungeons.Initialize(OnInitializeInifiniteScrollForDungeons);
    
    // 累計情報の初期化前に、stagingDay を初期化する
    DayUnitTotal.Initialize(true, 0, EventStatusData.EventStatusResponse.currentDay, EventStatusData.EventStatusResponse.totalRankInfo, damageRankingEventData);
    
    //ランキング情報の取得
    rankingEventInfo.Initialize(AreaId, OnInitializedRankingEventInfo);

  }	  
  
  #region APIイベント通知

  public void APIEventHandler(APIBase iSender, bool iSuccess)
  {
	// The Disabler shown in Show is hidden on success and on failure alike.
	Disabler.Instance.Hide();
	  
    // NextPreInitialize runs even when iSuccess is false.
    if(iSender is APIEventStatus)
    {
      NextPreInitialize();
      // This releases the count that was added for the API call itself.
      DecWaitInitializeCountOrActive();
    }
    
  }
  #endregion //APIイベント通知
  
  public int GetAreaId()
  {
    return AreaId;
  }

  private void OnInitializedRankingEventInfo()
  {
    DecWaitInitializeCountOrActive();
  }
  
  private void OnInitializeInifiniteScrollForDungeons()
  {
    DecWaitInitializeCountOrActive();
  }
  
  private void OnInitializeInfiniteScrollForDays()
  {
    DecWaitInitializeCountOrActive();
  }

  private void OnLoadedBanner(bool success, Object obj)
  {
    //初期化のカウントダウン処理
    DecWaitInitializeCountOrActive();
  }

  /// <summary>
  /// Sends each completion to whichever wait counter the current phase incremented, so that neither
  /// counter underflows.
  /// </summary>
  private void DecWaitInitializeCountOrActive()
  {
    if (IsWaitForInitialize)
    {
      DecWaitInitializeCount();
    }
    else
    {
      DecWaitInitializeCountForActive();
    }
  }
} // class DungeonMenuDungeonSelectorEvent3Scene : BaseScene, APIBase.IAPIBaseEventHandler
