/*
 * Builds the point reward screen for the current ranking area: a scroll of reward rows, the area
 * banner, the event points that can be earned and, when an event is running, the time left. Show
 * records the area id on DungeonManager before BaseShow. PreInitialize holds two waits until the
 * scroll and the banner both report back through their callbacks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PointRewardScene : BaseScene
{
	public static PointRewardScene Instance;
	[SerializeField]
	private InfiniteScroll infiniteScroll;

	[SerializeField]
	private ItemControllerLimited itemController;

	[SerializeField]
	private TextureLoader AttachArea;

	[SerializeField]
	private Text EpText;

	[SerializeField]
	private Text MessageText;

	[SerializeField]
	private Text LeftTime;

	private bool IsExistLeftTime;
	private long EndDate;

	public void Awake()
	{
		PointRewardScene.Instance = this;
	}
		
	public static void Show(int iAreaId, bool iIsDeleteAllScene = false)
	{
		string sceneName = "PointRewardScene";
		GameObject duplicatedScene = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/Scene/" + sceneName)) as GameObject;
		PointRewardScene script = duplicatedScene.GetComponent<PointRewardScene>();
		DungeonManager.Instance.SetEventAreaId(iAreaId);
		duplicatedScene.GetComponent<BaseScene>().BaseShow(sceneName, iIsDeleteAllScene);
	}

	public override void PreInitialize()
	{
		// 現在のエリアを取得
		DungeonData.AREA_DATA areaData = DungeonData.GetCurrentRankingArea();
		if(areaData != null)
		{
			// Two waits are taken here: OnInitializedInfiniteScroll releases one and
			// OnLoadedBanner the other. With no current area, no wait is taken and the rest of
			// this setup is skipped.
			IncWaitInitializeCount(2);

			PointRewardMaster.POINT_REWARD pointReward = PointRewardMaster.GetPointRewardByAreaId(areaData.areaId);
			
			// Each row holds five rewards, rounded up. For example, 12 rewards give 12 / 5 = 2
			// rows, plus one for the remainder of 2, so 3 rows. A missing reward entry gives 0
			// rows.
			int itemMaxCount = pointReward != null ? pointReward.pointRewardData.Length / 5 : 0;
			if(pointReward != null && pointReward.pointRewardData.Length % 5 != 0)
			{
				itemMaxCount++;
			}

			itemController.SetMax(itemMaxCount);
			infiniteScroll.Initialize(OnInitializedInfiniteScroll);

			// バナーの設定.
			string imageUrl = URLs.GetDungeonEventBannerTextureURL(areaData.areaId);
			AttachArea.LoadImage(imageUrl, OnLoadedBanner);

			// 獲得可能Epの取得
			Int64 ep = SGUtils.GetEventPointByAreaId(areaData.areaId);
			// The {EP} placeholder in the description text is replaced with the point value from
			// SGUtils.
			EpText.text = SystemSettings.Words.Descriptions.EPREWARD_DESC_0.Replace("{EP}", ep.ToString());

			// イベント開催情報の取得
			DungeonData.DUNGEON_DATA eventData = DungeonData.GetFirstDungeonDataByAreaId(areaData.areaId);
			if (eventData != null)
			{
				// Time left shows only when the event has a nonzero start date and
				// APIEventReward.GetDay() returns 0. Otherwise LeftTime is hidden and EndDate is
				// not written. With no event data, LeftTime's active state is left as it is.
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

	/// <summary>
	/// Releases one of the waits taken in PreInitialize once the scroll has built its rows.
	/// </summary>
	private void OnInitializedInfiniteScroll()
	{
		DecWaitInitializeCount(1);
	}

	/// <summary>
	/// Releases the banner wait whether or not the load succeeded; neither argument is read.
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
