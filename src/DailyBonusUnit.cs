/*
 * Shows one daily-bonus cell: a day label, the amount, an icon, and a check mark for days already
 * past. For the current day it plays a one-time "get" animation followed by a growing light. The
 * row that owns the cell passes in a callback, which runs when the icon load finishes.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyBonusUnit : MonoBehaviour {
	public delegate void OnInitialized();

	[SerializeField]
	private TextureLoader iconImage;
	[SerializeField]
	private Text itemCount;
	[SerializeField]
	private Text daysText;
	[SerializeField]
	private GameObject lightObj;
	[SerializeField]
	private GameObject getObject;

	[SerializeField]
	private GameObject checkMark;

	private OnInitialized OnInitializedDelegate;

	private bool IsToday;

	private DailyBonusData.BonusData bonusData;

	public void Initialize(DailyBonusData.BonusData data, OnInitialized iOnInitialized) {
		daysText.text = data.dayId + "日目";
		itemCount.text = data.num.ToString ();
		OnInitializedDelegate = iOnInitialized;
		bonusData = data;
		IsToday = false;

		lightObj.SetActive (false);
		getObject.SetActive (false);
		SGUtils.LoadIcon(iconImage, data.messageType, data.itemId, onLoaded, 0);

		// Only days before the sheet's current day get the mark; with currentDayId 3, days 1 and 2
		// are checked.
		checkMark.SetActive (data.dayId < DailyBonusData.sheet.currentDayId);

		if (data.dayId == DailyBonusData.sheet.currentDayId) {
			IsToday = true;

			// Moving today's cell to the end of the sibling list makes it draw above the other
			// cells.
			gameObject.transform.SetAsLastSibling ();
		}
	}

	private void OnDestroy() {
		LeanTween.cancel (lightObj);
		OnInitializedDelegate = null;
	}

	/// <summary>
	/// Forwards completion whether or not the load succeeded, so a failed icon still releases the
	/// row's wait.
	/// </summary>
	private void onLoaded(bool success, UnityEngine.Object obj) {
		if (OnInitializedDelegate != null) {
			OnInitializedDelegate ();
		}
	}

	public void StartGetAnimation() {
		// Only today's cell reacts. The dialog-wide isAnimationPlay flag lets the first call play
		// the get animation; any later call only turns on the light.
		if (IsToday) {
			// ※アニメーションは一度だけ再生する
			if(DailyBonusDialog.Instance.isAnimationPlay == false) {
				//アニメーション再生
				DailyBonusDialog.Instance.isAnimationPlay = true;
				getObject.SetActive (true);
				// The observer calls OnAction to start the light and OnStop to hide the get object
				// again.
				getObject.GetComponent<StopAnimationObserver> ().OnAction = OnCompleteGetAnimation;
				getObject.GetComponent<StopAnimationObserver>().OnStop = OnStopGetAnimation;
			}else {
				lightObj.SetActive (true);
			}
		}
	}

	public void OnCompleteGetAnimation(){
		lightObj.SetActive (true);
		// The light starts at almost zero scale and grows to full size over 1.3 s after a 0.1 s
		// delay, with an overshoot ease; OnDestroy cancels this tween.
		lightObj.transform.localScale = new Vector3 (0.001f, 0.001f, 1);
		LeanTween.scale(lightObj, Vector3.one, 1.3f).setDelay(0.1f).setEase(LeanTweenType.easeOutBack);
	}

	private void OnStopGetAnimation() {
		getObject.SetActive (false);
	}


	public void OnPressIcon() {
		ItemInfoUnit.ShowItemInfo (bonusData.messageType, bonusData.itemId, false, Vector3.zero);
	}

}
