/*
 * Plays the game-clear sequence on wall-clock time after Show. Once CLEARANIMATION_FIREWORKS_START
 * seconds pass, it makes the one-time result calls on the blocks, layer objects, header and
 * footer. It then launches fireworks at random spots every CLEARANIMATION_FIREWORKS_INTERVAL
 * seconds until CLEARANIMATION_FIREWORKS_COUNT have been launched. Timing uses Time.time inside
 * Unity's own Update, so it does not depend on the GameManager update chain.
 */
using UnityEngine;

public class GameClearAnimation : MonoBehaviour {

    public static GameClearAnimation Instance { get; private set; }

    private bool IsShow;
    private float ShowTime;
    private int lastShownCount;
    private bool IsFellBlocks;


    void Awake() {
        Initialize();
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Initialize() {
        NetLog.Log.d("GameClearAnimation.Initialize");
        Instance = this;
        IsShow = false;
        IsFellBlocks = false;
    }

    /// <summary>
    /// 終了
    /// </summary>
    public void FinalizeManager() {
        IsShow = false;
        IsFellBlocks = false;
    }

    /// <summary>
    /// 表示
    /// </summary>
    public void Show() {
        NetLog.Log.d("GameClearAnimation.Show");
        IsShow = true;
        ShowTime = Time.time;
        lastShownCount = 0;
        IsFellBlocks = false;

    }

    void Update() {
        if (IsShow) {
            float  MySpanTime = Time.time-ShowTime;
            if (MySpanTime>=GameSettings.CLEARANIMATION_FIREWORKS_START) {
                PlayGameClearAnimation();
                // Counts how many fireworks are due so far, which lets a long frame catch up.
                // Example with a start of 1, an interval of 0.5 and 2.2 seconds elapsed: 1.2/0.5
                // truncates to 2, plus 1 gives 3 due.
                int ShowCount = (int)((MySpanTime-GameSettings.CLEARANIMATION_FIREWORKS_START)/GameSettings.CLEARANIMATION_FIREWORKS_INTERVAL)+1;
                if (ShowCount>lastShownCount) {
                    for (int i=lastShownCount;i<ShowCount;i++) {
                        ShowFireWorksParticle();
                    }
                    lastShownCount = ShowCount;
                    if (lastShownCount>=GameSettings.CLEARANIMATION_FIREWORKS_COUNT) {
                        IsShow = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// アニメーション開始
    /// </summary>
    public void PlayGameClearAnimation() {
        // IsFellBlocks makes this run only once per Show, even though Update calls it every frame
        // after the start time.
        if (!IsFellBlocks) {
            IsFellBlocks = true;
            ColorBlockManager.Instance.FallBlocksForResult();
            LayerObjectManager.Instance.FreeAllLayerObjects();
            ShimobeManager.Instance.InitializeForResult();
            GameManager.Instance.SetHeaderVisible(false);
            GameFooter.Instance.HideFooter(true,null);

        }
    }

    /// <summary>
    /// 花火表示
    /// </summary>
    private void ShowFireWorksParticle() {
        // X spans 40% of the screen width on each side, and Y runs from 15% below to 35% above;
        // both are shifted by the negative of GameManager.BLOCK_POS.
        Vector3 MyPos = new Vector3(
            UnityEngine.Random.Range(GameSettings.SCREEN_WIDTH*-0.4f,GameSettings.SCREEN_WIDTH*0.4f)-GameManager.BLOCK_POS.x,
            UnityEngine.Random.Range(GameSettings.SCREEN_HEIGHT*-0.15f,GameSettings.SCREEN_HEIGHT*0.35f)-GameManager.BLOCK_POS.y,
            0
        );
        ParticleManager.Instance.Play("ClearFire",MyPos,null,0,string.Empty);
    }
}
