/*
 * Stores the session response that Initialize maps from JSON into the static SessionResponse; the
 * returned instance is discarded.
 */
using LitJson;

public class SessionData
{
    public struct Session
    {
        public string sessionKey;
        public int uid;
        public string userId;
        public long expirationDate;
    };

    public static Session SessionResponse;

    public static void Initialize(string json)
    {
        SessionData sessiondata = JsonMapper.ToObject<SessionData>(json);
    }
    
}
