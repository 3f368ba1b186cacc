using UnityEngine;
using LitJson;

public class CopyRightData
{
    public static string CopyRight;
    public static void Initialize(string json)
    {
        JsonMapper.ToObject<CopyRightData>(json);
    }
}
