/*
 * Builds the ranking reward screen: one scroll row per reward group, an optional day balloon, the
 * current area's banner and the event's time left. Show stores the day before BaseShow.
 * PreInitialize takes two waits: the scroll's callback releases one, and the banner callback
 * releases the other, or it is released at once when no ranking area exists.
 */
using UnityEngine;
using System;

public class RankingRewardScene : BaseScene
{
	public static RankingRewardScene Instance;
	[SerializeField]
	private InfiniteScroll infiniteScroll;

	[SerializeField]
	private ItemControllerLimited itemController;

	[SerializeField]
	private TextureLoader AttachArea;

	[SerializeField]
	private GameObject DayBalloon;

	[SerializeField]
	private GameObject DayTotalBalloon;

	[SerializeField]
	private UnityEngine.UI.Text DayBalloonText;

	[SerializeField]
	private UnityEngine.UI.Text LeftTime;

	private bool IsExistLeftTime;
	private long EndDate;

	private int Day;

	public void Awake()
	{
		RankingRewardScene.Instance = this;
	}

	public static void Show(int iDay = 0, bool iIsDeleteAllScene = false, int iAreaId = 0)
	{
		string sceneName = "RankingRewardScene";
		GameObject duplicatedScene = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/Scene/" + sceneName)) as GameObject;
		RankingRewardScene script = duplicatedScene.GetComponent<RankingRewardScene>();
		script.Day = iDay;

		duplicatedScene.GetComponent<BaseScene>().BaseShow(sceneName, iIsDeleteAllScene);
	}

	public override void PreInitialize()
	{
		IncWaitInitializeCount(1);

		// 閾値設定.
		int cnt = EventRewardData.GroupedRewards.Count;
		// The row count is the number of reward groups in EventRewardData.GroupedRewards.
		itemController.SetMax(cnt);
		infiniteScroll.Initialize(OnInitializedInfiniteScroll);

		DayTotalBalloon.gameObject.SetActive(false);
		// The day balloon appears only for a positive Day, so the default 0 from Show hides it.
		// The total balloon is set hidden, and the day text is written even when its balloon is
		// hidden.
		DayBalloon.gameObject.SetActive(Day > 0);
		DayBalloonText.text = Day.ToString();

		// This wait is released by the banner load callback, or at once when no current ranking
		// area exists.
		IncWaitInitializeCount(1);
		// 現在のエリアを取得
		DungeonData.AREA_DATA areaData = DungeonData.GetCurrentRankingArea();
		if(areaData == null)
		{
			DecWaitInitializeCount(1);
		}
		if(areaData != null)
		{
			string imageUrl = URLs.GetDungeonEventBannerTextureURL(areaData.areaId);
			AttachArea.LoadImage(imageUrl, OnLoadedBanner);
			// イベント開催情報の取得
			DungeonData.DUNGEON_DATA eventData = DungeonData.GetFirstDungeonDataByAreaId(areaData.areaId);
			if (eventData != null)
			{
				// Time left needs both a nonzero start date and GetDay() equal to 0; EndDate is
				// stored only in that case.
				IsExistLeftTime = (eventData.startDate != 0 && APIEventReward.GetDay() == 0);
				if(IsExistLeftTime)
				{
					EndDate = eventData.endDate;
				}
				LeftTime.gameObject.SetActive(IsExistLeftTime);
				RedrawLeftTime();
			}
 		}
	}

	private void OnInitializedInfiniteScroll()
	{
		DecWaitInitializeCount(1);
	}

	/// <summary>
	/// Releases the banner wait even when the load fails, since success is not read.
	/// </summary>
	private void OnLoadedBanner(bool success, UnityEngine.Object obj)
	{
		DecWaitInitializeCount(1);
	}

	private void RedrawLeftTime()
	{
		if (IsExistLeftTime == true)
		{
			LeftTime.text = SGUtils.GetLeftTimeString(EndDate, true);
		}
	}

}
