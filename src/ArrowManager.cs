/*
 * Fires a volley of arrows at random colour blocks, keeping ARROW_VIEWCOUNT Arrow instances on
 * screen and firing ARROW_SHOWCOUNT in total. InitializeGame builds the pool from a prefab, and
 * Show fires every pooled arrow with staggered delays. Each arrow's hit callback either relaunches
 * a free arrow or, once all arrows have landed, calls the caller's completion delegate and stops
 * updating. ShownCount and HitCount are shared by ShowOne and OnHitArrow and reset by each Show.
 */
using UnityEngine;

public class ArrowManager : MonoBehaviour {
    public static ArrowManager Instance;

    private Arrow[] Arrows;

    private ArrowManager.OnHitAndDelete OnHitAndDeleteDelegate;

    private int ShownCount;
    private int HitCount;
    private bool IsActive = false;

    //---------------------------------------------------------------------
    // protected/private
    //---------------------------------------------------------------------
    void Awake() {
        Instance = this;
    }

    //---------------------------------------------------------------------
    // public
    //---------------------------------------------------------------------
    //------------------------------
    // 初期化
    //------------------------------
    public void InitializeGame() {
        IsActive = false;
        // InitializeGame must run before Show or UpdateGameManager, because both index this array
        // without a null check.
        Arrows = new Arrow[GameSettings.ARROW_VIEWCOUNT];
        for (int i = 0;i<GameSettings.ARROW_VIEWCOUNT;i++) {
            GameObject ChildObject = Instantiate(Resources.Load("Prefabs/Game/Arrow")) as GameObject;
            Arrows[i] = ChildObject.GetComponent<Arrow>();
            Arrows[i].InitializeGame(this);
        }
    }

    //------------------------------
    // 終了
    //------------------------------
    public void FinalizeManager() {
        IsActive = false;
        if (Arrows!=null) {
            for (int i = 0;i<GameSettings.ARROW_VIEWCOUNT;i++) {
                if (Arrows[i]!=null) {
                    Arrows[i].FinalizeManager();
                }
            }
        }
        Arrows = null;
        OnHitAndDeleteDelegate = null;
    }

    //------------------------------
    // GameManager::Update()
    //------------------------------
    public void UpdateGameManager(float iDeltaTime) {
        if (IsActive) {
            for (int i = 0;i<GameSettings.ARROW_VIEWCOUNT;i++) {
                if (Arrows[i].IsActive) {
                    Arrows[i].UpdateGameManager(iDeltaTime);
                }
            }
        }
    }

    //------------------------------
    // 準備
    //------------------------------
    public void Show(ArrowManager.OnHitAndDelete iOnHitAndDelete) {
        NetLog.Log.d("ArrowManager.Show");
        OnHitAndDeleteDelegate = iOnHitAndDelete;
        IsActive = true;
        ShownCount = 0;
        HitCount = 0;
        for (int i = 0;i<GameSettings.ARROW_VIEWCOUNT;i++) {
            // The slot index doubles as the wait count, so arrow i starts after i*0.03 seconds. If
            // ARROW_SHOWCOUNT is below ARROW_VIEWCOUNT, the cap in ShowOne leaves the remaining
            // slots idle.
            ShowOne(i,i);
        }
    }

    //------------------------------
    // 1つ表示する
    //------------------------------
    void ShowOne(int iPosIndex = -1,int iWaitCount = 0) {
        // Caps the total number launched per Show at ARROW_SHOWCOUNT.
        if (ShownCount>=GameSettings.ARROW_SHOWCOUNT) {
            return;
        }

        NetLog.Log.d("ArrowManager.ShowOne");
        // With the default -1, takes the first hidden arrow; if none is hidden, nothing is
        // launched and ShownCount stays unchanged.
        if (iPosIndex==-1) {
            for (int i = 0;i<GameSettings.ARROW_VIEWCOUNT;i++) {
                if (!Arrows[i].IsActive) {
                    iPosIndex = i;
                    break;
                }
            }
        }

        if (iPosIndex!=-1) {
            Vector3 Pos = ColorBlockManager.Instance.GetRandomColorBlock().GetPos();
            Arrows[iPosIndex].Show(Pos,iWaitCount,OnHitArrow);
            ShownCount++;
        }
    }

    //------------------------------
    // 矢印が当たったとき
    //------------------------------
    void OnHitArrow(Arrow iArrow) {
        HitCount++;

        // Example with ARROW_VIEWCOUNT 3 and ARROW_SHOWCOUNT 5: three arrows launch at once, hits
        // 1 and 2 launch the fourth and fifth, hits 3 and 4 hit ShowOne's cap, and hit 5 fires the
        // delegate.
        if (HitCount>=GameSettings.ARROW_SHOWCOUNT) {
            if (OnHitAndDeleteDelegate!=null) {
                OnHitAndDeleteDelegate();
            }
            IsActive = false;
        } else {
            // The arrow that just hit has already hidden itself, so the scan in ShowOne finds at
            // least that slot.
            ShowOne(-1,0);
        }
    }
    //======================================================================
    // デリゲード
    //======================================================================
    public delegate void OnHitAndDelete();
}
