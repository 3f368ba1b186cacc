/*
 * Fills the static Terms string from JSON through LitJson's mapper.
 */
using LitJson;

public class TermsData
{
    public static string Terms;

    public static void Initialize(string json)
    {
        JsonMapper.ToObject<TermsData>(json);
    }
}
