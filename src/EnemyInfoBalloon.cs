/*
 * Shows an enemy explanation balloon with text, the enemy sprite, a shadow sized by the boss flag,
 * and invalid-shield icons, animated through Animator triggers. While it is shown it keeps the
 * game's wait count raised. The count is released in End, after a 0.17 s timer that follows the
 * hide animation. When auto-show was requested, End asks WaveManager to check for further enemy
 * info, which chains balloons one after another. Child objects are looked up by path in Start, so
 * Start must run before ShowBalloon.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyInfoBalloon : MonoBehaviour {
	
	public static EnemyInfoBalloon Instance;

	bool		IsShow;								// 現在表示されてるか
	private Text				MessageTextSp;

    private static Vector3 BOSS_SCALE = new Vector3(0.8f, 0.8f, 1.0f);      // ボスのスケール
    private static Vector3 NORMAL_SCALE = new Vector3(0.6f, 0.6f, 1.0f);    // 通常のスケール値

    private static Vector3 SHADOW_BOSS_SCALE = new Vector3(90.0f, 90.0f, 1.0f); // ボスの影スケール
    private static Vector3 SHADOW_NORMAL_SCALE = new Vector3(67.0f, 67.0f, 1.0f);   // 通常の影スケール

    private Text                MessageTextFeature;             // 性能を表示するだけ
    private Animator            MyAnimator;

    public InvalidSickShields   MyInvalidSickShields;           // 無効盾

    private GameObject			ShadowBG;							// 影
    private GameObject EnemyImage;							// スプライト（FitView同等の画像を表示）
    private Image               AttachEnemyImage;

    private bool				IsAutoShow;							// 自動送りがonの時はtrueを渡して、終了したら自動で続きの処理が動く
    private bool                IsWaveTop;                          // ウェーブIDを先頭から見るならtrue（ボスの時は[暫定処理]）

	
	// Use this for initialization
	void Start () {
		Instance = this;

		// 子要素である手配書o読解表示用の関数を取得
		MessageTextSp 			= base.transform.FindChild("SpBalloon/Text").GetComponent<Text>();

		MessageTextSp.text 		= string.Empty;

        ShadowBG                = base.transform.FindChild("SpBalloon/ShadowBG").gameObject;            // block
        EnemyImage              = base.transform.FindChild("SpBalloon/EnemyImage").gameObject;          // view
        AttachEnemyImage        = EnemyImage.transform.FindChild("AttachEnemyImage").GetComponent<Image>();

        MyAnimator = GetComponent<Animator>();
        IsShow = false;
	}
	
	public void InitializeGame()
	{
        HideBalloon();
		IsShow = false;
	}
	
	public bool GetIsExistBalloon()
	{
		return IsShow;
	}

	// 敵の解説バルーンを表示する
	// iWaveIndex  ウェーブの代表Idを指定
	public void ShowBalloon( Wave.WAVE_ENEMY_DATA iEnemyData, int iWaveIndex, bool iIsAutoShow, bool iIsWaveTop )
	{
        NetLog.Log.i(new object[] { "EnemyInfoBalloon.ShowBalloon", iEnemyData.enemyId, this.IsShow });

        // IsWaveTop is stored even when the balloon is not shown, and End later passes it back to
        // WaveManager.
        IsWaveTop = iIsWaveTop;

        // 説明文を取得する
        string description = EnemyData.GetEnemyDescriptionById(iEnemyData.enemyId, iWaveIndex);

		// 前に解説表示がされていたらスルー(2017/5/22(月)変更)
		if (!this.IsShow && description != string.Empty)
		{
            IsShow = true;
            IsAutoShow = iIsAutoShow;

            MessageTextSp.text = description;
            Sprite spr;
            // TryGetValue leaves spr null when the resource name is missing, so the image gets no
            // sprite.
            SpriteResourceManager.Instance.ShimobeMiddleSpritesPivotFoot.TryGetValue(iEnemyData.weveEnemyWaveData[iWaveIndex].resourceName, out spr);
            AttachEnemyImage.sprite = spr;
            AttachEnemyImage.SetNativeSize();
            // Bosses use 0.8 scale and a 90 shadow. Other enemies use 0.6 and 67.
            EnemyImage.transform.localScale = (iEnemyData.isBoss ? BOSS_SCALE : NORMAL_SCALE);
            ShadowBG.transform.localScale = (iEnemyData.isBoss ? SHADOW_BOSS_SCALE : SHADOW_NORMAL_SCALE);

            // ANIMATION
            MyAnimator.SetTrigger("Show");

            // 無効状態を表示する。
            MyInvalidSickShields.InitializeShields(true, iEnemyData.weveEnemyWaveData[iWaveIndex].invalidShields);


            // Each successful show raises the count once. The matching decrement happens in End
            // through the hide timer.
            GameManager.Instance.IncWaitFreeCount();        // バルーンが消えるまでは時を進めない

            // SE
            SoundManager.Instance.PlaySe("SE_TIPS_SHOW");

            Scenario.Instance.PlayScenario("GameShownEnemyInfo", null);
        }
    }

    public void HideBalloon()
    {
        NetLog.Log.i(new object[] { "EnemyInfoBalloon.HideBalloon", this.IsShow });
        // The animation, timer and sound run only when the balloon is shown. IsShow is cleared at
        // once, before the timer fires.
        if (IsShow)
        {
            MyAnimator.SetTrigger("Hide");
            // OnHidden is called through TimerController 0.17 s later.
            TimerController.Instance.AddTimer(0.17f, OnHidden, null, null);   // アニメーション終了後に後処理を行う
            SoundManager.Instance.PlaySe("SE_TIPS_HIDE");
        }

        IsShow = false;
    }

    /// <summary>
    /// 隠し終えた時に呼び戻す関数
    /// </summary>
    void OnHidden(TimerController.TIMER iTimer)
    {
        End();
    }

	void End()
	{
        GameManager.Instance.DecWaitFreeCount();        // バルーンが消えた、時に進んでよし

        // IsAutoShow keeps the value from the most recent ShowBalloon that displayed.
        if (IsAutoShow)
        {
            WaveManager.Instance.CheckAndShowEnemyInfo(IsWaveTop);
        }
    }
}
