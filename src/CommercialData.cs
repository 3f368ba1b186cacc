/*
 * Holds the static commercial string; Initialize passes the JSON to LitJson's mapper for this
 * type.
 */
using UnityEngine;
using LitJson;

public class CommercialData
{
    public static string commercial;
    public static void Initialize(string json)
    {
        JsonMapper.ToObject<CommercialData>(json);
    }
}
