/*
 * Fills one row of the equip scene's accessory list with up to ITEM_COUNT AccessoryUnit slots from
 * AccessoryEquipScene. Each filled slot is tagged with how well it matches the character being
 * equipped. UpdateItem maps the row number to data positions and asks AccessoryMaster for a match
 * type, using the scene's character type and currently equipped id. It passes that type to the
 * unit, which shows MatchMark for a match and MatchMarkG for a group match. Presses and long
 * presses go to the scene's list handlers, and the search methods look only at this row's units.
 */
using System.Collections.Generic;
using UnityEngine;
    
public class AccessoryLineUnitForEquip : InfiniteScrollBaseItem 
{
    [SerializeField] private AccessoryUnit[] AccessoryUnits;

    public static int ITEM_COUNT = 5;
    
    public override void UpdateItem(InfiniteScroll parent, int count)
    {
		index = count;
        OnInitializedDelegate = parent.DecWaitInitializeCount;
		
		List<UserAccessoryData.UserAccessory> datas = AccessoryEquipScene.Instance.GetAccessoryDatas();
		int max = datas.Count;
		// Row 2 with ITEM_COUNT 5 covers data positions 10 to 14. Positions at or past the list
		// count get null, and the unit hides itself.
		int init = count * ITEM_COUNT;
        for(int locali = 0; locali < ITEM_COUNT; locali ++)
        {
            int index = init + locali;
            if(index < max)
            {
                // Counted only for slots with data; the unit's completion callback,
                // OnInitializedAccessoryUnit, brings the count back down.
                IncWaitInitializeCount();
				// Character type and equipped id are read again for each filled slot and decide
				// the match type for that entry.
				AccessoryMaster.CharacterType characterType = AccessoryEquipScene.Instance.GetCharacterType();
				int equipedId = AccessoryEquipScene.Instance.GetEquipedId();
				AccessoryMaster.MatchType matchType = AccessoryMaster.GetAccessoryMatchType(characterType, equipedId, datas[index]);
                AccessoryUnits[locali].InitializeForListIcon(index, datas[index], OnPressAccessoryUnit, OnLongPressAccessoryUnit, OnInitializedAccessoryUnit, false, matchType);
            }
            else
            {
                // Empty slots take the default match type none, so neither match mark is shown.
                AccessoryUnits[locali].InitializeForListIcon(index, null, OnPressAccessoryUnit, OnLongPressAccessoryUnit, OnInitializedAccessoryUnit, false);
            }
        }
    }
    
    private void OnPressAccessoryUnit(AccessoryUnit iAccessoryUnit)
    {
        AccessoryEquipScene.Instance.OnPressAccessoryList(iAccessoryUnit);
    }
    
    private void OnLongPressAccessoryUnit(AccessoryUnit iAccessoryUnit)
    {
        AccessoryEquipScene.Instance.OnLongPressAccessoryList(iAccessoryUnit);
    }
    
    private void OnInitializedAccessoryUnit()
    {
        DecWaitInitializeCount();
    }
	
	/// <summary>
	/// iIndex is the data position the unit received in UpdateItem, not its slot number from 0 to
	/// 4.
	/// </summary>
	public void ResetSelect(bool iFlag, int iIndex)
    {
        for(int i = 0; i < AccessoryUnits.Length; i ++)
        {
            if(AccessoryUnits[i] != null && AccessoryUnits[i].GetIndex() == iIndex)
            {
                AccessoryUnits[i].ResetSelect(iFlag);
            }
        }
    }
	
	/// <summary>
	/// Returns the first unit in this row whose data has the instance id, or null when none does.
	/// </summary>
	public AccessoryUnit GetAccessoryUnitByInstanceId(long iInstanceId)
	{
		for(int i = 0; i < AccessoryUnits.Length; i ++)
        {
            if(AccessoryUnits[i] != null && AccessoryUnits[i].GetAccessoryData() != null
			   && AccessoryUnits[i].GetAccessoryData().insId == iInstanceId)
			{
				return AccessoryUnits[i];
			}
        }
		
		return null;
	}

    /// <summary>
    /// Matches on the accessory kind id, which several instances can share; the first one in slot
    /// order is returned.
    /// </summary>
    public AccessoryUnit GetAccessoryUnitById(int iId)
    {
        for(int i = 0; i < AccessoryUnits.Length; i ++)
        {
            if(AccessoryUnits[i] != null && AccessoryUnits[i].GetAccessoryData() != null
			   && AccessoryUnits[i].GetAccessoryData().id == iId)
			{
				return AccessoryUnits[i];
			}
        }
        
        return null;
    }
}
