/*
 * A row of the damage-ranking list showing one day's rank, ranking points and daily bonuses, or
 * the overall result when initialized with iIsTotal. UpdateItem reads the day's RankInfo from
 * EventStatusData and the event's per-day settings from EventDataMaster and passes them to
 * Initialize, which keeps them for the two buttons: one opens the ranking view, the other requests
 * the reward through APIEventReward and opens the reward view when APIEventHandler is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class DamageRankingDayUnit : InfiniteScrollBaseItem, APIBase.IAPIBaseEventHandler
{
	public delegate	void	OnChangeSelected(BoosterItemUnit iItem, bool iIsSelected);



	#region メンバ

	[SerializeField]
	private Text DayText;
	[SerializeField]
	private Text DayRankText;
	[SerializeField]
	private Text DayRPText;

	// RPブーストの倍率
	[SerializeField]
	private	Text	DayRPBoostText;
	// 属性ブーストの倍率
	[SerializeField]
	private Text DayTypeBonusRateText;
	// 属性のアイコン
	[SerializeField]
	private ImageSwitcher TypeIcon;

	[SerializeField]
	private	ImageSwitcher	Base;

	[SerializeField]
	private SGButtonEx RankingConfirmButton;
	[SerializeField]
	private SGButtonEx RankingRewardConfirmButton;

	// 矢印
	[SerializeField]
	private GameObject		Arrow;

	// リストのなかで何番目の要素かを示すインデックス
	private	int						Index;
	private	bool					IsTotal;
	private	EventStatusData.RankInfo			RankInfo;
	private	EventDataMaster.DAMAGERANKING_EVENT_DATA		EventData;

	private	OnChangeSelected	OnChangeSelectedDelegate;

	#endregion

	#region ビュー

	// 更新
	public override void UpdateItem(InfiniteScroll parent,int count)
	{
		// スクロールの番号を保存
		index = count;
		// リスト初期化時に呼ぶコールバックを登録
		OnInitializedDelegate = parent.DecWaitInitializeCount;

		// 番兵用処理
		gameObject.SetActive(true);
		// Rows past the last daily entry act as sentinels: they hide themselves and call the
		// parent's callback straight away so its initialization wait is still released.
		if(count >= EventStatusData.EventStatusResponse.dailyRankInfo.Length)
		{
			// OnInitializedDelegateを無理やり呼ぶとき
			gameObject.SetActive(false);
			OnInitializedDelegate();
			return;
		}
		EventDataMaster.DAMAGERANKING_EVENT_DATA	EventData = EventDataMaster.GetDamageRankingEventDataByAreaId(DungeonMenuDungeonSelectorEvent3Scene.Instance.GetAreaId());

		Initialize(false, count, EventStatusData.EventStatusResponse.currentDay, EventStatusData.EventStatusResponse.dailyRankInfo[count], EventData);
	}

	public void Initialize(bool iIsTotal, int iIndex,
						   int iCurrentDay,EventStatusData.RankInfo iRankInfo, EventDataMaster.DAMAGERANKING_EVENT_DATA iEventData)
	{
		Index = iIndex;
		IsTotal = iIsTotal;
		RankInfo = iRankInfo;
		EventData = iEventData;

		// iIndex is zero-based while iCurrentDay is one-based, so index 2 is the row for day 3.
		if(iIsTotal == false)
		{
			DayText.text = (iIndex + 1) + "日目";
			// 矢印補正
			Arrow.SetActive(iIndex + 1 == iCurrentDay);
		}
		else
		{
			DayText.text = "総合";
		}
		// 基部の変更
		if(iIsTotal == false && iIndex + 1 == iCurrentDay)
		{
			Base.ChangeImage(1);
		}
		// An unranked day shows a dash for rank; its points still show for days up to the current
		// one, and later days show a dash instead.
		if(iRankInfo.rank > 0)
		{
			DayRankText.text = iRankInfo.rank + "位";
			DayRPText.text = iRankInfo.rankingPoint.ToString();
		}
		else
		{
			DayRankText.text = "---";

			// 進行中のデイリーランキング以降（以前は詰める）
			if(iIndex + 1 > iCurrentDay)
			{
				DayRPText.text = "---";
			}
			else
			{
				DayRPText.text = iRankInfo.rankingPoint.ToString();
			}
		}
		if(iIsTotal == false)
		{
			int	TypeBonus = iEventData.EventDayDatas[iIndex].type;

			// Icon images are offset by one from the bonus type value.
			TypeIcon.ChangeImage(TypeBonus + 1);

		}

		if(iIsTotal == false)
		{
			// The point multiplier label appears only when the rate exceeds 1.
			if(iEventData.EventDayDatas[iIndex].pointRate > 1.0f)
			{
				DayRPBoostText.gameObject.SetActive(true);
				DayRPBoostText.text = "<size=16>ポイント</size>\n" + iEventData.EventDayDatas[iIndex].pointRate + "倍";
			}
			else
			{
				DayRPBoostText.gameObject.SetActive(false);
			}

			DayTypeBonusRateText.text = iEventData.EventDayDatas[iIndex].paramRate + "倍";
		}

		// 今日以降のを表示しない
		RankingConfirmButton.SetEnabled((iIndex + 1) <= iCurrentDay, false);
	}

	#endregion

	#region イベント

	public void	OnClickRankingConfirmButton()
	{
		// The ranking view takes 0 for the total and the one-based day otherwise; the reward
		// request and reward view use the same numbering.
		if(IsTotal == true)
		{
			EventRankingScene.Show(0,false,0);
		}
		else
		{
			EventRankingScene.Show(Index + 1,false,0);
		}
	}

	public void	OnClickRankingRewardConfirmButton()
	{	
		// Input stays blocked until APIEventHandler receives the reward response and hides the
		// Disabler.
		Disabler.Instance.Show();
		if(IsTotal == true)
		{
			APIEventReward.Exec(this,EventScheduleData.GetCurrentEventAreaId(),0);
		}
		else
		{
			APIEventReward.Exec(this,EventScheduleData.GetCurrentEventAreaId(),Index + 1);
		}
	}

	public	void	APIEventHandler(APIBase iSender,bool iSuccess)
	{
		if(iSender is APIEventReward)
		{
			Disabler.Instance.Hide();
			if(IsTotal == true)
			{
				RankingRewardScene.Show(0,false,0);
			}
			else
			{
				RankingRewardScene.Show(Index + 1,false,0);
			}
		}
	}

	#endregion
}
