/*
 * Shows one point reward with its point threshold and a claimed check mark. The light animator is
 * turned on when the reward is not yet claimed and the simulated post-event point total reaches
 * the threshold. StartGetAnimation uses the same test to turn on the get animator.
 */
using UnityEngine;
using UnityEngine.UI;

public class PointRewardItemUnit : RewardItemUnit
{
	[SerializeField] Text Pt;
	[SerializeField] GameObject CheckMark;

	bool IsChecked;
	Animator LightAnimator;
	Animator GetAnimator;
	int MyPt;

	/// <summary>
	/// Both animators are dereferenced here, so callers must pass them even though they default to
	/// null.
	/// </summary>
	public void Initialize(int iType, int iItemId, int iCount, int iPt, bool iIsChecked, TextureLoader.OnTextrueLoadedDelegate iOnInitialized, Animator iLightAnimator = null, Animator iGetAnimator = null) 
	{
		base.Initialize(iType, iItemId, iCount, iOnInitialized);
		ItemType = iType;
		ItemId = iItemId;
		IsChecked = iIsChecked;
		MyPt = iPt;
		LightAnimator = iLightAnimator;
		GetAnimator = iGetAnimator;

		Pt.text = iPt + "pt";
		CheckMark.SetActive(iIsChecked);

		LightAnimator.gameObject.SetActive(false);
		GetAnimator.gameObject.SetActive(false);

		long eventPoint = EventSimulateData.EventSimulateResponse.afterPoint;
		// For example, a 500pt threshold with afterPoint 620 and the reward not yet checked turns
		// the light on.
		if(!IsChecked && eventPoint >= MyPt)
		{
			LightAnimator.gameObject.SetActive(true);
		}
		else
		{
			LightAnimator.gameObject.SetActive(false);
		}
	}

	public void StartGetAnimation()
	{
		long eventPoint = EventSimulateData.EventSimulateResponse.afterPoint;
		// The test matches Initialize, so only rewards that the new total newly reaches play the
		// get effect.
		if(!IsChecked && eventPoint >= MyPt)
		{
			GetAnimator.gameObject.SetActive(true);
		}
		else
		{
			GetAnimator.gameObject.SetActive(false);
		}
	}
}
