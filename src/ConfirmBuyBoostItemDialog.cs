/*
 * Confirms buying the booster item selected in BoosterItems. PreInitialize fills in the price,
 * name, description, price icon and item image from the selection and the item master. Confirming
 * adds one of the item when the price is affordable, then consumes the price with a save callback.
 * After a successful save it logs retention events, tells DungeonConfirmScene to reload the bought
 * item, and closes.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ConfirmBuyBoostItemDialog : BaseDialog
{
    [SerializeField]
    private Text PriceText;
    [SerializeField]
    private Text DescriptionText;
    [SerializeField]
    private Text TextText;
    [SerializeField]
    private TextureLoader IconObj;
    [SerializeField]
    private BoosterItemUnit BoosterItemUnit;

    public override void PreInitialize()
    {

        // With no selection nothing is filled in; an itemId of 0 from the master leaves the name
        // and description as they are.
        if (BoosterItems.Instance.SelectedItem != null)
        {
            SystemSettings.ITEM item = BoosterItems.Instance.SelectedItem.ItemData;
            ItemMaster.ItemData imd = ItemMaster.GetItemMasterDataById(item.type, item.id);

            PriceText.text = item.price.ToString(); 
            if(imd.itemId != 0) {
                TextText.text = "<color=#ffff00>" + imd.itemName + "</color>" + SystemSettings.Words.Descriptions.CONFIRM_BOOSTER_ITEM_MESSAGE; 
                DescriptionText.text = imd.description;
            }
            SGUtils.LoadPriceSmallIcon(IconObj, item.priceType);
            BoosterItemUnit.InitializeImage(item);
        }
    }

    public override void Initialize()
    {
    }

    public void OnClickBuyItemOKButton()
    {
        NetLog.Log.d("ConfirmBuyBoostItemDialog.OnClickBuyItemOKButton");

        SystemSettings.ITEM SelectedItem  = BoosterItems.Instance.SelectedItem.ItemData;
        ItemMaster.ItemData imd = ItemMaster.GetItemMasterDataById(SelectedItem.type, SelectedItem.id);

        NetLog.Log.d("ConfirmBuyBoostItemDialog.OnClickBuyItemOKButton...", SelectedItem, imd, imd.itemId);

        // An item id of 0 closes the dialog without charging.
        if (imd.itemId != 0)
        {
            Disabler.Instance.Show(false, true);


            // The item is added only when the price is affordable, while ConsumeItem runs in
            // either case.
            if (SGUtils.GetIsEnoughPrice(SelectedItem.priceType, SelectedItem.price))
            {
                Reward award = new Reward(Types.ITEMTYPE_ITEM, SelectedItem.id, 1);
                MyStatus.status.AddItem(award);
            }

            MyStatus.status.ConsumeItem(SelectedItem.priceType, SelectedItem.price, true, OnSaved);
        }
        else
        {
            CloseWithAnimation();
        }
    }

    private void OnSaved(bool iSuccess)
    {
        NetLog.Log.d("ConfirmBuyBoostItemDialog.OnSaved", iSuccess);

        // Only a successful save hides the disabler and closes the dialog; on failure nothing
        // happens here.
        if (iSuccess)
        {
            // The selection is read again instead of being kept from the click, so it must still
            // be set when the save completes.
            SystemSettings.ITEM SelectedItem = BoosterItems.Instance.SelectedItem.ItemData;
            IGAWorks.Retention("buyboostitem_" + SelectedItem.id);

            string tagName = "buyboostitem";
            var parameters = new Dictionary<string, object>{
                {"id", SelectedItem.id.ToString()}
            };
            FabricManager.Retention(tagName, parameters);

            ItemMaster.ItemData imd = ItemMaster.GetItemMasterDataById(SelectedItem.type, SelectedItem.id);
            DungeonConfirmScene.Instance.ReloadBuyedItem(imd.itemId);
            Disabler.Instance.Hide();
            CloseWithAnimation();
        }
    }
}
