/*
 * One day's cell in the beginner bonus grid. It shows the day label and item count, loads the item
 * icon, and calls the caller's callback when the load finishes. The cell whose day equals the
 * response pointer is marked as today and drawn last. The first such cell to see the dialog's
 * isAnimationPlay flag false sets the flag and plays the get animation, and the light pops in when
 * that animation completes. A today cell that finds the flag already set shows the light at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class BeginnerBonusScript : MonoBehaviour {
	[SerializeField]
	TextureLoader	iconImage;
	[SerializeField]
	Text 			itemCount;
	[SerializeField]
	Text 			daysText;
	[SerializeField]
	Text 			todayText;

	[SerializeField]
	GameObject 		todayObject;
	[SerializeField]
	GameObject 		lightObj;
	[SerializeField]
	GameObject 		getObject;

	OnInitialized OnInitializedDelegate;
	BeginnerBonusData.BonusData bonusData;

	public delegate void OnInitialized();

	public void Initialize( BeginnerBonusData.BonusData data, OnInitialized iOnInitialized ){
		todayText.text 		= string.Empty;
		daysText.text 		= data.dayId + "日目";
		itemCount.text 		= data.num.ToString();
		OnInitializedDelegate = iOnInitialized;
		bonusData = data;
		todayObject.SetActive( false );
		lightObj.SetActive( false );
		getObject.SetActive( false );
		// アイコン
		SGUtils.LoadIcon( iconImage, data.messageType, data.itemId, onLoaded );

		// 今日の日付
		if( data.dayId == BeginnerBonusData.BeginnerBonusResponse.beginnerBonus.pointer ){
			// Reached only for the cell whose dayId matches the response pointer.
			todayObject.SetActive( true );
			todayText.text = data.dayId + "日目";
			// Moving it to the last sibling draws this cell above its neighbours.
			gameObject.transform.SetAsLastSibling();
			if( BeginnerBonusDialog.Instance.isAnimationPlay == false ){
				BeginnerBonusDialog.Instance.isAnimationPlay = true;
				getObject.SetActive( true );
				// The observer's OnAction starts the light tween and its OnStop hides getObject.
				getObject.GetComponent<StopAnimationObserver>().OnAction = GetAnimationComplete;
				getObject.GetComponent<StopAnimationObserver>().OnStop 	 = GetAnimationStop;
			}else{
				lightObj.SetActive( true );
			}
		}
	}

	/// <summary>
	/// Cancels any running light tween and drops the callback, so a late icon load does not report
	/// from a destroyed cell.
	/// </summary>
	void OnDestroy( ){
		LeanTween.cancel( lightObj );
		OnInitializedDelegate 			= null;
	}


	private void onLoaded( bool success, UnityEngine.Object obj ) {
		if( OnInitializedDelegate != null ){
			OnInitializedDelegate();
		}
	}

	public void GetAnimationComplete( ){
		lightObj.SetActive( true );
		// The light starts at near-zero scale and grows to full size after a 0.1 s delay. It uses
		// easeOutBack, which overshoots slightly before settling.
		lightObj.transform.localScale = new Vector3(0.001f, 0.001f, 1 );
		LeanTween.scale( lightObj, Vector3.one, 1.3f ).setDelay(0.1f).setEase(LeanTweenType.easeOutBack);
	}

	void GetAnimationStop( ){
		getObject.SetActive( false );
	}

	public void OnPressIcon(){
		ItemInfoUnit.ShowItemInfo( bonusData.messageType, bonusData.itemId, false, Vector3.zero, true, true );
	}
}
