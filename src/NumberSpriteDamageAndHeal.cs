/*
 * Pops up a damage or heal number for a target, with a separate unit for each. Show picks the side
 * by the sign of the value and either starts a new number or adds to the one still showing. It
 * sets scale and markers by hit type and triggers the unit's animation. Each side stays active
 * until its StopAnimationObserver calls OnShownDamage or OnShownHeal. TargetLayerObject is cleared
 * only once both sides are idle, and the manager relies on it to stack popups per target.
 */
using System;
using UnityEngine;

public class NumberSpriteDamageAndHeal : MonoBehaviour
{
	[SerializeField]
	private GameObject NumberSpriteDamageUnit;

	[SerializeField]
	private GameObject NumberSpriteHealUnit;

	[SerializeField]
	private NumberSprite NumberSpriteDamage;

	[SerializeField]
	private NumberSprite NumberSpriteHeal;

	[SerializeField]
	private GameObject OverKill;

	[SerializeField]
	private GameObject Guard;

	[SerializeField]
	private GameObject Critical;

	private bool IsActiveDamage;

	private bool IsActiveHeal;

	[SerializeField]
	private Animator NumberSpriteDamageAnimator;

	[SerializeField]
	private Animator NumberSpriteHealAnimator;

	private int AddedCountDamage;

	private int AddedCountHeal;

	private static Vector3 NORMAL_SCALE = new Vector3(1f, 1f, 1f);

	private static Vector3 CRITICAL_SCALE = new Vector3(1.2f, 1.2f, 1f);

	private static Vector3 GUARD_SCALE = new Vector3(0.8f, 0.8f, 1f);

	public LayerObject TargetLayerObject { get; private set; }

	private void Awake()
	{
		IsActiveDamage = false;
		IsActiveHeal = false;
	}

	public void Initialize(bool iIsGameParts0, int iIndex)
	{
		IsActiveDamage = false;
		IsActiveHeal = false;
		// GameParts0 selects the GP0 digit sets and otherwise the GP3 ones; both numbers are
		// centered.
		NumberSpriteDamage.Initialize((!iIsGameParts0) ? SpriteResourceManager.Instance.NumbersSpriteGP3BR : SpriteResourceManager.Instance.NumbersSpriteGP0BR, false, NumberSprite.ADJUST_CENTER);
		NumberSpriteDamage.index = iIndex;
		NumberSpriteHeal.Initialize((!iIsGameParts0) ? SpriteResourceManager.Instance.NumbersSpriteGP3Heal : SpriteResourceManager.Instance.NumbersSpriteGP0Heal, false, NumberSprite.ADJUST_CENTER);
		NumberSpriteHeal.index = iIndex;
		NumberSpriteDamageUnit.GetComponent<StopAnimationObserver>().OnStop = OnShownDamage;
		NumberSpriteHealUnit.GetComponent<StopAnimationObserver>().OnStop = OnShownHeal;
	}

	public void FinalizeManager()
	{
		NumberSpriteDamageUnit.GetComponent<StopAnimationObserver>().FinalizeManager();
		NumberSpriteHealUnit.GetComponent<StopAnimationObserver>().FinalizeManager();
	}

	public void Show(AttackManager.HIT_TYPE iHitType, LayerObject iLayerObject, float iX, float iY, int iDamage, int iOrderInLayer = -1, bool iIsOverKill = false)
	{
		float realtimeSinceStartup = Time.realtimeSinceStartup;
		// Positive values are damage and negative values are heals shown as their magnitude; 0
		// only updates the OverKill marker.
		if (iDamage > 0)
		{
			NumberSpriteDamage.gameObject.SetActive(true);
			NumberSpriteHeal.gameObject.SetActive(false);
			if (iOrderInLayer != -1)
			{
				NumberSpriteDamage.SetOrderInLayer(iOrderInLayer);
				// A random tilt of up to 6 degrees either way, applied only when a sorting order
				// is given.
				base.transform.localRotation = Quaternion.AngleAxis(UnityEngine.Random.Range(-6f, 6f), Vector3.forward);
			}
			if (!IsActiveDamage)
			{
				IsActiveDamage = true;
				TargetLayerObject = iLayerObject;
				// Without a target the popup keeps its previous position; damage gets up to 12
				// units of random horizontal jitter.
				if (iLayerObject != null)
				{
					base.gameObject.transform.localPosition = new Vector2(iX + UnityEngine.Random.Range(-12f, 12f), iY);
				}
				NumberSpriteDamage.SetNumber(iDamage);
				AddedCountDamage = 0;
			}
			else
			{
				// While the damage number is still showing, hits accumulate. GetNumber returns the
				// unclamped total, so the sum keeps growing even after the view stops at its
				// maximum.
				NumberSpriteDamage.SetNumber(NumberSpriteDamage.GetNumber() + iDamage);
				AddedCountDamage++;
			}
			NumberSpriteDamageAnimator.SetTrigger("Damage");
			switch (iHitType)
			{
			case AttackManager.HIT_TYPE.Normal:
				base.transform.localScale = NORMAL_SCALE;
				Critical.SetActive(false);
				Guard.SetActive(false);
				break;
			case AttackManager.HIT_TYPE.Critical:
				base.transform.localScale = CRITICAL_SCALE;
				Critical.SetActive(true);
				Guard.SetActive(false);
				break;
			case AttackManager.HIT_TYPE.Guard:
				base.transform.localScale = GUARD_SCALE;
				Critical.SetActive(false);
				Guard.SetActive(true);
				break;
			}
		}
		else if (iDamage < 0)
		{
			NumberSpriteDamage.gameObject.SetActive(false);
			NumberSpriteHeal.gameObject.SetActive(true);
			if (iOrderInLayer != -1)
			{
				NumberSpriteHeal.SetOrderInLayer(iOrderInLayer);
			}
			if (!IsActiveHeal)
			{
				IsActiveHeal = true;
				TargetLayerObject = iLayerObject;
				if (iLayerObject != null)
				{
					base.gameObject.transform.localPosition = new Vector2(iX, iY);
				}
				NumberSpriteHeal.SetNumber(-iDamage);
				AddedCountHeal = 0;
				ResetScaleHeal();
			}
			else
			{
				// Subtracting the negative amount adds it, so 30 shown plus a heal of -20 gives
				// 50.
				NumberSpriteHeal.SetNumber(NumberSpriteHeal.GetNumber() - iDamage);
				AddedCountHeal++;
				ResetScaleHeal();
			}
			NumberSpriteHealAnimator.SetTrigger("Heal");
			base.transform.localScale = NORMAL_SCALE;
			Critical.SetActive(false);
			Guard.SetActive(false);
		}
		if (OverKill != null)
		{
			OverKill.SetActive(iIsOverKill);
		}
	}

	public bool GetIsActive(bool iIsDamage)
	{
		if (iIsDamage)
		{
			return IsActiveDamage;
		}
		return IsActiveHeal;
	}

	public void OnShownDamage()
	{
		IsActiveDamage = false;
		if (!IsActiveHeal)
		{
			TargetLayerObject = null;
		}
	}

	public void OnShownHeal()
	{
		IsActiveHeal = false;
		if (!IsActiveDamage)
		{
			TargetLayerObject = null;
		}
	}

	private void ResetScaleDamage()
	{
		base.gameObject.transform.localScale = new Vector2(GameSettings.DAMAGE_EFFECT_BASE_SIZE, GameSettings.DAMAGE_EFFECT_BASE_SIZE);
	}

	private void ResetScaleHeal()
	{
		base.gameObject.transform.localScale = new Vector2(GameSettings.DAMAGE_EFFECT_BASE_SIZE, GameSettings.DAMAGE_EFFECT_BASE_SIZE);
	}
}
