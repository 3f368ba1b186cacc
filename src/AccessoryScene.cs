/*
 * Shows the player's accessories in a filtered, sorted scrolling grid. Normal mode opens a detail
 * scene for a pressed item, and sell mode collects up to MAX_SELL_COUNT unequipped accessories for
 * sale. RedrawAccessoryList rebuilds AccessoryDatas from UserAccessoryData and the user's sort
 * settings, then resets the InfiniteScroll. A sale runs as a chain of callbacks: confirm, credit
 * the price and save free data, delete the accessories, then report and redraw.
 * SelectedAccessoriesForSell is shared across that chain, and each step reads it, so it must not
 * change before the last step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using NetLog;

public class AccessoryScene : BaseScene
{
    /// <summary>
    /// Upper bound on accessories picked for one sale. OnPressAccessory ignores new picks past it,
    /// and the sell-mode counter shows it as the denominator.
    /// </summary>
    private const int MAX_SELL_COUNT = 10;

    /// <summary>
    /// Set in Awake, giving other code a static handle to the scene object that awoke last.
    /// </summary>
    public static AccessoryScene Instance;

    [SerializeField]
    private InfiniteScroll infiniteScroll;

    [SerializeField]
    private ItemControllerLimited itemController;

    [SerializeField]
    private SGButtonEx sortButton;

    [SerializeField]
    private GameObject bottomTypeNormal;

    [SerializeField]
    private GameObject bottomTypeCell;

    [SerializeField]
    private SGButtonEx plusButton;

    [SerializeField]
    private SGButtonEx sellModeButton;

    [SerializeField]
    private SGButtonEx sellButton;

    [SerializeField]
    private SGButtonEx sellModeCancelButton;

    [SerializeField]
    private Text normalModeCountText;

    [SerializeField]
    private Text sellModeCountText;

    [SerializeField]
    private Text sellModeSellPriceText;

    /// <summary>
    /// The accessories currently shown, after filtering and sorting. It is rebuilt on every
    /// RedrawAccessoryList and handed out by GetAccessoryDatas.
    /// </summary>
    private List <UserAccessoryData.UserAccessory> AccessoryDatas;
    private UserAccessoryData.UserAccessory SelectedAccessoryData;

    private bool isSellMode;

    /// <summary>
    /// Accessories picked in sell mode, kept in pick order. The sale callbacks read its count,
    /// price sum and instance ids, so it is emptied only when the sale finishes or the mode
    /// changes.
    /// </summary>
    private List <UserAccessoryData.UserAccessory> SelectedAccessoriesForSell;

    public void Awake()
    {
        Instance = this;
    }

    override public void Initialize()
    {
    }

    /// <summary>
    /// Instantiates the scene prefab from Resources and hands it to BaseShow, which drives
    /// PreInitialize through the base scene flow.
    /// </summary>
    public static new void Show(bool iIsDeleteAllScene = false)
    {
        string scene_name = "AccessoryScene";
        GameObject widget = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/UI/Scene/" + scene_name));
        AccessoryScene obj = widget.GetComponent<AccessoryScene>();
        widget.GetComponent<BaseScene>().BaseShow(scene_name, iIsDeleteAllScene);
    }

    override public void PreInitialize()
    {
        Log.d(SceneName + ".PreInitialize");

        // Clears selection flags left over from an earlier visit before the list is built.
        UserAccessoryData.Instance.ResetSelectAll();
        SelectedAccessoriesForSell = new List<UserAccessoryData.UserAccessory>();

        // Resets the flag that Active checks, so a fresh open does not trigger a second rebuild.
        UserAccessoryData.IsReinforced = false;

        RedrawSortButtonText();

        // Holds scene initialization open until the scroll list calls OnInitialized, which
        // decrements the same counter.
        IncWaitInitializeCount();

        RedrawAccessoryList(OnInitialized);

        // Starting in normal mode hides the sell footer and writes the owned/max count text.
        ChangeMode(true);
    }

    /// <summary>
    /// When filter slot 0 is on, every accessory is kept; otherwise an accessory is kept only if
    /// the filter slot indexed by its master limitType is on.
    /// </summary>
    private void InitializeList()
    {
        AccessoryDatas = new List<UserAccessoryData.UserAccessory>();
        for (int i = 0; i < UserAccessoryData.userAccessories.Count; ++i)
        {
            UserAccessoryData.UserAccessory userAccessory = UserAccessoryData.userAccessories[i];

            if (UserFreeData.freeData.aSortData.filter[0])
            {
                AccessoryDatas.Add(userAccessory);
            }
            else
            {
                // limitType is used directly as an index into the filter array, so it has to fall
                // within that array's length.
                bool isPickup = UserFreeData.freeData.aSortData.filter[0] || UserFreeData.freeData.aSortData.filter[userAccessory.masterData.limitType];
                if (isPickup)
                {
                    AccessoryDatas.Add(userAccessory);
                }
            }
        }
    }

    private void RedrawAccessoryList(InfiniteScroll.OnInitialized iOnInitialized)
    {
        InitializeList();

        // Sorting happens in place, before the scroll reads AccessoryDatas by index.
        SGUtils.SortAccessoryListByUserSettings(AccessoryDatas);

        infiniteScroll.Clear();
        if (AccessoryDatas.Count > 0)
        {
            // Each scroll row holds ITEM_COUNT accessories, so this is a ceiling division. With
            // ITEM_COUNT 4, nine accessories give (9-1)/4+1 = 3 rows and eight give 2. The empty
            // case is split off because the formula would give (-1)/4+1 = 1 row.
            itemController.SetMax((AccessoryDatas.Count - 1) / AccessoryLineUnit.ITEM_COUNT + 1);
            infiniteScroll.Initialize(iOnInitialized);
        }
        else
        {
            itemController.SetMax(0);
            infiniteScroll.Initialize(iOnInitialized);
        }

        // Scrolls back to the top after every rebuild, including after a sort or a sale.
        infiniteScroll.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
    }

    /// <summary>
    /// Swaps the footer pair. Entering sell mode starts with an empty selection. Leaving it first
    /// clears the highlights on the units found, then empties the list.
    /// </summary>
    private void ChangeMode(bool iIsNormalMode)
    {
        isSellMode = !iIsNormalMode;

        bottomTypeCell.SetActive(isSellMode);
        bottomTypeNormal.SetActive(!isSellMode);

        if (isSellMode)
        {
            SelectedAccessoriesForSell.Clear();

            RedrawSellModeContTextAndButton();
        }
        else
        {
            UnSelectAllSelectedForSell();

            RedrawNormalCountText();
        }
    }

    private void RedrawNormalCountText()
    {
        int accessoryCount = UserAccessoryData.userAccessories.Count;
        int maxAccessoryCount = MyStatus.status.maxAccessory;
        // The text turns red only when the count exceeds the maximum. At exactly the limit, such
        // as 50/50, it stays yellow, while 51/50 turns red.
        if (accessoryCount > maxAccessoryCount)
        {
            normalModeCountText.text = "<color=#ff0000>" + accessoryCount + "/" + maxAccessoryCount + "</color>";
        }
        else
        {
            normalModeCountText.text = "<color=#ffff00>" + accessoryCount + "/" + maxAccessoryCount + "</color>";
        }
    }

    private void OnInitialized()
    {
        DecWaitInitializeCount();
    }

    /// <summary>
    /// Rebuilds only if UserAccessoryData.IsReinforced is set when the scene becomes active again.
    /// It passes no callback, because no wait counter is held on this path.
    /// </summary>
    override public void Active()
    {
        if (UserAccessoryData.IsReinforced)
        {
            UserAccessoryData.IsReinforced = false;
            RedrawAccessoryList(null);
            RedrawNormalCountText();
        }
    }

    public void OnLongPressAccessory(AccessoryUnit iAccessoryUnit)
    {
        AccessoryDetailScene.Show(iAccessoryUnit.GetAccessoryData(), OnHiddenAccessoryDetailScene,
                                  AccessoryDetailScene.ShowType.MyAccessory);
    }

    public void OnPressAccessory(AccessoryUnit iAccessoryUnit)
    {
        if (!isSellMode)
        {
            AccessoryDetailScene.Show(iAccessoryUnit.GetAccessoryData(), OnHiddenAccessoryDetailScene,
                                      AccessoryDetailScene.ShowType.MyAccessory);
        }
        else
        {
            // A result of -1 means the accessory behind this unit is not yet selected.
            int index = SelectedAccessoriesForSell.IndexOf(iAccessoryUnit.GetAccessoryData());
            if (index == -1)
            {
                // Equipped accessories are never selected, and a new pick is ignored once
                // MAX_SELL_COUNT is reached. The counter text is redrawn either way.
                if (!iAccessoryUnit.GetIsEquiped() && SelectedAccessoriesForSell.Count < MAX_SELL_COUNT)
                {
                    SelectedAccessoriesForSell.Add(iAccessoryUnit.GetAccessoryData());
                    iAccessoryUnit.ResetSelect(true);
                }
            }
            else
            {
                // Deselecting is also refused for an equipped unit.
                if (!iAccessoryUnit.GetIsEquiped())
                {
                    SelectedAccessoriesForSell.RemoveAt(index);
                    iAccessoryUnit.ResetSelect(false);
                }
            }

            RedrawSellModeContTextAndButton();
        }
    }

    /// <summary>
    /// Clears the highlight of each selected accessory whose unit is found in the scroll, then
    /// empties the list. Selected items with no unit found just drop out of the list.
    /// </summary>
    private void UnSelectAllSelectedForSell()
    {
        for (int i = 0; i < SelectedAccessoriesForSell.Count; ++i)
        {
            AccessoryUnit unit = GetAccessoryUnitAtListByInstanceId(SelectedAccessoriesForSell[i].insId);
            if (unit != null)
            {
                unit.ResetSelect(false);
            }
        }
        SelectedAccessoriesForSell.Clear();
    }

    /// <summary>
    /// Linear search that asks each scroll line object for a unit with this instance id. It returns
    /// the first match, or null when no line holds it.
    /// </summary>
    private AccessoryUnit GetAccessoryUnitAtListByInstanceId(long iInstanceId)
    {
        for (int i = 0; i < infiniteScroll.m_itemList.Count; ++i)
        {
            AccessoryUnit unit = infiniteScroll.m_itemList[i].GetComponent<AccessoryLineUnit>().GetAccessoryUnitByInstanceId(iInstanceId);
            if (unit != null)
            {
                return unit;
            }
        }
        return null;
    }

    /// <summary>
    /// Shows the count over MAX_SELL_COUNT (for example 3/10) and the summed price. The sell button
    /// is enabled only when at least one accessory is selected.
    /// </summary>
    private void RedrawSellModeContTextAndButton()
    {
        sellModeCountText.text = SelectedAccessoriesForSell.Count + "/" + MAX_SELL_COUNT;
        sellModeSellPriceText.text = "売値:" + GetSumSellPrice();
        sellButton.SetEnabled(SelectedAccessoriesForSell.Count > 0);
    }

    public List <UserAccessoryData.UserAccessory> GetAccessoryDatas()
    {
        return AccessoryDatas;
    }

    private void OnHiddenAccessoryDetailScene()
    {
    }

    /// <summary>
    /// Decrements the active-phase wait counter, pairing with IncWaitInitializeCountForActive.
    /// </summary>
    private void OnInitialized2()
    {
        DecWaitInitializeCountForActive();
    }

    public void OnClickSortButton()
    {
        AccessorySortDialog.Show(OnCloseSortDialog);
    }

    /// <summary>
    /// After the sort dialog closes, the button label and the list are rebuilt from the updated
    /// sort settings, with no wait counter involved.
    /// </summary>
    private void OnCloseSortDialog()
    {
        RedrawSortButtonText();
        RedrawAccessoryList(null);
    }

    private void RedrawSortButtonText()
    {
        sortButton.SetButtonText(SGUtils.GetSortButtonLabel(null, UserFreeData.freeData.aSortData));
    }

    public void SetSelectedAccessoryData(UserAccessoryData.UserAccessory iAccessoryData)
    {
        SelectedAccessoryData = iAccessoryData;
    }

    public void OnPushSellModeButton()
    {
        ChangeMode(false);
    }

    public void OnPushCancelSellModeButton()
    {
        ChangeMode(true);
    }

    /// <summary>
    /// Asks for confirmation, showing the count and summed price. The sale continues only when the
    /// positive button closes the dialog.
    /// </summary>
    public void OnPushSellButton()
    {
        if (SelectedAccessoriesForSell.Count > 0)
        {
            int sellPrice = GetSumSellPrice();
            string message = "アクセサリー" + SelectedAccessoriesForSell.Count + "個を\n" + sellPrice + SystemSettings.Words.COIN + "\nで売却しますか？";
            QueryDialog.Show(message, OnCloseSellAccessoriesQueryDialog, true, false, false, false, false, "売却する", "閉じる");
        }
    }

    private void OnCloseSellAccessoriesQueryDialog(bool iPositive)
    {
        if (iPositive)
        {
            // Input is blocked here and unblocked only in OnSavedUserAccessories, at the end of
            // the chain.
            Disabler.Instance.Show(false, true);

            // The total price is credited first, then the header display is refreshed and the free
            // data updated, all before the save call.
            MyStatus.status.AddItem(new Reward(1, 0, GetSumSellPrice()), false, null);
            HeaderAndFooter.Instance.Header.Initialize();
            MyStatus.status.UpdateFreeData();

            // The caller label passed to the save is built from the class name and this method's
            // name.
            APIUserSave.Exec(this.GetType().Name
                    + "." + System.Reflection.MethodBase.GetCurrentMethod().Name
                    , null, OnSavedFreeDataForSellAccessory, false);
        }
    }

    /// <summary>
    /// Collects instance ids in selection order and deletes those accessories after the save
    /// returns. The success flag is not consulted.
    /// </summary>
    private void OnSavedFreeDataForSellAccessory(bool iSuccess)
    {
        long[] sellIdos = new long[SelectedAccessoriesForSell.Count];
        for (int i = 0; i < sellIdos.Length; ++i)
        {
            sellIdos[i] = SelectedAccessoriesForSell[i].insId;
        }
        UserAccessoryData.Instance.DeleteAccessories(sellIdos, true, OnSavedUserAccessories);
    }

    /// <summary>
    /// Last step of the sale. The message, the price and the mission report all read
    /// SelectedAccessoriesForSell, so they run before it is cleared.
    /// </summary>
    private void OnSavedUserAccessories()
    {
        int sellPrice = GetSumSellPrice();
        string message = "アクセサリー" + SelectedAccessoriesForSell.Count + "個を\n" + sellPrice + SystemSettings.Words.COIN + "\nで売却しました。";
        MessageReceiveDialog.Show(message, null, true, false, false);

        UserMissionData.Instance.SoledAccessory(SelectedAccessoriesForSell, true);

        // Highlights are cleared while the old scroll rows still exist. The list is then rebuilt
        // without the sold items, and the counter redraws as 0/10 with the sell button disabled.
        UnSelectAllSelectedForSell();
        SelectedAccessoriesForSell.Clear();
        RedrawAccessoryList(null);
        Disabler.Instance.Hide();
        RedrawSellModeContTextAndButton();
    }

    /// <summary>
    /// Sums sellPrice over the selection: accessories priced 100 and 250 give 350, and an empty
    /// selection gives 0.
    /// </summary>
    private int GetSumSellPrice()
    {
        int ret = 0;
        for (int i = 0; i < SelectedAccessoriesForSell.Count; ++i)
        {
            ret += SelectedAccessoriesForSell[i].sellPrice;
        }
        return ret;
    }

    public void OnPushAccessoryCountExtensionButton()
    {
        AccessoryBoxExtensionDialog.Show(OnCloseAccessoryBoxExtensionDialog);
    }

    private void OnCloseAccessoryCountExtensionDialog(bool iPositive)
    {
        if (iPositive)
        {
            AccessoryBoxExtensionDialog.Show(OnCloseAccessoryBoxExtensionDialog);
        }
    }

    /// <summary>
    /// Redraws the owned/max text after the extension dialog closes, so it reflects the current
    /// MyStatus.status.maxAccessory.
    /// </summary>
    private void OnCloseAccessoryBoxExtensionDialog()
    {
        RedrawNormalCountText();
    }

}
