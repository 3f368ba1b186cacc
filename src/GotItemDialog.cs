/*
 * Announces received rewards one item kind at a time. PreInitialize merges every entry with the
 * same type and id as the first into the first, shows its name and total, loads its icon and sets
 * the rarity stars. When the icon has loaded, that first entry is removed. On close, any remaining
 * entries are passed to a new dialog, so the dialogs chain until the list is empty. The caller's
 * callback then runs once.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class GotItemDialog : BaseDialog
{

    [SerializeField]
    TextureLoader Icon;
    [SerializeField]
    Text Message;

    [SerializeField]
    RareStarsUnit RareStarsUnit;

    List<Reward> Rewards;

    public delegate void OnCloseGotItemDialog();
    OnCloseGotItemDialog OnCloseGotItemDialogDelegate;

    public override void PreInitialize()
    {
        // The close handler is set here, so each dialog in the chain decides whether to show the
        // next one.
        OnClose = OnCloseDialog;

        IncWaitInitializeCount();
        // Rewards must hold at least one entry, because the first is read without a check.
        int type = Rewards[0].type;
        int id = Rewards[0].id;
        // 同じ報酬は合算
        for (int i = Rewards.Count-1; i > 0; i--)
        {
            if (type == Rewards[i].type && id == Rewards[i].id)
            {
                Rewards[0].value += Rewards[i].value;
                Rewards.RemoveAt(i);
            }
        }

        Message.text = "<color=#ffff00><size=32>" +
            SGUtils.GetName(type, id) + "</size>\nx" + Rewards[0].value + "</color>\nを手に入れた！";

        SGUtils.LoadIcon(Icon, type, id, OnLoadedIcon);

        // Rarity stays 0 when the master data has no entry. The flag changes from -1 to 0 only for
        // a shimobe that was found.
        int rarity = 0, flag = -1;
        if (type == Types.ITEMTYPE_SHIMOBE)
        {
            ShimobeMaster.ShimobeMasterData data = ShimobeMaster.GetShimobeDataById(id);
            if (data.shimobeId != 0)
            {
                rarity = data.rarity;
                flag = 0;
            }
        }
        else if (type == Types.ITEMTYPE_ACCESSORY)
        {
            AccessoryMaster.ACCESSORY_DATA data = AccessoryMaster.GetAccessoryDataById(id);
            if (data != null)
            {
                rarity = data.rarity;
            }
        }
        else if (type == Types.ITEMTYPE_ITEM)
        {
            ItemMaster.ItemData data = ItemMaster.GetItemMasterDataById(id);
            if (data.itemId != 0)
            {
                rarity = data.rarity;
            }
        }
        RareStarsUnit.Initialize(rarity, flag);
    }

    public override void OnPreInitialized()
    {
        DialogFireworks.Instance.Show();
    }

    /// <summary>
    /// The caller's list is used directly, so merging and removal change it.
    /// </summary>
    public static GameObject Show(List<Reward> iRewards, OnCloseGotItemDialog iOnCloseGotItemDialog = null)
    {
        GameObject dialog = Object.Instantiate(Resources.Load("Prefabs/UI/Dialog/GotItemDialog")) as GameObject;

        dialog.GetComponent<GotItemDialog>().Rewards = iRewards;
        dialog.GetComponent<GotItemDialog>().OnCloseGotItemDialogDelegate = iOnCloseGotItemDialog;
        DialogManager.Instance.Show(dialog, true);

        return dialog;
    }

    /// <summary>
    /// Copies the reward, so merging into the first entry never changes the caller's object.
    /// </summary>
    public static GameObject Show(Reward iReward, OnCloseGotItemDialog iOnCloseGotItemDialog = null)
    {
        List<Reward> rewards = new List<Reward>();

        Reward reward = new Reward();
        reward.type = iReward.type;
        reward.id = iReward.id;
        reward.value = iReward.value;

        rewards.Add(reward);

        return Show(rewards, iOnCloseGotItemDialog);
    }

    void OnLoadedIcon(bool success, Object obj)
    {
        // Drops the reward that was just shown, so OnCloseDialog sees only the ones still waiting.
        Rewards.RemoveAt(0);
        DecWaitInitializeCount();
    }

    void OnCloseDialog()
    {
        if (Rewards.Count > 0)
        {
            // Passes the same shrinking list and the same callback on, so the callback runs only
            // after the last dialog closes.
            Show(Rewards, OnCloseGotItemDialogDelegate);
        }
        else
        {
            if (OnCloseGotItemDialogDelegate != null)
            {
                OnCloseGotItemDialogDelegate();
                OnCloseGotItemDialogDelegate = null;
            }
        }
    }
}
