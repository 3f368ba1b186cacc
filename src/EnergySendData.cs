using LitJson;

/// <summary>
/// エネルギー送信データ.
/// </summary>
public class EnergySendData
{
    /// <summary>
    /// エネルギー送信データ.
    /// </summary>
    public static EnergySendResponseData EnergySendResponse;

    /// <summary>
    /// エネルギー送信データを設定.
    /// </summary>
    /// <param name="json">json文字列.</param>
    public static void Initialize(string json)
    {
        // The object returned by the mapper is not kept. The static EnergySendResponse is what
        // callers read.
        JsonMapper.ToObject<EnergySendData>(json);
    }

    /// <summary>
    /// エネルギー送信データを初期状態へ.
    /// </summary>
    public static void ClearData()
    {
        // Uses an empty array instead of null so callers can loop over sentUids right after
        // clearing. A sendableDate of 0 is stored with it.
        EnergySendResponse = new EnergySendResponseData();
        EnergySendResponse.sentUids = new long[0];
        EnergySendResponse.sendableDate = 0;
    }

    /// <summary>
    /// エネルギー送信データ.
    /// </summary>
    public struct EnergySendResponseData
    {
        /// <summary>
        /// エネルギー送信済みユーザUID.
        /// </summary>
        public long[] sentUids;

        /// <summary>
        /// エネルギー送信可能日時.
        /// </summary>
        public long sendableDate;
    }
}
