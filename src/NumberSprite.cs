/*
 * Displays an integer as a row of digit sprites taken from children named num0, num1 and so on,
 * where num0 holds the ones digit. Initialize scans those children, records their starting
 * positions and stores the digit sprite set. SetNumber then clamps the value, shows or hides
 * leading digit objects, realigns them and assigns each digit's sprite. SetNumberWithAnimation
 * stores the target in Number at once, Update counts the displayed value toward it, and
 * EndAnimation forces the final view and fires the callback.
 */
using UnityEngine;

public class NumberSprite : MonoBehaviour
{
	public delegate void OnCompleteAnimation();

	/// <summary>
	/// Indexed by digit value, so it needs entries 0 through 9; while null, digit updates do
	/// nothing.
	/// </summary>
	private Sprite[] Sprites;

	private GameObject[] NumberSprites;

	private UnityEngine.UI.Image[] NumberSpriteImages;

	private SpriteRenderer[] NumberSpriteSpriterenderers;

	private RectTransform[] NumberSpriteRectTransforms;

	private int NumberSpritesCount;

	/// <summary>
	/// Captured only on the first InitializeBase, so re-initializing keeps the original layout even
	/// after alignment has moved the objects.
	/// </summary>
	private float[] BaseXs;

	private float[] BaseYs;

	private int MaxNum;

	private int MinNum;

	/// <summary>
	/// Count of active digit objects; center and left alignment lay out only this many.
	/// </summary>
	private int LastLength;

	/// <summary>
	/// Half the spacing between num0 and num1, e.g. 10 when num0 is at x 20 and num1 at x 0; stays
	/// 0 with a single digit.
	/// </summary>
	private float OffsetXh2;

	private bool IsShowZero;

	private bool IsHideAt0;

	private int AdjustType;

	public int index;

	public const int ADJUST_LEFT = 0;

	public const int ADJUST_CENTER = 1;

	public const int ADJUST_RIGHT = 2;

	private bool IsAnimation;

	private int AnimationBaseNumber;

	private int AnimationTargetNumber;

	private float AnimationStartTime;

	private float AnimationTargetTime;

	private OnCompleteAnimation OnCompleteAnimationDelegate;

	public int Number { get; private set; }

	public void Initialize(Sprite[] iSprites, bool iIsShowZero = false, int iAdjustType = ADJUST_RIGHT, bool iIsHideAt0 = false)
	{
		InitializeBase();
		Sprites = iSprites;
		IsAnimation = false;
		IsShowZero = iIsShowZero;
		AdjustType = iAdjustType;
		IsHideAt0 = iIsHideAt0;
		if (IsShowZero)
		{
			for (int i = 0; i < NumberSprites.Length; i++)
			{
				NumberSprites[i].SetActive(true);
			}
		}
		// InitializeBase reset Number to 0 before Sprites was assigned, so this repaints 0 with
		// real sprites.
		SetNumber(Number, true);
	}

	public void Update()
	{
		if (IsAnimation)
		{
			float time = Time.time - AnimationStartTime;
			// Linear progress; counting 100 to 200 over 2 seconds shows (int)(100 + 100 * 0.25) =
			// 125 after 0.5 seconds. Only the view changes, since Number already holds the target.
			float rate = time / AnimationTargetTime;
			if (rate >= 1f)
			{
				rate = 1f;
				EndAnimation();
			}
			else
			{
				int iNumber = (int)((float)AnimationBaseNumber + (float)(AnimationTargetNumber - AnimationBaseNumber) * rate);
				SetNumberView(iNumber);
			}
		}
	}

	public void SetNumber(int iNumber, bool iIsForth = false)
	{
		// Unchanged values are skipped unless forced, which EndAnimation relies on to repaint the
		// target that Number already holds.
		if (Number != iNumber || iIsForth)
		{
			Number = iNumber;
			SetNumberView(Number);
		}
	}

	public void SetOrderInLayer(int iOrderInLayer)
	{
		for (int i = 0; i < NumberSprites.Length; i++)
		{
			NumberSpriteSpriterenderers[i].sortingOrder = iOrderInLayer;
		}
	}

	public void SetNumberWithAnimation(int iNumber, float iTime, OnCompleteAnimation iOnCompleteAnimationDelegate = null)
	{
		OnCompleteAnimationDelegate = iOnCompleteAnimationDelegate;
		AnimationTargetNumber = iNumber;
		IsAnimation = true;
		// IsAnimation was just set, so for an unchanged value EndAnimation runs immediately and
		// the callback fires before this returns.
		if (Number != iNumber)
		{
			AnimationStartTime = Time.time;
			AnimationBaseNumber = Number;
			AnimationTargetTime = iTime;
			Number = iNumber;
		}
		else
		{
			EndAnimation();
		}
	}

	public void EndAnimation()
	{
		if (IsAnimation)
		{
			IsAnimation = false;
			SetNumber(AnimationTargetNumber, true);
			if (OnCompleteAnimationDelegate != null)
			{
				OnCompleteAnimationDelegate();
			}
		}
	}

	public int GetNumber()
	{
		return Number;
	}

	private void InitializeBase()
	{
		NumberSpritesCount = 0;
		int childIndex = 0;
		while (true)
		{
			// Counting stops at the first missing index, so children numbered after a gap are
			// ignored.
			Transform child = base.transform.FindChild("num" + childIndex);
			if (child == null)
			{
				break;
			}
			NumberSpritesCount++;
			childIndex++;
		}
		NumberSprites = new GameObject[NumberSpritesCount];
		NumberSpriteSpriterenderers = new SpriteRenderer[NumberSpritesCount];
		NumberSpriteImages = new UnityEngine.UI.Image[NumberSpritesCount];
		NumberSpriteRectTransforms = new RectTransform[NumberSpritesCount];
		if (BaseXs == null || BaseYs == null)
		{
			BaseXs = new float[NumberSpritesCount];
			BaseYs = new float[NumberSpritesCount];
			for (int i = 0; i < NumberSpritesCount; i++)
			{
				GameObject digitObject = base.transform.FindChild("num" + i).gameObject;
				BaseXs[i] = digitObject.transform.localPosition.x;
				BaseYs[i] = digitObject.transform.localPosition.y;
			}
		}
		for (int j = 0; j < NumberSpritesCount; j++)
		{
			GameObject digitObject = base.transform.FindChild("num" + j).gameObject;
			NumberSprites[j] = digitObject;
			NumberSpriteSpriterenderers[j] = digitObject.GetComponent<SpriteRenderer>();
			NumberSpriteImages[j] = digitObject.GetComponent<UnityEngine.UI.Image>();
			NumberSpriteRectTransforms[j] = digitObject.GetComponent<RectTransform>();
		}
		// Largest displayable value, e.g. 999 for three digits; SetNumberView clamps to it.
		MaxNum = (int)Mathf.Pow(10f, NumberSpritesCount) - 1;
		MinNum = 0;
		string spriteName = string.Empty;
		if (NumberSpriteSpriterenderers[0] != null)
		{
			spriteName = NumberSpriteSpriterenderers[0].sprite.name;
		}
		else if (NumberSpriteImages[0] != null)
		{
			spriteName = NumberSpriteImages[0].sprite.name;
		}
		LastLength = NumberSpritesCount;
		OffsetXh2 = 0f;
		if (NumberSpritesCount > 1)
		{
			OffsetXh2 = (BaseXs[0] - BaseXs[1]) / 2f;
		}
		IsShowZero = false;
		AdjustType = ADJUST_RIGHT;
		IsHideAt0 = false;
		SetNumber(0, true);
	}

	private void SetNumberView(int iNumber)
	{
		if (iNumber > MaxNum)
		{
			iNumber = MaxNum;
		}
		else if (iNumber < MinNum)
		{
			iNumber = MinNum;
		}
		if (!IsShowZero)
		{
			SetLength(iNumber, false);
		}
		if (IsHideAt0)
		{
			NumberSprites[NumberSpritesCount - 1].SetActive(iNumber != 0);
		}
		if (AdjustType == ADJUST_CENTER)
		{
			// Anchors on the last base position and shifts half a spacing per unused digit. With
			// digits at x 20, 0, -20 and a two-digit value, onesX is -10, so num0 moves to 10 and
			// num1 to -10, centered on 0.
			float onesX = BaseXs[BaseXs.Length - 1] + (float)(NumberSpritesCount - LastLength) * OffsetXh2;
			for (int i = 0; i < LastLength; i++)
			{
				Vector3 localPosition = NumberSprites[i].transform.localPosition;
				localPosition.x = onesX + (float)(LastLength - i - 1) * (OffsetXh2 * 2f);
				NumberSprites[i].transform.localPosition = localPosition;
			}
		}
		else if (AdjustType == ADJUST_LEFT)
		{
			for (int j = 0; j < LastLength; j++)
			{
				Vector3 localPosition = NumberSprites[j].transform.localPosition;
				localPosition.x = BaseXs[BaseXs.Length - 1] + (float)(LastLength - j - 1) * (OffsetXh2 * 2f);
				NumberSprites[j].transform.localPosition = localPosition;
			}
		}
		for (int k = 0; k < NumberSpritesCount; k++)
		{
			// Digit k of the value, e.g. 472 with k 1 gives (int)47.2 % 10 = 7. Hidden leading
			// digits are assigned too, so they show 0 when IsShowZero keeps them active.
			int digitValue = (int)((float)iNumber / Mathf.Floor(Mathf.Pow(10f, k))) % 10;
			SetNumberAtOneDigit(k, digitValue);
		}
	}

	private void SetLength(int iNumber, bool iIsMinus)
	{
		// Active states change only when this length differs from LastLength.
		int length = iNumber.ToString().Length;
		if (iIsMinus)
		{
			length++;
		}
		if (length != LastLength)
		{
			LastLength = length;
			for (int i = 0; i < length; i++)
			{
				NumberSprites[i].SetActive(true);
			}
			for (int j = length; j < NumberSpritesCount; j++)
			{
				NumberSprites[j].SetActive(false);
			}
		}
	}

	public void SetNumberAtOneDigit(int iDigit, int iNumber)
	{
		if (Sprites == null)
		{
			return;
		}
		if (NumberSpriteSpriterenderers[iDigit] != null)
		{
			NumberSpriteSpriterenderers[iDigit].sprite = Sprites[iNumber];
		}
		else
		{
			if (!(NumberSpriteImages[iDigit] != null))
			{
				return;
			}
			NumberSpriteImages[iDigit].sprite = Sprites[iNumber];
			NumberSpriteRectTransforms[iDigit].sizeDelta = new Vector2(Sprites[iNumber].rect.width, Sprites[iNumber].rect.height);
		}
	}

	public int GetNumberAtOneDigit(int iDigit)
	{
		// Reads Number, which during an animation already holds the target. iDigit counts from the
		// ones place, so 472 with iDigit 2 gives 4. An iDigit at or past the string length makes
		// Substring throw ArgumentOutOfRangeException.
		string text = Number.ToString();
		return int.Parse(text.Substring(text.Length - iDigit - 1, 1));
	}

	public void SetColor(Color iColor)
	{
		for (int i = 0; i < NumberSprites.Length; i++)
		{
			NumberSpriteSpriterenderers[i].color = iColor;
		}
	}
}
