/*
 * One row of a ranking reward list, showing up to Items.Length reward icons and a label with a
 * rank or a rank range. UpdateItem reads EventRewardData.GroupedRewards[count], while
 * InitializeByEventInfoData takes a reward array and a single rank. Each reward shown adds a
 * pending count that OnInitializedReward releases, so the parent scroll learns when the row is
 * ready.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankingRewardUnit : InfiniteScrollBaseItem
{
    [SerializeField] Text RankingLabel;
    [SerializeField] RewardItemUnit[] Items;

    public override void UpdateItem(InfiniteScroll parent, int count)
    {
        index = count;
        this.OnInitializedDelegate = parent.DecWaitInitializeCount;

        for (int i = 0; i < Items.Length; ++i)
        {
            // Unused slots are hidden, and rewards beyond Items.Length are not shown.
            if (EventRewardData.GroupedRewards[count].Count > i)
            {
                IncWaitInitializeCount();
                Items[i].gameObject.SetActive(true);
                Items[i].Initialize(EventRewardData.GroupedRewards[count][i].messageType, EventRewardData.GroupedRewards[count][i].itemId, EventRewardData.GroupedRewards[count][i].num, OnInitializedReward);
            }
            else
            {
                Items[i].gameObject.SetActive(false);
            }
        }

        // The label uses the first reward of the group, which must not be empty. fromRank 4 and
        // toRank 10 give "4位 ～ 10位"; equal ranks give "4位".
        EventRewardData.Reward lReward = EventRewardData.GroupedRewards[count][0];
        if (lReward.toRank != EventRewardData.GroupedRewards[count][0].fromRank)
        {
            RankingLabel.text = EventRewardData.GroupedRewards[count][0].fromRank + "位 ～ " + EventRewardData.GroupedRewards[count][0].toRank + "位";
        }
        else
        {
            RankingLabel.text = EventRewardData.GroupedRewards[count][0].fromRank + "位";
        }
    }

    void OnInitializedReward(bool success, UnityEngine.Object obj)//読み込み完了後に呼び出されるメソッド
    {
        // Releases a count whether the load succeeded or not.
        DecWaitInitializeCount();
    }

    public void InitializeByEventInfoData(EventInfoData.Reward[] iRewards, int iRank)
    {
        for (int i = 0; i < Items.Length; ++i)
        {
            if(iRewards.Length > i)
            {
                IncWaitInitializeCount();
                Items[i].gameObject.SetActive(true);
                Items[i].Initialize(iRewards[i].messageType, iRewards[i].itemId, iRewards[i].num, OnInitializedReward);
            }
            else
            {
                Items[i].gameObject.SetActive(false);
            }
        }

        RankingLabel.text = iRank + "位";
    }
}
