/*
 * Lets the player choose how many times to repeat an exchange, then carries it out. Initialize
 * starts at one exchange, loads the three icons and draws the counts. The plus and minus buttons
 * step the count once. A long press sets AutoChangeNum, and Update then steps every 0.1 seconds.
 * Exchange opens a confirmation. A positive answer adds the scaled reward and records the
 * exchanges, saves accessory data first when needed, consumes the price and closes the dialog.
 * OnCompleteItemExchange then refreshes the scenes and shows what was received.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemExchangeMultipleConfirmDialog : BaseDialog
{
    [SerializeField]
    SGButtonEx IncButton;
    [SerializeField]
    SGButtonEx DecButton;
    [SerializeField]
    SGButtonEx ExchangeButton;
    [SerializeField]
    IconUnit ExchangeItemBefore;
    [SerializeField]
    IconUnit PriceItemBefore;
    [SerializeField]
    IconUnit PriceItemAfter;
    [SerializeField]
    Text DecCountText;
    [SerializeField]
    Text ItemName;
    [SerializeField]
    Text Message;
    public ItemExchangeMaster.ITEM_EXCHANGE_DATA MyData;
    /// <summary>
    /// The chosen number of exchanges, kept at 1 or more by the buttons.
    /// </summary>
    private int ExchangeCount;

    ShimobeData.AddShimobeResult AddShimoberesult;

    /// <summary>
    /// 1 repeats the increase, -1 repeats the decrease and 0 stops the repeat.
    /// </summary>
    int AutoChangeNum;
    float LastAutoChangeTime;

    public static void Show(ItemExchangeMaster.ITEM_EXCHANGE_DATA iData)
    {
        GameObject dialog = Object.Instantiate(Resources.Load("Prefabs/UI/Dialog/ItemExchangeMultipleConfirmDialog")) as GameObject;
        dialog.GetComponent<ItemExchangeMultipleConfirmDialog>().Initialize(iData);
        DialogManager.Instance.Show(dialog, true);
    }

    public void Initialize(ItemExchangeMaster.ITEM_EXCHANGE_DATA iData)
    {

        MyData = iData;

        // Holds initialization until the icon callbacks lower the count through OnLoaded.
        IncWaitInitializeCount(4);



        // 交換回数は最低1で始める
        ExchangeCount = 1;

        AutoChangeNum = 0;

        // 交換前の交換素材の所持数
        int haveCount = SGUtils.GetHaveCountByPriceType(iData.itemType, iData.itemId);

        // 交換前の消費素材の所持数
        int priceHaveCount = SGUtils.GetHaveCountByPriceType(iData.priceItemType, iData.priceItemId);

        IncButton.IsForceEnableClickTime = true;
        DecButton.IsForceEnableClickTime = true;

        ExchangeItemBefore.Initialize(iData.itemType, iData.itemId, iData.itemCount, OnLoaded);
        PriceItemBefore.Initialize(iData.priceItemType, iData.priceItemId, priceHaveCount, OnLoaded);
        PriceItemAfter.Initialize(iData.priceItemType, iData.priceItemId, priceHaveCount, OnLoaded);

        ItemName.text = SGUtils.GetName(iData.priceItemType, iData.priceItemId) + "を交換して\n"
            + "<color=#ffff00>" + SGUtils.GetName(iData.itemType, iData.itemId) + "</color>を手に入れますか？";

        RedrawExchangeCount();
    }

    void Update()
    {
        if (AutoChangeNum != 0)
        {
            // Uses real time, so time scaling does not change it. A long press sets
            // LastAutoChangeTime to 0, so the first step happens on the next frame, and later
            // steps follow at most once per frame after 0.1 seconds.
            if (Time.realtimeSinceStartup - LastAutoChangeTime > 0.1f)
            {
                LastAutoChangeTime = Time.realtimeSinceStartup;
                if (AutoChangeNum > 0)
                {
                    IncExchangeCount();
                }
                else
                {
                    DecExchangeCount();
                }
            }
        }
    }

    public void OnPressIncButton()
    {
        IncExchangeCount();
        // A normal press also stops any running repeat.
        AutoChangeNum = 0;
    }

    void IncExchangeCount()
    {
        // 交換可能な総回数
        int totalExchangeCount = MyStatus.status.GetEnableItemExchangeCountById(MyData.id);

        int priceHaveCount = SGUtils.GetHaveCountByPriceType(MyData.priceItemType, MyData.priceItemId);

        // A negative total means no limit. Otherwise the count must stay below the total, and the
        // held price items must cover one more exchange. For example, with a price of 5, 12 held
        // and a count of 2, the next step needs 15, so the count stays at 2.
        if (totalExchangeCount < 0 || ExchangeCount < totalExchangeCount)
        {
            if (priceHaveCount >= (ExchangeCount + 1) * MyData.priceItemCount)
            {
                ExchangeCount++;

                RedrawExchangeCount();
            }
        }
    }

    public void OnPressDecButton()
    {
        DecExchangeCount();
        AutoChangeNum = 0;
    }

    void DecExchangeCount()
    {
        // The count never goes below 1.
        if (ExchangeCount > 1)
        {
            ExchangeCount--;

            RedrawExchangeCount();
        }
    }

    public void OnLongPressPlusButton()
    {
        // The repeat starts only while the button is enabled.
        if (IncButton.GetIsEnabled())
        {
            AutoChangeNum = 1;
            LastAutoChangeTime = 0;
        }
    }

    public void OnLongPressMinusButton()
    {
        if (DecButton.GetIsEnabled())
        {
            AutoChangeNum = -1;
            LastAutoChangeTime = 0;
        }
    }

    void OnPointerUpButton()
    {
        AutoChangeNum = 0;
    }

    void RedrawExchangeCount()
    {
        // 交換可能回数
        int enableExchangeCount = MyStatus.status.GetEnableItemExchangeCountById(MyData.id);

        // 交換前の交換素材の所持数
        int haveCount = SGUtils.GetHaveCountByPriceType(MyData.itemType, MyData.itemId);

        // 交換前の消費素材の所持数
        int priceHaveCount = SGUtils.GetHaveCountByPriceType(MyData.priceItemType, MyData.priceItemId);

        // 交換後の交換素材の所持数
        int haveCountAfter = ExchangeCount * MyData.itemCount;

        // 交換後の消費素材の所持数
        int priceHaveCountAfter = ExchangeCount * MyData.priceItemCount;

        DecCountText.text = "-" + priceHaveCountAfter;

        ExchangeItemBefore.ChangeHaveCount(haveCountAfter);
        PriceItemAfter.ChangeHaveCount(priceHaveCount - priceHaveCountAfter);

        // Plus stays enabled while the count is below the exchange limit and the held amount
        // covers one more exchange.
        IncButton.SetEnabled(ExchangeCount < enableExchangeCount && !(priceHaveCount - ((ExchangeCount + 1) * MyData.priceItemCount) < 0), false);
        DecButton.SetEnabled(ExchangeCount > 1, false);
        // Exchange is allowed only when the count is within the limit and the held amount covers
        // the whole cost.
        ExchangeButton.SetEnabled(ExchangeCount > 0 && ExchangeCount <= enableExchangeCount && !(priceHaveCount - priceHaveCountAfter < 0), false);

        Message.text = "残り交換可能回数 <color=#ffff00>[<size=36>" + ExchangeCount + "</size>/"
            + enableExchangeCount + "]</color>";
    }

    void OnLoaded()
    {
        DecWaitInitializeCount();
    }

    #region 交換処理

    void OnCloseItemExchangeConfirmDialog(bool iIsPositive)
    {
        NetLog.Log.d("ItemExchangeUnit.OnCloseItemExchangeConfirmDialog", iIsPositive, MyData.priceItemType, MyData.priceItemId, MyData.priceItemCount * ExchangeCount);

        if (!iIsPositive)
        {
            return;
        }

        // 交換回数の分は消費する
        int exchangeCount = MyData.priceItemCount * ExchangeCount;


        IGAWorks.Retention("itemexchange_" + MyData.itemType + "_" + MyData.itemId + "_" + exchangeCount);


        string fabricEventName = "buyenergy";
        System.Collections.Generic.Dictionary<string, object> Parameters = new System.Collections.Generic.Dictionary<string, object>
                {
                    {
                        "id",
                        MyData.itemType+"_"+MyData.itemId+"_"+exchangeCount
                    },
                };
        FabricManager.Retention(fabricEventName,Parameters);



        #region Item交換処理

        // データの書き換え
        if (SGUtils.GetIsEnoughPrice(MyData.priceItemType, exchangeCount, MyData.priceItemId))
        {
            Disabler.Instance.Show(false, true);

            Reward reward = new Reward(MyData);
            reward.value *= ExchangeCount;
            AddShimoberesult = MyStatus.status.AddItem(reward, true, null);

            // 一回目の交換か
            if (MyStatus.status.GetLastItemExchangeDate() == 0)
            {
                MyStatus.status.SetLastItemExchangeDate();
            }
            // アイテム交換回数を足しておく
            MyStatus.status.AddItemExchangedCount(MyData.id, ExchangeCount);
            //現在のアイテムを反映する
            MyStatus.status.UpdateFreeData();
        }

        // Accessory data is saved before the price is consumed, and OnSaveAccessoryData continues
        // the flow.
        if (MyData.itemType == Types.ITEMTYPE_ACCESSORY)
        {
            UserAccessoryData.Instance.SaveAccessoryData(OnSaveAccessoryData);
        }
        else
        {
            OnSaveAccessoryData();
        }
        #endregion
    }

    public void OnPressExchangeButton()
    {

        ItemExchangeConfirmDialog.Show(MyData, ExchangeCount, OnCloseItemExchangeConfirmDialog);


    }

    void OnSaveAccessoryData()
    {
        // データの保存
        MyStatus.status.ConsumeItem(MyData.priceItemType, MyData.priceItemCount * ExchangeCount, true, OnCompleteItemExchange, MyData.priceItemId);

        CloseWithAnimation();
    }

    void OnCompleteItemExchange(bool iSuccess)
    {
        NetLog.Log.d("ItemExchangeUnit.OnCompleteItemExchange", iSuccess);

        // Hides the overlay shown before the reward was added.
        Disabler.Instance.Hide();

        if (iSuccess)
        {
            ItemExchangeScene.Instance.UpdateUnit();
            // The shimobe info scene is refreshed only when its shimobe id is not -1.
            if (ItemExchangeScene.Instance.GetShimobeInfoShimobeId() != -1)
            {
                ItemExchangeShimobeInfoScene.Instance.UpdateUnit();
            }

            string addMessage = SGUtils.GetName(MyData.itemType, MyData.itemId) + " x" + MyData.itemCount * ExchangeCount + "\n\n" + SystemSettings.Words.Descriptions.ITEM_RECEIVE;

            MessageReceiveDialog.Show(addMessage, () =>
            {
                // For a shimobe reward, closing the message opens the detail view of the shimobe
                // that AddItem reported.
                if (MyData.itemType == Types.ITEMTYPE_SHIMOBE)
                {
                    // フレンズ獲得
                    ShimobeData data = new ShimobeData();
                    data = MyStatus.status.GetUserShimobeData(AddShimoberesult.shimobeId);
                    ShimobeDetailScene.Show(data, null, ShimobeDetailScene.ShowType.MyShimobe, false);
                }
            }, true, false, true);
        }
    }
    #endregion
}
