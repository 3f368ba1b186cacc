/*
 * Saves and restores an in-progress dungeon run so that it can be resumed. SaveDungeonPlayData
 * copies state from many game singletons into the shared DungeonPlayData.DungeonPlayDatas object,
 * serializes it to JSON with LitJson and writes it to BigPrefs under a single key.
 * ClearDungeonPlayData blanks that key and resets the object's status flags. To resume,
 * CheckIsContinue shows a confirm dialog and passes the answer to a stored callback, and Continue
 * rebuilds waves, blocks and random state from the saved object. The remaining methods record
 * shown enemy ids and mission statistics in the same object and dereference DungeonPlayDatas
 * directly, so it must already be set.
 */
using System;
using UnityEngine;
using LitJson;

public class DungeonPlayDataManager {

  /// <summary>
  /// Set by CheckIsContinue and read when the dialog closes. Because it is a single static field, a
  /// later CheckIsContinue call replaces any earlier callback.
  /// </summary>
  private static OnCloseConfirmLoadDungeonPlayData OnCloseConfirmLoadDungeonPlayDataDelegate;

  public DungeonPlayDataManager() {
  }

  /// <summary>
  /// Returns whatever DungeonPlayData.Initialize reports, after logging.
  /// </summary>
  public static bool Initialize() {
    NetLog.Log.d(new System.Object[]{"DungeonPlayDataManager.Initialize"});
    return DungeonPlayData.Initialize();
  }

  public static void CheckIsContinue(OnCloseConfirmLoadDungeonPlayData iOnCloseConfirmLoadDungeonPlayData) {
    NetLog.Log.d(new System.Object[]{"DungeonPlayDataManager.CheckIsContinue", (System.Object)iOnCloseConfirmLoadDungeonPlayData});
    // The callback is stored before the dialog is shown, so OnCloseConfirmContinueDialog can find
    // it when the player answers.
    DungeonPlayDataManager.OnCloseConfirmLoadDungeonPlayDataDelegate = iOnCloseConfirmLoadDungeonPlayData;
    NetLog.Log.d(new System.Object[]{"DungeonPlayDataManager.CheckIsContinue QueryDialog.Show"});
    QueryDialog.Show(SystemSettings.Words.CONFIRM_CONTINUE, new QueryDialog.OnCloseQueryDialog(DungeonPlayDataManager.OnCloseConfirmContinueDialog), true, false, false, false, true, string.Empty, string.Empty);
    NetLog.Log.d(new System.Object[]{"DungeonPlayDataManager.CheckIsContinue QueryDialog.Show OK"});
  }

  /// <summary>
  /// Nothing is written during fever time, before the first tutorial is cleared, or while
  /// DungeonPlayDatas is null. Otherwise every listed field is overwritten and the whole object is
  /// persisted.
  /// </summary>
  public static void SaveDungeonPlayData() {
    bool continueFlag = (Scenario.Instance.GetIsClearedFirstTutorial(false)) ? true : false;
    NetLog.Log.d(new System.Object[] {
      "DungeonPlayDataManager.SaveDungeonPlayData:",
      FeverManager.Instance.IsFeverTime,
      continueFlag,
      WaveManager.Instance.CurrentWaveIndex,
      WaveManager.Instance.CurrentTurnIndex
    });

    if (FeverManager.Instance.IsFeverTime) {
      return;
    }

    if (!continueFlag) {
      return;
    }

    if (DungeonPlayData.DungeonPlayDatas != null) {
      DungeonPlayData.DungeonPlayDatas.Difficulty = 
        MyStatus.status.DungeonManager.GetSelectedDifficulty();
      DungeonPlayData.DungeonPlayDatas.RPBoost = MyStatus.status.DungeonManager.RPBoost;

      // Marks the saved run as present. ClearDungeonPlayData sets this back to false.
      DungeonPlayData.DungeonPlayDatas.exist = true;

      DungeonPlayData.DungeonPlayDatas.LeftSpCounters = ShimobeManager.Instance.GetLeftSpCounters();
      DungeonPlayData.DungeonPlayDatas.Supporter = MyStatus.status.DungeonManager.SelectedSupporter;
      DungeonPlayData.DungeonPlayDatas.SupporterLeftSpCounter =
        ShimobeManager.Instance.GetSupporterLeftSpCounter();

      DungeonPlayData.DungeonPlayDatas.FeverPoint = FeverManager.Instance.GetFeverPoint();

      DungeonPlayData.DungeonPlayDatas.ContinueCount = GameManager.Instance.ContinueCount;
      DungeonPlayData.DungeonPlayDatas.MovieCountForContinue = GameManager.Instance.
        MovieCountForContinue;
      DungeonPlayData.DungeonPlayDatas.MovieCountForScream = GameManager.Instance.
        MovieCountForScream;
      DungeonPlayData.DungeonPlayDatas.SupporterUsedSpCount = 
        GameManager.Instance.SupporterUsedSpCount;

      DungeonPlayData.DungeonPlayDatas.UseSpCount = GameManager.Instance.UseSpCount;
      DungeonPlayData.DungeonPlayDatas.HealCount = GameManager.Instance.HealCount;

      // Both seed and counter are saved so that InitializeRandomManager(true) can resume the
      // random sequence at the same point rather than at its start.
      DungeonPlayData.DungeonPlayDatas.randomSeed = RandomManager.Seed;
      DungeonPlayData.DungeonPlayDatas.randomCounter = RandomManager.Counter;

      DungeonPlayData.DungeonPlayDatas.gotData = GameManager.Instance.GotData;

      DungeonPlayData.DungeonPlayDatas.waveDamageData = GameManager.Instance.
        MyWaveDamageData.GetAllData();

      DungeonPlayData.DungeonPlayDatas.waveDatas.dungeonID = WaveManager.Instance.DungeonId;
      DungeonPlayData.DungeonPlayDatas.day = WaveManager.Instance.Day;
      DungeonPlayData.DungeonPlayDatas.waveDatas.currentWaveIndex =
        WaveManager.Instance.CurrentWaveIndex;
      DungeonPlayData.DungeonPlayDatas.waveDatas.Turn = WaveManager.Instance.Turn;
      // The saved turn count is one less than the live value, floored at zero: a TurnCount of 5 is
      // stored as 4, and 0 or a negative value is stored as 0.
      DungeonPlayData.DungeonPlayDatas.waveDatas.TurnCount =
        (WaveManager.Instance.TurnCount <= 0) ? 0 : WaveManager.Instance.TurnCount - 1;
      // Only clamped, not shifted: a WaveTurnCount of -2 is stored as 0, and 3 stays 3.
      DungeonPlayData.DungeonPlayDatas.waveDatas.WaveTurnCount =
        (WaveManager.Instance.WaveTurnCount <= 0) ? 0 : WaveManager.Instance.WaveTurnCount;


      DungeonPlayData.DungeonPlayDatas.colorBlocks = ColorBlockManager.Instance.
        GetColorBlocksForDungeonPlayData();
      DungeonPlayData.DungeonPlayDatas.feverBlocks = ColorBlockManager.Instance.
        GetFeverBlocksForDungeonPlayData();
      DungeonPlayData.DungeonPlayDatas.collectFeverBlocks = ColorBlockManager.Instance.
        GetCollectFeverBlocksForDungeonPlayData();
      DungeonPlayData.DungeonPlayDatas.healBlocks = ColorBlockManager.Instance.
        GetHealBlocksForDungeonPlayData();
      DungeonPlayData.DungeonPlayDatas.ColorBlockSicks = ColorBlockManager.Instance.
        GetColorBlockSicksForDungeonPlayData();

      DungeonPlayData.DungeonPlayDatas.SelectedBoostItemIds = GameManager.Instance.
        SelectedBoostItemIds;

      DungeonPlayData.DungeonPlayDatas.SkillDatas = LayerObjectManager.Instance.
        GetSkillDatasForContinue();
      DungeonPlayData.DungeonPlayDatas.BombDatas = LayerObjectManager.Instance.
        GetBombDatasForContinue();

      DungeonPlayData.DungeonPlayDatas.ShimobeSicks = ShimobeManager.Instance.GetSicks();
      DungeonPlayData.DungeonPlayDatas.ShimobeIndex = ShimobeManager.Instance.
        GetCurrentShimobeIndex();

      DungeonPlayData.DungeonPlayDatas.Buffs = BuffIcons.Instance.GetBuffs();

      DungeonPlayData.DungeonPlayDatas.ChallengeDungeonWeekIndex = GameManager.Instance.
        ChallengeDungeonWeekIndex;

      DungeonPlayData.DungeonPlayDatas.WaveDataList = WaveManager.Instance.GetWaveDataList();

      // Serializes the entire object, including missionData and shownEnemyId gathered by the
      // methods further down.
      string castJson  = JsonMapper.ToJson(DungeonPlayData.DungeonPlayDatas);

      BigPrefs.SetString(PlayerPrefsKey.DUNGEON_PLAYDATA, castJson);

      // Flushes the stored string; without this call the write may not persist.
      BigPrefs.Save();
    }
  }

  /// <summary>
  /// Clears the persisted string first, then the in-memory flags. All other in-memory fields keep
  /// their values.
  /// </summary>
  public static void ClearDungeonPlayData() {
    NetLog.Log.d(new System.Object[]{"DungeonPlayDataManager.ClearDungeonPlayData"});
    BigPrefs.SetString(PlayerPrefsKey.DUNGEON_PLAYDATA, string.Empty);
    BigPrefs.Save();

    if (DungeonPlayData.DungeonPlayDatas != null) {
      DungeonPlayData.DungeonPlayDatas.exist = false;
      DungeonPlayData.DungeonPlayDatas.IsGameClear = false;
      DungeonPlayData.DungeonPlayDatas.IsGameOver = false;
    }
  }

  public static void LoadDungeonPlayData() {
    // Reseeds with counter 0, which is the same as InitializeRandomManager(false), so the sequence
    // restarts from the beginning of the saved seed.
    RandomManager.InitializeSeedAndCounter(DungeonPlayData.DungeonPlayDatas.randomSeed, 0);
  }

  /// <summary>
  /// Restores waves, then blocks, and finally the random state with the saved counter, so play
  /// continues from the recorded point in the sequence.
  /// </summary>
  public static void Continue() {
    WaveManager.Instance.InitializeByDungeonPlayData(DungeonPlayData.DungeonPlayDatas.waveDatas);
    ColorBlockManager.Instance.InitializeColorBlocksByDungeonPlayData(DungeonPlayData.DungeonPlayDatas.colorBlocks, DungeonPlayData.DungeonPlayDatas.feverBlocks, DungeonPlayData.DungeonPlayDatas.collectFeverBlocks, DungeonPlayData.DungeonPlayDatas.healBlocks, DungeonPlayData.DungeonPlayDatas.ColorBlockSicks);
    InitializeRandomManager(true);
  }

  /// <summary>
  /// Linear search over the array. A null array counts as empty and returns false.
  /// </summary>
  public static bool GetIsShownByEnemyId(int iEnemyId) {
    if (DungeonPlayData.DungeonPlayDatas.shownEnemyId == null) {
      return false;
    }

    for (int i = 0; i < DungeonPlayData.DungeonPlayDatas.shownEnemyId.Length; ++i) {
      if (DungeonPlayData.DungeonPlayDatas.shownEnemyId[i] == iEnemyId) {
        return true;
      }
    }

    return false;
  }

  /// <summary>
  /// Duplicates are skipped. Each new id grows the array by one through a copy, so adding 9 to [3,
  /// 7] produces [3, 7, 9].
  /// </summary>
  public static void AddShownEnemyId(int iEnemyId) {
    if (GetIsShownByEnemyId(iEnemyId)) {
      return;
    }

    if (DungeonPlayData.DungeonPlayDatas.shownEnemyId == null) {
      DungeonPlayData.DungeonPlayDatas.shownEnemyId = new int[1];
      DungeonPlayData.DungeonPlayDatas.shownEnemyId[0] = iEnemyId;

    } else {
      int[] tShownEnemyId = new int[DungeonPlayData.DungeonPlayDatas.shownEnemyId.Length + 1];
      DungeonPlayData.DungeonPlayDatas.shownEnemyId.CopyTo(tShownEnemyId, 0);
      tShownEnemyId[tShownEnemyId.Length - 1] = iEnemyId;
      DungeonPlayData.DungeonPlayDatas.shownEnemyId = tShownEnemyId;
    }
  }

  /// <summary>
  /// Hands each recorded id to MyStatus and then nulls the array, so a second call adds nothing.
  /// </summary>
  public static void ShownEnemyIdMoveToMyStatus() {
    if (DungeonPlayData.DungeonPlayDatas.shownEnemyId != null) {
      for (int i = 0; i < DungeonPlayData.DungeonPlayDatas.shownEnemyId.Length; ++i) {
        MyStatus.status.AddShownEnemy(DungeonPlayData.DungeonPlayDatas.shownEnemyId[i]);
      }

      DungeonPlayData.DungeonPlayDatas.shownEnemyId = null;
    }
  }

  /// <summary>
  /// A value of true resumes at the saved counter. A value of false restarts the saved seed from
  /// counter 0.
  /// </summary>
  public static void InitializeRandomManager(bool iIsCounter) {
    int tCounter;
    if (iIsCounter) {
      tCounter = DungeonPlayData.DungeonPlayDatas.randomCounter;
    } else {
      tCounter = 0;
    }

    RandomManager.InitializeSeedAndCounter(DungeonPlayData.DungeonPlayDatas.randomSeed,
                                           tCounter);
  }

  public static int GetSavedDungeonID() {
    return DungeonPlayData.DungeonPlayDatas.waveDatas.dungeonID;
  }

  /// <summary>
  /// Forwards the dialog result to the stored callback. If no callback was stored, the result is
  /// dropped.
  /// </summary>
  private static void OnCloseConfirmContinueDialog(bool iPositive) {
    if (OnCloseConfirmLoadDungeonPlayDataDelegate != null) {
      OnCloseConfirmLoadDungeonPlayDataDelegate(iPositive);
    }
  }

  public static void SetCombo(int iCombo) {
    // Combos below 2 are ignored. For example, calls with 3 and then 5 raise maxCombo to at least
    // 5 and add 8 to totalCombo.
    if (iCombo >= 2) {
      if (iCombo > DungeonPlayData.DungeonPlayDatas.missionData.maxCombo) {
        DungeonPlayData.DungeonPlayDatas.missionData.maxCombo = iCombo;
      }

      DungeonPlayData.DungeonPlayDatas.missionData.totalCombo += iCombo;
    }
  }

  /// <summary>
  /// Each call appends, so killing the same enemy data twice adds two entries.
  /// </summary>
  public static void KillEnemy(Wave.WAVE_ENEMY_DATA iEnemyData) {
    DungeonPlayData.DungeonPlayDatas.missionData.enemyKillData.Add(iEnemyData);
  }

  public static void AddSkillBlockCount(int iCount) {
    DungeonPlayData.DungeonPlayDatas.missionData.skillBlockCount += iCount;
  }

  /// <summary>
  /// The list is indexed by color and padded with zeros as needed: starting empty, CrushBlock(2, 4)
  /// yields [0, 0, 4]. iColor must be non-negative for the indexing to succeed.
  /// </summary>
  public static void CrushBlock(int iColor, int iCount) {
    if (DungeonPlayData.DungeonPlayDatas.missionData.blockCrushCounts == null) {
      DungeonPlayData.DungeonPlayDatas.missionData.blockCrushCounts = new System.Collections.Generic.List<int>();
    }

    while (DungeonPlayData.DungeonPlayDatas.missionData.blockCrushCounts.Count <= iColor) {
      DungeonPlayData.DungeonPlayDatas.missionData.blockCrushCounts.Add(0);
    }

    DungeonPlayData.DungeonPlayDatas.missionData.blockCrushCounts[iColor] += iCount;
  }

  /// <summary>
  /// Increments the mission counter by one per call. AddFeverCount below works the same way.
  /// </summary>
  public static void AddSpCount() {
    DungeonPlayData.DungeonPlayDatas.missionData.spCount++;
  }

  public static void AddFeverCount() {
    DungeonPlayData.DungeonPlayDatas.missionData.feverCount++;
  }

  /// <summary>
  /// Receives true when the player confirms the continue dialog.
  /// </summary>
  public delegate void OnCloseConfirmLoadDungeonPlayData(bool iIsPositive);
}
