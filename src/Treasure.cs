/*
 * Computes display values for a treasure box chosen by the index iType. Its level comes from the
 * experience thresholds in OmikujiMaster.ChestMaster.levelMaster, its healing time and stock count
 * from TreasureManager, and its lock caption from the chest's lockLevel. The same index selects
 * the master entry, the user's treasureBoxes entry and the chest data, so those lists must line up
 * by type. Three level methods share one threshold walk and differ only in where the experience
 * comes from: the saved user data, or OmikujiScene's before and after values.
 */
using UnityEngine;

using UnityEngine.UI;

public class Treasure : MonoBehaviour
{
    //宝箱のレベル表示名
    public Text TreasureLevel;

    //宝箱の時間表示
    public Text TreasureTime;

    public TextureLoader TreasureBox;

    public TextureLoader TreasureIcon;

    //ロック
    public GameObject TreasureLock;

    public Image BG;

    public Badge treasureBadge;

    public Text LockText;

    /// <summary>
    /// 宝箱Levelの表示
    /// </summary>
    public string GetTreasureLevel(int iType)
    {
        return SetTreasureLevel(iType).ToString();
    }

    /// <summary>
    /// Counts thresholds at or below the box's exp but stops at the last index. For example,
    /// thresholds {0, 100, 300} give 1 for exp 50 and 2 for exp 150. Exp 500 still gives 2, because
    /// the result is capped at Length − 1. An empty array gives 0.
    /// </summary>
    public int SetTreasureLevel(int iType)
    {
        int i = 0;
        foreach (var item in OmikujiMaster.ChestMaster.levelMaster[iType].expArray)
        {
            if (item <= UserFreeData.freeData.treasureBoxes[iType].exp && OmikujiMaster.ChestMaster.levelMaster[iType].expArray.Length > i + 1)
            {
                i++;
            }
            else
            {
                return i;
            }
        }
        return i;
    }

    /// <summary>
    /// 宝箱情報の時間表示
    /// </summary>
    public string SetTreasureTime(int iType)
    {

        string healingTime = TreasureManager.GetTreasureHealingTime(iType);

        return healingTime;
    }

    /// <summary>
    /// Same walk as SetTreasureLevel, but with OmikujiScene.GetBeforeExp in place of the saved exp.
    /// GetAfterTreasureLevel uses GetAfterExp, so comparing the two results shows whether a level
    /// was gained.
    /// </summary>
    public int GetBeforeTreasureLevel(int iType)
    {
        int i = 0;
        foreach (var item in OmikujiMaster.ChestMaster.levelMaster[iType].expArray)
        {
            if (item <= OmikujiScene.GetBeforeExp(iType) && OmikujiMaster.ChestMaster.levelMaster[iType].expArray.Length > i + 1)
            {
                i++;
            }
            else
            {
                return i;
            }
        }
        return i;
    }

    public int GetAfterTreasureLevel(int iType)
    {
        int i = 0;
        foreach (var item in OmikujiMaster.ChestMaster.levelMaster[iType].expArray)
        {
            if (item <= OmikujiScene.GetAfterExp(iType) && OmikujiMaster.ChestMaster.levelMaster[iType].expArray.Length > i + 1)
            {
                i++;
            }
            else
            {
                return i;
            }
        }
        return i;
    }


    #region TreasureStockForButtonsChange

    public int GetTreasureBadge(int iType)
    {
        int stockCount = TreasureManager.GetTreasureStockCount(iType);
        return stockCount;
    }

    #endregion

    #region TreasureLock

    public string GetTreasureLockText(int iType)
    {
        // Builds the RANK word, the chest's lockLevel, a line break, and then the release
        // description.
        string lockText = SystemSettings.Words.RANK + OmikujiMaster.ChestMaster.chestData[iType].lockLevel + "\n" + SystemSettings.Words.Descriptions.RANK_RELEASE;

        return lockText;
    }

    #endregion

}
