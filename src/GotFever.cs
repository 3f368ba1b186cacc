/*
 * Flies a fever-gauge pickup along a Bezier curve to the fixed GameSettings.FEVER_TARGETPOS, then
 * removes itself once its trail has faded. Unlike the chest effect, OnHit fires the moment the
 * curve ends, and removal comes TrailRendererTime seconds later through GotFeverManager, which
 * finds this instance by reference. The manager calls Initialize and ShowGotFever, then ticks
 * UpdateGameManager every frame.
 */
using UnityEngine;

public class GotFever : MonoBehaviour {
    private GotFever.OnHitDelegate OnHit;

    private float CurTime;
    private bool IsHit;
    private ParticleSystem TailParticle;
    private ParticleSystem FlashParticle;

    private Bezier MyBezier;
    private float TrailRendererTime;
    private float BezierTime;

    void Awake() {
        MyBezier = new Bezier();
    }

    //------------------------------
    // 初期化
    //------------------------------
    public void Initialize() {
        GetComponent<ParticleSystem>().Stop();
        TailParticle  = transform.FindChild("Tail").GetComponent<ParticleSystem>();
        FlashParticle  = transform.FindChild("Flash").GetComponent<ParticleSystem>();
        TrailRendererTime  = GetComponent<TrailRenderer>().time;
        gameObject.SetActive(false);
    }

    //------------------------------
    // 終了
    //------------------------------
    public void FinalizeManager() {
        OnHit  = null;
        gameObject.SetActive(false);
    }

    //------------------------------
    // GameManager::Update()
    //------------------------------
    public void UpdateGameManager(float iDeltaTime) {
        if (!IsHit) {
            CurTime += iDeltaTime;
            float MyPer = CurTime/BezierTime;

            if (MyPer>1f) {
                MyPer = 1f;
                IsHit = true;
                // Starts the trail-fade wait; the IsHit block below also runs in this same frame.
                CurTime = 0f;
                GetComponent<ParticleSystem>().Stop();

                if (OnHit!=null) {
                    OnHit(this);
                }
            }
            // Runs after the callback, so on the arrival frame the icon is placed at the end of
            // the curve.
            transform.localPosition = MyBezier.GetPointByPer(MyPer);
        }
        if (IsHit) {
            CurTime += iDeltaTime;
            if (CurTime>TrailRendererTime) {
                GotFeverManager.Instance.RemoveGotFever(this);
            }
        }
    }

    //------------------------------
    // フィーバーゲージを入手
    //------------------------------
    public bool ShowGotFever(Vector2 iFrom,GotFever.OnHitDelegate iOnHit) {
        gameObject.SetActive(true);
        transform.localPosition = iFrom;

        // コントロールポイントのY
        float MyControofY = iFrom.y+GameSettings.GOTFEVER_EFFECT_CONTROLOFFSETY;
        // 速度を変える
        BezierTime = GameSettings.GOTFEVER_EFFECT_TIMEBASE+iFrom.y*GameSettings.GOTFEVER_EFFECT_TIMEADD;

        // The control point has a fixed x of 300 and a y offset from the start; the duration above
        // scales linearly with the start height.
        MyBezier.Initialize(iFrom.x,iFrom.y,300f,MyControofY,GameSettings.FEVER_TARGETPOS.x,GameSettings.FEVER_TARGETPOS.y);

        CurTime = 0f;
        IsHit = false;

        TailParticle.startLifetime = 0.5f;
        GetComponent<ParticleSystem>().Play();
        FlashParticle.Emit(1);

        OnHit = iOnHit;

        // Always reports success; the manager's slot search decides whether a pickup is available.
        return true;
    }

    //======================================================================
    // デリゲード
    //======================================================================
    public delegate void OnHitDelegate(GotFever iGotFever);
}
