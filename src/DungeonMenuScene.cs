/*
 * Shows the dungeon menu hub. It lists key icons and owned counts for the daily, tower and
 * challenge dungeons, a rank lock on the challenge entry, and a button for recovering keys by
 * video. PreInitialize adds four waits, one for each of the three icon loads and one for the event
 * balloons, and draws the counts, the lock and the video button at once. Active redraws the
 * counts, the video button and the lock without adding any wait. The click handlers either record
 * the selected area type in DungeonManager and open the area selector, or open the challenge scene
 * when the rank lock allows it. The event, special and tower entries first require the first
 * tutorial to be cleared.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// <para>ダンジョン部探索画面scene</para>
/// </summary>
public class DungeonMenuScene : BaseScene, APIBase.IAPIBaseEventHandler
{
  public static DungeonMenuScene Instance;

  /// <summary> 毎日ダンジョンのエネルギー回復キー アイコン </summary>
  [SerializeField]
  private TextureLoader DailyDungeonEnergyKeyIcon = null;
  /// <summary> 毎日ダンジョンのエネルギー回復キー 所持数 </summary>
  [SerializeField]
  private Text DailyDungeonEnergyKeyCount = null;

  /// <summary> 塔ダンジョンのエネルギー回復キー アイコン </summary>
  [SerializeField]
  private TextureLoader TowerDungeonEnergyKeyIcon = null;
  /// <summary> 塔ダンジョンのエネルギー回復キー 所持数 </summary>
  [SerializeField]
  private Text TowerDungeonEnergyKeyCount = null;

  /// <summary> 挑戦ダンジョンのエネルギー回復キー アイコン </summary>
  [SerializeField]
  private TextureLoader ChallengeDungeonEnergyKeyIcon = null;
  /// <summary> 挑戦ダンジョンのエネルギー回復キー 所持数 </summary>
  [SerializeField]
  private Text ChallengeDungeonEnergyKeyCount = null;

  /// <summary> 挑戦ダンジョンのロックアイコン </summary>
  [SerializeField]
  private GameObject ChallengeLockIcon = null;
  /// <summary> 挑戦ダンジョンのロックテキスト </summary>
  [SerializeField]
  private Text ChallengeLockText = null;

  /// <summary>
  /// 毎日/挑戦ダンジョンの動画ボタン押下ボタン
  /// </summary>
  [SerializeField]
  private SGButton MovieButton = null;
  
  /// <summary>
  /// True while the player's rank is below CHALLENGE_LOCKLV. ResetLock sets it and OnClickTower
  /// checks it.
  /// </summary>
  private bool IsLock = false;
  
  public void Awake() 
  {
    Instance = this;
  }
  
  /// <summary>
  /// ダンジョンメニュー画面の表示
  /// </summary>
  public static void Show(bool iIsDeleteAllScene = false)
  {
    string scene_name = "DungeonMenuScene";
    GameObject cloned_object = Instantiate(Resources.Load("Prefabs/UI/Scene/" + scene_name) as GameObject) as GameObject;
    BaseScene base_scene = cloned_object.GetComponent<BaseScene>();
    base_scene.BaseShow(scene_name, iIsDeleteAllScene);
  }
  
  public override void PreInitialize()
  {
    NetLog.Log.d(SceneName + ".PreInitialize");

    // Each increment is paired with the icon load callback on the following line.
    IncWaitInitializeCount();
    SGUtils.LoadPriceSmallIcon(DailyDungeonEnergyKeyIcon, Types.ITEMTYPE_DAILYDUNGEONENERGYKEY, OnLoadedDailyDungeonEnergyKeyIcon);
    // 所持数テキスト再描画
    RedrawDailyDungeonKeyCountText();

    IncWaitInitializeCount();
    SGUtils.LoadPriceSmallIcon(TowerDungeonEnergyKeyIcon, Types.ITEMTYPE_TOWERDUNGEONENERGYKEY, OnLoadedTowerDungeonEnergyKeyIcon);
    // 所持数テキスト再描画
    RedrawTowerDungeonKeyCountText();

    IncWaitInitializeCount();
    // The challenge icon reuses the tower callback. That callback only releases one wait, so each
    // increment still has one matching release.
    SGUtils.LoadPriceSmallIcon(ChallengeDungeonEnergyKeyIcon, Types.ITEMTYPE_CHALLENGEDUNGEONENERGYKEY, OnLoadedTowerDungeonEnergyKeyIcon);
    // 所持数テキスト再描画
    RedrawChallengeDungeonKeyCountText();

    // The fourth wait is released by OnInitializeEventInfoBalloons.
    IncWaitInitializeCount();
    EventInfoBalloons.Instance.InitializeBalloons(OnInitializeEventInfoBalloons);

    //Lockのチェック
    ResetLock();

    // 動画ボタンの再描画
    RedrawMovieButton();
  }

  public void RedrawMovieButton()
  {
    //毎日/挑戦ダンジョンのどちらかが本日まだ動画で回復していなければ動画ボタンを表示
    string dateString = SGUtils.GetDateStringByServerTime();
    // The last video recovery dates for the daily and challenge dungeons, compared as plain
    // strings with today's server date string.
    string lastRecoveredDailyDungeonDateString = BigPrefs.GetString(PlayerPrefsKey.LAST_RECOVER_DAY_DAILY,string.Empty);
    string lastRecoveredChallengeDateString = BigPrefs.GetString(PlayerPrefsKey.LAST_RECOVER_DAY_CHALLENGE,string.Empty);
    
    // Shown while at least one of the two recoveries has not been used today. It is hidden only
    // when both stored dates equal today's string.
    bool isAbleMovie = (lastRecoveredDailyDungeonDateString != dateString || lastRecoveredChallengeDateString !=dateString);
    MovieButton.gameObject.SetActive(isAbleMovie);
  }
  
  private void OnInitializeEventInfoBalloons()
  {
    DecWaitInitializeCount();
  }

  /// <summary>
  /// 戻るボタンなどで戻ってきた時の再描画処理
  /// </summary>
  public void RedrawKeys()
  {
    // 所持数テキスト再描画
    RedrawDailyDungeonKeyCountText();
    RedrawTowerDungeonKeyCountText();
    RedrawChallengeDungeonKeyCountText();
  }

  /// <summary>
  /// Adds no activation wait, because every redraw below completes synchronously.
  /// </summary>
  public override void Active()
  {
    //カウントダウンじゃないからカウントしない

    //画面出現時にキー情報を再チェック
    RedrawKeys();
    //動画遷移ボタンの描画
    RedrawMovieButton();

    //Lockのチェック
    ResetLock();
  }

  private void ResetLock()
  {
    // The lock holds only when rank is strictly below the setting. For example, with
    // CHALLENGE_LOCKLV 10, rank 9 is locked and rank 10 is not. The label joins the rank word and
    // that level.
    IsLock = MyStatus.status.userRank < SystemSettings.Parameters.CHALLENGE_LOCKLV;
    ChallengeLockIcon.SetActive(IsLock);
    ChallengeLockText.gameObject.SetActive(IsLock);
    ChallengeLockText.text = SystemSettings.Words.RANK + SystemSettings.Parameters.CHALLENGE_LOCKLV;
  }

  /// <summary>
  /// 毎日ダンジョンに入るのに必要な「挑戦チケット(キー)」のcountロード処理
  /// </summary>
  private void RedrawDailyDungeonKeyCountText()
  {
    //所持数取得
    string keyCountString = "x" + SGUtils.GetHaveCountByPriceType(Types.ITEMTYPE_DAILYDUNGEONENERGYKEY);
    // 「挑戦チケット(キー)」の所持数を更新
    DailyDungeonEnergyKeyCount.text = keyCountString;
  }

  /// <summary>
  /// 毎日ダンジョンに入るのに必要な「挑戦チケット(キー)」アイコンロード処理
  /// </summary>
  private void OnLoadedDailyDungeonEnergyKeyIcon(bool success, UnityEngine.Object obj)
  {
    // カウント処理
    DecWaitInitializeCount();
  }

  /// <summary>
  /// 塔ダンジョンに入るのに必要な「挑戦チケット(キー)」のcountロード処理
  /// </summary>
  private void RedrawTowerDungeonKeyCountText()
  {
    //所持数取得
    string keyCountString = "x" + SGUtils.GetHaveCountByPriceType(Types.ITEMTYPE_TOWERDUNGEONENERGYKEY);
    // 「挑戦チケット(キー)」の所持数を更新
    TowerDungeonEnergyKeyCount.text = keyCountString;
  }

  /// <summary>
  /// 塔ダンジョンに入るのに必要な「挑戦チケット(キー)」アイコンロード処理
  /// </summary>
  private void OnLoadedTowerDungeonEnergyKeyIcon(bool success, UnityEngine.Object obj)
  {
    // カウント処理
    DecWaitInitializeCount();
  }
  
  /// <summary>
  /// 挑戦ダンジョンに入るのに必要な「挑戦チケット(キー)」のcountロード処理
  /// </summary>
  private void RedrawChallengeDungeonKeyCountText()
  {
    //所持数取得
    string keyCountString = "x" + SGUtils.GetHaveCountByPriceType(Types.ITEMTYPE_CHALLENGEDUNGEONENERGYKEY);
    // 「挑戦チケット(キー)」の所持数を更新
    ChallengeDungeonEnergyKeyCount.text = keyCountString;
  }
  
    
  /// <summary>
  /// Only logs; all setup is done in PreInitialize.
  /// </summary>
  public override void Initialize()
  {
    NetLog.Log.d(SceneName + ".Initialize");
  }

  #region APIイベント通知

  // APIからの呼び出し
  public void APIEventHandler(APIBase iSender, bool iSuccess)
  {
  }
  #endregion
  
  /// <summary>
  /// ノーマルエリアボタンのクリックイベント
  /// </summary>
  public void OnClickNormal()
  {
    // The normal area opens without the tutorial check that the event and special entries apply.
    MyStatus.status.DungeonManager.SetSelectedAreaType("normal");
    DungeonMenuAreaSelectorScene.Show(false, "normal");
  }


  /// <summary>
  /// イベントエリアボタンのクリックイベント
  /// </summary>
  public void OnClickEvent()
  {
    // Nothing happens while the first tutorial is not reported as cleared.
    if(Scenario.Instance.GetIsClearedFirstTutorial(true))
    {
      MyStatus.status.DungeonManager.SetSelectedAreaType("event");
      DungeonMenuAreaSelectorScene.Show(false, "event");
    }
  }


  /// <summary>
  /// 特別エリアボタンのクリックイベント
  /// </summary>
  public void OnClickSpecial()
  {
    if(Scenario.Instance.GetIsClearedFirstTutorial(true))
    {
      MyStatus.status.DungeonManager.SetSelectedAreaType("special");
      DungeonMenuAreaSelectorScene.Show(false, "special");
    }
  }

  /// <summary>
  /// 塔ボタンのクリック処理
  /// </summary>
  public void OnClickTower()
  {
    // The tower entry uses the challenge rank lock. A locked player gets a message built from the
    // rank word, the lock level and the lock text; otherwise DungeonMenuChallengeScene opens.
    if(Scenario.Instance.GetIsClearedFirstTutorial(true))
    {
      if (IsLock)
      {
        string message = SystemSettings.Words.RANK + SystemSettings.Parameters.CHALLENGE_LOCKLV + SystemSettings.Words.TREASURE_LOCK;
        MessageReceiveDialog.Show (message);
      }
      else
      {
        DungeonMenuChallengeScene.Show(false);
      }
    }
  }
  
  /// <summary>
  /// 時刻表確認ボタンのクリックイベント
  /// </summary>
  public void OnPressCheckTimeTableButton()
  {
    //時刻表のピックアップを表示
    BannerData.Pickup[] pickups = new BannerData.Pickup[2];
    // Two timetable pickups, both opening DungeonMapDialog with the "special" option; they differ
    // only in image.
    pickups[0] = new BannerData.Pickup();
    pickups [0].image = "EvolveTimeschedule0";
    pickups [0].dialog = "DungeonMapDialog";
    pickups [0].dialogopt = "special";
    pickups [1] = new BannerData.Pickup ();
    pickups [1].image = "EvolveTimeschedule1";
    pickups [1].dialog = "DungeonMapDialog";
    pickups [1].dialogopt = "special";
    PickupDialog.ShowPickups(pickups, null);
  }
  
  /// <summary>
  /// 動画遷移ボタンのクリックイベント
  /// </summary>
  public void OnPressMovieButton()
  {
    // This button is visible only when RedrawMovieButton found a recovery not yet used today.
    RecoverKeyByMovieDialog.Show();
  }
}
