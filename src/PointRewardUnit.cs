/*
 * Fills one scroll row with up to Items.Length point rewards for the current event area. Each slot
 * maps to a flat reward index. A reward is marked checked when the current event point already
 * meets its threshold. StartGetAnimation later asks the filled slots to play their get effect.
 */
using UnityEngine;

public class PointRewardUnit : InfiniteScrollBaseItem
{
	[SerializeField] PointRewardItemUnit[] Items;
	[SerializeField] Animator[] Lights;
	[SerializeField] Animator[] Gets;

	public override void UpdateItem(InfiniteScroll parent, int count)
	{
		index = count;

		OnInitializedDelegate = parent.DecWaitInitializeCount;

		PointRewardMaster.POINT_REWARD rewards = PointRewardMaster.GetPointRewardByAreaId(DungeonManager.Instance.EventAreaId);
		DungeonData.AREA_DATA data = DungeonData.GetAreaDataByAreaId(DungeonManager.Instance.EventAreaId);
		// When the area data is missing, nothing in the row is set up and no pending loads are
		// added.
		if(data != null)
		{
			// The current point is read by area or parent area id. It decides which rewards are
			// already checked, while the item units compare against the simulated afterPoint.
			long eventPoint = SGUtils.GetEventPointByAreaId(data.GetAreaOrParentAreaId());

			for(int i = 0; i < Items.Length; ++i)
			{
				// Rows hold Items.Length rewards each; for example, with 3 per row, row 2 covers
				// rewards 6, 7 and 8. Slots past the end of the reward data are hidden.
				int index = count * Items.Length + i;
				if(rewards.pointRewardData.Length > index)
				{
					IncWaitInitializeCount(1);
					Items[i].gameObject.SetActive(true);

					bool isChecked = eventPoint >= rewards.pointRewardData[index].eventPoint;

					Lights[i].gameObject.SetActive(true);
					Gets[i].gameObject.SetActive(false);

					Items[i].Initialize(rewards.pointRewardData[index].itemType, rewards.pointRewardData[index].itemId, rewards.pointRewardData[index].itemCount, rewards.pointRewardData[index].eventPoint, isChecked, OnInitializedReward, iLightAnimator:Lights[i], iGetAnimator: Gets[i]);
				}
				else
				{
					Items[i].gameObject.SetActive(false);
					Lights[i].gameObject.SetActive(false);
					Gets[i].gameObject.SetActive(false);
				}
			}
		}
	}

	public void StartGetAnimation()
	{
		PointRewardMaster.POINT_REWARD rewards = PointRewardMaster.GetPointRewardByAreaId(DungeonManager.Instance.EventAreaId);

		for(int i = 0; i < Items.Length; ++i)
		{
			// this.index is the row number set in UpdateItem, written out because a local named
			// index shadows it.
			int index = this.index * Items.Length + i;
			if(rewards.pointRewardData.Length > index)
			{
				Items[i].StartGetAnimation();
			}
		}
	}

	void OnInitializedReward(bool success, UnityEngine.Object obj)
	{
		DecWaitInitializeCount(1);
	}
}
