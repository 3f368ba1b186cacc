/*
 * Detail panel for one dungeon, reachable through the static Instance set in Awake. Initialze
 * fills in name, first-clear reward, restriction icons and recommended rank, then starts the enemy
 * infinite scroll; the caller's callback runs after both the reward icon load and the scroll setup
 * report back. Update redraws the remaining time and the EP boost text every frame while their
 * flags are set, and RedrawDunbeonRPUnit clears its flag once the boost has run out, ending those
 * redraws.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class DungeonInfoUnit : MonoBehaviour
{
	public delegate	void	OnInitialized();

	private const string BASE_SPRITE_NAME = "inva_icon_clear"; 
													
	private const float LIMIT_ICON_X = 277;		// コンテンツ制限アイコンの基準座標
	private const float LIMIT_ICON_X_OFFSET = -62;	// コンテンツ制限アイコンのオフセット

	public static DungeonInfoUnit		Instance{ get; private set; }
	public	OnInitialized				OnInitializedDelegate{ get; private set; }

	// ダンジョン名
	[SerializeField]
	private	Text			dungeonName;
	// クリア報酬
	[SerializeField]
	private	Text			clearPoint;
	[SerializeField]
	private	TextureLoader	attachReward;
	[SerializeField]
	private	Text			rewardCount;
	[SerializeField]
	private	GameObject		rewardGet;
	// 残り時間
	[SerializeField]
	private	Text			LeftTime;
	// コンテンツ制限アイコン
	[SerializeField]
	private GameObject ShimobeRareLimit;
	[SerializeField]
	private GameObject ShimobeCountLimit;
	[SerializeField]
	private GameObject ShimobeSumRareLimit;
	[SerializeField]
	private GameObject ContinueLimit;

	// ユーザランクの進行推奨テキスト
	[SerializeField]
	private Text	GuideOfUserRank;

	[SerializeField]
	private	InfiniteScroll		infiniteScroll;

	[SerializeField]
	private	ItemControllerLimited		itemController;

	[SerializeField]
	private	Image						Rare;

	private DungeonData.DUNGEON_DATA	MyDungeonData;

	private List< DungeonData.ENEMY_DATA >				Enemies;

	private	int					WaitInitializeCount;

	// RPブーストが掛かっているかを判定する
	private	bool				IsRPBoost;

	// このダンジョンは、icon_time（残り時間）がついて、お迎え人数制限がかかるイベント（決戦）ダンジョン
	private	bool				IsExistLeftTime;
	// イベントの終了日
	private	long				EndDate;
	
	void	Awake()
	{
		NetLog.Log.d("DungeonInfoUnit.Start");

		Instance = this;
	}

	void	Update()
	{
		if(IsExistLeftTime == true)
		{
			RedrawLeftTime();
		}

		if(IsRPBoost == true)
		{
			RedrawDunbeonRPUnit();

		}
	}

	private static Vector3[] DungeonNamePos = new Vector3[]
	{
		new Vector3(29, 73, 0),
		new Vector3(3, 73, 0),
	};


	public	void	Initialze(string	iTexturePath, DungeonData.DUNGEON_DATA	iDungeonData, OnInitialized	iOnInitialized)
	{
		NetLog.Log.d("DungeonInfoUnit.Initialize");

		MyDungeonData = iDungeonData;
		// Initialize感覚を補正
		IsRPBoost = false;
		OnInitializedDelegate = iOnInitialized;
		// Two waits: OnLoaded for the reward icon and OnInitializedEnemies for the enemy list,
		// each lowering this counter once.
		WaitInitializeCount = 2;

		// ダンジョン名
		dungeonName.text = MyDungeonData.dungeonName;

		// 項目のInitialize
		Enemies = MyDungeonData.GetEnemies();

		// 報酬に項目のいい写真を入れる
		int	ClearCount = MyStatus.status.GetClearCountByDungeonId(MyDungeonData.dungeonId);
		int	Difficulty = MyStatus.status.DungeonManager.GetSelectedDifficulty();
		DungeonData.FIRSTREWARD	FirstReward = MyDungeonData.firstReward;
		// A selected difficulty above 0 replaces the dungeon's own first reward with the one
		// configured for that difficulty.
		if(Difficulty > 0)
		{
			FirstReward = SystemSettings.GetFirstRewardByDificulty(Difficulty);
		}
		SGUtils.LoadIcon(attachReward, FirstReward.type,FirstReward.id,OnLoaded);

		// レアリティ
		SGUtils.SetRaritySprite(FirstReward.type, FirstReward.id, Rare);


		RedrawDunbeonRPUnit();

		// 「おむかえ」「おむかえ残り時間」の制限処理

		rewardCount.text = FirstReward.value.ToString();
		// The reward count shows while the clear count is at most the difficulty and the obtained
		// mark once it exceeds it: at difficulty 0, a dungeon cleared once shows the mark.
		rewardCount.gameObject.SetActive(ClearCount <= Difficulty);
		rewardGet.SetActive(ClearCount > Difficulty);

		EndDate = DungeonData.GetEndDateByDungeonData(MyDungeonData);
		// Only areas other than normal with a nonzero end date get the countdown, and this flag
		// also keeps Update refreshing it.
		IsExistLeftTime = (EndDate != 0) && (MyDungeonData.GetAreaType() != "normal");
		LeftTime.gameObject.SetActive(IsExistLeftTime);

		RedrawLeftTime();

		// コンテンツ制限アイコンの初期化
		int ActiveCount = 0;
		// All icons share the y and z of the rare-limit icon; only x is changed below.
		Vector3 Pos = this.ShimobeRareLimit.transform.localPosition;

		// 値が設定されている場合のみ表示する
		this.ShimobeRareLimit.SetActive(this.MyDungeonData.shimobeRareLimit > 0);
		this.ShimobeSumRareLimit.SetActive(this.MyDungeonData.shimobeSumRareLimit > 0);
		this.ShimobeCountLimit.SetActive( this.MyDungeonData.shimobeCountLimit > 0);
		// The continue limit counts as set at 0, whereas the other three need a positive value.
		this.ContinueLimit.SetActive( this.MyDungeonData.continueLimit >= 0);

		this.ShimobeRareLimit.transform.FindChild("Num").GetComponent<Text>().text = this.MyDungeonData.shimobeRareLimit.ToString();
		this.ShimobeSumRareLimit.transform.FindChild("Num").GetComponent<Text>().text = this.MyDungeonData.shimobeSumRareLimit.ToString();
		this.ShimobeCountLimit.transform.FindChild("Num").GetComponent<Text>().text = this.MyDungeonData.shimobeCountLimit.ToString();
		this.ContinueLimit.transform.FindChild("Num").GetComponent<Text>().text = this.MyDungeonData.continueLimit.ToString();

		// Icons pack leftward from x 277, each visible one pushing the next by 62: with the rare
		// limit hidden and the sum and count limits shown, those sit at 277 and 215 and the
		// continue icon at 153.
		Pos.x = LIMIT_ICON_X;
		this.ShimobeRareLimit.transform.localPosition = Pos;
		if(this.ShimobeRareLimit.activeSelf == true)
		{
			ActiveCount++;
		}

		Pos.x = LIMIT_ICON_X + (LIMIT_ICON_X_OFFSET * ActiveCount);
		this.ShimobeSumRareLimit.transform.localPosition = Pos;
		if(this.ShimobeSumRareLimit.activeSelf == true)
		{
			ActiveCount++;
		}
	
		Pos.x = LIMIT_ICON_X + (LIMIT_ICON_X_OFFSET * ActiveCount);
		this.ShimobeCountLimit.transform.localPosition = Pos;
		if(this.ShimobeCountLimit.activeSelf == true)
		{
			ActiveCount++;
		}

		Pos.x = LIMIT_ICON_X + (LIMIT_ICON_X_OFFSET * ActiveCount);
		this.ContinueLimit.transform.localPosition = Pos;

		// ユーザランクの進行推奨文字
		if (MyStatus.status.userRank < this.MyDungeonData.GuideOfUserRank)
		{
			this.GuideOfUserRank.text = "<color=#FFFFFF>推奨ランク </color><color=#FF0000>" + this.MyDungeonData.GuideOfUserRank.ToString() + "</color>";
		}
		else
		{
			this.GuideOfUserRank.text = "<color=#FFFFFF>推奨ランク </color><color=#00FFFF>" + this.MyDungeonData.GuideOfUserRank.ToString() + "</color>";
		}

		// Uses Enemies, set above, to size the list before the scroll starts.
		InitializeTargetEnemies();
	}

	// 「おむかえ」「おむかえ残り時間」
	private	void	RedrawLeftTime()
	{
		if(IsExistLeftTime == true)
		{
			LeftTime.text = SGUtils.GetLeftTimeString(EndDate,true);
		}
	}

	public	List< DungeonData.ENEMY_DATA >	GetEnemies()
	{
		return Enemies;
	}

	public	DungeonData.ENEMY_DATA	GetEnemyByIndex(int count)
	{
		// No range check here; an index outside Enemies throws from the list indexer.
		return Enemies[count];
	}

	private	void	InitializeTargetEnemies()
	{
		// セルの個数を設定
		itemController.SetMax(Enemies.Count);

		// スクロール開始
		infiniteScroll.Initialize(OnInitializedEnemies);
	}

	// 初期化終了
	private	void	OnInitializedEnemies()
	{
		DecWaitInitializeCount();
	}

	// ロード完了
	private	void	OnLoaded(bool success, UnityEngine.Object obj)
	{
		DecWaitInitializeCount();
	}

	private	void	DecWaitInitializeCount()
	{
		WaitInitializeCount--;
		// The callback fires once both waits have finished and is then cleared, so it runs once.
		if(WaitInitializeCount <= 0 && OnInitializedDelegate != null)
		{
			OnInitializedDelegate();
			OnInitializedDelegate = null;
		}
	}

	// RPBのテキストを調整
	public	void	RedrawDunbeonRPUnit()
	{

		IsRPBoost = false;
		// Only EP-ranking event areas show the clear-point text; other areas get an empty label.
		if(DungeonData.GetEventType(MyDungeonData.areaId) == DungeonData.EVENTTYPE_EPRANKING)
		{
			string	Str = "EP:" + MyDungeonData.reward.clearPoint.ToString();
			DungeonManager.CURRENT_RPBOOSTER	CurrentRPBoost = MyStatus.status.DungeonManager.GetCurrentRPBoost() ;
			// While the current boost has time left, its rate is appended in red and IsRPBoost
			// keeps Update redrawing; once it reaches 0 the flag stays false and the per-frame
			// redraws stop.
			if(CurrentRPBoost.LeftTime > 0L)
			{
				IsRPBoost = true;
				Str += "<color=#ff0000> x ";
				Str += CurrentRPBoost.RPBooster.RATE;
				Str += "</color>";
			}

			clearPoint.text = Str;

		}
		else
		{
			clearPoint.text = string.Empty;
		}

	}
}
