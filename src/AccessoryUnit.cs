/*
 * Draws one accessory slot as a pressable icon and tracks its per-slot state: selection, the
 * equipped and base flags, and whether presses are accepted. Each of the four Initialize methods
 * stores the slot's index, show type and callbacks, then calls InitializeAccessoryData. That
 * method lays out the slot for its show type and, when there is data, starts the icon load.
 * OnInitializedDelegate fires once when the slot is ready and is then cleared. For a loaded icon
 * this happens in OnLoaded; for an empty slot it happens at once. Selection is written back into
 * the accessory data, so it follows the data when the slot is redrawn.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AccessoryUnit : MonoBehaviour
{
    public delegate void OnPressUnit(AccessoryUnit iAccessoryUnit);
    public delegate void OnLongPressUnit(AccessoryUnit iAccessoryUnit);
    public delegate void OnInitialized();
    
    /// <summary>
    /// Picks the layout: Icon for list rows, EquipShimobe and EquipCharacter for equip slots with
    /// unlock rules, and Material for material slots.
    /// </summary>
    public enum ShowType
    {
        Icon,
		EquipShimobe,
		EquipCharacter,
		Material,
    }

    [SerializeField] private TextureLoader iconObj;
    [SerializeField] private Text          Level;
    [SerializeField] private Image         Rare;
	[SerializeField] private GameObject    SelectedFrame;
	[SerializeField] private GameObject    EquipedFrame;
	[SerializeField] private GameObject    BaseFrame;
	[SerializeField] private GameObject	   Blank;
	[SerializeField] private GameObject	   NullBase;
    [SerializeField] private Sprite[]      RareSprites;
	[SerializeField] private GameObject	   LockIcon;
	[SerializeField] private Text		   LockText;
    [SerializeField] private GameObject    MatchMark;
    [SerializeField] private GameObject    MatchMarkG;
    
    public  OnPressUnit            OnPressUnitDelegate { get; private set; }
    public  OnLongPressUnit        OnLongPressUnitDelegate { get; private set; }
    public  OnInitialized          OnInitializedDelegate { get; private set; }
    private ShowType               MyShowType;
	private ShimobeData				MyShimobeData;
    private UserAccessoryData.UserAccessory  MyAccessoryData;
    private int                    Index;
    /// <summary>
    /// Decides whether OnPressButtonUnit forwards a press. It is set per show type in
    /// InitializeAccessoryData and recomputed by ResetIsEnabledForIcon.
    /// </summary>
    private bool                   IsButtonEnabled;
    private bool                   IsEquiped;
	/// <summary>
	/// Set only by InitializeForListIcon; a base slot is not pressable and ignores long presses.
	/// </summary>
	private bool					IsBaseAccessory;

	/// <summary>
	/// When set, ResetEquip recomputes IsButtonEnabled, so an equipped icon stops accepting
	/// presses. When clear, the enabled state from InitializeAccessoryData stays.
	/// </summary>
	[SerializeField] bool IsSelectableByEquip = false;
    
	/// <summary>
	/// Sets up a character's equip slot. An empty slot is shown as blank, locked by user rank, or
	/// absent, depending on its Index.
	/// </summary>
	public void InitializeForEquipCharacter(int 					iIndex,
						   					UserAccessoryData.UserAccessory	iAccessoryData,
						   					OnPressUnit 			iOnPressUnit,
						   					OnLongPressUnit 		iOnLongPressUnit,
						   					OnInitialized 			iOnInitialized)
	{
        Index                       = iIndex;
        MyShowType                  = ShowType.EquipCharacter;
		OnPressUnitDelegate         = iOnPressUnit;
        OnLongPressUnitDelegate     = iOnLongPressUnit;
        OnInitializedDelegate       = iOnInitialized;
		InitializeAccessoryData(iAccessoryData);
	}
	
	/// <summary>
	/// MyShimobeData must be set before InitializeAccessoryData, which reads its Rarity and
	/// IsDappiMax when the slot is empty.
	/// </summary>
	public void InitializeForEquipShimobe(int 						iIndex,
										  UserAccessoryData.UserAccessory	iAccessoryData,
						   				  ShimobeData				iShimobeData,
										  OnPressUnit 				iOnPressUnit,
										  OnLongPressUnit 			iOnLongPressUnit,
										  OnInitialized 			iOnInitialized)
	{
        Index                       = iIndex;
        MyShowType                  = ShowType.EquipShimobe;
		MyShimobeData				= iShimobeData;
		OnPressUnitDelegate         = iOnPressUnit;
        OnLongPressUnitDelegate     = iOnLongPressUnit;
        OnInitializedDelegate       = iOnInitialized;
		InitializeAccessoryData(iAccessoryData);
	}
	
	/// <summary>
	/// Sets up a material slot; an empty one shows Blank and still takes presses.
	/// </summary>
	public void InitializeForMaterial(int 							iIndex,
						   			  UserAccessoryData.UserAccessory	iAccessoryData,
						   			  OnPressUnit 					iOnPressUnit,
						   			  OnLongPressUnit 				iOnLongPressUnit,
						   			  OnInitialized 				iOnInitialized)
	{
        Index                       = iIndex;
        MyShowType                  = ShowType.Material;
		OnPressUnitDelegate         = iOnPressUnit;
        OnLongPressUnitDelegate     = iOnLongPressUnit;
        OnInitializedDelegate       = iOnInitialized;
		InitializeAccessoryData(iAccessoryData);
	}

	/// <summary>
	/// Sets up a slot in a list row. iIsBaseAccessory marks the slot as the reinforce base, and
	/// iMatchType picks which match mark, if any, is shown.
	/// </summary>
	public void InitializeForListIcon(int 							iIndex,
                                            UserAccessoryData.UserAccessory  	iAccessoryData,
                                            OnPressUnit 					iOnPressUnit,
                                            OnLongPressUnit 				iOnLongPressUnit,
                                            OnInitialized 					iOnInitialized,
                                            bool                            iIsBaseAccessory = false,
                                            AccessoryMaster.MatchType       iMatchType = AccessoryMaster.MatchType.none)
    {
        Index                       = iIndex;
        MyShowType                  = ShowType.Icon;
        OnPressUnitDelegate         = iOnPressUnit;
        OnLongPressUnitDelegate     = iOnLongPressUnit;
        OnInitializedDelegate       = iOnInitialized;
        // Must be set before InitializeAccessoryData, whose ResetIsEnabledForIcon reads it to
        // disable a base slot.
        IsBaseAccessory 			= iIsBaseAccessory;
        if(BaseFrame != null)
        {
            BaseFrame.SetActive(IsBaseAccessory);
        }
        // Blank and NullBase are used by the equip layouts and are kept hidden in list rows.
        if(Blank != null)
        {
            Blank.SetActive(false);
        }
        if(NullBase != null)
        {
            NullBase.SetActive(false);
        }
		InitializeAccessoryData(iAccessoryData);
		
		// InitializeAccessoryData has just cleared the equipped flag, so it is set again here when
		// MyStatus reports the instance as equipped; -1 means not equipped.
		if(iAccessoryData != null)
        {
			if(MyStatus.status.GetIsEquipedByAccessoryInstanceId(iAccessoryData.insId) != -1)
            {
                ResetEquip(true);
            }
        }
        // These marks are set even for an empty slot, which has already been deactivated by this
        // point.
        if(MatchMark != null)
        {
            MatchMark.SetActive(iMatchType == AccessoryMaster.MatchType.match);
        }
        if(MatchMarkG != null)
        {
            MatchMarkG.SetActive(iMatchType == AccessoryMaster.MatchType.matchGroup);
        }
    }

    public void RedrawLevelText(int iLevel)
    {
        Level.text = "Lv" + iLevel;
    }

    /// <summary>
    /// Shared by all Initialize methods and relies on MyShowType, Index and the callbacks already
    /// being set. With data, it shows level, rarity and icon, then waits for the icon load. Without
    /// data, it lays out the empty slot for its show type and finishes at once.
    /// </summary>
    public void InitializeAccessoryData(UserAccessoryData.UserAccessory iAccessoryData)
    {
        // Only the first button component found gets IsForceEnableClickTime; SGButton is checked
        // before SGButtonEx.
        if(GetComponent<SGButton>() != null)
        {
            GetComponent<SGButton>().IsForceEnableClickTime = true;
        }
        else if(GetComponent<SGButtonEx>() != null)
        {
            GetComponent<SGButtonEx>().IsForceEnableClickTime = true;
        }
        MyAccessoryData = iAccessoryData;
        // Reactivated first because an earlier empty icon setup may have deactivated this slot.
        gameObject.SetActive(true);
        
        if(MyAccessoryData != null)
        {
            // List icons start unequipped here; InitializeForListIcon sets the equipped flag
            // afterwards from MyStatus.
            if(MyShowType == ShowType.Icon)
            {
                ResetEquip(false);
            }
			
            // Restores the selection kept on the data object, so a selected accessory stays
            // selected when its row is redrawn.
            ResetSelect(MyAccessoryData.isSelected);
        }
        else
        {
            ResetSelect(false);
        }

        if(MyAccessoryData != null)
        {
            switch(MyShowType)
            {
                case ShowType.Icon:
                    ResetIsEnabledForIcon();
                    break;
                case ShowType.EquipShimobe:
				case ShowType.EquipCharacter:
				case ShowType.Material:
					IsButtonEnabled = true;
                    break;
            }
			
			if(LockIcon != null)
			{
				LockIcon.gameObject.SetActive(false);
			}
			if(LockText != null)
			{
				LockText.gameObject.SetActive(false);
			}
			
			if(Level != null)
			{
				Level.gameObject.SetActive(true);
            	RedrawLevelText(MyAccessoryData.level);
			}
            iconObj.gameObject.SetActive(true);
            
			// The icon stays transparent until OnLoaded turns it white, so no earlier image shows
			// while loading.
			iconObj.SetColor(Color.clear);
            
            if(Rare != null)
            {
                Rare.gameObject.SetActive(true);
                Rare.color = Color.white;
                // Rarity is 1-based, so rarity 3 takes RareSprites[2]. A rarity of 0, a missing
                // master record, or a rarity past the array leaves the sprite already on the
                // image.
                if(MyAccessoryData.masterData != null && MyAccessoryData.masterData.rarity > 0 && MyAccessoryData.masterData.rarity - 1 < RareSprites.Length)
                {
                    Rare.sprite = RareSprites[MyAccessoryData.masterData.rarity - 1];
                    Rare.SetNativeSize();
                }
            }
            
            string path = SGUtils.GetIconResourceURL(10, MyAccessoryData.id, 0);
            // The load's callback is OnLoaded, which turns the icon visible and fires
            // OnInitializedDelegate.
            iconObj.LoadImage(path, OnLoaded);
        }
        else
        {
            IsButtonEnabled = false;
            switch(MyShowType)
            {
                // An empty list icon hides itself and signals completion at once, then returns
                // without reaching OnLoaded.
                case ShowType.Icon:
                    gameObject.SetActive(false);
                    if(OnInitializedDelegate != null)
                    {
                        OnInitializedDelegate();
                        OnInitializedDelegate = null;
                    }
                    return;
                case ShowType.EquipCharacter:
                    iconObj.gameObject.SetActive(false);
                    if(Level != null)
                    {
                        Level.gameObject.SetActive(false);
                    }
                    if(Rare != null)
                    {
                        Rare.gameObject.SetActive(false);
                    }
		            ResetSelect(false);
					
					// CHARACTER_ACCESSORY_RANK holds one required rank per slot. With ranks {1,
					// 20, 50} and userRank 30, slot 1 is open and slot 2 is locked showing 50.
					// Slot 3 has no entry, so NullBase is shown.
					if(SystemSettings.Parameters.CHARACTER_ACCESSORY_RANK.Length > Index)
					{
						Blank.gameObject.SetActive(true);
						NullBase.SetActive(false);
						
						if(MyStatus.status.userRank >= SystemSettings.Parameters.CHARACTER_ACCESSORY_RANK[Index])
						{
							if(LockIcon != null)
							{
								LockIcon.gameObject.SetActive(false);
							}
							if(LockText != null)
							{
								LockText.gameObject.SetActive(false);
							}
							
							// Only an unlocked empty slot accepts presses; a locked one keeps
							// IsButtonEnabled false.
							IsButtonEnabled = true;
						}
						else
						{
							if(LockIcon != null)
							{
								LockIcon.gameObject.SetActive(true);
							}
							if(LockText != null)
							{
								LockText.gameObject.SetActive(true);
								LockText.text = "ランク\n" + SystemSettings.Parameters.CHARACTER_ACCESSORY_RANK[Index];
							}
						}
					}
					else
					{
						Blank.gameObject.SetActive(false);
						NullBase.SetActive(true);
						LockIcon.gameObject.SetActive(false);
						LockText.gameObject.SetActive(false);
					}
                    break;
				case ShowType.EquipShimobe:
					iconObj.gameObject.SetActive(false);
                    if(Level != null)
                    {
                        Level.gameObject.SetActive(false);
                    }
                    if(Rare != null)
                    {
                        Rare.gameObject.SetActive(false);
                    }
		            ResetSelect(false);
					
					// SHIMOBE_ACCESSORY_COUNT is indexed by Rarity - 1, so Rarity must be at least
					// 1 and within the array. Slots at or past that count show NullBase.
					if(SystemSettings.Parameters.SHIMOBE_ACCESSORY_COUNT[MyShimobeData.Rarity - 1] > Index)
					{
						Blank.gameObject.SetActive(true);
						NullBase.SetActive(false);
						
						if(LockIcon != null)
						{
							// The slot is enabled only when IsDappiMax is true, and only inside
							// this LockIcon check, so without a LockIcon it stays unpressable.
							if(MyShimobeData.IsDappiMax == true)
							{
								LockIcon.gameObject.SetActive(false);
								IsButtonEnabled = true;
							}
							else
							{
								LockIcon.gameObject.SetActive(true);
							}
						}
						if(LockText != null)
						{
							if(MyShimobeData.IsDappiMax == true)
							{
								LockText.gameObject.SetActive(false);
							}
							else
							{
								LockText.gameObject.SetActive(true);
								LockText.text = "最終進化";
							}
						}
					}
					else
					{
						Blank.gameObject.SetActive(false);
						NullBase.SetActive(true);
						if(LockIcon != null && LockText != null)
						{
							LockIcon.gameObject.SetActive(false);
							LockText.gameObject.SetActive(false);
						}
					}
					break;
				// Material slots are pressable with or without data.
				case ShowType.Material:
					iconObj.gameObject.SetActive(false);
                    Level.gameObject.SetActive(false);
                    Rare.gameObject.SetActive(false);
					
					Blank.gameObject.SetActive(true);
					
					IsButtonEnabled = true;
					break;
            }
            // Finishes an empty non-icon slot the same way a loaded icon does, by making the icon
            // visible and firing OnInitializedDelegate.
            OnLoaded(false, null);
        }
    }
    
	public ShowType GetShowType()
	{
		return MyShowType;
	}
	
	/// <summary>
	/// Clearing the delegate after the call keeps any later call from reporting this slot twice.
	/// </summary>
	private void OnLoaded(bool success, UnityEngine.Object obj)
    {
        iconObj.SetColor(Color.white);
		if(OnInitializedDelegate != null)
		{
			OnInitializedDelegate();
			OnInitializedDelegate = null;
		}
    }
    
    /// <summary>
    /// Presses are dropped while disabled: equipped or base icons (per the rules above), locked
    /// equip slots, and empty list slots.
    /// </summary>
    public void OnPressButtonUnit()
    {
        if(IsButtonEnabled == true && OnPressUnitDelegate != null)
        {
            OnPressUnitDelegate(this);
        }
    }
    
    /// <summary>
    /// Long presses ignore IsButtonEnabled and are refused only for the base slot, so equipped or
    /// locked slots still forward them.
    /// </summary>
    public void OnLongPressButton()
    {
        if(IsBaseAccessory == false && OnLongPressUnitDelegate != null)
        {
            OnLongPressUnitDelegate(this);
        }
    }
    
    
    /******************************************
     * 
     * Get
     * 
    ******************************************/
    
    public UserAccessoryData.UserAccessory GetAccessoryData()
    {
        return MyAccessoryData;
    }

    /// <summary>
    /// -1 marks an empty slot, and GetAccessoryId below uses the same value.
    /// </summary>
    public long GetAccessoryInsId()
    {
        if(MyAccessoryData != null)
        {
            return MyAccessoryData.insId;
        }
        return -1;
    }
    
    public int GetAccessoryId()
    {
        if(MyAccessoryData != null)
        {
            return MyAccessoryData.id;
        }
        return -1;
    }
    
    public int GetIndex()
    {
        return Index;
    }
    
    
    /******************************************
     * 
     * Reset
     * 
    ******************************************/
    
    private void ResetIsEnabledForIcon()
    {
		// A list icon is pressable only when it is neither equipped nor the base.
		IsButtonEnabled = !IsEquiped && !IsBaseAccessory;
    }
	
	public void ResetSelect(bool iIsSelected)
	{
        SetSelected(iIsSelected);
	}
    
    public void ResetEquip(bool iIsEquiped)
    {
        // Existing selection is not cleared here; SetSelected reads IsEquiped only the next time
        // it runs.
        IsEquiped = iIsEquiped;
        if(EquipedFrame != null)
        {
            EquipedFrame.SetActive(iIsEquiped);
        }

		if (IsSelectableByEquip)
		{
			ResetIsEnabledForIcon();
		}
    }

    /// <summary>
    /// An equipped slot can never be selected. With IsEquiped true, both the frame and the data's
    /// isSelected are forced false even when iFlag is true.
    /// </summary>
    private void SetSelected(bool iFlag)
    {
        if(SelectedFrame != null)
        {
            SelectedFrame.gameObject.SetActive( iFlag && !IsEquiped);
        }
		if(MyAccessoryData != null)
		{
			MyAccessoryData.isSelected = iFlag && !IsEquiped;
		}
    }
	
	/// <summary>
	/// Reads the data's flag rather than the frame, and returns false for an empty slot.
	/// </summary>
	public bool GetIsSelected()
	{
		if(MyAccessoryData != null)
		{
			return MyAccessoryData.isSelected;
		}
		else
		{
			return false;
		}
	}
    
	public bool GetIsEquiped()
	{
		return IsEquiped;
	}
}
