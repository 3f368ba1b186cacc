/*
 * Animates a heal-point particle along a Bezier curve in one of two directions. ShowGotHeal flies
 * it from a given point to GameSettings.GOTHEAL_TARGETPOS; ShowGotEnemyHeal flies it from
 * GOTHEAL_TARGETPOS to an enemy's position taken at launch. Instances are pooled: IsActive marks
 * one as in use and is cleared after the trail fades, without destroying the object.
 * UpdateGameManager moves each run through three phases: a countdown of GOTHEAL_WAIT_COUNT frames
 * with the tail lifetime at zero, the flight along the curve, and a wait of the TrailRenderer's
 * time. OnHit fires on arrival and can read HealPoint and TargetEnemy.
 */
using UnityEngine;

public class GotHeal : MonoBehaviour {

    public bool IsActive { get; private set; } = false;
    public int HealPoint { get; private set; } = 0;

    /// <summary>
    /// Set only by ShowGotEnemyHeal; ShowGotHeal leaves whatever value was there before.
    /// </summary>
    public LayerObject TargetEnemy { get; private set; } = null;

    private GotHeal.OnHitDelegate OnHit;

    private float CurTime;
    private bool IsHit;
    private ParticleSystem TailParticle;
    private ParticleSystem FlashParticle;
    private bool IsInitialized = false;
    /// <summary>
    /// Frames left before the flight starts; each Show call resets it.
    /// </summary>
    private int InitializeWait;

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
        IsActive = false;
        IsInitialized = false;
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
        IsActive = false;
        OnHit  = null;
        gameObject.SetActive(false);
    }

    //------------------------------
    // GameManager::Update()
    //------------------------------
    public void UpdateGameManager(float iDeltaTime) {
        if (IsActive) {

            // 最初の数フレームはパーティクルが始まらないため初期化がうまくいかないので1フレーム待つ
            if (!IsInitialized) {
                InitializeWait--;
                // Example with GOTHEAL_WAIT_COUNT 2: the first update leaves 1, and the second
                // reaches 0 and initializes. That second update also moves along the curve,
                // because the flight block follows in the same frame.
                if (InitializeWait==0) {
                    IsInitialized = true;
                    // Reset so that the waiting frames do not count toward the flight time.
                    CurTime = 0f;
                    // The tail was held at lifetime 0 during the wait; restoring it here starts
                    // the visible tail together with the flash.
                    TailParticle.startLifetime = 0.5f;
                    FlashParticle.Emit(1);
                }
            }
            // ベジェ曲線の移動
            if (IsInitialized&&!IsHit) {
                CurTime += iDeltaTime;
                float MyPer = CurTime/BezierTime;
                if (MyPer>1f) {
                    MyPer = 1f;
                    if (!IsHit) {
                        IsHit = true;
                        CurTime = 0f;
                        GetComponent<ParticleSystem>().Stop();
                        if (OnHit!=null) {
                            OnHit(this);
                        }
                    }
                }
                transform.localPosition = MyBezier.GetPointByPer(MyPer);
            } else if (IsHit) {
                CurTime += iDeltaTime;
                if (CurTime>TrailRendererTime) {
                    // Frees the pooled instance for GotHealManager to reuse; the object is not
                    // destroyed.
                    IsActive = false;
                    gameObject.SetActive(false);
                }
            }
        }
    }

    //------------------------------
    // 回復POINTを入手
    //------------------------------
    public bool ShowGotHeal(Vector2 iFrom,int iHealPoint,GotHeal.OnHitDelegate iOnHit) {
        // An instance that is already active is left untouched; the manager only calls this on
        // inactive or newly created ones.
        if (!IsActive) {
            IsActive = true;
            HealPoint = iHealPoint;
            gameObject.SetActive(true);
            transform.localPosition = iFrom;
            IsInitialized = false;
            InitializeWait = GameSettings.GOTHEAL_WAIT_COUNT;

            // コントロールポイントのY
            float MyControofY = iFrom.y+GameSettings.GOTHEAL_EFFECT_CONTROLOFFSETY;
            // 速度を変える
            BezierTime = GameSettings.GOTHEAL_EFFECT_TIMEBASE+iFrom.y*GameSettings.GOTHEAL_EFFECT_TIMEADD;

            MyBezier.Initialize(iFrom.x,iFrom.y,300f,MyControofY,GameSettings.GOTHEAL_TARGETPOS.x,GameSettings.GOTHEAL_TARGETPOS.y);

            CurTime = 0f;
            IsHit = false;

            // Held at zero until the countdown in UpdateGameManager ends.
            TailParticle.startLifetime = 0f;
            GetComponent<ParticleSystem>().Play();

            OnHit = iOnHit;
        }
        return true;
    }

    //------------------------------
    // 回復POINTを入手
    //------------------------------
    public bool ShowGotEnemyHeal(LayerObject iTargetEnemy,int iHealPoint,GotHeal.OnHitDelegate iOnHit) {
        if (!IsActive) {
            IsActive = true;
            TargetEnemy = iTargetEnemy;
            HealPoint = iHealPoint;
            gameObject.SetActive(true);
            transform.localPosition = GameSettings.GOTHEAL_TARGETPOS;
            IsInitialized = false;
            InitializeWait = GameSettings.GOTHEAL_WAIT_COUNT;

            // コントロールポイントのY

            Vector2 Pos = iTargetEnemy.GetPos();
            // The enemy position is read only once, so the curve ends where the enemy stood at
            // launch. The timing uses the enemy's y rather than the start's.
            float MyControofY = Pos.y+GameSettings.GOTHEAL_EFFECT_CONTROLOFFSETY;
            // 速度を変える
            BezierTime = GameSettings.GOTHEAL_EFFECT_TIMEBASE+Pos.y*GameSettings.GOTHEAL_EFFECT_TIMEADD;

            MyBezier.Initialize(GameSettings.GOTHEAL_TARGETPOS.x,GameSettings.GOTHEAL_TARGETPOS.y,300f,MyControofY,Pos.x,Pos.y);

            CurTime = 0f;
            IsHit = false;

            TailParticle.startLifetime = 0f;
            GetComponent<ParticleSystem>().Play();

            OnHit = iOnHit;
        }
        return true;
    }

    //======================================================================
    // デリゲード
    //======================================================================
    public delegate void OnHitDelegate(GotHeal iGotHeal);
}
