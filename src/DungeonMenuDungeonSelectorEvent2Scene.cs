/*
 * Shows the dungeon list for one area together with its ranking information. Show clones the scene
 * prefab, stores the area ID on it and passes it to BaseShow. PreInitialize adds two waits: one is
 * released when the dungeon scroll has been built and the other when the ranking unit has
 * initialized. On each activation, Active reloads the area's dungeons into the shared
 * DungeonManager and adds one activation wait. It then rebuilds the scroll, whose callback
 * releases that wait.
 */
using UnityEngine;
using System.Collections.Generic;

public class DungeonMenuDungeonSelectorEvent2Scene : BaseScene
{
	public static DungeonMenuDungeonSelectorEvent2Scene Instance;
  [SerializeField]
  private InfiniteScroll infiniteScroll = null;
  [SerializeField]
  private ItemControllerLimited itemController = null;
  [SerializeField]
  private RankingEventUnit rankingEventInfo = null;
  
  // 選択中のエリアID
  private int AreaId = 0;
  
  //ダンジョンのリスト
  private List<DungeonData.DUNGEON_DATA> DungeonDatas;
  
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
	  string scene_name = "DungeonMenuDungeonSelectorEvent2Scene";
	  GameObject cloned_object = Instantiate(Resources.Load("Prefabs/UI/Scene/" + scene_name) as GameObject) as GameObject;
	  
	  DungeonMenuDungeonSelectorEvent2Scene dungeon_menu_dungeon_selector_eventscene = cloned_object.GetComponent<DungeonMenuDungeonSelectorEvent2Scene>();
	  // PreInitialize and Active both read this area ID, to pick the ranking and the dungeon list.
	  dungeon_menu_dungeon_selector_eventscene.AreaId = iAreaId;
	  
	  BaseScene base_scene = cloned_object.GetComponent<BaseScene>();
	  base_scene.BaseShow(scene_name, iIsDeleteAllScene);
	}
	
  public override void Active()
  {
    BGMManager.Instance.Play("BGM22");
    //ランキング情報のリフレッシュ
    rankingEventInfo.Redraw();
    infiniteScroll.Clear();
	  //ダンジョンのフィルター表示をソートする
	  List<DungeonData.DUNGEON_DATA> dungeonDatesFilter = DungeonData.GetDungeonDatasByAreaId(AreaId, 0, true, 0);
	  DungeonManager.Instance.SetDungeonDatas(dungeonDatesFilter);

	  IncWaitInitializeCountForActive();
	  itemController.SetMax(DungeonManager.Instance.GetDungeonDatas().Count);
	  infiniteScroll.Initialize(OnInitializedActive);
  }

  private void OnInitializedActive()
  {
	  DecWaitInitializeCountForActive();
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
    // Two waits, one for each callback: OnInitialized for the scroll and
    // OnInitializedRankingEventInfo for the ranking unit.
    IncWaitInitializeCount();
	  IncWaitInitializeCount();
	  // The list is sized from whatever DungeonManager already holds, because this method does not
	  // load a list itself.
	  itemController.SetMax(DungeonManager.Instance.GetDungeonDatas().Count);
	  infiniteScroll.Initialize(OnInitialized);
		
    //ランキング情報の取得
    rankingEventInfo.Initialize(AreaId, OnInitializedRankingEventInfo);
  }
	
  //ランキング情報の取得の完了
  private void OnInitializedRankingEventInfo()
  {
    DecWaitInitializeCount();
  }

  private void OnInitialized()
  {
    DecWaitInitializeCount();
  }
}
