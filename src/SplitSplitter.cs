/*
 * Moves a splitter sprite from one local position to another over one second and hands the target
 * block to the stored callback when the move ends. During each tween step the sprite's
 * sortingOrder is recomputed from its y position. Start registers Instance, finds the child image
 * and hides the object.
 */
using UnityEngine;

/// <summary>
/// ブロックを分割するオブジェクト
/// </summary>
public class SplitSplitter : MonoBehaviour
{
	// シングルトン
	public static SplitSplitter	Instance { get; private set; }

	public delegate void OnComplete( ColorBlock iTarget );

	private SpriteRenderer Image;					// イメージ（SplitSplitter）
	private ColorBlock Target;						// 分割対象のブロック
	public OnComplete OnCompleteDelegate;


	/// <summary>
	/// 初期化
	/// </summary>
	void Start()
	{
		Instance	= this;
		// Depends on a child named SplitSplitterImage with a SpriteRenderer.
		Image		= transform.FindChild( "SplitSplitterImage" ).GetComponent<SpriteRenderer>();
		Hide();
	}

	/// <summary>
	/// 分割オブジェクト表示およびセットアニメーション開始
	/// </summary>
	public void ShowSplitSplitterAnimation( Vector3 iFrom, Vector3 iTo, ColorBlock iTarget, OnComplete iOnComplete )
	{
		gameObject.SetActive( true );
		GetComponent<Animator>().SetTrigger( "splitter" );

		Target = iTarget;
		OnCompleteDelegate = iOnComplete;

		transform.localPosition = iFrom;
		ResetSortingOrder();
		// The move is linear and lasts 1.0 second.
		LeanTween.moveLocal( gameObject, iTo, 1.0f ).setEase( LeanTweenType.linear ).setOnUpdate( OnUpdateMove ).setOnComplete( OnCompleteMove );
	}

	/// <summary>
	/// 分割オブジェクトを非表示
	/// </summary>
	private void Hide()
	{
		gameObject.SetActive( false );
	}

	/// <summary>
	/// 移動のアップデートのたびに呼ばれる
	/// </summary>
	/// <param name="iValue"></param>
	public void OnUpdateMove( float iValue )
	{
		ResetSortingOrder();
	}

	/// <summary>
	/// 移動の終了時に呼ばれる
	/// </summary>
	public void OnCompleteMove()
	{
		// The object stays active after the move; only Start hides it.
		if ( OnCompleteDelegate != null ) {
			OnCompleteDelegate( Target );
		}
	}

	/// <summary>
	/// SortingOrderを再計算する
	/// </summary>
	private void ResetSortingOrder()
	{
		// The cast truncates, so y = 350 gives 3 and sortingOrder becomes (BLOCKCOUNT_Y - 3) * 10;
		// a lower position gets a higher order and draws in front.
		int lSortingOrder = (int)( transform.localPosition.y / 100.0f );
		Image.sortingOrder = ( GameSettings.BLOCKCOUNT_Y - lSortingOrder ) * 10;
	}
}
