/*
 * Header panel for a damage-ranking event: Initialize clears the attach area, loads the area's
 * banner texture into it and reports readiness through the caller's callback once the load
 * returns, while Redraw writes the current day and score from EventStatusData.
 */
using UnityEngine;
using UnityEngine.UI;

public class DamageRankingEventUnit : MonoBehaviour
{
	public delegate	void	OnInitialized();

	public	GameObject		DamageRankingEventUnitAttachArea;

	public	Text 		TodayText;
	
	public	Text			TotalRankingInfo;

	private	OnInitialized				OnInitializedDelegate;
	private	int							InitializeWaitCount;

	// ガチャボタンの更新用にダンジョンデータを保存しておく
	private	DungeonData.AREA_DATA				MyAreaData;


	private	void	Awake()
	{
	}

	public	void	Initialize(int iAreaId, OnInitialized	iOnInitialized)
	{
		SGUtils.DestroyChildren(DamageRankingEventUnitAttachArea);
		
		string	URL = URLs.GetDungeonEventBannerTextureURL(iAreaId);

		SGTextureLoader.LoadImage(DamageRankingEventUnitAttachArea, URL, OnLoadedBanner, false);

		MyAreaData = DungeonData.GetAreaDataByAreaId(iAreaId);

		// Initialize感覚を補正
		OnInitializedDelegate = iOnInitialized;
		// 無限スクロールだけかと思ったら基礎画像も来ていたので
		InitializeWaitCount = 1;
		
		EventDataMaster.DAMAGERANKING_EVENT_DATA	EventData = EventDataMaster.GetDamageRankingEventDataByAreaId(iAreaId);
		if(EventData == null)
		{
			// Without event data the text is left as it was, though the banner still loads and
			// fires the callback.
			return;
		}

		Redraw();
	}

	// 天に更新通知を入れる
	public	void	Redraw()
	{
		TodayText.text = EventStatusData.EventStatusResponse.currentDay
			+ SystemSettings.Words.Descriptions.TODAYDAMAGERANKING_INFO
			+ EventStatusData.EventStatusResponse.currentRankInfo.score
			+ "DP";
	}

	private	void	OnLoadedBanner(bool success, UnityEngine.Object obj)
	{
		DecWaitInitializeCount();
	}

	private	void	DecWaitInitializeCount()
	{
		InitializeWaitCount--;
		if(InitializeWaitCount <= 0
		&& OnInitializedDelegate != null)
		{
			OnInitializedDelegate();
		}
	}

	public	void	SetActive(bool iIsActive)
	{
		gameObject.SetActive(iIsActive);
	}

	public void	OnPressEventGachaButton()
	{
		// A gacha group id of 0 means the area has no gacha, so the button does nothing;
		// MyAreaData is set only by Initialize.
		if(MyAreaData.gachaGroupId != 0)
		{
			GachaScene.Show(GachaScene.GachaType.shimobe,false);
		}
	}
}
