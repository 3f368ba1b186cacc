/*
 * Keeps the player's current dungeon selection (area, dungeon, difficulty, supporter, force-jump
 * target and event area) on one object reachable through the static Instance. The RP boost methods
 * read and write per-booster start times in UserFreeData.freeData.rpBoostTimes and
 * rpBoostRealTimes. Each list index lines up with
 * SystemSettings.Parameters.RPBOOSTERDATA.BOOSTERS, and the methods that change them save through
 * MyStatus.status.UpdateFreeData and APIUserSave.Exec. SelectAndShowArea is the main entry: it
 * stores the area, loads its dungeon list for the current difficulty, sorts the area by event type
 * or by the challenge id lists, and opens the matching selector scene.
 */
using System.Collections.Generic;
using LitJson;

/// <summary>
/// ダンジョン情報管理クラス.
/// </summary>
public class DungeonManager
{
    /// <summary>
    /// グローバル.
    /// </summary>
    public static DungeonManager Instance;

    /// <summary>
    /// コンストラクタ.
    /// </summary>
    public DungeonManager()
    {
        // Instance always points to the most recently constructed manager; building another one
        // replaces it.
        Instance = this;
        this.Selecteddifficulty = 0;
    }

    /// <summary>
    /// 選択中エリアType.
    /// </summary>
    public string SelectedAreaType
    {
        get;
        private set;
    }

    /// <summary>
    /// 選択済エリア.
    /// </summary>
    public DungeonData.AREA_DATA SelectedAreaData
    {
        get;
        private set;
    }

    /// <summary>
    /// 選択済ダンジョン.
    /// </summary>
    public DungeonData.DUNGEON_DATA SelectedDungeonData
    {
        get;
        private set;
    }

    /// <summary>
    /// 戻り用の選択済ダンジョン.
    /// </summary>
    public DungeonData.DUNGEON_DATA SelectedDungeonDataForBack
    {
        get;
        private set;
    }

    /// <summary>
    /// 難易度.
    /// </summary>
    public int Selecteddifficulty
    {
        get;
        private set;
    }

    /// <summary>
    /// 強制ジャンプエリアType.
    /// </summary>
    public string ForceJumpAreaType
    {
        get;
        private set;
    }

    /// <summary>
    /// 強制ジャンプエリアID.
    /// </summary>
    public int ForceJumpAreaId
    {
        get;
        private set;
    }

    /// <summary>
    /// 現在のRPブーストID.
    /// </summary>
    public CURRENT_RPBOOSTER CurrentRPBooster
    {
        get;
        private set;
    }

    /// <summary>
    /// 選択中のサポーター情報.
    /// </summary>
    public FriendList.UserData SelectedSupporter
    {
        get;
        private set;
    }

    /// <summary>
    /// 選択中のサポーターしゃもべデータ.
    /// </summary>
    public ShimobeData SelectedSupporterShimoeData
    {
        get;
        private set;
    }

    /// <summary>
    /// イベントエリアID.
    /// </summary>
    public int EventAreaId
    {
        get;
        private set;
    }

    /// <summary>
    /// RPブーストの倍率.
    /// </summary>
    public float RPBoost
    {
        get;
        private set;
    }

    /// <summary>
    /// 緊急クエストのエリアを開いているかどうか.
    /// </summary>
    public bool IsUrgencyArea { get; set; }

    /// <summary>
    /// チャレンジクエストかどうか.
    /// </summary>
    public bool IsChallenge { get; set; }

    /// <summary>
    /// タワーかどうか.
    /// </summary>
    public bool IsTower { get; set; }

    /// <summary>
    /// チャレンジクエストのインデックス.
    /// </summary>
    public int ChallengeIndex { get; private set; }

    /// <summary>
    /// ゲーム初期化.
    /// </summary>
    public void InitializeGame()
    {
        // Only the urgency flag is cleared here; the selected area, dungeon, difficulty and
        // supporter stay as they were.
        this.IsUrgencyArea = false;
    }

    /// <summary>
    /// The CURRENT_RPBOOSTER.
    /// </summary>
    public class CURRENT_RPBOOSTER
    {
        /// <summary>
        /// The rp booster.
        /// </summary>
        public SystemSettings.RPBOOSTER RPBooster;

        /// <summary>
        /// The left time.
        /// </summary>
        public long LeftTime;
    }

    /// <summary>
    /// RPブースト中かどうか.
    /// </summary>
    /// <returns>ブースターデータ</returns>
    public CURRENT_RPBOOSTER GetCurrentRPBoost()
    {
        // The cached object is created once and then reused, so every caller gets the same
        // instance and sees later changes to it.
        if (this.CurrentRPBooster == null)
        {
            CurrentRPBooster = new CURRENT_RPBOOSTER();
        }

        // Starting at -1 lets a booster with 0 left replace it, but a booster returning -1 does
        // not. If every booster yields -1, LeftTime stays -1 and RPBooster keeps its earlier
        // value.
        this.CurrentRPBooster.LeftTime = -1;
        if (UserFreeData.freeData.rpBoostTimes != null
            && UserFreeData.freeData.rpBoostTimes.Count > 0)
        {
            for (int i = 0; i < UserFreeData.freeData.rpBoostTimes.Count; ++i)
            {
                // The loop index is also the booster id, so entry i is paired with BOOSTERS[i].
                // The largest left time wins: results {0, 120000} select booster 1 with 120000 ms.
                long tempLeftTime = GetLeftTimeByRPBoostId(i);
                if (tempLeftTime > this.CurrentRPBooster.LeftTime)
                {
                    this.CurrentRPBooster.LeftTime = tempLeftTime;
                    this.CurrentRPBooster.RPBooster = SystemSettings.Parameters.RPBOOSTERDATA.BOOSTERS[i];
                }
            }
        }
        return this.CurrentRPBooster;
    }

    /// <summary>
    /// 特定のRPブーストの状況を取得.
    /// </summary>
    /// <param name="iRPBoostId">RPブーストID.</param>
    /// <returns>ブースターデータ.</returns>
    public CURRENT_RPBOOSTER GetRPBoostState(int iRPBoostId)
    {
        // Unlike GetCurrentRPBoost, this returns a new object on each call. BOOSTERS[iRPBoostId]
        // is indexed unconditionally, so the id must be inside the booster definitions even when
        // no start time is stored.
        CURRENT_RPBOOSTER ret = new CURRENT_RPBOOSTER();
        ret.RPBooster = SystemSettings.Parameters.RPBOOSTERDATA.BOOSTERS[iRPBoostId];
        // A missing or too-short rpBoostTimes list leaves LeftTime at 0.
        ret.LeftTime = 0;
        if (UserFreeData.freeData.rpBoostTimes != null
            && UserFreeData.freeData.rpBoostTimes.Count > iRPBoostId)
        {
            // TIME is in minutes and is scaled to milliseconds to match GetEpochMills. Example:
            // TIME 30, started 10 minutes ago: 1800000 - 600000 = 1200000 ms left.
            long tempTime = (UserFreeData.freeData.rpBoostTimes[iRPBoostId] + SystemSettings.Parameters.RPBOOSTERDATA.BOOSTERS[iRPBoostId].TIME * 60000) - APIBase.GetEpochMills();
            if (tempTime > 0)
            {
                ret.LeftTime = tempTime;
            }
            else
            {
                // Dates are compared as formatted day strings, so two times on the same calendar
                // day match whatever their hour. A stored start on today's date gives -1.
                if (SGUtils.GetYearAndMonthAndDayStrByMilliSeconds(UserFreeData.freeData.rpBoostTimes[iRPBoostId]) != SGUtils.GetYearAndMonthAndDayStrByMilliSeconds(APIBase.GetEpochMills()))
                {
                    // SetRPBoostTime pushes other boosters' rpBoostTimes back by their duration,
                    // so that list may no longer show the real start day. rpBoostRealTimes keeps
                    // the moment each booster was actually set. A real start today gives -1, an
                    // earlier day gives 0, and no entry gives 0.
                    if (UserFreeData.freeData.rpBoostRealTimes != null && UserFreeData.freeData.rpBoostRealTimes.Count > iRPBoostId)
                    {
                        if (SGUtils.GetYearAndMonthAndDayStrByMilliSeconds(UserFreeData.freeData.rpBoostRealTimes[iRPBoostId]) != SGUtils.GetYearAndMonthAndDayStrByMilliSeconds(APIBase.GetEpochMills()))
                        {
                            ret.LeftTime = 0;
                        }
                        else
                        {
                            ret.LeftTime = -1;
                        }
                    }
                    else
                    {
                        ret.LeftTime = 0;
                    }
                }
                else
                {
                    ret.LeftTime = -1;
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// RPブーストの時間をゼロに戻す.
    /// </summary>
    /// <param name="iRPBoostId">RPブーストID.</param>
    /// <param name="iEventHandler">追加のAPIに渡すイベントハンドラー.</param>
    /// <param name="iOnSaved">保存完了時のコールバック.</param>
    public void ResetRPBoostTime(int iRPBoostId, APIBase.IAPIBaseEventHandler iEventHandler, APIUserSave.OnDelegate iOnSaved)
    {
        // Both lists are indexed directly without growing them, so each must already hold at least
        // iRPBoostId + 1 entries, for example after SetRPBoostTime for that id. With a start of 0,
        // the left time is negative and day 0 is not today, so the state reads as 0.
        NetLog.Log.d("MyStatus.ResetRPBoostTime...", iRPBoostId, UserFreeData.freeData.rpBoostTimes);
        UserFreeData.freeData.rpBoostTimes[iRPBoostId] = 0;
        UserFreeData.freeData.rpBoostRealTimes[iRPBoostId] = 0;
        // Local free data is updated before the save request is sent. Completion comes back
        // through iOnSaved.
        MyStatus.status.UpdateFreeData();

        APIUserSave.Exec(
            "MyStatus.ResetRPBoostTime",
            iEventHandler,
            iOnSaved);
    }

    /// <summary>
    /// RPBoostの時間更新.
    /// </summary>
    /// <param name="iRPBoostId">RPブーストID.</param>
    /// <param name="iEventHandler">追加のAPIに渡すイベントハンドラー.</param>
    /// <param name="iOnSaved">保存完了時のコールバック.</param>
    public void SetRPBoostTime(int iRPBoostId, APIBase.IAPIBaseEventHandler iEventHandler, APIUserSave.OnDelegate iOnSaved)
    {
        NetLog.Log.d("MyStatus.SetRPBoostTime...", iRPBoostId, UserFreeData.freeData.rpBoostTimes);
        if (UserFreeData.freeData.rpBoostTimes == null)
        {
            UserFreeData.freeData.rpBoostTimes = new List<long>();
        }
        // Both lists are padded with zeros so index iRPBoostId exists. A Count of 1 with id 2 adds
        // two zeros.
        for (int i = UserFreeData.freeData.rpBoostTimes.Count; i < iRPBoostId + 1; i++)
        {
            UserFreeData.freeData.rpBoostTimes.Add(0);
        }

        if (UserFreeData.freeData.rpBoostRealTimes == null)
        {
            UserFreeData.freeData.rpBoostRealTimes = new List<long>();
        }
        for (int i = UserFreeData.freeData.rpBoostRealTimes.Count; i < iRPBoostId + 1; i++)
        {
            UserFreeData.freeData.rpBoostRealTimes.Add(0);
        }

        // Each booster with a positive start is moved back by its own duration, which removes a
        // full period from its remaining time. With TIME 30 and a start 5 minutes ago, left
        // becomes -5 minutes, so it counts as expired. BOOSTERS[i] is read for every positive
        // entry, so the list must not outgrow the definitions. The entry for iRPBoostId is shifted
        // too but is overwritten just below.
        for (int i = 0; i < UserFreeData.freeData.rpBoostTimes.Count; i++)
        {
            if (UserFreeData.freeData.rpBoostTimes[i] > 0)
            {
                long period = SystemSettings.Parameters.RPBOOSTERDATA.BOOSTERS[i].TIME * 1000 * 60;
                UserFreeData.freeData.rpBoostTimes[i] = UserFreeData.freeData.rpBoostTimes[i] - period;
            }
        }

        // The selected booster gets the current time in both lists, so its full TIME minutes count
        // from now and its real start day is today.
        UserFreeData.freeData.rpBoostRealTimes[iRPBoostId] = APIBase.GetEpochMills();
        UserFreeData.freeData.rpBoostTimes[iRPBoostId] = APIBase.GetEpochMills();
        MyStatus.status.UpdateFreeData();

        APIUserSave.Exec(
            "MyStatus.SetRPBoostTime",
            iEventHandler,
            iOnSaved);
    }

    /// <summary>
    /// 選択済ダンジョンがダメージランキング情報持ちかどうか返す.
    /// </summary>
    /// <returns>ダメージランキング判定.</returns>
    public bool GetIsDamageRankingAreaBySelectedDungeon()
    {
        // Reads the area of SelectedDungeonData, so a dungeon must already be selected.
        return DungeonData.GetEventType(this.SelectedDungeonData.areaId, false) == DungeonData.EVENTTYPE_DAMAGERANKING;
    }

    /// <summary>
    /// 選択済ダンジョンデータを取得.
    /// </summary>
    /// <returns>選択済ダンジョン情報.</returns>
    public DungeonData.DUNGEON_DATA GetSelectedDungeonData()
    {
        return this.SelectedDungeonData;
    }

    /// <summary>
    /// 戻り用の選択済ダンジョンデータを取得.
    /// </summary>
    /// <returns>戻り用の選択済ダンジョン情報.</returns>
    public DungeonData.DUNGEON_DATA GetSelectedDungeonDataForBack()
    {
        return this.SelectedDungeonDataForBack;
    }

    /// <summary>
    /// 選択済ダンジョンデータを設定.
    /// </summary>
    /// <param name="iDungeonData">ダンジョンデータ.</param>
    public void SetSelectedDungeonData(DungeonData.DUNGEON_DATA iDungeonData)
    {
        this.SelectedDungeonData = iDungeonData;
    }

    /// <summary>
    /// 戻り用の選択済ダンジョンデータを設定.
    /// </summary>
    /// <param name="iDungeonData">ダンジョンデータ.</param>
    public void SetSelectedDungeonDataForBack(DungeonData.DUNGEON_DATA iDungeonData)
    {
        this.SelectedDungeonDataForBack = iDungeonData;
    }

    /// <summary>
    /// 選択済エリアデータを取得.
    /// </summary>
    /// <returns>エリアデータ.</returns>
    public DungeonData.AREA_DATA GetSelectedAreaData()
    {
        return this.SelectedAreaData;
    }

    /// <summary>
    /// 選択済エリアデータを設定.
    /// </summary>
    /// <param name="iAreaData">エリアデータ.</param>
    public void SetSelectedAreaData(DungeonData.AREA_DATA iAreaData)
    {
        this.SelectedAreaData = iAreaData;
    }

    /// <summary>
    /// 選択済エリアType取得.
    /// </summary>
    /// <returns>エリアType.</returns>
    public string GetSelectedAreaType()
    {
        return this.SelectedAreaType;
    }

    /// <summary>
    /// 選択エリアTypeをセット.
    /// </summary>
    /// <param name="iAreaType">エリアType.</param>
    public void SetSelectedAreaType(string iAreaType)
    {
        this.SelectedAreaType = iAreaType;
    }

    /// <summary>
    /// 選択済難易度を設定.
    /// </summary>
    /// <param name="iDifficulty">難易度.</param>
    public void SetSelectedDifficulty(int iDifficulty)
    {
        this.Selecteddifficulty = iDifficulty;
    }

    public void SetRPBoost(float iRPBoost)
    {
        this.RPBoost = iRPBoost;
    }

    /// <summary>
    /// 選択済サポーターを設定.
    /// </summary>
    /// <param name="iSupporter">サポーターデータ.</param>
    public void SetSelectedSupporter(FriendList.UserData iSupporter)
    {
        // The supporter and its derived ShimobeData are always set together. A null supporter
        // clears both. Otherwise the data is built from the lead shimobe's id, exp, plus and
        // dappi.
        this.SelectedSupporter = iSupporter;
        if (this.SelectedSupporter != null)
        {
            this.SelectedSupporterShimoeData = new ShimobeData();
            this.SelectedSupporterShimoeData.Init(
                this.SelectedSupporter.leadShimobe.id,
                this.SelectedSupporter.leadShimobe.exp,
                this.SelectedSupporter.leadShimobe.plus,
                this.SelectedSupporter.leadShimobe.dappi,
                null);
        }
        else
        {
            this.SelectedSupporterShimoeData = null;
        }
    }

    /// <summary>
    /// 選択済難易度を＋１する.
    /// </summary>
    /// <returns>難易度.</returns>
    public int IncDifficulty()
    {
        // Wraps past the last entry of DIFFICULTY: with three entries, 2 becomes 0.
        this.Selecteddifficulty++;
        if (this.Selecteddifficulty >= SystemSettings.Words.DIFFICULTY.Length)
        {
            this.Selecteddifficulty = 0;
        }
        return this.Selecteddifficulty;
    }

    /// <summary>
    /// 選択済み難易度を返す.
    /// </summary>
    /// <returns>選択済み難易度.</returns>
    public int GetSelectedDifficulty()
    {
        // This getter also writes: for area id 1, or any area whose type is not "normal", it
        // resets the stored difficulty to 0. Later reads stay 0 until SetSelectedDifficulty or
        // IncDifficulty changes it.
        if (SelectedAreaData != null)
        {
            if (SelectedAreaData.areaId == 1
                || GetSelectedAreaData().type != "normal")
            {
                // 基本の初期難易度はノーマル
                this.Selecteddifficulty = 0;
            }
        }
        return this.Selecteddifficulty;
    }

    /// <summary>
    /// RPブーストIdから残り時間を返す.
    /// </summary>
    /// <param name="iRPBoostId">RPブーストID.</param>
    /// <returns>残り時間.</returns>
    private long GetLeftTimeByRPBoostId(int iRPBoostId)
    {
        // Returns milliseconds left while start + TIME minutes is still ahead. After that it
        // returns -1 if the stored start falls on today's date and 0 for an earlier day. A missing
        // entry also gives 0. Example with TIME 30 and a start at 10:00: at 10:10 it returns
        // 1200000, at 11:00 the same day -1, and the next day 0.
        if (UserFreeData.freeData.rpBoostTimes != null
               && UserFreeData.freeData.rpBoostTimes.Count > iRPBoostId)
        {
            long tempTime = (UserFreeData.freeData.rpBoostTimes[iRPBoostId] + SystemSettings.Parameters.RPBOOSTERDATA.BOOSTERS[iRPBoostId].TIME * 60000) - APIBase.GetEpochMills();
            if (tempTime > 0)
            {
                return tempTime;
            }
            else
            {
                if (SGUtils.GetYearAndMonthAndDayStrByMilliSeconds(UserFreeData.freeData.rpBoostTimes[iRPBoostId]) != SGUtils.GetYearAndMonthAndDayStrByMilliSeconds(APIBase.GetEpochMills()))
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// 強制ジャンプ予定エリアTypeを設定.
    /// </summary>
    /// <param name="iAreaType">エリアType.</param>
    public void SetForceJumpAreaType(string iAreaType)
    {
        this.ForceJumpAreaType = iAreaType;
    }


    /// <summary>
    /// 強制ジャンプ予定エリアを設定.
    /// </summary>
    /// <param name="iAreaId">エリアID.</param>
    public void SetForceJumpAreaId(int iAreaId)
    {
        this.ForceJumpAreaId = iAreaId;
    }

    /// <summary>
    /// The dungeon list for the last shown area. It is null until SelectAndShowArea or
    /// SetDungeonDatas sets it.
    /// </summary>
    private List<DungeonData.DUNGEON_DATA> DungeonDatas;

    /// <summary>
    /// ダンジョン情報を取得.
    /// </summary>
    /// <returns>ダンジョンデータ.</returns>
    public List<DungeonData.DUNGEON_DATA> GetDungeonDatas()
    {
        return this.DungeonDatas;
    }

    /// <summary>
    /// ダンジョン情報を設定.
    /// </summary>
    /// <param name="iDungeonDatas">ダンジョンデータ.</param>
    public void SetDungeonDatas(List<DungeonData.DUNGEON_DATA> iDungeonDatas)
    {
        this.DungeonDatas = iDungeonDatas;
    }

    /// <summary>
    /// イベント用エリアIDを設定.
    /// </summary>
    /// <param name="iAreaId">エリアID.</param>
    public void SetEventAreaId(int iAreaId)
    {
        this.EventAreaId = iAreaId;
    }

    /// <summary>
    /// エリアを選択して特設画面表示.
    /// </summary>
    /// <param name="iAreaData">選択済みのエリアデータ.</param>
    public void SelectAndShowArea(DungeonData.AREA_DATA iAreaData)
    {
        // The area is stored before the difficulty is read, so the reset rule in
        // GetSelectedDifficulty applies to the new area. The calls go through
        // MyStatus.status.DungeonManager, which is this object only when that reference points
        // here.
        MyStatus.status.DungeonManager.SetSelectedAreaData(iAreaData);
        List<DungeonData.DUNGEON_DATA> dungeonDatas =
            DungeonData.GetDungeonDatasByAreaId(iAreaData.areaId, 0, true, MyStatus.status.DungeonManager.GetSelectedDifficulty());
        this.SetDungeonDatas(dungeonDatas);

        // イベントによって色々処理変える
        int eventType = DungeonData.GetEventType(iAreaData.areaId, true);
        // IsChallenge is cleared on every call and set only in the challenge branches. IsTower and
        // ChallengeIndex are written only there, so other paths leave their old values.
        IsChallenge = false;
        // Event type is checked first, so an area with an event type is never looked up in the
        // challenge id lists.
        switch (eventType)
        {
            // ノーマル＋キャンペーンで今までの処理それぞれで
            case DungeonData.EVENTTYPE_EXPBONUS:
                DungeonMenuDungeonSelectorEvent1Scene.Show(false, iAreaData.areaId);
                break;
            // スコアアタック型イベント
            case DungeonData.EVENTTYPE_EPRANKING:
                DungeonMenuDungeonSelectorEvent2Scene.Show(false, iAreaData.areaId);
                break;
            // ダメージランキング型イベント
            case DungeonData.EVENTTYPE_DAMAGERANKING:
                DungeonMenuDungeonSelectorEvent3Scene.Show(false, iAreaData.areaId);
                break;
            default:
                // チャレンジの寺院orタワー
                int iairaIndex = GetIndexOfArray(SystemSettings.Parameters.CHALLENGE_AREA_IDS.TEMPLE, iAreaData.areaId);
                // Both lists are searched. If an area id appears in both, the temple branch wins.
                int iairaTowerIndex = GetIndexOfArray(SystemSettings.Parameters.CHALLENGE_AREA_IDS.TOWER, iAreaData.areaId);
                if (iairaIndex != -1)
                {
                    IsChallenge = true;
                    IsTower = false;
                    ChallengeIndex = iairaIndex;
                    DungeonMenuChallengeDungeonSelectorScene.Show(false, DungeonMenuChallengeDungeonSelectorScene.ChallengeType.temple, iairaIndex, iAreaData.areaId);
                }
                else if (iairaTowerIndex != -1)
                {
                    IsChallenge = true;
                    IsTower = true;
                    ChallengeIndex = iairaTowerIndex;
                    DungeonMenuChallengeDungeonSelectorScene.Show(false, DungeonMenuChallengeDungeonSelectorScene.ChallengeType.tower, iairaTowerIndex, iAreaData.areaId);
                }
                else
                {
                    // 基本処理でいったん飛ばす
                    DungeonMenuDungeonSelectorScene.Show(false, iAreaData.areaId);
                }
                break;
        }
    }

    /// <summary>
    /// ダンジョンデータを渡してその何層目なのかを返す.
    /// </summary>
    /// <param name="iDungeonData">ダンジョンデータ.</param>
    /// <returns>第何層.</returns>
    public int GetFloorByDungeonData(DungeonData.DUNGEON_DATA iDungeonData)
    {
        // The floor is the 1-based position in the area's full dungeon list; the third entry gives
        // 3, and no match gives 0.
        List<DungeonData.DUNGEON_DATA> dungeonDatas =
            DungeonData.GetDungeonDatasByAreaId(iDungeonData.areaId, 0, false);
        for (int i = 0; i < dungeonDatas.Count; i++)
        {
            if (dungeonDatas[i].dungeonId == iDungeonData.dungeonId)
            {
                return (i + 1);
            }
        }
        return 0;
    }

    /// <summary>
    /// intの配列から引数と合致してるものを返す.
    /// </summary>
    /// <param name="iData">int[].</param>
    /// <param name="iValue">合致するもの.</param>
    /// <returns>インデックス.</returns>
    private int GetIndexOfArray(int[] iData, int iValue)
    {
        // A linear scan that returns the first matching index, or -1 when the value is absent.
        for (int i = 0; i < iData.Length; i++)
        {
            if (iData[i] == iValue)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// 選択されているエリアがクレアステージかどうかを返す.
    /// </summary>
    /// <returns>クレアかどうか.</returns>
    public bool GetIsClaireStage()
    {
        // Unlike GetIsChallengeDungeon, this reads SelectedAreaData without a null check.
        return this.SelectedAreaData.areaId == GameSettings.CLAIRE_AREA_ID;
    }

    /// <summary>
    /// クレアステージでクレア本人がいるかどうかを返す.
    /// </summary>
    /// <param name="iCharIndex">キャラのインデックス.</param>
    /// <returns>クレア本体かどうか.</returns>
    public bool GetIsClarieStageAndClair(int iCharIndex)
    {
        // Only the character at index 1 counts, and only while the Claire area is selected.
        return GetIsClaireStage() && iCharIndex == 1;
    }

    /// <summary>
    /// ポジションIndexがクレアかどうかを返す.
    /// </summary>
    /// <param name="iPosIndex">ポジションIndex.</param>
    /// <returns>クレアならtrue.</returns>
    public bool GetIsClairPositionByPosIndex(int iPosIndex)
    {
        // iPosIndex must be within charList of the deck returned by GetDeck(-1). A charId of 1 at
        // that slot gives true.
        MyStatus.DeckData deck = MyStatus.status.GetDeck(-1);
        if (deck.charList[iPosIndex].charId == 1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// タワーのエリアIDを返す.
    /// </summary>
    /// <returns>AREA ID.</returns>
    public int GetChallengeDungeonAreaId()
    {
        // The tower index comes from the selector scene's static DUNGEON_INDEX, not from
        // ChallengeIndex.
        return SystemSettings.Parameters.CHALLENGE_AREA_IDS.TOWER[DungeonMenuChallengeDungeonSelectorScene.DUNGEON_INDEX];
    }

    /// <summary>
    /// タワーかどうかを返す．
    /// </summary>
    /// <returns>ChallengeDungeonかどうか.</returns>
    public bool GetIsChallengeDungeon()
    {
        // With no area selected this returns false instead of reading areaId.
        if (SelectedAreaData == null)
        {
            return false;
        }
        else
        {
            return SelectedAreaData.areaId == GetChallengeDungeonAreaId();
        }
    }
}
