using LitJson;

/// <summary>
/// 引き継ぎデータ.
/// </summary>
public class DeviceTransferData
{
    /// <summary>
    /// 引き継ぎ情報.
    /// </summary>
    public static TransferResponseData TransferResponse;

    /// <summary>
    /// 引き継ぎデータを設定.
    /// </summary>
    /// <param name = "json">json文字列.</param>
    public static void Initialize(string json)
    {
        // The object returned by the mapper is not kept. The static TransferResponse is what
        // callers read.
        JsonMapper.ToObject<DeviceTransferData>(json);
    }

    /// <summary>
    /// 引き継ぎ情報.
    /// </summary>
    public struct TransferResponseData
    {
        /// <summary>
        /// ユーザID.
        /// </summary>
        public string userId;

        /// <summary>
        /// 端末を判別する識別子.
        /// </summary>
        public string uuid;
    }
}
