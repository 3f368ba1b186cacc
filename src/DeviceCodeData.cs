using LitJson;

/// <summary>
/// 引き継ぎ用コード情報.
/// </summary>
public class DeviceCodeData
{
    /// <summary>
    /// 引き継ぎ用コード情報.
    /// </summary>
    public static TransferCodeResponseData TransferCodeResponse;

    /// <summary>
    /// 引き継ぎ用コード情報を設定.
    /// </summary>
    /// <param name = "json">json文字列.</param>
    public static void Initialize(string json)
    {
        // The object returned by the mapper is not kept. The static TransferCodeResponse is what
        // callers read.
        JsonMapper.ToObject<DeviceCodeData>(json);
    }

    /// <summary>
    /// 引き継ぎ用コード情報.
    /// </summary>
    public struct TransferCodeResponseData
    {
        /// <summary>
        /// プライベートユーザID.
        /// </summary>
        public string privateUserId;

        /// <summary>
        /// 引き継ぎ用コード.
        /// </summary>
        public string transferCode;

        /// <summary>
        /// 有効期限.
        /// </summary>
        public long expirationDate;
    }
}
