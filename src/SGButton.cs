/*
 * Extends Unity's Button so that a click fires only after both the pointer click and a short scale
 * pop have finished. ShownWaitCounter counts these two events. Presses are ignored unless a
 * UFOTransition instance exists and is not showing. A static LastClickTime blocks clicks on every
 * SGButton for 0.25 seconds after any click. A fired click also reports "ButtonClick" with the
 * object name to Scenario and plays a positive or negative sound effect.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SGButton : Button {
	public bool IsNotWaitAnimation {
		get; set;
	}

	public bool IsForceEnableClickTime {
		get; set;
	}

	public delegate void OnPointerDownSGButton();

	public OnPointerDownSGButton OnPointerDownDelegate {
		get; set;
	}

	public delegate void OnPointerUpSGButton();

	public OnPointerUpSGButton OnPointerUpDelegate {
		get; set;
	}

	public bool IsNegative = false;
	public bool ScaleAnimationEnable = true;
	public bool IsPlaySE = true;
	public bool SetAsLastSibling = true;
	public bool IsLock = false;
	public bool IsAct = true;
	public int Data {
		get; set;
	}
	private static float LOCK_TIME = 0.25f;

	private Vector3 OrgScale;
	/// <summary>
	/// Despite the name, this enlarges the button: OrgScale (1,1,1) becomes (1.4, 1.2, 1) at the
	/// peak of the pop.
	/// </summary>
	private static Vector3 SMALL_SCALE = new Vector3(1.4f, 1.2f, 1f);
	private Vector3 SmallScale;
	/// <summary>
	/// This is static, so a click on any SGButton blocks clicks on all of them for LOCK_TIME unless
	/// IsForceEnableClickTime is set.
	/// </summary>
	private static float LastClickTime = 0f;
	public static Vector3 LastClickButtonPos = new Vector3();

	private UnityEngine.Object EventTarget;
	private string EventMethodName;

	/// <summary>
	/// Set to 2 on press with the scale animation (the animation end plus the click) or to 1
	/// without it. The real click fires when the count reaches 0.
	/// </summary>
	private int ShownWaitCounter;

	private PointerEventData PData;

	private float ButtonDownTime;
	private bool IsButtonDownAnimation;

	protected bool IsEnabledClick;

	protected override void Awake ()
	{
		base.Awake();

		Initialize();

		ShownWaitCounter = 0;
		IsNotWaitAnimation = false;
		IsLock = false;
		IsButtonDownAnimation = false;
		IsForceEnableClickTime = false;
		IsEnabledClick = true;
	}

	//押下から0.2秒でクリックイベントが実行できるようになる
	private void Update() {
		// This is a fallback for when the tween chain does not reach OnShownAnimation. The
		// IsButtonDownAnimation check inside OnShownAnimation keeps the count from dropping twice.
		if(IsButtonDownAnimation && Time.realtimeSinceStartup - ButtonDownTime > 0.2f) {
			OnShownAnimation();
		}
	}

	public void Initialize() {
		ResetOrgScale();
		IsButtonDownAnimation = false;
		UnityEngine.UI.ColorBlock VColors = colors;
		//アルファ値が変更されてしまうので
		VColors.normalColor		= Color.white;
		VColors.highlightedColor= Color.white;
		VColors.pressedColor	= Color.white;
		VColors.disabledColor	= Color.gray;
		VColors.colorMultiplier = 1;
		// A zero fade makes tint changes between states instant.
		VColors.fadeDuration	= 0.0f;

		colors = VColors;
	}

	protected override void OnDestroy() {
		if(LeanTween.IsInitialized()) {
			LeanTween.cancel(gameObject);
		}
		base.OnDestroy();
	}

	/// <summary>
	/// OnDisable restores OrgScale, so call this again after changing the button's scale on
	/// purpose. Otherwise the old scale comes back.
	/// </summary>
	public void ResetOrgScale() {
		OrgScale = gameObject.transform.localScale;
		SmallScale = new Vector3(OrgScale.x * SMALL_SCALE.x, OrgScale.y * SMALL_SCALE.y, OrgScale.z);
	}

	//ダウン時にアニメーション
	public override void OnPointerDown(PointerEventData iEventData) {
		if(UFOTransition.Instance != null && !UFOTransition.Instance.IsShow) {
			if(!IsButtonDownAnimation && IsEnabledClick){
				if(!IsLock && IsEnableClickByTime()) {
					base.OnPointerDown(iEventData);
					ShownWaitCounter = (!ScaleAnimationEnable) ? 1 : 2;

					ShowButtonAnimation();
					if(OnPointerDownDelegate != null)
						OnPointerDownDelegate();
				}
			}
		}
	}

	public override void OnPointerUp(PointerEventData eventData) {
		if(UFOTransition.Instance != null && !UFOTransition.Instance.IsShow) {
			if(!IsButtonDownAnimation && IsEnabledClick){
				if(!IsLock && IsEnableClickByTime()) {
					base.OnPointerUp(eventData);
				}
			}
		}
		// The up delegate runs even when the press itself was blocked.
		if(OnPointerUpDelegate != null)
			OnPointerUpDelegate();
	}

	protected override void OnDisable() {
		base.OnDisable();
		gameObject.transform.localScale = OrgScale;
	}

	private void ShowButtonAnimation() {
		if(SetAsLastSibling) {
			gameObject.transform.SetAsLastSibling();
		}

		if(ScaleAnimationEnable) {
			gameObject.transform.localScale = OrgScale;

			IsButtonDownAnimation = true;
			ButtonDownTime = Time.realtimeSinceStartup;
			LeanTween.scale(gameObject, SmallScale, 0.03f).setEase(LeanTweenType.easeOutQuad).setOnComplete(OnSmall);
		}
	}

	private void OnSmall() {
		if(ScaleAnimationEnable) {
			// The second half of the pop eases back to OrgScale.
			LeanTween.scale(gameObject, OrgScale, 0.12f).setEase(LeanTweenType.easeOutBack).setOnComplete(OnShownAnimation);
		}
	}

	private void OnShownAnimation() {
		if(IsButtonDownAnimation) {
			IsButtonDownAnimation = false;
			DecShownWaitCounter();
		}
	}

	/// <summary>
	/// At 0, the lock is released and Button's click runs with the PointerEventData saved in
	/// OnPointerClick. For example: press sets 2, the animation ends (1), the click arrives (0),
	/// and the click fires.
	/// </summary>
	private void DecShownWaitCounter() {
		--ShownWaitCounter;

		if(ShownWaitCounter <= 0) {
			IsLock = false;
			if(Scenario.Instance != null && IsAct) {
				Scenario.Instance.Act("ButtonClick", name);
			}
			base.OnPointerClick(PData);
		}
	}

	private bool IsEnableClickByTime() {
		return IsForceEnableClickTime || Time.realtimeSinceStartup - LastClickTime > LOCK_TIME;
	}

	public override void OnPointerClick(PointerEventData eventData) {
		if(UFOTransition.Instance != null && !UFOTransition.Instance.IsShow) {
			if(!IsLock && IsEnabledClick && IsEnableClickByTime()){
				// This path fires onClick at once, without waiting for the pop.
				if(IsNotWaitAnimation) {

                    if(Scenario.Instance != null && IsAct)
                    {
                        Scenario.Instance.Act("ButtonClick", name);
                    }
					base.OnPointerClick(eventData);
				}
				else {
                    PData = eventData;
					DecShownWaitCounter();

					// If the click arrives before the pop ends, the count is still above 0. IsLock
					// then blocks new presses until the animation's decrement fires the click.
					if(ShownWaitCounter > 0) {
						IsLock = true;
					}
				}
				LastClickTime = Time.realtimeSinceStartup;
				LastClickButtonPos = gameObject.transform.position;

				if(IsPlaySE) {
					if(!IsNegative) {
						SoundManager.Instance.PlaySe("SE01");
						}
					else {
						SoundManager.Instance.PlaySe("SE02");
					}
				}
			}
		}
	}
}
