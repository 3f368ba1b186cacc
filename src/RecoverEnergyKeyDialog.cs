/*
 * Offers to refill daily or tower energy keys by paying for an item, with one button per item of
 * the matching type. Show stores the key type before DialogManager shows the dialog. PreInitialize
 * then loads each button's price icon, holding one initialization wait per icon, and fills in its
 * price and gain texts. A press pays and adds the energy; the free data is then refreshed and
 * saved through APIUserSave before the dialog closes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RecoverEnergyKeyDialog : BaseDialog
{
    [SerializeField]
    private TextureLoader[] RecoverButtonIcons;

    [SerializeField]
    private Text[] RecoverButtonTexts;

	[SerializeField]
	private Text[] RecoverInfos;
	
	/// <summary>
	/// Set by Show before the dialog initializes; it selects the item list in GetEnergyKeyDatas.
	/// </summary>
	private UserFreeData.EnergyKeyType EnergyKeyType;
	
    public static GameObject Show(UserFreeData.EnergyKeyType iType, OnHiddenDelegate iOnHiddenRecoverEnergyKeyDialog)
    {
        NetLog.Log.d(new object[] { "RecoverEnergyKeyDialog.Show...", iType });

        GameObject new_dialog = Instantiate(Resources.Load("Prefabs/UI/Dialog/RecoverEnergyKeyDialog")) as GameObject;
        new_dialog.GetComponent<RecoverEnergyKeyDialog>().onHiddenDelegate += iOnHiddenRecoverEnergyKeyDialog;
		new_dialog.GetComponent<RecoverEnergyKeyDialog>().EnergyKeyType = iType;
        DialogManager.Instance.Show(new_dialog, true, null, 0, false, false);

        return new_dialog;
    }

    public override void PreInitialize()
    {
		// A type other than Daily or Tower gets null, which leaves the buttons as the prefab draws
		// them.
		List<ItemMaster.ItemData> datas = GetEnergyKeyDatas();
			
        if (datas != null)
        {
            for (int i = 0; i < RecoverButtonIcons.Length; i++)
            {
                // Buttons beyond the item count keep their prefab content and take no wait;
                // RecoverButtonTexts and RecoverInfos must be at least as long as
                // RecoverButtonIcons.
                if (datas.Count > i)
                {
                    // One wait per icon, each released in OnLoadedGemIcon.
                    IncWaitInitializeCount();
                    SGUtils.LoadPriceSmallIcon(RecoverButtonIcons[i], 3, OnLoadedGemIcon, datas[i].itemId);
                    RecoverButtonTexts[i].text = SGUtils.GetPriceString(3, 1, datas[i].itemId);
	                // The gain shows as a red plus sign with the item's value, so a value of 5
	                // reads as +5 followed by the counter suffix.
	                RecoverInfos[i].text = "<color=#AA0000>+" + datas[i].value + "</color><size=26>本</size>";
                }
            }
        }
    }
	
	private List<ItemMaster.ItemData> GetEnergyKeyDatas()
	{
		List<ItemMaster.ItemData> datas = null;

		if (EnergyKeyType == UserFreeData.EnergyKeyType.Daily)
		{
			datas = ItemMaster.GetItemsByType(3, 211);
		}
		else if (EnergyKeyType == UserFreeData.EnergyKeyType.Tower)
		{
			datas = ItemMaster.GetItemsByType(3, 221);
		}

		return datas;
    }

    void OnLoadedGemIcon(bool success, Object obj)
    {
        DecWaitInitializeCount();
    }

    /// <summary>
    /// The energy is added locally only when the price can be paid, and ConsumeItem spends the item
    /// only then too (else it opens the purchase dialog); the blocking overlay is shown only on the
    /// paid path and is hidden after the save.
    /// </summary>
    public void OnPressRecoverButton(int iButtonIndex)
    {
        int num = 1;

        // Rebuilt from the same type as in PreInitialize, so iButtonIndex matches the item that
        // button displayed.
        List<ItemMaster.ItemData> datas = GetEnergyKeyDatas();

        if (SGUtils.GetIsEnoughPrice(3, num, datas[iButtonIndex].itemId))
        {
            Disabler.Instance.Show(false, true);

            if (EnergyKeyType == UserFreeData.EnergyKeyType.Daily)
			{
				// The item's value is truncated to int before it is added.
				UserFreeData.AddEnergyByType(UserFreeData.EnergyKeyType.Daily, (int)datas[iButtonIndex].value);
			}
			else if (EnergyKeyType == UserFreeData.EnergyKeyType.Tower)
			{
				UserFreeData.AddEnergyByType(UserFreeData.EnergyKeyType.Tower, (int)datas[iButtonIndex].value);
			}
		}

		MyStatus.status.ConsumeItem(3, num, true, OnSaveComplete, datas[iButtonIndex].itemId, true);
    }

    private void OnSaveComplete(bool iSuccess)
    {
        // UpdateFreeData runs before APIUserSave, and the dialog waits for the save's callback
        // before closing.
        MyStatus.status.UpdateFreeData();

        APIUserSave.Exec("RecoverEnergyKeyDialog.OnSaveComplete", null, OnSavedRecoverEnergyKey);
    }

    private void OnSavedRecoverEnergyKey(bool iSuccess)
    {
        // Removes the overlay shown on the paid path, then closes whatever the save result.
        Disabler.Instance.Hide();
        OnPressClose();
    }
}
