/*
 * Holds win and loss tip texts loaded from JSON and picks one after a battle. After a win the tip
 * comes from win, and on the player's first loss from firstlose. Otherwise a matching dungeon
 * entry and then a matching area entry each get a 33% chance before the general lose list is used.
 */
using LitJson;
using UnityEngine;

public class TipsData
{
    /// <summary>
    /// id is compared with dungeonId for dungeonlose entries and with areaId for arealose entries.
    /// </summary>
    public struct LIMITED_LOSE_TIPS
    {
        public int id;
        public string[] tips;
    }
    /// <summary>
    /// type is "win", "lose" or "losearea"; dungeon and area tips both report "losearea".
    /// </summary>
    public struct TIPS_DATA
    {
        public string tips;
        public string type;
    }

    public static string[] win;
    public static string[] lose;
    public static LIMITED_LOSE_TIPS[] arealose;
    public static LIMITED_LOSE_TIPS[] dungeonlose;
    public static string[] firstlose;

    public static void Initialize(string json)
    {
        // The mapper assigns the public static arrays, which is where the data ends up; the
        // returned instance is discarded.
        JsonMapper.ToObject<TipsData>(json);
        CheckWordsLength("win", win);
        CheckWordsLength("lose", lose);
        for (int i = 0; i < arealose.Length; i++)
        {
            CheckWordsLength("arealose[" + i + "]", arealose[i].tips);
        }
        for (int i = 0; i < dungeonlose.Length; i++)
        {
            CheckWordsLength("dungeonlose[" + i + "]", dungeonlose[i].tips);
        }
        CheckWordsLength("firstlose", firstlose);
    }

    public static void CheckWordsLength(string iType, string[] iList)
    {
    }

    public static TIPS_DATA GetRandomTips(DungeonData.DUNGEON_DATA iDungeonData, bool iIsWin)
    {
        //勝った時
        TIPS_DATA tipsData = new TIPS_DATA();

        if (iIsWin == true)
        {
            tipsData.tips = GetRandomTips(win);
            tipsData.type = "win";
            return tipsData;
        }

        //ロストだったら、エリア及びダンジョンごとにロスト
        //初ロストだったら
        if (UserFreeData.freeData.losecount == 0)
        {
            tipsData.tips = GetRandomTips(firstlose);
            tipsData.type = "lose";
            return tipsData;
        }

        // Only the first entry with a matching id is tried, and if its roll fails the area check
        // still runs. With both ids matching, a loss gives a dungeon tip about 33% of the time, an
        // area tip about 22% (0.67 × 0.33) and a general tip about 45%.
        for (int i = 0; i < dungeonlose.Length; i++)
        {
            if (dungeonlose[i].id == iDungeonData.dungeonId)
            {
                if (UnityEngine.Random.value < 0.33f)
                {
                    tipsData.tips = GetRandomTips(dungeonlose[i].tips);
                    tipsData.type = "losearea";
                    return tipsData;
                }
                break;
            }
        }

        for (int i = 0; i < arealose.Length; i++)
        {
            if (arealose[i].id == iDungeonData.areaId)
            {
                if (UnityEngine.Random.value < 0.33f)
                {
                    tipsData.tips = GetRandomTips(arealose[i].tips);
                    tipsData.type = "losearea";
                    return tipsData;
                }
                break;
            }
        }
        tipsData.tips = GetRandomTips(lose);
        tipsData.type = "lose";
        return tipsData;
    }

    private static string GetRandomTips(string[] iData)
    {
        if (iData != null && iData.Length > 0)
        {
            // Random.Range with int bounds excludes the upper one, so the index runs from 0 to
            // Length − 1; a null or empty list gives an empty string.
            return iData[UnityEngine.Random.Range(0, iData.Length)];
        }
        return string.Empty;
    }
}
