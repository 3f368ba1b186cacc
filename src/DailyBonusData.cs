/*
 * Describes the daily login bonus sheet: the current sheet and day, the item just received and the
 * sheet's items, stored in the static sheet next to nextReceivableTime. Initialize passes the JSON
 * to LitJson's mapper for this type.
 */
using LitJson;

public class DailyBonusData
{
    public struct BonusData
    {
        public int dayId;
        public int messageType;
        public int itemId;
        public int num;
    }
    public struct DailyBonusResponseData
    {
        public int currentSheetId;
        public int currentDayId;
        public bool advanced;
        public BonusData receivedItem;
        public BonusData[] bonusItems;
    }

    public static DailyBonusResponseData sheet;
    public static long nextReceivableTime;

    public static void Initialize(string json)
    {
        JsonMapper.ToObject<DailyBonusData>(json);
    }
}
