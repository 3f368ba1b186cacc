/*
 * Holds up to MAX_FEVER_COUNT fever pickups, creating each from a prefab in the first empty slot
 * and destroying it when it finishes. Initialize allocates the slots inside a coroutine, then
 * after one frame hands control to GameManager's next start-up step. UpdateGameManager ticks only
 * the occupied slots, and they can empty in any order.
 */
using UnityEngine;
using System.Collections;

public class GotFeverManager : MonoBehaviour {

    public static GotFeverManager Instance { get; private set; }

    private GotFever[] GotFevers;

    void Awake() {
        Instance = this;
    }

    //------------------------------
    // GameManager::Update()
    //------------------------------
    public void UpdateGameManager(float iDeltaTime) {
        for (int i =0;i<GameSettings.MAX_FEVER_COUNT;i++) {
            if (GotFevers[i]!=null) {
                GotFevers[i].UpdateGameManager(iDeltaTime);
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
        // This executes before StartCoroutine returns, so the array is ready once Initialize
        // returns.
        GotFevers = new GotFever[GameSettings.MAX_FEVER_COUNT];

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
        NetLog.Log.d("GotFeverManager.StartGame");
    }

    //------------------------------
    // ゲージを入手
    //------------------------------
    public bool ShowGotFever(Vector2 iFrom,GotFever.OnHitDelegate iOnHit) {
        for (int i =0;i<GameSettings.MAX_FEVER_COUNT;i++) {
            if (GotFevers[i]==null) {
                InitializeGotFever(i,iFrom);
                GotFevers[i].ShowGotFever(iFrom,iOnHit);
                return true;
            }
        }
        // No slot is empty: nothing is shown and false is returned.
        return false;
    }

    //------------------------------
    // GotFeverを消す
    //------------------------------
    public void RemoveGotFever(GotFever iGotFever) {
        // Matches by reference and scans every slot, because GotFever does not keep its index; an
        // instance that is not found leaves the array unchanged.
        for (int i =0;i<GotFevers.Length;i++) {
            if (GotFevers[i]==iGotFever) {
                // Destroying while GotFever.UpdateGameManager is still on the call stack works
                // because Unity defers destruction to the end of the frame.
                Destroy(GotFevers[i].gameObject);
                GotFevers[i] = null;
            }
        }
    }

    //------------------------------
    // GotFeverをInitialize
    //------------------------------
    private void InitializeGotFever(int iIndex, Vector2 iFrom) {
        GameObject ChildObject = Instantiate(Resources.Load("Prefabs/Game/Particles/GotFever")) as GameObject;
        ChildObject.transform.SetParent(gameObject.transform);
        ChildObject.transform.localPosition = iFrom;
        GotFevers[iIndex] = ChildObject.GetComponent<GotFever>();
        GotFevers[iIndex].Initialize();
    }
}
