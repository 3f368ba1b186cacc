/*
 * Drives the home screen. It loads the deck's character and shimobe images, keeps badges, medal
 * and the package-sale countdown current, and runs a refresh that fetches server state through a
 * chain of API calls. PreInitialize and Active raise the base scene's wait counters before
 * starting image loads, and the load callbacks lower them again. Refresh picks a starting
 * RefreshState, DoRefreshState runs the step for that state, and each API reports back through
 * APIEventHandler, which advances with NextRefreshState until updateui calls FinalizeRefresh.
 * FinalizeRefresh then opens any bonus, news, replay, ranking and auto-pickup dialogs one after
 * another, each close callback deciding the next link, ending in EndChainDialogs. The static
 * instance, refresh counter, last refresh date and session pickup list outlive any one scene
 * object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainScene : BaseScene, APIBase.IAPIBaseEventHandler
{
    /// <summary>
    /// Set in PreInitialize, so it stays null until the first scene object has pre-initialized and
    /// is overwritten by each later one.
    /// </summary>
    private static MainScene instance_;
    public static MainScene Instance => instance_;

    [SerializeField] private Badge messageBadge;
    [SerializeField] private Badge treasureBadge;
    [SerializeField] private Badge missionBadge;
    [SerializeField] private Badge friendBadge;
    [SerializeField] private Badge newsBadge;
    [SerializeField] private Badge packageBadge; // パッケージのバッジ
    /// <summary>
    /// Shown only while a sale end time exists, that is while PackageEndDate is not -1; Update
    /// writes the countdown into packageSaleLeftTime.
    /// </summary>
    [SerializeField] private GameObject packageSaleLeftTimeUnit;
    [SerializeField] private Text packageSaleLeftTime;

    /// <summary>
    /// Both arrays must hold GameSettings.MAX_SHIMOBE_COUNT entries, because image loading indexes
    /// each of them with loadSubIndex up to that count.
    /// </summary>
    [SerializeField] private Unit[] CharacterUnits;
    [SerializeField] private Unit[] ShimobeUnits;
    [SerializeField] private ImageSwitcher MedalIcon;
    [SerializeField] private Text MedalCount;

    /// <summary>
    /// Loads the MainScene prefab from Resources under Prefabs/UI/Scene, instantiates it and passes
    /// the scene name and the iIsDeleteAllScene flag to BaseShow.
    /// </summary>
    public static void Show(bool iIsDeleteAllScene = false)
    {
        string name = "MainScene";
        UnityEngine.Object prefab_sceneobj = Resources.Load("Prefabs/UI/Scene/" + name); GameObject sceneobj = (GameObject)GameObject.Instantiate(prefab_sceneobj);
        sceneobj.GetComponent<BaseScene>().BaseShow(name, iIsDeleteAllScene);
    }

    /// <summary>
    /// Position in BannerData.bannerDataList where the next auto-pickup scan starts; reset to 0
    /// when the pickup chain begins and moved past each banner that opens a dialog.
    /// </summary>
    int autoPickupDialogIndex = 0;
    /// <summary>
    /// Ids of autopickup type 2 banners already shown; being static and in memory only, each such
    /// banner opens at most once while this list lives, unlike type 1 which is stored in user data.
    /// </summary>
    static List<int> shownAutoPickupDialogId = new List<int>();

    /// <summary>
    /// Set while the continue-battle query is open; Refresh ends at once while it is true, so no
    /// second refresh starts under that dialog.
    /// </summary>
    private bool lockRefresh;
    /// <summary>
    /// loadIndex picks the image kind (0 character, 1 shimobe, 2 finished) and loadSubIndex the
    /// slot within that kind.
    /// </summary>
    private int loadIndex;
    private int loadSubIndex;
    /// <summary>
    /// True from PreInitialize until Active; decides which of the base scene's wait counters the
    /// image callbacks lower.
    /// </summary>
    private bool IsWaitForInitialize;

    // 最終更新日時
    private static string lastRefreshDateStr = null;
    /// <summary>
    /// Set by a full refresh and cleared again in EndChainDialogs.
    /// </summary>
    bool isNewsIsGotAtRefresh = false;

    public delegate void OnEndRefresh();

    /// <summary>
    /// Current step of the refresh chain; none when no refresh is running.
    /// </summary>
    private RefreshState refreshState = RefreshState.none;

    /// <summary>
    /// Registers the instance, raises the wait counter by 16 for the image loads and by 1 for the
    /// banner refresh, then starts both; OnLoadedCharacterAndShimobe and OnInitializedMainBanner
    /// lower it again as they finish.
    /// </summary>
    public override void PreInitialize()
    {
        NetLog.Log.d(SceneName + ".PreInitialize");
        instance_ = this;
        IsWaitForInitialize = true;
        HeaderAndFooter.Instance.Header.ShowWithAnimation();

        UpdateUI();

        lockRefresh = false;

        isNewsIsGotAtRefresh = false;
        
        BGMManager.Instance.Play("BGM22");

        // Both indices must be zero before LoadCharacterAndShimobe, which starts at the first
        // character slot and walks forward from these values.
        loadIndex = 0;
        loadSubIndex = 0;
        IncWaitInitializeCount(16);
        LoadCharacterAndShimobe();

        BannerData.InitializeBannerList();
        IncWaitInitializeCount(1);
        MainBanner.Instance.RefreshBanners(OnInitializedMainBanner);

        IGAWorks.FirstTimeExperience("MainInitialized");

        EnergyManager.Instance.StartEnergyManager();
        RedrawPackageLeftTag();
        RedrawMedal();
    }

    /// <summary>
    /// Runs every frame while a sale end time is known. The remainder is end time minus
    /// APIBase.GetEpochMills, divided by 1000 before formatting; for example 90,000 left becomes
    /// 90. A remainder of zero or less shows "---".
    /// </summary>
    private void Update()
    {
        if (PackageEndDate != -1) {
            var leftSecForEvent = PackageEndDate - APIBase.GetEpochMills();
            string timeStr;
            if (leftSecForEvent <= 0) {
                timeStr = "---";
            } else {
                timeStr = SGUtils.getMinimumTimeStringBySeconds(leftSecForEvent/1000);
            }

            packageSaleLeftTime.text = timeStr;
        }
    }
    /// <summary>
    /// Sale end time from MyStatus, or -1 when there is none; -1 keeps Update from touching the
    /// label.
    /// </summary>
    long PackageEndDate;
    private void RedrawPackageLeftTag() {
        PackageEndDate = MyStatus.status.GetPackageLeftTime();
        packageSaleLeftTimeUnit.SetActive(PackageEndDate != -1);
        // CheckAndResetBuyData is called with false; a true result shows the exclamation mark,
        // otherwise the whole badge object is turned off.
        var packageBuyData = MyStatus.status.CheckAndResetBuyData(false);
        if (packageBuyData) {
            packageBadge.ShowExcMark();
        } else {
            packageBadge.SetActive(false);
        }
    }

    /// <summary>
    /// Completion callback for the banner refresh started in PreInitialize; balances its
    /// IncWaitInitializeCount(1).
    /// </summary>
    void OnInitializedMainBanner()
    {
        DecWaitInitializeCount(1);
    }

    /// <summary>
    /// One display slot; the shadow image is loaded from the same URL as the main image and the
    /// shadow animator gets the same trigger, so both stay in step.
    /// </summary>
    [System.Serializable]
    public struct Unit
    {
        public GameObject Character;
        public TextureLoader CharacterImage;
        public TextureLoader CharacterShadowImage;
        public Image Shadow;
        public Animator ShimobeAnimator;
        public Animator ShimobeShadowAnimator;
    }

    /// <summary>
    /// Starts the loads for one slot: with loadIndex 0 the character at deck.charList[loadSubIndex]
    /// in the user's dressCode, with loadIndex 1 the shimobe at deck.shimobeList[loadSubIndex]. It
    /// does not loop itself; OnLoadedCharacterAndShimobe calls it again for the next slot.
    /// </summary>
    void LoadCharacterAndShimobe()
    {
        // キャラとシモベの取得
        MyStatus.DeckData deck = MyStatus.status.GetDeck(-1);

        if (loadIndex == 0) {
            int dressCode = UserFreeData.freeData.dressCode;
            string characterURL = URLs.GetCharacterURL(dressCode, deck.charList[loadSubIndex].charId, 0);
            CharacterUnits[loadSubIndex].CharacterImage.LoadImage(characterURL, OnLoadedCharacterAndShimobe, null);
            CharacterUnits[loadSubIndex].CharacterShadowImage.LoadImage(characterURL, OnLoadedCharacterAndShimobe, null);

        } else if (loadIndex == 1) {
            // シモベ画像読み込み
            ShimobeData data = new ShimobeData();
            data.Init((int)deck.shimobeList[loadSubIndex].shimobeId);
            string shimobeURL = URLs.GetShimobeTextureURL(data.ResourceName, URLs.TEXTURE_SIZE.middle);
            ShimobeUnits[loadSubIndex].CharacterImage.LoadImage(shimobeURL, OnLoadedCharacterAndShimobe, null);
            ShimobeUnits[loadSubIndex].CharacterShadowImage.LoadImage(shimobeURL, OnLoadedCharacterAndShimobe, null);

            // The master data's motionType selects the trigger from ShimobeIcon.ANIM_TRIGGERS, so
            // it must be a valid index into that array.
            string trigger = ShimobeIcon.ANIM_TRIGGERS[data.MasterData.motionType];
            ShimobeUnits[loadSubIndex].ShimobeAnimator.SetTrigger(trigger);
            ShimobeUnits[loadSubIndex].ShimobeShadowAnimator.SetTrigger(trigger);
        }
    }

    /// <summary>
    /// Runs on every finished image load, with the success flag ignored. It lowers the wait
    /// counter, then advances: loadSubIndex rises by one, reaching GameSettings.MAX_SHIMOBE_COUNT
    /// moves loadIndex on and resets the slot to 0, and loading continues only while loadIndex is
    /// below 2.
    /// </summary>
    void OnLoadedCharacterAndShimobe(bool success, UnityEngine.Object obj)
    {
        // Initializeが終わるまではWaitCountを減らす
        if (IsWaitForInitialize) {
            DecWaitInitializeCount(1);
        } else {
            DecWaitInitializeCountForActive(1);
        }

        // キャラとシモベを交互にloadするため、+= GameSettings.MAX_SHIMOBE_COUNTしていない
        loadSubIndex += 1;
        if (loadSubIndex >= GameSettings.MAX_SHIMOBE_COUNT) {
            loadIndex += 1;
            loadSubIndex = 0;
        }

        if (loadIndex < 2) {
            LoadCharacterAndShimobe();
        }
    }

    public override void Initialize()
    {
        NetLog.Log.d(SceneName + ".Initialize");
        BGMManager.Instance.Play("BGM22");

        // Loader.isFirstTimeMainInitialize acts as a one-shot flag, so the random main voice plays
        // once after the railed tutorial is cleared and not on later initializations.
        if (Scenario.Instance.GetIsClearedFirstRailedTutorial() && Loader.Instance.isFirstTimeMainInitialize) {
            Loader.Instance.isFirstTimeMainInitialize = false;
            SoundManager.Instance.PlayRandomMainVoice();
        }

        // v1データの引き継ぎが必要なのは、シナリオがセットされていて、v2initialized == false な場合
        if (UserFreeData.freeData.v2initialized == false) {
            APIDisabler.Instance.Hide();
            // No refresh starts on this path; the v2 migration runs in OnPlayedV2MainScenario and
            // ends in OnSavedV2Initialized.
            Scenario.Instance.PlayScenario("V2Main", OnPlayedV2MainScenario);
        } else {
            // リフレッシュを行う
            Refresh(null);
        }
    }

    void Start()
    {
        NetLog.Log.d(SceneName + ".Start");
    }

    // ---------------------------------
    // タイミング指定でMainSceneの再取得を行う
    // ---------------------------------
    
    /// <summary>
    /// アップデートの行うレベルを指定します
    /// </summary>
    public enum RefreshLevel {
        full, // 音声、画像、お知らせ以外の基本的にすべてアップデート
        initialize, // Initialzeされていなければ、Initializeするためのアップデート
        /// <summary>
        /// Starts at the message list and runs only the tail of the chain.
        /// </summary>
        minimum,
    };

    /// <summary>
    /// Steps in execution order. NextRefreshState increments the value, so reordering or inserting
    /// members changes which steps run and when. A full refresh starts at apiinfo, initialize at
    /// apigachalist and minimum at apimessagelist, and each runs on to updateui.
    /// </summary>
    private enum RefreshState {
        none,
        apiinfo,
        apireplaybonus,
        apiversion,
        apieventinfo,
        apigachalist,
        initializedmainscene,
        apidailybonus,
        apilimitedbonus,
        apibeginnerbonus,
        apieventschedule,
        apimessagelist,
        recoverenergykey,
        missionjudge,
        missionsave,
        updateui,
    };

    /// <summary>
    /// アップデートの開始する
    /// </summary>
    public void StartRefresh(RefreshLevel iRefershLevel)
    {
        // The API blocker stays up until FinalizeRefresh, a failed API, OnGotAPIs or the continue
        // query hides it.
        APIDisabler.Instance.Show(false, true);

        switch (iRefershLevel) {
        case RefreshLevel.full:
            refreshState = RefreshState.apiinfo;
            isNewsIsGotAtRefresh = true;
            // Pushing refreshTime forward by REFRESH_INTERVAL is what keeps Refresh from choosing
            // a full refresh again until that interval has passed.
            Loader.Instance.refreshTime = APIBase.GetEpochMills() + SystemSettings.Parameters.REFRESH_INTERVAL;
            break;

        case RefreshLevel.initialize:
            refreshState = RefreshState.apigachalist;
            break;

        case RefreshLevel.minimum:
            refreshState = RefreshState.apimessagelist;
            break;
        }


        DoRefreshState();
    }

    /// <summary>
    /// 次のアップデートステートを実行する
    /// </summary>
    private void NextRefreshState()
    {
        refreshState++;
        // Advancing past the last member resets to none without running anything; updateui itself
        // ends through FinalizeRefresh rather than through this branch.
        if ((int)refreshState >= Enum.GetNames(typeof(RefreshState)).Length) {
            refreshState = RefreshState.none;
        } else {
            DoRefreshState();
        }
    }

    private void FinishRefreshState()
    {
        refreshState = RefreshState.none;
    }

    /// <summary>
    /// 現在のアップデートステートに応じた処理を実行する
    /// </summary>
    private void DoRefreshState()
    {
        // Steps that start an API pass this scene as handler and wait for APIEventHandler to
        // advance; steps with nothing to do call NextRefreshState at once, so a run of skipped
        // steps recurses within a single call. Save-based steps advance from their save callbacks.
        NetLog.Log.d("[---MainScene.DoRefreshState---]", refreshState);

        switch (refreshState) {
        case RefreshState.apiinfo:
            APIInfo.Exec(this);
            break; 

        case RefreshState.apireplaybonus:
            // Only a full refresh reaches this step, directly after APIInfo has run.
            if (APIInfo.ReceivableReplayBonus) {
                // ユーザーがリプレイしていた場合に、報酬受け取りダイアログを表示する
                APIReplayBonus.Exec(this);
            } else {
                NextRefreshState();
            }
            break; 

        case RefreshState.apiversion:
            APIVersion.Exec(this);
            break; 

        case RefreshState.apieventinfo:
            APIEventInfo.Exec(this);
            break; 

        case RefreshState.apigachalist:
            APIGachaList.Exec(this, true); // アップデートで使用するTimestampを取得するためAPIInfo直後に取得
            break; 

        case RefreshState.initializedmainscene:
            OnGotAPIs();
            break; 

        case RefreshState.apidailybonus:
            // nextDay is an epoch-milliseconds time; the bonus API runs only once it has passed,
            // otherwise the step is skipped.
            if (APIDailyBonus.nextDay <= APIBase.GetEpochMills()) {
                APIDailyBonus.Exec(this);
            } else {
                NextRefreshState();
            }
            break; 

        case RefreshState.apilimitedbonus:
            if (APILimitedBonus.nextDay <= APIBase.GetEpochMills()) {
                APILimitedBonus.Exec(this);
            } else {
                NextRefreshState();
            }
            break; 

        case RefreshState.apibeginnerbonus:
            APIBeginnerBonus.Exec(this);
            break; 

        case RefreshState.apieventschedule:
            APIEventSchedule.Exec(this);
            break; 

        case RefreshState.apimessagelist:
            APIMessageList.Exec(this);
            break;

        case RefreshState.recoverenergykey:
            // lastRefreshDateStr is compared here but only updated in missionsave, so this step
            // must stay before missionsave; together they act once per server date string while
            // the static value lives.
            var dateStr = SGUtils.GetDateStringByServerTime();
            if (dateStr != lastRefreshDateStr) {
                var succeeded = UserFreeData.FullRecoverEnergyAllIfChangeDay();
                // When the day change actually recovered energy, the footer key count is redrawn
                // and user data saved; the chain continues from OnSavedRecoverEnergyKey whatever
                // the save result.
                if (succeeded) {
                    HeaderAndFooter.Instance.Footer.UpdateDungeonKeyCount();
                    MyStatus.status.UpdateFreeData();
                    APIUserSave.Exec("MainScene.Refresh", null, OnSavedRecoverEnergyKey, false);
                } else {
                    NextRefreshState();
                }
            } else {
                NextRefreshState();
            }

            break; 

        case RefreshState.missionjudge:
            // Counters are reset for a new day before Judge evaluates missions; this step is
            // synchronous and advances straight away.
            UserMissionData.Instance.CheckAndResetCounterAllAtNewDay();
            MissionManager.Instance.Judge();
            NextRefreshState();

            break; 

        case RefreshState.missionsave:
            dateStr = SGUtils.GetDateStringByServerTime();
            if (dateStr != lastRefreshDateStr) {
                lastRefreshDateStr = dateStr;
                UserMissionData.Instance.SetLastLoginDate(true, OnSaveMissionLastLoginDate); // updateMissionを呼ぶ時に保存するのでその前に最終ログイン日も保存しておく必要がある
            } else {
                NextRefreshState();
            }
        
            break;

        case RefreshState.updateui:
            FinalizeRefresh();
            break; 
        }
    }

    /// <summary>
    /// ゲームステート初期化時にAPIInfoを再取得し、ゲームの状態を最新にする
    /// </summary>
    public void Refresh(OnEndRefresh iOnEndRefresh = null)
    {
        // The delegate is stored before any early exit so every path, including the locked one,
        // reports through EndRefresh. Level choice: once refreshTime has passed, full; otherwise
        // initialize until EndChainDialogs has set isInitFirstAPIs; after that, minimum.
        NetLog.Log.d("MainScene.Refresh refreshTime:", Loader.Instance.refreshTime, "Scenario:", Scenario.Instance.IsShow, "lockRefresh:", lockRefresh, "V2Initialized:", UserFreeData.freeData.v2initialized);

        OnEndRefreshDelegate = iOnEndRefresh;
        if (lockRefresh || Scenario.Instance.IsShow) {
            EndRefresh();
            return;
        }

        // Refreshに掛かる秒数のしきい値
        if (Loader.Instance.refreshTime <= APIBase.GetEpochMills()) {
            NetLog.Log.d("MainScene.Refresh : 更新時間が十分に経過したので全取得");
            StartRefresh(RefreshLevel.full);
        } else if (!Loader.Instance.isInitFirstAPIs) {
            NetLog.Log.d("MainScene.Refresh : 初期化が終わっていないので全取得");
            StartRefresh(RefreshLevel.initialize);
        } else {
            NetLog.Log.d("MainScene.Refresh : 最低限の取得(MessageListのみ)");
            StartRefresh(RefreshLevel.minimum);
        }

        // バナーの更新
        refreshCount++;
        // refreshCount is static, so the first refresh of the app never triggers this extra banner
        // refresh; later ones do only when BannerData.VersionUp is set.
        if (BannerData.VersionUp && refreshCount > 1) {
            MainBanner.Instance.RefreshBanners(null);
        }

        DecWaitInitializeCount(1);
    }

    /// <summary>
    /// The stored callback is not cleared after the call, so it stays until the next Refresh
    /// replaces it.
    /// </summary>
    void EndRefresh()
    {
        if (OnEndRefreshDelegate != null) {
            OnEndRefreshDelegate();
        }
    }

    private void OnSavedRecoverEnergyKey(bool iSuccess)
    {
        // Advances regardless of iSuccess.
        NextRefreshState();
    }

    private void OnSaveMissionLastLoginDate()
    {
        NextRefreshState();
    }

    private static int refreshCount = 0;

    private OnEndRefresh OnEndRefreshDelegate = null;

    /// <summary>
    /// Ends the state machine, lifts the API blocker, redraws badges and starts the dialog chain.
    /// EndRefresh runs once ShowBonusDialogls returns, which can be while dialogs opened by the
    /// chain are still on screen.
    /// </summary>
    private void FinalizeRefresh()
    {
        NetLog.Log.d("MainScene.FinalizeRefresh");
        refreshState = RefreshState.none;
        APIDisabler.Instance.Hide();
        UpdateUI();

        ShowBonusDialogls();
        EndRefresh();
    }

    /// <summary>
    /// First link of the post-refresh chain: daily bonus, limited bonus, beginner bonus, news,
    /// replay bonus, ranking result, then auto pickups. Each link calls the next directly when it
    /// has nothing to show. The bonus links clear their flag before showing, so the same reward
    /// dialog does not reappear on the next refresh.
    /// </summary>
    private void ShowBonusDialogls()
    {
        if (DailyBonusData.sheet.advanced) {
            DailyBonusData.sheet.advanced = false;
            DailyBonusDialog.Show(OnCloseDailyBonus);
        } else {
            OnCloseDailyBonus();
        }
    }

    private void OnCloseDailyBonus()
    {
        NetLog.Log.d("MainScene.OnCloseDailyBonus", LimitedBonusData.LimitedBonusResponse.limitedBonus.received);
        if (LimitedBonusData.LimitedBonusResponse.limitedBonus.received) {
            LimitedBonusData.LimitedBonusResponse.limitedBonus.received = false;
            LimitedLoginBonusDialog.Show(OnCloseLimited);
        } else {
            OnCloseLimited();
        }
    }

    private void OnCloseLimited()
    {
        NetLog.Log.d("MainScene.OnCloseLimited", BeginnerBonusData.BeginnerBonusResponse.beginnerBonus.received);
        if (BeginnerBonusData.BeginnerBonusResponse.beginnerBonus.received) {
            BeginnerBonusData.BeginnerBonusResponse.beginnerBonus.received = false;
            BeginnerBonusDialog.Show(OnCloseBeginnerBonusDialog);
        } else {
            OnCloseBeginnerBonusDialog();
        }
    }

    private void OnCloseBeginnerBonusDialog()
    {
        NetLog.Log.d("MainScene.OnCloseOnCloseBeginnerBonusDialogLimited", NewsList.GetIsExistShowableNews);
        if (NewsList.GetIsExistShowableNews) {
            NewsScene.Show(OnCloseNewsDialog, false);
        } else {
            OnCloseNewsDialog();
        }
    }

    private void OnCloseNewsDialog()
    {
        // リプレイの報酬受け取りダイアログが表示される
        NetLog.Log.d("MainScene.OnCloseNewsDialog", APIReplayBonus.IsShowable);
        if (APIReplayBonus.IsShowable) {
            ReplayBonusReceiveDialog.Show(false, OnCloseReplayBonus);
            APIReplayBonus.IsShowable = false;
        } else {
            OnCloseReplayBonus();
        }
    }

    private void OnCloseReplayBonus()
    {
        NetLog.Log.d("MainScene.OnCloseReplayBonus");
        var showRankingResultDialog = ShowRankingResultDialog();
        if (!showRankingResultDialog) {
            OnShownRankingResultDialog();
        }
    }

    /// <summary>
    /// Returns true only when it has started a save, in which case OnSavedLastEventId continues the
    /// chain; false lets OnCloseReplayBonus go straight on to the pickup step.
    /// </summary>
    private bool ShowRankingResultDialog()
    {
        NetLog.Log.d("MainScene.ShowRankingResultDialog", EventInfoData.EventInfoResponse.previousRank);
        // ランキングイベントかつ前回イベントのランキング結果が取得できた場合
        if (APIInfo.Named == true && EventInfoData.EventInfoResponse.previousRank != 0) {
            NetLog.Log.d("MainScene.ShowRankingResultDialog", UserFreeData.freeData.eventId, EventInfoData.EventInfoResponse.previousEventId);
            // まだ表示していない場合
            if (UserFreeData.freeData.eventId != EventInfoData.EventInfoResponse.previousEventId) {
                // ユーザーデータは上書きしてから表示する
                UserFreeData.freeData.eventId = EventInfoData.EventInfoResponse.previousEventId;
                MyStatus.status.UpdateFreeData();
                APIUserSave.Exec("MainScene.ShowRankingResultDialog", null, OnSavedLastEventId, false);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Only a successful save shows the result. The warning follows the result when now is before
    /// previousEndTime plus RANKING_RESULT_WARNING_TIME and previous rewards exist. For example,
    /// with an end time of 1,000,000 and a warning time of 500,000, a check at 1,200,000 still gets
    /// the warning. Both routes end in OnShownRankingResultDialog.
    /// </summary>
    private void OnSavedLastEventId(bool iSuccess)
    {
        NetLog.Log.d("MainScene.OnSavedLastEventId", iSuccess);
        if (iSuccess) {
            var time = EventInfoData.EventInfoResponse.previousEndTime + SystemSettings.Parameters.RANKING_RESULT_WARNING_TIME;
            NetLog.Log.d("MainScene.OnSavedLastEventId time", time, APIBase.GetEpochMills(), EventInfoData.EventInfoResponse.previousRewards.Length);
            if (time > APIBase.GetEpochMills() && EventInfoData.EventInfoResponse.previousRewards.Length > 0) {
                RankingResultDialog.Show(OnShownRankingResultWarning);
            } else {
                RankingResultDialog.Show(OnShownRankingResultDialog);
            }
        }
    }

    private void OnShownRankingResultWarning()
    {
        MessageReceiveDialog.Show(SystemSettings.Words.Descriptions.RANKING_RESULT_WARNING, OnCloseRankingResultWarning);
    }

    private void OnCloseRankingResultWarning()
    {
        NetLog.Log.d("MainScene.OnCloseRankingResultWarning");
        OnShownRankingResultDialog();
    }

    /// <summary>
    /// Starts the pickup part of the chain from the first banner, but only when the current dialog
    /// name lacks PickupDialog; otherwise neither the pickups nor EndChainDialogs run from here.
    /// </summary>
    private void OnShownRankingResultDialog()
    {
        NetLog.Log.d("MainScene.OnShownRankingResultDialog");
        autoPickupDialogIndex = 0;

        //最初にピックアップを出す
        if (!DialogManager.Instance.GetCurrentDialogName().Contains("PickupDialog")) { 
            ShowNextAutoPickupDialog();
        }
    }

    /// <summary>
    /// Opens the next eligible pickup, or ends the chain when none is left.
    /// </summary>
    private void ShowNextAutoPickupDialog()
    {
        NetLog.Log.d("MainScene.ShowNextAutoPickupDialog");
        bool check_pickup = ShowAutoPickupDialog();
        if (!check_pickup) {
            EndChainDialogs();
        }
    }

    /// <summary>
    /// Marks the first API set as done, which moves later Refresh calls from the initialize level
    /// to minimum while refreshTime is still ahead. With BannerData.PickUpShow set it scans again
    /// from the current index; a dialog opened there re-enters the chain through
    /// OnCloseAutoPickupDialog.
    /// </summary>
    private void EndChainDialogs()
    {
        NetLog.Log.d("MainScene.EndChainDialogs");
        Loader.Instance.isInitFirstAPIs = true;

        if (BannerData.PickUpShow) {
            ShowAutoPickupDialog();
        }

        if (isNewsIsGotAtRefresh) {
            isNewsIsGotAtRefresh = false;
        }


    }

    /// <summary>
    /// module的な共通で呼ばれるeventhandler。
    /// 各 Reqest の returnStatus を判定して、Exception or NoMasterData の場合にalert stateに移行する
    /// 複数アプリケーション機能のように、エラー処理が一緒な、かつ when succeeded で次の request への移行の場合はこれでよい。
    /// が、 それなりの用途で使うために使われることが前提なので、場合によってはご自身で書き換えて頂く必要があります。
    /// </summary>
    /// <param name="iSender">呼出し元のAPI(のクラスもしくはnull)</param>
    /// <param name="iSuccess">成功したかどうか</param>
    public void APIEventHandler(APIBase iSender, bool iSuccess)
    {
        // On success the state machine advances. For APIEventStatus the saved battle is resumed
        // instead, and Continue moves refreshState back to none.
        if (iSuccess) {
            // APIEventStatus is started from OnCloseConfirmContinueDialog, outside the step order,
            // so its success must not advance the chain.
            if (iSender is APIEventStatus) {
                Continue();
            } else {
                NextRefreshState();
            }
        } else {
            // On failure the refresh stops where it is and never reaches FinalizeRefresh.
            // EndRefresh is still called, so a caller waiting for its delegate gets its callback.
            APIDisabler.Instance.Hide();
            FinishRefreshState();
            EndRefresh();
        }
    }

    /// <summary>
    /// Decision point at the initializedmainscene step. A saved unfinished dungeon, with the first
    /// tutorial cleared, holds the chain at this state behind a continue query and lockRefresh.
    /// Otherwise, after the railed tutorial, the chain continues directly when the resource version
    /// matches, or after JsonLoader reloads master data when it differs. Users who have not cleared
    /// that tutorial get the Main scenario, and the refresh stops here with EndRefresh.
    /// </summary>
    private void OnGotAPIs()
    {
        NetLog.Log.d("MainScreen.InitializedMainScene...v2initialized", UserFreeData.freeData.v2initialized);
        bool isExistDungeonPlayData = DungeonPlayDataManager.Initialize();
        NetLog.Log.d("MainScene.APIEventHandler(APIGachaList) isExistDungeonPlayData:", isExistDungeonPlayData, Scenario.Instance.GetIsClearedFirstTutorial(false));
        if (isExistDungeonPlayData && Scenario.Instance.GetIsClearedFirstTutorial(false)) {
            // 前回バトルの途中だったら再開する問い合わせ
            APIDisabler.Instance.Hide();
            lockRefresh = true;
            QueryDialog.Show(SystemSettings.Words.CONFIRM_CONTINUE, OnCloseConfirmContinueDialog, true, false, false, false, true);
        } else if (Scenario.Instance.GetIsClearedFirstRailedTutorial()) {
            NetLog.Log.d("MainScene.InitializedMainScene LastResversion:", APIBase.RES_VERSION, "ResourceVersion:", APIVersion.ResourceVersion);
            if (APIVersion.ResourceVersion == APIBase.RES_VERSION) {
                NextRefreshState();
            } else {
                // マスターデータロード前にビングバンなどのロードをしていると変なバグが起こる
                // ならビングバンロード後にマスターデータを読み込もう

                //マスターデータの新規ダウンロードを指向
                APIBase.RES_VERSION = APIVersion.ResourceVersion;

                Loader.Instance.jsonLoader.GetComponent<JsonLoader>().StartLoad(NextRefreshState);
            }
        } else {
            APIDisabler.Instance.Hide();
            Scenario.Instance.PlayScenario("Main", null);
            FinishRefreshState();
            EndRefresh();
        }
    }

    /// <summary>
    /// Releases the lock, then resumes the saved dungeon or carries on with the refresh. A
    /// damage-ranking event area first calls APIEventStatus, whose success reaches Continue through
    /// APIEventHandler; any other area calls Continue directly. Declining clears the saved play
    /// data and continues the chain.
    /// </summary>
    private void OnCloseConfirmContinueDialog(bool iPositive)
    {
        lockRefresh = false;
        if (iPositive) {
            NetLog.Log.d("MainScene.OnShownSun SavedDungeonID:", DungeonPlayDataManager.GetSavedDungeonID());
            IGAWorks.Retention("gamecontinue_" + DungeonPlayDataManager.GetSavedDungeonID());

            var data = DungeonData.GetDungeonDataByDungeonId(DungeonPlayDataManager.GetSavedDungeonID());
            if (data != null) {
                var eventType = DungeonData.GetEventType(data.areaId);

                if (eventType == DungeonData.EVENTTYPE_DAMAGERANKING) {
                    APIEventStatus.Exec(this, data.areaId.ToString());
                } else {
                    Continue();
                }
            } else { //ゲーム中にオンライン上でマスタから消去された場合に起こるかもしれない
                NextRefreshState();
            }
        } else {
            DungeonPlayDataManager.ClearDungeonPlayData();
            IGAWorks.Retention("gamecontinue_cancel_" + DungeonPlayDataManager.GetSavedDungeonID());

            NextRefreshState();
        }
    }

    /// <summary>
    /// Selects the saved dungeon for both the current and the back selection and switches Loader to
    /// game mode. The refresh ends without FinalizeRefresh or EndRefresh; OnSwitchedGameScreen
    /// starts the game once the switch is done.
    /// </summary>
    private void Continue()
    {
        var dungeonData = DungeonData.GetDungeonDataByDungeonId(DungeonPlayDataManager.GetSavedDungeonID());
        MyStatus.status.DungeonManager.SetSelectedDungeonData(dungeonData);
        MyStatus.status.DungeonManager.SetSelectedDungeonDataForBack(dungeonData);
        Loader.Instance.SwitchMainMode(Loader.MainMode_GAME, true, OnSwitchedGameScreen);

        FinishRefreshState();
    }
    /// <summary>
    /// Migrates user data to v2 after the V2Main scenario. The take-over flag is read before
    /// ResetAllClearedScenario and passed to ForceClearV2Initialized. Play-time records are always
    /// emptied. Cleared and played dungeons and seen enemies are kept only for take-over users, who
    /// instead have the first tutorial and main scenario marked cleared. Setting v2initialized and
    /// saving makes Initialize use Refresh from then on.
    /// </summary>
    private void OnPlayedV2MainScenario()
    {
        Disabler.Instance.Show(false, true);

        NetLog.Log.d("MainScene.OnPlayedV2MainScenario");
        var isTakeOverV1Data = Scenario.Instance.GetIsTakeOverV1Data();

        DungeonPlayDataManager.ClearDungeonPlayData();
        var isClearedOldTutorial = Scenario.Instance.GetIsClearedOldFirstRailedTutorial();
        Scenario.Instance.ResetAllClearedScenario();
        Scenario.Instance.ForceClearV2Initialized(isTakeOverV1Data);

        UserFreeData.freeData.playedDungeonTimes = new UserFreeData.PLAYEDDUNGEONTIME_DATA[]{};
        UserFreeData.freeData.urgencyTimes = new long[][]{};
        UserFreeData.freeData.checkedDungeonTimes = new UserFreeData.CHECKEDDUNGEONTIME_DATA[]{};

        if (isTakeOverV1Data) {
            Scenario.Instance.ForceClearFirstTutorial();
            Scenario.Instance.ForceClearMainScenario();
        } else {
            UserFreeData.freeData.clearedDungeon = new int[][] {};
            UserFreeData.freeData.playedDungeon = new int[]{};
            UserFreeData.freeData.shownEnemyId = new int[]{};
        }

        UserFreeData.freeData.v2initialized = true;
        MyStatus.status.UpdateFreeData();
		APIUserSave.Exec("MainScene.OnPlayedV2MainScenario", null, OnSavedV2Initialized, false);
    }

    /// <summary>
    /// Lifts the blocker raised in OnPlayedV2MainScenario whatever iSuccess is; users without
    /// taken-over data then start the Main scenario.
    /// </summary>
    private void OnSavedV2Initialized(bool iSuccess)
    {
        Disabler.Instance.Hide();

        NetLog.Log.d("MainScene.OnSavedV2Initialized");
        var isTakeOverV1Data = Scenario.Instance.GetIsTakeOverV1Data();
        NetLog.Log.d("OnSavedV2Initialized...", isTakeOverV1Data);
        if (!isTakeOverV1Data) {
            Scenario.Instance.PlayScenario("Main", null);
        }
    }

    //複数ピックアップ対応
    public bool ShowAutoPickupDialog()
    {
        // Scans from autoPickupDialogIndex and opens the first banner that is active (startDate <=
        // now < endDate), has autopickup set and was not shown yet, returning true. Autopickup
        // values other than 1 and 2 are passed over. Example: banners [A type 1 already shown, B
        // type 2 new, C type 1 new] from index 0 open B and set the index to 2; closing B opens C
        // and sets 3; the next close finds nothing.
        for (int i = autoPickupDialogIndex; i < BannerData.bannerDataList.Count; ++i) {
            var autopickup = BannerData.bannerDataList[i].autopickup;
            if ((autopickup != 0) &&
                (BannerData.bannerDataList[i].startDate <= APIBase.GetEpochMills() &&
                 BannerData.bannerDataList[i].endDate > APIBase.GetEpochMills())) {
                if (autopickup == 1) {
                    if (MyStatus.status.GetIsShownAutoPickup(BannerData.bannerDataList[i].id) == false) {
                        autoPickupDialogIndex = i + 1;
                        var banner = BannerData.bannerDataList[i];
                        PickupDialog.ShowPickups(banner.pickups, OnCloseAutoPickupDialog, "注目!!");

                        // Type 1 banners are recorded in user data and saved behind the Disabler,
                        // so they show once per user, not just once per run.
                        MyStatus.status.AddShownAutoPickup(BannerData.bannerDataList[i].id);
                        Disabler.Instance.Show(false, true);
                        MyStatus.status.UpdateFreeData();
                        APIUserSave.Exec("MainScene.AddShownAutoPickup", null, OnSaveCompleteForAddShownAutoPickup, false);
                        return true;
                    }
                } else if (autopickup == 2) {
                    if (shownAutoPickupDialogId.IndexOf(BannerData.bannerDataList[i].id) == -1) {
                        shownAutoPickupDialogId.Add(BannerData.bannerDataList[i].id);
                        autoPickupDialogIndex = i + 1;
                        PickupDialog.ShowPickups(BannerData.bannerDataList[i].pickups, OnCloseAutoPickupDialog, "注目!!");
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Only lifts the Disabler; the chain continues from the pickup dialog's close callback, not
    /// from this save.
    /// </summary>
    private void OnSaveCompleteForAddShownAutoPickup(bool iSuccess)
    {
        Disabler.Instance.Hide();
    }

    private void OnCloseAutoPickupDialog()
    {
        NetLog.Log.d("MainScene.OnCloseAutoPickupDialog");
        ShowNextAutoPickupDialog();
    }

    private void OnSwitchedGameScreen()
    {
        NetLog.Log.d("MainScene.OnSwitchedGameScreen");
        // Clears dialogs left from the main screen before the game manager starts.
        DialogManager.Instance.Clear();
        GameManager.Instance.StartGameManager();
    }

    //伝言一覧画面を開く
    public void OnPressMessage()
    {
        MessageScene.Show(false);
    }

    //ガチャ画面を開く
    public void OnPressOmikuji()
    {
        // Before the first tutorial is cleared this press does nothing; the friend, character,
        // shimobe and mission handlers use the same gate.
        if (Scenario.Instance.GetIsClearedFirstTutorial(true) == false) {
            return;
        }
        OmikujiScene.Show(false);
    }

    public void OnPressNews()
    {
        NewsScene.Show(null, false);
    }

    //助っ人一覧画面を開く
    public void OnPressFriend()
    {
        if (Scenario.Instance.GetIsClearedFirstTutorial(true) == false) {
            return;
        }
        FriendScene.Show(false);
    }

    //パッケージ画面を開く
    public void OnPressPackage()
    {
        PackageScene.Show(false);
    }

    public void OnPressCharacter(int iIndex)
    {
        if (Scenario.Instance.GetIsClearedFirstTutorial(true) == false) {
            return;
        }
        // iIndex is a slot in the charList of the deck from GetDeck(-1) and must lie within it.
        MyStatus.DeckData deck = MyStatus.status.GetDeck(-1);
        CharacterDetailScene.Show(deck.charList[iIndex], OnHiddenCharacterDetailScene, false);
    }

    public void OnPressShimobe(int iIndex)
    {
        if (Scenario.Instance.GetIsClearedFirstTutorial(true) == false) {
            return;
        }
        MyStatus.DeckData deck = MyStatus.status.GetDeck(-1);

        ShimobeData data = new ShimobeData();
        data.Init((int)deck.shimobeList[iIndex].shimobeId);
        ShimobeDetailScene.Show(data,
                                OnHiddenShimobeDetailScene,
                                ShimobeDetailScene.ShowType.MyShimobe, false);
    }

    private void OnHiddenCharacterDetailScene()
    {
    }

    private void OnHiddenShimobeDetailScene()
    {
    }

    public void UpdateEnergy()
    {
        HeaderAndFooter.Instance.Header.RedrawEnergy();
        HeaderAndFooter.Instance.Header.RedrawEnergyLeftTime();
    }

    //ユーザーデータの読み込みが完了した時に呼ばれます
    public override void Active()
    {
        // Counterpart of PreInitialize for reactivation. With IsWaitForInitialize false, the image
        // callbacks lower the ForActive counter, raised here by 16 for images and by 1 for the
        // refresh that OnEndRefreshForActive lowers.
        IsWaitForInitialize = false;

        loadIndex = 0;
        loadSubIndex = 0;
        IncWaitInitializeCountForActive(16);
        LoadCharacterAndShimobe();

        IncWaitInitializeCountForActive(1);
        Refresh(OnEndRefreshForActive);

        // バナーの更新
        MainBanner.Instance.InitializeForActive();

        RedrawPackageLeftTag();
        RedrawMedal();
    }

    private void RedrawMedal()
    {
        // Icon and count are hidden when the highest medal count is 0; the icon image follows the
        // index of that medal.
        MedalIcon.gameObject.SetActive(MyStatus.status.GetMaxMedalCount() > 0);
        MedalCount.gameObject.SetActive(MyStatus.status.GetMaxMedalCount() > 0);
        MedalIcon.ChangeImage(MyStatus.status.GetMaxMedalIndex());
        MedalCount.text = MyStatus.status.GetMaxMedalCount().ToString();
    }

    void OnEndRefreshForActive()
    {
        DecWaitInitializeCountForActive(1);
    }

    /// <summary>
    /// 各バッジにアイコン情報などを反映させます
    /// </summary>
    public void UpdateUI()
    {
        HeaderAndFooter.Instance.Header.Initialize();

        HeaderAndFooter.Instance.Footer.UpdateGachaBadge();

        // A positive treasure count wins, then an exclamation mark until the omikuji screen has
        // been visited, else the badge is hidden.
        int badgeCount = TreasureManager.GetTreasureBadge();
        if (badgeCount > 0) {
            treasureBadge.ShowBadge(badgeCount);
        } else if (!UserFreeData.freeData.visitedOmikuji) {
            treasureBadge.ShowExcMark();
        } else {
            treasureBadge.HideBadge();
        }

        // Walks backward so RemoveAt does not shift entries still to be checked. Among entries
        // with id -1, only unread type-7 messages stay; every other id -1 entry is dropped before
        // the badge count is taken.
        for (int i = MessageList.messageDataList.Count - 1; i >= 0; i--) {
            if (MessageList.messageDataList[i].id == -1) {
                if (MessageList.messageDataList[i].messageType != 7 || (MessageList.messageDataList[i].messageType == 7 && MessageList.messageDataList[i].read)) {
                    MessageList.messageDataList.RemoveAt(i);
                }
            }
        }
        messageBadge.ShowBadge(MessageList.GetBadgeCount());

        // Shows the sum of cleared-unclaimed and enabled-unclaimed missions; only with none does
        // the special-new-mission mark apply.
        int missionCount = UserMissionData.Instance.GetClearAndNotGotRewardCount() + UserMissionData.Instance.GetEnableAndNotYetGetRewardCount();
        if (missionCount > 0) {
            missionBadge.ShowBadge(missionCount);
        } else {
            bool isExistSpecialNewMission = MissionMaster.GetIsExistSpecialNewMission();
            if (isExistSpecialNewMission) {
                missionBadge.ShowExcMark();
            } else {
                missionBadge.HideBadge();
            }
        }

        friendBadge.ShowBadge(FriendList.FriendListResponse.requestedNum);

        if (MyStatus.status.GetIsExistNewNews()) {
            newsBadge.ShowExcMark();
        } else {
            newsBadge.HideBadge();
        }
    }

    // ミッション画面を開く
    public void OnPressMission()
    {
        if (Scenario.Instance.GetIsClearedFirstTutorial(true) == false) {
            return;
        }
        MissionScene.Show(false);
    }

    public void OnPressGemShop()
    {
        HeaderAndFooter.Instance.Header.OnPressGemShop();
    }

    public void OnPressEnergyShop()
    {
        HeaderAndFooter.Instance.Header.OnPressEnergyShop();
    }

    public void OnPressMissionInputScenarioID()
    {
        // Prompts for a scenario id and hands the entered text to OnInputedScenarioId.
        InputCanvas.Instance.Show("シナリオID", string.Empty, 9, OnInputedScenarioId);
    }

    public void OnDropdownChanged(int iValue)
    {
    }

    private void OnInputedScenarioId(string inputStr)
    {
        // int.Parse throws a FormatException for text that is not a whole number and an
        // OverflowException beyond the int range.
        OnPressScenario(int.Parse(inputStr));
    }

    public void OnPressScenario(int iId)
    {
        Scenario.Instance.Play(iId, false, false, null, true);
    }
}
