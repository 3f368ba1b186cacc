/*
 * Fills one row of an infinite-scroll accessory list with up to ITEM_COUNT AccessoryUnit slots,
 * taken from AccessoryScene's accessory list. It sends presses and long presses on those slots
 * back to the scene. UpdateItem maps the row number to a run of data positions. Each slot with
 * data raises the row's wait count and lowers it again through OnInitializedAccessoryUnit, while
 * the row's own completion callback is the parent scroll's DecWaitInitializeCount. The lookup
 * methods and ResetSelect search only the units of this row.
 */
using System.Collections.Generic;
using UnityEngine;
    
public class AccessoryLineUnit : InfiniteScrollBaseItem 
{
    [SerializeField] private AccessoryUnit[] AccessoryUnits;

    public static int ITEM_COUNT = 5;
    
    public override void UpdateItem(InfiniteScroll parent, int count)
    {
		index = count;
        OnInitializedDelegate = parent.DecWaitInitializeCount;
		
		List<UserAccessoryData.UserAccessory> datas = AccessoryScene.Instance.GetAccessoryDatas();
		int max = datas.Count;
		// Row number times slot count gives the first data position. Row 3 starts at 15 and covers
		// 15 to 19; with 17 accessories, positions 15 and 16 get data and 17 to 19 get null.
		int init = count * ITEM_COUNT;
        for(int locali = 0; locali < ITEM_COUNT; locali ++)
        {
            // This local index is the position in the data list, not the row's index field. Each
            // unit stores it, and ResetSelect later compares against it.
            int index = init + locali;
            if(index < max)
            {
                // Only filled slots add to the wait count, and each is counted before
                // InitializeForListIcon, whose completion callback lowers it.
                IncWaitInitializeCount();
				AccessoryUnits[locali].InitializeForListIcon(index, datas[index], OnPressAccessoryUnit, OnLongPressAccessoryUnit, OnInitializedAccessoryUnit, false);
            }
            else
            {
                // A null entry in icon mode makes the unit deactivate itself, so the slot
                // disappears.
                AccessoryUnits[locali].InitializeForListIcon(index, null, OnPressAccessoryUnit, OnLongPressAccessoryUnit, OnInitializedAccessoryUnit, false);
            }
        }
    }
    
    private void OnPressAccessoryUnit(AccessoryUnit iAccessoryUnit)
    {
        AccessoryScene.Instance.OnPressAccessory(iAccessoryUnit);
    }
    
    private void OnLongPressAccessoryUnit(AccessoryUnit iAccessoryUnit)
    {
        AccessoryScene.Instance.OnLongPressAccessory(iAccessoryUnit);
    }
    
    private void OnInitializedAccessoryUnit()
    {
        DecWaitInitializeCount();
    }
	
	
	/******************************************
	 * Get
	 *
	******************************************/
	public AccessoryUnit GetAccessoryUnitByInstanceId(long iInstanceId)
	{
		// Returns the first unit in this row holding the given instance id, or null; slots without
		// data are skipped.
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
	
	public void ResetSelect(bool iFlag, int iIndex)
    {
        for(int i = 0; i < AccessoryUnits.Length; i ++)
        {
            // Matches on the data position stored in each unit, so iIndex is a list position such
            // as 15, not a slot number from 0 to 4.
            if(AccessoryUnits[i] != null && AccessoryUnits[i].GetIndex() == iIndex)
            {
                AccessoryUnits[i].ResetSelect(iFlag);
            }
        }
    }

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
