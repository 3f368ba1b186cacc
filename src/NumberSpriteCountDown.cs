/*
 * Shows a countdown number and switches its animation to a warning look as the value gets low;
 * SpriteResourceManager.Instance must be set before Awake.
 */
using UnityEngine;

public class NumberSpriteCountDown : MonoBehaviour
{
	[SerializeField]
	private bool IsAdjustCenter;

	private NumberSprite NumberSprite;

	private static string[] TRIGGERS = new string[3] { "normal", "red1", "red2" };

	private int RedLevel;

	private Animator Animator;

	public void Awake()
	{
		GameObject numberSpriteObject = base.transform.FindChild("NumberSprite").gameObject;
		NumberSprite = numberSpriteObject.GetComponent<NumberSprite>();
		int iAdjustType = ((!IsAdjustCenter) ? NumberSprite.ADJUST_RIGHT : NumberSprite.ADJUST_CENTER);
		NumberSprite.Initialize(SpriteResourceManager.Instance.NumbersSpriteGP0BWMini, false, iAdjustType);
		RedLevel = -1;
		Animator = GetComponent<Animator>();
	}

	public void SetNumber(int iValue)
	{
		NumberSprite.SetNumber(iValue);
		// A value of 1 or less gives red2, 2 to 3 gives red1, and above 3 gives normal; the
		// trigger fires on every call.
		RedLevel = ((iValue > 1) ? ((iValue <= 3) ? 1 : 0) : 2);
		Animator.SetTrigger(TRIGGERS[RedLevel]);
	}

	public int GetNumber()
	{
		return NumberSprite.GetNumber();
	}
}
