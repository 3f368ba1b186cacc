/*
 * Screen transition that closes and opens a rotating square window, built from a transparent
 * centre rectangle and four surrounding bars and driven by LeanTween values between 1 and 0.
 * ShowUFOTransition animates from fully open (1) to closed (0), then shows the indicator, frees
 * memory over two frames and calls the shown callback. HideUFOTransition animates back to open,
 * deactivates the overlay and calls the hidden callback. IsShow is true only while a tween runs,
 * and a request made during a tween is dropped along with its callback.
 */
using UnityEngine;
using System.Collections;
using NetLog;

public class UFOTransition : MonoBehaviour
{
	public delegate void OnShown();
	public delegate void OnHidden();

	/// <summary>
	/// This is set in Awake, so the last instance to wake is the one returned.
	/// </summary>
	public static UFOTransition Instance
	{
		get;
		private set;
	}

	public bool IsShow
	{
		get;
		private set;
	}

	private const float T_SIZE = 1800.0f;
	private const float T_MAX_SIZE = 3000.0f;

	/// <summary>
	/// These are the tween endpoints: MAX_VALUE leaves the window fully open and MIN_VALUE closes
	/// it.
	/// </summary>
	private const float MAX_VALUE = 1.0f;
	private const float MIN_VALUE = 0.0f;

	private GameObject Transition;
	private GameObject Indicator;

	private GameObject RectC;		// 中央の透過部分

	private GameObject RectT;		// 正四辺形の天井部分
	private GameObject RectB;		// 正四辺形の床部分
	private GameObject RectL;		// 正四辺形の左部分
	private GameObject RectR;		// 正四辺形の右部分

	private RectTransform RectTransformC;	// 中央の透過部分

	private RectTransform RectTransformT;	// 正四辺形の天井部分
	private RectTransform RectTransformB;	// 正四辺形の床部分
	private RectTransform RectTransformL;	// 正四辺形の左部分
	private RectTransform RectTransformR;	// 正四辺形の右部分

	// 現在のスケール値を保存

	private Vector2 ScaleC;			// 中央の透過部分

	private Vector2 ScaleT;			// 正四辺形の天井部分
	private Vector2 ScaleB;			// 正四辺形の床部分
	private Vector2 ScaleL;			// 正四辺形の左部分
	private Vector2 ScaleR;			// 正四辺形の右部分

	// アニメーションを毎フレーム行うために現在の値を保存しておく用の変数
	// （transform.localScaleにを一部変更しても他の部分がリセットされるみたいだったのでこの方法を使用）

	private Vector2 APositionT;		// 正四辺形の天井部分
	private Vector2 APositionB;		// 正四辺形の床部分

	private Vector2 APositionL;		// 正四辺形の左部分
	private Vector2 APositionR;		// 正四辺形の右部分

	private OnShown OnShownDelegate = null;
	private OnHidden OnHiddenDelegate = null;





	//=========================================================================================
	// 初期化
	//=========================================================================================


	// 初期化処理
	void Awake()
	{
		Log.d("UFOTransition.Awake");

		Instance = this;

		IsShow = false;

		Transition = transform.FindChild("Transition").gameObject;

		// 最初は表示しない
		Transition.SetActive(false);

		RectC = Transition.transform.FindChild("RectC").gameObject;

		RectT = Transition.transform.FindChild("RectT").gameObject;
		RectB = Transition.transform.FindChild("RectB").gameObject;
		RectL = Transition.transform.FindChild("RectL").gameObject;
		RectR = Transition.transform.FindChild("RectR").gameObject;

		Indicator = transform.FindChild("Indicator").gameObject;

		Indicator.SetActive(false);

		RectTransformC = RectC.GetComponent<RectTransform>();

		RectTransformT = RectT.GetComponent<RectTransform>();
		RectTransformB = RectB.GetComponent<RectTransform>();
		RectTransformL = RectL.GetComponent<RectTransform>();
		RectTransformR = RectR.GetComponent<RectTransform>();

		// Starting sizes and positions are captured so OnUpdateTransition overwrites only the
		// animated component of each vector. For example, the y of APositionL keeps its prefab
		// value.
		ScaleC = RectTransformC.sizeDelta;

		ScaleT = RectTransformT.sizeDelta;
		ScaleB = RectTransformB.sizeDelta;
		ScaleL = RectTransformL.sizeDelta;
		ScaleR = RectTransformR.sizeDelta;

		APositionT = RectTransformT.anchoredPosition;
		APositionB = RectTransformB.anchoredPosition;
		APositionL = RectTransformL.anchoredPosition;
		APositionR = RectTransformR.anchoredPosition;
	}


	//=========================================================================================
	// UFOトランジションの表示
	//=========================================================================================


	// UFOトランジションを表示させ、会話画面を表示する
	public void ShowUFOTransition(OnShown iOnShownDelegate)
	{
		Log.d("UFOTransition.ShowUFOTransition", iOnShownDelegate);

		if((IsShow == false))
		{
			IsShow = true;

			Transition.SetActive(true);
			Indicator.SetActive(false);

			OnShownDelegate = iOnShownDelegate;
			// The open state is applied at once, so the overlay never shows stale sizes before the
			// tween's first update.
			OnUpdateTransition(MAX_VALUE);

			LeanTween.value(gameObject, MAX_VALUE, MIN_VALUE, SystemSettings.Parameters.UFOTRANSITION_SHOWTIME)
				.setEase(LeanTweenType.easeOutQuad)
				.setOnUpdate(OnUpdateTransition)
				.setOnComplete(OnShownUFOTransition);
		}
	}

	// 画面遷移用の土星画像を非表示にして、ローディング画像を表示する
	public void HideUFOTransition(OnHidden iOnHiddenDelegate)
	{
		// This uses the same IsShow guard as ShowUFOTransition, so a hide requested while the show
		// tween is still running is ignored.
		if((IsShow == false))
		{
			IsShow = true;

			Log.d("UFOTransition.HideUFOTransition", iOnHiddenDelegate);

			Transition.SetActive(true);
			Indicator.SetActive(false);

			OnHiddenDelegate = iOnHiddenDelegate;

			LeanTween.value(gameObject, MIN_VALUE, MAX_VALUE, SystemSettings.Parameters.UFOTRANSITION_HIDETIME)
				.setEase(LeanTweenType.easeInQuad)
				.setOnUpdate(OnUpdateTransition)
				.setOnComplete(OnHiddenUFOTransition);
		}
	}

	/// <summary>
	/// At iValue 0.5, scale is 1500, so the centre is 1500x1500. invertScale is 750, which makes
	/// the left and right bars 750 wide and 1500 tall at x = ±750, and the top and bottom bars 3000
	/// wide and 750 tall at y = ±750. At 1 the bars have zero thickness; at 0 the centre vanishes.
	/// </summary>
	public void OnUpdateTransition(float iValue)
	{
		float scale = iValue * T_MAX_SIZE;					// Valueに合わせたスケールの算出(サイズは3000f)

		float invertScale = (T_MAX_SIZE - scale) * 0.5f;	// 上下左右に適用するスケールを算出
		float invertPosition = scale * 0.5f;				// 上下左右に適用する位置を算出

		ScaleC.x = scale;	// 中央の大きさを設定
		ScaleC.y = scale;

		RectTransformC.sizeDelta = ScaleC;

		ScaleL.x = invertScale;								// 左右の大きさを設定
		ScaleL.y = T_MAX_SIZE - (invertScale * 2.0f);

		APositionL.x = -invertPosition;						// 左右の位置を設定

		RectTransformL.sizeDelta = ScaleL;
		RectTransformL.anchoredPosition = APositionL;

		ScaleR.x = invertScale;								// 左右の大きさを設定
		ScaleR.y = T_MAX_SIZE - (invertScale * 2.0f);

		APositionR.x = invertPosition;						// 左右の位置を設定

		RectTransformR.sizeDelta = ScaleL;
		RectTransformR.anchoredPosition = APositionR;

		ScaleT.x = T_MAX_SIZE;								// 上下の大きさを設定
		ScaleT.y = invertScale;

		APositionT.y = invertPosition;						// 上下の位置を設定

		RectTransformT.sizeDelta = ScaleT;
		RectTransformT.anchoredPosition = APositionT;

		ScaleB.x = T_MAX_SIZE;								// 上下の大きさを設定
		ScaleB.y = invertScale;

		APositionB.y = -invertPosition;						// 上下の位置を設定

		RectTransformB.sizeDelta = ScaleB;
		RectTransformB.anchoredPosition = APositionB;

		// Rotation scales with iValue, so the window is turned by the full UFOTRANSITION_ROTATION
		// when open and unrotated when closed.
		Transition.transform.localRotation = Quaternion.Euler(0, 0, SystemSettings.Parameters.UFOTRANSITION_ROTATION * iValue);
	}

	public void OnShownUFOTransition()
	{
		Log.d("UFOTransition.OnShownUFOTransition", OnShownDelegate);
		// IsShow is cleared before UnloadCo calls the shown callback, so that callback can start
		// HideUFOTransition.
		IsShow = false;

		Indicator.SetActive(true);
		StartCoroutine(UnloadCo());
	}
	private IEnumerator UnloadCo()
	{
		// IndicatoeがActiveになるのを待つ
		yield return new WaitForEndOfFrame();
		// 通信を始める前にメモリー掃除して、少しでも空き容量を確保する
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		// UnloadUnusedAssetsの完了を待つ。
		yield return new WaitForEndOfFrame();

		// OnShownDelegate is not cleared, so it stays set until the next ShowUFOTransition
		// replaces it.
		if(OnShownDelegate != null)
		{
			OnShownDelegate();
		}
	}

	public void OnHiddenUFOTransition()
	{
		Log.d("UFOTransition.OnHiddenUFOTransition", OnHiddenDelegate);
		IsShow = false;
		// The overlay is deactivated before the hidden callback runs.
		Transition.SetActive(false);

		if(OnHiddenDelegate != null)
		{
			OnHiddenDelegate();
		}
	}
}
