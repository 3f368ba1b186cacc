/*
 * Describes the beginner login bonus response: per-day rewards with a pointer and a received flag,
 * plus nextDay, held in the static BeginnerBonusResponse; Initialize passes the JSON to LitJson's
 * mapper for this type.
 */
using LitJson;

public class BeginnerBonusData
{
    public struct BonusData
    {
        public int dayId;
        public int messageType;
        public int num;
        public int itemId;
    }

    public struct BeginnerLoginBonusData
    {
        public int pointer;
        public bool received;
        public BonusData[] beginnerBonusList;
    }

    public struct BeginnerBonusResponseData
    {
        public BeginnerLoginBonusData beginnerBonus;
        public long nextDay;
    }

    public static BeginnerBonusResponseData BeginnerBonusResponse;

    public static void Initialize(string json)
    {
        JsonMapper.ToObject<BeginnerBonusData>(json);
    }
}
