/*
 * Shows one floating combo counter. ShowCombo clamps and places the popup, sets the number and
 * raises its sorting order with the combo count. It also plays fire particles at high combos and
 * starts the animation. The popup stays busy until its StopAnimationObserver calls OnShown, which
 * hides it and frees it for reuse.
 */
using UnityEngine;

public class NumberSpriteCombo : MonoBehaviour
{
	private const float HWIDTH = 160f;

	private NumberSprite NumberSprite;

	private GameObject Sprites;

	private Animator SpritesAnimator;

	private SpriteRenderer ComboSR;

	private SpriteRenderer Num0SR;

	private SpriteRenderer Num1SR;

	private int OrgOrderInLayerCombo;

	private int OrgOrderInLayerNum;

	public bool IsActive { get; private set; }

	private void Awake()
	{
		IsActive = false;
	}

	public void Initialize(int iIndex)
	{
		IsActive = false;
		Sprites = base.transform.FindChild("Sprites").gameObject;
		Sprites.GetComponent<StopAnimationObserver>().OnStop = OnShown;
		SpritesAnimator = Sprites.GetComponent<Animator>();
		GameObject numberSpriteObject = Sprites.transform.FindChild("NumberSprite").gameObject;
		NumberSprite = numberSpriteObject.GetComponent<NumberSprite>();
		NumberSprite.Initialize(SpriteResourceManager.Instance.NumbersSpriteGP0OW);
		NumberSprite.index = iIndex;
		base.gameObject.SetActive(false);
		ComboSR = Sprites.transform.FindChild("combo").GetComponent<SpriteRenderer>();
		Num0SR = numberSpriteObject.transform.FindChild("num0").GetComponent<SpriteRenderer>();
		Num1SR = numberSpriteObject.transform.FindChild("num1").GetComponent<SpriteRenderer>();
		OrgOrderInLayerCombo = ComboSR.sortingOrder;
		OrgOrderInLayerNum = Num0SR.sortingOrder;
	}

	public void FinalizeManager()
	{
		Sprites.GetComponent<StopAnimationObserver>().FinalizeManager();
	}

	public void ShowCombo(float iX, float iY, int iCombo)
	{
		// Calls made while the popup is busy are ignored.
		if (!IsActive)
		{
			// Keeps x at least 160 units inside each screen half-width, offset by BLOCK_POS.x; a
			// 640-wide screen with BLOCK_POS.x 0 gives the range -160 to 160.
			if (iX < 160f - GameManager.BLOCK_POS.x - GameSettings.SCREEN_WIDTH * 0.5f)
			{
				iX = 160f - GameManager.BLOCK_POS.x - GameSettings.SCREEN_WIDTH * 0.5f;
			}
			else if (iX > GameSettings.SCREEN_WIDTH * 0.5f - 160f - GameManager.BLOCK_POS.x)
			{
				iX = GameSettings.SCREEN_WIDTH * 0.5f - 160f - GameManager.BLOCK_POS.x;
			}
			IsActive = true;
			base.gameObject.transform.localPosition = new Vector2(iX, iY);
			base.gameObject.SetActive(true);
			NumberSprite.SetNumber(iCombo);
			// Adds two sorting steps per combo so a higher combo draws over a lower one; combo 3
			// adds 6.
			ComboSR.sortingOrder = OrgOrderInLayerCombo + iCombo * 2;
			Num0SR.sortingOrder = OrgOrderInLayerNum + iCombo * 2;
			Num1SR.sortingOrder = OrgOrderInLayerNum + iCombo * 2;
			// Exactly 4 plays ComboFireA, above 4 ComboFireB, and below 4 no particles.
			if (iCombo == 4)
			{
				ParticleManager.Instance.Play("ComboFireA", base.gameObject.transform.localPosition);
			}
			else if (iCombo > 4)
			{
				ParticleManager.Instance.Play("ComboFireB", base.gameObject.transform.localPosition);
			}
			SpritesAnimator.Play(0);
		}
	}

	public void OnShown()
	{
		IsActive = false;
		base.gameObject.SetActive(false);
	}
}
