using System.Collections.Generic;
using LitJson;

/// <summary>
/// Event data master.
/// </summary>
public class EventDataMaster
{
    /// <summary>
    /// The exp bonus event data.
    /// </summary>
    public static EXPBONUS_EVENT_DATA[] ExpBonusEventData;

    public static DAMAGERANKING_EVENT_DATA[] DamageRankingEventData;

    /// <summary>
    /// 初期化.
    /// </summary>
    /// <param name="json">json文字列.</param>
    public static void Initialize(string json)
    {
        // The object returned by the mapper is not kept. The static arrays are what callers read.
        JsonMapper.ToObject<EventDataMaster>(json);

        for (int i = 0; i < DamageRankingEventData.Length; i++)
        {
            for (int j = 0; j < DamageRankingEventData[i].EventDayDatas.Count; j++)
            {
                // A paramRate of 0 is changed to 1 so a missing value does not zero out the
                // ranking multiplier. pointRate is not adjusted.
                if (DamageRankingEventData[i].EventDayDatas[j].paramRate == 0)
                {
                    DamageRankingEventData[i].EventDayDatas[j].paramRate = 1f;
                }
            }
        }
    }

    /// <summary>
    /// EXPボーナスイベントDataをIDを指定してゲット.
    /// </summary>
    /// <param name="iAreaId">Area id.</param>
    /// <returns>IDが一致したEXPBONUS_EVENT_DATA情報.</returns>
    public static EXPBONUS_EVENT_DATA GetExpBonusEventDataByAreaId(int iAreaId)
    {
        // Returns the first entry with this area id, or null if none matches.
        for (int i = 0; i < ExpBonusEventData.Length; i++)
        {
            if (ExpBonusEventData[i].AreaId == iAreaId)
            {
                return ExpBonusEventData[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 経験値ボーナス率をもらう.
    /// </summary>
    /// <param name="iAreaId">Area id.</param>
    /// <param name="iShimobeId">Shimobe id.</param>
    /// <returns>経験値ボーナス率.</returns>
    public static float GetExpBonus(int iAreaId, int iShimobeId)
    {
        EXPBONUS_EVENT_DATA data = GetExpBonusEventDataByAreaId(iAreaId);
        if (data != null)
        {
            for (int i = 0; i < data.BonusShimobes.Length; i++)
            {
                if (data.BonusShimobes[i].id == iShimobeId)
                {
                    return data.BonusShimobes[i].bonusRate;
                }
            }
        }
        return 1f;
    }

    /// <summary>
    /// ダメージランキング型イベントをエリアID指定して取得.
    /// </summary>
    /// <param name="iAreaId">エリアID.</param>
    /// <returns>指定したエリアIDのダメージランキングイベント情報.</returns>
    public static DAMAGERANKING_EVENT_DATA GetDamageRankingEventDataByAreaId(int iAreaId)
    {
        for (int i = 0; i < DamageRankingEventData.Length; i++)
        {
            if (DamageRankingEventData[i].AreaId == iAreaId)
            {
                return DamageRankingEventData[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 経験値ボーナスイベント情報.
    /// </summary>
    public class EXPBONUS_EVENT_DATA
    {
        /// <summary>
        /// エリアID.
        /// </summary>
        public int AreaId;

        /// <summary>
        /// Shimobeボーナス情報.
        /// </summary>
        public SHIMOBEBONUS_DATA[] BonusShimobes;

        /// <summary>
        /// ボーナス情報のソート済みかどうか.
        /// </summary>
        public bool Sorted;
    }

    /// <summary>
    /// Shimobeボーナス情報.
    /// </summary>
    public class SHIMOBEBONUS_DATA
    {
        /// <summary>
        /// しゃもべID.
        /// </summary>
        public int id;

        /// <summary>
        /// 経験値ボーナス率.
        /// </summary>
        public float bonusRate;
    }

    /// <summary>
    /// ダメージランキングイベント情報.
    /// </summary>
    public class DAMAGERANKING_EVENT_DATA
    {
        /// <summary>
        /// エリアID.
        /// </summary>
        public int AreaId;

        /// <summary>
        /// 日ごとのデータ.
        /// </summary>
        public List<EVENT_DAY_DATA> EventDayDatas;

        /// <summary>
        /// ザコ報酬ポイント倍率.
        /// </summary>
        public float DpRateForZako;

        /// <summary>
        /// ザコランキング倍率.
        /// </summary>
        public float DpmRateForZako;

        /// <summary>
        /// ボス報酬ポイント倍率.
        /// </summary>
        public float DpRateForBoss;

        /// <summary>
        /// ボスランキング倍率.
        /// </summary>
        public float DpmRateForBoss;

        /// <summary>
        /// 敗退時の報酬ポイント加算値.
        /// </summary>
        public int DpRetryBonus;

        /// <summary>
        /// クリア時の報酬ポイント加算値.
        /// </summary>
        public int DpClearBonus;

        /// <summary>
        /// 戦いのターン毎のご褒美.
        /// </summary>
        public string DpTurnPoint;

        /// <summary>
        /// ソート済みフラグ.
        /// </summary>
        public bool Sorted;
    }

    /// <summary>
    /// 日ごとのデータ.
    /// </summary>
    public class EVENT_DAY_DATA
    {
        /// <summary>
        /// タイプ情報.
        /// </summary>
        public int type;

        /// <summary>
        /// ポイント倍率.
        /// </summary>
        public float pointRate;

        /// <summary>
        /// ランキングポイント倍率.
        /// </summary>
        public float paramRate;
    }
}
