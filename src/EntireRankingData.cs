using System.Collections.Generic;
using LitJson;

/// <summary>
/// 総合ランキングデータ.
/// </summary>
public class EntireRankingData
{
    /// <summary>
    /// 総合ランキング.
    /// </summary>
    public static Ranking RankingResponse;

    /// <summary>
    /// 週間ランキング.
    /// </summary>
    public static Ranking WeeklyRankingResponse;

    /// <summary>
    /// スターランキング.
    /// </summary>
    public static Ranking StarRankingResponse;

    /// <summary>
    /// rank:List(reward).
    /// </summary>
    public static List<List<Reward>> RewardList = new List<List<Reward>>();

    /// <summary>
    /// 順位辞書.
    /// </summary>
    public static Dictionary<int, Content> rankingDic = new Dictionary<int, Content>();

    /// <summary>
    /// 週間順位辞書.
    /// </summary>
    public static Dictionary<int, Content> weeklyRankingDic = new Dictionary<int, Content>();

    /// <summary>
    /// スター順位辞書.
    /// </summary>
    public static Dictionary<int, Content> starRankingDic = new Dictionary<int, Content>();

    /// <summary>
    /// ランキング情報を設定.
    /// </summary>
    /// <param name="json">json文字列.</param>
    public static void Initialize(string json)
    {
        // Only the weekly ranking rewards are grouped. The total and star rankings keep their raw
        // rewards arrays.
        JsonMapper.ToObject<EntireRankingData>(json);

        // 最終順位番号
        int iMax = 0;

        // ランキング報酬リストを作る
        if (WeeklyRankingResponse.rewards.Length > 0)
        {
            // 汎用リストに格納
            List<Reward> rewardList = new List<Reward>();
            for (int i = 0; i < WeeklyRankingResponse.rewards.Length; i++)
            {
                rewardList.Add(WeeklyRankingResponse.rewards[i]);
            }

            // 順位別にグルーピングする(ディクショナリに格納)
            Dictionary<int, List<Reward>> tempDic = new Dictionary<int, List<Reward>>();
            for (int i = 0; i < rewardList.Count; i++)
            {
                Reward r = rewardList[i];

                // The group key is upperRank + lowRank. For example, ranks 1–1 give 2, 2–2 give 4
                // and 3–10 give 13. Different ranges with the same sum, such as 1–3 and 2–2, share
                // one group.
                int sum = r.upperRank + rewardList[i].lowRank;
                if (sum > iMax)
                {
                    // 最終順位記録
                    iMax = sum;
                }

                // 順位が未登録の場合、追加
                if (!tempDic.ContainsKey(sum))
                {
                    // 該当順位の報酬リスト作る
                    List<Reward> l = new List<Reward>();
                    for (int j = 0; j < rewardList.Count; j++)
                    {
                        if (sum == (rewardList[j].upperRank + rewardList[j].lowRank))
                        {
                            l.Add(rewardList[j]);
                        }
                    }

                    // 報酬リストを追加
                    if (l.Count > 0)
                    {
                        tempDic.Add(sum, l);
                    }
                }
            }

            // グルーピングしたデータを格納
            RewardList.Clear();
            // Walking keys from 1 to iMax sorts the groups by ascending key. Keys 0 and below, and
            // any gaps, produce no entry.
            for (int i = 1; i <= iMax; i++)
            {
                // 順位の無いキーは飛ばす
                if (tempDic.ContainsKey(i))
                {
                    RewardList.Add(tempDic[i]);
                }
            }
        }
    }

    /// <summary>
    /// 報酬.
    /// </summary>
    public struct Reward
    {
        /// <summary>
        /// 上位ランク.
        /// </summary>
        public int upperRank;

        /// <summary>
        /// 下位ランク.
        /// </summary>
        public int lowRank;

        /// <summary>
        /// メッセージタイプ.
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

    /// <summary>
    /// ランキング情報.
    /// </summary>
    public struct Ranking
    {
        /// <summary>
        /// ランキング.
        /// </summary>
        public Rankers rankers;

        /// <summary>
        /// 期間開始.
        /// </summary>
        public long startDate;

        /// <summary>
        /// 期間終了.
        /// </summary>
        public long endDate;

        /// <summary>
        /// 自分情報.
        /// </summary>
        public Content selfInfo;

        /// <summary>
        /// 報酬情報.
        /// </summary>
        public Reward[] rewards;
    }

    /// <summary>
    /// ランキング一覧.
    /// </summary>
    public struct Rankers
    {
        /// <summary>
        /// コンテンツ.
        /// </summary>
        public Content[] content;

        /// <summary>
        /// 総数.
        /// </summary>
        public int totalElements;

        /// <summary>
        /// 最終フラグ.
        /// </summary>
        public bool last;

        /// <summary>
        /// 先頭フラグ.
        /// </summary>
        public bool first;

        /// <summary>
        /// アイテム数.
        /// </summary>
        public int numberOfElements;
    }

    /// <summary>
    /// ランキング情報内容.
    /// </summary>
    public struct Content
    {
        /// <summary>
        /// ユーザUID.
        /// </summary>
        public int uid;

        /// <summary>
        /// ユーザ名.
        /// </summary>
        public string userName;

        /// <summary>
        /// ランキング.
        /// </summary>
        public int rank;

        /// <summary>
        /// スコア.
        /// </summary>
        public int score;

        /// <summary>
        /// スター.
        /// </summary>
        public int star;

        /// <summary>
        /// しゃもべサムネイル.
        /// </summary>
        public string thumbnail;

        /// <summary>
        /// ★Lv.
        /// </summary>
        public int exp;

        /// <summary>
        /// ☆Lv.
        /// </summary>
        public int plus;
    }
}
