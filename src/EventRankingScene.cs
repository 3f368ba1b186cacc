/*
 * Shows the event ranking for one day, fetched from the server in pages of PAGESIZE entries.
 * PreInitialize clears the cached entries, adds two waits and requests page 0. The first reply
 * loads the event banner, the end time and any ended notice; a page 0 reply also sets the list
 * length and builds the scroll. Each page's entries are cached under their absolute rank index,
 * and CallEventRankingAPI fetches the page that holds a given index. Requests made after
 * initialization show the Disabler and successful replies hide it, while a failed reply closes
 * this scene; the same handler also routes reward and deck replies.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// イベント ランキング画面
/// </summary>
public class EventRankingScene : BaseScene, APIBase.IAPIBaseEventHandler
{
  /// <summary>
  /// 6 * 60 * 1000 = 360000 milliseconds, that is six minutes, added to GetEpochMills to give
  /// ReloadTime.
  /// </summary>
  private const long AUTO_RELOAD_TIME = 6 * 60 * 1000; // 自動リロード時間
  public static EventRankingScene Instance;
  public delegate void OnGotDeck();
  [SerializeField]
  private InfiniteScroll InfiniteScroll = null; // 無限リスト
  [SerializeField]
  private ItemControllerLimited ItemController = null; // リストアイテム生成
  [SerializeField]
  private ScrollRect ScrollRect = null;
  [SerializeField]
  private EventRankingUnit MyRankingUnit = null; // 自分のランキング情報
  [SerializeField]
  private TextureLoader AttachArea = null; // イベント バナー
  [SerializeField]
  private Text Message = null;
  [SerializeField]
  private Text NotExistRankingText = null;
  [SerializeField]
  private GameObject DayBalloon = null;
  /// <summary>
  /// 累計ランキングの場合は、こちらを表示する
  /// </summary>
  [SerializeField]
  private GameObject DayTotalBalloon = null;
  [SerializeField]
  private Text DayBalloonText = null;

  private OnGotDeck OnGotDeckDelegate = null;
  
  private bool IsFirstInitialize = false;
  private int PageIndex;
  /// <summary>
  /// Static, so the size read from settings in PreInitialize is shared by every instance.
  /// </summary>
  public static int PAGESIZE = 20;
  private int MaxRankingCount = 0;
  private bool IsAutoReload = false;
  private long ReloadTime = 0;
  
  // 残り時間をScene側で持つ
  private bool IsExistLeftTime = false;
  /// <summary>
  /// The end time of the event's first dungeon; Update formats the remaining time from it every
  /// frame.
  /// </summary>
  private long EndDate = 0;
  
  // 何日目かを表示する為
  private int Day = 0;
  
  public void Awake() 
  {
    Instance = this;
  }

  /// <summary>
  /// イベントランキング画面の表示
  /// </summary>
  public static void Show(int iDay = 0, bool iIsDeleteAllScene = false, int iAreaId = 0)
  {
    string scene_name = "EventRankingScene";
    GameObject cloned_object = Instantiate(Resources.Load("Prefabs/UI/Scene/" + scene_name) as GameObject) as GameObject;

    EventRankingScene event_ranking_eventscene = cloned_object.GetComponent<EventRankingScene>();
    // Day is stored on the clone; a value above 0 shows the day balloon with that number.
    event_ranking_eventscene.Day = iDay;

    BaseScene base_scene = cloned_object.GetComponent<BaseScene>();
    base_scene.BaseShow(scene_name, iIsDeleteAllScene);
  }
  
  /// <summary>
  /// フレーム毎の更新
  /// </summary>
  private void Update()
  {
    RedrawLeftTime(); 
  }

  /// <summary>
  /// 初期化
  /// </summary>
  public override void PreInitialize()
  {
    NetLog.Log.d(SceneName + ".PreInitialize", Day);
    
    // Two waits: the banner load, which the reply releases directly when no area data is found,
    // and the scroll build on page 0.
    IncWaitInitializeCount(2);
    
    // ページサイズ
    PAGESIZE = SystemSettings.Parameters.RANKING_PAGE_SIZE;
    // 自分のページの基準にする
    PageIndex = 0;
    
    IsFirstInitialize = true;
    IsAutoReload = false;
    // The reload deadline is restarted here and again on every successful reply.
    ReloadTime = APIBase.GetEpochMills () + AUTO_RELOAD_TIME;
    
    // EventRankingDataのランキングDicデータを消去
    EventRankingData.ClearRankingDic();
    
    Message.text = string.Empty;
    
    DayTotalBalloon.gameObject.SetActive(false);
    DayBalloon.gameObject.SetActive(Day > 0);//1日目以降の日別ランキング
    DayBalloonText.text = Day.ToString();
    
    // ランキング情報を取得
    NetLog.Log.d("EntireRankingDialog.PreInitialize day...", Day);
    APIEventRanking.Exec(this, PageIndex, Day);
  }

  /// <summary>
  /// 初期化
  /// </summary>
  public override void Initialize()
  {
  }

  /// <summary>
  /// 残り時間のフォーマットは「あと数日」「残り◯時間」「残り◯分」に訂正する
  /// </summary>
  private void RedrawLeftTime()
  {
    // While a countdown exists, this replaces Message every frame.
    if(IsExistLeftTime)
      Message.text = SGUtils.GetLeftTimeString(EndDate);
  }

  #region APIイベント通知
  public void APIEventHandler(APIBase iSender, bool iSuccess)
  {
    // A failed reply removes this scene and returns before the Disabler is hidden or any field
    // changes.
    if(!iSuccess)
    {
      //失敗時は前の画面に戻る
      SceneManager.Instance.DeleteLastScene();
      return;
    }
    Disabler.Instance.Hide();
    IsAutoReload = false;
    ReloadTime = APIBase.GetEpochMills() + AUTO_RELOAD_TIME;
    // packetにランキングが詰まった際にAPIからイベントが送られてくる
    if(iSender is APIEventRanking)
    {
      // Fetching page 0 again drops every cached entry, including those from other pages.
      if(PageIndex == 0)
      {
        // 最初のページを取得した際にランキングDicデータを消去
        EventRankingData.ClearRankingDic();
      }
      
      if(IsFirstInitialize)
      {
        IsFirstInitialize = false;
        // The reply's eventId is parsed as the area ID; int.Parse throws if it is not a number.
        int areaId = int.Parse(EventRankingData.EventRankingResponse.eventId);
        DungeonData.AREA_DATA areaData =  DungeonData.GetAreaDataByAreaId(areaId);
        // If areaData is null, no banner is requested, and its wait is released here instead.
        if(areaData != null)
        {
          string bannerURL = URLs.GetDungeonEventBannerTextureURL(areaData.areaId);
          AttachArea.LoadImage(bannerURL, OnLoadedAreaImage);
          DungeonData.DUNGEON_DATA dungeonData = DungeonData.GetFirstDungeonDataByAreaId(areaData.areaId);
          if(dungeonData != null)
          {
            // A dungeon start date of 0 turns the countdown off; otherwise that dungeon's end date
            // drives it.
            IsExistLeftTime = (dungeonData.startDate == 0) ? false : true;
            if(IsExistLeftTime)
              EndDate = dungeonData.endDate;
            RedrawLeftTime();
          }
          
          bool IsPlayableArea = DungeonData.GetIsPlayableAreaByAreaData(areaData);
          if(IsPlayableArea == false)
          {
            Message.text = "このイベントは終了しています。";
          }
        }
        else
        {
          Message.text = "このイベントは終了しています。";
          DecWaitInitializeCount();
        }
      }
      
      for(int i = 0; i < EventRankingData.EventRankingResponse.rankers.content.Length; ++i)
      {
        // Entries are keyed by absolute position: with PAGESIZE 20, item 3 of page 2 is stored at
        // key 43.
        EventRankingData.AddRankingDic(i + PageIndex * PAGESIZE, EventRankingData.EventRankingResponse.rankers.content[i]);
      }

      // Only page 0 sets the list length, to the whole ranking's count (totalElements). Later
      // pages only fill in entries.
      if(PageIndex == 0)
      {
        MyRankingUnit.InitializeSelfData();
        //ランキング数の表記
        MaxRankingCount = EventRankingData.EventRankingResponse.rankers.totalElements;
        // A totalElements of 0 or less shows the no-ranking text, and the list is still built with
        // that count.
        if(MaxRankingCount <= 0)
        {
          NotExistRankingText.text = SystemSettings.Words.Descriptions.NOT_EXIST_RANKING;
        }
        else
        {
          NotExistRankingText.text = string.Empty;
        }
        ItemController.SetMax(MaxRankingCount);
        InfiniteScroll.Initialize(OnInitializedInfiniteScroll);           
      }
    }
    else if(iSender is APIEventReward)
    {
      Disabler.Instance.Hide();
      RankingRewardScene.Show(Day);
    }else if(iSender is APIEventDeck)
    {
      //ディック情報の取得
      Disabler.Instance.Hide();
      
      // A deck reply with no pending callback only hides the Disabler.
      if(OnGotDeckDelegate != null)
        OnGotDeckDelegate(); 
      
    }
  }
  #endregion
  
  private void OnInitializedInfiniteScroll()
  {
    DecWaitInitializeCount();
  }
  
  private void OnLoadedAreaImage(bool success, UnityEngine.Object obj)
  {
    DecWaitInitializeCount();
  }
  
  /// <summary>
  /// ランキングデータを画面に展開する 
  /// </summary>
  /// <param name="index"> インデックス </param>
  public void CallEventRankingAPI(int index = 0)
  {
    // Indices beyond the ranking's count are ignored.
    if(index >= MaxRankingCount)
      return;
    // Worked case: index 45 with PAGESIZE 20 gives page 2, and the scroll is moved with 2 * 20 - 5
    // = 35.
    PageIndex = index / PAGESIZE;
    //操作を受け付けないようにする
    ScrollRect.StopMovement();//一時的な操作の停止
    InfiniteScroll.AdjustPositionY(PageIndex * PAGESIZE - 5);//一時的な誤差
    APIEventRanking.Exec(this, PageIndex, Day);
    Disabler.Instance.Show(false, true);
  }

  public void OnPressPresent()
  {
    Disabler.Instance.Show(false, true);
    // The reward request uses the event's area ID and the day; its reply opens RankingRewardScene
    // for the same day.
    int areaId = int.Parse(EventRankingData.EventRankingResponse.eventId);
    APIEventReward.Exec(this, areaId, Day);
  }
  
  //Deck情報を取得する
  public void GetDeck(long iUid, OnGotDeck iOnGotDeck)
  {
    // Only one callback is held, so a later GetDeck call replaces an earlier callback that has not
    // yet run.
    OnGotDeckDelegate = iOnGotDeck;
    
    Disabler.Instance.Show(false, true);
    APIEventDeck.Exec(this,EventRankingData.EventRankingResponse.eventId,iUid, Day);
  }
  
  
  public int GetDay()
  {
    return Day;
  }
}
