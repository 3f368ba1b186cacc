/*
 * Holds the player's live state as one shared instance: obscured currencies, exp and energy, the
 * decks, owned shimobe and item lists, plus helpers that read and grow the arrays kept in
 * UserFreeData.freeData for clears, plays, exchanges, packages and medals. The currency and energy
 * setters act only on a real change, then broadcast to dialogs and, for most values, rebuild the
 * header. Rewards are granted through AddItem, which applies each reward and then steps a
 * GotItemSaveAPIStatus chain of free data, accessory and mission saves; each completion callback
 * or APIEventHandler call moves the chain on until end clears the rewards and runs the caller's
 * callback. ConsumeItem checks a price, deducts it, plays a header effect and saves, and the paid
 * gem path finishes later in APIEventHandler. In UpdateNewsId and in the save chain,
 * UpdateFreeData runs just before APIUserSave.Exec, while progress payloads are queued on
 * APIUserSave.saveQueue as the nested Save structs.
 */
using System;
using System.Collections.Generic;
using LitJson;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Implements APIBase.IAPIBaseEventHandler, so API calls that get this instance as handler report
/// their result through APIEventHandler. These are APIGemSpend in ConsumeItem and APIUserSave in
/// the reward save chain.
/// </summary>
public class MyStatus :
    APIBase.IAPIBaseEventHandler
{
	/** シングルトンインスタンス */
	public static readonly MyStatus status = new MyStatus();
	/** デッキ情報リスト */
	public System.Collections.Generic.List<DeckData> deckDataList = new System.Collections.Generic.List<DeckData>();
	/** ユーザーがゲット済みの下僕*/
	public System.Collections.Generic.List<ShimobeData> userShimobeData = new System.Collections.Generic.List<ShimobeData>();
	/** アイテム情報リスト */
	public System.Collections.Generic.List<ItemData> itemDataList = new System.Collections.Generic.List<ItemData>();
	/** フレンドのFacebookIDリスト */
	public System.Collections.Generic.List<string> facebookIdList = new System.Collections.Generic.List<string>();
	/** フレンドのFacebook名前リスト */
	public System.Collections.Generic.Dictionary<string, string> facebookNameDic = new System.Collections.Generic.Dictionary<string, string>();
	
	/// <summary>
	/// Base used to turn package start seconds into a DateTime in GetPackageLeftTime.
	/// </summary>
	private static System.DateTime UNIX_EPOCH = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);

	private ObscuredInt rank_;
	/// <summary>
	/// exp_ through friendPoint_ back the public properties below. The ObscuredInt and ObscuredLong
	/// types from the anti-cheat library keep values masked in memory, which is why the properties
	/// cast to int or long to read and compare.
	/// </summary>
	private ObscuredLong exp_;
	private ObscuredInt coin_;
	private ObscuredInt totalGem_;
	private ObscuredInt freeGem_;
	private ObscuredInt paidGem_;
	private ObscuredInt energy_;
	private ObscuredInt emptyShell_;
	private ObscuredInt friendPoint_;

	/// <summary>
	/// ConsumeItem stores IsShowConfumeEffect and OnStopConsumeEffect because the paid gem path
	/// finishes later in APIEventHandler. That handler needs both values to play the gem effect or
	/// to call the continuation directly.
	/// </summary>
	private bool IsShowConfumeEffect;
	private Particle.OnStop OnStopConsumeEffect;
	/// <summary>
	/// Current step of the save chain started by AddItem(List&lt;Reward&gt;). It starts at none,
	/// the enum default, and goes inert again at end, so an APIUserSave success that arrives
	/// outside a chain does not advance anything.
	/// </summary>
	private GotItemSaveAPIStatus CurrentGotItemSaveStatus;
	/// <summary>
	/// These flags decide which steps of the chain really save. AddItem sets the free data and
	/// accessory flags only when the caller passes a completion callback, and it takes the mission
	/// flag straight from iIsSaveMission.
	/// </summary>
	private bool IsSaveFreeDataAtGotItem;
	private bool IsSaveAccessoryAtGotItem;
	private bool IsSaveMissionAtGotItem;
	/// <summary>
	/// Rewards granted since the last chain finished. OnCloseGotItemDialog clears the list when the
	/// chain reaches end.
	/// </summary>
	private List<Reward> AddedReward = new List<Reward>();

	/// <summary>
	/// ダンジョン挑戦情報を保持する
	/// </summary>
	public readonly DungeonManager DungeonManager = new DungeonManager();

	/// <summary>
	/// AddItem replaces this list, without merging, each time a newly held item opens dungeons, so
	/// it only reflects the last new item.
	/// </summary>
	public List<DungeonData.DUNGEON_DATA> GachaBonusOpenedData = new List<DungeonData.DUNGEON_DATA>();

	public int ConsumeItemTypeForGacha { get; set; }

	/// <summary>
	/// Read by GetDappiStar and copied into freeData.totalDappiCount by UpdateFreeData.
	/// </summary>
	public ObscuredInt TotalDappiCount{ get; set; }

	public ObscuredLong uid{ get; set; }
	public ObscuredString fuid{ get; set; }
	public ObscuredLong clearPoint{ get; set; }
	public ObscuredInt weeklyRank{ get; set; }
	public ObscuredInt friendWeeklyRank{ get; set; }

	/// 主にゴールド
	public int coin {
		get
		{
			return (int)this.coin_;
		}
		// The setter does nothing when the value is unchanged. Otherwise it stores the value,
		// tells open dialogs through DialogBroadCast and rebuilds the header, so HeaderAndFooter
		// must already exist whenever coin changes.
		set
		{
			if ((int)this.coin_ != value)
			{
				this.coin_ = value;
				DialogManager.Instance.DialogBroadCast();
				Header header = HeaderAndFooter.Instance.Header;
				header.Initialize();
			}
		}
	}

	public long exp {
		get
		{
			return (long)this.exp_;
		}
		// Unlike the currency setters, this one only stores the value; AddExp rebuilds the header
		// itself after queuing its save.
		set
		{
			if ((long)this.exp_ != value)
			{
				this.exp_ = value;
			}
		}
	}

	/// 有償＋フリージュエルの合計
	public int totalGem {
		get
		{
			return (int)this.totalGem_;
		}
		// Follows the same refresh pattern as coin. totalGem, freeGem and paidGem are separate
		// stores, and none of these setters updates the others.
		set
		{
			if ((int)this.totalGem_ != value)
			{
				this.totalGem_ = value;
				DialogManager.Instance.DialogBroadCast();
				Header header = HeaderAndFooter.Instance.Header;
				header.Initialize();
			}
		}
	}

	/// フリージュエル
	public int freeGem {
		get
		{
			return (int)this.freeGem_;
		}
		set
		{
			if ((int)this.freeGem_ != value)
			{
				this.freeGem_ = value;
				DialogManager.Instance.DialogBroadCast();
				Header header = HeaderAndFooter.Instance.Header;
				header.Initialize();
			}
		}
	}

	/// 有償ジュエル
	public int paidGem {
		get
		{
			return (int)this.paidGem_;
		}
		set
		{
			if ((int)this.paidGem_ != value)
			{
				this.paidGem_ = value;
				DialogManager.Instance.DialogBroadCast();
				Header header = HeaderAndFooter.Instance.Header;
				header.Initialize();
			}
		}
	}

	public int energy {
		get
		{
			return (int)this.energy_;
		}
		// Follows the same refresh pattern as coin. Regeneration timing lives in healingTime and
		// is handled by UpdateEnergy, RefreshEnergy and ConsumeItem, not here.
		set
		{
			if ((int)this.energy_ != value)
			{
				this.energy_ = value;
				DialogManager.Instance.DialogBroadCast();
				Header header = HeaderAndFooter.Instance.Header;
				header.Initialize();
			}
		}
	}

	/// ランク指定したスタミナMAX
	public int GetMaxEnergyByRank(int iRank)
	{
		// Reads the per-rank energy cap from the rank master table; maxEnergy calls this with the
		// rank derived from the current exp.
		return UserRankMaster.GetParamValueByLevel(UserRankMaster.userRankMaster.energy, iRank);
	}

	/// ランク指定したフレンド数MAX
	public int GetMaxFriendByRank(int iRank)
	{
		return UserRankMaster.GetParamValueByLevel(UserRankMaster.userRankMaster.friend, iRank);
	}

	/// ランク指定したアクセサリーMAX
	public int GetMaxAccessoryByRank(int iRank)
	{
		// Adds the extension count on top of the rank value: a rank value of 20 with 5 extensions
		// gives 25.
		return UserRankMaster.GetParamValueByLevel(UserRankMaster.userRankMaster.accessory, iRank) + UserFreeData.freeData.accessoryExtensionCount;
	}

	/// スタミナMAX
	public int maxEnergy
	{
		get
		{
			// Recomputed on every read, because userRank itself is worked out from exp each time.
			return this.GetMaxEnergyByRank(userRank);
		}
	}

	/// フレンドMAX
	public int maxFriend
	{
		get
		{
			return this.GetMaxFriendByRank(userRank);
		}
	}

	/// アクセサリーMAX
	public int maxAccessory
	{
		get
		{
			return this.GetMaxAccessoryByRank(userRank);
		}
	}

	public int emptyShell {
		get
		{
			return (int)this.emptyShell_;
		}
		// Broadcasts to dialogs like coin does but leaves the header untouched; friendPoint
		// follows the same rule.
		set
		{
			if ((int)this.emptyShell_ != value)
			{
				this.emptyShell_ = value;
				DialogManager.Instance.DialogBroadCast();
			}
		}
	}

	public int friendPoint {
		get
		{
			return (int)this.friendPoint_;
		}
		set
		{
			if ((int)this.friendPoint_ != value)
			{
				this.friendPoint_ = value;
				DialogManager.Instance.DialogBroadCast();
			}
		}
	}

	/// 体力回復した時間
	public ObscuredLong healingTime{ get; set; }

	public ObscuredString freeData{ get; set; }
	public ObscuredString selfIntro{ get; set; }
	public ObscuredInt currentAreaId{ get; set; }

	/// 現在のデッキに職を設置してある総数を返す
	public int GetDeckShimobeCount()
	{
		int shimobeCount = 0;
		// This counts only the deck at deckId, clamped to the list. For example, deckId 3 with 5
		// decks gives index 3.
		int deckStart = UserFreeData.freeData.deckId;
		// A negative deckId is raised to 0, but deckEnd is then 0 or less, so nothing is counted:
		// deckId -1 gives start 0, end 0 and a count of 0.
		if (deckStart < 0)
		{
			deckStart = 0;
		}
		int deckEnd = UserFreeData.freeData.deckId + 1;
		// A deckId past the end clamps only deckEnd, which leaves start above end: deckId 7 with 5
		// decks gives start 7, end 5 and a count of 0.
		if (deckEnd > this.deckDataList.Count)
		{
			deckEnd = this.deckDataList.Count;
		}
		for (int i = deckStart; i < deckEnd; i++)
		{
			for (int j = 0; j < deckDataList[i].shimobeList.Count; j++)
			{
				if (this.deckDataList[i].shimobeList[j] != null)
				{
					shimobeCount++;
				}
			}
		}
		return shimobeCount;
	}

	public int GetDeckCount()
	{
		return this.deckDataList.Count;
	}

	/**
	 * 全デッキが格納されたリストから現在のデッキを返す
	 * @return		DeckData	デッキ情報
	 */
	public DeckData GetDeck(int iDeckIndex = -1)
	{
		// An explicit index inside the list wins. -1 or any out-of-range index falls back to the
		// saved current deck, so index 9 with 3 decks returns the current deck. The fallback
		// expects freeData.deckId to be a valid index.
		if (iDeckIndex != -1 && iDeckIndex >= 0 && iDeckIndex < this.deckDataList.Count)
		{
			return this.deckDataList[iDeckIndex];
		}
		else
		{
			return this.deckDataList[UserFreeData.freeData.deckId];
		}
	}

	/**
	 * 対象のidが現在のデッキ内の何番目にあるかを返す
	 * @return		-1	存在しない場合
	 */
	public int GetShimobePosInCurrentDeck(int iShimobeId)
	{
		DeckData deckData = GetDeck();
		for (int i = 0; i < deckData.shimobeList.Count; i++)
		{
			if (deckData.shimobeList[i].shimobeId == iShimobeId)
			{
				return i;
			}
		}
		return -1;
	}

	/**
	 * 対象のidが現在のデッキ内のどのキャラクターのスプライトIDであるかを返す
	 * @return		-1	存在しない場合
	 */
	public int GetCharacterIdInCurrentDeck(int iShimobeId)
	{
		DeckData deckData = GetDeck();
		for (int i = 0; i < deckData.shimobeList.Count; i++)
		{
			if (deckData.shimobeList[i].shimobeId == iShimobeId)
			{
				// shimobeList and charList run parallel by slot, so the slot index of the matching
				// shimobe also picks its character sprite id.
				return deckData.charList[i].charId;
			}
		}
		return -1;
	}

	public int GetCharacterIdInDeck(int iDeckIndex, int iShimobeId)
	{
		// Does the same lookup on a chosen deck. GetDeck falls back to the current deck when
		// iDeckIndex is out of range.
		DeckData deckData = GetDeck(iDeckIndex);
		for (int i = 0; i < deckData.shimobeList.Count; i++)
		{
			if (deckData.shimobeList[i].shimobeId == iShimobeId)
			{
				return deckData.charList[i].charId;
			}
		}
		return -1;
	}

	/**
	 * 現在のデッキから、次にバトルする職のIDを返す
	 * @return		現在のデッキ内の最も一番目にいる職のID
	 * 				いない場合は空を文字列を返す
	 */
	public string GetCurrentThumbnail()
	{
		DeckData deckData = GetDeck();
		string thumb = string.Empty;
		// Takes the ResourceName of the first filled slot; an empty or all-null deck leaves thumb
		// as string.Empty.
		for (int i = 0; i < deckData.shimobeList.Count; i++)
		{
			if (deckData.shimobeList[i] != null)
			{
				thumb = deckData.shimobeList[i].ResourceName;
				break;
			}
		}
		return thumb;
	}

	public ShimobeData GetCurrentShimobeData()
	{
		DeckData deckData = GetDeck();
		// Uses the same first-filled-slot rule as GetCurrentThumbnail and returns null for an
		// empty deck.
		for (int i = 0; i < deckData.shimobeList.Count; i++)
		{
			if (deckData.shimobeList[i] != null)
			{
				return deckData.shimobeList[i];
			}
		}
		return null;
	}

	public int GetShimobeCountInCurrentDeck()
	{
		DeckData deckData = GetDeck();
		int shimobeCount = 0;
		for (int i = 0; i < deckData.shimobeList.Count; i++)
		{
			if (deckData.shimobeList[i] != null)
			{
				shimobeCount++;
				// Every filled slot is counted.
			}
		}
		return shimobeCount;
	}

	public bool GetIsExistsAllShimobeInCurrentDeck(List<int> iShimobeIds)
	{
		DeckData deckData = GetDeck();
		int count = 0;
		// Counts each requested id once, breaking on its first match. One slot can satisfy
		// duplicate request ids: request [5, 5] against a deck holding one 5 counts 2 and returns
		// true. An empty request list also returns true.
		for (int i = 0; i < iShimobeIds.Count; i++)
		{
			for (int j = 0; j < deckData.shimobeList.Count; j++)
			{
				if (deckData.shimobeList[j] != null && iShimobeIds[i] == deckData.shimobeList[j].shimobeId)
				{
					count++;
					break;
				}
			}
		}
		return (count == iShimobeIds.Count);
	}

	/**
	 * 現在のデッキに指定レアリティ以上のキャラが含まれているか
	 * 含まれている場合true
	 * 含まれていない場合false
	 */
	public bool GetIsExistOverRareInCurrentDeck(int iRareLimit)
	{
		DeckData deckData = GetDeck();
		for (int i = 0; i < deckData.shimobeList.Count; i++)
		{
			// The comparison is strictly greater: a limit of 3 is met by rarity 4 but not by
			// rarity 3.
			if (deckData.shimobeList[i] != null && deckData.shimobeList[i].Rarity > iRareLimit)
			{
				return true;
			}
		}
		return false;
	}

	/**
	 * 現在のデッキ所属の指定レア数以上の総合計レア数が含まれているか
	 * 含まれている場合true
	 * 含まれていない場合false
	 */
	public bool GetIsExistOverSumRareInCurrentDeck(int iSumRareLimit)
	{
		DeckData deckData = GetDeck();
		int count = 0;
		for (int i = 0; i < deckData.shimobeList.Count; i++)
		{
			if (deckData.shimobeList[i] != null)
			{
				count += deckData.shimobeList[i].Rarity;
			}
		}
		// Sums the rarities of filled slots and compares strictly: rarities 2, 3 and 4 sum to 9,
		// so a limit of 9 gives false and a limit of 8 gives true.
		return (count > iSumRareLimit);
	}

	public bool GetIsAllUseableShimobeTypeInCurrentDeck(int iShimobeType)
	{
		DeckData deckData = GetDeck();
		// Every slot must have the given type; a deck with no slots returns true.
		for (int i = 0; i < deckData.shimobeList.Count; i++)
		{
			if (deckData.shimobeList[i].ShimobeType != iShimobeType)
			{
				return false;
			}
		}
		return true;
	}

	/**
	 * 指定indexにデッキをセットする
	 */
	public void SetDeck(int index, DeckData deck)
	{
		// Replaces an existing deck; the index must already exist in deckDataList.
		this.deckDataList[index] = deck;
	}
	
	public bool GetIsPlayableHardMode(int iDungeonId)
	{
		// Refuses unknown dungeons, dungeons whose area type is not "normal", and players who have
		// not cleared the first tutorial.
		DungeonData.DUNGEON_DATA dungeonData = DungeonData.GetDungeonDataByDungeonId(iDungeonId);
		if (dungeonData == null)
		{
			return false;
		}
		if (dungeonData.GetAreaType() != "normal")
		{
			return false;
		}
		if (!Scenario.Instance.GetIsClearedFirstTutorial(false))
		{
			return false;
		}
		return (this.GetClearCountByDungeonId(iDungeonId) >= 0);
	}

	/*
	 * 指定したダンジョンのクリア回数を返す
	 */
	public int GetClearCountByDungeonId(int iDungeonId)
	{
		// clearedDungeon holds [dungeonId, count] pairs, and the first pair for the id wins. A
		// missing array or a missing id returns 0, the same value as a pair whose count was reset.
		if (UserFreeData.freeData.clearedDungeon != null)
		{
			for (int i = 0; i < UserFreeData.freeData.clearedDungeon.Length; i++)
			{
				if (iDungeonId == UserFreeData.freeData.clearedDungeon[i][0])
				{
					return UserFreeData.freeData.clearedDungeon[i][1];
				}
			}
		}
		return 0;
	}
	
	public bool GetIs0ClearCountByDungeonId(int iDungeonId)
	{
		// Tells the two kinds of 0 apart. It returns true only when a pair exists with count 0, as
		// DeleteClearCountByDungeonId leaves it; a dungeon with no pair returns false.
		if (UserFreeData.freeData.clearedDungeon != null)
		{
			for (int i = 0; i < UserFreeData.freeData.clearedDungeon.Length; i++)
			{
				if (iDungeonId == UserFreeData.freeData.clearedDungeon[i][0])
				{
					return (UserFreeData.freeData.clearedDungeon[i][1] == 0);
				}
			}
		}
		return false;
	}
	
	public void DeleteClearCountByDungeonId(int iDungeonId)
	{
		// Zeroes the count but keeps the pair, so AddClearedDungeon later reuses that slot instead
		// of appending a new one.
		if (UserFreeData.freeData.clearedDungeon != null)
		{
			for (int i = 0; i < UserFreeData.freeData.clearedDungeon.Length; i++)
			{
				if (iDungeonId == UserFreeData.freeData.clearedDungeon[i][0])
				{
					UserFreeData.freeData.clearedDungeon[i][1] = 0;
					break;
				}
			}
		}
	}

	public void DeleteClearCountByAreaId(int iAreaId)
	{
		// Collects the area's dungeons with the fifth argument set to true, unlike
		// GetClearCountByAreaId, and resets only those whose count is above 0.
		List<DungeonData.DUNGEON_DATA> dungeonDatas = DungeonData.GetDungeonDatasByAreaId(iAreaId, 0, false, 0, true, 0L);
		for (int i = 0; i < dungeonDatas.Count; i++)
		{
			if (this.GetClearCountByDungeonId(dungeonDatas[i].dungeonId) > 0)
			{
				this.DeleteClearCountByDungeonId(dungeonDatas[i].dungeonId);
			}
		}
	}

	public int GetClearCountByAreaId(int iAreaId, long iTargetTimeAtChallenge = 0L)
	{
		int clearCount = 0;
		// Counts dungeons cleared at least once, not the sum of their counts: counts 3, 0 and 1
		// give 2.
		List<DungeonData.DUNGEON_DATA> dungeonDatas = DungeonData.GetDungeonDatasByAreaId(iAreaId, 0, false, 0, false, iTargetTimeAtChallenge);
		for (int i = 0; i < dungeonDatas.Count; i++)
		{
			if (this.GetClearCountByDungeonId(dungeonDatas[i].dungeonId) > 0)
			{
				clearCount++;
			}
		}
		return clearCount;
	}

	public int GetClearCountByAddedClear(int iDungeonId)
	{	
		NetLog.Log.d("MyStatus.AddClearedDungeon", iDungeonId);
		// Returns 1 for a missing array or a zero count. Returns 2 or 3 when the stored count is 1
		// or 2 and equals the selected difficulty. In every other case it returns 0, for example a
		// stored 2 with difficulty 0. Nothing is written.
		int addedClearCount = 0;
		
		//ダンジョン有無の確認
		if (UserFreeData.freeData.clearedDungeon == null)
		{ //ダンジョンなし
			addedClearCount = 1;
		}
		else
		{ //ダンジョンあり
			
			//クリアダンジョンテーブルにそもそも存在していない場合は
			if(this.GetClearCountByDungeonId(iDungeonId) == 0 )
			{
				addedClearCount = 1;
			}

			//クリアダンジョンテーブルに存在しているが、クリアランク以下の場合は
			for (int i = 0; i < UserFreeData.freeData.clearedDungeon.Length; i++)
			{
				if (iDungeonId == UserFreeData.freeData.clearedDungeon[i][0])
				{
					// status.DungeonManager is the instance field on the shared object, the same
					// one AddClearedDungeon reads.
					if ( UserFreeData.freeData.clearedDungeon[i][1] == 1 && status.DungeonManager.GetSelectedDifficulty() == 1)
					{
						addedClearCount = 2;
					}
					else if( UserFreeData.freeData.clearedDungeon[i][1] == 2 && status.DungeonManager.GetSelectedDifficulty() == 2)
					{
						addedClearCount = 3;
					}
				}
			}
		}
		return addedClearCount;
	}

	/*
	 * クリアしたダンジョンを「クリアした事がある一覧」に追加
	 */
	public void AddClearedDungeon(int iAreaId)
	{
		// iAreaId is matched against the dungeon-id slot of each clearedDungeon pair, just as
		// GetClearCountByDungeonId does.
		NetLog.Log.d("MyStatus.AddClearedDungeon", iAreaId);
		//ダンジョン有無の確認
		if (UserFreeData.freeData.clearedDungeon == null)
		{ //ダンジョンなし
			// When there is no array at all, the first pair is created at 1, and the difficulty
			// step below is not applied in this call.
			UserFreeData.freeData.clearedDungeon = new int[1][];
			UserFreeData.freeData.clearedDungeon[0] = new int[2]{iAreaId, 1};
		}
		else
		{ //ダンジョンあり
			//既にクリアしているか
			if (this.GetClearCountByDungeonId(iAreaId) == 0)
			{ //ダンジョンクリアなし
				// A pair that was reset to 0 is reused and set to 1. When there is no pair, a new
				// [id, 1] is appended by copying into an array one element longer.
				if (this.GetIs0ClearCountByDungeonId(iAreaId))
				{
					for (int i = 0; i < UserFreeData.freeData.clearedDungeon.Length; i++)
					{
						if (iAreaId == UserFreeData.freeData.clearedDungeon[i][0])
						{
							UserFreeData.freeData.clearedDungeon[i][1] = 1;
							break;
						}
					}
				}
				else
				{
					int[][] temporaryArray = new int[UserFreeData.freeData.clearedDungeon.Length + 1][];
					Array.Copy(UserFreeData.freeData.clearedDungeon, temporaryArray, UserFreeData.freeData.clearedDungeon.Length);
					UserFreeData.freeData.clearedDungeon = temporaryArray;
					UserFreeData.freeData.clearedDungeon[UserFreeData.freeData.clearedDungeon.Length - 1] = new int[2]{iAreaId, 1};
				}
			}

			// The count then climbs one step only when the run's difficulty equals the stored
			// count. A new dungeon cleared at difficulty 1 is appended as 1 and raised to 2 in the
			// same call, while a stored 1 cleared at difficulty 2 stays 1.
			for (int i = 0; i < UserFreeData.freeData.clearedDungeon.Length; i++)
			{
				if (iAreaId == UserFreeData.freeData.clearedDungeon[i][0])
				{
					if ( UserFreeData.freeData.clearedDungeon[i][1] == 1 && status.DungeonManager.GetSelectedDifficulty() == 1)
					{
						UserFreeData.freeData.clearedDungeon[i][1]+=1;
					}
					else if( UserFreeData.freeData.clearedDungeon[i][1] == 2 && status.DungeonManager.GetSelectedDifficulty() == 2)
					{
						UserFreeData.freeData.clearedDungeon[i][1]+=1;
					}
				}
			}
		}
	}
	/*
	 * 指定IDのダンジョンを遊んだ事があるかを返す
	 * @return		すでに遊んだことがある場合は	true
	 * 				遊んだことがない場合は			false
	 */
	public bool GetIsPlayedByDungeonId(int iAreaId)
	{
		if (UserFreeData.freeData.playedDungeon != null)
		{
			// playedDungeon is a flat list of ids; a missing array means nothing has been played.
			for (int i = 0; i < UserFreeData.freeData.playedDungeon.Length; i++)
			{
				if (iAreaId == UserFreeData.freeData.playedDungeon[i])
				{
					return true;
				}
			}
		}
		return false;
	}
	
	/*
	 * 指定IDのダンジョンを遊んだ事がある一覧に加える
	 * @return		ステージを追加した場合はtrue
	 * 				追加しなかった場合はfalse
	 */
	public bool AddPlayedDungeon(int iDungeonId)
	{
		NetLog.Log.d("MyStatus.AddPlayedDungeon...", iDungeonId);
		bool isAdded = false;
		// Appends only unseen ids, by copying into an array one element longer. The return value
		// tells callers whether anything changed.
		if (!this.GetIsPlayedByDungeonId(iDungeonId))
		{
			int[] temporaryArray = new int[UserFreeData.freeData.playedDungeon.Length + 1];
			Array.Copy(UserFreeData.freeData.playedDungeon, temporaryArray, UserFreeData.freeData.playedDungeon.Length);
			UserFreeData.freeData.playedDungeon = temporaryArray;
			UserFreeData.freeData.playedDungeon[UserFreeData.freeData.playedDungeon.Length - 1] = iDungeonId;
			isAdded = true;
		}
		return isAdded;
	}

	public long GetUrgencyTimeByAreaId(int iAreaId)
	{
		// urgencyTimes holds [areaId, epoch ms] pairs. A missing pair gives -1, while a pair
		// cleared by RemoveUrgencyTimeByAreaId gives 0.
		if (UserFreeData.freeData.urgencyTimes != null)
		{
			for (int i = 0; i < UserFreeData.freeData.urgencyTimes.Length; i++)
			{
				if (iAreaId == UserFreeData.freeData.urgencyTimes[i][0])
				{
					return UserFreeData.freeData.urgencyTimes[i][1];
				}
			}
		}
		return -1;
	}

	public void RemoveUrgencyTimeByAreaId(int iAreaId)
	{
		// Zeroes the time instead of removing the pair, so AddUrgencyTime later overwrites the
		// same pair.
		if (UserFreeData.freeData.urgencyTimes != null)
		{
			for (int i = 0; i < UserFreeData.freeData.urgencyTimes.Length; i++)
			{
				if (iAreaId == UserFreeData.freeData.urgencyTimes[i][0])
				{
					UserFreeData.freeData.urgencyTimes[i][1] = 0;
					break;
				}
			}
		}
	}

	public int GetItemExchangedCountById(int iItemExchangeId)
	{
		// itemExchangeCount holds [exchangeId, count] pairs. -1 means no pair yet, which
		// AddItemExchangedCount uses to decide whether to append.
		if (UserFreeData.freeData.itemExchangeCount != null)
		{
			for (int i = 0; i < UserFreeData.freeData.itemExchangeCount.Length; i++)
			{
				if (iItemExchangeId == UserFreeData.freeData.itemExchangeCount[i][0])
				{
					return UserFreeData.freeData.itemExchangeCount[i][1];
				}
			}
		}
		return -1;
	}

	/** 指定交換IDの残交換可能回数を返す */
	public int GetEnableItemExchangeCountById(int iItemExchangeId)
	{
		// Returns the master count minus the used count, after clamping the used count into
		// 0..master. Master 5 with no pair gives 5, and master 5 with 7 used gives 0.
		int iExchangeCount = ItemExchangeMaster.GetItemExchangeCountById(iItemExchangeId);
		int iExchangedCount = this.GetItemExchangedCountById(iItemExchangeId);

		if (iExchangedCount < 0)
		{
			iExchangedCount = 0;
		}
		else if (iExchangedCount > iExchangeCount)
		{
			iExchangedCount = iExchangeCount;
		}

		return iExchangeCount - iExchangedCount;
	}
	
	public void AddItemExchangedCount(int iItemExchangeId, int iAddCount)
	{
		NetLog.Log.d("MyStatus.AddItemExchangedCount", iItemExchangeId);
		// Creates the array, appends a new [id, iAddCount] pair, or adds iAddCount to the existing
		// count.
		if (UserFreeData.freeData.itemExchangeCount == null)
		{
			UserFreeData.freeData.itemExchangeCount = new int[1][];
			UserFreeData.freeData.itemExchangeCount[0] = new int[2]{iItemExchangeId, iAddCount};
		}
		else
		{
			if (this.GetItemExchangedCountById(iItemExchangeId) == -1)
			{
				int[][] temporaryArray = new int[UserFreeData.freeData.itemExchangeCount.Length + 1][];
				Array.Copy(UserFreeData.freeData.itemExchangeCount, temporaryArray, UserFreeData.freeData.itemExchangeCount.Length);
				UserFreeData.freeData.itemExchangeCount = temporaryArray;
				UserFreeData.freeData.itemExchangeCount[UserFreeData.freeData.itemExchangeCount.Length - 1] = new int[2]{iItemExchangeId, iAddCount};
			}
			else
			{
				for (int i = 0; i < UserFreeData.freeData.itemExchangeCount.Length; i++)
				{
					if (iItemExchangeId == UserFreeData.freeData.itemExchangeCount[i][0])
					{
						UserFreeData.freeData.itemExchangeCount[i][1] += iAddCount;
					}
				}
			}
		}
	}

	// 期限がない場合のアイテムの交換回数をリセットする
	public void ResetNotExistTimeItemExchangedCount()
	{
		// Resets only pairs whose exchange has both startDate and endDate at 0. Pairs with unknown
		// master data or with a date range keep their counts.
		if (UserFreeData.freeData.itemExchangeCount != null)
		{
			for (int i = 0; i < UserFreeData.freeData.itemExchangeCount.Length; i++)
			{
				ItemExchangeMaster.ITEM_EXCHANGE_DATA data = ItemExchangeMaster.GetItemExchangeDataById(UserFreeData.freeData.itemExchangeCount[i][0]);
				if (data != null
					&& data.startDate == 0 && data.endDate == 0)
				{
					UserFreeData.freeData.itemExchangeCount[i][1] = 0;
				}
			}
		}
	}

	public long GetLastItemExchangeDate()
	{
		return UserFreeData.freeData.itemExchangeResetDate;
	}

	public void SetLastItemExchangeDate()
	{
		// Stores the current epoch milliseconds, which GetIsChangeItemExchangeMonth compares
		// against.
		UserFreeData.freeData.itemExchangeResetDate = APIBase.GetEpochMills();
	}

	/** 交換所が月を跨ぐか */
	public bool GetIsChangeItemExchangeMonth()
	{
		// 0 means no reset was ever recorded, and that is reported as no month change.
		if (this.GetLastItemExchangeDate() == 0)
		{
			return false;
		}
		// Compares the year and month of now with those of the stored time. A reset stored on the
		// last day of one month therefore reads as changed on the next day.
		return (SGUtils.GetYearAndMonthByMilliSeconds(APIBase.GetEpochMills()) != SGUtils.GetYearAndMonthByMilliSeconds(this.GetLastItemExchangeDate()));
	}
	
	public void AddWinCount(){
		UserFreeData.freeData.wincount++;
	}
	
	public void AddLoseCount(){
		UserFreeData.freeData.losecount++;
	}

	/*
	 * 危険なエリアにして、現在の時間を登録する
	 */
	public long AddUrgencyTime(int iAreaId)
	{
		NetLog.Log.d("MyStatus.AddUrgencyTime...", iAreaId);
		// One timestamp is taken, then both stored and returned, so the caller sees exactly the
		// value that was saved.
		long iEpochMills = APIBase.GetEpochMills();
		if (UserFreeData.freeData.urgencyTimes == null)
		{
			UserFreeData.freeData.urgencyTimes = new long[1][];
			UserFreeData.freeData.urgencyTimes[0] = new long[2]{iAreaId, iEpochMills};
		}
		else
		{
			// -1 means there is no pair. A pair zeroed by RemoveUrgencyTimeByAreaId returns 0 and
			// is overwritten in place.
			if (this.GetUrgencyTimeByAreaId(iAreaId) == -1)
			{
				long[][] temporaryArray = new long[UserFreeData.freeData.urgencyTimes.Length + 1][];
				Array.Copy(UserFreeData.freeData.urgencyTimes, temporaryArray, UserFreeData.freeData.urgencyTimes.Length);
				UserFreeData.freeData.urgencyTimes = temporaryArray;
				UserFreeData.freeData.urgencyTimes[UserFreeData.freeData.urgencyTimes.Length - 1] = new long[2]{iAreaId, iEpochMills};
			}
			else
			{
				for (int i = 0; i < UserFreeData.freeData.urgencyTimes.Length; i++)
				{
					if (iAreaId == UserFreeData.freeData.urgencyTimes[i][0])
					{
						UserFreeData.freeData.urgencyTimes[i][1] = iEpochMills;
						break;
					}
				}
			}
		}
		return iEpochMills;
	}

	public bool GetIsShownAutoPickup(int iPickupId)
	{
		for (int i = 0; i < UserFreeData.freeData.shownAutoPickup.Length; i++)
		{
			if (UserFreeData.freeData.shownAutoPickup[i] == iPickupId)
			{
				return true;
			}
		}
		return false;
	}

	/*
	 * ピックアップIdを「一度表示したリスト」に追加
	 */
	public bool AddShownAutoPickup(int iPickupId)
	{
		if (this.GetIsShownAutoPickup(iPickupId))
		{
			return false;
		}

		//一度表示したリストにない場合のみ追加する
		int[] temporaryArray = new int[UserFreeData.freeData.shownAutoPickup.Length + 1];
		// Copies into an array one element longer, writes the new id into the last slot, and then
		// swaps the new array in.
		Array.Copy(UserFreeData.freeData.shownAutoPickup, temporaryArray, UserFreeData.freeData.shownAutoPickup.Length);
		temporaryArray[UserFreeData.freeData.shownAutoPickup.Length] = iPickupId;
		UserFreeData.freeData.shownAutoPickup = temporaryArray;
		return true;
	}

	public bool GetIsShownByEnemyId(int iEnemyId)
	{
		if (UserFreeData.freeData.shownEnemyId != null)
		{
			for (int i = 0; i < UserFreeData.freeData.shownEnemyId.Length; i++)
			{
				if (iEnemyId == UserFreeData.freeData.shownEnemyId[i])
				{
					return true;
				}
			}
		}
		return false;
	}

	/*
	 * 敵キャラIdを「一度発見したリスト」に追加
	 */
	public bool AddShownEnemy(int iEnemyId)
	{
		NetLog.Log.d("MyStatus.AddShownEnemy...", iEnemyId);
		bool isAdded = false;
		if (!this.GetIsShownByEnemyId(iEnemyId))
		{
			//一度発見したリストにない場合のみ追加する
			int[] temporaryArray;
			// A missing shownEnemyId array is started at length 1 instead of being copied;
			// AddShownItem follows the same pattern.
			if (UserFreeData.freeData.shownEnemyId != null)
			{
				temporaryArray = new int[UserFreeData.freeData.shownEnemyId.Length + 1];
				Array.Copy(UserFreeData.freeData.shownEnemyId, temporaryArray, UserFreeData.freeData.shownEnemyId.Length);
			}
			else
			{
				temporaryArray = new int[1];
			}
			UserFreeData.freeData.shownEnemyId = temporaryArray;
			UserFreeData.freeData.shownEnemyId[UserFreeData.freeData.shownEnemyId.Length - 1] = iEnemyId;
			isAdded = true;
		}
		return isAdded;
	}

	public long GetNextPlayedDungeonLeftTime(int iDungeonId)
	{
		if (UserFreeData.freeData.playedDungeonTimes != null)
		{
			for (int i = 0; i < UserFreeData.freeData.playedDungeonTimes.Length; i++)
			{
				if (iDungeonId == UserFreeData.freeData.playedDungeonTimes[i].id)
				{
					DungeonData.DUNGEON_DATA data = DungeonData.GetDungeonDataByDungeonId(iDungeonId);
					if (data != null)
					{
						// Takes the time elapsed since the stored play. nextTime is multiplied by
						// 60 * 1000, so it is treated as minutes. With nextTime 30 and a play 10
						// minutes ago, the result is 1,800,000 − 600,000 = 1,200,000 ms, and it
						// turns negative once the wait has passed.
						long iSa = APIBase.GetEpochMills() - UserFreeData.freeData.playedDungeonTimes[i].playedTime;
						long iLeft = (data.nextTime * 60 * 1000) - iSa; 
						return iLeft;
					}
				}
			}
		}
		// Returns 0 when there is no record or the dungeon is unknown; GetPlayableFortuneSlipCount
		// treats 0 as playable.
		return 0;
	}

	public delegate void OnSavedNewsId();
	/// <summary>
	/// Holds one callback only, so each UpdateNewsId call replaces one left from an earlier call.
	/// </summary>
	OnSavedNewsId OnSavedNewsIdDelegate;

	public bool GetIsExistNewNews()
	{
		// Any difference from the current news id counts, not only a newer id.
		return (UserFreeData.freeData.newsId != NewsList.GetCurrentNewsId());
	}

	public void UpdateNewsId(OnSavedNewsId iOnSavedNewsId)
	{
		this.OnSavedNewsIdDelegate = iOnSavedNewsId;

		// When the id changed, it is stored, the deck and shimobe lists are copied into freeData,
		// and the save runs; the callback then fires from OnUpdatedNewsId. When nothing changed,
		// the callback runs at once.
		if (UserFreeData.freeData.newsId != NewsList.GetCurrentNewsId())
		{
			UserFreeData.freeData.newsId = NewsList.GetCurrentNewsId();
			this.UpdateFreeData();
			APIUserSave.Exec("MyStatus.UpdateNewsId", null, OnUpdatedNewsId);
		}
		else
		{
			if (this.OnSavedNewsIdDelegate != null)
			{
				this.OnSavedNewsIdDelegate();
			}
		}
	}

	private void OnUpdatedNewsId(bool iSuccess)
	{
		// Runs the stored callback whether or not the save succeeded.
		if (this.OnSavedNewsIdDelegate != null)
		{
			this.OnSavedNewsIdDelegate();
		}
	}

	public bool GetIsShownByItemId(int iItemId)
	{
		if (UserFreeData.freeData.shownItemIds != null)
		{
			for (int i = 0; i < UserFreeData.freeData.shownItemIds.Length; i++)
			{
				if (iItemId == UserFreeData.freeData.shownItemIds[i])
				{
					return true;
				}
			}
		}
		return false;
	}

	/*
	 * アイテムIdを「一度発見したリスト」に追加
	 */
	public bool AddShownItem(int iItemId)
	{
		NetLog.Log.d("MyStatus.AddShownItem...", iItemId);
		bool isAdded = false;
		if (!this.GetIsShownByItemId(iItemId))
		{
			//一度発見したリストにない場合のみ追加する
			int[] temporaryArray;
			if (UserFreeData.freeData.shownItemIds != null)
			{
				temporaryArray = new int[UserFreeData.freeData.shownItemIds.Length + 1];
				Array.Copy(UserFreeData.freeData.shownItemIds, temporaryArray, UserFreeData.freeData.shownItemIds.Length);
			}
			else
			{
				temporaryArray = new int[1];
			}
			UserFreeData.freeData.shownItemIds = temporaryArray;
			UserFreeData.freeData.shownItemIds[UserFreeData.freeData.shownItemIds.Length - 1] = iItemId;
			isAdded = true;
		}
		return isAdded;
	}

	public int GetItemListBadgeCount()
	{
		int count = 0;
		
		//Itemを持っているかどうか
		for (int i = 0; i < status.itemDataList.Count; i++)
		{
			// Counts held item entries whose id is not yet in shownItemIds; status.itemDataList is
			// this instance's own list.
			if (!this.GetIsShownByItemId(status.itemDataList[i].id))
			{
				count++;
			}
		}
		
		return count;
	}

	public int GetPlayableFortuneSlipCount(bool iWithThinkGold)
	{
		// Loads the dungeons of the area set in SystemSettings.Parameters.FORTUNESLIP_AREAID.
		List<DungeonData.DUNGEON_DATA> dungeonDatas = DungeonData.GetDungeonDatasByAreaId(SystemSettings.Parameters.FORTUNESLIP_AREAID, 0, true);
		int playableCount = 0;
		for (int i = 0; i < dungeonDatas.Count; i++)
		{
			long iLeft = status.GetNextPlayedDungeonLeftTime(dungeonDatas[i].dungeonId);
			// A dungeon is playable when it has no wait or its wait has run out; with
			// iWithThinkGold, the current coin must also cover its price. Three dungeons, one
			// still waiting and one priced above coin, give 1 with the gold check and 2 without.
			if (dungeonDatas[i].nextTime == 0 || iLeft <= 0)
			{
				if (iWithThinkGold)
				{
					if (this.coin >= dungeonDatas[i].price)
					{
						playableCount++;
					}
				}
				else
				{
					playableCount++;
				}
			}
		}
		return playableCount;
	}

	/// <summary>
	/// One row of the waiting list. It is a separate type from DungeonData.DUNGEON_DATA despite the
	/// shared name.
	/// </summary>
	public struct DUNGEON_DATA
	{
		public int DungeonId;
		public string DungeonName;
		public long NextLeftTime;
	}
	public List<DUNGEON_DATA> GetWaitNextPlayDungeonList()
	{
		List<DUNGEON_DATA> waitDungeons = new List<DUNGEON_DATA>();
		if (UserFreeData.freeData.playedDungeonTimes == null)
		{
			return waitDungeons;
		}
	
		for (int i = 0; i < UserFreeData.freeData.playedDungeonTimes.Length; i++)
		{
			DungeonData.DUNGEON_DATA dungeonData = DungeonData.GetDungeonDataByDungeonId(UserFreeData.freeData.playedDungeonTimes[i].id);
			if (dungeonData != null)
			{
				// Uses the same remaining-time formula as GetNextPlayedDungeonLeftTime, and lists
				// only dungeons still waiting.
				long iSa = APIBase.GetEpochMills() - UserFreeData.freeData.playedDungeonTimes[i].playedTime;
				long iLeft = (dungeonData.nextTime * 60 * 1000) - iSa; 
				if (iLeft > 0)
				{
					DUNGEON_DATA dungeonInfo = new DUNGEON_DATA();
					dungeonInfo.DungeonId = UserFreeData.freeData.playedDungeonTimes[i].id;
					dungeonInfo.NextLeftTime = iLeft;
					// Looks the dungeon up again to fill in its name; DungeonName stays null if
					// that lookup fails.
					DungeonData.DUNGEON_DATA dData = DungeonData.GetDungeonDataByDungeonId(dungeonInfo.DungeonId);
					if (dData != null)
					{
						dungeonInfo.DungeonName = dData.dungeonName;
					}
					waitDungeons.Add(dungeonInfo);
				}
			}
		}
		return waitDungeons;
	}

	/// ダンジョンを最後に遊んだ時間を登録する
	public bool AddLastPlayedDungeonTime(int iDungeonId)
	{
		NetLog.Log.d("MyStatus.AddLastPlayedDungeonTime...", iDungeonId);
		bool isAdded = false;
		DungeonData.DUNGEON_DATA data = DungeonData.GetDungeonDataByDungeonId(iDungeonId);
		// Dungeons with nextTime 0 have no wait and unknown ids have no data, so neither gets a
		// record, and both return false.
		if (data != null)
		{
			if (data.nextTime == 0)
			{
				return false;
			}
		}
		else
		{
			return false;
		}

		bool isAlready = false;
		if (UserFreeData.freeData.playedDungeonTimes != null)
		{
			for (int i = 0; i < UserFreeData.freeData.playedDungeonTimes.Length; i++)
			{
				if (iDungeonId == UserFreeData.freeData.playedDungeonTimes[i].id)
				{
					isAlready = true;
					break;
				}
			}
		}

		// Returns true only when a new record is appended. An existing record just gets its time
		// refreshed, and the method then returns false.
		if (!isAlready)
		{
			//一度もこのダンジョンを開始していない
			UserFreeData.PLAYEDDUNGEONTIME_DATA[] temporaryArray;
			if (UserFreeData.freeData.playedDungeonTimes != null)
			{
				temporaryArray = new UserFreeData.PLAYEDDUNGEONTIME_DATA[UserFreeData.freeData.playedDungeonTimes.Length + 1];
				Array.Copy(UserFreeData.freeData.playedDungeonTimes, temporaryArray, UserFreeData.freeData.playedDungeonTimes.Length);
			}
			else
			{
				temporaryArray = new UserFreeData.PLAYEDDUNGEONTIME_DATA[1];
			}
			UserFreeData.PLAYEDDUNGEONTIME_DATA playedDungeonTime = new UserFreeData.PLAYEDDUNGEONTIME_DATA();
			playedDungeonTime.id = iDungeonId;
			playedDungeonTime.playedTime = APIBase.GetEpochMills();

			UserFreeData.freeData.playedDungeonTimes = temporaryArray;
			UserFreeData.freeData.playedDungeonTimes[UserFreeData.freeData.playedDungeonTimes.Length - 1] = playedDungeonTime;
			isAdded = true;
		}
		else
		{
			if (UserFreeData.freeData.playedDungeonTimes != null)
			{
				for (int i = 0; i < UserFreeData.freeData.playedDungeonTimes.Length; i++)
				{
					if (iDungeonId == UserFreeData.freeData.playedDungeonTimes[i].id)
					{
						//このダンジョンは過去に挑戦したことがある
						UserFreeData.freeData.playedDungeonTimes[i].playedTime = APIBase.GetEpochMills();
						break;
					}
				}
			}
		}
		return isAdded;
	}

	/// エリアを最後にクリアした時間を登録する
	public void AddLastClearedAreaTime(int iAreaId)
	{
		NetLog.Log.d("MyStatus.AddLastClearedAreaTime...", iAreaId);
		DungeonData.AREA_DATA data = DungeonData.GetAreaDataByAreaId(iAreaId);
		if (data == null)
		{
			return;
		}
		// The stored value is the start string of the area's current cycle, not the moment of the
		// clear; an empty string skips recording.
		string iClearedTime = DungeonData.GetCycleAreaCurrentStartDate(data);
		if (string.IsNullOrEmpty(iClearedTime))
		{
			return;
		}

		bool isAlready = false;
		if (UserFreeData.freeData.clearedAreaTimes != null)
		{
			for (int i = 0; i < UserFreeData.freeData.clearedAreaTimes.Length; i++)
			{
				if (iAreaId == UserFreeData.freeData.clearedAreaTimes[i].id)
				{
					isAlready = true;
					break;
				}
			}
		}

		// A new area appends a record by copying into an array one element longer; a known area
		// has its string overwritten.
		if (!isAlready)
		{
			//一度もこのエリアをクリアしていない
			UserFreeData.CLEAREDAREATIME_DATA[] temporaryArray;
			if (UserFreeData.freeData.clearedAreaTimes != null)
			{
				temporaryArray = new UserFreeData.CLEAREDAREATIME_DATA[UserFreeData.freeData.clearedAreaTimes.Length + 1];
				Array.Copy(UserFreeData.freeData.clearedAreaTimes, temporaryArray, UserFreeData.freeData.clearedAreaTimes.Length);
			}
			else
			{
				temporaryArray = new UserFreeData.CLEAREDAREATIME_DATA[1];
			}
			UserFreeData.CLEAREDAREATIME_DATA clearedAreaTime = new UserFreeData.CLEAREDAREATIME_DATA();
			clearedAreaTime.id = iAreaId;
			clearedAreaTime.clearedTime = iClearedTime;

			UserFreeData.freeData.clearedAreaTimes = temporaryArray;
			UserFreeData.freeData.clearedAreaTimes[UserFreeData.freeData.clearedAreaTimes.Length - 1] = clearedAreaTime;
		}
		else
		{
			if (UserFreeData.freeData.clearedAreaTimes != null)
			{
				for (int i = 0; i < UserFreeData.freeData.clearedAreaTimes.Length; i++)
				{
					if (iAreaId == UserFreeData.freeData.clearedAreaTimes[i].id)
					{
						//このエリアは過去にクリアしたことがある
						UserFreeData.freeData.clearedAreaTimes[i].clearedTime = iClearedTime;
						break;
					}
				}
			}
		}
	}

	public string GetLastClearedAreaTime(int iAreaId)
	{
		NetLog.Log.d("GetLastClearedAreaTime.AddLastClearedAreaTime...", iAreaId);
		if (UserFreeData.freeData.clearedAreaTimes != null)
		{
			for (int i = 0; i < UserFreeData.freeData.clearedAreaTimes.Length; i++)
			{
				if (iAreaId == UserFreeData.freeData.clearedAreaTimes[i].id)
				{
					return UserFreeData.freeData.clearedAreaTimes[i].clearedTime;
				}
			}
		}
		
		// Returns string.Empty when the area has no record.
		return string.Empty;
	}
		
	/** 現在のランク */
	public int userRank {
		get {
			// Worked out from exp through UserRankMaster on every read.
			return this.GetUserRankByExp();
		}
	}
	
	/** ランクアップしているか。 */
	public bool GetIsUserRankUp()
	{
		// Passes the star sum to GetUserRankByExp and compares the result with the rank for one
		// less. It is therefore true only when the last star crossed a rank boundary. With a star
		// sum of 0 the lower value is -1, which GetUserRankByExp replaces with the current exp.
		int iNowStar = this.GetSumStarCount();
		int iBeforeStar = iNowStar  - 1;
		int iNowRank = this.GetUserRankByExp(iNowStar);
		int iBeforeRank = this.GetUserRankByExp(iBeforeStar);
		
		return (iNowRank > iBeforeRank);		
	}

	public bool CheckUserRankUp(int afterStar)
	{
		// Makes the same one-step comparison for a value the caller passes in.
		int iAfterStar = afterStar;
		int iBeforeStar = iAfterStar - 1;
		int iAfterRank = this.GetUserRankByExp(iAfterStar);
		int iBeforeRank = this.GetUserRankByExp(iBeforeStar);
		
		return (iAfterRank > iBeforeRank);		
	}

	public int GetUserRankByExp(long iExp = -1)
	{
		// -1 is the sentinel for using the player's own exp.
		if (iExp == -1)
		{
			iExp = this.exp;
		}
		return UserRankMaster.GetUserRankByExp(iExp);
	}

	public long GetNextExpByUserRank(int userRank)
	{
		return UserRankMaster.GetNextExpByUserRank(userRank);
	}

	public long GetBaseExpByUserRank(int userRank)
	{
		return UserRankMaster.GetBaseExpByUserRank(userRank);
	}
	
	/*
	 * クリア済みシナリオの一覧をリセットする
	 */
	public void ResetAllCelaredScenario()
	{
		// Empties the list in place.
		UserFreeData.freeData.clearedScenario.Clear();
	}

	public bool GetIsCelardByScenarioId(int iScenarioId)
	{
		for (int i = 0; i < UserFreeData.freeData.clearedScenario.Count; i++)
		{
			if (iScenarioId == UserFreeData.freeData.clearedScenario[i])
			{
				return true;
			}
		}
		return false;
	}

	public bool GetIsAllClearedByScenarioId(int[] iScenarioIds)
	{
		// Every id must be cleared; an empty array returns true.
		for (int i = 0; i < iScenarioIds.Length; i++)
		{
			if (!this.GetIsCelardByScenarioId(iScenarioIds[i]))
			{
				return false;
			}
		}
		return true;
	}

	public void ClearScenario(int[] iScenarioIds)
	{
		for (int i = 0; i < iScenarioIds.Length; i++)
		{
			// Skips ids already present, so repeated clears do not add duplicate entries.
			if (UserFreeData.freeData.clearedScenario.IndexOf(iScenarioIds[i]) == -1)
			{
				UserFreeData.freeData.clearedScenario.Add(iScenarioIds[i]);
			}
		}
	}

	public int GetClearedCountByAreaId(int iAreaId, bool iIsStarDungeonOnly, int iChallengeType, bool iIsCheckPlayable, bool iIsThinkDoubleClear, int iDifficulty = 0)
	{
		// Picks the area's dungeons with the given filters and counts them with the bool overload.
		// There, iDifficulty drops any dungeon whose count is not above it.
		List<DungeonData.DUNGEON_DATA> dungeonDatas = DungeonData.GetDungeonDatasByAreaId(iAreaId, iChallengeType, iIsCheckPlayable, iDifficulty);
		return this.GetClearedCountByDungeonDatas(dungeonDatas, iIsStarDungeonOnly, iChallengeType, iIsThinkDoubleClear, iDifficulty);
	}

	public bool GetIsAllClearedByAreaIdAndDifficulty(int iAreaId, int iDifficulty)
	{
		// The int overload counts once each dungeon whose stored count is above iDifficulty. The
		// area counts as all cleared when that count reaches the list size, which an empty list
		// always does.
		List<DungeonData.DUNGEON_DATA> dungeonDatas = DungeonData.GetDungeonDatasByAreaId(iAreaId, 0, true, iDifficulty);
		int iCount = this.GetClearedCountByDungeonDatas(dungeonDatas, false, 0, iDifficulty);
		return (iCount >= dungeonDatas.Count);
	}

	public bool GetIsClearedBossByDifficulty(int iAreaId, int iDifficulty)
	{
		// Sums the stored counts of star dungeons whose count is above iDifficulty. At difficulty
		// 1, a star dungeon with count 2 gives 2, which meets 1 + 1; one with count 1 is dropped
		// and gives 0.
		int iCount = this.GetClearedCountByAreaId(iAreaId, true, 0, false, true, iDifficulty);
		return (iCount >= 1 && iCount >= iDifficulty + 1);
	}

	public struct CLEARED_DATA
	{
		public int TotalCount;
		public int ClearedCount;
	}
	public CLEARED_DATA GetClearedDataByAreaId(int iAreaId, int iDifficulty = 0)
	{
		CLEARED_DATA clearedData = new CLEARED_DATA();
		List<DungeonData.DUNGEON_DATA> dungeonDatas = DungeonData.GetDungeonDatasByAreaId(iAreaId, 0, false, iDifficulty);
		clearedData.TotalCount = dungeonDatas.Count;
		// Every area other than id 1 triples its total, and ClearedCount sums stored counts. An
		// area of 4 dungeons with counts 3, 2, 0 and 1 at difficulty 0 gives 6 of 12.
		if (iAreaId != 1)
		{
			clearedData.TotalCount = clearedData.TotalCount * 3;
		}
		clearedData.ClearedCount = GetClearedCountByDungeonDatas(dungeonDatas, false, 0, true, iDifficulty);

		return clearedData;
	}
		
	public bool GetIsNextClearNormalByClearDungeon(int iDungeonId)
	{
		DungeonData.DUNGEON_DATA dungeon = DungeonData.GetDungeonDataByDungeonId(iDungeonId);
		if (dungeon != null)
		{
			// True only for a star dungeon whose area has not yet met the difficulty 0 boss
			// condition.
			if (!GetIsClearedBossByDifficulty(dungeon.areaId, 0) && dungeon.star)
			{
				return true;
			}
		}
		return false;
	}

	/// 指定難易度でボスをクリアしたノーマルエリアの数
	public int GetClearedNormalAreaCountByDifficulty(int iDifficulty)
	{
		int clearedCount = 0;
		for (int i = 0; i < DungeonData.AreaDatas.AreaNormal.Count; i++)
		{
			// Walks every normal area and counts those that pass GetIsClearedBossByDifficulty at
			// this difficulty.
			if (GetIsClearedBossByDifficulty(DungeonData.AreaDatas.AreaNormal[i].areaId, iDifficulty))
			{
				clearedCount++;
			}
		}
		return clearedCount;
	}

	public int GetSumStarCount(bool iIsAddDungeon = true, bool iIsAddDappi = true)
	{
		int iDungeonStarCount = 0;

		if (iIsAddDungeon)
		{
			// These calls resolve to the List overload with iIsThinkDoubleClear true and
			// difficulty 0, so each star dungeon adds its whole stored count: a star dungeon at
			// count 3 adds 3.
			iDungeonStarCount += this.GetClearedCountByDungeonDatas(DungeonData.DungeonDatas.AreaSpecial, true, 0, true, 0);
			iDungeonStarCount += this.GetClearedCountByDungeonDatas(DungeonData.DungeonDatas.AreaEvent, true, 0, true, 0);
			iDungeonStarCount += this.GetClearedCountByDungeonDatas(DungeonData.DungeonDatas.AreaNormal, true, 0, true, 0);
		}

		int iDappiStarCount = 0;
		if (iIsAddDappi)
		{
			iDappiStarCount = this.GetDappiStar();
		}

		int iResult = iDungeonStarCount + iDappiStarCount;
		return iResult;
	}

	public int GetDappiStar()
	{
		int iDappiStarCount = 0;

		// Turns the obscured dappi total into stars through the master table.
		iDappiStarCount = DappiStarMaster.GetDappiStar((int)this.TotalDappiCount);

		return iDappiStarCount;
	}

	/// ダンジョンのクリア数を取得
	public int GetClearedCountByDungeonDatas(DungeonData.DUNGEON_DATA[] iDungeonDatas, bool iIsStarDungeonOnly, int iChallengeType, bool iIsThinkDoubleClear)
	{
		int clearedCount = 0;
		for (int i = 0; i < iDungeonDatas.Length; i++)
		{
			int iDungeonClearCount = this.GetClearCountByDungeonId(iDungeonDatas[i].dungeonId);
			if (iDungeonClearCount > 0)
			{
				// With iIsStarDungeonOnly set, only star dungeons pass; otherwise every cleared
				// dungeon does.
				if (!iIsStarDungeonOnly || (iIsStarDungeonOnly && iDungeonDatas[i].star))
				{
					if (DungeonData.IsMatchChallengeType(iDungeonDatas[i], iChallengeType))
					{
						// This array overload ignores difficulty and adds either the stored count
						// or 1 for each matching cleared dungeon.
						if (iIsThinkDoubleClear)
						{
							clearedCount += iDungeonClearCount;
						}
						else
						{
							clearedCount += 1;
						}
					}
				}
			}
		}
		return clearedCount;
	}

	public int GetClearedCountByDungeonDatas(DungeonData.DUNGEON_DATA[] iDungeonDatas, bool iIsStarDungeonOnly, int iChallengeType, int iDifficulty)
	{
		int clearedCount = 0;
		for (int i = 0; i < iDungeonDatas.Length; i++)
		{
			int iDungeonClearCount = this.GetClearCountByDungeonId(iDungeonDatas[i].dungeonId);
			if (iDungeonClearCount > 0)
			{
				if (!iIsStarDungeonOnly || (iIsStarDungeonOnly && iDungeonDatas[i].star))
				{
					if (DungeonData.IsMatchChallengeType(iDungeonDatas[i], iChallengeType))
					{
						// Counts a dungeon once when its stored count is above iDifficulty.
						if (iDungeonClearCount > iDifficulty)
						{
							clearedCount += 1;
						}
					}
				}
			}
		}
		return clearedCount;
	}

	/// ダンジョンのクリア数を取得
	public int GetClearedCountByDungeonDatas(List<DungeonData.DUNGEON_DATA> iDungeonDatas, bool iIsStarDungeonOnly, int iChallengeType, bool iIsThinkDoubleClear, int iDifficulty = 0)
	{
		int clearedCount = 0;
		for (int i = 0; i < iDungeonDatas.Count; i++)
		{
			int iDungeonClearCount = this.GetClearCountByDungeonId(iDungeonDatas[i].dungeonId);
			// In this overload the difficulty filter comes first. With iDifficulty 1, a dungeon at
			// count 1 is skipped even when iIsThinkDoubleClear would otherwise add its count.
			if (iDungeonClearCount > iDifficulty)
			{
				if (!iIsStarDungeonOnly || (iIsStarDungeonOnly && iDungeonDatas[i].star))
				{
					if (DungeonData.IsMatchChallengeType(iDungeonDatas[i], iChallengeType))
					{
						if (iIsThinkDoubleClear)
						{
							clearedCount += iDungeonClearCount;
						}
						else
						{
							clearedCount += 1;
						}
					}
				}
			}
		}
		return clearedCount;
	}

	public int GetClearedCountByDungeonDatas(List<DungeonData.DUNGEON_DATA> iDungeonDatas, bool iIsStarDungeonOnly, int iChallengeType, int iDifficulty)
	{
		int clearedCount = 0;
		for (int i = 0; i < iDungeonDatas.Count; i++)
		{
			int iDungeonClearCount = this.GetClearCountByDungeonId(iDungeonDatas[i].dungeonId);
			if (iDungeonClearCount > 0)
			{
				if (!iIsStarDungeonOnly || (iIsStarDungeonOnly && iDungeonDatas[i].star))
				{
					if (DungeonData.IsMatchChallengeType(iDungeonDatas[i], iChallengeType))
					{
						if (iDungeonClearCount > iDifficulty)
						{
							clearedCount += 1;
						}
					}
				}
			}
		}
		return clearedCount;
	}

	/// ユーザーの下僕情報を取得
	public ShimobeData GetUserShimobeData(int id)
	{
		for(int i = 0; i < userShimobeData.Count; i++)
		{
			if(userShimobeData[i].shimobeId == id)
			{
				return userShimobeData[i];
			}
		}
		// Never returns null. An unknown id gets a fresh ShimobeData with isUserData false and
		// getDate -1, and that object is not added to userShimobeData. The accessory methods check
		// isUserData before changing or returning its data.
		var temporary = new ShimobeData();
		temporary.Init(id);
		temporary.isUserData = false;
		temporary.getDate = -1;
		return temporary;
	}

	/// ユーザーの下僕リストに下僕を追加する
	private ShimobeData.AddShimobeResult AddShimobe(int id)
	{
		ShimobeData.AddShimobeResult result = new ShimobeData.AddShimobeResult();
		bool isNew = true;
		bool isMax = false;
		bool isPlusMax = false;

		for (int i = 0; i < this.userShimobeData.Count; i++)
		{
			if(id == userShimobeData[i].shimobeId)
			{
				isNew = false;
				// An isNull entry only gets its plus raised; the result keeps default stats and
				// default before and after values.
				if (userShimobeData[i].isNull)
				{
					//nullデータなら、足すだけ足して終わる
					userShimobeData[i].AddPlusLevel();
					break;
				}
				result.maxLevel = userShimobeData[i].TrueMaxLevel;
				result.beforeLevel = userShimobeData[i].Level;
				result.afterLevel = userShimobeData[i].Level;
				result.beforeAttack = userShimobeData[i].CalcGrowthParam(userShimobeData[i].MasterData.initialAttack, userShimobeData[i].MasterData.addAttack, result.beforeLevel);
				result.beforeLife = userShimobeData[i].CalcGrowthParam(userShimobeData[i].MasterData.initialLife, userShimobeData[i].MasterData.addLife, result.beforeLevel);
				result.beforeHealing = userShimobeData[i].CalcGrowthParam(userShimobeData[i].MasterData.initialHealing, userShimobeData[i].MasterData.addHealing, result.beforeLevel);
				result.beforePlus = userShimobeData[i].Plus;
				result.afterPlus = userShimobeData[i].Plus;
				// Plus rises by one until the rarity's maximum. At the maximum, isPlusLevelOver is
				// set and afterPlus stays equal to beforePlus.
				if ((userShimobeData[i].Plus) >= ShimobeRankMasterData.GetMaxPlus(userShimobeData[i].Rarity))
				{
					isPlusMax = true;
				}
				else
				{
					userShimobeData[i].AddPlusLevel();
					result.afterPlus = userShimobeData[i].Plus;
				}
				result.isPlusLevelOver = isPlusMax;
				
				// A duplicate does not change the level, so afterLevel equals beforeLevel and the
				// after stats repeat the before stats. isLevelMax reports whether that level had
				// already reached TrueMaxLevel.
				if(result.maxLevel <= result.beforeLevel)
				{
					isMax = true;
				}
				result.afterAttack = userShimobeData[i].CalcGrowthParam(userShimobeData[i].MasterData.initialAttack, userShimobeData[i].MasterData.addAttack, result.afterLevel);
				result.afterLife = userShimobeData[i].CalcGrowthParam(userShimobeData[i].MasterData.initialLife, userShimobeData[i].MasterData.addLife, result.afterLevel);
				result.afterHealing = userShimobeData[i].CalcGrowthParam(userShimobeData[i].MasterData.initialHealing, userShimobeData[i].MasterData.addHealing, result.afterLevel);
				break;
			}
		}

		if (isNew)
		{
			// A new id is appended at level 1 with equal before and after stats; exp and stat
			// fields are filled only when the new data is not isNull.
			var tempData = new ShimobeData();
			tempData.Init(id);
			this.userShimobeData.Add(tempData);
			result.beforeLevel = 1;
			result.afterLevel = 1;
			if (!tempData.isNull)
			{
				result.afterNextExp = (int)tempData.InitialNextExp;
				result.afterBaseExp = 0;
				result.beforeAttack = tempData.CalcGrowthParam(tempData.MasterData.initialAttack, tempData.MasterData.addAttack, result.beforeLevel);
				result.beforeLife = tempData.CalcGrowthParam(tempData.MasterData.initialLife, tempData.MasterData.addLife, result.beforeLevel);
				result.beforeHealing = tempData.CalcGrowthParam(tempData.MasterData.initialHealing, tempData.MasterData.addHealing, result.beforeLevel);
				result.afterAttack = tempData.CalcGrowthParam(tempData.MasterData.initialAttack, tempData.MasterData.addAttack, result.afterLevel);
				result.afterLife = tempData.CalcGrowthParam(tempData.MasterData.initialLife, tempData.MasterData.addLife, result.afterLevel);
				result.afterHealing = tempData.CalcGrowthParam(tempData.MasterData.initialHealing, tempData.MasterData.addHealing, result.afterLevel);
			}
		}

		result.shimobeId = id;
		result.isNew = isNew;
		result.isLevelMax = isMax;
		return result;
	}

	/// ジュエルを足す
	private void AddGem(int iGem)
	{
		// Adds through the totalGem setter, so dialogs and the header refresh; freeGem and paidGem
		// are left as they are.
		this.totalGem += iGem;
	}

	/// コインを足す
	private void AddCoin(int iCoin)
	{
		if (this.coin + iCoin > int.MaxValue)
		{
			this.coin = int.MaxValue;
		}
		else
		{
			this.coin += iCoin;
		}
	}

	private void AddEmptyShell(int iEmptyShell)
	{
		// Adds through the setter, so dialogs are told of the change.
		this.emptyShell += iEmptyShell;
	}

	private void AddFriendPoint(int iFriendPoint)
	{
		this.friendPoint += iFriendPoint;
	}

	/// アイテムを足す
	private void AddItem(int iItemId, int iNum, 
		bool iIsSaveMission, OpenedKeyDungeonInfoDialog.OnClosedKeyDungeonInfoDialog iOnClosedKeyDungeonInfoDialog = null)
	{
		//同じIDのアイテムを持っているなら、アイテム数を足す
		bool isNew = true;
		bool isOpenedKeyDungeon = false;
		// An existing entry is increased even when the master lookup below gives itemId 0. A new
		// id is appended only when the master knows it.
		for (int i = 0; i < itemDataList.Count; i++)
		{
			if(itemDataList[i].id == iItemId){
				isNew = false;
				itemDataList[i].num += iNum;
				break;
			}
		}
		//持っていない場合は新たに追加
		var itemMasterData = ItemMaster.GetItemMasterDataById(iItemId);
		if (itemMasterData.itemId != 0)
		{
			if (isNew) 
			{
				var tempData = new ItemData();
				tempData.id = iItemId;
				tempData.num = iNum;
				itemDataList.Add(tempData);
				// A newly held item may open dungeons, and their list replaces
				// GachaBonusOpenedData.
				this.GachaBonusOpenedData = DungeonData.GetOpendDungeonsByItem(iItemId);
			}
			HeaderAndFooter.Instance.Footer.UpdateDungeonKeyCount();
		}
		if (!isOpenedKeyDungeon)
		{
			// When given, the dialog callback is called here directly, before mission tracking.
			if (iOnClosedKeyDungeonInfoDialog != null)
			{
				iOnClosedKeyDungeonInfoDialog();
			}
		}
		
		// Mission tracking sees every item added, including amounts merged into an existing entry.
		UserMissionData.Instance.GotItem(itemMasterData, iIsSaveMission);
	}
	
	/// アイテムを使う
	public bool UseItem(int iItemId, int iNum)
	{
		for (int i = 0; i < this.itemDataList.Count; i++)
		{
			if (this.itemDataList[i].id == iItemId)
			{
				// Nothing changes on failure. Holding 3 and using 5 returns false and leaves 3; an
				// id that is not held also returns false.
				if (this.itemDataList[i].num < iNum)
				{
					return false;
				}
				else
				{
					this.itemDataList[i].num -= iNum;
				}
				return true;
			}
		}
		return false;
	}
	
	public bool GetIsGotItemByStrData(string iItemIds)
	{
		// Each piece is parsed with int.Parse, so a non-numeric or empty piece, such as the middle
		// of "3,,4", throws FormatException.
		string[] itemIds = iItemIds.Split(new char[1]{','});
		for (int i = 0; i < itemIds.Length; i++)
		{
			if(this.IsGotItem(int.Parse(itemIds[i])))
			{
				return true;
			}
		}
		return false;
	}

	public int GetHaveItemCount(int iItemId)
	{
		for (int i = 0; i < this.itemDataList.Count; i++)
		{
			if (this.itemDataList[i].id == iItemId)
			{
				// Returns the stored count, which can be 0 after UseItem. IsGotItem still reports
				// such an entry as held, because it checks only for presence.
				return this.itemDataList[i].num;
			}
		}
		return 0;
	}

	/// アイテムを持っているか
	public bool IsGotItem(int iItemId)
	{
		for (int i = 0; i < this.itemDataList.Count; i++)
		{
			if (this.itemDataList[i].id == iItemId)
			{
				return true;
			}
		}
		return false;
	}

	/// 体力回復
	public bool AddEnergy(int iAdd, bool iThinkMax = false)
	{
		int iResult = this.energy;
		if (iThinkMax)
		{
			// With iThinkMax, the add applies only below the cap and is clamped to it: 8 of 10
			// plus 5 gives 10, while 12 of 10 plus 5 stays 12 and returns false. Without it the
			// cap is ignored, so energy can go above maxEnergy.
			if (this.energy < this.maxEnergy)
			{
				iResult += iAdd;
				if (iResult > this.maxEnergy)
				{
					iResult = this.maxEnergy;
				}
			}
		}
		else
		{
			iResult += iAdd;
		}
		// The result never goes below 0: 5 minus 20 gives 0.
		if (iResult < 0)
		{
			iResult = 0;
		}
		// Returns true only when the value changed, and only then stores it through UpdateEnergy.
		if (this.energy != iResult)
		{
			this.UpdateEnergy(iResult);
			return true;
		}
		return false;
	}

	public void FullRecoverEnergy()
	{
		// A large add with iThinkMax set, which AddEnergy clamps to maxEnergy; nothing happens
		// when energy is already at or above the cap.
		this.AddEnergy(99999, true);
	}

	/// 体力情報を更新
	private void UpdateEnergy(int iEnergy)
	{
		this.energy = iEnergy;
		// healingTime 0 marks that no regeneration is pending, and RefreshEnergy skips a timer of
		// 0.
		if (iEnergy >= this.maxEnergy)
		{
			this.healingTime = 0;
		}
	}

	public void RefreshEnergy()
	{
		// healingTime is the time the next point is due. If the interval were 300,000 ms and now
		// were 700,000 ms past healingTime, iAdd would be 700000 / 300000 + 1 = 3 points, and the
		// timer would move 900,000 ms forward, to 200,000 ms from now.
		if (this.energy < this.maxEnergy && this.healingTime <= APIBase.GetEpochMills() && (long)this.healingTime != 0)
		{
			int iAdd = (int)((APIBase.GetEpochMills() - this.healingTime) / SystemSettings.Parameters.ENERGY_TIME_M_SEC) + 1;
			this.AddEnergy(iAdd, true);
			this.healingTime += SystemSettings.Parameters.ENERGY_TIME_M_SEC * iAdd;

			// Once energy is full, the timer is cleared, so no further points accrue.
			if (this.energy >= this.maxEnergy)
			{
				this.healingTime = 0;
			}
		}
	}

	///エリアID登録
	public void UpdateAreaId(int iAreaId, string additionalInfo="")
	{
		// Only a higher area id queues a save, and lower or equal ids do nothing; currentAreaId
		// itself is not assigned here.
		if (iAreaId > this.currentAreaId)
		{
			SaveAreaInfoData saveArea = new SaveAreaInfoData();
			saveArea.areaInfo.currentAreaId = iAreaId;
			APIUserSave.saveQueue.Add(saveArea);
		}
	}

	/// 経験値＆ランクアップ
	/// 引数は差分で指定する
	public Result AddExp(long iValue, bool iIsCalcOnly = false)
	{
		Result result = new Result();
		// The master exp array holds the cumulative threshold of each rank, and the loop picks the
		// first index whose threshold is above exp. With [0, 10, 30, 60] and exp 15 it stops at 2,
		// giving base 10, level 2 and next 30. If no threshold is higher, level is the array
		// length, and base and next both equal the last threshold.
		long[] checkArray = UserRankMaster.userRankMaster.exp;
		int iCount = checkArray.Length;
		result.beforeExp = this.exp;
		result.beforeBaseExp = checkArray[checkArray.Length - 1];
		result.beforeLevel = checkArray.Length;
		result.beforeNextExp = checkArray[checkArray.Length - 1];
		for (int i = 1; i < iCount; i++)
		{
			if (checkArray[i] > this.exp)
			{
				result.beforeBaseExp = checkArray[i -1];
				result.beforeLevel = i;
				result.beforeNextExp = checkArray[i];
				break;
			}
		}

		long iExp = this.exp + iValue;
		// The new exp is capped at the last threshold: exp 15 plus 50 becomes 60, which in the
		// table above gives level 4 with base and next both 60.
		if (iExp > checkArray[checkArray.Length - 1])
		{
			iExp = checkArray[checkArray.Length - 1];
		}

		result.afterExp = iExp;
		result.afterBaseExp = checkArray[checkArray.Length - 1];
		result.afterLevel = checkArray.Length;
		result.afterNextExp = checkArray[checkArray.Length - 1];
		
		for (int i = 1; i < iCount; i++)
		{
			if (checkArray[i] > iExp)
			{
				result.afterBaseExp = checkArray[i -1];
				result.afterLevel = i;
				result.afterNextExp = checkArray[i];
				break;
			}
		}

		// With iIsCalcOnly set, the result is only a preview, and nothing is stored or queued.
		if (!iIsCalcOnly)
		{
			this.exp = iExp;

			SaveRank saveRank = new SaveRank();
			saveRank.rank.exp = this.exp;
			// The rank is read after exp is stored, so it reflects the new total.
			saveRank.rank.rank = this.userRank;
			APIUserSave.saveQueue.Add(saveRank);

			HeaderAndFooter.Instance.Header.Initialize();
		}

		return result;
	}
	
	/// クリアポイント加算
	public void AddClearPoint(int iClearPoint, bool isSave = false, APIUserSave.OnDelegate onSaveComplete = null)
	{
		// Only queues the payload on APIUserSave.saveQueue; nothing is sent from here.
		SaveClearPoint save = new SaveClearPoint();
		save.clearPoint.acquiredPoint = iClearPoint;
		APIUserSave.saveQueue.Add(save);
	}
	/// イベントポイント加算
	public void AddEventPoint(string iEventId, int iEventPoint, bool isSave = false, APIUserSave.OnDelegate onSaveComplete = null)
	{		
		SaveEventPoint save = new SaveEventPoint();
		save.eventPoint.eventId = iEventId;
		save.eventPoint.acquiredPoint = iEventPoint;
		// Attaches a snapshot of the live battle shimobe taken from GetSaveDecks.
		SaveDeck[] sDecks = this.GetSaveDecks();
		save.eventPoint.deck = sDecks;
		APIUserSave.saveQueue.Add(save);
	}

	/// ダメージポイント加算
	public void AddDamagePoint(string iEventId, int iDay, long iDamagePoint, bool iSave = false, APIUserSave.OnDelegate onSaveComplete = null)
	{
		SaveDamagePoint save = new SaveDamagePoint();
		save.damagePoint.eventId = iEventId;
		save.damagePoint.day = iDay;
		save.damagePoint.acquiredPoint = iDamagePoint;
		SaveDeck[] sDecks = this.GetSaveDecks();
		save.damagePoint.deck = sDecks;
		APIUserSave.saveQueue.Add(save);
	}

	public void AddChallenge()
	{
		SaveChallenge save = new SaveChallenge();
		// global:: selects the DungeonManager type, because inside this class DungeonManager names
		// the instance field.
		int iAreaId = global::DungeonManager.Instance.GetSelectedAreaData().areaId;
		int iDungeonId = global::DungeonManager.Instance.GetSelectedDungeonData().dungeonId;
		List<DungeonData.DUNGEON_DATA> dungeonDatas = DungeonData.GetDungeonDatasByAreaId(iAreaId);
		// The floor sent is the index returned by GetDungeonIndexByAreaId plus one.
		int iFloor = DungeonData.GetDungeonIndexByAreaId(iAreaId, iDungeonId, dungeonDatas.Count - 2) + 1;
		SaveDeck[] sDecks = this.GetSaveDecks();
		save.challenge.areaId = iAreaId;
		save.challenge.floor = iFloor;
		save.challenge.deck = sDecks;
		save.challenge.weekId = GameManager.Instance.ChallengeDungeonWeekIndex;
		APIUserSave.saveQueue.Add(save);
	}

	private SaveDeck[] GetSaveDecks()
	{
		// Has one entry per possible slot, up to MAX_SHIMOBE_COUNT. A slot with no Shimobe stays
		// default, with id 0 and tasu null, and hurdle is never filled here, so it is always 0.
		SaveDeck[] sDecks = new SaveDeck[GameSettings.MAX_SHIMOBE_COUNT];
		for (int i = 0; i < GameSettings.MAX_SHIMOBE_COUNT; i ++)
		{
			Shimobe shimobe = ShimobeManager.Instance.GetShimobeByIndex(i, true);
			if (shimobe != null)
			{
				SaveDeck sDeck = new SaveDeck();
				sDeck.id = shimobe.ShimobeData.shimobeId;
				sDeck.exp = shimobe.ShimobeData.exp;
				sDeck.dappi = shimobe.ShimobeData.DappiCount;
				sDeck.plus = shimobe.ShimobeData.Plus;
				sDeck.tasu = shimobe.ShimobeData.Tasu;
				sDecks[i] = sDeck;
			}
		}
		return sDecks;
	}

	/// リアルタイムフィーバーポイント加算
	public void AddFeverPoint(int iGachaGroupId, int iSumFeverPoint, bool isSave = false, APIUserSave.OnDelegate onSaveComplete = null)
	{		
		SaveFeverPoint save = new SaveFeverPoint();
		save.feverPoint.gachaGroupId = iGachaGroupId;
		save.feverPoint.feverPoint = iSumFeverPoint;
		APIUserSave.saveQueue.Add(save);
	}
		
	public ShimobeData.AddShimobeResult AddItem(Reward iReward, 
		bool iIsSaveMission = false, OnSavedAddItem iOnSavedAddItem = null)
	{
		List<Reward> rewards = new List<Reward>();
		rewards.Add(iReward);
		// Wraps one reward in a list, so both entry points share the same save chain.
		return this.AddItem(rewards, iIsSaveMission, iOnSavedAddItem);
	}
	public delegate void OnSavedAddItem();
	/// <summary>
	/// Callback for the end of the save chain; a new AddItem call replaces a callback that is still
	/// waiting.
	/// </summary>
	OnSavedAddItem OnSavedAddItemDelegate;
	/// アイテムを足して情報を再登録
	public ShimobeData.AddShimobeResult AddItem(List<Reward> iRewards,
		bool iIsSaveMission, OnSavedAddItem iOnSavedAddItem = null)
	{		
		ShimobeData.AddShimobeResult shimobeAddResult = null;
		this.OnSavedAddItemDelegate = iOnSavedAddItem;

		// Rewards are appended, so rewards from an earlier call stay in the list until a chain
		// reaches end.
		this.AddedReward.AddRange(iRewards);

		// Flags are reset on each call and set only for reward types that change saved data, and
		// only when iOnSavedAddItem is given. Without a callback, the free data and accessory
		// saves are skipped.
		this.IsSaveFreeDataAtGotItem = false;
		this.IsSaveAccessoryAtGotItem = false;
		this.IsSaveMissionAtGotItem = iIsSaveMission;
		for (int i = 0; i < iRewards.Count; i++)
		{
			// Type 8 adds a shimobe. The method returns the result for the last such reward, or
			// null when the list has none.
			if (iRewards[i].type == 8)
			{
				//休眠中職獲得処理
				shimobeAddResult = this.AddShimobe(iRewards[i].id);
				if (iOnSavedAddItem != null)
				{
					this.IsSaveFreeDataAtGotItem = true;
				}
			}
			else if (iRewards[i].type == 9)
			{
				//エンプティシェル獲得
				this.AddEmptyShell(iRewards[i].value);
				if (iOnSavedAddItem != null)
				{
					this.IsSaveFreeDataAtGotItem = true;
				}
			}
			else if (iRewards[i].type == 11)
			{
				//フレンドポイントを獲得
				this.AddFriendPoint(iRewards[i].value);
				if (iOnSavedAddItem != null)
				{
					this.IsSaveFreeDataAtGotItem = true;
				}
			}
			else if (iRewards[i].type == 4)
			{
				//体力獲得
				this.AddEnergy(iRewards[i].value, false);
				// Energy rewards use AddEnergy without the cap, so they can push energy past
				// maxEnergy.
				if (iOnSavedAddItem != null)
				{
					this.IsSaveFreeDataAtGotItem = true;
				}
			}
			else if (iRewards[i].type == 1)
			{
				//ダンジョン攻略ゴールド
				this.AddCoin(iRewards[i].value);
				if (iOnSavedAddItem != null)
				{
					this.IsSaveFreeDataAtGotItem = true;
				}
			}
			else if (iRewards[i].type == 2)
			{
				//ダンジョン攻略ダイヤ
				this.AddGem(iRewards[i].value);
				if (iOnSavedAddItem != null)
				{
					this.IsSaveFreeDataAtGotItem = true;
				}
			}
			else if (iRewards[i].type == 3)
			{
				//素材
				this.AddItem(iRewards[i].id, iRewards[i].value,
					false);
				if (iOnSavedAddItem != null)
				{
					this.IsSaveFreeDataAtGotItem = true;
				}
			}
			else if (iRewards[i].type == 10)
			{
				//アクセサリー
				UserAccessoryData.Instance.AddAccessory(iRewards[i].id, iRewards[i].value, 0);
				if (iOnSavedAddItem != null)
				{
					this.IsSaveAccessoryAtGotItem = true;
				}
			}
			else if (iRewards[i].type == 12)
			{
				UserFreeData.AddEnergyByType(UserFreeData.EnergyKeyType.Daily, iRewards[i].value, false);
				if (iOnSavedAddItem != null)
				{
					this.IsSaveFreeDataAtGotItem = true;
				}
			}
			else if (iRewards[i].type == 13)
			{
				UserFreeData.AddEnergyByType(UserFreeData.EnergyKeyType.Tower, iRewards[i].value, false);
				if (iOnSavedAddItem != null)
				{
					this.IsSaveFreeDataAtGotItem = true;
				}
			}
			else if (iRewards[i].type == 16)
			{
				UserFreeData.AddEnergyByType(UserFreeData.EnergyKeyType.Dungeon, iRewards[i].value, false);
				if (iOnSavedAddItem != null)
				{
					this.IsSaveFreeDataAtGotItem = true;
				}
			}
		}
		// Starting at init makes the first NextGotItemSaveStatus call move to freedata.
		this.CurrentGotItemSaveStatus = GotItemSaveAPIStatus.init;
		this.NextGotItemSaveStatus();
		return shimobeAddResult;
	}

	private void NextGotItemSaveStatus()
	{
		// none and end mean no chain is running, so late or unrelated callbacks stop here.
		if (CurrentGotItemSaveStatus == GotItemSaveAPIStatus.end
			|| CurrentGotItemSaveStatus == GotItemSaveAPIStatus.none)
		{
			return;
		}
		
		// Advances by one in enum order: init, freedata, accessory, mission, end. A step whose
		// flag is off recurses at once, so with no flags set the whole chain runs through to end
		// synchronously.
		this.CurrentGotItemSaveStatus = (GotItemSaveAPIStatus)((int)this.CurrentGotItemSaveStatus + 1);
		if (CurrentGotItemSaveStatus == GotItemSaveAPIStatus.end)
		{
			// On end, Disabler.Instance.Hide() runs and then the caller's callback; the switch
			// below has no case for end.
			Disabler.Instance.Hide();
			this.OnCloseGotItemDialog();
		}

		switch (this.CurrentGotItemSaveStatus)
		{
		case GotItemSaveAPIStatus.freedata:
			if (this.IsSaveFreeDataAtGotItem)
			{
				this.UpdateFreeData();
				// Passes this as handler, so success returns through APIEventHandler and moves the
				// chain to the next step. A failed save leaves the chain at freedata, and the
				// caller's callback is not called.
				APIUserSave.Exec("MyStatus.AddItem", this, null);
			}
			else
			{
				NextGotItemSaveStatus();
			}
			break;
		case GotItemSaveAPIStatus.accessory:
			if (this.IsSaveAccessoryAtGotItem)
			{
				// The accessory and mission saves call back into OnSavedUserAccessoryData and
				// OnSavedUserMissionData, and both of those advance the chain.
				UserAccessoryData.Instance.SaveAccessoryData(OnSavedUserAccessoryData);
			}
			else
			{
				NextGotItemSaveStatus();
			}
			break;
		case GotItemSaveAPIStatus.mission:
			if (this.IsSaveMissionAtGotItem)
			{
				UserMissionData.Instance.SaveMissionData(OnSavedUserMissionData, "GotItem");
			}
			else
			{
				NextGotItemSaveStatus();
			}
			break;
		}
	}
	
	/// 価格が払える状態かどうか
	/// 払えるならアイテムを消費して情報を再登録する
	public bool ConsumeItem(int iPriceType, int iPrice, bool isSave = true, APIUserSave.OnDelegate onSaveComplete = null, int iItemId = 0, bool iIsShowConfumeEffect = true, Particle.OnStop iOnStopConsumeEffect = null, int iGemType = 0)
	{
		NetLog.Log.d("MyStatus.ConsumeItem...", "PriceType:", iPriceType, "Price:", iPrice, "IsSave:", isSave, "OnSaveComplete:", onSaveComplete, "ItemID:", iItemId, "OnStopConfumeEffect:", iOnStopConsumeEffect);

		// Stored before any branch, so APIEventHandler can use them when the paid gem call
		// returns.
		this.IsShowConfumeEffect = iIsShowConfumeEffect;
		this.OnStopConsumeEffect = iOnStopConsumeEffect;

		// A zero or negative price charges nothing, reports success to both callbacks at once, and
		// returns true.
		if (iPrice <= 0)
		{
			if (onSaveComplete != null) onSaveComplete(true);
			if (iOnStopConsumeEffect != null) iOnStopConsumeEffect();
			return true;
		}

		// Something changes only when the price is covered. Otherwise the purchase dialog opens,
		// and onSaveComplete later gets false.
		if (SGUtils.GetIsEnoughPrice(iPriceType, iPrice, iItemId, iGemType))
		{
			int i;
			switch (iPriceType)
			{
				// Spending from full starts the regeneration timer one interval ahead. After the
				// deduction, a timer that is 0 or already past is restarted whenever energy is
				// below max. Energy 10 of 10 with price 3 leaves 7, with healingTime set to now
				// plus one interval.
				case 4:
					//体力  AddEnergyで+-している。
					if (this.energy == this.maxEnergy)
					{
						this.healingTime = APIBase.GetEpochMills() + SystemSettings.Parameters.ENERGY_TIME_M_SEC;
					}
					this.AddEnergy(-iPrice, false);
					if (this.healingTime < APIBase.GetEpochMills() && this.energy < this.maxEnergy)
					{
						this.healingTime = APIBase.GetEpochMills() + SystemSettings.Parameters.ENERGY_TIME_M_SEC;
					}
					if (iPrice > 0)
					{
						// With a header present and effects on, the continuation is handed to the
						// effect; otherwise it is called here directly.
						if (HeaderAndFooter.Instance.Header != null && iIsShowConfumeEffect)
						{
							HeaderAndFooter.Instance.Header.Initialize();
							HeaderAndFooter.Instance.PlayUseEnergyEffect(iOnStopConsumeEffect);
						}
						else if (iOnStopConsumeEffect != null)
						{
							iOnStopConsumeEffect();
						}
					}
					break;
				case 1:
					//ゴールド
					this.coin -= iPrice;
					if (iPrice > 0)
					{
						if (HeaderAndFooter.Instance.Header != null && iIsShowConfumeEffect)
						{
							HeaderAndFooter.Instance.Header.Initialize();
							HeaderAndFooter.Instance.PlayUseCoinEffect(iOnStopConsumeEffect);
						}
						else if (iOnStopConsumeEffect != null)
						{
							iOnStopConsumeEffect();
						}
					}
					break;
				case 2:
					//ジュエル
					switch (iGemType)
					{
						// Gem types 0 and 2 deduct from totalGem locally.
						case 0:
						case 2:
							this.totalGem -= iPrice;
							if (iPrice > 0)
							{
								if (HeaderAndFooter.Instance.Header != null && iIsShowConfumeEffect)
								{
									HeaderAndFooter.Instance.Header.Initialize();
									HeaderAndFooter.Instance.PlayUseGemEffect(iOnStopConsumeEffect);
								}
								else if (iOnStopConsumeEffect != null)
								{
									iOnStopConsumeEffect();
								}
							}
							break;
						case 1:
							// Gem type 1 is spent through a server call with this as handler. Its
							// effect and continuation run later in APIEventHandler, and totalGem
							// is not changed here.
							APIGemSpend.Exec(this, 1, iPrice);
							break;
					}
					break;
				case 3:
					//アイテム
					for (i = 0; i < this.itemDataList.Count; i++)
					{
						// Subtracts from each entry with the id; the private AddItem keeps one
						// entry per id.
						if (this.itemDataList[i].id == iItemId)
						{
							this.itemDataList[i].num -= iPrice;
						}
					}
					if (iPrice > 0)
					{
						if (HeaderAndFooter.Instance.Header != null && iIsShowConfumeEffect)
						{
							HeaderAndFooter.Instance.Header.Initialize();
							HeaderAndFooter.Instance.PlayUseItemEffect(iOnStopConsumeEffect);
						}
						else if (iOnStopConsumeEffect != null)
						{
							iOnStopConsumeEffect();
						}
					}
					// The footer's key count is refreshed after the item change.
					HeaderAndFooter.Instance.Footer.UpdateDungeonKeyCount();
					break;
				case 9:
					//エンプティシェル
					this.emptyShell -= iPrice;
					if (iPrice > 0)
					{
						if (HeaderAndFooter.Instance.Header != null && iIsShowConfumeEffect)
						{
							HeaderAndFooter.Instance.Header.Initialize();
							HeaderAndFooter.Instance.PlayUseItemEffect(iOnStopConsumeEffect);
						}
						else if (iOnStopConsumeEffect != null)
						{
							iOnStopConsumeEffect();
						}
					}
					break;
				case 11:
					//フレンドポイント
					this.friendPoint_ -= iPrice;
					if (iPrice > 0)
					{
						if (HeaderAndFooter.Instance.Header != null && iIsShowConfumeEffect)
						{
							HeaderAndFooter.Instance.Header.Initialize();
							HeaderAndFooter.Instance.PlayUseItemEffect(iOnStopConsumeEffect);
						}
						else if (iOnStopConsumeEffect != null)
						{
							iOnStopConsumeEffect();
						}
					}
					break;
				case 12:
					//スタミナ（デイリー）
					UserFreeData.AddEnergyByType(UserFreeData.EnergyKeyType.Daily, -iPrice, false);
					if (iPrice > 0)
					{
						if (HeaderAndFooter.Instance.Header != null && iIsShowConfumeEffect)
						{
							HeaderAndFooter.Instance.Header.Initialize();
							HeaderAndFooter.Instance.PlayUseItemEffect(iOnStopConsumeEffect);
						}
						else if (iOnStopConsumeEffect != null)
						{
							iOnStopConsumeEffect();
						}
					}
					break;
				case 13:
					//スタミナ（タワー）
					UserFreeData.AddEnergyByType(UserFreeData.EnergyKeyType.Tower, -iPrice, false);
					if (iPrice > 0)
					{
						if (HeaderAndFooter.Instance.Header != null && iIsShowConfumeEffect)
						{
							HeaderAndFooter.Instance.Header.Initialize();
							HeaderAndFooter.Instance.PlayUseItemEffect(iOnStopConsumeEffect);
						}
						else if (iOnStopConsumeEffect != null)
						{
							iOnStopConsumeEffect();
						}
					}
					break;
				case 16:
					//スタミナ（ダンジョン）
					UserFreeData.AddEnergyByType(UserFreeData.EnergyKeyType.Dungeon, -iPrice, false);
					if (iPrice > 0)
					{
						if (HeaderAndFooter.Instance.Header != null && iIsShowConfumeEffect)
						{
							HeaderAndFooter.Instance.Header.Initialize();
							HeaderAndFooter.Instance.PlayUseItemEffect(iOnStopConsumeEffect);
						}
						else if (iOnStopConsumeEffect != null)
						{
							iOnStopConsumeEffect();
						}
					}
					break;
			}
			// With isSave, the user data is saved and onSaveComplete gets its result; otherwise
			// onSaveComplete is told success at once.
			if (isSave)
			{
				APIUserSave.Exec("MyStatus.ConsumeItem", null, onSaveComplete);
			}
			else if (onSaveComplete != null)
			{
				onSaveComplete(true);
			}
			return true;
		}
		else
		{
			// The dialog callback reports false to onSaveComplete, and iOnStopConsumeEffect is not
			// called on this path.
			ItemPurchaseConfirmDialog.Show(iPriceType, iItemId, iPrice, iGemType, delegate() {
				if (onSaveComplete != null) onSaveComplete(false);
			});
			return false;
		}
	}

	public void APIEventHandler(APIBase iSender, bool iSuccess)
	{
		if (iSender is APIGemSpend)
		{
			// When the gem spend fails, nothing is played and the stored continuation is not
			// called.
			if (iSuccess)
			{
				if (HeaderAndFooter.Instance.Header != null && this.IsShowConfumeEffect)
				{
					HeaderAndFooter.Instance.Header.Initialize();
					HeaderAndFooter.Instance.PlayUseGemEffect(this.OnStopConsumeEffect);
				}
				else if (this.OnStopConsumeEffect != null)
				{
					this.OnStopConsumeEffect();
				}
			}
		}
		else if (iSender is APIUserSave)
		{
			// A successful user save advances the AddItem save chain; NextGotItemSaveStatus
			// ignores it when no chain is running.
			if (iSuccess)
			{
				NextGotItemSaveStatus();
			}
		}
	}

	private void OnSavedUserAccessoryData()
	{
		this.NextGotItemSaveStatus();
	}

	private void OnSavedUserMissionData()
	{
		this.NextGotItemSaveStatus();
	}

	private void OnCloseGotItemDialog()
	{
		// Clears the accumulated rewards and runs the callback once, then clears it so a later
		// chain does not repeat it.
		this.AddedReward.Clear();
		if (this.OnSavedAddItemDelegate != null)
		{
			this.OnSavedAddItemDelegate();
			this.OnSavedAddItemDelegate = null;
		}
	}

	/// ユーザーフリーデータを更新
	public void UpdateFreeData()
	{
		// Rebuilds freeData.deckArray from deckDataList. A null slot is saved as shimobe id 0. A
		// null slot, or a slot with no charList entry, gets its own slot index as character id, so
		// slot 2 with no character saves 2.
		UserFreeData.Deck[] deckArray = new UserFreeData.Deck[this.deckDataList.Count];
		for (int i = 0; i < this.deckDataList.Count; i ++)
		{
			deckArray[i].name = this.deckDataList[i].name;
			deckArray[i].decks = new int[this.deckDataList[i].shimobeList.Count];
			deckArray[i].chars = new int[this.deckDataList[i].shimobeList.Count];
			for (int k = 0; k < this.deckDataList[i].shimobeList.Count; k ++)
			{
				if (this.deckDataList[i].shimobeList[k] != null)
				{
					deckArray[i].decks[k] = this.deckDataList[i].shimobeList[k].shimobeId;
					if (this.deckDataList[i].charList != null
						&& this.deckDataList[i].charList.Count > k)
					{
						deckArray[i].chars[k] = this.deckDataList[i].charList[k].charId;
					}
					else
					{
						deckArray[i].chars[k] = k;
					}
				}
				else
				{
					deckArray[i].decks[k] = 0;
					deckArray[i].chars[k] = k;
				}
			}
		}
		UserFreeData.freeData.deckArray = deckArray;

		UserFreeData.Shimobe[] shimobeArray = new UserFreeData.Shimobe[this.userShimobeData.Count];
		for (int i = 0; i < this.userShimobeData.Count; i ++)
		{
			shimobeArray[i].id = this.userShimobeData[i].shimobeId;
			shimobeArray[i].exp = this.userShimobeData[i].exp;
			shimobeArray[i].plus = this.userShimobeData[i].Plus;
			shimobeArray[i].dappi = this.userShimobeData[i].DappiCount;
			if (this.userShimobeData[i].Acce != null)
			{
				// Acce is copied into a new list and Tasu is cloned, so later edits to the live
				// shimobe do not change the saved arrays.
				shimobeArray[i].acce = new List<long>(this.userShimobeData[i].Acce);
			}
			if (this.userShimobeData[i].Tasu != null)
			{
				shimobeArray[i].tasu = (int[])this.userShimobeData[i].Tasu.Clone();
			}
			// A getDate of 0 or less, such as the -1 of a placeholder, is saved as the current
			// time; the live shimobe keeps its own value.
			if (this.userShimobeData[i].getDate <= 0)
			{
				shimobeArray[i].getDate = APIBase.GetEpochMills();
			}
			else
			{
				shimobeArray[i].getDate = this.userShimobeData[i].getDate;
			}
		}
		UserFreeData.freeData.shimobe = shimobeArray;
		UserFreeData.freeData.totalDappiCount = (int)this.TotalDappiCount;
	}

	public bool GetIsUserShimobe(int shimobeId)
	{
		for (int i = 0; i < this.userShimobeData.Count; i ++)
		{
			if (this.userShimobeData[i].shimobeId == shimobeId)
			{
				return true;
			}
		}
		return false;
	}

	/** ゲットできる限定が閲覧できるリスト */
	public List<SystemSettings.LIMITEDBUY_ITEM> GetBuyableLimitedItems()
	{
		List<SystemSettings.LIMITEDBUY_ITEM> result = new List<SystemSettings.LIMITEDBUY_ITEM>();
		// An item is offered when the rank reaches its requirement and its state is 0 or less,
		// which includes -1 for never registered.
		for (int i = 0; i < SystemSettings.Parameters.LIMITEDBUY_ITEMS.Length; i++)
		{
			// ランク条件を満たしていて, 限定アイテムを購入していないなら
			if (this.userRank >= SystemSettings.Parameters.LIMITEDBUY_ITEMS[i].rank
				&& this.GetLimitedItemState(SystemSettings.Parameters.LIMITEDBUY_ITEMS[i].id) <= 0)
			{
				result.Add(SystemSettings.Parameters.LIMITEDBUY_ITEMS[i]);
			}
		}
		return result;
	}

	/** 制限アイテムの購入状況を返す(iLimitedId:制限ID) */
	public int GetLimitedItemState(int iLimitedId)
	{
		// limitedItems holds [limitedId, state] pairs, and -1 means not registered.
		for (int i = 0; i < UserFreeData.freeData.limitedItems.Length; i++)
		{
			if (iLimitedId == UserFreeData.freeData.limitedItems[i][0])
			{
				return UserFreeData.freeData.limitedItems[i][1];
			}
		}
		return -1;
	}

	/** 制限アイテムの購入状況を登録する */
	public void SetLimitedItemState(int iLimitedId, int iState)
	{
		NetLog.Log.d("MyStatus.SetLimitedItemState...", iLimitedId, iState);
		// An unregistered id is first appended as [id, 0], and the loop then writes iState into
		// it.
		if (this.GetLimitedItemState(iLimitedId) == -1)
		{
			//登録されていない場合新規登録
			int[][] temporaryArray = new int[UserFreeData.freeData.limitedItems.Length + 1][];
			Array.Copy(UserFreeData.freeData.limitedItems, temporaryArray, UserFreeData.freeData.limitedItems.Length);
			temporaryArray[UserFreeData.freeData.limitedItems.Length] = new int[2]{iLimitedId, 0};
			UserFreeData.freeData.limitedItems = temporaryArray;
		}

		for (int i = 0; i < UserFreeData.freeData.limitedItems.Length; i++)
		{
			if (iLimitedId == UserFreeData.freeData.limitedItems[i][0])
			{
				UserFreeData.freeData.limitedItems[i][1] = iState;
			}
		}
	}

	public List<long> GetAccessoryInstanceIdsByShimobeId(int iShimobeId)
	{
		ShimobeData shimobeData = this.GetUserShimobeData(iShimobeId);
		// Returns the live list, not a copy. Returns null when the shimobe is not owned or has no
		// accessories.
		if (shimobeData.isUserData && shimobeData.Acce != null)
		{
			return shimobeData.Acce;
		}
		else
		{
			return null;
		}
	}

	public long GetAccessoryInstanceIdByCharacterIdAndPosIndex(int iCharacterId, int iPosIndex)
	{
		// accessories is indexed by character id, then by slot; any index past the stored lists
		// gives -1.
		if (UserFreeData.freeData.accessories.Count > iCharacterId
			&& UserFreeData.freeData.accessories[iCharacterId].Count > iPosIndex)
		{
			return UserFreeData.freeData.accessories[iCharacterId][iPosIndex];
		}
		return -1;
	}

	public long GetAccessoryInstanceIdByShimobeIdAndPosIndex(int iShimobeId, int iPosIndex)
	{
		ShimobeData shimobeData = this.GetUserShimobeData(iShimobeId);
		if (shimobeData.isUserData
			&& shimobeData.Acce != null
			&& shimobeData.Acce.Count > iPosIndex)
		{
			return shimobeData.Acce[iPosIndex];
		}
		else
		{
			return -1;
		}
	}

	public void EquipAccessoryToCharacter(int iCharacterId, int iPosIndex, long iInstanceId)
	{
		// Equips only for a slot index listed in CHARACTER_ACCESSORY_RANK and a rank at or above
		// that slot's requirement. Missing lists and slots are padded first: character 3 on an
		// empty list adds four lists, and slot 2 on an empty list adds three -1 entries.
		if (SystemSettings.Parameters.CHARACTER_ACCESSORY_RANK.Length > iPosIndex
			&& status.userRank >= SystemSettings.Parameters.CHARACTER_ACCESSORY_RANK[iPosIndex])
		{
			while (UserFreeData.freeData.accessories.Count <= iCharacterId)
			{
				UserFreeData.freeData.accessories.Add(new List<long>());
			}
			while (UserFreeData.freeData.accessories[iCharacterId].Count <= iPosIndex)
			{
				UserFreeData.freeData.accessories[iCharacterId].Add(-1);
			}
			UserFreeData.freeData.accessories[iCharacterId][iPosIndex] = iInstanceId;
		}
	}

	public void EquipAccessoryToShimobe(int iShimobeId, int iPosIndex, long iInstanceId)
	{
		ShimobeData shimobeData = this.GetUserShimobeData(iShimobeId);
		// Only owned shimobe are changed, but free data is rebuilt in every case.
		if (shimobeData.isUserData)
		{
			if (shimobeData.Acce == null)
			{
				shimobeData.Acce = new List<long>();
			}
			while (shimobeData.Acce.Count <= iPosIndex)
			{
				shimobeData.Acce.Add(-1);
			}
			shimobeData.Acce[iPosIndex] = iInstanceId;
		}
		status.UpdateFreeData();
	}

	/** アクセサリーを装着しているキャラID、または下僕IDを返す -1:装着なし **/
	public int GetIsEquipedByAccessoryInstanceId(long iInstanceId)
	{
		// Character slots are searched first and return the character index; shimobe slots return
		// the shimobe id. An instance listed in both places reports the character index.
		for (int i = 0; i < UserFreeData.freeData.accessories.Count; i++)
		{
			for (int j = 0; j < UserFreeData.freeData.accessories[i].Count; j++)
			{
				if (UserFreeData.freeData.accessories[i][j] == iInstanceId)
				{
					return i;
				}
			}
		}
		for (int i = 0; i < this.userShimobeData.Count; i++)
		{
			if (this.userShimobeData[i].Acce != null)
			{
				for (int j = 0; j < this.userShimobeData[i].Acce.Count; j++)
				{
					if (this.userShimobeData[i].Acce[j] == iInstanceId)
					{
						return this.userShimobeData[i].shimobeId;
					}
				}
			}
		}
		return -1;
	}

	public List<ShimobeData> GetShimobeListByShimobeType(int iType)
	{
		List<ShimobeData> result = new List<ShimobeData>();
		for (int i = 0; i < this.userShimobeData.Count; i++)
		{
			if (this.userShimobeData[i].ShimobeType == iType)
			{
				result.Add(this.userShimobeData[i]);
			}
		}
		return result;
	}

	public List<ShimobeData> GetShimobeListByShimobeIDs(List<int> iIDs)
	{
		List<ShimobeData> result = new List<ShimobeData>();
		// The result follows the order of userShimobeData, not of iIDs, and each owned shimobe
		// appears at most once.
		for (int i = 0; i < this.userShimobeData.Count; i++)
		{
			for (int j = 0; j < iIDs.Count; j++)
			{
				if (this.userShimobeData[i].shimobeId == iIDs[j])
				{
					result.Add(this.userShimobeData[i]);
					break;
				}
			}
		}
		return result;
	}

	/** レベル、レア、合成数、ダッピ数すべて以上の下僕の数を返す(-1は無視する) */
	public int GetShimobeCountOverParams(List<ShimobeData> iData, int iLevel, int iRare, int iPlus, int iDappi)
	{
		int result = 0;
		// A threshold set to -1 is skipped, and every other threshold must be met.
		for (int i = 0; i < iData.Count; i++)
		{
			bool isMatch = true;
			// レベル
			if (iLevel != -1)
			{
				// The level check fails only when the level is too low and DappiCount is 0, so any
				// shimobe with dappi passes it. With iLevel 30, a shimobe at level 10 with dappi 1
				// matches.
				if (iData[i].Level < iLevel
					&& iData[i].DappiCount == 0)
				{
					isMatch = false;
				}
			}
			// レア
			if (iRare != -1)
			{
				if (iData[i].Rarity < iRare)
				{
					isMatch = false;
				}
			}
			// 合成数
			if (iPlus != -1)
			{
				if (iData[i].Plus < iPlus)
				{
					isMatch = false;
				}
			}
			// ダッピ数
			if (iDappi != -1)
			{
				if (iData[i].DappiCount < iDappi)
				{
					isMatch = false;
				}
			}
			if (isMatch)
			{
				result++;
			}
		}
		return result;
	}

	/** メダル獲得レベルアップ */
	public void AddMedal(int iMedalLevel)
	{
		if (UserFreeData.freeData.medal == null)
		{
			UserFreeData.freeData.medal = new List<int>();
		}
		// Pads the list with zeros up to the number of medal terms, so iMedalLevel must be below
		// that count.
		while (UserFreeData.freeData.medal.Count < SystemSettings.Parameters.CHALLENGE_MEDAL_TERMS.Length)
		{
			UserFreeData.freeData.medal.Add(0);
		}
		UserFreeData.freeData.medal[iMedalLevel] += 1;
	}

	/** メダルをクリアした最大レベル */
	public int GetMaxMedalIndex()
	{
		if (UserFreeData.freeData.medal != null)
		{
			// Scans down from the top for the highest level with a clear. 0 is returned both for
			// index 0 and for no clears at all.
			for (int i = UserFreeData.freeData.medal.Count - 1; i >= 0; i--)
			{
				if (UserFreeData.freeData.medal[i] > 0)
				{
					return i;
				}
			}
		}
		return 0;
	}

	/** メダルをクリアした最大のレベルレベルの回数 */
	public int GetMaxMedalCount()
	{
		if (UserFreeData.freeData.medal != null)
		{
			for (int i = UserFreeData.freeData.medal.Count - 1; i >= 0; i--)
			{
				if (UserFreeData.freeData.medal[i] > 0)
				{
					return UserFreeData.freeData.medal[i];
				}
			}
		}
		return 0;
	}

	/** 指定レベルのクリア回数を返す */
	public int GetMedal(int iMedalLevel)
	{
		if (UserFreeData.freeData.medal != null
			&& UserFreeData.freeData.medal.Count > iMedalLevel)
		{
			return UserFreeData.freeData.medal[iMedalLevel];
		}
		return 0;
	}

	public UserFreeData.USER_PACKAGE_DATA GetUserPackageDataByPackageId(int iPackageId)
	{
		// A missing packages list means there is no record.
		if (UserFreeData.freeData.packages != null)
		{
			for (int i = 0; i < UserFreeData.freeData.packages.Count; i++)
			{
				if (UserFreeData.freeData.packages[i].id == iPackageId)
				{
					return UserFreeData.freeData.packages[i];
				}
			}
		}
		return null;
	}

	/** 指定パッケージのバイ数を返す */
	public int GetBuyCountByPackageId(int iPackageId)
	{
		var result = this.GetUserPackageDataByPackageId(iPackageId);
		if (result != null)
		{
			return result.count;
		}
		return 0;
	}

	/** 指定パッケージの後、残りバイ可能数を返す */
	public int GetBuyableCountByPackageId(int iPackageId)
	{
		var package = PackageMaster.GetPackageById(iPackageId);
		if (package != null)
		{
			// -1 in the master means no limit and is passed through. Otherwise the remainder never
			// goes below 0: a limit of 3 with 5 bought gives 0. An unknown package gives 0.
			if (package.count == -1)
			{
				return -1;
			}
			int iBuyCount = this.GetBuyCountByPackageId(iPackageId);
			int iBuyAbleCount = package.count - iBuyCount;
			if (iBuyAbleCount < 0)
			{
				iBuyAbleCount = 0;
			}
			return iBuyAbleCount;
		}
		return 0;
	}

	/** 購入したパッケージを登録する */
	public void SetPackageBuyData(int iPackageId)
	{
		var userPackageData = this.GetUserPackageDataByPackageId(iPackageId);
		var package = PackageMaster.GetPackageById(iPackageId);
		// On first purchase a record is created and registered. Each call counts one purchase and
		// stamps the record with the current period key from GetDateByPackageInterval.
		if (userPackageData == null)
		{
			userPackageData = new UserFreeData.USER_PACKAGE_DATA();
			UserFreeData.freeData.packages.Add(userPackageData);
		}
		userPackageData.id = iPackageId;
		userPackageData.count += 1;

		if (package != null)
		{
			string iDate = this.GetDateByPackageInterval(package);
			userPackageData.lastDate = iDate;
		}
	}

	/** バイカウントを取得後にリセットする必要があるかを調べる */
	public bool CheckAndResetBuyData(bool iIsRest)
	{
		// ゲージ表示されるパッケージを全チェック
		var packages = PackageMaster.GetShowablePackageList(false);
		// With iIsRest false this is a dry run that only reports whether a reset is due; with true
		// it also performs the reset.
		bool isResetted = false;
		for (int i = 0; i < packages.Count; i++)
		{
			int iPackageId = packages[i].id;
			var userPackageData = this.GetUserPackageDataByPackageId(iPackageId);
			var package = PackageMaster.GetPackageById(iPackageId);
			if (userPackageData != null)
			{
				if (package != null)
				{
					//登録日が取得できるとき
					string iDate = this.GetDateByPackageInterval(package);
					// A recorded package resets when the current period key differs from the
					// stored one and something was bought; an empty key never resets.
					if (iDate != string.Empty)
					{
						if (userPackageData.lastDate != iDate)
						{
							if (userPackageData.count > 0)
							{
								if (iIsRest)
								{
									userPackageData.lastDate = iDate;
									userPackageData.count = 0;
								}
								isResetted = true;
							}
						}
					}
				}
			}
			else
			{
				// A package with no record and no period key, whose rank requirement is -1 or met,
				// gets a fresh record dated today with count 0.
				string iDate = this.GetDateByPackageInterval(package);
				if (iDate == string.Empty)
				{
					if (package.userrank == -1 || userRank >= package.userrank)
					{
						//登録日がなく、制限回数がリセットされない場合
						if (iIsRest)
						{
							userPackageData = new UserFreeData.USER_PACKAGE_DATA();
							userPackageData.id = iPackageId;
							userPackageData.lastDate = SGUtils.GetYearAndMonthAndDayStrByMilliSeconds(APIBase.GetEpochMills());
							userPackageData.count = 0;
							UserFreeData.freeData.packages.Add(userPackageData);
						}
						isResetted = true;
					}
				}
			}
		}
		return isResetted;
	}

	/** パッケージの定期日を計算して返す */
	private string GetDateByPackageInterval(PackageMaster.Package iPackageData)
	{
		var interval = iPackageData.interval;
		string iDate = string.Empty;

		// The day, week and month intervals give date strings that change when the period rolls
		// over, and CheckAndResetBuyData compares these against lastDate.
		switch (interval)
		{
		case PackageMaster.Interval.day:
			iDate = SGUtils.GetYearAndMonthAndDayStrByMilliSeconds(APIBase.GetEpochMills());
			break;
		case PackageMaster.Interval.week:
			iDate = SGUtils.GetFirstWeekYearAndMonthAndDayStrByMilliSeconds(APIBase.GetEpochMills());
			break;
		case PackageMaster.Interval.month:
			iDate = SGUtils.GetYearAndMonthStrByMilliSeconds(APIBase.GetEpochMills());
			break;
		}

		// Without a calendar interval, a package with both limit values above 0 uses a cycle
		// number instead; startdate is in seconds. With 3 days on and 4 off the cycle is 7 days,
		// so 15 days after start gives 15 / 7 = 2 and the key "3".
		if (iDate == string.Empty
			&& iPackageData.intervalLimitDay > 0
			&& iPackageData.intervalLimitIntervalDay > 0)
		{
			int iDays = iPackageData.intervalLimitDay + iPackageData.intervalLimitIntervalDay;
			long iDeltaEpochMills = APIBase.GetEpochMills() - iPackageData.startdate * 1000L;
			int iDeltaDays = (int)(iDeltaEpochMills / 86400000L);
			int iIntervalCount = iDeltaDays / iDays;
			int iCount = iIntervalCount + 1;
			iDate = iCount.ToString();
		}

		// string.Empty means there is no period and therefore no reset key.
		return iDate;
	}

	/** Gage商品のPickUp終了までの残り時間を返す */
	public long GetPackageLeftTime()
	{
		var packages = PackageMaster.GetShowablePackageList(true);
		var now = SGUtils.GetServerDateTime();
		DateTime tempStartdate;
		TimeSpan tempDiff;
		long iLeftTime = long.MaxValue;
		for (int i = 0; i < packages.Count; i++)
		{
			if (packages[i].pickup)
			{
				// The result is an absolute end time in epoch milliseconds, the earliest among
				// pickup packages, not a duration.
				long iEndSecond = packages[i].enddate * 1000L;

				if (packages[i].intervalLimitDay > 0
					&& packages[i].intervalLimitIntervalDay > 0
					&& APIBase.GetEpochMills() > packages[i].startdate * 1000L
					&& APIBase.GetEpochMills() < packages[i].enddate * 1000L)
				{
					//intervalある場合のみ条件が満たされればスルー
					tempStartdate = UNIX_EPOCH.AddMilliseconds(packages[i].startdate * 1000L);
					// The start is shifted by 9 hours before the day difference against the server
					// time is taken.
					tempStartdate = tempStartdate.AddHours(9.0f);

					tempDiff = now - tempStartdate;
					int iDeltaDays = tempDiff.Days;
					int iLoopDays = packages[i].intervalLimitDay + packages[i].intervalLimitIntervalDay;
					// Inside the showing part of a cycle, the end becomes the end of that part.
					// With 3 days on, 4 off and 9 days elapsed, 9 % 7 = 2 is below 3, and cycle 1
					// ends at start + (2 × 7 − 4) = 10 days. In the off part, the package's own
					// end date is kept.
					int iCutDays = iDeltaDays % iLoopDays;
					int iLoopCount = iDeltaDays / iLoopDays;

					//Intervalは一定の日数ごとにBuyをリセットしてもいい時間がたってきます。
					if (iCutDays < packages[i].intervalLimitDay)
					{
						//表示期間中なら、現在の周期の終了日を計算する。
						iEndSecond = (packages[i].startdate + ((iLoopCount + 1) * iLoopDays - packages[i].intervalLimitIntervalDay) * 86400) * 1000L;
					}
				}

				if (iEndSecond < iLeftTime)
				{
					iLeftTime = iEndSecond;
				}
			}
		}
		// Returns -1 when no pickup package exists.
		if (iLeftTime == long.MaxValue)
		{
			iLeftTime = -1;
		}
		return iLeftTime;
	}

	/// <summary>
	/// Each Save struct wraps its values in one named inner field. The ones built in this class are
	/// queued on APIUserSave.saveQueue: SaveAreaInfoData, SaveRank, SaveChallenge, SaveClearPoint,
	/// SaveEventPoint, SaveDamagePoint and SaveFeverPoint.
	/// </summary>
	public struct SaveEnergyData
	{
		public Energy energy;

		public struct Energy
		{
			public int energy;
			public long healingTime;
		}
	}

	public struct SaveGemData
	{
		public Gem gem;
		
		public struct Gem
		{
			public int gem;
		}
	}

	public struct SaveCoinData
	{
		public Coin coin;
		
		public struct Coin
		{
			public int coin;
		}
	}

	public struct SaveEmptyShell
	{
		public EmptyShell emptyShell;
		
		public struct EmptyShell
		{
			public int emptyShell;
		}
	}

	public struct SaveItemData
	{
		public Item item;
		
		public struct Item
		{
			public int itemId;
			public int num;
		}
	}
	
	public struct SaveThumbnail
	{
		public ThumbnailInfo thumbnailInfo;
		
		public struct ThumbnailInfo
		{
			public string thumbnail;
			public long exp;
			public int plus;
			public int hurdle;
			public int dappi;
		}
	}

	public struct SaveFriendPointData
	{
		public FriendPoint friendPoint;
		
		public struct FriendPoint
		{
			public int friendPoint;
		}
	}

	public struct SaveFreeDataStringData
	{
		public FreeData freeData;

		public struct FreeData
		{
			public string freeData;
		}
	}

	public struct SaveSelfIntroData
	{
		public SelfIntro selfIntro;
		
		public struct SelfIntro
		{
			public string selfIntro;
		}
	}

	public struct SaveAreaInfoData
	{
		public AreaInfo areaInfo;
		
		public struct AreaInfo
		{
			public int currentAreaId;
		}
	}

	public struct SaveRank
	{
		public Rank rank;
		
		public struct Rank
		{
			public int rank;
			public long exp;
		}
	}

	public struct SaveChallenge
	{
		public Challenge challenge;
		public struct Challenge
		{
			public int areaId;
			public int floor;
			public string weekId;
			public SaveDeck[] deck;
		}
	}

	public struct SaveClearPoint
	{
		public ClearPoint clearPoint;
		public struct ClearPoint
		{
			public int acquiredPoint;
		}
	}

	public struct SaveEventPoint
	{
		public EventPoint eventPoint;
		public struct EventPoint
		{
			public string eventId;
			public int acquiredPoint;
			public SaveDeck[] deck;
		}
	}

	public struct SaveDamagePoint
	{
		public DamagePoint damagePoint;
		public struct DamagePoint
		{
			public string eventId;
			public int day;
			public long acquiredPoint;
			public SaveDeck[] deck;
		}
	}

	public struct SaveFeverPoint
	{
		public FeverPoint feverPoint;
		public struct FeverPoint
		{
			public int gachaGroupId;
			public int feverPoint;
		}
	}

	/// <summary>
	/// Snapshot of one battle shimobe, filled by GetSaveDecks; hurdle is not set there.
	/// </summary>
	public struct SaveDeck
	{
		public int id;
		public long exp;
		public int plus;
		public int hurdle;
		public int dappi;
		public int[] tasu;
	}

	public struct SaveStar
	{
		public Star star;
		public struct Star
		{
			public int star;
		}
	}

	/// <summary>
	/// One entry per item id, holding its count; both values are obscured.
	/// </summary>
	public class ItemData
	{
		public ObscuredInt id;
		public ObscuredInt num;
		public bool selected;
	}

	/// <summary>
	/// shimobeList and charList run parallel by slot index, and shimobeList may contain null slots.
	/// </summary>
	public class DeckData
	{
		//デッキ名
		public string name;
		//下僕のリスト
		public List<ShimobeData> shimobeList = new List<ShimobeData>();
		//差し替え済みキャラクター
		public List<CharacterData> charList = new List<CharacterData>();
	}

	/// <summary>
	/// Order matters, because NextGotItemSaveStatus advances by adding 1 to the value, and none,
	/// the default, keeps the chain idle. A new step belongs between init and end and needs its own
	/// case there.
	/// </summary>
	private enum GotItemSaveAPIStatus
	{
		none,
		init,
		freedata,
		accessory,
		mission,
		end,
	}
}
