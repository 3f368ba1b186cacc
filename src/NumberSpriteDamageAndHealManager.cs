/*
 * Pools damage and heal popups and stacks those aimed at one target. ShowDamage counts active
 * popups for the same target and side and raises the order and height for each one. It then uses
 * the first popup whose matching side is idle, or creates one in the first empty slot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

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
		// The coroutine allocates and fills the pool before its first yield, so the pool exists
		// when this returns; GameManager is told to continue a frame later.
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
		int stackCount = 0;
		int j = 0;
		for (j = 0; j < GameSettings.NUMBERSPRITEDAMAGE_MAX_COUNT; j++)
		{
			if (NumberSpriteDamageAndHeals[j] != null && NumberSpriteDamageAndHeals[j].GetIsActive(iDamage > 0) && NumberSpriteDamageAndHeals[j].TargetLayerObject == iLayerObject)
			{
				stackCount++;
			}
		}
		// Two active damage popups on the same target give order 22 and a position 60 units
		// higher.
		int iOrderInLayer = 20 + stackCount;
		float iY2 = iY + (float)(stackCount * 30);
		for (int i = 0; i < GameSettings.NUMBERSPRITEDAMAGE_MAX_COUNT; i++)
		{
			if (NumberSpriteDamageAndHeals[i] != null)
			{
				// Only the matching side is checked, so a popup showing a heal can still take
				// damage.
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
		GameObject popupObject = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Game/NumberSpriteDamageAndHeal")) as GameObject;
		popupObject.transform.parent = base.gameObject.transform;
		NumberSpriteDamageAndHeal popup = popupObject.GetComponent<NumberSpriteDamageAndHeal>();
		// Always uses the GameParts0 digit sprites.
		popup.Initialize(true, iIndex);
		NumberSpriteDamageAndHeals[iIndex] = popup;
	}
}
