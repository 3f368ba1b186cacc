/*
 * Shows the fever-end countdown digit. UpdateLeftTime takes the remaining seconds on each call and
 * acts only when the whole-second value changes and is 5 or less. It then sets the digit sprite
 * and fires the Animator Show trigger. Hide resets the remembered value so the next update
 * redraws.
 */
using UnityEngine;

/// <summary>
/// フィーバー終了時のカウントダウン表示（5-0）を制御発生させる。
/// </summary>
public class FeverCountDown : MonoBehaviour
{

	// Use this for initialization
	public static FeverCountDown Instance;

    private Animator Anim;
    private SpriteRenderer NumSprite;

    // 度々看視したくないので前回アップデート時の値保存しておく うまく書けば不要かな
    int LastUpdateLeftTime;

	void Start ()
    {
        Instance = this;
        Anim = this.GetComponent<Animator>();
        this.NumSprite = this.transform.FindChild("ow5").GetComponent<SpriteRenderer>();

        this.Hide();
	}

    public void Hide()
    {
        // int.MaxValue never matches a real second, so the next UpdateLeftTime always sees a
        // change.
        this.LastUpdateLeftTime = int.MaxValue;	// 大きな数は表示しない
        this.Anim.SetTrigger("Hide");    // 簡易アニメ:数値上に飛んでいく
    }

    /*
		// 数値を表示してアニメさせる
	 */
    public void ShowNumAnim(int iNum)
    {
			// 座標見ないとわからないけど5-1に向かうようだ
		this.NumSprite.sprite = SpriteResourceManager.Instance.NumbersSpriteGP3OW[iNum];
        this.Anim.SetTrigger("Show");    // 簡易アニメ:数値上に飛んでいく
    }

    public void UpdateLeftTime(float iLeftTime)
    {
        // FEVER常態でいてもいいけど、5秒以上は画像五枚以上必要となる。
        if ((int)iLeftTime != LastUpdateLeftTime)
        {
            LastUpdateLeftTime = (int)iLeftTime;
            if (LastUpdateLeftTime <= 5)  // 数値描画のための異例条件、ウルトラ以外５未満になるはずないし、数値は0じゃない
            {
                this.ShowNumAnim(LastUpdateLeftTime);   // 毎フレーム呼び出しは負担大きいので
            }
        }
    }
}
