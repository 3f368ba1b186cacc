/*
 * Asks the player to confirm a dappi paid either with items or with gems, showing the matching
 * button and price. Confirming consumes the cost and raises the shimobe's dappi count, the total
 * count and the empty-shell count. It then saves to the server behind the disabler when requested,
 * and opens DappiAnimationDialog; when that dialog closes, this one closes and the completion
 * delegate runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class DappiConfirmDialog : BaseDialog
{
    public delegate void OnCompleteDelegate();
    /// <summary>
    /// Static, so a later Show replaces the delegate of any earlier confirm dialog.
    /// </summary>
    public static OnCompleteDelegate onCompleteDelegate;

    public GameObject itemButton;
    public GameObject gemButton;
    public TextureLoader GemIcon;
    public Text description;
    public Text priceText;

    private bool IsItem = false;
    private bool IsSave = true;
    public ShimobeData data;

    public static GameObject Show(ShimobeData shimobeData, OnCompleteDelegate OnComplete = null, bool isItem = false, bool isSave = true)
    {
        GameObject obj = Instantiate(Resources.Load(DIALOG_RESOURCE + "DappiConfirmDialog")) as GameObject;
        DappiConfirmDialog data = obj.GetComponent<DappiConfirmDialog>();
        data.Initialize(shimobeData, OnComplete, isItem, isSave);

        DialogManager.Instance.Show(obj, true);
        return obj;
    }

    public void Initialize(ShimobeData shimobeData, OnCompleteDelegate OnComplete, bool isItem, bool isSave)
    {
        this.IsItem = isItem;
        this.IsSave = isSave;
        data = shimobeData;
        onCompleteDelegate = OnComplete;

        // Item mode hides the gem button; gem mode hides the item button and shows the gem price.
        if (IsItem)
        {
            gemButton.SetActive(false);
            description.text = SystemSettings.Words.Descriptions.DAPPI_ITEM_CONFIRM;
        }
        else
        {
            itemButton.SetActive(false);
            string price = DappiLockItemMaster.GetDappiLockPrice((int)shimobeData.shimobeId, shimobeData.DappiCount).ToString();
            description.text = SystemSettings.Words.GEM + price + SystemSettings.Words.Descriptions.DAPPI_GEM_CONFIRM;

            SGUtils.LoadPriceSmallIcon(GemIcon, Types.ITEMTYPE_GEM);
            priceText.text = price;
        }
    }

    public void OnPressButton()
    {
        if (IsItem)
        {
            List<DappiLockItemMaster.DAPPI_LOCK_ITEM> items = DappiLockItemMaster.GetDappiLockItems((int)data.shimobeId, data.DappiCount);
            // Each required item entry is consumed with its Value as the amount and its Id.
            for (int i = 0; i < items.Count; i++)
            {
                MyStatus.status.ConsumeItem(Types.ITEMTYPE_ITEM, items[i].Value, false, null, items[i].Id);
            }
        }
        else
        {
            MyStatus.status.ConsumeItem(Types.ITEMTYPE_GEM, DappiLockItemMaster.GetDappiLockPrice((int)data.shimobeId, data.DappiCount));
        }

        data.AddDappiCount();
        MyStatus.status.TotalDappiCount++;

        //抜け殻を増やす
        MyStatus.status.emptyShell += 1;

        // Without saving, OnSaveComplete is called at once with success.
        if (IsSave)
        {
            MyStatus.status.UpdateFreeData();
            APIUserSave.Exec("DappiConfirmDialog.OnPressButton", null, OnSaveComplete, false);
            Disabler.Instance.Show(false, true);
        }
        else
        {
            OnSaveComplete(true);
        }
    }

    private void OnSaveComplete(bool iSuccess)
    {
        if (iSuccess)
        {
            // OnComplete becomes the animation dialog's close delegate, so this dialog stays open
            // underneath until the animation dialog closes.
            DappiAnimationDialog.Show(data, OnComplete);
        }
    }

    private void OnComplete()
    {
        // CloseForAnimation is called directly, which skips OnClose and the step in
        // CoCloseAnimation that makes the dialog beneath current.
        CloseForAnimation();
        if (onCompleteDelegate != null)
        {
            onCompleteDelegate();
        }
    }
}
