/*
 * Renders one dungeon row in an infinite scroll list. UpdateItem maps the scroll position to a
 * dungeon, fills the name, new badge, event-point text, countdown, first-clear reward, price
 * button, background and boss icons, and registers one pending load for each asynchronous asset so
 * the parent scroll can track when the row is ready. Update keeps polling the replay cooldown and
 * the countdown each frame while they matter. RedrawAll refreshes those time-dependent parts
 * without reloading images, and OnSelectDungeon hands the dungeon to the dungeon manager unless
 * its event has ended.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DungeonUnit : InfiniteScrollBaseItem
{
    [SerializeField] private GameObject NormalBase;
    [SerializeField] private TextureLoader AttachBase;
    [SerializeField] private GameObject TargetEnemies;
    [SerializeField] private Text StageName;
    [SerializeField] private GameObject NewIcon;
    [SerializeField] private Text LeftTime;
    [SerializeField] private TextureLoader RewardTarget;
    [SerializeField] private Text RewardCount;
    [SerializeField] private GameObject Get;
    [SerializeField] private TextureLoader ButtonIcon;
    [SerializeField] private Text Price;
    [SerializeField] private GameObject ButtonDisabledByTutorial;
    [SerializeField] private Text ClearPoint;
    [SerializeField] private Text GuideOfUserRank;
    [SerializeField] private SGButton BaseButton;
    [SerializeField] private Image Rare;
    /// <summary>
    /// Set by UpdateItem; every other method reads it, so they are only meaningful after a row has
    /// been bound.
    /// </summary>
    private DungeonData.DUNGEON_DATA MyDungeonData;
    private List<DungeonData.ENEMY_DATA> Enemies;
    private int ClearCount;
    private bool IsLastDungeon;
    private bool IsNormalButton;
    private bool IsExistLeftTime;
    private long EndDate;

    /// <summary>
    /// Redraws the button each frame only while a replay cooldown is running; RedrawButton
    /// recomputes IsNormalButton, so polling stops by itself once the wait reaches zero.
    /// </summary>
    private void Update()
    {
        if (!this.IsNormalButton)
        {
            this.RedrawButton();
        }

        if (this.IsExistLeftTime)
        {
            this.RedrawLeftTime();
        }
    }
    public override void UpdateItem(InfiniteScroll parent, int count)
    {
        // Rows are filled in reverse order of the manager's list. For example, with 5 dungeons,
        // count 0 maps to index 4, so the top row is the last dungeon and is flagged
        // IsLastDungeon.
        this.index = count;
        // The parent's decrement is registered as this row's completion callback, so the row
        // reports back to the scroll once its own pending loads are done.
        OnInitializedDelegate = parent.DecWaitInitializeCount;

        int Difficulty = MyStatus.status.DungeonManager.GetSelectedDifficulty();

        List<DungeonData.DUNGEON_DATA> lDungeonData = DungeonManager.Instance.GetDungeonDatas();
        int iIndex = (lDungeonData.Count - count - 1);
        MyDungeonData = lDungeonData[iIndex];
        this.Enemies = MyDungeonData.GetBossEnemies(7);
        this.IsLastDungeon = (count == 0) ? true : false;

        // One pending load for the reward icon (released in OnLoadedIcon), one for each boss icon
        // (released in OnInitializedShimobeUnit), and one for the base image only when one will
        // actually be loaded.
        IncWaitInitializeCount(1);
        IncWaitInitializeCount(Enemies.Count);	// Enemyのロード待ち

        if (!string.IsNullOrEmpty(MyDungeonData.baseImg))
        {
            IncWaitInitializeCount(1);
        }


        this.StageName.text = MyDungeonData.dungeonName;

        //現在クリアしているストーリーの数（難易度）
        this.ClearCount = MyStatus.status.GetClearCountByDungeonId(this.MyDungeonData.dungeonId);
        this.NewIcon.SetActive((ClearCount == 0 && !MyStatus.status.GetIsPlayedByDungeonId(this.MyDungeonData.dungeonId)));
        this.RedrawDunbeonRPUnit();

        this.EndDate = DungeonData.GetEndDateByDungeonData(MyDungeonData);
        // A countdown is shown only when the dungeon has an end date and its area type is not
        // "normal"; IsExistLeftTime also drives the per-frame redraw and the expiry check in
        // OnSelectDungeon.
        this.IsExistLeftTime = (EndDate != 0 && MyDungeonData.GetAreaType() != "normal") ? true : false;
        this.LeftTime.gameObject.SetActive(this.IsExistLeftTime);
        this.RedrawLeftTime();

        this.ClearPoint.gameObject.SetActive(DungeonData.GetEventType(MyDungeonData.areaId) == DungeonData.EVENTTYPE_EPRANKING);
        DungeonData.FIRSTREWARD lFirstReward = MyDungeonData.firstReward;
        // For any difficulty above zero, the dungeon's own first reward is replaced by the reward
        // configured for that difficulty.
        if (Difficulty > 0)
        {
            lFirstReward = SystemSettings.GetFirstRewardByDificulty(Difficulty);
        }

        SGUtils.LoadIcon(RewardTarget, lFirstReward.type, lFirstReward.id, OnLoadedIcon);

        RewardCount.text = lFirstReward.value.ToString();
        // The reward count stays visible while ClearCount <= Difficulty and the Get mark replaces
        // it once ClearCount exceeds it. For example, at difficulty 1, one clear still shows the
        // count, and two clears show Get.
        this.RewardCount.gameObject.SetActive(ClearCount <= Difficulty);
        this.Get.SetActive(ClearCount > Difficulty);
        SGUtils.SetRaritySprite(lFirstReward.type, lFirstReward.id, this.Rare);

        SGUtils.LoadPriceSmallIcon(ButtonIcon, this.MyDungeonData.priceType, null, MyDungeonData.priceItemId);
        this.RedrawButton();	//ボタンデザインリライト

        // A custom base image hides the normal base; its load callback releases the pending count
        // added above for the same condition.
        if (!string.IsNullOrEmpty(MyDungeonData.baseImg))
        {
            this.NormalBase.SetActive(false);
            AttachBase.gameObject.SetActive(true);
            string strURL_BaseImage = URLs.GetDungeonUnitBaseImageTextureURL(MyDungeonData.baseImg);
            AttachBase.LoadImage(strURL_BaseImage, OnLoadedBaseImage);
        }
        else
        {
            this.NormalBase.SetActive(true);
            AttachBase.gameObject.SetActive(false);
        }

        this.InitializeTargetEnemies();

        int userRank = MyStatus.status.GetUserRankByExp();
        //デフォルト「推奨ランク ○○」
        //自分が推奨以上なら「推奨ランク ○○」の○○の部分を文字色水色
        //自分が推奨未満なら「推奨ランク ○○」の○○の部分を文字色赤色にしてください
        if (GuideOfUserRank!=null)
        {
            // A rank exactly equal to the recommended rank falls into the cyan branch.
            if (userRank < MyDungeonData.GuideOfUserRank )
            {
                this.GuideOfUserRank.text = "<color=#FFFFFF>推奨ランク </color><color=#FF0000>" + MyDungeonData.GuideOfUserRank.ToString() + "</color>";
            }
            else
            {
                this.GuideOfUserRank.text = "<color=#FFFFFF>推奨ランク </color><color=#00FFFF>" + MyDungeonData.GuideOfUserRank.ToString() + "</color>";
            }
        }
    }
    private void InitializeTargetEnemies()
    {
        // Existing boss icons are removed before new ones are spawned, so a recycled row never
        // accumulates icons from its previous dungeon.
        SGUtils.DestroyChildren(this.TargetEnemies);
        for (int i = 0; i < Enemies.Count; i++)
        {
            ShimobeUnitSimpleForDungeonUnit.Initialize(TargetEnemies.transform, Enemies[i].id, i, OnInitializedShimobeUnit);

        }
    }
    private void OnInitializedShimobeUnit()
    {
        DecWaitInitializeCount(1);
    }
    public List<DungeonData.ENEMY_DATA> GetEnemies()
    {
        return Enemies;
    }


    // 背景読み込み
    private void OnLoadedBaseImage(bool success, UnityEngine.Object obj)
    {
        DecWaitInitializeCount(1);
    }

    private void RedrawLeftTime()
    {
        if (this.IsExistLeftTime)
        {
            LeftTime.text = SGUtils.GetLeftTimeString(EndDate, true);
        }
    }

    // アイテム画像読み込み完了
    private void OnLoadedIcon(bool success, UnityEngine.Object obj)
    {
        // Tints the reward icon white after at least one clear and with the uncollected colour
        // otherwise; the pending count is released even when no Image component is found.
        Image lIconImg = (obj as GameObject).GetComponent<Image>();
        if (lIconImg != null)
        {
            if (ClearCount > 0)
            {
                lIconImg.color = Color.white;
            }
            else
            {
                lIconImg.color = SystemSettings.Parameters.DUNGEON_REWARDICON_UNGETCOLOR;
            }
        }
        DecWaitInitializeCount(1);
    }
    public void OnSelectDungeon()
    {
        // イベント終了後なら「終了しました」ダイアログを出して終了する
        if (this.IsExistLeftTime)
        {
            // EndDate is compared in epoch seconds, so the millisecond clock is divided by 1000
            // first.
            long iNow_epochsec = APIBase.GetEpochMills() / 1000;
            long iLeft_epochsec = this.EndDate - iNow_epochsec;
            // Once the end time has passed, only the ended dialog is shown and the dungeon is not
            // selected.
            if (iLeft_epochsec <= 0.0)
            {
                MessageReceiveDialog.Show(SystemSettings.Words.END_DUNGEON1, null);
                return;
            }
        }


        // The same dungeon is stored both as the current selection and as the one to return to,
        // before the supporter scene opens.
        MyStatus.status.DungeonManager.SetSelectedDungeonData(this.MyDungeonData);
        MyStatus.status.DungeonManager.SetSelectedDungeonDataForBack(this.MyDungeonData);
        SupporterScene.Show(false);
    }

    public void RedrawButton()
    {
        //リプレイ要求間隔のリミット値
        long iLeftTime = MyStatus.status.GetNextPlayedDungeonLeftTime(this.MyDungeonData.dungeonId);
        // The button counts as normal when the dungeon has no replay interval (nextTime 0) or the
        // remaining wait has run out.
        IsNormalButton = (MyDungeonData.nextTime == 0 || iLeftTime <= 0) ? true : false;

        this.Price.text = SGUtils.GetPriceString(this.MyDungeonData.priceType, this.MyDungeonData.price, this.MyDungeonData.priceItemId);

        bool enabledByTutorial = false;
        // In area 1, a dungeon without the star flag that has been cleared at least once shows the
        // ButtonDisabledByTutorial overlay.
        if(MyDungeonData.areaId == 1 && !MyDungeonData.star && MyStatus.status.GetClearCountByDungeonId(MyDungeonData.dungeonId) >0)
        {
            enabledByTutorial = true;
        }

        this.ButtonDisabledByTutorial.SetActive(enabledByTutorial);
        // The button is clickable only when no cooldown is running and that overlay is hidden.
        BaseButton.enabled = (IsNormalButton && !enabledByTutorial);
    }
    public int GetDuongeonId()
    {
        // Returns -1 while no dungeon has been bound yet.
        if( this.MyDungeonData != null)
        {
            return MyDungeonData.dungeonId;
        }
        return -1;
    }

    public void RedrawDunbeonRPUnit()
    {
        // Only EP-ranking events show a point text. For example, with clearPoint 100 and an active
        // booster of rate 2, it reads "EP:100" followed by a red " x 2"; other events get an empty
        // text.
        if( DungeonData.GetEventType(MyDungeonData.areaId) == DungeonData.EVENTTYPE_EPRANKING)
        {
            string iRP = "EP:" + this.MyDungeonData.reward.clearPoint.ToString();

            DungeonManager.CURRENT_RPBOOSTER lRP = MyStatus.status.DungeonManager.GetCurrentRPBoost();
            if ( lRP.LeftTime > 0)
            {
                iRP += "<color=#ff0000> x " + lRP.RPBooster.RATE + "</color>";
            }
            this.ClearPoint.text = iRP;
        }
        else
        {
            this.ClearPoint.text = string.Empty;
        }
    }
    public void RedrawAll()
    {
        RedrawButton();
        RedrawDunbeonRPUnit();
        RedrawLeftTime();
    }
}
