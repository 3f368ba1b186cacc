/*
 * Shows one deck row: a parameter panel, the deck name, and one ShimobeDeckUnit per slot. The wait
 * count is raised by the slot count, and each slot calls back to release one. Clicks on slots and
 * list units are routed to DeckScene when it is showing, or to the character detail when
 * DungeonConfirmScene exists. Deck renaming goes through InputCanvas, and a name that passes
 * validation is written into the player's deck data.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Globalization;

public class DeckUnit : InfiniteScrollBaseItem
{
	[SerializeField] ShimobeParameterUnit ShimobeParameterUnit;
	[SerializeField] Text DeckNameText;
	[SerializeField] ShimobeDeckUnit[] ShimobeDeckUnits;
	
	int DeckIndex;
	
	public override void UpdateItem(InfiniteScroll parent, int count)
	{
		index = count;
		// The scroll index is also the index into deckDataList, and RedrawDeckParameterUnit uses
		// it later.
		DeckIndex = count;
		OnInitializedDelegate = parent.DecWaitInitializeCount;
		
		Initialize(MyStatus.status.deckDataList[count].name, MyStatus.status.deckDataList[count], MyStatus.status.deckDataList[count].charList);
	}

	public void Initialize(string iDeckName, MyStatus.DeckData iDeckData, List<CharacterData> iCharDatas = null)
	{
		ShimobeParameterUnit.Initialize(index, iDeckData);

		//Deck Name.
		if(DeckNameText!=null)
		{
			DeckNameText.text = iDeckName;
		}

		// One count is added per slot, and OnInitializedShimobeDeckUnit removes one as each slot
		// finishes.
		IncWaitInitializeCount(ShimobeDeckUnits.Length);
		for(int i = 0; i < ShimobeDeckUnits.Length; ++i)
		{
			// A null character list gives every slot a null character. Otherwise the list, like
			// shimobeList, needs at least as many entries as there are slots.
			CharacterData charData = (iCharDatas != null) ? iCharDatas[i] : null;
			ShimobeDeckUnits[i].Initialize(i, charData, this, iDeckData.shimobeList[i], 0, OnInitializedShimobeDeckUnit);
		}
	}

	public void RedrawDeckParameterUnit()
	{
		// This reruns the full Initialize, so it again adds one pending count per slot.
		Initialize(MyStatus.status.deckDataList[DeckIndex].name, MyStatus.status.deckDataList[DeckIndex], MyStatus.status.deckDataList[DeckIndex].charList);
	}

	public ShimobeParameterUnit GetShimobeParameterUnit()
	{
		return ShimobeParameterUnit;
	}

	public ShimobeDeckUnit GetShimobeDeckUnit(int iIndex)
	{
		return ShimobeDeckUnits[iIndex];
	}

	public void ResetSelect(bool iIsDeckUnit, bool iIsSelectDeckUnit, bool iIsShimobeUnit, bool iIsSelectShimobeUnit)
	{
		for(int i = 0; i < ShimobeDeckUnits.Length; ++i)
		{
			ShimobeDeckUnits[i].ResetSelect(iIsDeckUnit, iIsSelectDeckUnit, iIsShimobeUnit, iIsSelectShimobeUnit);
		}
	}

	//Called when clicking on the Shimobeya in the deck.
	public void OnClickShimobeDeckUnit(ShimobeDeckUnit iShimobeDeckUnit)
	{
		if(DeckScene.Instance != null && DeckScene.Instance.GetIsShow())
		{
			DeckScene.Instance.OnClickShimobeDeckUnit(iShimobeDeckUnit);
		}
		else if(DungeonConfirmScene.Instance != null)
		{
			CharacterDetailScene.Show(iShimobeDeckUnit.GetCharacterData());
		}
	}

	//Called when clicking the Shimobeek list.
	public void OnClickShimobeUnit(ShimobeUnit iShimobeUnit)
	{
		if(DeckScene.Instance != null && DeckScene.Instance.GetIsShow())
		{
			DeckScene.Instance.OnClickShimobeUnit(iShimobeUnit);
		}
	}

	public void OnClickEditDeckButton()
	{
		// Editing stays closed until the first tutorial counts as cleared.
		if(Scenario.Instance.GetIsClearedFirstTutorial(true))
		{
			DeckScene.Show(true);
		}
	}

	void OnInitializedShimobeDeckUnit()
	{
		DecWaitInitializeCount(1);
	}

	public void ChangeDeckName(string iDeckName)
	{
		MyStatus.status.GetDeck(-1).name = DeckNameText.text;
	}

	public void OnEditDeckName()
	{
		// Input is limited to 10 characters, and OnInputedDeckName receives the result.
		InputCanvas.Instance.Show(SystemSettings.Words.Descriptions.EDIT_DECK_NAME, DeckNameText.text, 10, OnInputedDeckName, "決定", "キャンセル");
	}

	void OnInputedDeckName(string iStr)
	{
		StringInfo info = new System.Globalization.StringInfo(iStr);
		// A text-element count below the UTF-16 length means the input has surrogate pairs or
		// combining sequences, and it is rejected. For example, "ab😀" is 4 chars but only 3
		// elements.
		if(info.LengthInTextElements < iStr.Length)
		{
			SystemSettings.WORDS.DESCRIPTIONS words = SystemSettings.Words.Descriptions;
			MessageReceiveDialog.Show(words.INPUT_ERROR);
		}
		else
		{
			// A match against the configured pattern counts as invalid input, so only non-matching
			// names are stored.
			if(Regex.IsMatch(iStr, SystemSettings.Parameters.INPUT_REGEX))
			{
				MessageReceiveDialog.Show(SystemSettings.Words.Descriptions.INPUT_ERROR);
			}
			else
			{
				DeckNameText.text = iStr;
				MyStatus.status.deckDataList[DeckIndex].name = iStr;
			}
		}
	}

	public ShimobeUnit GetShimobeUnitById(int iId)
	{
		// Returns the first slot whose shimobe id matches, or null when none does.
		for(int i = 0; i < ShimobeDeckUnits.Length; ++i)
		{
			if((int)ShimobeDeckUnits[i].GetShimobeUnit().GetShimobeData().shimobeId == iId)
			{
				return ShimobeDeckUnits[i].GetShimobeUnit();
			}
		}
		return null;
	}
}
