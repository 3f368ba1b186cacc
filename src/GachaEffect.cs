/*
 * Runs the gacha draw presentation as a tap-driven state machine. Show resets the flags, builds
 * rewards from the draw response, totals fever points for a fever gacha, loads the background, may
 * play a preview voice, and hands the rewards and five callbacks to GachaChestManager. Those
 * callbacks and the public animation-end methods move State forward. OnPressScene, called by taps
 * or by Update's timed auto-tap, starts the next step for the current State. Hide restores the
 * header, footer and back navigation and fires the end callback; Start also calls it, so the view
 * begins hidden.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
///     ガチャ演出クラス
/// </summary>
public class GachaEffect : MonoBehaviour
{
    /*  プロパティ  */
    public static GachaEffect Instance;

    /* 定数 */
    public delegate void OnEndGachaEffect();
        
    /// <summary>
    /// moveToCenter and backToTop are only ever written to LastTappedState, never to State.
    /// </summary>
    private enum EffectState
    {
        none = 0,
        initialize,
        initialized,
        startAnimation,
        moveToTop,
        top,
        moveToCenter,
        center,
        completeAll,
        backToTop,
        top2,
        hide
    }

    /* シリアライズフィールド */
    [SerializeField]
    GameObject ViewObject;
    [SerializeField]
    Animator EffectAnimator;
    [SerializeField]
    ParticleSystem DrawParticle;
    [SerializeField]
    GameObject Tap;
    [SerializeField]
    TextureLoader EffectBg;
    [SerializeField]
    SGButton SkipButton;
    [SerializeField]
    Text GotSumFeverPointInfo;

    /* フィールド */
    private OnEndGachaEffect OnEndGachaEffectDelegate;
    private List<Reward> rewards;
    private EffectState State = EffectState.none;
    /// <summary>
    /// A tap is ignored while State equals the value recorded here at the last handled tap.
    /// </summary>
    private EffectState LastTappedState = EffectState.none;
    /// <summary>
    /// A realtimeSinceStartup deadline for a simulated tap, or -1 when none is pending.
    /// </summary>
    private float AutoTapTime;
    /// <summary>
    /// Ensures the move to center starts only once per top or top2 phase; OnBackToTop clears it.
    /// </summary>
    private bool IsMoveToCenter;
    private bool IsShowGachaOmake;
    private int GotSumFeverPoint;   // ガチャを引いて得るフィーバーポイント
    private bool IsFeverGacha; // 今回のガチャがフィーバーガチャであるか？

    /*  Unity関数  */
    void Start()
    {
        Instance = this;
        Hide();
    }

    void Update()
    {
        // Uses unscaled real time. For example, if OnMoveComplete runs at 10.0 s it sets 10.2, and
        // the first frame after that produces one OnPressScene.
        if (AutoTapTime != -1 && Time.realtimeSinceStartup > AutoTapTime)
        {
            // Cleared before the call so the simulated tap fires only once.
            AutoTapTime = -1;

            OnPressScene();
        }
    }

    /*  パブリック関数  */
    public void Active()
    {
    }

    ///
    ///     ガチャ演出表示
    /// 
    public void Show(OnEndGachaEffect iOnEndGachaEffect, bool iIsFeverGacha)
    {
        // Back navigation stays disabled until Hide re-enables it.
        SceneManager.Instance.SetIsEnableBack(false);
        OnEndGachaEffectDelegate = iOnEndGachaEffect;
        ViewObject.SetActive(true);
        State = EffectState.initialize;
        LastTappedState = EffectState.none;
        AutoTapTime = -1;
        IsMoveToCenter = false;
        IsShowGachaOmake = false;

        rewards = new List<Reward>();
        for (int i = 0; i < GachaResultData.DrawResponse.resultItems.Length; i++)
        {
            rewards.Add(new Reward(GachaResultData.DrawResponse.resultItems[i]));
        }

        IsFeverGacha = iIsFeverGacha;
        GotSumFeverPoint = 0;   // ガチャを引いて得た合計フィーバーポイント
        // For a non-fever gacha the sum stays 0, and no total is shown at the end.
        if (IsFeverGacha)
        {
            for (int i = 0; i < GachaResultData.DrawResponse.resultItems.Length; i++)
            {
                GotSumFeverPoint += GachaResultData.DrawResponse.resultItems[i].feverPoint;
            }
        }

        Tap.SetActive(false);
        SkipButton.gameObject.SetActive(false);
        GotSumFeverPointInfo.text = (string.Empty);

        string sceneName = SystemSettings.GetSceneBySceneName("GachaScene");
        EffectBg.LoadImage(URLs.GetSceneBgTextureURL(sceneName), OnLoadedEffectBg);

        bool IsExistMaxRarity = false;
        for (int i = 0; i < rewards.Count; i++)
        {
            // Becomes true if any reward is at the max rarity step.
            IsExistMaxRarity = IsExistMaxRarity || rewards[i].GetIsMaxRarityStep();
        }

        if (IsExistMaxRarity)
        {
            // Random.value lies in [0, 1], so the preview voice plays in about one in five such
            // draws.
            float rnd = UnityEngine.Random.value;
            if (rnd < 0.2f)
            {
                SoundManager.Instance.PlayVoice("voice-yokoku-yz", 1.2f);
            }
        }

        // Input stays blocked until OnInitializedGachaChestManager hides the Disabler.
        Disabler.Instance.Show(false, true);
        GachaChestManager.Instance.Initialize(rewards,
            OnInitializedGachaChestManager,
            OnMoveComplete,
            OnShownItem,
            OnCompleteAll,
            OnBackToTop);

        // The particles stay off until the first handled tap plays them.
        DrawParticle.Stop();
    }

    private void OnLoadedEffectBg(bool success, UnityEngine.Object obj)
    {
        GameObject go = obj as GameObject;
        // Sizes the loaded background's RectTransform to 1280 by 1280.
        go.GetComponent<RectTransform>().sizeDelta = new Vector2(1280, 1280);
    }

    /// <summary>
    /// 視覚キャラマネージャー初期化完了時に呼ばれます
    /// ヘッダー、フッターの連動アニメーションのスタートタイミングを遅らせたら異常に処理が
    /// 重たくなったので止むを得ずこのタイミングで
    /// </summary>
    private void OnInitializedGachaChestManager()
    {
        Disabler.Instance.Hide();
        GachaScene.Instance.InitializeHeaderAndFooter(false, false);
        HeaderAndFooter.Instance.HideWithAnimtion();
        EffectAnimator.SetTrigger("Show");
        // In startAnimation no tap is handled until OnEndStartAnimation moves State to
        // initialized.
        State = EffectState.startAnimation;
    }

    private void OnMoveComplete()
    {
        // Schedules an automatic tap 0.2 s later, so the move to center begins without user input.
        AutoTapTime = Time.realtimeSinceStartup + 0.2f;
        State = EffectState.top;
    }

    private void OnShownItem()
    {
        State = EffectState.center;
    }

    public void OnEndStartAnimation()
    {
        Tap.SetActive(true);
        // This is the first state in which a tap starts the draw.
        State = EffectState.initialized;
    }

    public void Hide()
    {
        GachaScene.Instance.InitializeHeaderAndFooter(true, true);
        HeaderAndFooter.Instance.ShowWithAnimtion();

        // The manager may not exist yet when Hide runs from Start.
        if (GachaChestManager.Instance != null)
        {
            GachaChestManager.Instance.FinalizeGachaChestManager();
        }

        if (OnEndGachaEffectDelegate != null)
        {
            // Fires on every Hide; at Start no callback has been set yet.
            OnEndGachaEffectDelegate();
        }

        ViewObject.SetActive(false);
        SceneManager.Instance.SetIsEnableBack(true);
    }

    /// <summary>
    /// 視覚キャラ全てが演出完了した時に呼ばれます
    /// 合計フィーバーポイント
    /// </summary>
    private void OnCompleteAll()
    {
        State = EffectState.completeAll;
        // The skip button is hidden because every item has already been shown.
        SkipButton.gameObject.SetActive(false);
        if (IsFeverGacha)
        {
            // The rich-text size tag enlarges only the number; for example, 30 points is shown at
            // size 46 between the fixed words.
            GotSumFeverPointInfo.text = "合計" + "<size=46>" + GotSumFeverPoint + "</size>" + "フィーバーポイントゲット！！";
        }
    }

    /// <summary>
    /// 視覚キャラ全て再び戻した時に呼ばれます
    /// </summary>
    private void OnBackToTop()
    {
        // Clearing this lets the next top2 tap start the next move to center.
        IsMoveToCenter = false;
        State = EffectState.top2;
        AutoTapTime = Time.realtimeSinceStartup + 0.2f;
    }

    public void OnPressScene()
    {
        if (LastTappedState == State)
        {
            // 同一ステート中の二度押し
            return;
        }

        switch (State)
        {
            // The first handled tap plays the particles, shows the chests, swaps the tap prompt
            // for the skip button, and plays the start sound.
            case EffectState.initialized:
                AutoTapTime = -1;
                State = EffectState.moveToTop;
                DrawParticle.Play();
                GachaChestManager.Instance.Show();
                LastTappedState = State;
                Tap.SetActive(false);
                SkipButton.gameObject.SetActive(true);
                SoundManager.Instance.PlaySe("SE_GACHA0");
                break;
            case EffectState.top:
                // Only the first tap in top starts the move; later taps only keep the flag set.
                if (!IsMoveToCenter)
                {
                    AutoTapTime = -1;
                    GachaChestManager.Instance.StartMoveToCenter();
                    LastTappedState = State;
                }
                IsMoveToCenter = true;
                break;
            case EffectState.center:
                GachaChestManager.Instance.StartBackToTop();
                // Records backToTop rather than center, so the double-tap check does not match
                // while State is still center.
                LastTappedState = EffectState.backToTop;
                break;
            case EffectState.top2:
                AutoTapTime = -1;
                // The next move starts only when neither this class nor the manager reports a move
                // to center in progress.
                if (!IsMoveToCenter
                    && !GachaChestManager.Instance.GetIsMoveToCenter())
                {
                    IsMoveToCenter = true;
                    GachaChestManager.Instance.NextStartMoveToCenter();
                    LastTappedState = EffectState.moveToCenter;
                }
                break;
            case EffectState.completeAll:
                // ガチャ終了時にボーナスアイテムがあれば表示する
                if (!IsShowGachaOmake
                    && GachaResultData.DrawResponse.bonusItems.Length > 0)
                {
                    List<Reward> receivedBonusItems = new List<Reward>();
                    for (int i = 0; i < GachaResultData.DrawResponse.bonusItems.Length; i++)
                    {
                        int bonusItmeMesageType = GachaResultData.DrawResponse.bonusItems[i].messageType;
                        int bonusItemId = GachaResultData.DrawResponse.bonusItems[i].itemId;
                        int bonusItemNum = GachaResultData.DrawResponse.bonusItems[i].num;
                        receivedBonusItems.Add(new Reward(bonusItmeMesageType, bonusItemId, bonusItemNum));
                    }
                    GotItemDialog.Show(receivedBonusItems);
                    IsShowGachaOmake = true;
                }
                else
                {
                    if (GachaChestManager.Instance != null)
                    {
                        GachaChestManager.Instance.FinalizeGachaChestManager();
                    }

                    // No case handles hide, so further taps do nothing while the hide animation
                    // plays.
                    State = EffectState.hide;
                    EffectAnimator.SetTrigger("Hide");
                }
                break;
        }
    }

    public bool GetIsEnableChestIcon()
    {
        // Chest icons are enabled only after every item has been shown.
        return (State == EffectState.completeAll);
    }

    public void OnEndHideAnimation()
    {
        // Hide restores the UI and fires the end callback.
        Hide();
    }

    public void OnPressSkipButton()
    {
        DrawParticle.Stop();
        // After the skip, the chest manager's callbacks still drive the state to completeAll.
        GachaChestManager.Instance.SkipAll();
        SkipButton.gameObject.SetActive(false);
    }
}
