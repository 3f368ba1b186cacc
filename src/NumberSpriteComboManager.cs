/*
 * Pools combo popups. Initialize allocates slots up to the maximum, fills the default count, waits
 * a frame and then tells GameManager to continue. ShowCombo reuses the first idle popup or creates
 * one in the first empty slot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NumberSpriteComboManager : MonoBehaviour
{
	private NumberSpriteCombo[] NumberSpriteCombos;

	public static NumberSpriteComboManager Instance { get; private set; }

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
		NumberSpriteCombos = new NumberSpriteCombo[GameSettings.NUMBERSPRITECOMBO_MAX_COUNT];
		for (int i = 0; i < GameSettings.NUMBERSPRITECOMBO_DEFAULT_COUNT; i++)
		{
			InitializeNumberSpriteCombo(i);
		}
		yield return 0;
		GameManager.Instance.DoNextInitializeStep();
	}

	public void FinalizeManager()
	{
	}

	public void ShowCombo(float iX, float iY, int iCombo)
	{
		// Slots fill in ascending order, so empty slots only follow filled ones; when every slot
		// up to the maximum is busy, the combo is not shown.
		for (int i = 0; i < GameSettings.NUMBERSPRITECOMBO_MAX_COUNT; i++)
		{
			if (NumberSpriteCombos[i] != null)
			{
				if (!NumberSpriteCombos[i].IsActive)
				{
					NumberSpriteCombos[i].ShowCombo(iX, iY, iCombo);
					break;
				}
				continue;
			}
			InitializeNumberSpriteCombo(i);
			NumberSpriteCombos[i].ShowCombo(iX, iY, iCombo);
			break;
		}
	}

	private void InitializeNumberSpriteCombo(int iIndex)
	{
		GameObject comboObject = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Game/NumberSpriteCombo")) as GameObject;
		comboObject.transform.parent = base.gameObject.transform;
		NumberSpriteCombo combo = comboObject.GetComponent<NumberSpriteCombo>();
		combo.Initialize(iIndex);
		NumberSpriteCombos[iIndex] = combo;
	}
}
