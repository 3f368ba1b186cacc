/*
 * Press feedback for a button. When enabled, a pointer down brings the object to the front and
 * tweens it to 1.4 by 1.2 of its original scale in 0.03 s, then back with easeOutBack in 0.17 s.
 * OnShownDelegate waits on a counter of two, decremented by the end of the return tween and by a
 * click notification, so whichever comes last triggers it. Awake records the original scale and
 * neutralizes any Button color tint.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonAnimator : MonoBehaviour, IPointerDownHandler {

	public OnShown OnShownDelegate{ get; set; }

	/// <summary>
	/// Only x and y are scaled; z keeps its original value.
	/// </summary>
	private static Vector3 SMALL_SCALE = new Vector3(1.4f, 1.2f, 1f);

	private Vector3 OrgScale;
	private Vector3 SmallScale;

	public bool IsEnabled 		{ get; set; }

	private Object EventTarget;				//	ボタンアニメーション終了後にイベントを送る先
	private string EventMethodName;			//	イベント先の関数名
	
	private int ShownWaitCounter;			//	アニメーション終了待ちカウントダウン
	
	public delegate void OnShown();
	
	private void Awake(){
		// Logs a warning when the object has no SpriteRenderer.
		if( this.GetComponent<SpriteRenderer>() == null ){
			NetLog.Log.w( "ButtonAnimator・Buttonは使用しないで下さい。SGButtonを使用して下さい。(", this. name + ")" );
		}
		Initialize();
	}
	
	public void Initialize(){
		IsEnabled = true;
		OrgScale 	= gameObject.transform.localScale;
		SmallScale	= new Vector3( OrgScale.x * SMALL_SCALE.x, OrgScale.y * SMALL_SCALE.y, OrgScale.z );
		Button button = this.gameObject.GetComponent<Button>();
		// Every state except disabled is set to white with no fade, so pressing changes no color;
		// disabled stays gray.
		if( button != null ){
			Color mask = Color.white;
			UnityEngine.UI.ColorBlock colors = button.colors;
			colors.normalColor = mask;
			colors.highlightedColor = mask;
			colors.pressedColor = mask;
			colors.disabledColor = Color.gray;
			colors.colorMultiplier = 1f;
			colors.fadeDuration = 0f;
			button.colors = colors;
		}

	}

	/// <summary>
	/// Cancels running tweens and restores the scale, so disabling the object mid-animation does
	/// not leave it stretched.
	/// </summary>
	void OnDisable(){
		LeanTween.cancel( gameObject );
		gameObject.transform.localScale 	= OrgScale;
	}
	
	/// <summary>
	/// Calling this directly does not set the counter; only OnPointerDown resets it to 2.
	/// </summary>
	public void ShowButtonAnimation(){
		if( this.IsEnabled ){
			gameObject.transform.SetAsLastSibling();
			gameObject.transform.localScale 	= OrgScale;
			LeanTween.scale(gameObject, SmallScale , 0.03f).setOnComplete(OnSmall).setEase( LeanTweenType.easeOutQuad );
		}
	}
	
	public void OnPointerDown( PointerEventData iEventData ){
		if( this.IsEnabled ){
			ShownWaitCounter = 2;
			ShowButtonAnimation();
		}
	}
	
	public void OnSmall( ){
		LeanTween.scale(gameObject, OrgScale , 0.17f).setEase( LeanTweenType.easeOutBack ).setOnComplete(OnShownAnimation);
	}
	
	public void OnClickedForDecShownWaitCounter(){
		DecShownWaitCounter();
	}
	
	private void OnShownAnimation( ){
		DecShownWaitCounter();
	}
	
	private void DecShownWaitCounter( ){
		ShownWaitCounter--;
		
		// Any decrement that leaves the counter at zero or below calls the delegate, if one is
		// set.
		if( ShownWaitCounter <= 0 && OnShownDelegate != null ){
			OnShownDelegate();
		}
	}
}
