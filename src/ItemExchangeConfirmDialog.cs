/*
 * Builds the confirmation text for an item exchange repeated a given number of times and shows it
 * as a query dialog. The caller's yes/no callback is passed straight on. The class is plain, not a
 * component.
 */
using UnityEngine;

public class ItemExchangeConfirmDialog
{
    public ItemExchangeMaster.ITEM_EXCHANGE_DATA data;

    public static void Show(ItemExchangeMaster.ITEM_EXCHANGE_DATA iData, int iExchangeCount, QueryDialog.OnCloseQueryDialog iOnClose = null)
    {
        string message = GetMessage(iData, iExchangeCount);


        QueryDialog.Show(message, iOnClose, true, true, false, false, false);
    }


    /// <summary>
    /// Counts are multiplied by iExchangeCount. For example, an itemCount of 2 with 3 exchanges
    /// shows 6, and a priceItemCount of 5 shows 15.
    /// </summary>
    public static string GetMessage(ItemExchangeMaster.ITEM_EXCHANGE_DATA iData, int iExchangeCount)
    {
        string message = string.Empty;

        message += SystemSettings.Words.Descriptions.ITEMEXCHANGE_CONFIRM_MES0
            + SGUtils.GetName(iData.itemType, iData.itemId);
        message += SystemSettings.Words.Descriptions.ITEMEXCHANGE_CONFIRM_MES1 + (iData.itemCount * iExchangeCount);
        message += SystemSettings.Words.Descriptions.ITEMEXCHANGE_CONFIRM_MES2
            + SGUtils.GetName(iData.priceItemType, iData.priceItemId);
        message += SystemSettings.Words.Descriptions.ITEMEXCHANGE_CONFIRM_MES3 + (iData.priceItemCount * iExchangeCount);
        message += SystemSettings.Words.Descriptions.ITEMEXCHANGE_CONFIRM_MES4;
        // Adds the have-count text for the full cost of all the exchanges.
        message += SGUtils.GetHaveCountString(iData.priceItemType, iData.priceItemCount * iExchangeCount, iData.priceItemId);
        message += SystemSettings.Words.Descriptions.ITEMEXCHANGE_CONFIRM_MES5;

        return message;
    }
}
