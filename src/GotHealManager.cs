/*
 * Pools GotHeal effects in up to MAX_HEAL_COUNT slots. It pre-creates DEFAULT_HEAL_COUNT of them
 * during start-up and adds more only when every existing one is busy. Slots fill from index 0
 * upward and are never cleared, so the occupied slots always form a contiguous prefix of the
 * array. Both show methods pick the first inactive existing instance, otherwise create one in the
 * first empty slot, and return false only when all MAX_HEAL_COUNT are active.
 */
using UnityEngine;
using System.Collections;

public class GotHealManager : MonoBehaviour {

    public static GotHealManager Instance { get; private set; }

    private GotHeal[] GotHeals;

    void Awake() {
        Instance = this;
    }

    //------------------------------
    // GameManager::Update()
    //------------------------------
    public void UpdateGameManager(float iDeltaTime) {
        for (int i =0;i<GameSettings.MAX_HEAL_COUNT;i++) {
            if (GotHeals[i]!=null) {
                GotHeals[i].UpdateGameManager(iDeltaTime);
            } else {
                // Stopping at the first empty slot still reaches every instance, because the
                // occupied slots form a prefix.
                break;
            }
        }
    }

    //------------------------------
    // 初期化
    //------------------------------
    public void Initialize() {
        StartCoroutine(InitializeCo());
    }

    //------------------------------
    // 初期化時に使用するコルーチン
    //------------------------------
    private IEnumerator InitializeCo() {
        GotHeals = new GotHeal[GameSettings.MAX_HEAL_COUNT];
        // DEFAULT_HEAL_COUNT must not exceed MAX_HEAL_COUNT, which is the array length.
        for (int i = 0;i<GameSettings.DEFAULT_HEAL_COUNT;i++) {
            InitializeGotHeal(i);
        }

        // The array and the pre-created instances exist before this yield; the next start-up step
        // runs one frame later.
        yield return 0; // 最初に処理を一回挟む
        // 次の初期化IDを実行
        GameManager.Instance.DoNextInitializeStep();
    }

    //------------------------------
    // 終了
    //------------------------------
    public void FinalizeManager() {

    }

    //------------------------------
    // 開始
    //------------------------------
    public void StartGame() {
        NetLog.Log.d("GotHealManager.StartGame");
    }

    //------------------------------
    // 回復POINTを入手
    //------------------------------
    public bool ShowGotHeal(Vector2 iFrom,int iHealPoint,GotHeal.OnHitDelegate iOnHit) {
        for (int i =0;i<GameSettings.MAX_HEAL_COUNT;i++) {
            // すでに要素に存在している
            if (GotHeals[i]!=null) {
                // そいつがアクティブじゃない場合は使いまわし
                if (!GotHeals[i].IsActive) {
                    // Reuse keeps the existing object, and ShowGotHeal rewrites its whole flight
                    // setup.
                    GotHeals[i].ShowGotHeal(iFrom,iHealPoint,iOnHit);
                    return true;
                }
            } else { // 要素がない場合は新しく作る
                // The first null slot comes after every occupied slot, so each new instance
                // extends the prefix.
                InitializeGotHeal(i);
                GotHeals[i].ShowGotHeal(iFrom,iHealPoint,iOnHit);
                return true;
            }
        }
        // All MAX_HEAL_COUNT instances are in flight, so this heal is not shown.
        return false;
    }

    //------------------------------
    // 回復POINTを入手
    //------------------------------
    public bool ShowGotEnemyHeal(LayerObject iTargetEnemy,int iHealPoint,GotHeal.OnHitDelegate iOnHit) {
        for (int i =0;i<GameSettings.MAX_HEAL_COUNT;i++) {
            // すでに要素に存在している
            if (GotHeals[i]!=null) {
                // そいつがアクティブじゃない場合は使いまわし
                if (!GotHeals[i].IsActive) {
                    GotHeals[i].ShowGotEnemyHeal(iTargetEnemy,iHealPoint,iOnHit);
                    return true;
                }
            } else { // 要素がない場合は新しく作る
                // Uses the same slot rules as ShowGotHeal, with the curve running from the target
                // position to the enemy.
                InitializeGotHeal(i);
                GotHeals[i].ShowGotEnemyHeal(iTargetEnemy,iHealPoint,iOnHit);
                return true;
            }
        }
        return false;
    }

    //------------------------------
    // 回復POINTをInitialize
    //------------------------------
    private void InitializeGotHeal(int iIndex) {
        GameObject ChildObject = Instantiate(Resources.Load("Prefabs/Game/Particles/GotHeal")) as GameObject;
        ChildObject.transform.SetParent(gameObject.transform);
        // Starts at the origin; the show call then sets the real start position.
        ChildObject.transform.localPosition = Vector2.zero;
        GotHeals[iIndex] = ChildObject.GetComponent<GotHeal>();
        GotHeals[iIndex].Initialize();
    }

}
