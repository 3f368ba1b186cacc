/*
 * Shows a single speech balloon above a boss position. ShowBalloon accepts a message only when the
 * balloon is idle: it activates the target, switches the image by type, and parks the object
 * off-screen. It then starts a coroutine that waits for the end of the frame, clamps x, and pops
 * the balloon in with LeanTween. Update hides it after 2.5 s of Time.time. HideBalloon shrinks it,
 * and OnHided deactivates it, clears IsHiding and calls the stored callback. IsShow and IsHiding
 * together mark the balloon as busy, and BossBalloonManager reads this through GetIsExistBalloon.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class BossBalloon : MonoBehaviour
{
    /// <summary>
    /// The integer value of each member is passed to ImageSwitcher.ChangeImage, so member order
    /// must match the image order there.
    /// </summary>
    public enum BossBalloonType
    {
        info,
        normal,
        angry,
        sleepy
    }

    /// <summary>
    /// Instance is set in Start. With several balloons it refers to whichever one ran Start last.
    /// </summary>
    public static BossBalloon Instance;
    public delegate void OnShownBossBalloon();

    const float MESSAGE_DISP_TIME       = 2.5f;

    [SerializeField]
    GameObject BalloonTarget;
    [SerializeField]
    Text MessageText;
	[SerializeField]
	ImageSwitcher BalloonImage;

    bool IsShow;
    bool IsHiding;

    float StartShowTime;

    OnShownBossBalloon           OnShownBossBalloonDelegate;

    // Use this for initialization
    void Start()
    {
        Instance = this;
        MessageText.text = string.Empty;
        IsShow = false;
    }

    // Update is called once per frame
    void Update()
    {
        // Skip sets StartShowTime to 0, so the elapsed time passes 2.5 on the next frame and the
        // hide starts.
        if (IsShow && Time.time - StartShowTime > MESSAGE_DISP_TIME)
        {
            this.HideBalloon();
        }
    }

    public void InitializeGame()
    {
        IsShow = false;
        IsHiding = false;
        BalloonTarget.SetActive(false);
    }

    public bool GetIsExistBalloon()
    {
        // This stays true from ShowBalloon until OnHided runs.
        return IsShow || IsHiding;
    }


    /// <summary>
    /// ボスのバルーンを表示。
    /// </summary>
    /// <param name="iBossBalloonType"></param>
    /// <param name="iMessage"></param>
    /// <param name="iPos"></param>
    /// <param name="iOnShownBossBalloon"></param>
    public
    void ShowBalloon(BossBalloonType iBossBalloonType, string iMessage, Vector3 iPos, OnShownBossBalloon iOnShownBossBalloon)
    {
        // Only one message is shown at a time; a call made while the balloon is visible or hiding
        // is dropped and its callback is never called.
        if (!IsShow && !IsHiding)
        {
            IsShow = true;
            StartShowTime = Time.time;
            OnShownBossBalloonDelegate = iOnShownBossBalloon;
            BalloonTarget.SetActive(true);
			
			// 吹き出しの画像を切り替え
			BalloonImage.ChangeImage( (int)iBossBalloonType );

            // Literal backslash-n sequences in the message data become real line breaks.
            MessageText.text = iMessage.Replace("\\n", "\n");
            // The object is parked far left so it is not seen at its old spot during the frame
            // before the coroutine places it.
            this.gameObject.transform.localPosition = new Vector3(-2560.0f, 0.0f, 0.0f);          //窓の外へ
            StartCoroutine(ShowBalloonCo(iBossBalloonType, iMessage, iPos, iOnShownBossBalloon));
        }
    }


    /// <summary>
    /// ダメージ床等、座標が固定ぽいところに表示する場合に使う
    /// </summary>
    /// <param name="iBossBalloonType"></param>
    /// <param name="iMessage"></param>
    /// <param name="iPos"></param>
    /// <param name="iOnShownBossBalloon"></param>
    /// <returns></returns>
    private IEnumerator ShowBalloonCo(BossBalloonType iBossBalloonType, string iMessage, Vector3 iPos, OnShownBossBalloon iOnShownBossBalloon)
    {
        // Placement and the pop-in animation run only after the current frame ends.
        yield return new WaitForEndOfFrame();

        // 与えられたポジションを補正して入れるだけ
        Vector3 balloonPos = iPos + new Vector3(0.0f, 200.0f, 0.0f);
        // The x position is clamped so the balloon spans at most -60 to 660. With a half-width of
        // 150, x = 0 becomes 90 and x = 600 becomes 510.
        float hWidth = BalloonImage.GetComponent<RectTransform>().sizeDelta.x * 0.5f;
        if (balloonPos.x - hWidth < -60.0f)
        {
            // 左にはみ出るなら右側に受け入れたとき左にはみ出ないスクロール原点位置に修正
            balloonPos.x = hWidth - 60.0f;
        }
        else if (balloonPos.x + hWidth > 660.0f)    // ここ将来他ユーザーの画面サイズが違ったときのあおり受ける可能性あり
        {
            // 右にはみ出るなら左側に受け入れたとき右にはみ出ないスクロール原点位置に修正
            balloonPos.x = 660.0f - hWidth;
        }
        this.gameObject.transform.localPosition = balloonPos;

        // ボスバルーンのポップアニメーションを追加
        LeanTween.cancel(this.gameObject);
        this.gameObject.transform.localScale = Vector3.zero;

        // AngryだけEaseOutBack
        if (iBossBalloonType != BossBalloonType.angry)
        {
            LeanTween.scale(gameObject, Vector3.one, 0.15f).setEase(LeanTweenType.easeOutQuad);
        }
        else
        {
            LeanTween.scale(this.gameObject, Vector3.one, 0.15f).setEase(LeanTweenType.easeOutBack);
        }
    }

    public void Skip()
    {
        // This only moves the start time. Update performs the hide on its next run.
        StartShowTime = 0.0f;
    }

    public void HideBalloon()
    {
        if (IsShow)
        {
            IsShow = false;
            IsHiding = true;

            // ボスバルーンの消すアニメーションを追加
            LeanTween.cancel(this.gameObject);
            // The scale is reset to one first, so a pop-in that was cancelled midway still shrinks
            // from full size.
            this.gameObject.transform.localScale = Vector3.one;
            LeanTween.scale(this.gameObject, Vector3.zero, 0.1f).setEase(LeanTweenType.easeOutBack).setOnComplete(OnHided);
        }
    }

    private void OnHided()
    {
        BalloonTarget.SetActive(false);
        IsHiding = false;

        // The caller's callback runs only after the shrink has finished and the target is
        // inactive.
        if (OnShownBossBalloonDelegate != null)
        {
            OnShownBossBalloonDelegate();
        }
    }
}
