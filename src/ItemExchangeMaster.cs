/*
 * Holds the item exchange table parsed from JSON and derives two filtered views of it: entries
 * offered in general, and entries offered for one given Shimobe id. Initialize must run first,
 * since it creates both lists that the filter methods only clear and refill. InitializeShowable
 * keeps an entry only if it is inside its start/end window, passes type-specific checks, and
 * passes an optional allow or deny list of price item ids. For type 8 entries it calls
 * InitializeShowableForShimobeInfo, which overwrites the per-Shimobe list as a side effect.
 * Lookups by id scan the array linearly.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemExchangeMaster {

    /// <summary>
    /// Full table set from the JSON; every filter and lookup below scans it, so it must be set
    /// before any of them is called.
    /// </summary>
    public static ITEM_EXCHANGE_DATA[] itemExchangeMaster { get; set; }

    /// <summary>
    /// One exchange entry: the item given (type, id, count), the price paid (type, id, count), a
    /// limit count and a validity window.
    /// </summary>
    public class ITEM_EXCHANGE_DATA{

        public int id;
        public int itemType;
        public int itemId;
        public int itemCount;
        public int priceItemType;
        public int priceItemId;
        public int priceItemCount;
        /// <summary>
        /// Returned by GetItemExchangeCountById; the player's remaining count is read separately
        /// from MyStatus.status.
        /// </summary>
        public int limitCount;
        /// <summary>
        /// startDate and endDate go with APIBase.GetEpochMills() to SGUtils.GetIsWithinTimePeriod,
        /// and entries outside the window are dropped by both filters.
        /// </summary>
        public long startDate;
        public long endDate;

        public bool Sorted;
    }

    public static void Initialize(string json)
    {
        // Both lists are created here because the filter methods only Clear and Add to them;
        // calling a filter before Initialize would dereference null.
        useableItemExchangeMaster = new List<ITEM_EXCHANGE_DATA>();
        useableItemExchangeMasterForShimobeInfo = new List<ITEM_EXCHANGE_DATA>();
        // The mapped object is discarded; the class reads its data only through static members
        // such as itemExchangeMaster.
        LitJson.JsonMapper.ToObject<ItemExchangeMaster>(json);
    }

    public static List<ITEM_EXCHANGE_DATA> useableItemExchangeMaster { get; set; }

    public static List<ITEM_EXCHANGE_DATA> useableItemExchangeMasterForShimobeInfo { get; set; }

     public static string ItemExchangeBannerImageName = null;
     public static string ItemExchangePickupImageName = null;

    /// <summary>
    /// Allow-list mode: only entries whose priceItemId is in the list survive, e.g. [5] keeps an
    /// entry priced in item 5 and drops one priced in item 7.
    /// </summary>
    public static void InitializeUseableItemsWithPriceItemId(List<int> iPriceItemIds)
    {
        InitializeShowable(iPriceItemIds, null);
    }

    /// <summary>
    /// Deny-list mode: the same kind of list instead removes entries whose priceItemId appears in
    /// it.
    /// </summary>
    public static void InitializeUseableItemsWithoutPriceItemId(List<int> iPriceItemIds)
    {
        InitializeShowable(null, iPriceItemIds);
    }

    /// <summary>
    /// A null list means that price check is skipped. The checks run in stages, and each later
    /// stage runs only while the entry is still showable, so the Shimobe scans and price checks are
    /// skipped for entries already rejected.
    /// </summary>
    private static void InitializeShowable(List<int> iOKPriceItemIds, List<int> iNGPriceItemIds)
    {
        useableItemExchangeMaster.Clear();
        for (int i = 0; i < ItemExchangeMaster.itemExchangeMaster.Length; i++)
        {
            bool tShowable = true;

            // Remaining exchange count for this entry from the player's status; in this filter
            // only type 3 entries are rejected on it, when it is 0 or less.
            int tCount = MyStatus.status.GetEnableItemExchangeCountById(ItemExchangeMaster.itemExchangeMaster[i].id);

            if (!SGUtils.GetIsWithinTimePeriod(APIBase.GetEpochMills(), ItemExchangeMaster.itemExchangeMaster[i].startDate, ItemExchangeMaster.itemExchangeMaster[i].endDate))
            {
                tShowable = false;
            }
            else if (ItemExchangeMaster.itemExchangeMaster[i].itemType == 3 && tCount <= 0)
            {
                tShowable = false;
            }

            if (tShowable)
            {
                if (ItemExchangeMaster.itemExchangeMaster[i].itemType == 3)
                {
                    // A type 3 entry is hidden when its item appears among the rebirth lock items
                    // of any Shimobe offered in the table.
                    if (GetIsExistBaseShimobe(ItemExchangeMaster.itemExchangeMaster[i].itemId))
                    {
                        tShowable = false;
                    }
                }
                else if (ItemExchangeMaster.itemExchangeMaster[i].itemType == 8)
                {
                    // This call clears and refills useableItemExchangeMasterForShimobeInfo, so
                    // after the loop that list reflects the last type 8 entry checked.
                    if (InitializeShowableForShimobeInfo(ItemExchangeMaster.itemExchangeMaster[i].itemId) == 0)
                    {
                        tShowable = false;
                    }
                }
            }

            if (tShowable)
            {
                if (iOKPriceItemIds != null)
                {
                    if (!IsExistItemId(iOKPriceItemIds, ItemExchangeMaster.itemExchangeMaster[i].priceItemId))
                    {
                        tShowable = false;
                    }
                }
                if (iNGPriceItemIds != null)
                {
                    if (IsExistItemId(iNGPriceItemIds, ItemExchangeMaster.itemExchangeMaster[i].priceItemId))
                    {
                        tShowable = false;
                    }
                }
            }

            if (tShowable)
            {
                useableItemExchangeMaster.Add(ItemExchangeMaster.itemExchangeMaster[i]);
            }
        }
    }

    /// <summary>
    /// Linear membership test; an empty list always gives false.
    /// </summary>
    private static bool IsExistItemId(List<int> iItemIds, int iCheckId)
    {
        for (int i = 0; i < iItemIds.Count; i++)
        {
            if (iItemIds[i] == iCheckId)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Rebuilds the per-Shimobe list and returns its size, which InitializeShowable reads as 0
    /// meaning nothing to offer. Unlike the general filter, every entry needs a positive remaining
    /// count; type 8 entries must have itemId equal to iShimobeId, type 3 entries must be a rebirth
    /// lock item of that Shimobe, and all other types are dropped.
    /// </summary>
    public static int InitializeShowableForShimobeInfo(int iShimobeId)
    {
        useableItemExchangeMasterForShimobeInfo.Clear();
        for (int i = 0; i < ItemExchangeMaster.itemExchangeMaster.Length; i++)
        {
            bool tShowable = true;

            int tCount = MyStatus.status.GetEnableItemExchangeCountById(ItemExchangeMaster.itemExchangeMaster[i].id);

            if (!SGUtils.GetIsWithinTimePeriod(APIBase.GetEpochMills(), ItemExchangeMaster.itemExchangeMaster[i].startDate, ItemExchangeMaster.itemExchangeMaster[i].endDate))
            {
                tShowable = false;
            }
            else if (tCount <= 0)
            {
                tShowable = false;
            }

            if (tShowable)
            {
                if (ItemExchangeMaster.itemExchangeMaster[i].itemType == 8)
                {
                    if (ItemExchangeMaster.itemExchangeMaster[i].itemId != iShimobeId)
                    {
                        tShowable = false;
                    }
                }
                else if (ItemExchangeMaster.itemExchangeMaster[i].itemType == 3)
                {
                    if (GetIsExistBaseShimobe(ItemExchangeMaster.itemExchangeMaster[i].itemId, iShimobeId) == false)
                    {
                        tShowable = false;
                    }
                }
                else if (ItemExchangeMaster.itemExchangeMaster[i].itemType != 8 && ItemExchangeMaster.itemExchangeMaster[i].itemType != 3)
                {
                    tShowable = false;
                }
            }

            if (tShowable)
            {
                useableItemExchangeMasterForShimobeInfo.Add(ItemExchangeMaster.itemExchangeMaster[i]);
            }
        }

        return useableItemExchangeMasterForShimobeInfo.Count;
    }

    /// <summary>
    /// Scans table entries of type Types.ITEMTYPE_SHIMOBE, looks each up in ShimobeMaster and skips
    /// data whose shimobeId is 0. With iShimobeId -1 any such Shimobe qualifies, otherwise only the
    /// matching one. Returns true at the first rebirth stage whose dappiLockItems holds an Id equal
    /// to iItemId; null or empty lock lists are skipped.
    /// </summary>
    private static bool GetIsExistBaseShimobe(int iItemId, int iShimobeId = -1)
    {
        for (int i = 0; i < ItemExchangeMaster.itemExchangeMaster.Length; i++)
        {
            if (ItemExchangeMaster.itemExchangeMaster[i].itemType == Types.ITEMTYPE_SHIMOBE)
            {
                ShimobeMaster.ShimobeMasterData tShimobeData = ShimobeMaster.GetShimobeDataById(ItemExchangeMaster.itemExchangeMaster[i].itemId);
                if (tShimobeData.shimobeId != 0)
                {
                    if (iShimobeId == -1 || tShimobeData.shimobeId == iShimobeId)
                    {
                        int tRebirthLength = tShimobeData.rebirth.Length;
                        for (int i2 = 0; i2 < tRebirthLength; i2++)
                        {
                            if (tShimobeData.rebirth[i2].dappiLockItems != null)
                            {
                                if (tShimobeData.rebirth[i2].dappiLockItems.Count > 0)
                                {
                                    int tItemCount = tShimobeData.rebirth[i2].dappiLockItems.Count;
                                    for (int i3 = 0; i3 < tItemCount; i3++)
                                    {
                                        if (tShimobeData.rebirth[i2].dappiLockItems[i3].Id == iItemId)
                                        {
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        return false;
    }

    // 個別のItemExchange情報を取得する
    public static ITEM_EXCHANGE_DATA GetItemExchangeDataById(int iId)
    {
        // Returns the first entry with this id, so a later duplicate id in the table is never
        // returned.
        int l = ItemExchangeMaster.itemExchangeMaster.Length;
        for (int i = 0; i < l; i++)
        {
            if (ItemExchangeMaster.itemExchangeMaster[i].id == iId)
            {
                return ItemExchangeMaster.itemExchangeMaster[i];
            }
        }
        // データがなかったらnull
        return null;
    }

    //その交換所の交換上限数（データがなかったら-1）
    public static int GetItemExchangeCountById(int iId)
    {
        ITEM_EXCHANGE_DATA tITEM_EXCHANGE_DATA = ItemExchangeMaster.GetItemExchangeDataById(iId);
        if (tITEM_EXCHANGE_DATA != null)
        {
            return tITEM_EXCHANGE_DATA.limitCount;
        }
        else
        {
            return -1;
        }
    }

}
