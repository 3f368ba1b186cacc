/*
 * Fills one row of an infinite scroll with an area's planet image, habitat type icons or event
 * text, clear gauge, new badge and remaining-time label. UpdateItem maps the scroll index to an
 * area in reverse list order. When the last normal dungeon is reached, it inserts a "coming soon"
 * row at index 0. Each image load is preceded by IncWaitInitializeCount and ends with
 * DecWaitInitializeCount in OnLoadedPlanetImage. A found deadline is kept in EndDate, and Update
 * redraws the countdown every frame.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class AreaUnit : InfiniteScrollBaseItem
{
	// Parametor exposed to Unity.
	[SerializeField]
	private TextureLoader AttachBase;
	[SerializeField]
	private UnityEngine.UI.Text Description;
	[SerializeField]
	private GameObject NewIcon;
	[SerializeField]
	private UnityEngine.UI.Text LeftTime;
	
	[SerializeField]
	private GameObject MainTypes;
	[SerializeField]
	private ImageSwitcher[] MainTypeImages;

	[SerializeField]
	private NumberGauge CompleteGauge;
	
	[SerializeField]
	private SGButton BaseButton;

	[SerializeField]
	private SGButton OooShimobesButton;

	private DungeonData.AREA_DATA MyAreaData;

	private bool IsExistLeftTime = false;

	private long EndDate;

	private bool IsComingSoon = false;

	public override void UpdateItem(InfiniteScroll parent, int count)
	{
		index = count;
		OnInitializedDelegate = parent.DecWaitInitializeCount;

		bool isArriveLastDungeon = DungeonMenuAreaSelectorScene.Instance.GetIsArriveNormalLastDungeon();
		
		// Only the first row becomes the coming-soon row, and only once the last normal dungeon
		// has been reached.
		IsComingSoon = isArriveLastDungeon && count == 0;
		
		if (isArriveLastDungeon)
		{
			// Shifts the index back by one so real areas start at row 1 when the coming-soon row
			// occupies row 0.
			count--;
		}

		List<DungeonData.AREA_DATA> areaDatas = DungeonMenuAreaSelectorScene.Instance.GetAreaDatas();
		// Rows run from the newest area to the oldest. With 5 areas and no coming-soon row, row 0
		// gives index 4. With a coming-soon row, row 0 gives -1 and index 5, which is used only as
		// areaIndex-1, and row 1 gives index 4.
		int areaIndex = areaDatas.Count - count - 1;

		if (IsComingSoon)
		{
			IncWaitInitializeCount(1);
			// The texture key is built from the last area's id plus one; for example, a last
			// areaId of 7 gives "comingsoon8".
			string url = URLs.GetDungeonPlanetTextureURL("comingsoon" + (areaDatas[areaIndex-1].areaId + 1));
			AttachBase.LoadImage(url, OnLoadedPlanetImage);
			
			Description.text = string.Empty;
			NewIcon.gameObject.SetActive(false);
			LeftTime.gameObject.SetActive(false);
			MainTypes.SetActive(false);
			CompleteGauge.gameObject.SetActive(false);
			
			// Disabling the button keeps this placeholder row from calling OnClickArea with a
			// stale MyAreaData.
			BaseButton.enabled = false;
			OooShimobesButton.gameObject.SetActive(false);
			return;
		}
		
		MyAreaData = areaDatas[areaIndex];
		BaseButton.enabled = true;

		int floor = 0;
		List<DungeonData.DUNGEON_DATA> dungeons = DungeonData.GetDungeonDatasByAreaId(
			MyAreaData.areaId, floor);

		string selectedAreatype = MyStatus.status.DungeonManager.GetSelectedAreaType();

		// Any area type other than these three leaves the type icons, description, gauge and
		// button as the previous row left them.
		switch(selectedAreatype)
		{
			case "normal": // 通常
			{
				MainTypes.SetActive(true);
				Description.text = string.Empty;
				for(int i = 0; i < MainTypeImages.Length; i++)
				{
					// Icons beyond the habitat count are hidden. The image index is shifted by
					// one, so habitat type 0 shows image 1.
					if(MyAreaData.shimobeTypeHabitat.Length > i)
					{
						MainTypeImages[i].gameObject.SetActive(true);
						MainTypeImages[i].ChangeImage(MyAreaData.shimobeTypeHabitat[i] + 1);
					}
					else
					{
						MainTypeImages[i].gameObject.SetActive(false);
					}
				}
				CompleteGauge.gameObject.SetActive(true);
				MyStatus.CLEARED_DATA clearedData = MyStatus.status.GetClearedDataByAreaId(MyAreaData.areaId);
				CompleteGauge.Initialize(clearedData.ClearedCount, clearedData.TotalCount);
				OooShimobesButton.gameObject.SetActive(false);
			}
			break;
			
			case "event": // イベント
			case "special": // 特殊
			{
				MainTypes.SetActive(false);
				Description.text = MyAreaData.eventDescription;
				CompleteGauge.gameObject.SetActive(false);

				if (selectedAreatype == "event")
				{
					List<ShimobeMaster.ShimobeMasterData> oooShimobeDatas = 
						ShimobeMaster.GetExistOooShimobes(MyAreaData.areaId);

					if(oooShimobeDatas.Count > 0)
					{
						OooShimobesButton.gameObject.SetActive(true);
					}
					else
					{
						OooShimobesButton.gameObject.SetActive(false);
					}
				}
				else
				{
					OooShimobesButton.gameObject.SetActive(false);
				}
			}
			break;
		}

		IncWaitInitializeCount(1);
		string url2 = URLs.GetDungeonPlanetTextureURL(MyAreaData.areaId);
		AttachBase.LoadImage(url2, OnLoadedPlanetImage);

		// NEWアイコン
		bool isNew = false;
		// The badge shows if any dungeon in the area is new.
		for (int i = 0; i < dungeons.Count; i++)
		{
			if(DungeonData.GetIsNew(dungeons[i])==true)
			{
				isNew = true;
			}
		}
		NewIcon.SetActive(isNew);

		// 残り時間
		IsExistLeftTime = false;

		// Normal areas never show a remaining time.
		if (selectedAreatype != "normal")
		{

			// The first dungeon with a nonzero startDate supplies the end date, and the later
			// checks are skipped.
			for (int i = 0; i < dungeons.Count; i++)
			{
				if (dungeons[i].startDate != 0)
				{
					IsExistLeftTime = true;
					long startDate = dungeons[i].startDate;
					EndDate = dungeons[i].endDate;
					break;
				}
			}

			if (IsExistLeftTime == false)
			{

				// 緊急クエストのチェック
				long urgentTime = MyStatus.status.GetUrgencyTimeByAreaId(MyAreaData.areaId);

				// urgentTime is in milliseconds and timeLimit is in minutes. For example,
				// 1,000,000,000,000 ms with a limit of 30 gives EndDate 1,000,001,800 seconds.
				if (urgentTime != -1 && MyAreaData.timeLimit > 0)
				{
					IsExistLeftTime = true;
					EndDate = urgentTime / 1000 + MyAreaData.timeLimit * 60;
				}

				// 期間終了クエストのチェック
				long intervalTime = DungeonData.GetIntervalAreaEndDate(MyAreaData);
				// An interval end date is assigned after the urgent one, so it wins when both
				// exist.
				if (intervalTime != -1)
				{
					IsExistLeftTime = true;
					EndDate = intervalTime;
				}
			}
		}

		LeftTime.gameObject.SetActive(IsExistLeftTime);
		if (IsExistLeftTime)
		{
			RedrawLeftTime();
		}
	}

	void Update()
	{
		if (IsExistLeftTime)
		{
			RedrawLeftTime();
		}
	}

    private void OnLoadedBaseImage(bool success, UnityEngine.Object obj)
    {
		DecWaitInitializeCount(1);
	}

    private void OnLoadedPlanetImage(bool success, UnityEngine.Object obj)
    {
		DecWaitInitializeCount(1);
	}


	private void RedrawLeftTime()
	{
		if (IsExistLeftTime)
		{
			// Both values are in seconds. For example, EndDate 1000 at now 400 leaves 600 seconds;
			// zero or less shows the end label.
			long leftTime = EndDate - APIBase.GetEpochMills() / 1000;
			if (leftTime > 0)
			{
				LeftTime.text = "あと" + SGUtils.getMinimumTimeStringBySeconds(leftTime);
			}
			else
			{
				LeftTime.text = "終了";
			}
		}
	}

	public void Hide()
	{
	}

	public void OnClickArea()
	{
		DungeonManager.Instance.SelectAndShowArea(MyAreaData);
	}

	public void OnPressOOOShimobesButton()
	{
		// The list is fetched again at press time, so it reflects current data rather than what
		// was shown when the row was drawn.
		List<ShimobeMaster.ShimobeMasterData> oooShimobeDatas = 
			ShimobeMaster.GetExistOooShimobes(MyAreaData.areaId);

		OooShimobesDialog.Show(oooShimobeDatas, MyAreaData.gachaGroupId);
	}
}
