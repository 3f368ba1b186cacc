/*
 * Coordinates the per-kind BuffIcon children as a scene-wide singleton. The Buffs array is indexed
 * by buff kind, and InitializeGame gives each icon its kind from its position. The class routes
 * adding, counting down and ending buffs to the right icon and plays the matching sounds. It
 * applies the combined buffs to numbers through GetBuffedValue, collects active slots for saving,
 * restores them, and lays the visible icons out in a row after changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuffIcons : MonoBehaviour
{
    public const int TYPE_SWORD = 0;
    public const int TYPE_SHIELD = 1;
    public const int TYPE_SICKSHIELD = 2;
    public const int TYPE_REGENE = 3;
    public const int TYPE_SKILLRANDOMDROP = 4;
    public const int TYPE_FIXCOLOR = 5;

    private const int ICON_OFFSET_X = 64;

    public BuffIcon[] Buffs;

    /// <summary>
    /// One reused list: each GetBuffs call clears and refills it, so a list returned earlier
    /// changes on the next call.
    /// </summary>
    List<BuffIcon.BUFF_DATA> BuffsForContinue;

    public static BuffIcons Instance;

    void Start()
    {
        Instance = this;

        BuffsForContinue = new List<BuffIcon.BUFF_DATA>();
    }

    public void InitializeGame()
    {
        for (int loopCount = 0; loopCount < Buffs.Length; loopCount++)
        {
            Buffs[loopCount].InitializeGame(loopCount);
        }
    }

    public List<BuffIcon.BUFF_DATA> GetBuffs()
    {
        BuffsForContinue.Clear();

        for (int loopCount = 0; loopCount < Buffs.Length; loopCount++)
        {
            BuffIcon.BUFF_DATA[] buffIconBuffs = Buffs[loopCount].GetBuffs();
            for (int buffDataLoopCount = 0; buffDataLoopCount < buffIconBuffs.Length; buffDataLoopCount++)
            {
                if (buffIconBuffs[buffDataLoopCount].IsActive == true)
                {
                    BuffsForContinue.Add(buffIconBuffs[buffDataLoopCount]);
                }
            }
        }

        return BuffsForContinue;
    }

    public void InitializeBuffs()
    {
        for (int loopCount = 0; loopCount < DungeonPlayData.DungeonPlayDatas.Buffs.Count; loopCount++)
        {
            BuffIcon.BUFF_DATA buff = DungeonPlayData.DungeonPlayDatas.Buffs[loopCount];
            // BuffType picks the icon and BuffIndex picks the slot, so saved data comes back where
            // it was.
            Buffs[buff.BuffType].InitializeBuff(buff.BuffIndex, buff);
        }

        ResetSwordAndShieldIcon();
    }

    public bool AddBuff(int iShimobeIndex, int iBuffType, SpMaster.SP_EFFECT iData, BuffIcon.OnStopGotEffect iOnStopGotEffect)
    {
        NetLog.Log.d("BuffIcons.AddBuff...", iBuffType);

        bool isResult = Buffs[iBuffType].AddBuff(iShimobeIndex, iData, iOnStopGotEffect);

        // Regeneration icons are left out of the row layout, so adding one needs no relayout.
        if (isResult == true && iBuffType != TYPE_REGENE)
        {
            ResetSwordAndShieldIcon();
        }

        // The sound plays even when the icon had no free slot.
        SoundManager.Instance.PlaySe("SE22");

        return isResult;
    }

    public void DecBuff(int iBuffType, bool iIsEffect = true)
    {
        bool isResult = Buffs[iBuffType].DecBuff();
        if (isResult == true)
        {
            // With the effect, the relayout waits for OnStopUseEffect after the use effect ends;
            // without it, the relayout happens now.
            if (iBuffType != TYPE_REGENE && !iIsEffect)
            {
                ResetSwordAndShieldIcon();
            }
            if (iIsEffect)
            {
                PlayUseEffect(iBuffType);
            }

            SoundManager.Instance.PlaySe("SE23");
        }
    }

    public void FinalizeAllBuffs()
    {
        if (Buffs != null)
        {
            for (int loopCount = 0; loopCount < Buffs.Length; loopCount++)
            {
                if (Buffs[loopCount] != null)
                {
                    Buffs[loopCount].FinalizeBuff();
                }
            }
        }
    }

    public bool IsExistBuff(int iBuffType)
    {
        if (GetSumBuffPer(iBuffType) != 0 || GetSumBuffValue(iBuffType) != 0)
        {
            return true;
        }
        return false;
    }

    public float[] GetColorRatioByFixColor()
    {
        float[] results = new float[6];
        // Each fix-color slot's SubType is a comma list of indices from 0 to 5; "0,3" sets entries
        // 0 and 3 to 1.0 and leaves the rest at 0. Empty pieces are skipped, and int.Parse throws
        // on text that is not a number.
        foreach (BuffIcon.BUFF_DATA buffs in Buffs[BuffIcons.TYPE_FIXCOLOR].GetBuffs ())
        {
            string[] ids = buffs.SubType.Split(',');
            for (int loopCount = 0; loopCount < ids.Length; loopCount++)
            {
                if (ids[loopCount] != string.Empty)
                {
                    results[int.Parse(ids[loopCount])] = 1.0f;
                }
            }
        }
        return results;
    }

    public BuffIcon.BUFF_DATA[] GetBuffDataBySkillRandomDrop()
    {
        return Buffs[BuffIcons.TYPE_SKILLRANDOMDROP].GetBuffs ();
    }

    public int GetBuffedValue(int iBuffType, int iBaseValue, bool iIsAdd)
    {
        if (IsExistBuff(iBuffType) == true)
        {
            if (iIsAdd == true)
            {
                // Increasing: the percentage scales the whole base, then the flat value is added.
                // Base 200 with 150 per and 10 value gives 300 + 10 = 310.
                iBaseValue = (int)((float)iBaseValue * (float)Instance.GetSumBuffPer(iBuffType) / 100.0f);
                iBaseValue += Instance.GetSumBuffValue(iBuffType);
            }
            else
            {
                int buffPer = Instance.GetSumBuffPer(iBuffType);
                // Decreasing: the percentage is capped at 100 and removes that share, then the
                // flat value is subtracted, with a floor of 0. Base 200 with 30 per and 10 value
                // gives 140 - 10 = 130.
                if (buffPer > 100)
                {
                    buffPer = 100;
                }
                iBaseValue = (int)((float)iBaseValue * (float)(100 - buffPer) / 100.0f);
                iBaseValue -= Instance.GetSumBuffValue(iBuffType);
                if (iBaseValue < 0)
                {
                    iBaseValue = 0;
                }
            }
        }
        return iBaseValue;
    }

    public void PlayUseEffect(int iBuffType)
    {
        Buffs[iBuffType].PlayUseEffect (OnStopUseEffect);
    }

    void OnStopUseEffect()
    {
        ResetSwordAndShieldIcon();
    }

    private int GetSumBuffPer(int iBuffType)
    {
        return Buffs[iBuffType].GetSumBuffPer();
    }

    private int GetSumBuffValue(int iBuffType)
    {
        return Buffs[iBuffType].GetSumBuffValue();
    }

    private void ResetSwordAndShieldIcon()
    {
        // Starts at -1 so the first placed icon lands at x = 0.
        int iconCount = -1;
        for (int loopCount = 0; loopCount < Buffs.Length; loopCount++)
        {
            // Icons that have a buff and a kind, and are not regeneration, are placed 64 units
            // apart in array order; with sword and shield active they sit at 0 and 64. Other icons
            // keep their last position.
            if (IsExistBuff(loopCount) == true && Buffs[loopCount].GetBuffType() >= 0 && Buffs[loopCount].GetBuffType() != TYPE_REGENE)
            {    
                iconCount++;
                Buffs[loopCount].transform.localPosition = new Vector3(ICON_OFFSET_X * iconCount, 0, 0);
            }
        }
    }
}
