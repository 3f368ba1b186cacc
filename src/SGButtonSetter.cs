/*
 * Copies inspector-set options onto the SGButton and SGButtonEx on the same GameObject in Awake.
 * Because SGButtonEx derives from SGButton, an SGButtonEx receives both sets of values. Components
 * that are missing are skipped. The sprite and text references are copied only when an SGButtonEx
 * is present.
 */
using UnityEngine;
using UnityEngine.UI;

public class SGButtonSetter : MonoBehaviour {
	//SGButton
	[SerializeField]
	private bool IsNegative = false;

	[SerializeField]
	private bool IsNotWaitAnimation = false;

	public bool ScaleAnimationEnable = true;



	//SGButtonEx
	[SerializeField]
	private Image BaseImage;

	[SerializeField]
	private Sprite EnableSprite;

	[SerializeField]
	private Sprite DisableSprite;

	[SerializeField]
	private Text ButtonText;

	[SerializeField]
	private bool SetAsLastSibling = true;

	public bool IsPlaySE = true;

	[SerializeField]
	private bool IsAct = true;

	void Awake() {
		SGButton VSGButton = GetComponent<SGButton>();
		if(VSGButton != null) {
			VSGButton.IsNegative = IsNegative;
			VSGButton.IsNotWaitAnimation = IsNotWaitAnimation;
			VSGButton.ScaleAnimationEnable = ScaleAnimationEnable;
			VSGButton.SetAsLastSibling = SetAsLastSibling;
			VSGButton.IsPlaySE = IsPlaySE;
			VSGButton.IsAct = IsAct;
		}
		SGButtonEx VSGButtonEx = GetComponent<SGButtonEx>();
		if(VSGButtonEx != null) {
			VSGButtonEx.BaseImage = BaseImage;
			VSGButtonEx.DisableSprite = DisableSprite;
			VSGButtonEx.EnableSprite = EnableSprite;
			VSGButtonEx.ButtonText = ButtonText;
		}
	}
}
