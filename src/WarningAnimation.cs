/*
 * Drives a warning Animator through three triggers, with Instance set to the most recently
 * awakened component. Show activates the object and fires Warning. OnEndAnimation clears the shown
 * flag, notifies OnEndDelegate and deactivates the object.
 */
using UnityEngine;

public class WarningAnimation : MonoBehaviour
{
    //クラスのインスタンス
    public static WarningAnimation Instance;

    [SerializeField]
    private Animator WarningAnimator;
    private bool IsShow;

    // イベントデリゲート
    public delegate void OnEnd();
    public OnEnd OnEndDelegate { get; set; }

    private const string BOSSANIMTYPE_WARNING = "Warning";
    private const string BOSSANIMTYPE_STOP = "Stop";
    private const string BOSSANIMTYPE_HIDE = "Hide";

    void Awake()
    {
        Instance = this;
        IsShow = false;
    }

    //ボス演出
    public void Show()
    {
        gameObject.SetActive(true);
        IsShow = true;
        WarningAnimator.SetTrigger(BOSSANIMTYPE_WARNING);
    }

    //指定したときに呼ぶ
    public void OnEndAnimation()
    {
        IsShow = false;
        // The callback runs while the object is still active.
        if (OnEndDelegate != null)
            OnEndDelegate();
        gameObject.SetActive(false);
    }

    public void OnPressWarning()
    {
        // IsShow makes only the first press after Show send Hide; later presses, or presses after
        // Stop or OnEndAnimation, do nothing.
        if (IsShow)
        {
            IsShow = false;
            WarningAnimator.SetTrigger(BOSSANIMTYPE_HIDE);
        }
    }

    //停止
    public void Stop()
    {
        IsShow = false;
        WarningAnimator.Stop();
        WarningAnimator.SetTrigger(BOSSANIMTYPE_STOP);
    }
}
