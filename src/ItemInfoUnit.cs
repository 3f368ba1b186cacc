/*
 * Drives a single item-info popup that any code reaches through the static Instance set in Start.
 * ShowItemInfo fills the name, description and obtaining texts from SGUtils, picks a position, and
 * calls Show, which scales viewUnit up. Hide scales it down and then deactivates the whole object.
 * The isShow, isShowing and isHidding flags keep overlapping show and hide tweens from restarting
 * each other. With AutoHide on, any tap while shown closes the popup. The use button routes the
 * stored item to a scene chosen by its category.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemInfoUnit : MonoBehaviour {
	public static ItemInfoUnit Instance;

	[SerializeField]
	private GameObject viewUnit;

	[SerializeField]
	private Text itemDescription;

	[SerializeField]
	private Text itemObtaining;

	[SerializeField]
	private Text itemName;

	[SerializeField]
	private SGButtonEx useButton;

	[SerializeField]
	private GameObject disabler;

	private bool isShowing;
	private bool isHidding;
	private bool isShow;

	private int MyItemType;
	private int MyItemId;

	/// <summary>
	/// When true, Update closes the popup on the next mouse press or touch start while isShow is
	/// set.
	/// </summary>
	private bool AutoHide;


	void OnDestroy() {
		LeanTween.cancel(gameObject);
	}

	void Start() {
		Instance = this;
		isShowing = false;
		isHidding = false;
		isShow = false;

		Hide(false);
	}

	/// <summary>
	/// The tap that hits the use button also counts here, so an auto-hiding popup starts hiding on
	/// that same press.
	/// </summary>
	void Update() {
		if(AutoHide && isShow) {
			if(Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)) {		
				Hide(true);
			}
		}
	}

	/// <summary>
	/// Scales the tap's world position by 3.2, pins x to 0, and moves y 200 toward the centre. For
	/// example, a tap at (1, 0.5, 0) gives (3.2, 1.6, 0), then (0, -198.4, 0). A tap in the upper
	/// half thus places the popup below the tap, and a tap in the lower half places it above.
	/// </summary>
	public static Vector3 GetShowPositionByTapPosition() {
		Vector3 VPoint = CameraForWorldPosition.GetTapWorldPosition() * 3.2f;
		VPoint.x = 0f;
		if(VPoint.y > 0f) {
			VPoint.y -= 200f;
		}
		else {
			VPoint.y += 200f;
		}
		return VPoint;
	}

	/// <summary>
	/// Vector3.zero is used as the "not given" value, so a caller can't place the popup exactly at
	/// the origin; that request falls back to the tap-based position.
	/// </summary>
	public static void ShowItemInfo(int iItemType, int iItemId, bool IsUseable = false, Vector3 iPosition = default(Vector3), bool iIsUseDisabler = true, bool iAutoHide = true) {
		if(iPosition == Vector3.zero) {
			iPosition = GetShowPositionByTapPosition();
		}

		Instance.disabler.SetActive(false);

		Instance.MyItemType = iItemType;
		Instance.MyItemId = iItemId;

		// The use button is shown only for usable items. OnClickUseButton later reads MyItemId,
		// which is set just above.
		Instance.useButton.gameObject.SetActive(IsUseable);


		string VItemName = SGUtils.GetName(iItemType, iItemId);
		string VItemDescription = SGUtils.GetDescription(iItemType, iItemId);
		string VItemObtaining = SGUtils.GetObtaining(iItemType, iItemId);

		Instance.itemName.text = VItemName;
		Instance.itemDescription.text = VItemDescription;

		Instance.AutoHide = iAutoHide;

		//ガチャだからしょうがないんです
		if(!IsUseable && VItemObtaining != string.Empty) {
			Instance.itemObtaining.text = VItemObtaining + "\n";
		}
		else {
			Instance.itemObtaining.text = VItemObtaining;
		}

		// Show always runs with animation from here, and Show updates the position even if a show
		// tween is already running.
		Instance.Show(true, iPosition);
	}

	public static void HideItemInfo() {
		Instance.Hide(true);
	}

	private void Show(bool iIsAnimation, Vector3 iPosition) {
		gameObject.SetActive(true);
		viewUnit.transform.localPosition = iPosition;
		isShow = true;

		// If a show tween is already in flight, only the position and isShow change and the
		// running scale tween continues.
		if(iIsAnimation) {
			if(!isShowing) {
				isShowing = true;

				viewUnit.transform.localScale = Vector3.zero;

				// Cancelling first stops a half-finished hide tween, which would otherwise call
				// OnHided and deactivate the popup just after it was shown.
				LeanTween.cancel(viewUnit);
				LeanTween.scale(viewUnit, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutBack).setOnComplete(OnShown);
			}
		}
		else {
			isShowing = false;
			isHidding = false;
			viewUnit.transform.localScale = Vector3.one;
		}
	}

	private void OnShown() {
		isShowing = false;
		isHidding = false;
	}

	private void Hide(bool iIsAnimation) {
		if(iIsAnimation) {
			// An animated hide needs the popup to be shown and not already hiding, so repeated
			// taps start only one shrink tween.
			if(!isHidding && isShow) {
				isHidding = true;

				viewUnit.transform.localScale = Vector3.one;

				LeanTween.cancel(viewUnit);
				LeanTween.scale(viewUnit, Vector3.zero, 0.2f).setEase(LeanTweenType.easeOutCubic).setOnComplete(OnHided);
			}
		}
		else {
			isShowing = false;
			isHidding = false;
			isShow = false;

			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Clears the flags and then calls Hide(false) to deactivate the object once the shrink has
	/// finished.
	/// </summary>
	private void OnHided() {
		isShowing = false;
		isHidding = false;
		isShow = false;
		Hide(false);
	}

	/// <summary>
	/// Starts the hide first, then looks the item up by MyItemId alone. An itemId of 0 in the
	/// result is treated as "no such item". Categories not listed in the switch do nothing beyond
	/// the hide.
	/// </summary>
	public void OnClickUseButton() {
		Hide(true);
		ItemMaster.ItemData VItemMaster = ItemMaster.GetItemMasterDataById(MyItemId);
		if(VItemMaster.itemId != 0) {
			switch(VItemMaster.itemCategory) {
				case Types.ITEMITEMCATEGORY_GACHATICKET:
					// A gacha ticket picks its gacha type by text in the item name: one marker
					// gives accessory, another gives friend, and anything else gives shimobe.
					if(VItemMaster.itemName.Contains("アクセ")) {
						GachaScene.Show(GachaScene.GachaType.accessory);
					}
					else if(VItemMaster.itemName.Contains("フレンド")) {
						GachaScene.Show(GachaScene.GachaType.friend);
					}
					else {
						GachaScene.Show(GachaScene.GachaType.shimobe);
					}
					break;
				case Types.ITEMITEMCATEGORY_ENERGYPOTION:
					EnergyShopScene.Show();
					break;
				case Types.ITEMITEMCATEGORY_EXPSTONE:
					ShimobeListScene.Show(ShimobeListScene.ShowType.selector);
					break;
			}
		}
	}

	public void OnClickDisable() {
		Hide(true);
	}
}
