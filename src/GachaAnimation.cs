/*
 * Relays each public call to the matching method of the GachaAnimationDialog instance, so whatever
 * calls into this component can drive the dialog's fade, animations, text, disabler and close
 * button without a reference to the dialog.
 */
using UnityEngine;

public class GachaAnimation : MonoBehaviour
{
    public void AnimationEnd(){
        GachaAnimationDialog.Instance.AnimationEnd();
    }

    public void FadeOut(){
        GachaAnimationDialog.Instance.OnFade();
    }

    public void PlayDialogAnimation() {
        GachaAnimationDialog.Instance.PlayDialogAnimation();
    }
    public void PlayItemAnimation() {
        GachaAnimationDialog.Instance.PlayItemAnimation();
    }

    /// <summary>
    /// ShowZawa forwards to the dialog's ShowText, not to a method of its own name.
    /// </summary>
    public void ShowZawa() {
        GachaAnimationDialog.Instance.ShowText();
    }

    public void PlayResultVoice() {

    }

    public void HideDisabler() {
        GachaAnimationDialog.Instance.HideDisabler();
    }

	public void ShowCloseButton() {
		GachaAnimationDialog.Instance.ShowCloseButton();
	}
}
