/*
 * Holds privacy text that Initialize maps from JSON into Privacy.
 */
using LitJson;

public class PrivacyPolicyData
{
    public static string Privacy;

    public static void Initialize(string json)
    {
        PrivacyPolicyData privacypolicyData = JsonMapper.ToObject<PrivacyPolicyData>(json);
    }
}
