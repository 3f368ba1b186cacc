/*
 * Shows a random tip for a dungeon and a win or loss result. ShowRandomTips picks the tip, shows
 * its text and the title matching its type, and sets the scale to zero. StartAnimation then scales
 * the object to one over 0.6 seconds with an easeOutBack curve and calls the stored delegate when
 * the tween ends.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tips制御
/// </summary>
public class Tips : MonoBehaviour
{
	// シングルトン
	public static Tips Instance;

	public Text TipsText;
    public GameObject TipsTitleLosearea;
	public GameObject TipsTitleLose;
	public GameObject TipsTitleWin;

	// 次シーン再生デリゲート
	public delegate void OnEndAnimation();
	public OnEndAnimation OnEndAnimationDelegate { get; private set; }

	/// <summary>
	/// 初期化
	/// </summary>
	void Awake()
	{
		HideTips();
	}

	/// <summary>
	/// Tipsをランダムに設定し、表示する
	/// </summary>
	public void ShowRandomTips( DungeonData.DUNGEON_DATA iDungeonData, bool iIsWin )
	{
		TipsData.TIPS_DATA lData = TipsData.GetRandomTips( iDungeonData, iIsWin );
		// An empty tip hides the text and all titles instead of showing a blank box.
		if ( lData.tips != string.Empty ) {
			SetTips( lData );
		} else {
			HideTips();
		}

		// スケールを0にしておく（アニメーションでScaleが0⇒1になる）
		transform.localScale = Vector3.zero;
	}

	/// <summary>
	/// アニメーションを開始する
	/// </summary>
	/// <param name="iOnEndAnimation"></param>
	public void StartAnimation( OnEndAnimation iOnEndAnimation )
	{
		OnEndAnimationDelegate		= iOnEndAnimation;

		transform.localScale	= Vector3.zero;
		// The end callback fires only through OnEndScaleAnimation after the scale tween completes.
		LeanTween.scale( gameObject, new Vector3( 1.0f, 1.0f, 1.0f ), 0.6f ).setEase( LeanTweenType.easeOutBack ).setOnComplete( OnEndScaleAnimation );
	}

	/// <summary>
	/// スケールアニメーション終了時のコールバック
	/// </summary>
	private void OnEndScaleAnimation()
	{
		if ( OnEndAnimationDelegate != null ) {
			OnEndAnimationDelegate();
		}
	}

	/// <summary>
	/// Tipsを非表示にする
	/// </summary>
	public void HideTips()
	{
		if ( TipsText != null ) {
			TipsText.gameObject.SetActive( false );
		}

		// The titles are touched only when all three are assigned.
		if ( TipsTitleLosearea != null && TipsTitleLose != null && TipsTitleWin != null ) {
			TipsTitleLosearea.SetActive( false );
			TipsTitleLose.SetActive( false );
			TipsTitleWin.SetActive( false );
		}
	}

	/// <summary>
	/// Tipsを設定する
	/// </summary>
	private void SetTips( TipsData.TIPS_DATA iValue )
	{
        NetLog.Log.d("Tips.SetTips...", iValue.tips, iValue.type, TipsText);

		if ( TipsText != null ) {
			TipsText.gameObject.SetActive( true );
			TipsText.text = iValue.tips;
			// The text stays active only for a non-empty tip.
			TipsText.gameObject.SetActive( iValue.tips != string.Empty );

			if ( TipsTitleLosearea != null && TipsTitleLose != null && TipsTitleWin != null ) {
	            // Each type string switches on at most one title; any other type leaves all three
	            // hidden.
	            TipsTitleLosearea.SetActive(iValue.type == "losearea");
				TipsTitleLose.SetActive( iValue.type == "lose" );
				TipsTitleWin.SetActive( iValue.type == "win" );
			}
		}
	}
}
