/*
 * Shows one mission row in the mission scene's infinite scroll. UpdateItem takes the mission at
 * index count of the scene's current missions, lays out restriction icons for dungeon-clear
 * missions that carry them, fills the texts and starts the reward icon load. Redraw sets the
 * receive button, complete icon, check mark and gauge from the user's progress on this mission.
 * The receive button hands the mission to the scene after its group's end-date check passes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;


public class MissionUnit : InfiniteScrollBaseItem
{
    [SerializeField]
    private Text titleText = null;
    [SerializeField]
    private Text descriptionText = null;
	[SerializeField]
	private Text descriptionLText = null;
    [SerializeField]
    private Text timeText = null;
    [SerializeField]
    private Text countText = null;
	[SerializeField]
	private TextureLoader itemIcon = null;
	[SerializeField]
	private SGButtonEx receiveButton = null;
	[SerializeField]
	private NumberGauge completeGauge = null;
	[SerializeField]
	private GameObject completeIcon  = null;
	[SerializeField]
	private Image Rare  = null;
	
	[SerializeField]
	private GameObject checkMark  = null;

	[SerializeField]
	private GameObject LimitIconsGamObject;

	[SerializeField]
	private LimitIcon[] LimitIcons;

	MissionMaster.Mission MyMissionData;
	
	private ShimobeData.AddShimobeResult addShimoberesult;
	
	public override void UpdateItem( InfiniteScroll parent , int count )
	{
		index = count;

		MyMissionData = MissionScene.Instance.GetCurrentMissions()[count];

		OnInitializedDelegate = parent.DecWaitInitializeCount;

		LimitIconsGamObject.SetActive(false);
		bool hasLimitIcon = false;
		// Only dungeon-clear missions with a nonzero dataId look up dungeon data; a missing entry
		// is logged and the row shows no icons.
		if (MyMissionData.valueType == (int)MissionMaster.MissionValueType.dungeonClear
			&& MyMissionData.dataId != 0)
		{
			MissionMaster.DungeonMissionData dungeonClearData = MissionMaster.GetVariousMissionDataByDataId((MissionMaster.DataType)MyMissionData.dataType, MyMissionData.dataId) as MissionMaster.DungeonMissionData;
			if (dungeonClearData != null)
			{
				// A restriction equal to -1 is unset; nosupporter is a plain flag.
				if ( ( dungeonClearData.shimobeType != -1 || dungeonClearData.shimobeRareLimit != -1)
					|| dungeonClearData.shimobeSumRareLimit != -1 || dungeonClearData.continueLimit != -1 || dungeonClearData.nosupporter )
				{
					LimitIconsGamObject.SetActive(true);
					hasLimitIcon = true;
					int limitIconIndex = 0;
					// Set restrictions fill icons from slot 0 in a fixed order, and each call gets
					// the slot before the index advances. Example: with only shimobeType and
					// continueLimit set, they land in slots 0 and 1 and the rest are hidden.
					// LimitIcons needs as many slots as there are set restrictions, up to five.
					if (dungeonClearData.shimobeType != -1)
					{
						LimitIcons[limitIconIndex].Initialize( LimitIcon.Type.shimobetype,dungeonClearData.shimobeType , limitIconIndex++ );
					}
					if (dungeonClearData.shimobeRareLimit != -1)
					{
						LimitIcons[limitIconIndex].Initialize( LimitIcon.Type.shimoberare,dungeonClearData.shimobeRareLimit , limitIconIndex++ );
					}
					if (dungeonClearData.shimobeSumRareLimit != -1)
					{
						LimitIcons[limitIconIndex].Initialize( LimitIcon.Type.shimobesumrare,dungeonClearData.shimobeSumRareLimit , limitIconIndex++ );
					}
					if (dungeonClearData.continueLimit != -1)
					{
						LimitIcons[limitIconIndex].Initialize( LimitIcon.Type.continuelimit,dungeonClearData.continueLimit , limitIconIndex++ );
					}
					if (dungeonClearData.nosupporter)
					{
						LimitIcons[limitIconIndex].Initialize( LimitIcon.Type.nosupporter,0 , limitIconIndex++ );
					}
					for (int i = 0;i < LimitIcons.Length;++ i)
					{
						LimitIcons[i].gameObject.SetActive(i < limitIconIndex);
					}
				}
			}
			else
			{
				NetLog.Log.e(new object[]{"ミッションデータが見つかりません。",MyMissionData.id,(MissionMaster.DataType)MyMissionData.dataType,MyMissionData.dataId});
			}
		}

		titleText.text = MyMissionData.name;
		countText.text = MyMissionData.reward.value.ToString();
		// With icons, the description goes to descriptionText and descriptionLText is blanked;
		// without them it is the reverse, so only one holds text.
		if (hasLimitIcon)
		{
			descriptionText.text = MyMissionData.description;
			descriptionLText.text = string.Empty;
		}
		else
		{
			descriptionText.text = string.Empty;
			descriptionLText.text = MyMissionData.description;
		}
		// 文字を表示させないことにより、レイアウトが壊れるのを防ぐ
		this.timeText.gameObject.SetActive(false);
		
		Redraw();

		SGUtils.SetRaritySprite(MyMissionData.reward.type, MyMissionData.reward.id, Rare);

		IncWaitInitializeCount();

		SGUtils.LoadIcon(itemIcon, MyMissionData.reward.type, MyMissionData.reward.id, OnLoaded);
	}

	private void Redraw()
	{
		// Checks are per mission within its group: rewarded hides the button and shows both marks,
		// cleared but unclaimed enables the button, and anything else shows it disabled.
		if (UserMissionData.Instance.GetIsCleardAndGotRewardById(MyMissionData.groupId, MyMissionData.id))
		{
			// クリア済
			this.receiveButton.gameObject.SetActive(false);
			this.completeIcon.SetActive(true);
			this.checkMark.SetActive(true);
		}
		else if (UserMissionData.Instance.GetIsCleardAndNotGotRewardById(MyMissionData.groupId, MyMissionData.id))
		{
			// 終了しているが、報酬をもらっていない
			this.receiveButton.gameObject.SetActive(true);
			this.receiveButton.SetEnabled(true,false);
			this.completeIcon.SetActive(false);
			this.checkMark.SetActive(false);
		}
		else
		{
			// そうでない場合。エネルギーが足りないなどの問題で受け取れない
			// その場合も押せないようにする。
			this.receiveButton.gameObject.SetActive(true);
			this.receiveButton.SetEnabled(false,false);
			this.completeIcon.SetActive(false);
			this.checkMark.SetActive(false);
		}

		// Same rule as the group rows: only special missions in a group the user cannot play hide
		// the gauge. The gauge state is looked up by the mission's own type.
		bool bDrawGaugeByPlayable = MissionScene.Instance.GetCurrentMissionType() != MissionMaster.MissionType.special || UserMissionData.Instance.GetIsPlayableByGroupId(MyMissionData.groupId);
		if (bDrawGaugeByPlayable)
		{
			this.completeGauge.gameObject.SetActive(true);

			MissionMaster.MissionType missionType = MissionMaster.GetMissionTypeByMissionId(MyMissionData.id);
			UserMissionData.GaugeState gaugeState = UserMissionData.Instance.GetGaugeStateById(missionType, MyMissionData.id);
			this.completeGauge.Initialize(gaugeState.value, gaugeState.max);
		}
		else
		{
			this.completeGauge.gameObject.SetActive(false);
		}
	}
	
	public void OnPressReceivePrizeButton()
	{	
		// ここで受け取る
		MissionMaster.MissionGroup missionGroup = MissionMaster.GetMissionGroupById( MyMissionData.groupId );
		if( MissionManager.Instance.CheckMissionEndDate( missionGroup.endDate ) )
		{
			MissionScene.Instance.OnPressReceiveMissionPrizeButton( MyMissionData );
			Redraw();
		}
	}
	
	private void OnLoaded( bool success , UnityEngine.Object obj )
	{
		DecWaitInitializeCount();
	}
	
	public void OnPressItemIcon()
	{
		ItemInfoUnit.ShowItemInfo(this.MyMissionData.reward.type, this.MyMissionData.reward.id);
	}
}
