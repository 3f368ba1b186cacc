/*
 * Holds the limited-time login bonus response parsed from JSON into LimitedBonusResponse: the
 * bonus list with its pointer and received flag, plus a nextDay value.
 */
using UnityEngine;

public class LimitedBonusData {

    public static LimitedBonusResponseData LimitedBonusResponse;

    public static void Initialize(string json)
    {
        LitJson.JsonMapper.ToObject<LimitedBonusData>(json);
    }

    public struct LimitedBonusResponseData
    {
        public LimitedLoginBonusData limitedBonus;
        public long nextDay;
    }

    public struct LimitedLoginBonusData
    {
        public int pointer;
        public bool received;
        public long limitedBonusId;
        public BonusData[] limitedBonusList;
    }

    public struct BonusData
    {
        public int dayId;
        public int  messageType;
        public int  num;
        public int  itemId;
    }
}
