using LitJson;

/// <summary>
/// イベント情報データ.
/// </summary>
public class EventInfoData
{
    /// <summary>
    /// イベント情報.
    /// </summary>
    public static EventInfoResponseData EventInfoResponse;

    /// <summary>
    /// イベント情報を設定.
    /// </summary>
    /// <param name = "json">json文字列.</param>
    public static void Initialize(string json)
    {
        // The object returned by the mapper is not kept. The static EventInfoResponse is what
        // callers read.
        JsonMapper.ToObject<EventInfoData>(json);
    }

    /// <summary>
    /// イベント情報.
    /// </summary>
    public struct EventInfoResponseData
    {
        /// <summary>
        /// 前回開催したイベントのID.
        /// </summary>
        public string previousEventId;

        /// <summary>
        /// 前回開催したイベントの順位.
        /// </summary>
        public int previousRank;

        /// <summary>
        /// 前回開催したイベントの特典.
        /// </summary>
        public Reward[] previousRewards;

        /// <summary>
        /// 前回イベントの開始日時.
        /// </summary>
        public long previousStartTime;

        /// <summary>
        /// 前回イベントの終了日時.
        /// </summary>
        public long previousEndTime;
    }

    /// <summary>
    /// イベント期間中の特典.
    /// </summary>
    public struct Reward
    {
        /// <summary>
        /// 順位.
        /// </summary>
        public int fromRank;

        /// <summary>
        /// 順位To.
        /// </summary>
        public int toRank;

        /// <summary>
        /// 特典メッセージタイプ.
        /// </summary>
        public int messageType;

        /// <summary>
        /// アイテムID.
        /// </summary>
        public int itemId;

        /// <summary>
        /// 数量.
        /// </summary>
        public int num;
    }
}
