using LitJson;

/// <summary>
/// イベントポイントデータ.
/// </summary>
public class EventPointData
{
    /// <summary>
    /// イベントポイント.
    /// </summary>
    public static EventPointResponseData EventPointResponse;

    /// <summary>
    /// イベントポイントを設定.
    /// </summary>
    /// <param name="json">json文字列.</param>
    public static void Initialize(string json)
    {
        // The object returned by the mapper is not kept. The static EventPointResponse is what
        // callers read.
        JsonMapper.ToObject<EventPointData>(json);
    }

    /// <summary>
    /// イベントポイント.
    /// </summary>
    public struct EventPointResponseData
    {
        /// <summary>
        /// イベントID.
        /// </summary>
        public string eventId;

        /// <summary>
        /// イベントポイント.
        /// </summary>
        public int eventPoint;
    }
}
