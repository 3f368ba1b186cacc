/*
 * Keeps per-wave battle tallies and turns them into damage-ranking scores. The tallies are damage
 * dealt to regular and boss enemies, damage received, continues and the turn count. InitializeGame
 * must run first: it sets the list and loads the rate table for the selected dungeon's area. The
 * Add and Set methods write to the entry at WaveManager's current wave index, creating entries as
 * needed. The score methods read an entry by index and weight it with the event rates.
 */
using System.Collections.Generic;

public class WaveDamageData
{
    public class WAVE_DAMAGE_DATA
    {
        public int Turn;
        public long ZakoDamage;
        public long BossDamage;
        public long MyZakoDamage;
        public long MyBossDamage;
        public int ContinueCount;
    }
    /// <summary>
    /// One entry per wave index. When InitializeGame gets a non-null list it keeps that same list
    /// object, so later writes also go into the caller's list.
    /// </summary>
    private List<WAVE_DAMAGE_DATA> Data;
    private EventDataMaster.DAMAGERANKING_EVENT_DATA EventData;

    public WaveDamageData()
    {
    }

    public void InitializeGame(List<WAVE_DAMAGE_DATA> iData)
    {
        if (iData != null)
        {
            Data = iData;
        }
        else
        {
            Data = new List<WAVE_DAMAGE_DATA>();
        }
        EventData = EventDataMaster.GetDamageRankingEventDataByAreaId(MyStatus.status.DungeonManager.GetSelectedDungeonData().areaId);
    }

    public List<WAVE_DAMAGE_DATA> GetAllData()
    {
        return Data;
    }

    public WAVE_DAMAGE_DATA GetData(int iIndex)
    {
        return Data[iIndex];
    }

    public int GetLastIndex()
    {
        return Data.Count - 1;
    }

    public long GetDamageScore(int iIndex)
    {
        // Weighted damage dealt, cast to long; for example, 1000 regular damage at rate 2 plus 300
        // boss damage at rate 5 gives 3500.
        return (long)(GetData(iIndex).ZakoDamage * EventData.DpRateForZako + GetData(iIndex).BossDamage * EventData.DpRateForBoss);
    }

    public long GetMyDamageScore(int iIndex)
    {
        // Damage received counts against the score, so the weighted sum is negated; 100 at rate
        // 0.5 gives -50.
        return -(long)(GetData(iIndex).MyZakoDamage * EventData.DpmRateForZako + GetData(iIndex).MyBossDamage * EventData.DpmRateForBoss);
    }

    /// <summary>
    /// DpTurnPoint holds one comma list per wave, separated by colons. With "100,80,60:200,150",
    /// wave index 1 and Turn 1 give 150. A wave index or turn outside those lists gives 0, and so
    /// does a negative turn.
    /// </summary>
    public long GetTurnBonusScore(int iIndex)
    {
        int iTurn = GetData(iIndex).Turn;
        string[] wavePoints = EventData.DpTurnPoint.Split(new char[]
        {
            ':'
        });
        if (wavePoints.Length > iIndex)
        {
            string[] turnPoints = wavePoints[iIndex].Split(new char[]
            {
                ','
            });
            if (iTurn >= 0 && turnPoints.Length > iTurn)
            {
                return int.Parse(turnPoints[iTurn]);
            }
        }
        return 0L;
    }

    public long GetRebirthScore(int iIndex)
    {
        // Each continue subtracts DpRetryBonus.
        return -(long)(GetData(iIndex).ContinueCount * EventData.DpRetryBonus);
    }

    public long GetClearBonusScore()
    {
        // This depends on WaveManager's current wave, not on the entries here.
        if (WaveManager.Instance.GetIsLastWave())
        {
            return EventData.DpClearBonus;
        }
        return 0L;
    }

    public long GetScore(int iIndex)
    {
        long score = 0L;
        score += GetDamageScore(iIndex);
        score += GetMyDamageScore(iIndex);
        score += GetTurnBonusScore(iIndex);
        score += GetRebirthScore(iIndex);
        // The floor applies per wave, so a heavily negative wave cannot pull down the other waves
        // in GetTotalScore.
        if (score < 0L)
        {
            score = 0L;
        }
        return score;
    }

    public long GetTotalScore()
    {
        long score = 0L;
        for (int i = 0; i < Data.Count; i++)
        {
            score += GetScore(i);
        }
        score += GetClearBonusScore();
        if (score < 0L)
        {
            score = 0L;
        }
        return score;
    }

    public void AddDamage(int iDamage, bool iIsBoss)
    {
        CheckDataLength();
        if (!iIsBoss)
        {
            Data[WaveManager.Instance.CurrentWaveIndex].ZakoDamage += iDamage;
        }
        else
        {
            Data[WaveManager.Instance.CurrentWaveIndex].BossDamage += iDamage;
        }
    }

    public void AddMyDamage(int iDamage, bool iIsBoss)
    {
        CheckDataLength();
        if (!iIsBoss)
        {
            Data[WaveManager.Instance.CurrentWaveIndex].MyZakoDamage += iDamage;
        }
        else
        {
            Data[WaveManager.Instance.CurrentWaveIndex].MyBossDamage += iDamage;
        }
    }

    public void AddContinueCount()
    {
        CheckDataLength();
        Data[WaveManager.Instance.CurrentWaveIndex].ContinueCount++;
    }

    public void SetTurn(int iTurn)
    {
        CheckDataLength();
        Data[WaveManager.Instance.CurrentWaveIndex].Turn = iTurn;
    }

    /// <summary>
    /// Pads the list with empty entries up to the current wave. With Count 1 and wave index 3,
    /// entries 1 to 3 are added, so the indexed write that follows cannot go out of range.
    /// </summary>
    private void CheckDataLength()
    {
        int currentWaveIndex = WaveManager.Instance.CurrentWaveIndex;
        while (Data.Count <= currentWaveIndex)
        {
            WAVE_DAMAGE_DATA wave_DAMAGE_DATA = new WAVE_DAMAGE_DATA();
            Data.Add(wave_DAMAGE_DATA);
        }
    }
}
