/*
 * Shows one cell of the limited-period login bonus: a day label, the amount and an icon. When the
 * cell's day equals the response's pointer, it also shows a "today" label and either the get
 * animation or a light. Unlike the daily cell, that choice is made inside Initialize, and the
 * parent's callback runs on every icon load.
 */
using UnityEngine;
using UnityEngine.UI;

public class LimitedBonusScript : MonoBehaviour {
	public delegate void OnInitialized();

	[SerializeField]
	private TextureLoader iconImage;
	[SerializeField]
	private Text itemCount;
	[SerializeField]
	private Text daysText;
	[SerializeField]
	private Text todayText;
	[SerializeField]
	private GameObject todayObject;
	[SerializeField]
	private GameObject lightObj;
	[SerializeField]
	private GameObject getObject;

	private OnInitialized OnInitializedDelegate;

	private LimitedBonusData.BonusData bonusData;

	public void Initialize(LimitedBonusData.BonusData data, OnInitialized iOnInitialized) {
		todayText.text = string.Empty;

		daysText.text = data.dayId + "日目";
		itemCount.text = data.num.ToString();
		OnInitializedDelegate = iOnInitialized;

		bonusData = data;

		todayObject.SetActive (false);
		lightObj.SetActive (false);
		getObject.SetActive (false);

		SGUtils.LoadIcon (iconImage, data.messageType, bonusData.itemId, onLoaded, 0);

		// The pointer from the limited-bonus response marks today's cell.
		if (data.dayId == LimitedBonusData.LimitedBonusResponse.limitedBonus.pointer) {
			todayObject.SetActive (true);
			todayText.text = data.dayId + "日目";
			// Moving today's cell to the end of the sibling list makes it draw above the other
			// cells.
			gameObject.transform.SetAsLastSibling ();

			// ※アニメーションは一度だけ再生する
			if(LimitedLoginBonusDialog.Instance.isAnimationPlay == false) {
				//アニメーション再生
				LimitedLoginBonusDialog.Instance.isAnimationPlay = true;
				getObject.SetActive (true);
				getObject.GetComponent<StopAnimationObserver> ().OnAction = GetAnimationComplete;
				getObject.GetComponent<StopAnimationObserver>().OnStop = GetAnimationStop;
			}else {
				lightObj.SetActive (true);
			}
		}
	}

	private void OnDestroy() {
		LeanTween.cancel (lightObj);
		OnInitializedDelegate = null;
	}

	/// <summary>
	/// Forwards the load result without checking success and without clearing the callback.
	/// </summary>
	private void onLoaded(bool success, UnityEngine.Object obj) {
		if (OnInitializedDelegate != null) {
			OnInitializedDelegate ();
		}
	}

	public void GetAnimationComplete(){
		lightObj.SetActive (true);
		// The light grows from almost zero to full scale over 1.3 s after a 0.1 s delay with an
		// overshoot ease; OnDestroy cancels the tween.
		lightObj.transform.localScale = new Vector3 (0.001f, 0.001f, 1);
		LeanTween.scale(lightObj, Vector3.one, 1.3f).setDelay(0.1f).setEase(LeanTweenType.easeOutBack);
	}

	private void GetAnimationStop() {
		getObject.SetActive (false);
	}

	public void OnPressIcon() {
		ItemInfoUnit.ShowItemInfo (bonusData.messageType, bonusData.itemId, false, Vector3.zero);
	}
}
