/*
 * Tracks a fever gauge from 0 to 100 and runs the timed fever mode it unlocks, keeping the gauge
 * bar, button, animators and particles in step with that state. Points added through AddFeverPoint
 * fill the gauge via SetFeverPoint, which clamps, rescales the bar, plays charge effects and
 * enables the button only when full. Clicking the full button starts fever, which changes game
 * speed, layout and music; UpdateGameManager then counts elapsed time, drains the bar and calls
 * StopFever when time runs out, which empties the gauge. During fever, added points extend the
 * remaining time instead.
 */
using System;

using UnityEngine;


/// <summary>
/// フィーバー処理のManager
/// </summary>
public class FeverManager : MonoBehaviour
{
    /// <summary>
    /// アニメーション：
    /// </summary>
    private const string ANIMATION_IDLE = "Idling";
    /// <summary>
    /// Trigger names set on the Animators; they must match the trigger parameters defined in the
    /// animator controllers.
    /// </summary>
    private const string ANIMATION_GOTFEVER = "GotFever";
    private const string ANIMATION_CHARGEOK = "ChargeOK";
    private const string ANIMATION_FEVERTIME = "FeverTime";
    private const string ANIMATION_SHOW = "Show";

    /// <summary>
    /// フィーバーポイントの最大数
    /// </summary>
    private const int MAX_FEVER_POINT = 100;

    /// <summary>
    /// インスタンスを取得できるようにする
    /// </summary>
    public static FeverManager Instance;

    /// <summary>
    /// Fever状態にいるか取得する
    /// </summary>
    public bool IsFeverTime
    { get; private set; }

    /// <summary>
    /// フィーバーポイント
    /// </summary>
    private int FeverPoint = 0;

    /// <summary>
    /// フィーバーボタンのGameObject
    /// </summary>
    private SGButton FeverButton = null;

    /// <summary>
    /// フィーバーバーのSpriteEx
    /// </summary>
    private SpriteEx FeverBar = null;

    /// <summary>
    /// フィーバータイムの経過時間
    /// </summary>
    private float PassedFeverTime = 0.0f;

    /// <summary>
    /// フィーバータイムのアニメータ
    /// </summary>
    private Animator FeverAnimator = null;

    /// <summary>
    /// フィーバーボタンのアニメータ
    /// </summary>
    private Animator ButtonFeverAnimator = null;

    /// <summary>
    /// フィーバーバーのアニメータ
    /// </summary>
    private Animator FeverBarAnimator = null;

    /// <summary>
    /// フィーバーボタンの輝きのアニメータ
    /// </summary>
    private Animator FeverButtonKiraAnimator = null;

    /// <summary>
    /// フィーバーボタンの内しっぽのパーティクル
    /// </summary>
    private ParticleSystem ButtonKiraTailParticle = null;

    /// <summary>
    /// ポーズの中か
    /// </summary>
    private bool IsPause = false;

    /// <summary>
    /// フィーバー時に出すエフェクト
    /// </summary>
    private ParticleSystem EffectChargeOK = null;

    /// <summary>
    /// フィーバー処理の初期化
    /// </summary>
    private void Awake()
    {
        Instance = this;

        // Each lookup expects the named child to exist; a missing child leaves a null reference
        // and the following GetComponent or member access throws.
        FeverButton = transform.FindChild("btn_feverP").GetComponent<SGButton>();

        GameObject lButtonFeverObject = FeverButton.transform.FindChild("btn_fever").gameObject;
        ButtonFeverAnimator = lButtonFeverObject.GetComponent<Animator>();
        // OnStopButtonFeverAnimation is assigned as the observer's stop callback; it re-triggers
        // the looping state that fits the current mode.
        ButtonFeverAnimator.GetComponent<StopAnimationObserver>().OnStop = OnStopButtonFeverAnimation;

        FeverBar = lButtonFeverObject.transform.FindChild("FeverBar").GetComponent<SpriteEx>();
        FeverBarAnimator = FeverBar.GetComponent<Animator>();
        FeverBarAnimator.GetComponent<StopAnimationObserver>().OnStop = OnStopFeveBarAnimation;

        FeverBar.SetPivot(1);

        FeverAnimator = transform.FindChild("FeverAnimtion").GetComponent<Animator>();

        FeverButtonKiraAnimator = transform.FindChild("btn_kira").GetComponent<Animator>();

        ButtonKiraTailParticle = lButtonFeverObject.transform.FindChild("Tail").GetComponent<ParticleSystem>();
        ButtonKiraTailParticle.Stop();

        EffectChargeOK = transform.FindChild("EffectOK").GetComponent<ParticleSystem>();
        EffectChargeOK.Stop();

        // Starting from the maximum makes the following SetFeverPoint(0, false) see a drop from
        // full, which takes the lLastPoint == MAX_FEVER_POINT branch and disables the button,
        // leaving the gauge empty with the bar at scale 0.
        FeverPoint = MAX_FEVER_POINT;
        SetFeverPoint(0, false);
    }

    /// <summary>
    /// ゲーム開始時の初期化
    /// </summary>
    /// <param name="iFeverPoint">引き継いだフィーバーポイント</param>
    public void InitializeGame(int iFeverPoint)
    {
        IsFeverTime = false;
        IsPause = false;

        // Passing false skips the GotFever effects; a carried-over value of 100 or more still
        // shows the ChargeOK state, and enables the button only if the current point was below
        // 100.
        SetFeverPoint(iFeverPoint, false);
        ButtonFeverAnimator.SetTrigger(ANIMATION_IDLE);
        FeverBarAnimator.SetTrigger(ANIMATION_IDLE);

        ButtonKiraTailParticle.Stop();
    }

    /// <summary>
    /// フレーム更新
    /// </summary>
    public void UpdateGameManager(float iDeltaTime)
    {
        if (IsFeverTime)
        {
            // While paused the elapsed time stops growing, but the end check below still runs.
            if (!IsPause)
            {
                PassedFeverTime += iDeltaTime;
                FeverCountDown.Instance.UpdateLeftTime(GameManager.Instance.FeverTime - PassedFeverTime);
            }

            if (PassedFeverTime >= GameManager.Instance.FeverTime)
            {
                PassedFeverTime = GameManager.Instance.FeverTime;
                StopFever();
            }
            else
            {
                // The bar drains as time passes: with a fever time of 10 and 2.5 seconds elapsed,
                // the scale is 1 - 0.25 = 0.75.
                float lScale = PassedFeverTime / GameManager.Instance.FeverTime;
                FeverBar.SetScale(1.0f - (lScale));
            }
        }
    }

    /// <summary>
    /// フィーバーポイントを満タンに回復する
    /// </summary>
    public void AddFullFeverPoint()
    {
        AddFeverPoint(MAX_FEVER_POINT);
    }

    /// <summary>
    /// フィーバーポイントを回復する
    /// </summary>
    public void AddFeverPoint(int iPoint)
    {
        if (IsFeverTime)
        {
            // During fever the gauge is already full, so gained points instead subtract the
            // recovery amount from the elapsed time, extending the fever; the clamp at 0 keeps the
            // remaining time from exceeding the full fever time.
            PassedFeverTime -= GameSettings.RECOVER_FIVER_TIME;
            if (PassedFeverTime < 0)
            {
                PassedFeverTime = 0.0f;
            }

            ButtonFeverAnimator.SetTrigger(ANIMATION_GOTFEVER);
        }
        else
        {
            // SetFeverPoint caps the sum at 100, for example 80 + 40 becomes 100.
            SetFeverPoint(FeverPoint + iPoint, true);
        }

        SoundManager.Instance.PlaySe("SE_GOTFEVER");
    }

    /// <summary>
    /// フィーバーボタンを選択された時に呼ばれる（ダウン時）
    /// </summary>
    public void OnDownFeverButton()
    {
        if (!MyTurnController.Instance.IsPlayable()) return;

        // シモベセリフの取得
        string lShimobeMsg = string.Empty;
        // The gauge stays at 100 throughout fever and is reset only in StopFever, so a full gauge
        // picks between the charged and in-fever message sets and anything less picks the
        // not-charged set; Random.Range with int arguments excludes the upper bound, so the index
        // stays within each array.
        if (FeverPoint == MAX_FEVER_POINT)
        {
            if (!IsFeverTime)
            {
                lShimobeMsg = GameSettings.FEVER_BUTTON_CHARGED_MESSAGES[UnityEngine.Random.Range(0,GameSettings.FEVER_BUTTON_CHARGED_MESSAGES.Length)];
            }
            else
            {
                lShimobeMsg = GameSettings.FEVER_BUTTON_FEVER_MESSAGES[UnityEngine.Random.Range(0,GameSettings.FEVER_BUTTON_FEVER_MESSAGES.Length)];
            }
        }
        else
        {
            lShimobeMsg = GameSettings.FEVER_BUTTON_NOCHARGED_MESSAGES[UnityEngine.Random.Range(0,GameSettings.FEVER_BUTTON_NOCHARGED_MESSAGES.Length)];
        }

        // 表示
        // ループチェックに無理やり引っ掛るようにIDをつけた。
        ShimobeBalloon.Instance.ShowBalloon( -1, lShimobeMsg, string.Empty, -1 );
    }

    /// <summary>
    /// フィーバーボタンを選択された時に呼ばれる（動いたら）
    /// </summary>
    public void OnClickFeverButton()
    {
        if (!MyTurnController.Instance.IsPlayable()) return;

        // Fever starts only from a full gauge outside fever; the balloon shown on press is hidden
        // in every case that passes the playable check.
        if (FeverPoint == MAX_FEVER_POINT)
        {
            NetLog.Log.d( "FeverManager.OnClickFeverButton" );

            // フィーバー発動
            if (!IsFeverTime)
            {
                StartFever();
            }
        }

        ShimobeBalloon.Instance.HideBalloon();
    }

    /// <summary>
    /// フィーバーを強制終了する
    /// </summary>
    public void ForceStopFever()
    {
        StopFever();
    }

    /// <summary>
    /// ポーズされていうか取得する
    /// </summary>
    /// <returns></returns>
    public bool GetIsPause()
    {
        return IsPause;
    }

    /// <summary>
    /// ポーズを発生させる
    /// </summary>
    public void Pause()
    {
        IsPause = true;
    }

    /// <summary>
    /// ポーズを解除する
    /// </summary>
    public void Resume()
    {
        IsPause = false;
    }

    /// <summary>
    /// フィーバーポイントを取得する
    /// </summary>
    /// <returns></returns>
    public int GetFeverPoint()
    {
        return FeverPoint;
    }

    /// <summary>
    /// フィーバー発動
    /// </summary>
    private void StartFever()
    {
        IsFeverTime = true;
        IsPause = false;
        // Elapsed time restarts so the full configured fever time is available.
        PassedFeverTime = 0.0f;

        // フィーバーボタンを有効にし続けると、連打時にフィーバー状態を始めてしまう。
        FeverButton.enabled = false;

        // iGAワークス解析
        IGAWorks.Retention("fever");

        // ゲーム速度
        GameManager.Instance.SetGameSpeed(GameSettings.GAMESPEED_FEVER);

        // カラーブロックの配置位置変更
        GameManager.Instance.SetBGMode(true);

        ButtonFeverAnimator.SetTrigger(ANIMATION_FEVERTIME);
        FeverBarAnimator.SetTrigger(ANIMATION_FEVERTIME);
        FeverAnimator.SetTrigger(ANIMATION_SHOW);

        FeverButtonKiraAnimator.SetTrigger(ANIMATION_SHOW);
        ButtonKiraTailParticle.gameObject.SetActive(true);
        ButtonKiraTailParticle.Play();

        // ウフォとピタッチのアニメーション
        UFOAndIxsavel.Instance.ShowAnimation("Fever");

        // BGM変更
        GameManager.Instance.PlayBattleBGM();

        // ボイス再生
        SoundManager.Instance.PlayVoice("voice-fever", 1.2f);

        // フィーバー中はカウントダウンは不要と考える。
        FeverCountDown.Instance.Hide();

        // フィーバーが起こった数を追加
        DungeonPlayDataManager.AddFeverCount();
        
        // Scenario is optional here; the notification is sent only when an instance exists.
        if (Scenario.Instance != null)
        {
            Scenario.Instance.Act( "StartFever", string.Empty, false );
        }
    }

    /// <summary>
    /// フィーバー終了
    /// </summary>
    private void StopFever()
    {
        IsFeverTime = false;
        IsPause = false;

        // ゲーム速度
        GameManager.Instance.SetGameSpeed(1.0f);

        // カラーブロックの配置位置変更
        GameManager.Instance.SetBGMode(false);

        // フィーバーを終了して
        SetFeverPoint(0, true);

        FeverButton.enabled = false;

        // Going from 100 to 0 is not an increase, so SetFeverPoint played no GotFever or ChargeOK
        // triggers; these Idle triggers set the visuals.
        ButtonFeverAnimator.SetTrigger(ANIMATION_IDLE);
        FeverBarAnimator.SetTrigger(ANIMATION_IDLE);

        ButtonKiraTailParticle.Stop();
        ButtonKiraTailParticle.gameObject.SetActive(false);

        UFOAndIxsavel.Instance.InitializeIdleAnimation();
        UFOAndIxsavel.Instance.StopFeverFireworks();

        // BGM変更
        GameManager.Instance.PlayBattleBGM();

        FeverCountDown.Instance.Hide();
    }

    /// <summary>
    /// フィーバーポイントを設定（内部用）
    /// </summary>
    private void SetFeverPoint(int iPoint, bool iIsPlayEffect)
    {
        // The previous value decides which effects fire: a gain or a full gauge plays animation
        // triggers, and a change into or out of 100 toggles the button.
        int lLastPoint = FeverPoint;

        FeverPoint = iPoint;
        if (FeverPoint >= MAX_FEVER_POINT)
        {
            FeverPoint = MAX_FEVER_POINT;
        }

        // The bar scale is the point as a fraction of 100, for example 45 gives 0.45.
        FeverBar.SetScale(FeverPoint / 100.0f);

        // A full gauge also passes when it was already full, so adding points at 100 with effects
        // on replays the GotFever triggers even though the value is unchanged.
        if (FeverPoint > lLastPoint || FeverPoint == MAX_FEVER_POINT)
        {
            if (iIsPlayEffect)
            {
                ButtonFeverAnimator.SetTrigger(ANIMATION_GOTFEVER);
                FeverBarAnimator.SetTrigger(ANIMATION_GOTFEVER);
            }
            else 
            {
                if (FeverPoint == MAX_FEVER_POINT)
                {
                    ButtonFeverAnimator.SetTrigger(ANIMATION_CHARGEOK);
                    FeverBarAnimator.SetTrigger(ANIMATION_CHARGEOK);
                }
            }
        }

        // Button state and the charge effect change only on an actual change: 60 to 100 enables
        // the button and, with effects on, plays EffectChargeOK and the charged sound, while 100
        // to 100 does neither.
        if (lLastPoint != FeverPoint)
        {
            if (FeverPoint == MAX_FEVER_POINT)
            {
                FeverButton.enabled = true;

                if (iIsPlayEffect)
                {
                    EffectChargeOK.Play();
                    SoundManager.Instance.PlaySe("SE_SPCHARGED");
                }
            }
            else if (lLastPoint == MAX_FEVER_POINT)
            {
                FeverButton.enabled = false;
            }
        }
    }

    /// <summary>
    /// アニメーションが終了した時に呼ばれるメソッド
    /// </summary>
    private void OnStopButtonFeverAnimation()
    {
        // Called through the observer hooked up in Awake; picks the state to return to, with fever
        // taking priority over a full gauge.
        if (IsFeverTime)
        {
            ButtonFeverAnimator.SetTrigger(ANIMATION_FEVERTIME);
        }
        else
        {
            if (FeverPoint == MAX_FEVER_POINT)
            {
                ButtonFeverAnimator.SetTrigger(ANIMATION_CHARGEOK);
            }
            else
            {
                ButtonFeverAnimator.SetTrigger(ANIMATION_IDLE);
            }
        }
    }

    /// <summary>
    /// アニメーションが終了した時に呼ばれるメソッド
    /// </summary>
    private void OnStopFeveBarAnimation()
    {
        // Mirrors the button logic for the bar animator so both stay in the same state.
        if (IsFeverTime)
        {
            FeverBarAnimator.SetTrigger(ANIMATION_FEVERTIME);
        }
        else
        {
            if (FeverPoint == MAX_FEVER_POINT)
            {
                FeverBarAnimator.SetTrigger(ANIMATION_CHARGEOK);
            }
            else
            {
                FeverBarAnimator.SetTrigger(ANIMATION_IDLE);
            }
        }
    }
}
