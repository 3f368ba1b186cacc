/*
 * Fills the static DeckResponse from JSON through LitJson's mapper; the mapped instance itself is
 * discarded.
 */
using LitJson;
using NetLog;

public class UserDeckData
{
    public struct DeckData
    {
        public EventDeckData.ShimobeData[] deck;
    }

    public static DeckData DeckResponse;

    public static void Initialize(string iJson)
    {
        JsonMapper.ToObject<UserDeckData>(iJson);
    }
}
