/*
 * Shows missions under three tabs, and each tab's index is used as a MissionMaster.MissionType.
 * ShowMissionList maps the type and an optional group id to one of three views, each with its own
 * scroll and item controller. SetMissionViewType then switches the panel, builds the filtered
 * mission or group list, sizes the controller and initializes the scroll. The scroll's ready
 * callback, and in the group-detail view compMissionUnit's as well, call DecWaitInitializeCount.
 * Each view's scroll offset is saved in OrgYs when leaving it. Claiming a reward updates
 * UserMissionData, grants the item through MyStatus and rebuilds the current view in place without
 * animation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class MissionScene : BaseScene, APIBase.IAPIBaseEventHandler {

	/// <summary>
	/// Set in Awake to the most recently awakened instance.
	/// </summary>
	public static MissionScene Instance;

	[SerializeField]	private GameObject		AttachMissionUnitTarget;

	[SerializeField]	private InfiniteScroll infiniteScrollForMissions;
	[SerializeField]	private ItemControllerLimited itemControllerForMissions;

	[SerializeField]	private InfiniteScroll infiniteScrollForCompMission;
	[SerializeField]	private ItemControllerLimited itemControllerForCompMission;

	[SerializeField]	private InfiniteScroll infiniteScrollForMissionGroups;
	[SerializeField]	private ItemControllerLimited itemControllerForMissionGroups;
	[SerializeField]	private CompMissionUnit	compMissionUnit;

	[SerializeField] private Tab tab;
	[SerializeField] private GameObject typeMissions;
	[SerializeField] private GameObject typeCompMission;		// 達成ミッション
	[SerializeField] private GameObject typeMissionGroups;
	[SerializeField] private GameObject tabAnimationTargetObject;
	[SerializeField] private GameObject backMissionGroupButton;
	[SerializeField] private Badge[] badges;

	[SerializeField] private Text			missionRankInfo;
	[SerializeField] private NumberGauge	missionRankExpGauge;

	[SerializeField] private SGButton missionRankRewardButton;
	[SerializeField] private Badge missionRankRewardButtonBadge;

	private int TabIndex;
	private int InitializeIndex;
	private bool IsInitializedChange;

	/// <summary>
	/// The filtered lists backing the current view, exposed through GetCurrentMissions and
	/// GetCurrentMissionGroups.
	/// </summary>
	private List<MissionMaster.Mission> CurrentMissions;
	private List<MissionMaster.MissionGroup> CurrentMissionGroups;

	/// <summary>
	/// The scroll and controller pair of the view now shown; null until the first
	/// SetMissionViewType call.
	/// </summary>
	private InfiniteScroll TargetInfiniteScroll;
	private ItemControllerLimited TargetItemController;

	/// <summary>
	/// Remembered so RedrawMissionList can rebuild the same view, and so OrgYs knows which slot to
	/// save into.
	/// </summary>
	private ViewType LastShownViewType;
	private MissionMaster.MissionType LastShownMissionType;	
	private int LastShownGroupId;
	private bool IsAnimationAtInitialized;
	
	private Reward GotReward;
	/// <summary>
	/// One saved scroll base Y per ViewType, indexed by its int value.
	/// </summary>
	private List<float> OrgYs;

	/// <summary>
	/// Daily missions and a selected special group use compMission, normal missions use mission,
	/// and the special tab without a group uses group.
	/// </summary>
	enum ViewType {
		compMission,
		mission,
		group,
	}

	private bool IsShowClearedMission;
	[SerializeField] private GameObject showClearedMissionCheckMark;


	//-----------------------------------------------
	// 表示処理
	//-----------------------------------------------
	public void Awake() {
		Instance = this;
	}
	//--
	/**
	 * 表示
	 * @param	iIsDeleteAllScene	全シーンを破棄しますか				default:false
	 */
	public static void Show( bool iIsDeleteAllScene = false ) {
		string lName = "MissionScene";

		GameObject lObj = Instantiate(Resources.Load("Prefabs/UI/Scene/" + lName)) as GameObject;
		MissionScene lMissionScene = lObj.GetComponent<MissionScene>(); 
		lObj.GetComponent<BaseScene>().BaseShow( lName , iIsDeleteAllScene );
	}
	//--
	public override void	PreInitialize() {

		NetLog.Log.d (new object[] { SceneName+".PreInitialize" });

		OrgYs = new List<float>();
		// Sized to the enum's member count, so OrgYs[(int)view] is valid for every ViewType.
		for( int i = 0 ; i < System.Enum.GetNames(typeof(ViewType)).Length ; i++ ) {
			OrgYs.Add(0);
		}

		UserMissionData.Instance.CheckAndResetCounterAllAtNewDay();

		this.backMissionGroupButton.SetActive(false);
		MissionManager.Instance.Judge();
		this.RedrawTabBadges();

		// A stored value above 0 means cleared missions are shown; the default of 0 hides them.
		IsShowClearedMission = PlayerPrefs.GetInt(PlayerPrefsKey.SHOW_CLEAREDMISSION, 0) > 0;
		showClearedMissionCheckMark.SetActive(IsShowClearedMission);

		// Two pending steps: in the compMission view both the scroll (OnInitializedInfiniteScroll)
		// and compMissionUnit (OnCompleteCompMission) call DecWaitInitializeCount.
		IncWaitInitializeCount(2);

		this.tab.Initialize(OnChangedTab , 0 , true , tabAnimationTargetObject);
		
		// Input stays blocked until Initialize hides the blocker.
		Disabler.Instance.Show(false,true);
	}

	public override void OnPreInitialized() {
		RadrawMissionRankInfo();
	}

	public override void Initialize() {
		base.Initialize();
		Disabler.Instance.Hide();
	}

	public override void Active() {
		missionRankRewardButtonBadge.ShowBadge(UserMissionData.Instance.GetEnableAndNotYetGetRewardCount());
	}

	//-----------------------------------------------
	// API処理
	//-----------------------------------------------
	public int GetTabIndex() {
		return this.TabIndex;
	}

	//!<APIのハンドル
	public void APIEventHandler( APIBase iSender , bool iSuccess ) {
		Disabler.Instance.Hide();
		if (iSuccess) {
		}
	}

    //-----------------------------------------------
    // 表示切替関務
    //-----------------------------------------------

    //!<タブが変更された
    private void OnChangedTab( int iIndex , bool iIsInitializedChange ) {	// タブを選択した時のメソッドを登録
		TabIndex = iIndex;
		this.IsInitializedChange = iIsInitializedChange;

		// The tab index is cast straight to MissionType, so the tab order must match those enum
		// values; RedrawTabBadges uses the same 0, 1, 2 order.
		ShowMissionList((MissionMaster.MissionType)iIndex , -1);
    }

	private void ShowMissionList(MissionMaster.MissionType iType , int iGroupId ) {
		InitializeIndex = 0;

		switch(iType) {
			case MissionMaster.MissionType.daily:
				SetMissionViewType(ViewType.compMission , MissionMaster.MissionType.daily, iGroupId);
				break;
			case MissionMaster.MissionType.normal:
				SetMissionViewType(ViewType.mission , MissionMaster.MissionType.normal, iGroupId);
				break;
			case MissionMaster.MissionType.special:
				// -1 means no group is selected, which shows the list of special groups.
				if( iGroupId == -1 ) {
					SetMissionViewType(ViewType.group , MissionMaster.MissionType.special, iGroupId);
				}else {
					SetMissionViewType(ViewType.compMission , MissionMaster.MissionType.special, iGroupId);
				}
				break;
		}
	}


	public void ShowMissionsByGroupId( int iGroupId ) {
		ShowMissionList(MissionMaster.MissionType.special, iGroupId);
	}


	//!< イベントタイプのビュータイプ変更
	private void SetMissionViewType( ViewType iViewType , MissionMaster.MissionType iMissionType, int iGroupId, bool iWithAnimation = true) {	//!<表示方式切り替え
		// The back-to-groups button shows only while a group is selected.
		this.backMissionGroupButton.SetActive (iGroupId != -1);

		// Saves the outgoing view's scroll base Y before switching; on the first call nothing is
		// shown yet, so nothing is saved.
		if (TargetInfiniteScroll != null ){
			OrgYs[(int)LastShownViewType] = TargetInfiniteScroll.GetMItemBasePosY();
		}

		IsAnimationAtInitialized = iWithAnimation;

		LastShownViewType = iViewType;
		LastShownMissionType = iMissionType;
		LastShownGroupId = iGroupId;

		switch (iViewType) {
		case ViewType.compMission:
			this.typeMissions.SetActive(false);
			this.typeMissionGroups.SetActive(false);
			this.typeCompMission.SetActive(true);

			TargetInfiniteScroll = infiniteScrollForCompMission;
			TargetItemController = itemControllerForCompMission;

			TargetInfiniteScroll.Clear();
			// Without a group, all missions of the type are listed; with a group, only that
			// group's missions are listed.
			if (iGroupId == -1) {
				CurrentMissions = MissionMaster.GetMissionsByType(iMissionType);
			} else {
				CurrentMissions = MissionMaster.GetMissionsByGroupId(iGroupId);
			}
			CurrentMissions = MissionMaster.GetFilteringMissionsForList(CurrentMissions);
			// 達成済みを省く
			if (!IsShowClearedMission) {
				CurrentMissions = MissionMaster.GetUnClearedMissions(CurrentMissions);
			}
			TargetItemController.SetMax(CurrentMissions.Count);
			TargetInfiniteScroll.Initialize(OnInitializedInfiniteScroll);

			if (iGroupId == -1) {
				CurrentMissionGroups = MissionMaster.GetMissionGroupsByType(iMissionType);
				// Uses the first group of the type, so this view needs at least one group of that
				// type.
				compMissionUnit.Initialize(CurrentMissionGroups[0],OnCompleteCompMission);
			} else {
				var lGroupData = MissionMaster.GetMissionGroupById(iGroupId);
				compMissionUnit.Initialize(lGroupData,OnCompleteCompMission);
			}
			break;
		case ViewType.mission:
			this.typeCompMission.SetActive(false);
			this.typeMissionGroups.SetActive(false);
			this.typeMissions.SetActive(true);

			TargetInfiniteScroll = infiniteScrollForMissions;
			TargetItemController = itemControllerForMissions;

			TargetInfiniteScroll.Clear();
			CurrentMissions = MissionMaster.GetMissionsByType(iMissionType);
			CurrentMissions = MissionMaster.GetFilteringMissionsForList(CurrentMissions);
			if (!IsShowClearedMission) {
				CurrentMissions = MissionMaster.GetUnClearedMissions(CurrentMissions);
			}
			TargetItemController.SetMax(CurrentMissions.Count);
			TargetInfiniteScroll.Initialize(OnInitializedInfiniteScroll);
			break;
		case ViewType.group:
			this.typeMissions.SetActive(false);
			this.typeCompMission.SetActive(false);
			this.typeMissionGroups.SetActive(true);

			TargetInfiniteScroll = infiniteScrollForMissionGroups;
			TargetItemController = itemControllerForMissionGroups;

			TargetInfiniteScroll.Clear();
			CurrentMissionGroups = MissionMaster.GetMissionGroupsByType( iMissionType );
			// The list is filtered first; then, unless cleared entries are shown, cleared groups
			// are removed.
			CurrentMissionGroups = MissionMaster.GetFilteringMissionGroupsForList(CurrentMissionGroups);	//!<特定のイベントに参加中の場合の表示フィルター
			if (!IsShowClearedMission) {
				CurrentMissionGroups = MissionMaster.GetUnClearedMissionGroups(CurrentMissionGroups);
			}

			TargetItemController.SetMax(CurrentMissionGroups.Count);
			TargetInfiniteScroll.Initialize(OnInitializedInfiniteScroll);
			break;
		}

		// The compMission view never restores its saved offset; the other views return to where
		// they were last left.
		if (LastShownViewType != ViewType.compMission) {
			TargetInfiniteScroll.SetMItemBasePosY(OrgYs[(int)LastShownViewType]);
		}
	}
	private void OnCompleteCompMission() {
		this.DecWaitInitializeCount();
	}
	//!< 初期化が完了した
	private void OnInitializedInfiniteScroll() {
		this.DecWaitInitializeCount();
		// The tab slide animation plays only when the view was built with animation;
		// RedrawMissionList passes false.
		if(IsAnimationAtInitialized) {
			tab.ShowTargetMoveObject(null);
		}
	}

	public MissionMaster.MissionType GetCurrentMissionType() {
		return LastShownMissionType;
	}
	public List<MissionMaster.Mission> GetCurrentMissions() {
		return CurrentMissions;
	}
	public List<MissionMaster.MissionGroup> GetCurrentMissionGroups() {
		return CurrentMissionGroups;
	}

	//!< ミッション一覧に戻るボタンが押された
	public void OnPressMissionBackButton() {
		ShowMissionList(MissionMaster.MissionType.special ,-1);
	}

	//!<ミッションクリア報酬を受け取るが押された
	public void OnPressReceiveMissionPrizeButton( MissionMaster.Mission iMissionData ) {
		// Each AddUserMissionById call returns the user's record for this mission, and gotReward
		// and lastDate are set on it.
		var lDate = UserMissionData.Instance.GetDateStringByMissionData ( iMissionData);
		UserMissionData.Instance.AddUserMissionById ( iMissionData).gotReward = true;
		UserMissionData.Instance.AddUserMissionById (iMissionData).lastDate = lDate;

		GetReward(iMissionData.reward);
		SoundManager.Instance.PlayTopCharacterVoice("voice-clearmission");
		HeaderAndFooter.Instance.Header.Initialize();

		// The mission state is judged again after the claim, before the list and badges are
		// redrawn.
		MissionManager.Instance.Judge();

		RedrawMissionList();
		RedrawTabBadges();
	}

	//!<ミッションクリア報酬を受け取るが押された
	public void OnPressReceiveMissionGroupPrizeButton( MissionMaster.MissionGroup iMissionGroupData ) {
		var lDate = UserMissionData.Instance.GetDateStringByMissionData ( iMissionGroupData);
		UserMissionData.Instance.AddUserMissionGroupById ( iMissionGroupData.groupId).gotReward = true;
		UserMissionData.Instance.AddUserMissionGroupById (iMissionGroupData.groupId).lastDate = lDate;

		GetReward(iMissionGroupData.reward);	

		// AddExp returns before and after values; the gauge animates them against the
		// convertedExps table and calls OnCompleteExpGaugeAnimation.
		var lResult = UserMissionData.Instance.AddExp(iMissionGroupData.missionRankPoint);
		long[] lExps = MissionRankMaster.convertedExps;
		missionRankExpGauge.StartGaugeAnimation(lResult , lExps , OnCompleteExpGaugeAnimation );
		SoundManager.Instance.PlayTopCharacterVoice("voice-clearmission");
		HeaderAndFooter.Instance.Header.Initialize();

		RedrawMissionList();
		RedrawTabBadges();
	}
	//!<ミッションランク報酬受け取るボタンが押された
	public void OnPressReceiveMissionRankRewardButton() {
		MissionRankRewardScene.Show();
	}

	/// <summary>
	/// The rank text refreshes on each callback; the rank-up voice plays only on a level-up that is
	/// not the last step.
	/// </summary>
	private void OnCompleteExpGaugeAnimation(bool iIsLast , bool iIsLevelUp , int iLevel) {
		RadrawMissionRankInfo();

		if(!iIsLast) {
			if (iIsLevelUp) {
				SoundManager.Instance.PlayTopCharacterVoice("voice-rankup");
			}
		}
	}

	//!<ミッションランクの再描画
	private void RadrawMissionRankInfo() {
		missionRankInfo.text="ミッションランク:<color=#ffffff><size=32>"+UserMissionData.Level+ "</size></color>";
		missionRankRewardButtonBadge.ShowBadge(UserMissionData.Instance.GetEnableAndNotYetGetRewardCount());

		// Called with 0 points; only the before values of the result are used, to place the gauge
		// within the current level.
		var lResult = UserMissionData.Instance.AddExp(0,true);

		// Progress within the level: with base 100, next 200 and exp 150, lPer is 0.5 and lMNum is
		// 50 points left.
		float lPer = (float)(lResult.beforeExp - lResult.beforeBaseExp)/(float)(lResult.beforeNextExp - lResult.beforeBaseExp );
		long lMNum = lResult.beforeNextExp - lResult.beforeExp;

		missionRankExpGauge.InitializeByPerLong(lPer , lMNum);
	}

	//!<タブのバッヂの再描画
	public void RedrawTabBadges() {
		badges[0].ShowBadge(UserMissionData.Instance.GetClearAndNotGotRewardCountByMissions(MissionMaster.MissionType.daily));
		badges[1].ShowBadge(UserMissionData.Instance.GetClearAndNotGotRewardCountByMissions(MissionMaster.MissionType.normal));

		var lSpcBadgeCnt = UserMissionData.Instance.GetClearAndNotGotRewardCountByMissions(MissionMaster.MissionType.special);
		// The special tab shows the claimable count if any; otherwise an exclamation mark if new
		// special missions exist, or no badge.
		if( lSpcBadgeCnt > 0 ) {
			badges[2].ShowBadge(lSpcBadgeCnt);
		}else {
			var lIsExistSpecialNewMission = MissionMaster.GetIsExistSpecialNewMission();
			if (lIsExistSpecialNewMission) {
				badges[2].ShowExcMark();		
			} else {
				badges[2].HideBadge();
			}
		}
	}

	//!<ミッションリストの再描画
	public void RedrawMissionList() {
		// The controller's local position is kept across the rebuild, so the list stays where the
		// user was.
		Vector3 lScrollObjectPos = this.TargetItemController.GetComponent<RectTransform>().transform.localPosition;	// 現在のスクロール位置を保持

		this.SetMissionViewType(LastShownViewType, LastShownMissionType ,LastShownGroupId , false);

		this.TargetItemController.GetComponent<RectTransform>().transform.localPosition = lScrollObjectPos;	// グループに戻るボタンを置いたので、それまで戻す
	}
	//!<報酬の取得
	void GetReward(Reward iReward) {
		// Input stays blocked until AddItem's save callback runs; GotReward holds the reward until
		// then, so the dialog can show it.
		Disabler.Instance.Show(false,true);
		GotReward = iReward;
		MyStatus.status.AddItem(iReward , true, OnSavedGotReward);
	}
	private void OnSavedGotReward() {
		Disabler.Instance.Hide();
		GotItemDialog.Show(GotReward , OnCloseGotItemDialog );
		HeaderAndFooter.Instance.Footer.UpdateGachaBadge();
	}

	private void OnCloseGotItemDialog() {
	}

	private void OnSavedUserMission() {
		MissionManager.Instance.Judge();
		RedrawMissionList();
		RedrawTabBadges();
	}

	//!<クリアしたミッションを表示・非表示の切り替えが押された
	public void OnPressShowClearedMissionCheckMark() {
		// The check mark's active state is the source of the flag, which is stored at once as 1 or
		// 0 before the list is rebuilt.
		showClearedMissionCheckMark.SetActive(!showClearedMissionCheckMark.activeSelf);
		IsShowClearedMission = showClearedMissionCheckMark.activeSelf;
		PlayerPrefs.SetInt(PlayerPrefsKey.SHOW_CLEAREDMISSION, !IsShowClearedMission ? 0 : 1);
		PlayerPrefs.Save();
		RedrawMissionList();
	}
}
