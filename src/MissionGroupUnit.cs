/*
 * Shows one mission group row in the mission scene's infinite scroll and handles viewing and
 * buying the group. UpdateItem takes the group at index count of the scene's current groups, fills
 * the texts and reward icon, and picks a background by the group's loop interval. Redraw splits on
 * whether the group is playable: an unbought paid group shows the buy button and price, and a
 * playable one shows the progress gauge and clear mark. Buying consumes the price, marks the
 * user's group record playable, saves mission data, then re-judges missions and redraws. The
 * Disabler stays up until each save in that chain calls back.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

public class MissionGroupUnit : InfiniteScrollBaseItem
{
    [SerializeField]
    private Text titleText = null;
    [SerializeField]
    private Text descriptionText = null;
    [SerializeField]
    private Text timeText = null;
    [SerializeField]
    private Text countText = null;
	[SerializeField]
	private Text mpText  = null;
	[SerializeField]
	private TextureLoader itemIcon = null;
	[SerializeField]
	private ImageSwitcher baseImageSwitcher = null;
	[SerializeField]
	private SGButtonEx detailButtonDouble = null;
	[SerializeField]
	private SGButtonEx detailButtonSingle = null;
	[SerializeField]
	private SGButtonEx buyButton = null;
	[SerializeField]
    private Text priceText = null;
	[SerializeField]
	private TextureLoader priceIcon  = null;
	[SerializeField]
	private NumberGauge completeGauge  = null;
	[SerializeField]
	private Badge badge = null;
	[SerializeField]
	private Image Rare  = null;
	[SerializeField]
	private GameObject newIcon  = null;
	[SerializeField]
	private GameObject checkMark  = null;
	
	private MissionMaster.MissionGroup MyMissionData;
	
	private ShimobeData.AddShimobeResult addShimoberesult;

	/// <summary>
	/// Set when startDate is positive; Update then refreshes the countdown to endDate every frame.
	/// </summary>
	private bool IsExistLeftTime;
	
	public override void UpdateItem( InfiniteScroll parent , int count )
	{
		index = count;

		OnInitializedDelegate = parent.DecWaitInitializeCount;

		MyMissionData = MissionScene.Instance.GetCurrentMissionGroups()[count];

		OnInitializedDelegate = parent.DecWaitInitializeCount;

		titleText.text = MyMissionData.groupName;
		descriptionText.text = MyMissionData.description;
		countText.text = MyMissionData.reward.value.ToString();
		mpText.text = "ミッションランクPoint:" + MyMissionData.missionRankPoint.ToString();
		IsExistLeftTime = MyMissionData.startDate > 0;
		timeText.gameObject.SetActive( IsExistLeftTime );
		if (IsExistLeftTime)
		{
			RedrawLeftTime();
		}
		
		Redraw();

        // Raised before the icon load so that the decrement in OnLoaded has a matching increment.
        IncWaitInitializeCount();

        SGUtils.LoadIcon(itemIcon, MyMissionData.reward.type, MyMissionData.reward.id, OnLoaded);
        SGUtils.SetRaritySprite(MyMissionData.reward.type, MyMissionData.reward.id, Rare);

		SystemSettings.LOOP_MISSION_INTERVALTYPE LoopMissionIntervalType = MissionMaster.GetLoopMissionIntervalType(MyMissionData.groupId);
		// Loop interval types map to base images: none to 0, week to 1 and month to 3; any other
		// value leaves the image as it was.
		switch (LoopMissionIntervalType)
		{
		case SystemSettings.LOOP_MISSION_INTERVALTYPE.none:
			this.baseImageSwitcher.ChangeImage(0);
			break;
		case SystemSettings.LOOP_MISSION_INTERVALTYPE.week: 
			this.baseImageSwitcher.ChangeImage(1);
			break;
		case SystemSettings.LOOP_MISSION_INTERVALTYPE.month: 
			this.baseImageSwitcher.ChangeImage(3);
			break;
		}
	}

	void Update()
	{
		if (IsExistLeftTime)
		{
			RedrawLeftTime();
		}
	}

	void RedrawLeftTime()
	{
		if (IsExistLeftTime)
		{
			this.timeText.text = SGUtils.GetLeftTimeString(MyMissionData.endDate, true);
		}
	}
	
	private void Redraw()
	{
		bool bPlayable = false;

		// 購入が未設定の場合。trueにしているが、falseでも良い。
		if( MyMissionData.price == 0 )
		{
			bPlayable = true;
		}
		else
		{
			// free以外は購入が必要
			bPlayable = UserMissionData.Instance.GetIsPlayableByGroupId( MyMissionData.groupId );
		}

		// Example: price 100 with no purchase gives the buy button, price text 100, no gauge and
		// detailButtonDouble; once bought, the gauge and detailButtonSingle take their place.
		if( bPlayable == false )
		{
			// 購入する必要がある場合
			this.buyButton.gameObject.SetActive( true );
			SGUtils.LoadPriceSmallIcon( priceIcon , MyMissionData.priceType , null , MyMissionData.priceItemId );
			priceText.text = MyMissionData.price.ToString();
			this.completeGauge.gameObject.SetActive( false );
			this.detailButtonDouble.gameObject.SetActive( true );
			this.detailButtonSingle.gameObject.SetActive( false );
			this.checkMark.SetActive( false );
		}
		else
		{
			// 購入不要
			// または
			// すでに買っている場合
			this.buyButton.gameObject.SetActive( false );		
			this.completeGauge.gameObject.SetActive( true );
			UserMissionData.GaugeState gaugeState = UserMissionData.Instance.GetGaugeStateByGourpId( MyMissionData.groupId );
			this.completeGauge.Initialize( gaugeState.value , gaugeState.max );	
			this.detailButtonDouble.gameObject.SetActive( false );
			this.detailButtonSingle.gameObject.SetActive( true );
			if( UserMissionData.Instance.GetIsCleardCompAndGotRewardByGroupId( MyMissionData.groupId ) )
			{
				this.checkMark.SetActive( true );
			}
			else
			{
				this.checkMark.SetActive( false );
			}
		}

		// The new mark is set in both branches, so an unbought group can still show as new.
		bool bIsNew = UserMissionData.Instance.GetIsNewSpecialMissionGroup( MyMissionData.groupId );
		this.newIcon.SetActive ( bIsNew );

		RedrawBadge();
	}

	private void OnLoaded( bool success , UnityEngine.Object obj )
	{
        DecWaitInitializeCount();
	}
	
	public void OnPressDetailButton()
	{
		// Opening details first records the group as shown, which feeds the new mark; the mission
		// list and tab badges change only after that save calls back.
		if( MissionManager.Instance.CheckMissionEndDate( MyMissionData.endDate ) )
		{
			Disabler.Instance.Show();
			UserMissionData.Instance.AddShownSpecialMissionGroup( MyMissionData.groupId , OnSaveForNewComplete );
		}
	}
	
	private void OnSaveForNewComplete()
	{
		Disabler.Instance.Hide();
		MissionScene.Instance.ShowMissionsByGroupId( MyMissionData.groupId );
		MissionScene.Instance.RedrawTabBadges();
	}

	public void OnPressBuyButton()
	{
		if( MissionManager.Instance.CheckMissionEndDate( MyMissionData.endDate ) )
		{
			// When the user lacks the price, the purchase confirm dialog opens instead and nothing
			// is consumed.
			bool isEnough = SGUtils.GetIsEnoughPrice( MyMissionData.priceType , MyMissionData.price , MyMissionData.priceItemId , 0 );
			if( isEnough )
			{
				Disabler.Instance.Show();
				MyStatus.status.ConsumeItem( MyMissionData.priceType, MyMissionData.price , true , OnSavedConsumeItem , MyMissionData.priceItemId );
			}
			else
			{
				ItemPurchaseConfirmDialog.Show( MyMissionData.priceType , MyMissionData.priceItemId , MyMissionData.price );
			}
		}
	}
	
	private void OnSavedConsumeItem(bool iSuccess)
	{
		if( iSuccess )
		{
			// 購入データを登録し、Saveを行う。
			UserMissionData.UserMissionGroup UserMission = UserMissionData.Instance.AddUserMissionGroupById( MyMissionData.groupId );
			UserMission.playable = true;
			UserMissionData.Instance.SaveMissionData( OnSavedUserMissionData , "OnSavedConfumeItem(MissionGroupUnit)" );
		}
		else
		{
			Disabler.Instance.Hide();
		}
		
		// Tab badges are redrawn whether or not consumption succeeded, and before the mission-data
		// save completes.
		MissionScene.Instance.RedrawTabBadges();
	}
	
	private void OnSavedUserMissionData()
	{
		Disabler.Instance.Hide();
		// MissionManager's Judge runs first, then Redraw rebuilds the row from the saved purchase.
		MissionManager.Instance.Judge();
		
		// 保存に成功した場合redrawを行うコールバック
		Redraw();
	}

	private void RedrawBadge()
	{
		int redrawCount = 0;
		
		//購入済みのものしかクリアにできない。
		UserMissionData.UserMissionGroup UserMission = UserMissionData.Instance.AddUserMissionGroupById( MyMissionData.groupId );
		// Unbought groups show a zero badge. Otherwise the count adds unclaimed cleared missions,
		// after the random-loop filtering, to the group's own unclaimed reward: two such missions
		// plus an unclaimed group reward show 3.
		if( UserMission.playable )
		{
			List<MissionMaster.Mission> missions = MissionMaster.GetMissionsByGroupId( MyMissionData.groupId );
			List<MissionMaster.MissionGroup> missionGroups = new List<MissionMaster.MissionGroup>(){ MyMissionData };

			missions = MissionMaster.GetFilteringMissionsForListWithRandomLoopMission( missions );

			redrawCount = UserMissionData.Instance.GetClearAndNotGotRewardCountByMissions( missions );
			redrawCount += UserMissionData.Instance.GetClearAndNotGotRewardCountByMissionGroupss( missionGroups );
		}

		badge.ShowBadge(redrawCount);
	}
	public void OnPressItemIcon()
	{
		ItemInfoUnit.ShowItemInfo(this.MyMissionData.reward.type, this.MyMissionData.reward.id);
	}
}
