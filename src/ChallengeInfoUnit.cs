/*
 * Runs the slide-in info panel for the selected challenge dungeon: name, first-clear reward,
 * optional floor reward, recommended rank, price, and scrolls of enemies and friends. Show places
 * the panel off-screen for the current orientation and activates it, then Initialize starts the
 * loads. WaitInitializeCount counts those loads. When the last one finishes,
 * DecWaitInitializeCount hides the blocker shown at the start and slides the panel in. The enemy
 * and friend lists are exposed through getters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChallengeInfoUnit : MonoBehaviour
{
	public static ChallengeInfoUnit Instance { get; private set; }
	
	[SerializeField]
	private UnityEngine.UI.Text dungeonName;
	[SerializeField]
	private TextureLoader attachFirstReward;
	[SerializeField]
	private TextureLoader attachReward;
	[SerializeField]
	private UnityEngine.UI.Image firstRewardRarity;
	[SerializeField]
	private UnityEngine.UI.Image rewardRarity;
	[SerializeField]
	private UnityEngine.UI.Text firstRewardCount;
	[SerializeField]
	private UnityEngine.UI.Text rewardCount;
	[SerializeField]
	private GameObject firstRewardGet;
	[SerializeField]
	private GameObject firstRewardObj;
	[SerializeField]
	private GameObject rewardObj;
	[SerializeField]
	private UnityEngine.UI.Text GuideOfUserRank;
	
	[SerializeField]
	private InfiniteScroll infiniteScrollEnemys;
	[SerializeField]
	private ItemControllerLimited itemControllerEnemys;
	[SerializeField]
	private InfiniteScroll infiniteScrollFriends;
	[SerializeField]
	private ItemControllerLimited itemControllerFriends;
	
	[SerializeField]
	private SGButtonEx EnterButton;

	[SerializeField]
	private UnityEngine.UI.Text Price;
	[SerializeField]
	private TextureLoader PriceIcon;

	private DungeonData.DUNGEON_DATA MyDungeonData;
	private List<DungeonData.ENEMY_DATA> Enemies;
	private int WaitInitializeCount = 0;
	private int Floor = 0;
	private List<ChallengeUsersData.UserData> Friends;

	/// <summary>
	/// Only x is tweened later, so y comes from these constants: -140 when vertical and 140 when
	/// horizontal.
	/// </summary>
	private static Vector3 SHOW_POS_V = new Vector3(131, -140, 0);
	private static Vector3 HIDE_POS_V = new Vector3(828, -140, 0);
	private static Vector3 SHOW_POS_H = new Vector3(131, 140, 0);
	private static Vector3 HIDE_POS_H = new Vector3(828, 140, 0);
	
	/// <summary>
	/// The first reward moves left to make room when a floor reward is shown, and is centered when
	/// it is alone.
	/// </summary>
	private static Vector3 FIRST_REWARD_POS = new Vector3(-70, 161, 0);
	private static Vector3 FIRST_REWARD_ONEPOS = new Vector3(0, 161, 0);

	void Awake()
	{
		NetLog.Log.d("ChallengeInfoUnit.Start");
		Instance = this;
	}
	
    void Start()
	{
		Hide();
	}

	public void Show(bool iIsPlayable, int iFloor)
	{
		Disabler.Instance.Show(false);

		if (DungeonMenuChallengeDungeonSelectorScene.Instance.GetIsVertical())
		{
			gameObject.transform.localPosition = HIDE_POS_V;
		}
		else
		{
			gameObject.transform.localPosition = HIDE_POS_H;
		}
		gameObject.SetActive(true);
		// Stops any slide still running from an earlier Show, so it cannot move the panel after it
		// is reset to the hidden position.
		LeanTween.cancel(gameObject);

		Floor = iFloor;
		Initialize(MyStatus.status.DungeonManager.GetSelectedDungeonData());

		EnterButton.SetEnabled(iIsPlayable);
	}
	
	public void Hide()
	{
		gameObject.SetActive(false);
	}

	private void Initialize(DungeonData.DUNGEON_DATA iDungeonData)
	{
		NetLog.Log.d("ChallengeInfoUnit.Initialize", iDungeonData);

		// With no selected dungeon, the blocker shown by Show is released and the panel closes.
		if (iDungeonData == null)
		{
			Disabler.Instance.Hide();
			Hide();
			return;
		}

		MyDungeonData = iDungeonData;

		// The three are the first-reward icon and the two scroll initializations; a floor reward
		// adds a fourth. The price icon passes a null callback and is not counted.
		WaitInitializeCount = 3; // Load数

		// dungeon name
		dungeonName.text = MyDungeonData.dungeonName;

		// Enemies
		Enemies = MyDungeonData.GetEnemies();

		//最初にクリアしたらもらえるアイテム
		DungeonData.FIRSTREWARD firstRewards = MyDungeonData.firstReward;

		SGUtils.LoadIcon(attachFirstReward, firstRewards.type, firstRewards.id, OnLoaded);
		firstRewardCount.text = firstRewards.value.ToString();
		SGUtils.SetRaritySprite(firstRewards.type, firstRewards.id, firstRewardRarity);

		// Only some floors carry a reward; when there is none, the reward slot and its rarity
		// frame are hidden.
		Reward reward = SystemSettings.GetChallengeAreaReward(MyDungeonData.areaId, Floor);
		if(reward!=null){
			WaitInitializeCount ++;
			firstRewardObj.transform.localPosition = FIRST_REWARD_POS;
			rewardObj.SetActive(true);
			SGUtils.LoadIcon(attachReward, reward.type, reward.id, OnLoaded);	
			rewardCount.text = reward.value.ToString();
			rewardRarity.gameObject.SetActive(true);
			SGUtils.SetRaritySprite(reward.type, reward.id, rewardRarity);	
		}else{
			firstRewardObj.transform.localPosition = FIRST_REWARD_ONEPOS;
			rewardObj.SetActive(false);
			rewardRarity.gameObject.SetActive(false);
		}

		SGUtils.LoadPriceSmallIcon(PriceIcon, MyDungeonData.priceType, null, MyDungeonData.priceItemId);

		// Redraw fills the state that can change later, and the two scroll setups follow and each
		// decrement the count when ready.
		Redraw();
		InitializeTargetEnemies();
		InitializeFriends();
	}

	// 状態に変更がないかチェック
	public void Redraw()
	{
		if (MyDungeonData != null)
		{
			int clearCount = MyStatus.status.GetClearCountByDungeonId(MyDungeonData.dungeonId);
			// The reward count shows until the first clear, and the obtained marker shows after
			// it.
			firstRewardCount.gameObject.SetActive(clearCount <= 0);
			firstRewardGet.SetActive(clearCount > 0);

			//ユーザーランクを見て、足りていない場合はガイドの強さを警告色に
			if(MyStatus.status.userRank < MyDungeonData.GuideOfUserRank){
				GuideOfUserRank.text = "<color=#FFFFFF>推奨ランク </color><color=#FF0000>" + 
				                       MyDungeonData.GuideOfUserRank.ToString() + "</color>";
			}
			else{
				GuideOfUserRank.text = "<color=#FFFFFF>推奨ランク </color><color=#00FFFF>" + 
				                       MyDungeonData.GuideOfUserRank.ToString() + "</color>";
			}
			
			Price.text = SGUtils.GetPriceString(MyDungeonData.priceType, MyDungeonData.price, 
			                                    MyDungeonData.priceItemId, true, 
			                                    99, 0);
		}
	}

	public List<DungeonData.ENEMY_DATA> GetEnemies()
	{
		return Enemies;
	}

	public DungeonData.ENEMY_DATA GetEnemyByIndex(int count)
	{
		return Enemies[count];
	}
	
	public void OnPressEnter()
	{
		MyStatus.status.DungeonManager.SetSelectedSupporter(null);
		DungeonConfirmScene.Show(false);
	}
	
	private void InitializeTargetEnemies()
	{
		infiniteScrollEnemys.Clear();
		itemControllerEnemys.SetMax(Enemies.Count);
		infiniteScrollEnemys.Initialize(OnInitializedInfinityScroll);
	}

	private void OnInitializedInfinityScroll()
	{
		DecWaitInitializeCount();
	}

	private void InitializeFriends()
	{
		// Challenge dungeons look up users by a date string from the current time; other dungeons
		// pass "n". Both pass Floor-1.
		if (DungeonManager.Instance.GetIsChallengeDungeon())
		{
			string date = SGUtils.GetFirst2WeekYearAndMonthAndDayStrByMilliSeconds(APIBase.GetEpochMills());
			Friends = ChallengeUsersData.GetUsersByAreaAndFloor(MyDungeonData.areaId, Floor-1,date);
		} 
		else 
		{
			Friends = ChallengeUsersData.GetUsersByAreaAndFloor(MyDungeonData.areaId, Floor-1, "n");
		}

		infiniteScrollFriends.Clear();
		itemControllerFriends.SetMax(Friends.Count);
		infiniteScrollFriends.Initialize(OnInitializedInfinityScroll);
	}

	public List<ChallengeUsersData.UserData> GetFriends()
	{
		return Friends;
	}

	public void OnPressFirstReward()
	{
		ItemInfoUnit.ShowItemInfo(MyDungeonData.firstReward.type, MyDungeonData.firstReward.id, false, Vector3.zero, true, true);
	}

	public void OnPressReward()
	{
		Reward reward = SystemSettings.GetChallengeAreaReward(MyDungeonData.areaId, Floor);
		ItemInfoUnit.ShowItemInfo(reward.type, reward.id, false, Vector3.zero, true, true);
	}

    private void OnLoaded(bool success, UnityEngine.Object obj)
    {
		DecWaitInitializeCount();
	}

	private void DecWaitInitializeCount()
	{
		WaitInitializeCount--;
		
		// Testing for zero or less, rather than exactly zero, means extra decrements still leave
		// the panel shown.
		if (WaitInitializeCount <= 0)
		{
			Disabler.Instance.Hide();

			LeanTween.cancel(gameObject);
			
			if (DungeonMenuChallengeDungeonSelectorScene.Instance.GetIsVertical())
			{
				// Slides over 0.2 seconds to the shown x for the current orientation, 131 in both
				// layouts.
				LeanTween.moveLocalX(gameObject, SHOW_POS_V.x, 0.2f).
					setEase(LeanTweenType.easeOutCubic);
			}
			else
			{
				LeanTween.moveLocalX(gameObject, SHOW_POS_H.x, 0.2f).
					setEase(LeanTweenType.easeOutCubic);
			}
		}
	}
}
