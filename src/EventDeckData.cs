using LitJson;

/// <summary>
/// イベント記録に持っていくデッキデータ.
/// </summary>
public class EventDeckData
{
    /// <summary>
    /// イベント記録に持っていくデッキデータ.
    /// </summary>
    public static EventDeckResponseData DeckResponse;

    /// <summary>
    /// イベント記録に持っていくデッキデータを設定.
    /// </summary>
    /// <param name = "json">json文字列.</param>
    public static void Initialize(string json)
    {
        // The object returned by the mapper is not kept. The static DeckResponse is what callers
        // read.
        JsonMapper.ToObject<EventDeckData>(json);
    }

    /// <summary>
    /// しゃもべ情報.
    /// </summary>
    public class ShimobeData
    {
        /// <summary>
        /// ID.
        /// </summary>
        public int id;

        /// <summary>
        /// 経験値.
        /// </summary>
        public int exp;

        /// <summary>
        /// プラス.
        /// </summary>
        public int plus;

        /// <summary>
        /// ダッピ.
        /// </summary>
        public int dappi;

        /// <summary>
        /// 素材.
        /// </summary>
        public int[] tasu;
    }

    /// <summary>
    /// イベント記録に持っていくデッキデータ.
    /// </summary>
    public struct EventDeckResponseData
    {
        /// <summary>
        /// デッキ.
        /// </summary>
        public ShimobeData[] deck;
    }
}
