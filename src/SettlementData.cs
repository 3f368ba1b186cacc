/*
 * Holds settlement text that Initialize maps from JSON into settlement.
 */
using LitJson;

public class SettlementData
{
    public static string settlement;

    public static void Initialize(string json)
    {
        SettlementData settlementdata = JsonMapper.ToObject<SettlementData>(json);
    }
}
