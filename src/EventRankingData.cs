using System.Collections.Generic;
using LitJson;

/// <summary>
/// イベントランキングデータ.
/// </summary>
public class EventRankingData
{
    /// <summary>
    /// 保存された値.
    /// </summary>
    public static EventRankingResponseData EventRankingResponse;

    /// <summary>
    /// ランキング表示順のIndex.
    /// </summary>
    private static Dictionary<int, RankingData> RankingDic = new Dictionary<int, RankingData>();

    /// <summary>
    /// イベントランキングデータを受け取る.
    /// </summary>
    /// <param name="json">json情報.</param>
    public static void Initialize(string json)
    {
        // This does not clear RankingDic, so old entries stay until ClearRankingDic is called.
        JsonMapper.ToObject<EventRankingData>(json);
    }

    /// <summary>
    /// ランキング辞書情報を削除.
    /// </summary>
    public static void ClearRankingDic()
    {
        RankingDic.Clear();
    }

    /// <summary>
    /// ランキング辞書情報を追加.
    /// </summary>
    /// <param name="iIndex">インデックス.</param>
    /// <param name="iData">ランキングデータ.</param>
    public static void AddRankingDic(int iIndex, RankingData iData)
    {
        // An index that already exists is left unchanged. The first data added for an index wins
        // and later ones are dropped.
        if (!GetIsExistIndex(iIndex))
        {
            RankingDic.Add(iIndex, iData);
        }
    }

    /// <summary>
    /// 指定されたインデックスのランキング情報を取得.
    /// </summary>
    /// <param name="iIndex">インデックス.</param>
    /// <returns>ランキングデータ.</returns>
    public static RankingData GetRankingData(int iIndex)
    {
        if (GetIsExistIndex(iIndex))
        {
            return RankingDic[iIndex];
        }
        // A missing index returns a default struct with uid 0, a null userName and a null tasu
        // array, not null.
        return new RankingData();
    }

    /// <summary>
    /// 指定されたインデックスにデータが入っているかどうか.
    /// </summary>
    /// <param name="iIndex">インデックス.</param>
    /// <returns>入っていたらｔｒｕｅ.</returns>
    public static bool GetIsExistIndex(int iIndex)
    {
        return RankingDic.ContainsKey(iIndex);
    }

    /// <summary>
    /// ランキング情報.
    /// </summary>
    public struct EventRankingResponseData
    {
        /// <summary>
        /// イベントID.
        /// </summary>
        public string eventId;

        /// <summary>
        /// イベント開始時間.
        /// </summary>
        public long startTime;

        /// <summary>
        /// イベント終了時間.
        /// </summary>
        public long endTime;

        /// <summary>
        /// 自分自身のランキング情報.
        /// </summary>
        public RankingData selfInfo;

        /// <summary>
        /// ランキング情報.
        /// </summary>
        public RunkersData rankers;
    }

    /// <summary>
    /// ランキング情報.
    /// </summary>
    public struct RankingData
    {
        /// <summary>
        /// ユーザ固有ID.
        /// </summary>
        public int uid;

        /// <summary>
        /// ユーザ名.
        /// </summary>
        public string userName;

        /// <summary>
        /// ユーザ段位ID.
        /// </summary>
        public int userRank;

        /// <summary>
        /// サムネイル.
        /// </summary>
        public string thumbnail;

        /// <summary>
        /// 経験値.
        /// </summary>
        public int exp;

        /// <summary>
        /// プラス.
        /// </summary>
        public int plus;

        /// <summary>
        /// スター数.
        /// </summary>
        public int star;

        /// <summary>
        /// ランキング.
        /// </summary>
        public int rank;

        /// <summary>
        /// スコア.
        /// </summary>
        public long score;

        /// <summary>
        /// ランキングポイント.
        /// </summary>
        public int rankingPoint;

        /// <summary>
        /// デッキを所持.
        /// </summary>
        public bool hasDeck;

        /// <summary>
        /// タツ情報.
        /// </summary>
        public int[] tasu;
    }

    /// <summary>
    /// ランキング詳細情報.
    /// </summary>
    public struct RunkersData
    {
        /// <summary>
        /// ランキング者情報.
        /// </summary>
        public RankingData[] content;

        /// <summary>
        /// 最後のランキングデータか.
        /// </summary>
        public bool last;

        /// <summary>
        /// 総数.
        /// </summary>
        public int totalElements;

        /// <summary>
        /// 総ページ数.
        /// </summary>
        public int totalPages;

        /// <summary>
        /// サイズ.
        /// </summary>
        public int size;

        /// <summary>
        /// 番号.
        /// </summary>
        public int number;

        /// <summary>
        /// 最初のランキングデータか.
        /// </summary>
        public bool first;

        /// <summary>
        /// 数.
        /// </summary>
        public int numberOfElements;
    }
}
