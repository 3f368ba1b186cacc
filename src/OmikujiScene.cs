/*
 * Drives the treasure chest screen. On entry it builds the per-chest UI state, then updates
 * countdowns and badges each frame, and it opens a chest when that chest's button is pressed.
 * Opening runs as a callback chain: GetTreasureBox checks rank and timer and saves, SaveComplete
 * draws one weighted reward per elapsed interval up to the chest's stock, OnAddedStatus restarts
 * the timer and saves again, and OnSavedUserData shows the rewards. currentTreasureType and
 * currentChest carry the pressed chest through these callbacks. The static arrays and rank let
 * other code read results through the static getters without a scene reference.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;

public class OmikujiScene : BaseScene
{

    /// <summary>
    /// Holds the entry most recently drawn by SaveComplete; each draw overwrites it.
    /// </summary>
    private OmikujiMaster.CHEST_CONTENS chestContents;

    /// <summary>
    /// Type of the chest last pressed, written by GetTreasureBox and SaveComplete and read through
    /// GetChestType.
    /// </summary>
    public static int chestType = 0;


    // animation data
    static int[] beforeExp;
    /// <summary>
    /// All of these are sized in PreInitialize to the chest count. beforestock is the badge count
    /// last shown, so Update skips unchanged badges. treasureUpdateSecond is the next once-a-second
    /// countdown refresh. treasureUpdateTime is when badge checks for that box begin.
    /// </summary>
    static int[] afterExp;
    static long[] beforeHealingTime;
    static int[] beforestock;
    static long[] treasureUpdateTime;
    static long[] treasureUpdateSecond;

    // start animation flg
    bool startAnimation = false;

    /// <summary>
    /// Captured once in PreInitialize and read through GetPlayerRank, so it keeps the rank the
    /// scene was entered with.
    /// </summary>
    static int playerRank = 0;

    /// <summary>
    /// One widget per chest, indexed like the chest master data and the saved boxes.
    /// </summary>
    [SerializeField]
    private Treasure[] Treasures;

    /// <summary>
    /// Loads the prefab from Resources by scene name, instantiates it and passes iIsDeleteAllScene
    /// straight to BaseShow.
    /// </summary>
    public static void Show(bool iIsDeleteAllScene = false)
    {

        const string TARGET_SCENE = "OmikujiScene";
        GameObject prefab;
        GameObject obj;
        OmikujiScene target;

        prefab = Resources.Load("Prefabs/UI/Scene/" + TARGET_SCENE) as GameObject;
        obj = Instantiate(prefab) as GameObject;
        target = obj.GetComponent<OmikujiScene>();
        target.BaseShow(TARGET_SCENE, iIsDeleteAllScene);
    }

    /// <summary>
    /// Runs before Initialize and resets all per-scene state, because the static arrays would
    /// otherwise keep values from an earlier visit.
    /// </summary>
    public override void PreInitialize()
    {
        startAnimation = false;
        // animation data
        beforeExp = new int[OmikujiMaster.ChestMaster.chestData.Length];
        afterExp = new int[OmikujiMaster.ChestMaster.chestData.Length];
        beforeHealingTime = new long[OmikujiMaster.ChestMaster.chestData.Length];
        beforestock = new int[OmikujiMaster.ChestMaster.chestData.Length];
        treasureUpdateTime = new long[OmikujiMaster.ChestMaster.chestData.Length];
        treasureUpdateSecond = new long[OmikujiMaster.ChestMaster.chestData.Length];
        playerRank = MyStatus.status.userRank;
        //各宝箱の現在時間をセットする

        for (int i = 0; i < UserFreeData.freeData.treasureBoxes.Count; i++)
        {
            if (UserFreeData.freeData.treasureBoxes.Count > i)
            {
                // The badge-check time starts at the box's saved healing time, and the countdown
                // tick starts at now, so the first Update after start refreshes the timer text at
                // once.
                treasureUpdateTime[i] = UserFreeData.freeData.treasureBoxes[i].healingTime;
                treasureUpdateSecond[i] = APIBase.GetEpochMills();
            }
        }

        TreasureManager.InitTreasureBox();
        TreasureManager.AddTreasureBox();

        //初期化
        SetTreasureLevel();
        SetTreasureLock();
        // Starts two image loads per chest, each of which holds initialization until it calls
        // back.
        InitTreasureImage();
        InitBadge();

        SetTreasureAnimation();
        // On the first visit only, the wait counter is raised before the save, so initialization
        // holds until OnSavedVisitedOmikuji lowers it, whether or not the save succeeded.
        if (!UserFreeData.freeData.visitedOmikuji)
        {
            IncWaitInitializeCount();
            UserFreeData.freeData.visitedOmikuji = true;
            MainScene.Instance.UpdateUI();
            MyStatus.status.UpdateFreeData();
            APIUserSave.Exec("OmikujiScene.Initialize", null, OnSavedVisitedOmikuji);
        }
    }

    public override void Initialize()
    {
        // Update does nothing until this flag is set, so countdowns and badges are not driven
        // during initialization.
        startAnimation = true;
    }
    private void OnSavedVisitedOmikuji(bool iSuccess)
    {
        DecWaitInitializeCount();
    }

    void Update()
    {
        if (startAnimation && UserFreeData.freeData != null)
        {
            for (int i = 0; i < UserFreeData.freeData.treasureBoxes.Count; i++)
            {
                // The tick advances by exactly 1000 ms rather than jumping to now. After a stall
                // it therefore fires on successive frames until it catches up.
                if (treasureUpdateSecond[i] < APIBase.GetEpochMills())
                {
                    SetTreasureTime();
                    treasureUpdateSecond[i] = treasureUpdateSecond[i] + 1000;
                }
            }
            // The triggers are set again every frame, so a chest starts moving as soon as its
            // stock becomes positive.
            SetTreasureAnimation();
            for (int i = 0; i < UserFreeData.freeData.treasureBoxes.Count; i++)
            {
                // Once a box's check time has passed, its badge is redrawn only when its stock
                // differs from the count last shown.
                if (treasureUpdateTime[i] < APIBase.GetEpochMills())
                {
                    if (beforestock[i] != Treasures[i].GetTreasureBadge(i))
                    {
                        beforestock[i] = Treasures[i].GetTreasureBadge(i);
                        Treasures[i].treasureBadge.ShowBadge(Treasures[i].GetTreasureBadge(i));
                    }
                }
            }
        }
    }

    private OmikujiMaster.CHEST_DATA currentChest;
    private int currentTreasureType;

    /// <summary>
    /// Each button handler passes a fixed chest type (coin 0, exp 1, gem 2, ticket 3) together with
    /// that type's chest data.
    /// </summary>
    public void OnPressTreasureGem()
    {
        GetTreasureBox(OmikujiMaster.GetChestData(2), 2);
    }

    public void OnPressTreasureCoin()
    {
        GetTreasureBox(OmikujiMaster.GetChestData(0), 0);
    }

    public void OnPressTreasureTicket()
    {
        GetTreasureBox(OmikujiMaster.GetChestData(3), 3);
    }

    public void OnPressTreasureExp()
    {
        GetTreasureBox(OmikujiMaster.GetChestData(1), 1);
    }

    /// <summary>
    /// Records the pressed chest for the callbacks, then picks one of three cases on an unlocked
    /// chest by comparing the box's healingTime with now.
    /// </summary>
    private void GetTreasureBox(OmikujiMaster.CHEST_DATA chestData, int iType)
    {
        currentTreasureType = iType;
        currentChest = chestData;
        chestType = iType;
        int treasure = GetTreasureNumber(iType);
        if (MyStatus.status.userRank >= chestData.lockLevel)
        {
            if (UserFreeData.freeData.treasureBoxes[treasure].healingTime <= APIBase.GetEpochMills())
            {
                // A ready box is opened only after the save succeeds, and SaveComplete runs the
                // opening. The Disabler stays up until that callback.
                if (UserFreeData.freeData.treasureBoxes[treasure].healingTime != 0)
                {

                    Disabler.Instance.Show();
                    APIUserSave.Exec("OmikujiScene.GetTreasureBox", null, SaveComplete);
                    NetLog.Log.d("AfterSaveComplete");
                }
                else
                {

                    // A healingTime of 0 marks a box whose timer was never started. This press
                    // only starts it one step ahead, gives nothing and does not save.
                    UserFreeData.freeData.treasureBoxes[treasure].healingTime = APIBase.GetEpochMills() + chestData.time * SystemSettings.Parameters.TREASURE_INTERVAL;

                }
            }else
            {
                // When the box is not ready yet, the current exp is kept for the exp dialog.
                beforeExp[iType] = UserFreeData.freeData.treasureBoxes[treasure].exp;
                OmikujiExpDialog.Show();
            }
        }
        else
        {
            // Locked when rank is below lockLevel, the same test SetTreasureLock uses for the lock
            // overlay.
            MessageReceiveDialog.Show(SystemSettings.Words.RANK + chestData.lockLevel + SystemSettings.Words.TREASURE_LOCK, null);
        }
    }

    /// <summary>
    /// Weighted draw. value is uniform in 1..sum, and each weight is subtracted until one covers
    /// the remainder. For weights {5,3,2} and value 7: 5 &lt; 7 so value becomes 2, then 3 &gt;= 2
    /// picks index 1.
    /// </summary>
    private int TreasureLottery(int[] weightTable)
    {
        //重みテーブルを合計して抽選値をランダムで決める
        int sum = weightTable.Sum();
        int value = UnityEngine.Random.Range(1, sum + 1);

        //抽選インデックスを-1で初期化
        int lotteryIndex = -1;
        for (int i = 0; i < weightTable.Length; i++)
        {
            //重みテーブルが決めた抽選値以上なら終了
            if (weightTable[i] >= value)
            {
                lotteryIndex = i;
                break;
            }

            //決めた抽選値から重みテーブルの現在値を引き、
            //文字通り重みテーブルに沿って残りの抽選値を調整
            value -= weightTable[i];
        }

        // Stays -1 when no weight covers the value, as with an empty table.
        return lotteryIndex;
    }

    /// <summary>
    /// Builds the weight table from the valueRange of each content entry at the chest's current
    /// level, in entry order, so the indices line up with chestContents[level]. Null chest data
    /// gives null.
    /// </summary>
    private int[] GetValueRange(OmikujiMaster.CHEST_DATA chestData)
    {
         //プレイヤーの宝箱レベルを取得
        if (chestData != null)
        {
            //レベルに応じた重みテーブルを取得
            List<int> valueRange = new List<int>();
            // The level arrives as text and is parsed into an index into chestContents.
            var level = int.Parse(Treasures[chestData.type].GetTreasureLevel(chestData.type));
            for (int i = 0; i < chestData.chestContents[level].Count; i++)
            {
                valueRange.Add(chestData.chestContents[level][i].valueRange);
            }

            //重みテーブルをインデックスのリストに変換（要するに配列）
            int[] weightTable = valueRange.ToArray();
            return weightTable;
        }

        return null;
    }

    private void AddStatus(Reward reword, MyStatus.OnSavedAddItem iOnSavedAddItem)
    {
        MyStatus.status.AddItem(reword, true, iOnSavedAddItem);
    }

    public static int GetChestType()
    {
        return chestType;
    }

    List<Reward> rewards;

    /// <summary>
    /// The Disabler raised in GetTreasureBox is hidden first. On success the rank and timer cases
    /// are checked again after the save.
    /// </summary>
    void SaveComplete(bool iSuccess)
    {
        Disabler.Instance.Hide();
        if (iSuccess)
        {
            int chestType = currentTreasureType;
            OmikujiMaster.CHEST_DATA chestData = currentChest;
            OmikujiScene.chestType = chestType;
            int index = 0;
            rewards = new List<Reward>();
            int i = GetTreasureNumber(chestType);
            if (MyStatus.status.userRank >= chestData.lockLevel)
            {
                if (UserFreeData.freeData.treasureBoxes[i].healingTime <= APIBase.GetEpochMills())
                {
                    if (UserFreeData.freeData.treasureBoxes[i].healingTime != 0)
                    {

                        beforeExp[chestType] = UserFreeData.freeData.treasureBoxes[i].exp;
                        beforeHealingTime[chestType] = UserFreeData.freeData.treasureBoxes[i].healingTime;
                        // Opens one chest per elapsed step, capped at stock. With healingTime two
                        // steps behind now and stock of at least 3, it opens at now-2s, now-s and
                        // now (<= counts), then stops at now+s, giving three rewards.
                        while (UserFreeData.freeData.treasureBoxes[i].healingTime <= APIBase.GetEpochMills() && index < chestData.stock)
                        {
                            int[] WeightTable = GetValueRange(chestData);
                            int level = int.Parse(Treasures[chestData.type].GetTreasureLevel(chestData.type));
                            chestContents = chestData.chestContents[level][TreasureLottery(WeightTable)];

                            // Exp grows by one per opening until it reaches the last value of that
                            // type's expArray.
                            if (UserFreeData.freeData.treasureBoxes[i].exp < OmikujiMaster.ChestMaster.levelMaster[chestType].expArray[(OmikujiMaster.ChestMaster.levelMaster[chestType].expArray.Length) - 1])
                            {
                                UserFreeData.freeData.treasureBoxes[i].exp++;

                            }

                            // Each opening consumes exactly one step of time*TREASURE_INTERVAL.
                            UserFreeData.freeData.treasureBoxes[i].healingTime += chestData.time * SystemSettings.Parameters.TREASURE_INTERVAL;
                            index++;

                            // A copy: GotItemDialog sums equal rewards into the first one.
                            rewards.Add(new Reward(chestContents.reward.type, chestContents.reward.id, chestContents.reward.value));
                            Disabler.Instance.Show(false, true);
                        
                        }
                        // One save chain for all the stock opened, so OnAddedStatus runs once.
                        MyStatus.status.AddItem(rewards, true, OnAddedStatus);


                    }
                    else
                    {
                        UserFreeData.freeData.treasureBoxes[chestType].healingTime = APIBase.GetEpochMills() + chestData.time * SystemSettings.Parameters.TREASURE_INTERVAL;

                    }
                }else
                {
                    beforeExp[chestType] = UserFreeData.freeData.treasureBoxes[i].exp;

                    OmikujiExpDialog.Show();

                }
            }
            else
            {
                MessageReceiveDialog.Show(SystemSettings.Words.RANK + chestData.lockLevel + SystemSettings.Words.TREASURE_LOCK, null);
            }
        }
    }

    /// <summary>
    /// Runs after the rewards are added. It restarts the timer, records the exp gain and level, and
    /// starts the second save.
    /// </summary>
    private void OnAddedStatus()
    {
        int chestType = currentTreasureType;
        OmikujiMaster.CHEST_DATA chestData = currentChest;
        // The next opening is a full step from now, however many steps had built up behind the
        // loop's cap.
        UserFreeData.freeData.treasureBoxes[chestType].healingTime = APIBase.GetEpochMills() + chestData.time * SystemSettings.Parameters.TREASURE_INTERVAL;

        MyStatus.status.UpdateFreeData();

        // afterExp, together with beforeExp saved in SaveComplete, gives the exp gained by this
        // opening.
        afterExp[chestType] = UserFreeData.freeData.treasureBoxes[chestType].exp;
        SetAfterTreasureLevel(chestType);
        APIUserSave.Exec("OmikujiScene.GetTreasureBox", null, OnSavedUserData);
        MainScene.Instance.UpdateUI();
        // Redraws every badge and resyncs beforestock. The next line then delays badge checks for
        // this chest by its time in minutes; time 30 gives 1,800,000 ms.
        InitBadge();
        //unix時間で宝箱ごとの指定分後の時間を取得
        treasureUpdateTime[chestType] = OmikujiMaster.ChestMaster.chestData[chestType].time * 60 * 1000 + APIBase.GetEpochMills();
    }

    /// <summary>
    /// Shows the collected rewards whether or not the save succeeded, and passes the exp dialog as
    /// the follow-up.
    /// </summary>
    void OnSavedUserData(bool iSuccess)
    {
        Disabler.Instance.Hide();
        GotItemDialog.Show(rewards, OmikujiExpDialog.Show);
    }

    /// <summary>
    /// Rewrites a timer label only when its text is null or differs from the manager's healing-time
    /// text.
    /// </summary>
    void SetTreasureTime()
    {
        for (int i = 0; i < UserFreeData.freeData.treasureBoxes.Count; i++)
        {
            if (Treasures[i].TreasureTime.text != TreasureManager.GetTreasureHealingTime(i) || Treasures[i].TreasureTime.text == null)
            {
                Treasures[i].TreasureTime.text = Treasures[i].SetTreasureTime(i);
            }
        }
    }

    //レベルを書き込む
    void SetTreasureLevel()
    {
        // Sets each box's label to the short level word followed by the level text.
        for (int i = 0; i < UserFreeData.freeData.treasureBoxes.Count; i++)
        {
            Treasures[i].TreasureLevel.text = SystemSettings.Words.SHORT_LEVEL + Treasures[i].GetTreasureLevel(i);
        }

    }

    /// <summary>
    /// The label changes only when the level went up, so equal or lower levels keep the text set at
    /// entry.
    /// </summary>
    void SetAfterTreasureLevel(int iType)
    {
        if (Treasures[iType].GetBeforeTreasureLevel(iType) < Treasures[iType].GetAfterTreasureLevel(iType))
        {
            Treasures[iType].TreasureLevel.text = SystemSettings.Words.SHORT_LEVEL + Treasures[iType].GetAfterTreasureLevel(iType).ToString();
        }

    }

    void InitTreasureImage()
    {
        // Two waits per chest are raised up front, before any load can call back and lower the
        // counter.
        IncWaitInitializeCount(OmikujiMaster.ChestMaster.chestData.Length * 2);
        for (int i = 1; i < OmikujiMaster.ChestMaster.chestData.Length + 1; i++)
        {
            // Texture names are 1-based, so chest i is drawn from asset i+1.
            Treasures[i - 1].TreasureBox.LoadImage(URLs.GetTreasureTextureURL(i.ToString()), OnLoaded);
            Treasures[i - 1].TreasureIcon.LoadImage(URLs.GetTreasureTextureIconURL(i.ToString()), OnLoaded);
        }
    }

    /// <summary>
    /// Lowers the counter even when a load fails, so a missing image never blocks initialization.
    /// </summary>
    void OnLoaded(bool success, UnityEngine.Object obj)
    {
        DecWaitInitializeCount();
    }

    public static int GetBeforeExp(int iType)
    {

        return OmikujiScene.beforeExp[iType];
    }

    public static int GetAfterExp(int iType)
    {
        return OmikujiScene.afterExp[iType];
    }

    /// <summary>
    /// Read-and-clear: the stored time is returned once and reset to 0, so a second call returns 0.
    /// </summary>
    public static long GetBeforeHealingTime(int iType)
    {
        long Type = OmikujiScene.beforeHealingTime[iType];
        OmikujiScene.beforeHealingTime[iType] = 0;
        return Type;
    }

    /// <summary>
    /// Moving when the manager reports stock above zero, still otherwise.
    /// </summary>
    void SetTreasureAnimation()
    {
        for (int i = 0; i < OmikujiMaster.ChestMaster.chestData.Length; i++)
        {
            if (TreasureManager.GetTreasureStockCount(i) > 0)
            {
                Treasures[i].TreasureBox.GetComponent<Animator>().SetTrigger("TreasureMove");
            }
            else
            {
                Treasures[i].TreasureBox.GetComponent<Animator>().SetTrigger("TreasureStop");
            }
        }
    }

    void SetTreasureLock()
    {
        for (int i = 0; i < OmikujiMaster.ChestMaster.chestData.Length; i++)
        {
            // Shows the overlay and its text only while the chest's lockLevel is above the
            // player's current rank.
            if (OmikujiMaster.ChestMaster.chestData[i].lockLevel > MyStatus.status.userRank)
            {
                Treasures[i].TreasureLock.SetActive(true);
                Treasures[i].LockText.text = Treasures[i].GetTreasureLockText(i);
            }
            else
            {
                Treasures[i].TreasureLock.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Shows every badge and stores the shown count, which Update later compares against.
    /// </summary>
    void InitBadge()
    {
        for (int i = 0; i < OmikujiMaster.ChestMaster.chestData.Length; i++)
        {
            Treasures[i].treasureBadge.ShowBadge(Treasures[i].GetTreasureBadge(i));
            beforestock[i] = Treasures[i].GetTreasureBadge(i);
        }
    }

    public void OnPressHelp()
    {
        PickupDialog.ShowImages(new string[] { URLs.GetTreasureHelpTextureURL() }, null, "HELP");
    }

    public static int GetPlayerRank()
    {
        return playerRank;
    }

    /// <summary>
    /// Returns the index of the last saved box whose type matches; when none matches it returns 0.
    /// </summary>
    int GetTreasureNumber(int iType)
    {
        int treasure = 0;

        for (int i = 0; i < UserFreeData.freeData.treasureBoxes.Count; i++)
        {
            if (UserFreeData.freeData.treasureBoxes[i].type == iType)
            {
                treasure = i;
            }
        }

        return treasure;
    }
}
