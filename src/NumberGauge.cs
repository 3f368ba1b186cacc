/*
 * Draws a horizontal bar by setting the gauge image's width to a fraction of its width at Awake,
 * with a number label beside it. Values come in as a ratio, as a current/max pair, or as an
 * experience Result. StartGaugeAnimation queues one chained LeanTween per level crossed. Each
 * tween calls UpdateNumberGaugeAnimation to redraw and OnCompleteGaugeAnimation at its end. The
 * last segment, or a call to CompleteGaugeAnimation, snaps the bar to the final state once and
 * reports through the stored delegate. When IsAutoMax is set, a full bar swaps the gauge and label
 * for MaxObject.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class NumberGauge : MonoBehaviour {
	public static NumberGauge Instance;
	public delegate void OnCompleteAnimation(bool iIsLast, bool iIsLevelUp, int iLevel);

	[SerializeField]
	private Image Gauge;

	[SerializeField]
	private Text Per;

	[SerializeField]
	private GameObject MaxObject;

	[SerializeField]
	private bool IsAutoMax;

	/// <summary>
	/// The gauge's full width, read from sizeDelta in Awake. Every draw sets the width to MaxSize
	/// times the ratio, so a MaxSize of 200 at ratio 0.25 gives 50.
	/// </summary>
	private float MaxSize;

	private long MaxNum;

	/// <summary>
	/// Reused for each resize. Its y keeps the gauge's original height, so only x changes.
	/// </summary>
	private Vector2 MyVector2;

	private OnCompleteAnimation OnCompleteAnimationDelegate;

	private Result ResultForGaugeAnimation;

	private bool IsFirstUpdate;

	private long[] ExpArray;

	private int AnimationLevel;
	private bool IsCompleteGaugeAnimation;

	/// <summary>
	/// Sent through LeanTween's setOnComplete as an object and unboxed in OnCompleteGaugeAnimation,
	/// so each tween segment carries its own flags.
	/// </summary>
	public struct COMPLETE_PARAMS {
		public bool IsLevelUp;
		public bool IsLast;

		public COMPLETE_PARAMS(bool iIsLevelUp, bool iIsLast) {
			IsLevelUp = iIsLevelUp;
			IsLast = iIsLast;
		}
	}

	void Awake () {
		Instance = this;

		if(Gauge != null) {
			MaxSize = Gauge.rectTransform.sizeDelta.x;
		}
		MyVector2 = new Vector2();
		MyVector2.y = Gauge.rectTransform.sizeDelta.y;

		if(!IsAutoMax && MaxObject != null) {
			SetIsMax(false);
		}
	}

	//現在のパーセントを入れれば、パーセントも描写してくれる
	public void InitializeByPer(float iPer, String iNum) {
		Per.text = iNum;
		// NaN, for example from a 0/0 ratio, is drawn as a full bar. Other values are clamped to
		// the range 0 to 1.
		if(float.IsNaN(iPer)) {
			iPer = 1;
		}

		if(iPer < 0f) {
			iPer = 0f;
		}
		else if(iPer > 1) {
			iPer = 1;
		}

		if(IsAutoMax && MaxObject != null) {
			bool VIsMax = iPer == 1;
			SetIsMax(VIsMax);
		}

		MyVector2.x = MaxSize * iPer;
		Gauge.rectTransform.sizeDelta = MyVector2;
	}

	public void SetIsMax(bool iIsMax) {
		if(MaxObject != null) {
			Gauge.gameObject.SetActive(!iIsMax);
			Per.gameObject.SetActive(!iIsMax);
			MaxObject.SetActive(iIsMax);
		}
	}

	public void InitializeByPer(float iPer, int iNum, string iUnit = "") {
		InitializeByPer(iPer, iNum.ToString() + iUnit);
	}

	public void InitializeByPerLong(float iPer, long iNum, string iUnit = "") {
		InitializeByPer(iPer, iNum.ToString() + iUnit);
	}

	//最大値と最小値を入れるとパーセントとかゲージが計算してくれる
	public void Initialize(long iInitNum, long iMaxNum) {
		// MaxNum has to be stored before SetNumber, because SetNumber clamps against it and
		// divides by it.
		if(iInitNum > iMaxNum) {
			iInitNum = iMaxNum;
		}

		MaxNum = iMaxNum;
		SetNumber(iInitNum);

		if(IsAutoMax && MaxObject != null) {
			bool VIsMax = iInitNum == iMaxNum;
			SetIsMax(VIsMax);
		}
	}

	public void SetNumber(long iNumber) {
		if(iNumber > MaxNum) {
			iNumber = MaxNum;
		}

		// The label reads as "current / max". For example, 30 and 120 give "30 / 120" and a ratio
		// of 0.25.
		Per.text = iNumber.ToString() + " / " + MaxNum.ToString();


		float VRaito = (float)iNumber / (float)MaxNum;

		if(VRaito < 0) {
			VRaito = 0;
		}

		// A MaxNum of 0 gives 0/0 = NaN, which is drawn as an empty bar. Initialize(0,0) relies on
		// this to reset the gauge.
		if(float.IsNaN(VRaito)) {
			VRaito = 0f;
		}

		MyVector2.x = MaxSize * VRaito;
		Gauge.rectTransform.sizeDelta = MyVector2;

		if(IsAutoMax && MaxObject != null) {
			bool VIsMax = VRaito >= 1;
			SetIsMax(VIsMax);
		}
	}

	public void InitializeByResultBefore(Result iResult) {
		ResultForGaugeAnimation = iResult;

		// The label shows the experience still needed, and the bar shows progress through the
		// level. For example, base 100, next 200 and current 150 give a label of "50" and a bar at
		// 0.5.
		long VNextExp = iResult.beforeNextExp - iResult.beforeExp;
		long VMaxNextExp = iResult.beforeNextExp - iResult.beforeBaseExp;
		float VPer = (float)(VMaxNextExp - VNextExp) / (float)VMaxNextExp;
		InitializeByPerLong(VPer, VNextExp);
	}

	public void InitializeByResultAfter(Result iResult) {
		long VNextExp = iResult.afterNextExp - iResult.afterExp;
		long VMaxNextExp = iResult.afterNextExp - iResult.afterBaseExp;
		float VPer = (float)(VMaxNextExp - VNextExp) / (float)VMaxNextExp;
		InitializeByPerLong(VPer, VNextExp);
	}

	/// <summary>
	/// With iIsStartOnly, the ExpArray, delegate and Result stored by an earlier call are reused.
	/// With iIsSetOnly, only the starting state is drawn and no tweens are queued.
	/// </summary>
	public void StartGaugeAnimation(Result iResult, long[] iExpArray, OnCompleteAnimation iOnCompleteAnimation = null, bool iIsSetOnly = false, bool iIsStartOnly = false) {
		if(iResult == null) {
			return;
		}

		if(!iIsStartOnly) {
			ExpArray = iExpArray;
			OnCompleteAnimationDelegate = iOnCompleteAnimation;
			ResultForGaugeAnimation = iResult;
		}

		int VLevelUpNum = ResultForGaugeAnimation.afterLevel - ResultForGaugeAnimation.beforeLevel;
		bool VIsLevelUp = VLevelUpNum > 0;

		float VOldMaxNextExp = ResultForGaugeAnimation.beforeNextExp - ResultForGaugeAnimation.beforeBaseExp;
		// A level with zero span counts as full, which avoids dividing by zero.
		float VOldPer = VOldMaxNextExp != 0 ? (ResultForGaugeAnimation.beforeExp - ResultForGaugeAnimation.beforeBaseExp) / VOldMaxNextExp : 1;

		float VMaxNextExp = ResultForGaugeAnimation.afterNextExp - ResultForGaugeAnimation.afterBaseExp;
		float VPer = VMaxNextExp != 0 ? (ResultForGaugeAnimation.afterExp - ResultForGaugeAnimation.afterBaseExp) / VMaxNextExp : 1;
		float VDelay = 0;

		IsFirstUpdate = true;
		AnimationLevel = ResultForGaugeAnimation.beforeLevel;
		IsCompleteGaugeAnimation = false;

		InitializeByResultBefore(iResult);

		if(!iIsSetOnly) {
			// Queues VLevelUpNum+1 tweens. For example, going from level 3 to level 5 tweens old
			// ratio→1, then 0→1, then 0→new ratio. Each tween's delay is the sum of the earlier
			// durations, so they play back to back.
			for(int i = 0; i <= VLevelUpNum; ++i) {
				float VBeforePer = 0f;
				float VAfterPer = 1;
				if(i == 0) {
					VBeforePer = VOldPer;
				}
				if(i == VLevelUpNum) {
					VAfterPer = VPer;
				}

				NumberGauge.COMPLETE_PARAMS VCompleteParam  = new NumberGauge.COMPLETE_PARAMS(VIsLevelUp, i == VLevelUpNum);

				// The duration is proportional to the distance filled. The final segment is
				// stretched by 1.5 and eases out.
				float VTime = (VAfterPer - VBeforePer) * GameSettings.RESULT_SHIMOBEEXP_FILLTIME;

				LeanTweenType VLeanTweenType = LeanTweenType.linear;

				if(i == VLevelUpNum) {
					VTime *= 1.5f;

					VLeanTweenType = LeanTweenType.easeOutCubic;
				}

				LeanTween.value(gameObject, VBeforePer, VAfterPer, VTime).setDelay(VDelay).setEase(VLeanTweenType)
					.setOnUpdate(UpdateNumberGaugeAnimation).setOnComplete(OnCompleteGaugeAnimation, VCompleteParam);

				VDelay += VTime;
			}
		}
	}

	void OnDestroy() {
		LeanTween.cancel(gameObject);
	}

	public void CompleteGaugeAnimation() {
		OnCompleteGaugeAnimationAll();
	}

	private void UpdateNumberGaugeAnimation(float iValue) {
		long VNextExp = 0;
		// The remaining experience is the span of the current level times (1 - value). For
		// example, ExpArray entries 100 and 250 at value 0.4 give 90. If ExpArray has no entry for
		// AnimationLevel, the label shows 0.
		if(ExpArray.Length > AnimationLevel) {
			long VOldExp = ExpArray[AnimationLevel - 1];
			long VNewExp = ExpArray[AnimationLevel];

			VNextExp = (long)((VNewExp - VOldExp) * (1 - iValue));
		}

		// The first callback after a start is skipped, so the bar keeps the state drawn by
		// InitializeByResultBefore for that frame.
		if(!IsFirstUpdate) {
			InitializeByPerLong(iValue, VNextExp);
		}
		else {
			IsFirstUpdate = false;
		}
	}

	private void OnCompleteGaugeAnimation(System.Object iValue) {
		NumberGauge.COMPLETE_PARAMS VCompleteParams = ((NumberGauge.COMPLETE_PARAMS)iValue);

		// At the end of a level segment that is not the last one, the level advances and
		// Initialize(0,0) empties the bar before the next segment fills it.
		if((VCompleteParams.IsLevelUp && !VCompleteParams.IsLast)) {
			++AnimationLevel;
			Initialize(0,0);
		}

		if(VCompleteParams.IsLast) {
			OnCompleteGaugeAnimationAll();
		}
		else {
			if(OnCompleteAnimationDelegate != null) {
				OnCompleteAnimationDelegate(VCompleteParams.IsLast, VCompleteParams.IsLevelUp, AnimationLevel);
			}
		}
	}

	public void OnCompleteGaugeAnimationAllWithResult(Result iResult) {
		ResultForGaugeAnimation = iResult;
		OnCompleteGaugeAnimationAll();
	}

	/// <summary>
	/// IsCompleteGaugeAnimation makes this run once per StartGaugeAnimation. It draws the final
	/// state, cancels any queued segments so a skip stops the animation, and then reports IsLast
	/// true with whether the level changed.
	/// </summary>
	public void OnCompleteGaugeAnimationAll() {
		if(!IsCompleteGaugeAnimation && ResultForGaugeAnimation != null) {
			IsCompleteGaugeAnimation = true;

			float VMaxNextExp = ResultForGaugeAnimation.afterNextExp - ResultForGaugeAnimation.afterBaseExp;
			float VPer = VMaxNextExp != 0 ? (ResultForGaugeAnimation.afterExp - ResultForGaugeAnimation.afterBaseExp) / VMaxNextExp : 1;

			// The remaining experience is cast to int before it is shown.
			InitializeByPer(VPer, (int)(ResultForGaugeAnimation.afterNextExp - ResultForGaugeAnimation.afterExp));
			LeanTween.cancel(gameObject);

			if(OnCompleteAnimationDelegate != null) {
				OnCompleteAnimationDelegate(true, ResultForGaugeAnimation.afterLevel != ResultForGaugeAnimation.beforeLevel, ResultForGaugeAnimation.afterLevel);
			}
		}
	}
}
