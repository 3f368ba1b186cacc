/*
 * Fills one row of the reinforce scene's accessory list with up to ITEM_COUNT AccessoryUnit slots
 * from AccessoryReinforceScene. It marks the accessory chosen as the base, and the others of the
 * same kind. A slot gets the base flag when its instance id equals the scene's base instance id,
 * and a match mark when its kind id equals the base kind id. The unit treats a base slot as not
 * pressable and ignores long presses on it. Presses and long presses go to the scene's list
 * handlers.
 */
using System.Collections.Generic;
using UnityEngine;
    
public class AccessoryLineUnitForReinforce : InfiniteScrollBaseItem 
{
    [SerializeField] private AccessoryUnit[] AccessoryUnits;

    public static int ITEM_COUNT = 5;
    
    public override void UpdateItem(InfiniteScroll parent, int count)
    {
		index = count;
        OnInitializedDelegate = parent.DecWaitInitializeCount;
		
		List<UserAccessoryData.UserAccessory> datas = AccessoryReinforceScene.Instance.GetAccessoryDatas();
		int max = datas.Count;
		// Row 4 starts at data position 20. A list of 22 fills positions 20 and 21 and leaves 22
		// to 24 empty.
		int init = count * ITEM_COUNT;
		
		long baseInsId = AccessoryReinforceScene.Instance.GetBaseAccessoryInsId();
		int baseId = AccessoryReinforceScene.Instance.GetBaseAccessoryId();
		
		// All five slots are counted at once because every slot reports back through
		// OnInitializedAccessoryUnit. Filled slots report after their icon load, and empty slots
		// report right away when they hide.
		IncWaitInitializeCount(ITEM_COUNT);
        for(int locali = 0; locali < ITEM_COUNT; locali ++)
        {
            int index = init + locali;
            if(index < max)
            {
				// With a base of instance 42 and kind 7, every entry of kind 7 gets the match
				// mark, the base included. Only instance 42 also gets the base flag.
				AccessoryMaster.MatchType matchType = datas[index].id == baseId ? AccessoryMaster.MatchType.match : AccessoryMaster.MatchType.none;
                AccessoryUnits[locali].InitializeForListIcon(index, datas[index], OnPressAccessoryUnit, OnLongPressAccessoryUnit, OnInitializedAccessoryUnit,
				                                             datas[index].insId == baseInsId, matchType);
            }
            else
            {
                // Empty slots keep the defaults: not base and no match mark.
                AccessoryUnits[locali].InitializeForListIcon(index, null, OnPressAccessoryUnit, OnLongPressAccessoryUnit, OnInitializedAccessoryUnit, false);
            }
        }
    }
    
    private void OnPressAccessoryUnit(AccessoryUnit iAccessoryUnit)
    {
        AccessoryReinforceScene.Instance.OnPressAccessoryList(iAccessoryUnit);
    }
    
    private void OnLongPressAccessoryUnit(AccessoryUnit iAccessoryUnit)
    {
        AccessoryReinforceScene.Instance.OnLongPressAccessoryList(iAccessoryUnit);
    }
    
    private void OnInitializedAccessoryUnit()
    {
        DecWaitInitializeCount();
    }
	
	/// <summary>
	/// iIndex is the data position given to the unit in UpdateItem.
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
    /// Kind ids can repeat across instances; the first match in slot order is returned, or null.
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
