/*
 * Maps event reward JSON onto EventRewardResponse, then groups its rewards into GroupedRewards.
 * There is one inner list per distinct fromRank + toRank sum, ordered by ascending sum.
 * GroupedRewards is cleared and rebuilt only when the rewards array is non-empty, so an empty
 * array leaves earlier groups in place.
 */
using System.Collections.Generic;
using LitJson;

/// <summary>
/// イベント報酬データ.
/// </summary>
public class EventRewardData
{
    /// <summary>
    /// イベント報酬.
    /// </summary>
    public static EventRewardResponseData EventRewardResponse;

    /// <summary>
    /// rank:List(reward).
    /// </summary>
    public static List<List<Reward>> GroupedRewards = new List<List<Reward>>();

    /// <summary>
    /// イベント情報を設定.
    /// </summary>
    /// <param name="json">json文字列.</param>
    public static void Initialize(string json)
    {
        JsonMapper.ToObject<EventRewardData>(json);

        // 最終順位番号
        int iMax = 0;

        // ランキング報酬リストを作る
        if (EventRewardResponse.rewards.Length > 0)
        {
            // 汎用リストに格納
            List<Reward> rewardList = new List<Reward>();
            for (int i = 0; i < EventRewardResponse.rewards.Length; i++)
            {
                rewardList.Add(EventRewardResponse.rewards[i]);
            }

            // 順位別にグルーピングする(ディクショナリに格納)
            Dictionary<int, List<Reward>> tempDic = new Dictionary<int, List<Reward>>();
            for (int i = 0; i < rewardList.Count; i++)
            {
                Reward r = rewardList[i];

                // The group key is the sum of both rank bounds: range 1–1 gives 2, 2–3 gives 5 and
                // 4–10 gives 14. Rewards with the same range land in the same group.
                // Non-overlapping ascending ranges keep rank order, and iMax tracks the largest
                // sum.
                int sum = r.toRank + rewardList[i].fromRank;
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
                    // For each new sum, all rewards are scanned again to collect its members in
                    // JSON order. The ContainsKey check ensures each group is built only once.
                    for (int j = 0; j < rewardList.Count; j++)
                    {
                        if (sum == (rewardList[j].toRank + rewardList[j].fromRank))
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
            GroupedRewards.Clear();
            // Sums are copied in ascending order from 1 to iMax, skipping values with no group.
            // Sums {5, 2} give the sum-2 group first. A sum of 0 or less is never copied.
            for (int i = 1; i <= iMax; i++)
            {
                // 順位の無いキーは飛ばす
                if (tempDic.ContainsKey(i))
                {
                    GroupedRewards.Add(tempDic[i]);
                }
            }
        }
    }

    /// <summary>
    /// イベント報酬.
    /// </summary>
    public struct EventRewardResponseData
    {
        /// <summary>
        /// 現在開催中のイベントID.
        /// </summary>
        public string currentEventId;

        /// <summary>
        /// イベント期間中の特典.
        /// </summary>
        public Reward[] rewards;
    }

    /// <summary>
    /// 報酬情報.
    /// </summary>
    public struct Reward
    {
        /// <summary>
        /// 順位.
        /// </summary>
        public int toRank;

        /// <summary>
        /// 順位FROM.
        /// </summary>
        public int fromRank;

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
}
