/*
 * Holds lock-item and price tables indexed by rarity, and answers queries for one shimobe at one
 * rebirth count. Both getters read only the static tables, so they depend on Initialize having
 * filled them from JSON first. GetDappiLockItems first uses a list stored on the shimobe's own
 * rebirth data and falls back to the tables. GetDappiLockPrice reads only the price table.
 */
using System.Collections.Generic;
using LitJson;

public class DappiLockItemMaster
{
    public DappiLockItemMaster()
    {
    }

    public static int[][] dappiLockItemId { get; set; }

    public static int[][][][] dappiLockItemCount { get; set; }

    public static int[][] dappiLockPrice { get; set; }

    public static void Initialize(string json)
    {
        JsonMapper.ToObject<DappiLockItemMaster>(json);
    }

    public static List<DAPPI_LOCK_ITEM> GetDappiLockItems(int iShimobeId, int iRebirthCount)
    {
        var shimobeData = ShimobeMaster.GetShimobeDataById(iShimobeId);
        if (shimobeData.shimobeId != 0)
        {
            // The rebirth array is read at iRebirthCount + 1, so the list for rebirth count 0 sits
            // at index 1. A null or empty list there falls through to the rarity tables.
            if (shimobeData.rebirth.Length > iRebirthCount + 1
                && shimobeData.rebirth[iRebirthCount + 1].dappiLockItems != null
                && shimobeData.rebirth[iRebirthCount + 1].dappiLockItems.Count > 0)
                return shimobeData.rebirth[iRebirthCount + 1].dappiLockItems;

            var ret = new List<DAPPI_LOCK_ITEM>();
            // Tables are indexed by rarity - 1; rarity 3 at rebirth 1 reads
            // dappiLockItemCount[2][1]. In each pair, data[0] picks an id from the row for
            // shimobeType, and data[1] becomes Value. Out-of-range rarity or rebirth gives an
            // empty list.
            if (dappiLockItemCount.Length >= shimobeData.rarity)
            {
                if (dappiLockItemCount[shimobeData.rarity - 1].Length > iRebirthCount)
                {
                    for (var i = 0; i < dappiLockItemCount[shimobeData.rarity - 1][iRebirthCount].Length; i++)
                    {
                        var data = dappiLockItemCount[shimobeData.rarity - 1][iRebirthCount][i];
                        var temp = new DAPPI_LOCK_ITEM();
                        temp.Id = dappiLockItemId[shimobeData.shimobeType][data[0]];
                        temp.Value = data[1];
                        ret.Add(temp);
                    }
                }
            }
            return ret;
        }
        // null means the shimobe lookup returned id 0, which is different from an empty list.
        return null;
    }

    public static int GetDappiLockPrice(int iShimobeId, int iRebirthCount)
    {
        var shimobeData = ShimobeMaster.GetShimobeDataById(iShimobeId);
        if (shimobeData.shimobeId != 0
            && dappiLockPrice.Length > (shimobeData.rarity - 1)
            && dappiLockPrice[shimobeData.rarity - 1].Length > iRebirthCount)
        {
            return dappiLockPrice[shimobeData.rarity - 1][iRebirthCount];
        }
        // -1 means an unknown shimobe or no price entry for that rarity and rebirth count.
        return -1;
    }

    public class DAPPI_LOCK_ITEM
    {
        public int Id;
        public int Value;
    }
}
