/*
 * Pops a UI object from near-zero scale to full size over 0.4 seconds with an ease-out, then calls
 * the completion callback passed to Initialize.
 */
using UnityEngine;

public class InputAnimation : MonoBehaviour
{
	public delegate void AnimationComplete();

	public AnimationComplete animationComplete;

	public void Initialize(AnimationComplete iAnimationComplete)
	{
		animationComplete = iAnimationComplete;
		gameObject.transform.localScale = new Vector3(0.001f, 0.001f, 1f);
		LeanTween.scale(gameObject, Vector3.one, 0.4f).setEase(LeanTweenType.easeOutQuint).setOnComplete(OnShown);
	}
	
	public void OnShown()
	{
		animationComplete();
	}
}
