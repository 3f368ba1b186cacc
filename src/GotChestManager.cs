/*
 * Keeps up to MAX_CHEST_COUNT flying chest effects in fixed slots. Each one is created from a
 * prefab in the first empty slot on demand and destroyed when it reports back. Initialize runs as
 * a coroutine step in GameManager's chained start-up: the slot array exists as soon as
 * StartCoroutine returns, and the next step is triggered one frame later.
 */
using UnityEngine;
using System.Collections;

public class GotChestManager : MonoBehaviour {

    public static GotChestManager Instance { get; private set; }

    private GotChest[] GotChests;

    void Awake() {
        Instance = this;
    }

    //------------------------------
    // GameManager::Update()
    //------------------------------
    public void UpdateGameManager(float iDeltaTime) {
        // Empty slots are skipped, because chests finish and free their slots in any order.
        for (int i =0;i<GameSettings.MAX_CHEST_COUNT;i++) {
            if (GotChests[i]!=null) {
                GotChests[i].UpdateGameManager(iDeltaTime);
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
        // This runs synchronously inside StartCoroutine, so UpdateGameManager and ShowGotChest can
        // be used as soon as Initialize returns.
        GotChests = new GotChest[GameSettings.MAX_CHEST_COUNT];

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
        NetLog.Log.d("GotChestManager.StartGame");
    }

    //------------------------------
    // 宝箱を入手
    //------------------------------
    public bool ShowGotChest(Vector2 iFrom,EnemyData.ENEMY_CHEST iChestData,GotChest.OnHitDelegate iOnHit) {
        for (int i =0;i<GameSettings.MAX_CHEST_COUNT;i++) {
            if (GotChests[i]==null) {
                InitializeGotChest(i,iFrom);
                GotChests[i].ShowGotChest(iFrom,iChestData,iOnHit);
                return true;
            }
        }
        // All slots are busy: no effect is shown and the caller gets false.
        return false;
    }

    //------------------------------
    // 宝箱を消す
    //------------------------------
    public void RemoveGotChest(int iIndex) {
        // Called by the chest itself from its own UpdateGameManager. Unity defers the destruction
        // to the end of the frame, and the emptied slot can be taken by the next ShowGotChest.
        Destroy(GotChests[iIndex].gameObject);
        GotChests[iIndex] = null;
    }

    //------------------------------
    // 宝箱をInitialize
    //------------------------------
    private void InitializeGotChest(int iIndex, Vector2 iFrom) {
        GameObject ChildObject = Instantiate(Resources.Load("Prefabs/Game/Particles/GotChest")) as GameObject;
        ChildObject.transform.SetParent(gameObject.transform);
        ChildObject.transform.localPosition = iFrom;
        GotChests[iIndex] = ChildObject.GetComponent<GotChest>();
        GotChests[iIndex].Initialize(iIndex);
    }

}
