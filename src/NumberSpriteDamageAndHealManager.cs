using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A lazily grown pool of damage and heal popups, up to NUMBERSPRITEDAMAGE_MAX_COUNT.
/// </summary>
public class NumberSpriteDamageAndHealManager : MonoBehaviour
{
	private NumberSpriteDamageAndHeal[] NumberSpriteDamageAndHeals;

	private LayerObject TargetLayerObject;

	public static NumberSpriteDamageAndHealManager Instance { get; private set; }

	private void Awake()
	{
		Instance = this;
	}

	public void Initialize()
	{
		StartCoroutine(InitializeCo());
	}

	private IEnumerator InitializeCo()
	{
		NumberSpriteDamageAndHeals = new NumberSpriteDamageAndHeal[GameSettings.NUMBERSPRITEDAMAGE_MAX_COUNT];
		for (int i = 0; i < GameSettings.NUMBERSPRITEDAMAGE_DEFAULT_COUNT; i++)
		{
			InitializeNumberSpriteDamage(i);
		}
		yield return 0;
		GameManager.Instance.DoNextInitializeStep();
	}

	public void FinalizeManager()
	{
	}

	public void ShowDamage(AttackManager.HIT_TYPE iHitType, LayerObject iLayerObject, float iX, float iY, int iDamage, bool iIsOverKill)
	{
		int num = 0;
		int num2 = 0;
		for (num2 = 0; num2 < GameSettings.NUMBERSPRITEDAMAGE_MAX_COUNT; num2++)
		{
			// Counts popups of the same kind, damage or heal, that are already active on this
			// target, to stack the new one above them.
			if (NumberSpriteDamageAndHeals[num2] != null && NumberSpriteDamageAndHeals[num2].GetIsActive(iDamage > 0) && NumberSpriteDamageAndHeals[num2].TargetLayerObject == iLayerObject)
			{
				num++;
			}
		}
		// Each popup stacked on the target is drawn one order higher and 30 units higher. For
		// example, the third popup gets order 22 and +60 Y.
		int iOrderInLayer = 20 + num;
		float iY2 = iY + (float)(num * 30);
		for (int i = 0; i < GameSettings.NUMBERSPRITEDAMAGE_MAX_COUNT; i++)
		{
			if (NumberSpriteDamageAndHeals[i] != null)
			{
				// Picks the first slot free for this kind, or creates one in the first empty slot.
				// If none is free, the value is dropped.
				if (!NumberSpriteDamageAndHeals[i].GetIsActive(iDamage > 0))
				{
					NumberSpriteDamageAndHeals[i].Show(iHitType, iLayerObject, iX, iY2, iDamage, iOrderInLayer, iIsOverKill);
					break;
				}
				continue;
			}
			InitializeNumberSpriteDamage(i);
			NumberSpriteDamageAndHeals[i].Show(iHitType, iLayerObject, iX, iY2, iDamage, iOrderInLayer, iIsOverKill);
			break;
		}
	}

	private void InitializeNumberSpriteDamage(int iIndex)
	{
		GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Game/NumberSpriteDamageAndHeal")) as GameObject;
		gameObject.transform.parent = base.gameObject.transform;
		NumberSpriteDamageAndHeal component = gameObject.GetComponent<NumberSpriteDamageAndHeal>();
		// The true flag always selects the first sprite sets.
		component.Initialize(true, iIndex);
		NumberSpriteDamageAndHeals[iIndex] = component;
	}
}
