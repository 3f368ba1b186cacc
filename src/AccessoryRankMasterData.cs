/*
 * Holds the accessory rank table by rarity, stored in static fields; Initialize passes the JSON to
 * LitJson's mapper for this type. Rarity is 1-based, so rarity 1 reads element 0, and only the
 * first exp array for each rarity is used. A level comes from the highest exp threshold reached,
 * capped by the rarity's max level plus the bonus looked up in plusToLevel.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class AccessoryRankMasterData
{
    public struct RankData
    {
        public int maxLevel;
        public int maxPlusLevel;
        public List<long[]> expArray;
    }

    public static RankData[] accessoryRankMaster;
    public static int[] plusToLevel;

    public static void Initialize(string json)
    {
        JsonMapper.ToObject<AccessoryRankMasterData>(json);
    }

    public static int GetMaxLevel(int rarity)
    {
        return accessoryRankMaster[rarity - 1].maxLevel;
    }

    public static int GetMaxPlus(int rarity)
    {
        return accessoryRankMaster[rarity - 1].maxPlusLevel;
    }

    public static int GetTrueMaxLevel(int rarity, int iPlus)
    {
        return GetMaxLevel(rarity) + GetPlusToAddLevel(iPlus);
    }

    public static long[] GetExpArray(int rarity)
    {
        return accessoryRankMaster[rarity - 1].expArray[0];
    }

    /// <summary>
    /// Exp still needed for the next level: with thresholds [0, 100, 250] and exp 130, the scan
    /// stops at index 1 and returns 250 - 130 = 120. Exp below every threshold returns 0.
    /// </summary>
    public static long GetLeftExp(int rarity, long exp)
    {
        long[] expArray = GetExpArray(rarity);
        for (int i = expArray.Length - 1; i >= 0; --i)
        {
            if(exp >= expArray[i])
            {
                return expArray[i+1] - exp;
            }
        }
        return 0;
    }

    /// <summary>
    /// Width of the current level's band; the same example gives 250 - 100 = 150.
    /// </summary>
    public static long GetNextExp(int rarity, long exp)
    {
        long[] expArray = GetExpArray(rarity);
        for (int i = expArray.Length - 1; i >= 0; --i)
        {
            if (exp >= expArray[i])
            {
                return expArray[i + 1] - expArray[i];
            }
        }
        return 0;
    }

    /// <summary>
    /// Level is the index of the highest threshold reached plus one (exp 130 gives level 2), or 1
    /// when none is reached, then capped at GetTrueMaxLevel for the instance's plus value.
    /// </summary>
    public static int GetLevelByRareAndExp(UserAccessoryData.UserAccessory iData)
    {
        long[] expArray = GetExpArray(iData.masterData.rarity);

        int level = 1;
        for (int i = expArray.Length - 1; i >= 0; --i)
        {
            if (expArray[i] <= iData.exp)
            {
                level = i + 1;
                break;
            }
        }

        int maxLevel = GetTrueMaxLevel(iData.masterData.rarity, iData.plus);
        if (level > maxLevel)
        {
            level = maxLevel;
        }

        return level;
    }

    /// <summary>
    /// A plus below 1 adds nothing, values past the end of the table use its last entry, and plus 1
    /// reads plusToLevel[0].
    /// </summary>
    public static int GetPlusToAddLevel(int iPlus)
    {
        if (iPlus < 1) return 0;
        if (iPlus > plusToLevel.Length) iPlus = plusToLevel.Length;
        return plusToLevel[iPlus - 1];
    }
}
