/*
 * Runs the wave and turn flow of a battle. InitializeGame loads the waves and parks Turn at
 * wait-start. StartNewWave plays the intro, and OnShownWaveAnimation drops the wave's enemies onto
 * board cells. StartWaitFallCount counts the drops still pending; at zero, the intro hides, one
 * enemy info balloon may show, and start-of-wave features run before StartMyTurn. Turn is the
 * shared state that StartMyTurn and StartEnemyTurn test and set. Killing every enemy sends
 * CheckKilledAll into StartNextWave, sometimes after a damage-ranking dialog; passing the last
 * wave clears the game.
 */
using System.Collections.Generic;
using UnityEngine;

public class WaveManager : MonoBehaviour
{
    /// <summary>
    /// Values of Turn. While Turn is TURN_WAITSTART, StartMyTurn and StartEnemyTurn both return at
    /// once. TURN_INITIALIZE is set between waves, and StartMyTurn accepts it because it is not
    /// TURN_ME.
    /// </summary>
    public const int TURN_WAITSTART = -2;
    public const int TURN_INITIALIZE = -1;
    public const int TURN_ME = 0;
    public const int TURN_ENEMY = 2;
    /// <summary>
    /// Counts the current wave's entries that have not yet finished being placed. Each entry lowers
    /// it once, either straight away or when its fall animation ends; CheckStartWaitFallCount moves
    /// on only once it reaches zero.
    /// </summary>
    private int StartWaitFallCount;
    private Wave MyWave;
    /// <summary>
    /// Step of the start-of-wave feature chain: 0 runs waveskillplus, 1 runs wavecollectfever, and
    /// any higher value ends the chain.
    /// </summary>
    private int StartWaveFeatureIndex;
    /// <summary>
    /// Step of the turn-start chain; only step 0, the skill random drop buff, does any work.
    /// </summary>
    private int StartTurnSpIndex;
    /// <summary>
    /// Set from outside through SetIsChangedToAngry and cleared by StartMyTurn when it plays the
    /// Angry scenario.
    /// </summary>
    private bool IsChangedToAngry;
    /// <summary>
    /// True from StartNextWave until OnHiddenWaveAnimation. While it is set, further StartNextWave
    /// and StartEnemyTurn calls do nothing, so one kill-all advances only one wave.
    /// </summary>
    private bool IsChangingNewWave;

    /// <summary>
    /// Set in Awake; WaveDamageData reads the current wave index through this.
    /// </summary>
    public static WaveManager Instance
    {
        get;
        private set;
    }

    public int DungeonId
    {
        get;
        private set;
    }

    public int CurrentWaveIndex
    {
        get;
        private set;
    }

    public int CurrentTurnIndex
    {
        get;
        private set;
    }

    public int Day
    {
        get;
        private set;
    }

    public int Turn
    {
        get;
        private set;
    }

    public int TurnCount
    {
        get;
        private set;
    }

    public int WaveTurnCount
    {
        get;
        private set;
    }

    /// <summary>
    /// Cursor over ShimobeManager indices. StartMyTurn resets it to the first one and
    /// IncDamageErrorIndex moves it on.
    /// </summary>
    public int DamageErrorIndex
    {
        get;
        private set;
    }

    public bool IsFirstWave
    {
        get;
        private set;
    }

    private void Awake()
    {
        NetLog.Log.d(new object[]
        {
                "WaveManager.Awake"
        });
        // MyWave is created here so that InitializeGame, called later, can fill it.
        WaveManager.Instance = this;
        IsChangedToAngry = false;
        IsChangingNewWave = false;
        MyWave = new Wave();
    }

    private void Start()
    {
        NetLog.Log.d(new object[]
        {
                "WaveManager.Start"
        });
        // Registered in Start, which Unity runs after the Awake calls, so
        // ColorBlockManager.Instance is set by then. From now on, blocks finishing their fall end
        // or repeat the player's turn.
        ColorBlockManager.Instance.OnFellAllDelegate = new ColorBlockManager.OnFellAll(OnFellAllBlocks);
    }

    public void InitializeGame(int iDungeonID, List<Wave.WaveData> iWaveDataList, int iCurrentWaveIndex, int iTurnCount, int iTurn, int iWaveTurnCount, int iDay)
    {
        NetLog.Log.d(new object[]
        {
                "WaveManager.InitializeGame",
                iDungeonID,
                iWaveDataList,
                iCurrentWaveIndex,
                iTurnCount,
                iTurn
        });
        // A negative saved index is clamped so that wave 1 is used.
        if (iCurrentWaveIndex < 0)
        {
            iCurrentWaveIndex = 0;
        }
        DungeonId = iDungeonID;
        CurrentWaveIndex = iCurrentWaveIndex;
        // Parks Turn so that no turn can begin until StartNewWave moves it to TURN_INITIALIZE.
        SetTurn(WaveManager.TURN_WAITSTART, "InitializeGame");
        TurnCount = iTurnCount;
        WaveTurnCount = iWaveTurnCount;
        IsFirstWave = true;
        IsChangedToAngry = false;
        Day = iDay;
        MyWave.InitializeWave(iDungeonID, iWaveDataList);
        // The index is zero-based and the footer shows one-based, so index 2 displays as wave 3 of
        // the viewable count.
        int waveNum = this.CurrentWaveIndex + 1;
        int wave = DungeonData.GetViewWaveCountByDungeonData(MyWave.WaveDungeonData, this.GetIsBoss());
        GameFooter.Instance.SetWaveNumber(waveNum, wave, this.GetIsBoss());
    }

    public void FinalizeManager()
    {
    }

    public void StartGame()
    {
        NetLog.Log.d(new object[]
        {
                "WaveManager.StartGame"
        });
    }

    public void StartNewWave()
    {
        NetLog.Log.d(new object[]
        {
                "WaveManager.StartNewWave...IsFever:",
                FeverManager.Instance.IsFeverTime,UFOAndIxsavel.Instance.IsWaveStartAnimation
        });
        // While a wave-start animation is still playing, the whole wave start is skipped, but the
        // battle music is still requested.
        if (!UFOAndIxsavel.Instance.IsWaveStartAnimation)
        {
            GameManager.Instance.StartNewWave();
            int waveNum = this.CurrentWaveIndex + 1;
            int viewWaveCount = DungeonData.GetViewWaveCountByDungeonData(this.MyWave.WaveDungeonData, false);
            NetLog.Log.d(new object[]
            {
                    "WaveManager.StartNewWave",
                    waveNum,
                    "/",
                    viewWaveCount
            });
            if (this.GetIsBoss())
            {
                NetLog.Log.d(new object[]
                {
                        "WaveManager.StartNewWave Boss IsWarning:",
                        this.MyWave.WaveDataList[this.CurrentWaveIndex].IsWarning
                });
                // A warning boss wave uses the boss intro, which gets no wave counts, and the
                // jingle; the game-start voice plays only when it is the first wave. A boss wave
                // without the warning uses the normal intro.
                if (this.MyWave.WaveDataList[this.CurrentWaveIndex].IsWarning)
                {
                    UFOAndIxsavel.Instance.ShowAnimation("WaveBossShow", new UFOAndIxsavel.OnShownAnimation(this.OnShownWaveAnimation), 0, 0);
                    SoundManager.Instance.PlaySe("JINGLE02");
                    if (this.CurrentWaveIndex == 0)
                    {
                        SoundManager.Instance.PlayVoice("voice-gamestart", 1.2f);
                    }
                }
                else
                {
                    UFOAndIxsavel.Instance.ShowAnimation("WaveNormalShow", new UFOAndIxsavel.OnShownAnimation(this.OnShownWaveAnimation), waveNum, DungeonData.GetViewWaveCountByDungeonData(this.MyWave.WaveDungeonData, this.GetIsBoss()));
                }
            }
            else
            {
                UFOAndIxsavel.Instance.ShowAnimation("WaveNormalShow", new UFOAndIxsavel.OnShownAnimation(this.OnShownWaveAnimation), waveNum, DungeonData.GetViewWaveCountByDungeonData(this.MyWave.WaveDungeonData, this.GetIsBoss()));
                // On the first wave, a non-boss wave also plays the game-start voice.
                if (this.CurrentWaveIndex == 0)
                {
                    SoundManager.Instance.PlayVoice("voice-gamestart", 1.2f);
                }
            }
            GameFooter.Instance.SetWaveNumber(waveNum, viewWaveCount, this.GetIsBoss());
            // Moves Turn off TURN_WAITSTART. OnShownWaveAnimation then continues the flow once the
            // intro has shown.
            StartTurnInitialize();
        }
        GameManager.Instance.PlayBattleBGM();
    }

    public void SetIsChangedToAngry(bool iValue)
    {
        IsChangedToAngry = iValue;
    }

    public string GetWaveString()
    {
        // Builds the label followed by "current/max"; index 0 with a viewable count of 5 ends in
        // "1/5".
        return string.Concat(new object[]
        {
                "クエスト ",
                this.GetWaveNum(),
                "/",
                this.GetWaveMaxNum()
        });
    }

    public bool GetIsBoss()
    {
        // An index past the end of the list gives false instead of throwing.
        return this.MyWave.WaveDataList.Count > this.CurrentWaveIndex && this.MyWave.WaveDataList[this.CurrentWaveIndex].IsBoss;
    }

    public void InitializeByDungeonPlayData(DungeonPlayData.WAVE_DATA iWaveData)
    {
        NetLog.Log.d(new object[]
        {
                "WaveManager.InitializeByDungeonPlayData...TurnCount:",
                iWaveData.TurnCount,
                iWaveData.currentWaveIndex
        });
        // Restores counters from saved play data. Unlike InitializeGame, this neither clamps the
        // index nor goes through SetTurn.
        CurrentWaveIndex = iWaveData.currentWaveIndex;
        Turn = iWaveData.Turn;
        TurnCount = iWaveData.TurnCount;
        WaveTurnCount = iWaveData.WaveTurnCount;
    }

    public Wave.WaveData GetCurrentWave()
    {
        return this.MyWave.WaveDataList[this.CurrentWaveIndex];
    }

    public bool GetIsLastWave()
    {
        // With 3 waves, index 2 gives 3 >= 3, which is true.
        return this.CurrentWaveIndex + 1 >= this.MyWave.WaveDataList.Count;
    }

    public void StartNextWave()
    {
        NetLog.Log.d(new object[]
        {
                "WaveManager.StartNextWave",
                UFOAndIxsavel.Instance.IsWaveStartAnimation,
                CurrentWaveIndex,
                MyWave.WaveDataList.Count
        });
        // Both guards make repeated calls during a transition advance the index only once.
        if (!UFOAndIxsavel.Instance.IsWaveStartAnimation && !IsChangingNewWave)
        {
            CurrentWaveIndex++;
            IsChangingNewWave = true;
            ShimobeManager.Instance.HideAllTurnDamageAndHeal();
            // Past the last wave, the index is held at the last wave so that GetCurrentWave stays
            // valid, and the game is cleared only once. This path does not start a wave, so
            // OnHiddenWaveAnimation does not run to clear IsChangingNewWave.
            if (CurrentWaveIndex >= MyWave.WaveDataList.Count)
            {
                CurrentWaveIndex = MyWave.WaveDataList.Count - 1;
                if (!GameManager.Instance.GetIsGameClear())
                {
                    GameManager.Instance.GameClear();
                }
            }
            else
            {
                // The per-wave turn counter restarts here; ShowWaveDamage reads it.
                WaveTurnCount = 0;
                StartNewWave();
            }
        }
    }

    public DungeonData.DUNGEON_DATA GetWaveDungeonData()
    {
        return MyWave.WaveDungeonData;
    }

    private int GetWaveNum()
    {
        return CurrentWaveIndex + 1;
    }

    private int GetWaveMaxNum()
    {
        return DungeonData.GetViewWaveCountByDungeonData(this.MyWave.WaveDungeonData, this.GetIsBoss());
    }

    public void OnShownWaveAnimation()
    {
        NetLog.Log.d(new object[]
        {
                "WaveManager.OnShownWaveAnimation1"
        });
        Wave.WaveData currentWave = GetCurrentWave();
        // The counter starts at the full entry count. AddNewEnemy and the fall callbacks each take
        // off one per entry.
        this.StartWaitFallCount = currentWave.OneWaveDatas.Count;
        int count = this.StartWaitFallCount;
        List<LayerObject> selected = new List<LayerObject>();
        // Two passes share one selected list: boss entries are placed first, then the rest. Each
        // entry matches exactly one pass, and no two entries take the same random cell.
        for (int i = 0; i < count; i++)
        {
            AddNewEnemy(true, i, currentWave, selected);
        }
        for (int i = 0; i < count; i++)
        {
            AddNewEnemy(false, i, currentWave, selected);
        }
        // Covers the case where no entry started a fall, so no callback will ever lower the
        // counter to zero.
        CheckStartWaitFallCount();
    }

    private void AddNewEnemy(bool iIsBossTime, int i, Wave.WaveData OneWaveDatas, List<LayerObject> selected)
    {
        Wave.OneWaveData oneWaveData = OneWaveDatas.OneWaveDatas[i];
        bool isBoss = oneWaveData.GetIsBoss();
        // Entries that belong to the other pass leave the counter alone; they are counted in their
        // own pass.
        if (isBoss != iIsBossTime)
        {
            return;
        }
        if (oneWaveData.MyEnemyData.hp > 0)
        {
            LayerObject layerObject;
            // A posX of -1 asks for a random blank cell; any other value names a fixed cell.
            if (oneWaveData.MyEnemyData.posX == -1)
            {
                layerObject = LayerObjectManager.Instance.GetRandomBlankLayerObject(isBoss, true, true, selected);
            }
            else
            {
                layerObject = LayerObjectManager.Instance.GetLayerObject(oneWaveData.MyEnemyData.posX, oneWaveData.MyEnemyData.posY);
            }
            if (layerObject != null)
            {
                selected.Add(layerObject);
                int type = oneWaveData.Type;
                // Entries whose type is not 0 take a cell but never start a fall, so they take
                // themselves off StartWaitFallCount.
                if (type != 0)
                {
                    this.StartWaitFallCount--;
                }
                else
                {
                    // When the count for match type 2 has reached GameSettings.MAX_ENEMY_COUNT,
                    // the entry is dropped. Its cell has already been added to selected, so no
                    // later entry picks it.
                    if (LayerObjectManager.Instance.GetMatchTypeCount(2) >= GameSettings.MAX_ENEMY_COUNT)
                    {
                        this.StartWaitFallCount--;
                        return;
                    }
                    if (!isBoss)
                    {
                        layerObject.FreeLayerObject();
                    }
                    else
                    {
                        // A boss takes a 2x2 block from (IdX, IdY) to (IdX+1, IdY+1), and all four
                        // cells are freed before the boss is placed.
                        LayerObjectManager.Instance.GetLayerObject(layerObject.IdX, layerObject.IdY).FreeLayerObject();
                        LayerObjectManager.Instance.GetLayerObject(layerObject.IdX + 1, layerObject.IdY).FreeLayerObject();
                        LayerObjectManager.Instance.GetLayerObject(layerObject.IdX, layerObject.IdY + 1).FreeLayerObject();
                        LayerObjectManager.Instance.GetLayerObject(layerObject.IdX + 1, layerObject.IdY + 1).FreeLayerObject();
                    }
                    layerObject.ChangeLayerObjectToEnemy(oneWaveData.MyEnemyData);
                    // Falls are staggered by entry index: entry 3 starts 0.3 seconds after entry
                    // 0. The counter for this entry goes down only in OnCompleteFallAnimation.
                    layerObject.StartFall((float)i * 0.1f, new LayerObject.OnFinishStartFallAnimation(this.OnCompleteFallAnimation));
                    return;
                }
            }
            else
            {
                this.StartWaitFallCount--;
            }
            return;
        }
        // Entries with no HP are counted as done without being placed.
        this.StartWaitFallCount--;
    }

    public void OnCompleteFallAnimation()
    {
        StartWaitFallCount--;
        CheckStartWaitFallCount();
    }

    private void CheckStartWaitFallCount()
    {
        // The test is <= 0 rather than == 0. Warning waves skip the hide animation and call
        // OnHiddenWaveAnimation directly; the others play the hide animation with it as the
        // callback.
        if (StartWaitFallCount <= 0)
        {
            if (MyWave.WaveDataList[CurrentWaveIndex].IsWarning)
            {
                OnHiddenWaveAnimation();
            }
            else if (GetIsBoss())
            {
                if (MyWave.WaveDataList[CurrentWaveIndex].IsWarning)
                {
                }
                else
                {
                    UFOAndIxsavel.Instance.ShowAnimation("WaveNormalHide", new UFOAndIxsavel.OnShownAnimation(OnHiddenWaveAnimation), 0, 0);
                }
            }
            else
            {
                UFOAndIxsavel.Instance.ShowAnimation("WaveNormalHide", new UFOAndIxsavel.OnShownAnimation(OnHiddenWaveAnimation), 0, 0);
            }
            // Runs whether or not the hide animation is still playing.
            GameManager.Instance.CheckKilledAllAndContinueGame(null);
        }
    }

    public void OnHiddenWaveAnimation()
    {
        NetLog.Log.d(new object[]
        {
                "WaveManager.OnHiddenWaveAnimation"
        });
        CheckAndShowEnemyInfo(true);
        // Clearing this lets StartNextWave and StartEnemyTurn work again for the new wave.
        IsChangingNewWave = false;
    }

    public void CheckAndShowEnemyInfo(bool iIsWaveTop)
    {
        NetLog.Log.d(new object[]
        {
                "WaveManager.CheckAndShowEnemyInfo"
        });
        Wave.WaveData currentWave = GetCurrentWave();
        // Shows at most one balloon per call. It picks the first enemy entry whose first wave
        // description is non-empty and whose tracked id has been shown neither in the saved status
        // nor in this play's data. It returns right after showing it, so the code below runs only
        // when nothing was shown.
        for (int i = 0; i < currentWave.OneWaveDatas.Count; i++)
        {
            if (currentWave.OneWaveDatas[i].Type == Wave.TYPE_ENEMY)
            {
                Wave.WAVE_ENEMY_DATA myEnemyData = currentWave.OneWaveDatas[i].MyEnemyData;
                EnemyData.ENEMY_DATA enmyDataByEnemyId = EnemyData.GetEnmyDataByEnemyId(myEnemyData.enemyId);
                if (enmyDataByEnemyId.enemyWaveData[0].description != null && enmyDataByEnemyId.enemyWaveData[0].description != string.Empty)
                {
                    // A description that starts with "#" carries the id to track in its remainder.
                    // For example, "#1203" marks id 1203 instead of the enemy's own id, so enemies
                    // that point to the same id share one shown flag.
                    int shownEnemyId = (!(enmyDataByEnemyId.enemyWaveData[0].description.Substring(0, 1) != "#")) ? int.Parse(enmyDataByEnemyId.enemyWaveData[0].description.Substring(1)) : myEnemyData.enemyId;
                    if (!MyStatus.status.GetIsShownByEnemyId(shownEnemyId) && !DungeonPlayDataManager.GetIsShownByEnemyId(shownEnemyId))
                    {
                        EnemyInfoBalloon.Instance.ShowBalloon(myEnemyData, 0, true, iIsWaveTop);
                        DungeonPlayDataManager.AddShownEnemyId(shownEnemyId);
                        return;
                    }
                }
            }
        }
        NetLog.Log.d(new object[]
        {
                "WaveManager.CheckAndShowEnemyInfo End",iIsWaveTop
        });
        // At the top of a wave, the feature chain restarts from step 0 and ends in StartMyTurn;
        // otherwise only the header is shown again.
        if (iIsWaveTop)
        {
            this.StartWaveFeatureIndex = 0;
            DoStartWaveFeatures();
        }
        else
        {
            GameManager.Instance.SetHeaderVisible(true);
        }
    }

    public void StartTurnInitialize()
    {
        SetTurn(WaveManager.TURN_INITIALIZE, "StartTurnInitialize");
    }

    public int IncDamageErrorIndex()
    {
        DamageErrorIndex = ShimobeManager.Instance.GetNextFindShimobeIndex(DamageErrorIndex);
        return DamageErrorIndex;
    }

    public void StartMyTurn()
    {
        // Calls made before StartNewWave are ignored silently.
        if (Turn == WaveManager.TURN_WAITSTART)
        {
            return;
        }
        DamageErrorIndex = ShimobeManager.Instance.GetFirstFindShimobeIndex();
        GameManager.Instance.CheckGameOverForContinue();
        ColorBlockManager.Instance.ForceUnselectedAll();
        // Normally only a turn other than TURN_ME may start the player's turn. During fever,
        // StartMyTurn may follow a player turn directly.
        if (Turn != TURN_ME || FeverManager.Instance.IsFeverTime)
        {
            GameManager.Instance.SetHeaderVisible(true);
            // TurnCount is increased at the end of this method, so it is 0 only during the very
            // first turn of the game.
            if (TurnCount == 0)
            {
                Scenario.Instance.PlayScenario("GameMyTurn", null);
            }
            if (LayerObjectManager.Instance.GetIsExistBarriers())
            {
                Scenario.Instance.PlayScenario("Barrier", null);
            }
            if (LayerObjectManager.Instance.GetIsExistInvalidSickShields())
            {
                Scenario.Instance.PlayScenario("InvalidSickShield", null);
            }
            DungeonPlayDataManager.SaveDungeonPlayData();
            // Checked after the turn is set. Moving to a wave here sets the turn to initialize,
            // and it stays there.
            SetTurn(WaveManager.TURN_ME, "StartMyTurn");
            bool isKilledAll = CheckKilledAll();
            MyTurnController.Instance.DecDisturb();
            ShimobeManager.Instance.StartMyTurn();
            ColorBlockManager.Instance.StartMyTurn();
            GameManager.Instance.CheckAndShowSubScenarioBlock();
            IsFirstWave = false;
            LayerObjectManager.Instance.CheckAngryAll();
            // When enemies with active turns exist, the enemy turn starts immediately. This does
            // not happen during fever, or once the game is cleared or over.
            int activeTurnEnemyCount = LayerObjectManager.Instance.GetActiveTurnEnemyCount();
            if (activeTurnEnemyCount > 0 && !GameManager.Instance.GetIsGameClear() && !GameManager.Instance.GetIsGameOver() && !FeverManager.Instance.IsFeverTime)
            {
                StartEnemyTurn(false);
            }
            // The Angry scenario is held back if this turn has just finished the wave.
            if (!isKilledAll && IsChangedToAngry)
            {
                IsChangedToAngry = false;
                Scenario.Instance.PlayScenario("Angry", null);
            }
            if (LayerObjectManager.Instance.GetIsExistWeakPointEnemy())
            {
                Scenario.Instance.PlayScenario("WeakPoint", null);
            }
            BuffIcons.Instance.DecBuff(BuffIcons.TYPE_FIXCOLOR, true);
            StartTurnSpIndex = 0;
            DoStartTurnSp();
            // Increased last, so the checks above see the count from before this turn.
            TurnCount++;
            WaveTurnCount++;
            return;
        }
        NetLog.Log.e(new object[]
        {
                "WaveManager.StartMyTurn Error!!"
        });
    }

    public void StartEnemyTurn(bool iIsStepTurn)
    {
        if (Turn == WaveManager.TURN_WAITSTART)
        {
            return;
        }
        // Starting an enemy turn while one is already running only logs an error.
        if (Turn != WaveManager.TURN_ENEMY)
        {
            // If every enemy is dead, CheckKilledAll has already moved on to the next wave, so no
            // enemy turn is started.
            if (CheckKilledAll())
            {
                return;
            }
            if (IsChangingNewWave)
            {
                return;
            }
            SetTurn(WaveManager.TURN_ENEMY, "StartEnemyTurn");
            // The step flag is passed through unchanged: EndMyTurn passes true, and the immediate
            // start from StartMyTurn passes false.
            EnemyTurnController.Instance.StartEnemyTurn(iIsStepTurn);
            NetLog.Log.d(new object[]
            {
                    "WaveManager.StartEnemyTurn OK"
            });
            return;
        }
        else
        {
            NetLog.Log.e(new object[]
            {
                    "WaveManager.StartEnemyTurn Error!!"
            });
        }
    }

    public void EndMyTurn()
    {
        StartEnemyTurn(true);
        ShimobeManager.Instance.HideAllTurnDamageAndHeal();
    }

    public void EndEnemyTurn()
    {
        StartMyTurn();
        ShimobeManager.Instance.HideAllTurnDamageAndHeal();
    }

    public bool CheckKilledAll()
    {
        // This runs only when every enemy is dead and the player is still alive. It sets
        // TURN_INITIALIZE and returns true, so the callers stop their turn logic.
        if (GameManager.Instance.IsKelledEnemyAll && MyHP.Instance.IsAlive())
        {
            SetTurn(WaveManager.TURN_INITIALIZE, "KilledAll");
            GameManager.Instance.SetHeaderVisible(false);
            // In damage-ranking areas, the next wave starts only when the result dialog closes.
            // Elsewhere it starts at once. GameManager.StartNewWave runs in both cases, so in
            // ranking areas it runs before the dialog closes.
            if (MyStatus.status.DungeonManager.GetIsDamageRankingAreaBySelectedDungeon())
            {
                ShowWaveDamage();
            }
            else
            {
                StartNextWave();
                ColorBlockManager.Instance.ForceEndDeleteSequence(false);
            }
            GameManager.Instance.StartNewWave();
            return true;
        }
        return false;
    }

    public void ShowWaveDamage()
    {
        // WaveTurnCount counts the StartMyTurn calls completed in this wave. After 4 of them, 3 is
        // stored, and GetTurnBonusScore uses it as a zero-based index into that wave's turn-point
        // list, giving the 4th value.
        GameManager.Instance.MyWaveDamageData.SetTurn(WaveTurnCount - 1);
        DamageRankingWaveResult.Instance.ShowDialog(new DamageRankingWaveResult.OnClosedDamageRankingWaveResult(OnClosedDamageRankingWaveResult));
    }

    private void OnClosedDamageRankingWaveResult()
    {
        StartNextWave();
        ColorBlockManager.Instance.ForceEndDeleteSequence(false);
    }

    public List<Wave.WaveData> GetWaveDataList()
    {
        return MyWave.WaveDataList;
    }

    private void OnFellAllBlocks()
    {
        // Falling blocks count only during the player's turn. Outside fever they end the turn;
        // during fever they start another player turn.
        if (Turn == TURN_ME)
        {
            if (!FeverManager.Instance.IsFeverTime)
            {
                EndMyTurn();
            }
            else
            {
                StartMyTurn();
            }
        }
    }

    public void AddEnemysFromDungeon(List<Wave.WAVE_ENEMY_DATA> iWaveEnemyDatas)
    {
        for (int i = 0; i < iWaveEnemyDatas.Count; i++)
        {
            MyWave.AddEnemyFromDungeon(iWaveEnemyDatas[i]);
        }
    }

    public void AddEnemyFromDungeon(Wave.WAVE_ENEMY_DATA iWaveEnemyData)
    {
        MyWave.AddEnemyFromDungeon(iWaveEnemyData);
    }

    public bool GetIsMyTurn()
    {
        return Turn == TURN_ME;
    }

    public List<int> GetEnemyIDList()
    {
        return MyWave.GetEnemyIDList();
    }

    public List<Wave.OneWaveData> GetEnemyList()
    {
        return MyWave.GetEnemyList();
    }

    public List<Wave.OneWaveData> GetEnenyAndCallEnemyList()
    {
        return MyWave.GetEnenyAndCallEnemyList();
    }

    private void SetTurn(int iTurn, string iDebugStr = "")
    {
        // Turn is written here and in InitializeByDungeonPlayData.
        Turn = iTurn;
    }

    /// <summary>
    /// Carries a spawn target through a timer. Wave features fill FeatureEffect and leave BuffData
    /// null; turn-start buffs fill BuffData and leave FeatureEffect null.
    /// </summary>
    private class WAVESKILLPLUS_DATA
    {
        public FeatureMaster.FEATURE_EFFECT FeatureEffect;
        public BuffIcon.BUFF_DATA BuffData;
        public LayerObject Target;
        public WAVESKILLPLUS_DATA(FeatureMaster.FEATURE_EFFECT iFeatureEffect, BuffIcon.BUFF_DATA iBuffData, LayerObject iTarget)
        {
            FeatureEffect = iFeatureEffect;
            BuffData = iBuffData;
            Target = iTarget;
        }
    }
    private void OnFinishSkillSpawnEffect(TimerController.TIMER iTimer)
    {
        WAVESKILLPLUS_DATA iWAVESKILLPLUS_DATA = iTimer.Object as WAVESKILLPLUS_DATA;
        if (iWAVESKILLPLUS_DATA != null)
        {
            // The feature's subtype is parsed as the skill id, with level fixed at 1 and a fixed
            // owner index. This runs 0.25 seconds after the spawn effect starts.
            AttackData.SKILL_DATA skillData = new AttackData.SKILL_DATA
            {
                SkillID = int.Parse(iWAVESKILLPLUS_DATA.FeatureEffect.subtype),
                SkillLevel = 1,
                ShimobeIndex = -2,
                lvupSIndex = new List<int>()
            };
            iWAVESKILLPLUS_DATA.Target.ChangeLayerObjectToSkill(skillData);
        }
    }

    private void OnFinishSkillSpawnEffectByBuff(TimerController.TIMER iTimer)
    {
        WAVESKILLPLUS_DATA iWAVESKILLPLUS_DATA = iTimer.Object as WAVESKILLPLUS_DATA;
        if (iWAVESKILLPLUS_DATA != null)
        {
            // Skill id, level and owner are all taken from the buff.
            AttackData.SKILL_DATA skillData = new AttackData.SKILL_DATA
            {
                SkillID = iWAVESKILLPLUS_DATA.BuffData.BuffSkillId,
                SkillLevel = iWAVESKILLPLUS_DATA.BuffData.BuffSkillLevel,
                ShimobeIndex = iWAVESKILLPLUS_DATA.BuffData.ShimobeIndex,
                lvupSIndex = new List<int>()
            };
            iWAVESKILLPLUS_DATA.Target.ChangeLayerObjectToSkill(skillData);
        }
    }

    private void DoStartWaveFeatures()
    {
        NetLog.Log.d(new object[]
        {
                "WaveManager.DoStartWaveFeatures...",
                StartWaveFeatureIndex
        });
        // When continuing into the first wave, every feature step is skipped and the player's turn
        // starts right away. The flag is cleared so that this happens only once.
        if (GameManager.Instance.IsContinueAndFirstWave)
        {
            GameManager.Instance.IsContinueAndFirstWave = false;
            DarkEffectBase.Instance.HideDark();
            ColorBlockManager.Instance.FallBlocksForStartWaveFeature();
            StartMyTurn();
            return;
        }
        FeatureMaster.FEATURE_EFFECT[] effects = null;
        switch (StartWaveFeatureIndex)
        {
            case 0:
                effects = ShimobeManager.Instance.GetIsEffectedByFeatureEffectType(-1, "waveskillplus", string.Empty, true);
                break;
            case 1:
                effects = ShimobeManager.Instance.GetIsEffectedByFeatureEffectType(-1, "wavecollectfever", string.Empty, false);
                break;
            default:
                this.EndStartWaveFeatures();
                return;
        }
        // Only the first spawn effect or block removal of a step gets the callback that moves to
        // the next step. If nothing was spawned or removed, the step moves on directly below. A
        // full run is: step 0, then step 1, then EndStartWaveFeatures, then StartMyTurn.
        bool isCallbackSet = false;
        if (effects != null && effects.Length > 0)
        {
            List<LayerObject> iSelected = new List<LayerObject>();
            for (int i = 0; i < effects.Length; i++)
            {
                // A null effect entry ends the loop; the entries after it are not used.
                if (effects[i] != null)
                {
                    switch (StartWaveFeatureIndex)
                    {
                        case 0:
                            {
                                float iIntelli = GameSettings.SkillIntelliByRare[3];
                                // Picks up to count blank cells for the skill and adds them to
                                // iSelected, so a later effect cannot choose the same cell.
                                List<LayerObject> intelliRandomBlankLayerObjectBySkill = LayerObjectManager.Instance.GetIntelliRandomBlankLayerObjectBySkill(int.Parse(effects[i].subtype), effects[i].count, iIntelli, iSelected);
                                iSelected.AddRange(intelliRandomBlankLayerObjectBySkill);
                                if (intelliRandomBlankLayerObjectBySkill.Count > 0)
                                {
                                    for (int j = 0; j < intelliRandomBlankLayerObjectBySkill.Count; j++)
                                    {
                                        if (!isCallbackSet)
                                        {
                                            isCallbackSet = true;
                                            ParticleManager.Instance.Play("SpawnSkillBlockEffect", intelliRandomBlankLayerObjectBySkill[j].GetPos(), new Particle.OnStop(OnActionSpawnSkillBlockEffect), 0, string.Empty);
                                        }
                                        else
                                        {
                                            ParticleManager.Instance.Play("SpawnSkillBlockEffect", intelliRandomBlankLayerObjectBySkill[j].GetPos(), null, 0, string.Empty);
                                        }
                                        WAVESKILLPLUS_DATA iTimerValue = new WAVESKILLPLUS_DATA(effects[i], null, intelliRandomBlankLayerObjectBySkill[j]);
                                        TimerController.Instance.AddTimer(0.25f, new TimerController.TIMER.OnTimer(this.OnFinishSkillSpawnEffect), null, iTimerValue);
                                    }
                                    SoundManager.Instance.PlaySe("SE_SKILL_SPAWN");
                                }
                                break;
                            }
                        case 1:
                            {
                                // Each unit of value removes one random fever block; nothing
                                // happens when none is left.
                                for (int j = 0; j < effects[i].value; j++)
                                {
                                    ColorBlock randomFeverBlock = ColorBlockManager.Instance.GetRandomFeverBlock();
                                    if (randomFeverBlock != null)
                                    {
                                        if (!isCallbackSet)
                                        {
                                            isCallbackSet = true;
                                            randomFeverBlock.RemoveBlockByDraw(false, 1, 0, false, new ColorBlock.OnDelete(this.OnDeleteColorBlock));
                                        }
                                        else
                                        {
                                            randomFeverBlock.RemoveBlockByDraw(false, 1, 0, false, null);
                                        }
                                    }
                                }
                                break;
                            }
                    }
                }
                else
                {
                    break;
                }
            }
        }
        if (!isCallbackSet)
        {
            DoNextStartWaveFeatures();
        }
    }

    private void DoStartTurnSp()
    {
        NetLog.Log.d(new object[]
        {
                "WaveManager.DoStartTurnSp...",
                StartTurnSpIndex
        });
        BuffIcon.BUFF_DATA[] buffs = null;
        switch (StartTurnSpIndex)
        {
            case 0:
                // Step 0 runs only while the skill random drop buff exists.
                if (BuffIcons.Instance.IsExistBuff(BuffIcons.TYPE_SKILLRANDOMDROP))
                {
                    buffs = BuffIcons.Instance.GetBuffDataBySkillRandomDrop();
                }
                break;
            default:
                this.EndStartTurnSp();
                return;
        }
        bool isCallbackSet = false;
        if (buffs != null && buffs.Length > 0)
        {
            List<LayerObject> selected = new List<LayerObject>();
            for (int i = 0; i < buffs.Length; i++)
            {
                if (StartTurnSpIndex != 0)
                {
                    continue;
                }
                float iIntelli = GameSettings.SkillIntelliByRare[3];
                List<LayerObject> intelliRandomBlankLayerObjectBySkill = LayerObjectManager.Instance.GetIntelliRandomBlankLayerObjectBySkill(buffs[i].BuffSkillId, buffs[i].BuffValue, iIntelli, selected);
                selected.AddRange(intelliRandomBlankLayerObjectBySkill);
                if (intelliRandomBlankLayerObjectBySkill.Count > 0)
                {
                    for (int j = 0; j < intelliRandomBlankLayerObjectBySkill.Count; j++)
                    {
                        if (!isCallbackSet)
                        {
                            isCallbackSet = true;
                            ParticleManager.Instance.Play("SpawnSkillBlockEffect", intelliRandomBlankLayerObjectBySkill[j].GetPos(), new Particle.OnStop(this.OnActionSpawnSkillBlockEffect), 0, string.Empty);
                            // The buff is reduced once per step, when the first block is placed,
                            // however many blocks follow.
                            BuffIcons.Instance.DecBuff(BuffIcons.TYPE_SKILLRANDOMDROP, true);
                        }
                        else
                        {
                            ParticleManager.Instance.Play("SpawnSkillBlockEffect", intelliRandomBlankLayerObjectBySkill[j].GetPos(), null, 0, string.Empty);
                        }
                        WAVESKILLPLUS_DATA iTimerValue = new WAVESKILLPLUS_DATA(null, buffs[i], intelliRandomBlankLayerObjectBySkill[j]);
                        TimerController.Instance.AddTimer(0.25f, new TimerController.TIMER.OnTimer(this.OnFinishSkillSpawnEffectByBuff), null, iTimerValue);
                    }
                    SoundManager.Instance.PlaySe("SE_SKILL_SPAWN");
                }
            }
        }
        if (!isCallbackSet)
        {
            this.DoNextStartTurnSp();
        }
    }

    private void EndStartWaveFeatures()
    {
        // Ends the wave-start sequence by dropping the blocks and handing control to the player's
        // turn.
        DarkEffectBase.Instance.HideDark();
        ColorBlockManager.Instance.FallBlocksForStartWaveFeature();
        StartMyTurn();
    }

    private void OnActionSpawnSkillBlockEffect()
    {
        DoNextStartWaveFeatures();
        GameManager.Instance.RedrawSkillBlockCount();
    }

    private void OnDeleteColorBlock()
    {
        DoNextStartWaveFeatures();
    }

    private void DoNextStartWaveFeatures()
    {
        StartWaveFeatureIndex++;
        DoStartWaveFeatures();
    }

    private void DoNextStartTurnSp()
    {
        StartTurnSpIndex++;
        DoStartTurnSp();
    }

    private void EndStartTurnSp()
    {
        DarkEffectBase.Instance.HideDark();
    }
}
