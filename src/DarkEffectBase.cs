/*
 * Fades a black sprite overlay in and out, counting nested show and hide requests. ShowDark tweens
 * the alpha to DARK_ALPHA on the first request, and HideDark tweens it back to zero only when the
 * last request is released. The object deactivates once the fade-out completes.
 */
using UnityEngine;

public class DarkEffectBase : MonoBehaviour {

    private const float DARK_ALPHA = 0.75f;

    public static DarkEffectBase Instance { get; private set; } = null;

    private SpriteRenderer MySpriteRenderer;
    private Color MyColor;
    private Color TargetColor;

    private int ShowCount;

    void Start() {
        // Set in Start rather than Awake, so Instance stays null until this object's first frame.
        Instance = this;
        MySpriteRenderer = this.gameObject.GetComponent<SpriteRenderer>();
        MyColor = new Color(0f,0f,0f,0f);
        TargetColor = new Color(0f,0f,0f,0f);
        ShowCount = 0;
        gameObject.SetActive(false);
    }

    //------------------------------
    // ダークにする
    // ex)Result
    //------------------------------
    public void ShowDark() {
        if (ShowCount ==0) {
            gameObject.SetActive(true);
            TargetColor.a = DARK_ALPHA;
            MyColor = MySpriteRenderer.color;
            // Cancelling stops any running fade-out, so its OnHidden cannot deactivate the overlay
            // after it has been shown again.
            LeanTween.cancel(gameObject);
            LeanTween.color(gameObject,TargetColor,0.1f).setEase(LeanTweenType.easeOutCubic).setOnUpdate(OnUpdate);
        }
        ShowCount++;
        NetLog.Log.d("※※※ DarkEffectBase.ShowDark...",ShowCount);
    }

    //------------------------------
    // ダークを消す
    // ex)Result
    //------------------------------
    public void HideDark() {
        if (ShowCount == 1) {
            TargetColor.a = 0f;
            MyColor = MySpriteRenderer.color;
            LeanTween.cancel(gameObject);
            LeanTween.color(gameObject,TargetColor,0.1f).setOnUpdate(OnUpdate).setOnComplete(OnHidden).setEase(LeanTweenType.easeOutCubic);
        }
        ShowCount--;
        // Extra HideDark calls are absorbed, so the next ShowDark still starts the fade-in from a
        // count of zero.
        if (ShowCount<0) {
            ShowCount = 0;
        }
        NetLog.Log.d("※※※ DarkEffectBase.HideDark...",ShowCount);
    }

    //------------------------------
    // 色のUpdate
    //------------------------------
    private void OnUpdate(Color iColor) {
        MySpriteRenderer.color = iColor;
    }

    //------------------------------
    // 非表示完了
    //------------------------------
    private void OnHidden() {
        gameObject.SetActive(false);
    }
}
