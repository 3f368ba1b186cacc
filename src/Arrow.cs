/*
 * Moves one pooled arrow in a straight line from a point up and to the right of a target onto that
 * target, then reports the hit. Show sets the start point, direction, distance and a start delay.
 * UpdateGameManager is driven each frame by the owner: it waits out the delay, advances the
 * travelled distance, and on arrival plays the hit effect, hides the arrow, calls the stored
 * callback and shakes the stage. IsActive tells the owner which arrows are free to reuse.
 */
using UnityEngine;

public class Arrow : MonoBehaviour {

    private float DestDistance;
    private float Distance;

    private Vector3 StartPos;

    private Arrow.OnHit OnHitDelegate;
    private Vector3 Dir;

    private float WaitedTime;
    private float WaitTime;
    private float Speed;
    public bool IsActive { get; private set; } = false;

    /// <summary>
    /// Starts true so that UpdateGameManager moves nothing until Show clears it.
    /// </summary>
    private bool IsHit = true;

    //---------------------------------------------------------------------
    // protected/private
    //---------------------------------------------------------------------
    void Awake() {
        Hide();
    }

    //---------------------------------------------------------------------
    // public
    //---------------------------------------------------------------------
    //------------------------------
    // 初期化
    //------------------------------
    public void InitializeGame(ArrowManager iParent) {
        transform.SetParent(iParent.transform);
        Hide();
    }

    //------------------------------
    // 終了
    //------------------------------
    public void FinalizeManager() {
        OnHitDelegate = null;
        Destroy(this.gameObject);
    }

    //------------------------------
    // GameManager::Update()
    //------------------------------
    public void UpdateGameManager(float iDeltaTime) {

        if (IsActive&&!IsHit) {
            WaitedTime += iDeltaTime;
            // WaitedTime keeps growing during flight; only the first frame that crosses WaitTime
            // matters.
            if (WaitedTime >= WaitTime) {
                Distance += Speed * iDeltaTime;
                if (Distance >= DestDistance) {
                    // Clamped so the final position lands exactly on the target rather than past
                    // it.
                    Distance = DestDistance;
                    IsHit = true;
                    ShowHitEffect();
                    // The arrow is hidden before the callback runs, so the manager can pick this
                    // same arrow as a free slot and Show it again from inside the callback. The
                    // position set below then uses the new StartPos with Distance 0.
                    Hide();

                    if (OnHitDelegate!=null) {
                        OnHitDelegate(this);
                    }
                    GameStage.Instance.AddShake(1.5f,0f);
                }
                Vector3 AddPos = Dir * Distance;
                transform.localPosition = StartPos + AddPos;
            }
        }
    }

    //------------------------------
    // 表示
    //------------------------------
    public void Show(Vector3 iTargetPos,int iIndex,Arrow.OnHit iOnHit) {
        NetLog.Log.d("Arrow.Show",iTargetPos,iIndex,iOnHit);
        IsActive = true;
        gameObject.SetActive(true);
        Distance = 0f;
        Vector3 MyStartPos = iTargetPos;
		float MyHeight = 640f-GameManager.BLOCK_POS.y;

        // Both axes get the same offset, so the arrow always comes in at 45 degrees. For example,
        // with BLOCK_POS.y at 0 and a target at y 100, AddX is 640-100+150 = 690, the start is 690
        // right and 690 up, and DestDistance is about 975.8.
        float AddX = MyHeight-MyStartPos.y+150f;
		MyStartPos.x += AddX;
		MyStartPos.y += AddX;
		DestDistance = Vector3.Distance(MyStartPos,iTargetPos);
		StartPos = MyStartPos;
		transform.localPosition = StartPos;

        IsHit = false;

        OnHitDelegate = iOnHit;
        Dir = iTargetPos-MyStartPos;
        Dir.Normalize();

        Speed = GameSettings.ARROW_SPEED;
        WaitedTime= 0f;
        // Staggers the launches: index 3 waits 0.09 seconds before moving.
        WaitTime = iIndex*0.03f;
    }

    //------------------------------
    // ヒットのエフェクト
    //------------------------------
    void ShowHitEffect() {
        string EffectKey = "ArrowExplosion";
        ParticleManager.Instance.Play(EffectKey,transform.localPosition,null,0,string.Empty);
    }

    //------------------------------
    // 非表示
    //------------------------------
    void Hide() {
        IsActive = false;
        gameObject.SetActive(false);
    }

    //======================================================================
    // デリゲード
    //======================================================================
    public delegate void OnHit(Arrow iArrow);
}
