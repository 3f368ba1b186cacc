/*
 * Adds an enabled/disabled look to SGButton by swapping BaseImage between two sprites. With
 * iIsEnableClickAtNotSelect set, a button can look disabled but still take clicks. GetIsEnabled
 * reports the look, not the clickability.
 */
using UnityEngine;
using UnityEngine.UI;

public class SGButtonEx : SGButton {

	public Image BaseImage;
	public Sprite EnableSprite;
	public Sprite DisableSprite;
	public Text ButtonText;

	private bool IsEnabled;

	public void SetEnabled(bool iEnabled, bool iIsEnableClickAtNotSelect = false) {
		if(BaseImage != null) {
			BaseImage.sprite = iEnabled ? EnableSprite : DisableSprite;
		}
		IsEnabled = iEnabled;
		if(iIsEnableClickAtNotSelect) {
			IsEnabledClick = true;
		} else {
			IsEnabledClick = iEnabled;
		}
	}

	public bool GetIsEnabled() {
		return IsEnabled;
	}

	public void SetButtonText(string iStr) {
		if(ButtonText != null) {
			ButtonText.text = iStr;
		}
	}
}
