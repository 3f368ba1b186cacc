/*
 * Holds the item master, an array of groups that each pair an item type with its items, parsed
 * from JSON, and answers lookups over it. Lookups scan the groups in order and return the first
 * match; a miss gives a default ItemData (itemId 0), null, an empty list or -1 depending on the
 * method. The named getters such as GetCoinItem all go through GetItemByType, which takes the
 * first item of the first group with that type. GetPlusByValue separately splits a number into
 * three digits for display.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemMaster
{

    /// <summary>
    /// Set by the JSON mapping in Initialize; every lookup dereferences it, so Initialize must run
    /// first.
    /// </summary>
    static public ItemMasterData[] itemMaster { get; set; }

    static public void Initialize(string iJson)
    {
        // The mapped object is discarded; the class reads the data only through the static
        // itemMaster.
        LitJson.JsonMapper.ToObject<ItemMaster>(iJson);

        // データの中身チェックのために追加
        int tTypeLength = itemMaster.Length;
        // Every description in every group is passed to SGUtils.CheckWordLengthAndPutError with
        // the limits shown.
        for (int i0 = 0; i0 < tTypeLength; i0++)
        {
            int tItemLength = itemMaster[i0].items.Length;
            for (int i1 = 0; i1 < tItemLength; i1++)
            {
                SGUtils.CheckWordLengthAndPutError("Item", 52, 3, itemMaster[i0].items[i1].description);
            }
        }
    }

    /**
     * アイテムIDよりアイテムデータを取得
     */
    static public ItemData GetItemMasterDataById(int iItemId)
    {
        // Searches all type groups; an unknown id returns a default struct whose itemId is 0,
        // which callers such as MessageList test for.
        for (int i = 0; i < ItemMaster.itemMaster.Length; i++)
        {
            for (int v = 0; v < ItemMaster.itemMaster[i].items.Length; v++)
            {
                if (ItemMaster.itemMaster[i].items[v].itemId == iItemId)
                {
                    return ItemMaster.itemMaster[i].items[v];
                }
            }
        }
        return new ItemData();
    }


    /**
    * アイテムIDよりアイテムタイプを取得
    */
    static public int GetItemTypeByItemId(int iItemId)
    {
        // Returns the type of the group holding the first item with this id, or -1 if no group has
        // it.
        for (int i = 0; i < ItemMaster.itemMaster.Length; i++)
        {
            for (int v = 0; v < ItemMaster.itemMaster[i].items.Length; v++)
            {
                if (ItemMaster.itemMaster[i].items[v].itemId == iItemId)
                {
                    return ItemMaster.itemMaster[i].type;
                }
            }
        }
        return -1;
    }

    /**
     * アイテムIDとタイプからUi表示に使用するアイテムマスターデータを取得
     */
    static public ItemData GetItemMasterDataById(int iType, int iItemId)
    {
        // Searches only the first group of the given type; a missing type or id gives a default
        // ItemData.
        ItemData[] tItems = ItemMaster.GetItemsByType(iType);
        if (tItems != null)
        {
            for (int i = 0; i < tItems.Length; i++)
            {
                if (tItems[i].itemId == iItemId)
                {
                    return tItems[i];
                }
            }
        }

        return new ItemData();
    }

    /**
    * アイテムIDとタイプからアイテムマスターデータが存在するか確認
    */
    static public bool GetIsExistMasterDataById(int iType, int iItemId)
    {
        // Same lookup as the typed GetItemMasterDataById, reduced to a found flag.
        ItemData[] tItems = ItemMaster.GetItemsByType(iType);
        if (tItems != null)
        {
            for (int i = 0; i < tItems.Length; i++)
            {
                if (tItems[i].itemId == iItemId)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /**
     * アイテムタイプよりアイテムリストを取得
     */
    static public ItemData[] GetItemsByType(int iType)
    {
        // Returns the group's own array, not a copy, so changes to its elements change the master;
        // null when no group has this type.
        for (int i = 0; i < ItemMaster.itemMaster.Length; i++)
        {
            if (ItemMaster.itemMaster[i].type == iType)
            {
                return ItemMaster.itemMaster[i].items;
            }

        }
        return null;
    }

    public static List<ItemData> GetItemsByType(int iType, int iCategory)
    {
        // Always returns a new list, empty when the type is missing or no item has the category.
        ItemData[] tItems = GetItemsByType(iType);
        List<ItemData> tList = new List<ItemData>();
        if (tItems != null)
        {
            for (int i = 0; i < tItems.Length; i++)
            {
                if (tItems[i].itemCategory == iCategory)
                {
                    tList.Add(tItems[i]);
                }
            }
        }
        return tList;
    }

    /**
     * 肉塊のIdを取得する
    */
    static public int GetEnergyPortionId()
    {
        // First item in an ITEMTYPE_ITEM group whose category is ITEMITEMCATEGORY_ENERGYPOTION, or
        // -1 if none.
        for (int i = 0; i < ItemMaster.itemMaster.Length; i++)
        {
            if (ItemMaster.itemMaster[i].type == Types.ITEMTYPE_ITEM)
            {
                for (int v = 0; v < ItemMaster.itemMaster[i].items.Length; v++)
                {
                    if (ItemMaster.itemMaster[i].items[v].itemCategory == Types.ITEMITEMCATEGORY_ENERGYPOTION)
                    {
                        return ItemMaster.itemMaster[i].items[v].itemId;
                    }
                }
            }
        }
        return -1;
    }

    /**
     * クリアポイント
     */
    static public ItemData GetClearPointItem()
    {
        return GetItemByType(Types.ITEMTYPE_CLEARPOINT);
    }

    /**
     * 討伐ポイント
     */
    static public ItemData GetDamagePointItem()
    {
        return GetItemByType(Types.ITEMTYPE_DAMAGEPOINT);
    }

    /**
     * 経験値
     */
    static public ItemData GetExpItem()
    {
        return GetItemByType(Types.ITEMTYPE_EXP);
    }

    /**
     * エネルギー
     */
    static public ItemData GetEnergyItem()
    {
        return GetItemByType(Types.ITEMTYPE_ENERGY);
    }

    /**
     * 召還肉
     */
    static public ItemData GetDailyDungeonEnergyKeyItem()
    {
        return GetItemByType(Types.ITEMTYPE_DAILYDUNGEONENERGYKEY);
    }

    static public ItemData GetTowerDungeonEnergyKeyItem()
    {
        return GetItemByType(Types.ITEMTYPE_TOWERDUNGEONENERGYKEY);
    }

    /**
     * 試練の肉
     */
    static public ItemData GetChallengeDungeonEnergyKeyItem()
    {
        return GetItemByType(Types.ITEMTYPE_CHALLENGEDUNGEONENERGYKEY);
    }

    /**
     * コイン
     */
    static public ItemData GetCoinItem()
    {
        return GetItemByType(Types.ITEMTYPE_COIN);
    }

    /**
     * ジェム
     */
    static public ItemData GetGemItem()
    {
        return GetItemByType(Types.ITEMTYPE_GEM);
    }

    /**
     * 空のシェル
     */
    static public ItemData GetEmptyShellItem()
    {
        return GetItemByType(Types.ITEMTYPE_EMPTYSHELL);
    }

    /**
     * フレンドポイント
     */
    static public ItemData GetFriendPointItem()
    {
        return GetItemByType(Types.ITEMTYPE_FRIENDPOINT);
    }
    /**
     * メッセージ
     */
    static public ItemData GetMessageItem()
    {
        return GetItemByType(Types.ITEMTYPE_MESSAGETEXT);
    }

    /**
     * アイテム取得用
     */
    static public ItemData GetItemByType(int iType)
    {
        // A missing or empty group gives a default ItemData with itemId 0 rather than null.
        ItemData[] tItems = ItemMaster.GetItemsByType(iType);
        if (tItems != null && tItems.Length > 0)
        {
            return tItems[0];
        }
        else
        {
            return new ItemData();
        }
    }

    /**
     * 周回状態でUIを表示するための値
     */
    static public PLUS GetPlusByValue(float iValue)
    {
        // The float is truncated toward zero, then zero-padded to three digits: 45.9 gives 45,
        // "045", so hp 0, attack 4, healing 5. Values of 1000 or more give four digits and only
        // the first three are read (1234 gives 1, 2, 3); a negative value puts a minus sign first,
        // which int.Parse rejects.
        int dec = (int)iValue;
        string tDecStr = string.Format("{0:D3}", dec); // 3桁0補完する
        PLUS tPlus = new PLUS();
        tPlus.plushp = int.Parse(tDecStr.Substring(0, 1)); // 百の位
        tPlus.plusattack = int.Parse(tDecStr.Substring(1, 1)); // 十の位
        tPlus.plushealing = int.Parse(tDecStr.Substring(2, 1)); // 一の位
        return tPlus;
    }

    public class PLUS
    {
        public int plushp;
        public int plusattack;
        public int plushealing;
    }

    /// <summary>
    /// One group of the master: every item in items belongs to this type.
    /// </summary>
    public struct ItemMasterData
    {
        public int type;
        public ItemData[] items;
    }

    /// <summary>
    /// Lookup misses return default(ItemData), so itemId 0 serves as the not-found marker.
    /// </summary>
    public struct ItemData
    {
        public int itemId;
        public int itemCategory;
        public string itemName;
        public float value;
        public string description;
        public string obtaining;
        public bool usable;
        public int rarity;
    }
}
