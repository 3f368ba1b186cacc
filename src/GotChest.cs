/*
 * Animates a collected chest icon flying along a Bezier curve from where it dropped to a target
 * chosen by chest type, then notifies and removes itself. GotChestManager creates it, calls
 * Initialize with its slot index and then ShowGotChest, and ticks UpdateGameManager each frame. On
 * arrival the chest stops emitting and plays a sparkle and a sound. It then waits the
 * TrailRenderer's time so the trail can fade, and only after that calls OnHit and asks the manager
 * to destroy its slot.
 */
using UnityEngine;

public class GotChest : MonoBehaviour {
    public EnemyData.ENEMY_CHEST MyChestData { get; private set; }

    private GotChest.OnHitDelegate OnHit;

    private float CurTime;
    private bool IsHit;
    private ParticleSystem TailParticle;
    private ParticleSystem FlashParticle;

    private Bezier MyBezier;
    private float TrailRendererTime;
    private float BezierTime;
    /// <summary>
    /// Must equal this object's slot in GotChestManager, because RemoveGotChest destroys by that
    /// index.
    /// </summary>
    private int Index;

    void Awake() {
        MyBezier = new Bezier();
    }

    //------------------------------
    // 初期化
    //------------------------------
    public void Initialize(int iIndex) {
        Index = iIndex;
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
            // The test is strictly greater than 1, so the end of the curve is snapped to
            // explicitly here.
            if (MyPer>1f) {
                MyPer = 1f;
                IsHit = true;
                // The trail wait starts now; the IsHit block below also runs in this same frame
                // and adds this frame's delta.
                CurTime = 0f;
                GetComponent<ParticleSystem>().Stop();
                transform.localPosition = MyBezier.GetPointByPer(MyPer);
                ParticleManager.Instance.Play("GotItemKirakira",transform.localPosition,null,0,string.Empty);
                SoundManager.Instance.PlaySe("SE_GOTCHEST");
            } else {
                transform.localPosition = MyBezier.GetPointByPer(MyPer);
            }
        }
        if (IsHit) {
            CurTime += iDeltaTime;
            if (CurTime>TrailRendererTime) {
                if (OnHit!=null) {
                    OnHit(this);
                }
                // The callback fires before removal, so it can still read MyChestData.
                GotChestManager.Instance.RemoveGotChest(Index);
            }
        }
    }

    //------------------------------
    // 宝箱を入手
    //------------------------------
    public bool ShowGotChest(Vector2 iFrom,EnemyData.ENEMY_CHEST iChestData,GotChest.OnHitDelegate iOnHit) {
        MyChestData = iChestData;
        gameObject.SetActive(true);
        transform.localPosition = iFrom;

        // 宝箱画像
        transform.FindChild("chestImage").GetComponent<SpriteRenderer>().sprite = SpriteResourceManager.Instance.ChestSprites[MyChestData.ctype];

        // コントロールポイントのY
        float MyControofY = iFrom.y+GameSettings.GOTCHEST_EFFECT_CONTROLOFFSETY;
        // 速度を変える
        BezierTime = GameSettings.GOTCHEST_EFFECT_TIMEBASE+iFrom.y*GameSettings.GOTCHEST_EFFECT_TIMEADD;

        // ctype indexes both ChestSprites and GOTCHEST_TARGETPOS, so it must be a valid index into
        // each.
        Vector3 MyTargetPos = GameSettings.GOTCHEST_TARGETPOS[MyChestData.ctype];

        // The middle pair is the control point, with a fixed x of 300 and a y offset from the
        // start. The flight time above grows linearly with the start y.
        MyBezier.Initialize(iFrom.x,iFrom.y,300f,MyControofY,MyTargetPos.x,MyTargetPos.y);

        CurTime = 0f;
        IsHit = false;

        TailParticle.startLifetime = 0.5f;
        GetComponent<ParticleSystem>().Play();
        FlashParticle.Emit(1);

        OnHit = iOnHit;

        return true;
    }

    //======================================================================
    // デリゲード
    //======================================================================
    public delegate void OnHitDelegate(GotChest iGotChest);
}
