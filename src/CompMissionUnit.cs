/*
 * Shows one mission group's completion row. Initialize fills the texts from the group data and
 * starts the reward icon load. Redraw sets the receive button, complete icon, check mark and gauge
 * from the user's mission progress, and Update refreshes a countdown text each frame. The caller's
 * OnInitialized delegate runs when the icon loader calls back, whether or not the load succeeded.
 * Pressing receive hands the group to the mission scene and redraws, so Initialize must run before
 * the buttons are used.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

public class CompMissionUnit : MonoBehaviour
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
	private SGButtonEx receiveButton = null;
	[SerializeField]
	private NumberGauge completeGauge = null;
	[SerializeField]
	private GameObject completeIcon  = null;
	[SerializeField]
	private GameObject checkMark  = null;
	[SerializeField]
	private Image Rare  = null;

	MissionMaster.MissionGroup MyMissionData;
	
	private ShimobeData.AddShimobeResult addShimoberesult;

	/// <summary>
	/// Stored by Initialize and invoked from OnLoaded; when it is null the call is skipped.
	/// </summary>
	private OnInitialized OnInitializedDelegate;

	/// <summary>
	/// True only when the group has a positive startDate; it gates both the countdown text's
	/// visibility and its per-frame refresh.
	/// </summary>
	private bool IsExistLeftTime;

	public void Initialize(MissionMaster.MissionGroup iMissionGroupData , OnInitialized iOnInitialized )
	{
		OnInitializedDelegate = iOnInitialized;

		MyMissionData = iMissionGroupData;

		titleText.text = MyMissionData.groupName;
		descriptionText.text = "「" + MyMissionData.groupName + "」\nを全てクリアしよう。";
		if(MissionMaster.GetIsDailyMissionByMissionGroup(MyMissionData))
		{
			descriptionText.text += "\n<color=#ffff00>※デイリーミッションは0時リセット</color>";
		}
		countText.text = MyMissionData.reward.value.ToString();
		mpText.text = "ミッションランクPoint:" + iMissionGroupData.missionRankPoint.ToString();

		// 文字を表示させないことにより、レイアウトが壊れるのを防ぐ
		this.timeText.gameObject.SetActive(false);
		IsExistLeftTime = MyMissionData.startDate > 0;
		timeText.gameObject.SetActive(IsExistLeftTime);
		if (IsExistLeftTime)
		{
			RedrawLeftTime();
		}

		Redraw();

        // The icon load ends in OnLoaded, which is what tells the caller that this row is ready.
        SGUtils.LoadIcon(itemIcon, MyMissionData.reward.type, MyMissionData.reward.id, OnLoaded);
        SGUtils.SetRaritySprite(MyMissionData.reward.type, MyMissionData.reward.id, Rare);
	}

	private void Redraw()
	{
		// Three states: group cleared and rewarded (button hidden, complete icon and check shown),
		// cleared but unclaimed (button enabled), or anything else (button shown but disabled).
		if (UserMissionData.Instance.GetIsCleardCompAndGotRewardByGroupId(MyMissionData.groupId))
		{
			// クリア済
			this.receiveButton.gameObject.SetActive(false);
			this.completeIcon.SetActive(true);
			this.checkMark.SetActive(true);
		}
		else if (UserMissionData.Instance.GetIsCleardAndGotRewardByGroupId(MyMissionData.groupId,false))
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

		// The gauge is hidden only for special missions whose group the user cannot play yet;
		// every other mission type shows it.
		bool bDrawGaugeByPlayable = MissionScene.Instance.GetCurrentMissionType() != MissionMaster.MissionType.special || UserMissionData.Instance.GetIsPlayableByGroupId(MyMissionData.groupId);
		if (bDrawGaugeByPlayable)
		{
			this.completeGauge.gameObject.SetActive(true);

			UserMissionData.GaugeState gaugeState = UserMissionData.Instance.GetGaugeStateByGourpId( MyMissionData.groupId );
			this.completeGauge.Initialize( gaugeState.value , gaugeState.max );
		}
		else
		{
			this.completeGauge.gameObject.SetActive(false);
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
			// The remaining time is counted to endDate; startDate only decides whether the text is
			// shown.
			this.timeText.text = SGUtils.GetLeftTimeString(MyMissionData.endDate, true);
		}
	}

	private void OnLoaded( bool success , UnityEngine.Object obj )
	{
		if (OnInitializedDelegate != null)
		{
			OnInitializedDelegate();
		}
	}

	public void OnPressReceivePrizeButton()
	{	
		// When the end-date check fails nothing happens; on success the scene performs the receive
		// and Redraw shows the new state at once.
		if( MissionManager.Instance.CheckMissionEndDate( MyMissionData.endDate ) )
		{
			MissionScene.Instance.OnPressReceiveMissionGroupPrizeButton( MyMissionData );
			Redraw();
		}
	}
	
	public void OnPressItemIcon()
	{
		ItemInfoUnit.ShowItemInfo(this.MyMissionData.reward.type, this.MyMissionData.reward.id);
	}
	
	public delegate void OnInitialized();
}
