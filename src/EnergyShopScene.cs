/*
 * Shows the energy key shop as a scrolling list with one unit per entry of
 * EnergyShopItem.energyShopItem. PreInitialize sizes the list, adds one wait and builds the
 * scroll, whose callback releases that wait. UpdateUnit later refreshes each built unit in place.
 */
using UnityEngine;

/// <summary>
/// エネルギー商人scene
/// </summary>
public class EnergyShopScene : BaseScene
{
	public static EnergyShopScene Instance;
  
  //物の一覧の初期代入
  //どのキーを表示するのか
  public InfiniteScroll infiniteScroll;
  public ItemControllerLimited itemController;
  
  public void Awake() 
  {
    Instance = this;
  }

  /// <summary>
  /// ダンジョンエネルギー商人画面の表示
  /// </summary>
  public static void Show(bool iIsDeleteAllScene = false)
  {
    string scene_name = "EnergyShopScene";
    GameObject cloned_object = Instantiate(Resources.Load("Prefabs/UI/Scene/" + scene_name) as GameObject) as GameObject;
    BaseScene base_scene = cloned_object.GetComponent<BaseScene>();
    base_scene.BaseShow(scene_name, iIsDeleteAllScene);
  }

  // 初期化
  public override void PreInitialize()
  {
    NetLog.Log.d(SceneName + ".PreInitialize");
    
    //何種類ものキーを表示するのか
    itemController.SetMax(EnergyShopItem.energyShopItem.Length);
    
    // A single wait, released by OnInitialized once the scroll has been built.
    IncWaitInitializeCount();
    
    //Itemの値を参照し、最終的に表現。各キーの表示位置に各キーの情報を流し込む描画
    infiniteScroll.Initialize(OnInitialized);
  }
  
  private void OnInitialized()
  {
    DecWaitInitializeCount();
  }
  
  public override void Initialize()
  {
	  Scenario.Instance.PlayScenario("EnergyShop", null);
  }

  #region public メソッド

  public void UpdateUnit()
  {
    // Only the units currently held in m_itemList are refreshed, and each must carry an
    // EnergyShopUnit component.
    for(int i=0;i<infiniteScroll.m_itemList.Count;++i)
    {
      infiniteScroll.m_itemList[i].gameObject.GetComponent<EnergyShopUnit>().UpdateUnit();
    }
  }

  #endregion
}
