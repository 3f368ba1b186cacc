/*
 * Keeps the player's mission progress in memory, loads it from a JSON payload and sends it back
 * through a save API. Initialize must run first: it fills the static missionDatas struct and
 * builds the userMissions and userMissionGroups working lists from it, and every query and counter
 * method reads or edits those lists. Event methods such as DrawGacha or SetBattleCounter first
 * raise a lifetime total in missionDatas. They then reset any daily, weekly or monthly counter
 * whose stored period string has changed, and add to each matching mission's val. SaveMissionData
 * copies the working lists back into missionDatas, serializes it and calls back once the API
 * reports success.
 */
using System.Collections.Generic;
using NetLog;

/// <summary>
/// ユーザーのミッションデータを所持するクラス
/// </summary>
public class UserMissionData : APIBase.IAPIBaseEventHandler {
	/// <summary>
	/// Whole saved payload. Its mission and group lists are replaced from userMissions and
	/// userMissionGroups on every save, while the counters and lists outside those two are edited
	/// here directly.
	/// </summary>
	private static MissionDatas missionDatas;

	/// <summary>
	/// Callback for the most recent SaveMissionData call; a later save before the API answers
	/// replaces it, and it is cleared after it runs once.
	/// </summary>
	private OnSaveComplete OnSaveCompleteDelegate;
	/// <summary>
	/// Caller's callback for AddGotMissionRankReward, run either at once when nothing is saved or
	/// after the reward dialog closes.
	/// </summary>
	private OnSaveCompleteForGotRankReward OnSaveCompleteForGotRankRewardDelegate;

	/// <summary>
	/// Rank whose reward is being granted, kept between the save and the reward callbacks; it is
	/// used as a 1-based index into missionRankMaster.
	/// </summary>
	private int GotMissionRankReward;

	private bool IsCheckedDailyMission;//デイリーミッション一括更新フラグ


	private bool IsExistDisabler;

	/// <summary>
	/// ミッションの進捗情報のリスト
	/// </summary>
	public static List<UserMission> userMissions { get; set; }

	/// <summary>
	/// ミッショングループの進捗情報のリスト
	/// </summary>
	public static List<UserMissionGroup> userMissionGroups { get; set; }

	/// <summary>
	/// 現在のミッションランク
	/// </summary>
	public static int Level { get; private set; }

	/// <summary>
	/// ミッションの進捗情報
	/// </summary>
	public class UserMission {
		////////////////////
		//  クラスstart  
		////////////////////
		public int missionId;// missionのid
		public int groupId;// missionのgroupーid
		public int subGroupId;// missionのサブグループid
		/// <summary>
		/// Progress compared against the master mission's value; gauges read it as is, and daily,
		/// weekly or monthly resets set it back to 0.
		/// </summary>
		public long val;// missionの現在の進捗値
		public bool clear;// missionのクリアフラグ
		public bool gotReward;// 報酬取得フラグ
		/// <summary>
		/// Period string from SGUtils (day, week or month, by the mission's type); a reset happens
		/// whenever it differs from the current one, including when it is null on a fresh record.
		/// </summary>
		public string lastDate;// 最後にこのmissionのcounterをリセットした日付

		/// <summary>
		/// Looked up from MissionMaster at construction and never saved.
		/// </summary>
		public MissionMaster.MissionType missionType;// 取得したミッションの種類 デイリーorone off

		/// <summary>
		/// Source record, not updated afterwards; saves build fresh MissionData objects from the
		/// fields above instead.
		/// </summary>
		public MissionData org;// 所持してるmissionの情報
		////////////////////
		//  クラスend  
		////////////////////

		public long sortIndex;//ソート用
		public bool playable;
		//  コンストラクタ
		public UserMission(MissionData iMissionData) {

			org = iMissionData;

			missionId = iMissionData.missionId;
			groupId = iMissionData.groupId;
			subGroupId = iMissionData.subGroupId;
			val = iMissionData.val;
			clear = iMissionData.clear;
			gotReward = iMissionData.gotReward;
			lastDate = iMissionData.lastDate;
			missionType = MissionMaster.GetMissionTypeByMissionId(iMissionData.missionId);

			Initialize();
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public void Initialize() {
			
		}
	}

	/// <summary>
	/// ミッショングループの進捗データ
	/// </summary>
	public class UserMissionGroup {
		////////////////////
		//  クラスstart  
		////////////////////
		public int groupId;// group id
		public bool clear;// クリアフラグ
		public bool gotReward;// 報酬取得フラグ
		public string lastDate;// 最後にこのmissionGroupのcounterをリセットした日付
		public bool playable;

		public MissionMaster.MissionType missionType;// 取得したミッションの種類 デイリーorone off

		/// <summary>
		/// Source record kept as given; saves rebuild MissionGroupData from this object's fields.
		/// </summary>
		public MissionGroupData org;
		////////////////////
		//  クラスend  
		////////////////////

		
		public long sortIndex;//ソート用
		//  コンストラクタ
		public UserMissionGroup(MissionGroupData iMissionGroupData) {

			org = iMissionGroupData;

			groupId = iMissionGroupData.groupId;
			clear = iMissionGroupData.clear;
			gotReward = iMissionGroupData.gotReward;
			lastDate = iMissionGroupData.lastDate;
			// Unlike UserMission, groups keep playable and it is written back on save; weekly and
			// monthly resets set it to false.
			playable = iMissionGroupData.playable;
			missionType = MissionMaster.GetMissionTypeByMissionGroupId(groupId);

			Initialize();
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public void Initialize() {

		}
	}

	/// <summary>
	/// ゲージの状態
	/// </summary>
	public struct GaugeState {
		/// <summary>
		/// Both fields stay 0 when the master mission or the player's progress record is not found.
		/// </summary>
		public long value;// 現在値
		public long max;// 最大値
	}


	/// <summary>
	/// 1つのミッション進捗情報
	/// </summary>
	public class MissionData {
		public int groupId;// missionのグループid
		public int subGroupId;// missionのサブグループid
		public int missionId;// missionのid
		public long val;// missionの現在の進捗値
		public bool clear;// missionのクリアフラグ
		public bool gotReward;// 報酬取得フラグ
		public string lastDate;// 最後にこのmissionのcounterをリセットした日付
	}

	/// <summary>
	/// 1つのミッショングループ進捗情報
	/// </summary>
	public class MissionGroupData {
		public int groupId;// missionGroupのid
		public bool clear;// クリアフラグ
		public bool gotReward;// 報酬取得フラグ
		public string lastDate;// 最後にこのmissionGroupのcounterをリセットした日付
		public bool playable;// 販売媒体を購入済みか
	}

	/// <summary>
	/// ミッション情報一式
	/// </summary>
	public struct MissionDatas {
		/// <summary>
		/// Read into userMissions only during Initialize and rebuilt from userMissions on each
		/// save.
		/// </summary>
		public List<MissionData> missionDatas;// すべてのミッション進捗情報

		public List<MissionGroupData> missionGroupDatas;// ミッショングループ情報
		public long exp;// 現在のexp
		/// <summary>
		/// Ranks whose reward has been granted, in grant order; GetIsGotMissionRankReward searches
		/// it and GetEnableAndNotYetGetRewardCount subtracts its Count.
		/// </summary>
		public List<int> gotRewards;// 受取済みの報酬（ランク）
		public string lastLoginDateStr;// 最後にログインした日付
		public int sumLoginDay;// 総ログイン数

		/// <summary>
		/// Indexed by the price type passed to DrawGacha; Initialize pads it with zeros to at least
		/// 14 entries.
		/// </summary>
		public List<int> gachaCounts;// ガチャを引いた累計回数(ガチャの種類！回引いた、回引いた回数... でListに格納されている)
		public int friendSendEnergy;// フレンドへ送ったエナジーの累計
		/// <summary>
		/// Indexed by position in UsedExpStone's argument; padded to at least 5 entries on load.
		/// </summary>
		public List<int> usedExpStoneCounts; //消費した柘榴石の数(種類！1回引いた、2回引いた、3回引いた回数... でListに格納されている)
		public int itemCount;// 入手したアイテムの累計
		public int accessoryCount;// 入手したアクセサリの累計
		public int accessoryReinforceCount;// アクセサリの強化回数累計(素材、渡す、両方どれでもその枚数分足す)
		public int accessorySoldCount;// アクセサリの売却回数の累計
		/// <summary>
		/// Indexed by difficulty; padded on load to SystemSettings.Words.DIFFICULTY.Length entries.
		/// </summary>
		public List<int> dungeonClearedCounts;// ダンジョンをクリアした数(種類！１回クリア、２回クリア、３回クリア、回クリア...でListに格納されている)

		/// <summary>
		/// Kept as the highest value seen in any battle, not summed.
		/// </summary>
		public int maxCombo;// 戦闘中のコンボの最大値
		public int totalCombo;// 戦闘中のコンボの合計
		public int enemyKillCount;// ダンジョン攻略ごとに撃破した敵の種類ごとの数
		public int skillBlock;// 戦闘中に生成したスキルブロック数の合計
		public int blockCrushCount;// 戦闘中にブロックを消した数の合計
		public int spCount;// 戦闘中にSPを使った回数合計
		public int feverCount;// 戦闘中に発生させたフィーバー数合計

		public int useEnergy;// 消費したエナジー

		/// <summary>
		/// Group ids the player has already seen; it can be null on a fresh payload, so the readers
		/// here check for null first.
		/// </summary>
		public List<int> shownSpMissionGroups;// 既に表示したショット箱のid
	}

	/// <summary>
	/// Single shared instance; it is also passed to APIMissionSave.Exec as the event handler, which
	/// is how APIEventHandler receives the save result.
	/// </summary>
	public static readonly UserMissionData Instance = new UserMissionData();

	/// <summary>
	/// Must run before any other method, since it creates the working lists and loads missionDatas.
	/// The payload arrives as a JSON string wrapped in quotes with its inner quotes escaped; a
	/// payload that is just a pair of quote characters means no saved data and starts from empty
	/// lists.
	/// </summary>
	public void Initialize(string json) {

		// Both lists are replaced, so calling Initialize again drops any progress that was not
		// saved.
		userMissions = new List<UserMission>();
		userMissionGroups = new List<UserMissionGroup>();

		//Json -> Object
		if(json == "\"\"") 
		{
			// Fresh start: the lists later code indexes are created here, while
			// shownSpMissionGroups is left null.
			missionDatas = new MissionDatas();
			missionDatas.missionDatas = new List<MissionData>();
			missionDatas.missionGroupDatas = new List<MissionGroupData>();

			missionDatas.gachaCounts = new List<int>();
			missionDatas.usedExpStoneCounts = new List<int>();
			missionDatas.dungeonClearedCounts = new List<int>();
			missionDatas.gotRewards = new List<int>();
		}
		else {
			try {
				// Strips the outer quote characters, then unescapes the inner quotes; for example
				// "{\"exp\":5}" becomes {"exp":5} before mapping.
				json = json.Substring(1, json.Length - 2);
				json = json.Replace("\\\"", "\"");

				// LitJson fills only the keys present, so lists missing from older payloads stay
				// null and are filled in below.
				missionDatas = LitJson.JsonMapper.ToObject<MissionDatas>(json);
				if(missionDatas.shownSpMissionGroups == null) {
					missionDatas.shownSpMissionGroups = new List<int>();
				}
			}
			catch(System.Exception e) {
				// Any parse failure, including a payload too short for Substring, is logged and
				// replaced by empty mission and group lists. The counter lists are then created by
				// the null checks below, and exp, totals and shown groups start from their
				// defaults.
				Log.d(e.ToString());
				Log.e("ミッションデータの形式が変更されました。\n初期化してプレイし直して下さい\n(デバッグ用メッセージ)");
				missionDatas = new MissionDatas();
				missionDatas.missionDatas = new List<MissionData>();
				missionDatas.missionGroupDatas = new List<MissionGroupData>();
			}
		}

		// Wraps each stored record; the constructor looks up its mission type in MissionMaster.
		for(int i = 0 ; i < missionDatas.missionDatas.Count ; i++) {
			userMissions.Add(new UserMission(missionDatas.missionDatas[i]));
		}
		for(int i = 0 ; i < missionDatas.missionGroupDatas.Count ; i++) {
			userMissionGroups.Add(new UserMissionGroup(missionDatas.missionGroupDatas[i]));
		}

		if(missionDatas.gachaCounts == null) {
			missionDatas.gachaCounts = new List<int>();
		}
		// Pads with zeros so later index writes stay in range, keeping any longer list as is; a
		// stored list of 10 counts gets 4 zeros appended to reach 14.
		for(int i = missionDatas.gachaCounts.Count; i < 14; i++) {
			missionDatas.gachaCounts.Add(0);
		}

		if(missionDatas.usedExpStoneCounts == null) {
			missionDatas.usedExpStoneCounts = new List<int>();
		}
		for(int i = missionDatas.usedExpStoneCounts.Count; i < 5; i++) {
			missionDatas.usedExpStoneCounts.Add(0);
		}

		if(missionDatas.dungeonClearedCounts == null) {
			missionDatas.dungeonClearedCounts = new List<int>();
		}
		// Same padding, sized by the difficulty table so AddDungeonClearCount can index by
		// difficulty.
		for(int i = missionDatas.dungeonClearedCounts.Count; i < SystemSettings.Words.DIFFICULTY.Length; i++) {
			missionDatas.dungeonClearedCounts.Add(0);
		}

		if(missionDatas.gotRewards == null) {
			missionDatas.gotRewards = new List<int>();
		}


		// Level depends on exp, so it is recomputed after every load.
		CalcLevel();
	}

	//=============================================
	//■保存関係=[start]==============================================
	//=============================================

	public delegate void OnSaveComplete();
	/// <summary>
	/// セーブ
	/// </summary>
	public void SaveMissionData(OnSaveComplete iOnSaveComplete, string iFrom) {

		// iFrom only labels the log line.
		Log.i("SaveMissionData...", iFrom);
		IsExistDisabler = Disabler.Instance.IsShow;
		// Only one pending callback is kept; APIEventHandler clears it after running it.
		OnSaveCompleteDelegate = iOnSaveComplete;

		// The working lists must be copied into missionDatas first, or the JSON would hold the
		// mission state from the last load or save.
		UserMissionToMissionData();

		string json = LitJson.JsonMapper.ToJson(missionDatas);
		// Completion comes back through APIEventHandler on this instance; nothing here waits for
		// it.
		APIMissionSave.Exec(this, json);
	}

	/// <summary>
	/// UserMissionクラスの変更をUserMissionData.missionDatasへ変換する
	/// </summary>
	private void UserMissionToMissionData() {

		// Both lists are rebuilt from scratch, so a record removed from userMissions disappears
		// from the next save; missionType, playable and sortIndex of UserMission are not stored.
		missionDatas.missionDatas = new List<MissionData>();
		for(int i = 0 ; i < userMissions.Count ; i++) {
			MissionData md = new MissionData();
			md.groupId = userMissions[i].groupId;
			md.subGroupId = userMissions[i].subGroupId;
			md.missionId = userMissions[i].missionId;
			md.val = userMissions[i].val;
			md.clear = userMissions[i].clear;
			md.gotReward = userMissions[i].gotReward;
			md.lastDate = userMissions[i].lastDate;
			missionDatas.missionDatas.Add(md);
		}

		missionDatas.missionGroupDatas = new List<MissionGroupData>();
		for(int i = 0 ; i < userMissionGroups.Count ; i++) {
			MissionGroupData md = new MissionGroupData();
			md.groupId = userMissionGroups[i].groupId;
			md.clear = userMissionGroups[i].clear;
			md.gotReward = userMissionGroups[i].gotReward;
			md.playable = userMissionGroups[i].playable;
			md.lastDate = userMissionGroups[i].lastDate;
			missionDatas.missionGroupDatas.Add(md);
		}
	}

	/// <summary>
	/// Acts only on a successful APIMissionSave; on failure the stored callback is neither called
	/// nor cleared, so the next save replaces it.
	/// </summary>
	public void APIEventHandler(APIBase iSender, bool iSuccess) {
		if(iSuccess) {
			if(iSender is APIMissionSave) {
				if(OnSaveCompleteDelegate != null) {
					OnSaveCompleteDelegate();
					OnSaveCompleteDelegate = null;
				}
			}
		}
	}
	//=============================================
	//■保存関係=[end]==============================================
	//=============================================

	/// <summary>
	/// UserMissionDataの実体
	/// </summary>
	public MissionDatas GetUserMissionData() {
		// MissionDatas is a struct, so the caller gets a copy of the scalar fields, but the lists
		// inside are the same objects this class edits.
		return missionDatas;
	}

	//=============================================
	//■ミッションの進度確認系=[start]==============================================
	//=============================================

	/// <summary>
	/// ミッションをいくつクリアしているか
	/// </summary>
	public int GetClearCountByMissions(List<MissionMaster.Mission> iMissions) {
		// Counts missions whose progress record exists and is cleared; a mission with no record
		// counts as not cleared.
		int count = 0;
		for(int i = 0 ; i < iMissions.Count ; i++) {
			if(GetIsCleardById(iMissions[i].groupId, iMissions[i].id)) {
				count++;
			}
		}

		return count;
	}

	/// <summary>
	/// ミッショングループをいくつクリアしているか
	/// </summary>
	/// <param name="iMissions"></param>
	/// <returns></returns>
	public int GetClearAndNotGotRewardCountByMissionGroupss(List<MissionMaster.MissionGroup> iMissionGroups) {
		// Counts groups that pass GetIsCleardCompAndNotGotRewardByGroupId: a group record must
		// exist, every filtered mission must be cleared with its reward taken, and the group
		// reward must still be unclaimed.
		int count = 0;
		for(int i = 0 ; i < iMissionGroups.Count ; i++) {
			if(GetIsCleardCompAndNotGotRewardByGroupId(iMissionGroups[i].groupId)) {
				count++;
			}
		}

		return count;
	}

	/// <summary>
	/// ミッションをいくつクリアしていてかつ報酬をまだ受け取っていないか
	/// </summary>
	public int GetClearAndNotGotRewardCountByMissions(List<MissionMaster.Mission> iMissions) {
		// A mission with no progress record counts as neither cleared nor unclaimed.
		int count = 0;
		for(int i = 0 ; i < iMissions.Count ; i++) {

			if(GetIsCleardAndNotGotRewardById(iMissions[i].groupId, iMissions[i].id)) {
				count++;
			}
		}

		return count;
	}

	/// <summary>
	/// ミッションをいくつクリアしていてかつ報酬を受け取っているか
	/// </summary>
	public int GetClearAndGotRewardCountByMissions(List<MissionMaster.Mission> iMissions) {
		// Used by GetGaugeStateByGourpId as the filled part of a group gauge.
		int count = 0;
		for(int i = 0 ; i < iMissions.Count ; i++) {

			if(GetIsCleardAndGotRewardById(iMissions[i].groupId, iMissions[i].id)) {
				count++;
			}
		}

		return count;
	}

	/// <summary>
	/// idからmissionを探す
	/// </summary>
	private UserMission GetUserMissionById(int iGroupId, int iMissionId) {
		// Linear search; the first record matching both ids wins, and null means the mission was
		// never started.
		for(int i = 0 ; i < userMissions.Count ; i++) {
			if(userMissions[i].groupId == iGroupId && userMissions[i].missionId == iMissionId) {
				return userMissions[i];
			}
		}

		return null;
	}

	/// <summary>
	/// idからmissionGroupを探す
	/// </summary>
	private UserMissionGroup GetUserMissionGroupById(int iGroupId) {
		// Returns the first match or null; callers either treat null as not done or create the
		// record through AddUserMissionGroupById.
		for(int i = 0 ; i < userMissionGroups.Count ; i++) {
			if(userMissionGroups[i].groupId == iGroupId) {
				return userMissionGroups[i];
			}
		}

		return null;
	}

	/// <summary>
	/// 指定したミッションをクリアしているか
	/// </summary>
	public bool GetIsCleardById(int iGroupId, int iMissionId) {
		UserMission um = GetUserMissionById(iGroupId, iMissionId);
		if(um != null && um.clear) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// 指定したミッションをクリアしてかつ報酬を未取得か
	/// </summary>
	public bool GetIsCleardAndNotGotRewardById(int iGroupId, int iMissionId) {
		UserMission um = GetUserMissionById(iGroupId, iMissionId);
		if(um != null) {
			return um.clear && !um.gotReward;
		}

		return false;
	}

	/// <summary>
	/// 指定したミッションをクリアしてかつ報酬を取得済みか
	/// </summary>
	public bool GetIsCleardAndGotRewardById(int iGroupId, int iMissionId) {
		UserMission um = GetUserMissionById(iGroupId, iMissionId);
		if(um != null) {
			return um.clear && um.gotReward;
		}

		return false;
	}

	/// <summary>
	/// 指定したミッショングループをすべてクリアしているか
	/// </summary>
	public bool GetIsCleardByGroupId(int iGroupId) {

		// Starts true and is ANDed for each filtered mission, so it stays true only when every
		// mission is cleared and its reward taken; the loop does not stop early.
		bool ret = true;
		List<MissionMaster.Mission> missions = MissionMaster.GetMissionsByGroupId(iGroupId);
		missions = MissionMaster.GetFilteringMissionsForList(missions);

		for(int i = 0 ; i < missions.Count ; i++) {
			//1つでもクリアしていないのが見つかったら処理を終了
			ret &= GetIsCleardAndGotRewardById(missions[i].groupId, missions[i].id);
		}

		// An empty filtered list gives false, not true.
		return ret && missions.Count > 0;
	}

	/// <summary>
	/// 指定したミッショングループをすべてクリアしているかとグループの報酬を受け取っているか
	/// iIsThingGotGroupReward = trueの場合はグループの報酬を受け取っているかのチェック含む
	/// </summary>
	public bool GetIsCleardAndGotRewardByGroupId(int iGroupId, bool iIsThingGotGroupReward = false) {

		bool ret = true;
		List<MissionMaster.Mission> missions = MissionMaster.GetMissionsByGroupId(iGroupId);
		missions = MissionMaster.GetFilteringMissionsForList(missions);

		for(int i = 0 ; i < missions.Count ; i++) {
			//1つでもクリアしていないのが見つかったら処理を終了
			ret &= GetIsCleardAndGotRewardById(missions[i].groupId, missions[i].id);

			// With the flag, the group's own reward flag is ANDed in on each pass; if the group
			// has no record this check is skipped and only the missions decide.
			if(iIsThingGotGroupReward) {
				UserMissionGroup umg = GetUserMissionGroupById(iGroupId);
				if(umg != null) {
					ret &= umg.gotReward;
				}
			}
		}

		// Example: three missions all cleared and rewarded, group reward not taken, gives false
		// with the flag and true without it.
		return ret && missions.Count > 0;
	}

	/// <summary>
	/// 指定したミッショングループをすべてクリアしていて、かつ報酬をまだ受け取っていないか
	/// </summary>
	public bool GetIsCleardCompAndNotGotRewardByGroupId(int iGroupId) {
		// Needs a group record; without one the group counts as not complete.
		UserMissionGroup umg = GetUserMissionGroupById(iGroupId);

		if(umg != null) {
			return GetIsCleardByGroupId(iGroupId) && !umg.gotReward;
		}

		return false;
	}

	/// <summary>
	/// 指定したミッショングループをすべてクリアしていて、かつ報酬を受け取っている
	/// </summary>
	public bool GetIsCleardCompAndGotRewardByGroupId(int iGroupId) {
		UserMissionGroup umg = GetUserMissionGroupById(iGroupId);

		if(umg != null) {
			return GetIsCleardByGroupId(iGroupId) && umg.gotReward;
		}

		return false;
	}

	/// <summary>
	/// 報酬を取っていないmissionがいくつあるか
	/// </summary>
	public int GetClearAndNotGotRewardCount() {
		// Totals the three mission types; for daily and special this also includes whole groups
		// still waiting for their group reward.
		int count = 0;

		count += GetClearAndNotGotRewardCountByMissions(MissionMaster.MissionType.daily);
		count += GetClearAndNotGotRewardCountByMissions(MissionMaster.MissionType.normal);
		count += GetClearAndNotGotRewardCountByMissions(MissionMaster.MissionType.special);

		return count;
	}

	/// <summary>
	/// 報酬を取っていないmissionがあるMissionTypeの数
	/// </summary>
	public int GetClearAndNotGotRewardCountByMissions(MissionMaster.MissionType iMissionType) {
		int count = 0;

		List<MissionMaster.Mission> missions;
		// Special missions are limited to playable ones; the other types use every mission of the
		// type.
		if(iMissionType == MissionMaster.MissionType.special) {
			missions = MissionMaster.GetPlayableMissionsByType(iMissionType);
		}
		else {
			missions = MissionMaster.GetMissionsByType(iMissionType);
		}

		missions = MissionMaster.GetFilteringMissionsForList(missions);
		count += GetClearAndNotGotRewardCountByMissions(missions);

		// Normal missions add no group count; only daily and special do.
		if(iMissionType == MissionMaster.MissionType.daily) {
			List<MissionMaster.MissionGroup> missionGroups = MissionMaster.GetMissionGroupsByType(MissionMaster.MissionType.daily);
			count += GetClearAndNotGotRewardCountByMissionGroupss(missionGroups);
		}
		else if(iMissionType == MissionMaster.MissionType.special) {
			List<MissionMaster.MissionGroup> missionGroups = MissionMaster.GetMissionGroupsByType(MissionMaster.MissionType.special);
			count += GetClearAndNotGotRewardCountByMissionGroupss(missionGroups);
		}

		return count;
	}
	//=============================================
	//■gaugeのための取得系
	//=============================================
	/// <summary>
	/// ゲージを描画するための値を取得
	/// </summary>
	public GaugeState GetGaugeStateById(MissionMaster.MissionType iMissionType, int iMissionId) {
		GaugeState ret = new GaugeState();

		MissionMaster.Mission mission = MissionMaster.GetMissionByTypeAndId(iMissionType, iMissionId);
		if(mission != null) {
			// max comes from the master target even when the player has no progress record, giving
			// a gauge of 0 out of max.
			ret.max = mission.value;
			UserMission um = GetUserMissionById(mission.groupId, mission.id);
			if(um != null) {
				ret.value = um.val;
			}
		}
		return ret;
	}

	/// <summary>
	/// ゲージを描画するための値を取得
	/// </summary>
	public GaugeState GetGaugeStateByGourpId(int iGroupId) {
		GaugeState ret = new GaugeState();

		List<MissionMaster.Mission> missions = MissionMaster.GetMissionsByGroupId(iGroupId);
		missions = MissionMaster.GetFilteringMissionsForList(missions);
		// A group gauge counts missions, not progress: five filtered missions with three cleared
		// and rewarded gives value 3, max 5.
		ret.max = missions.Count;
		ret.value = GetClearAndGotRewardCountByMissions(missions);

		return ret;
	}

	//=============================================
	//■ミッションの進度確認系=[end]==============================================
	//=============================================

	/// <summary>
	/// ミッションを受注する
	/// </summary>
	public UserMission AddUserMissionById(MissionMaster.Mission iMission) {

		// Returns the existing record when there is one, so calling it again never duplicates a
		// mission.
		UserMission userMission = GetUserMissionById(iMission.groupId, iMission.id);
		if(userMission == null) {
			// New records start at 0 with a null lastDate, so the next reset check stamps the
			// current period on them.
			MissionData m = new MissionData();
			m.groupId = iMission.groupId;
			m.subGroupId = iMission.subGroupId;
			m.missionId = iMission.id;
			m.val = 0;
			m.clear = false;
			m.gotReward = false;

			UserMission um = new UserMission(m);
			// Added only to the working list; it reaches missionDatas on the next save.
			userMissions.Add(um);
			return um;
		}
		return userMission;
	}


	/// <summary>
	/// 経験値を加算する
	/// </summary>
	public Result AddExp(int iAddExp, bool iIsCalcOnly = false) {
		// Finds the rank bracket before and after adding exp. The rank table is read as ascending
		// exp thresholds, and a player at or above the last threshold gets ranksCount as level,
		// with base and next both set to the last threshold.
		Result result = new Result();

		var ranks = MissionRankMaster.missionRankMaster;
		int ranksCount = ranks.Length;

		result.beforeExp = missionDatas.exp;
		result.beforeBaseExp = ranks[ranks.Length - 1].exp;
		result.beforeLevel = ranksCount;
		result.beforeNextExp = ranks[ranks.Length - 1].exp;
		// Example with thresholds 0, 100, 300 and exp 150: i=1 fails (100 is not above 150), i=2
		// stops with level 2, base 100, next 300.
		for(int i = 1 ; i < ranksCount ; i++) {
			if(ranks[i].exp > missionDatas.exp) {
				result.beforeBaseExp = ranks[i - 1].exp;
				result.beforeLevel = i;
				result.beforeNextExp = ranks[i].exp;
				break;
			}
		}

		// Exp is capped at the last threshold; adding 500 to 150 with a top of 300 stores 300.
		long changeVal = missionDatas.exp + iAddExp;

		if(changeVal > ranks[ranks.Length - 1].exp) {
			changeVal = ranks[ranks.Length - 1].exp;
		}

		result.afterExp = changeVal;
		result.afterBaseExp = ranks[ranks.Length - 1].exp;
		result.afterLevel = ranksCount;
		result.afterNextExp = ranks[ranks.Length - 1].exp;

		// Same search as above, run on the capped value.
		for(int i = 1 ; i < ranksCount ; i++) {
			if(ranks[i].exp > changeVal) {
				result.afterBaseExp = ranks[i - 1].exp;
				result.afterLevel = i;
				result.afterNextExp = ranks[i].exp;

				break;
			}
		}

		if(result.afterPlus > AccessoryRankMasterData.plusToLevel.Length) {
			result.afterPlus = AccessoryRankMasterData.plusToLevel.Length;
		}

		// With iIsCalcOnly the result is only a preview; otherwise exp, Level and the server copy
		// are updated, and the save gets no callback.
		if(!iIsCalcOnly) {
			missionDatas.exp = changeVal;

			CalcLevel();
			SaveMissionData(null, "AddExp");
		}

		return result;
	}

	/// <summary>
	/// Kept in step with exp by Initialize and AddExp; the rank reward checks below read Level.
	/// </summary>
	private void CalcLevel() {
		Level = MissionRankMaster.GetMissionRankByExp(missionDatas.exp);
	}

	public delegate void OnSaveCompleteForGotRankReward();
	/// <summary>
	/// 指定したランクの報酬をもらう
	/// ※ランクが足りない、すでに報酬を取ったランクを指定したらなにもしない
	/// </summary>
	public void AddGotMissionRankReward(int iRank, OnSaveCompleteForGotRankReward iOnSaveCompleteForGotRankReward) {
		// Stored first so both the no-save path and the dialog path below can call it.
		OnSaveCompleteForGotRankRewardDelegate = iOnSaveCompleteForGotRankReward;

		// 保存したかどうか
		bool isSave = false;
		// All four checks must pass: rank reached, not already granted, rank at least 1, and rank
		// within the rank table. Example: Level 3 with ranks 1 and 2 granted allows iRank 3 but
		// not 2 or 4.
		if(
			Level >= iRank &&// ランクが足りているか
			!GetIsGotMissionRankReward(iRank) &&// すでに報酬を取ってないか
			iRank >= 1 &&// 0以下を指定されていないか
			MissionRankMaster.missionRankMaster.Length >= iRank)// 存在しないランクを指定されていないか
		{
			isSave = true;
			Disabler.Instance.Show(false, true);
			// The rank is recorded before saving so the saved payload already marks it granted.
			missionDatas.gotRewards.Add(iRank);
			GotMissionRankReward = iRank;
			// Chain after a successful save: OnSaveCompleteForGotReward grants the item,
			// OnSavedGotItem hides the Disabler and opens the dialog, and closing the dialog runs
			// the caller's callback.
			SaveMissionData(OnSaveCompleteForGotReward, "AddGotMissionRankReward");
		}

		// When the checks fail, the callback runs at once, so the caller is not left waiting.
		if(!isSave && OnSaveCompleteForGotRankRewardDelegate != null) {
			OnSaveCompleteForGotRankRewardDelegate();
		}
	}

	public int GetEnableAndNotYetGetRewardCount() {
		// Level - 1 ranks are treated as claimable; Level 5 with two ranks granted gives 4 - 2 =
		// 2.
		int enableCount = Level - 1;
		int gotCount = missionDatas.gotRewards.Count;

		return enableCount - gotCount;
	}

	private void OnSaveCompleteForGotReward() {
		// Rank is 1-based, so rank 1 reads element 0; AddGotMissionRankReward already checked that
		// it lies within the table.
		Reward reward = MissionRankMaster.missionRankMaster[GotMissionRankReward - 1].reward;
		MyStatus.status.AddItem(reward, true, OnSavedGotItem);
	}

	private void OnSavedGotItem() {
		// Closes the Disabler opened in AddGotMissionRankReward before showing the dialog.
		Disabler.Instance.Hide();
		Reward reward = MissionRankMaster.missionRankMaster[GotMissionRankReward - 1].reward;
		GotItemDialog.Show(reward, OnCloseGotRankRewardDialog);
	}

	private void OnCloseGotRankRewardDialog() {
		if(OnSaveCompleteForGotRankRewardDelegate != null) {
			OnSaveCompleteForGotRankRewardDelegate();
		}
	}

	/// <summary>
	/// 指定したランクの報酬をもらっているか
	/// </summary>
	public bool GetIsGotMissionRankReward(int iRank) {
		// False when the list is null as well as when the rank is absent.
		return missionDatas.gotRewards != null && missionDatas.gotRewards.IndexOf(iRank) != -1;
	}

	/// <summary>
	/// ミッショングループを受注する
	/// </summary>
	public UserMissionGroup AddUserMissionGroupById(int iGroupId) {

		// Returns the existing group when present; a new one starts not cleared, not rewarded and
		// not playable, with a null lastDate.
		UserMissionGroup userMissionGroup = GetUserMissionGroupById(iGroupId);
		if(userMissionGroup == null) {
			MissionGroupData m = new MissionGroupData();
			m.groupId = iGroupId;
			m.clear = false;
			m.gotReward = false;
			m.playable = false;

			UserMissionGroup um = new UserMissionGroup(m);
			userMissionGroups.Add(um);
			return um;
		}


		return userMissionGroup;
	}

	/// <summary>
	/// MissionGroupの販売媒体を買ったか
	/// </summary>
	public bool GetIsPlayableByGroupId(int iGroupId) {
		MissionMaster.MissionGroup group = MissionMaster.GetMissionGroupById(iGroupId);
		// Groups priced 0 are always playable; otherwise the stored playable flag decides, and a
		// missing record means not playable.
		if(group != null && group.price == 0) {
			return true;
		}
		UserMissionGroup mg = GetUserMissionGroupById(iGroupId);
		return mg != null && mg.playable;
	}

	/// <summary>
	/// 最終ログイン日の保存
	/// </summary>
	public void SetLastLoginDate(bool iIsSave, OnSaveComplete iOnSaveComplete = null) {
		string currentDateStr = SGUtils.GetDateStringByServerTime();
		// sumLoginDay is raised on every call with no check against the stored date, so callers
		// decide when a new login day has begun.
		missionDatas.lastLoginDateStr = currentDateStr;

		// 総ログイン数を記録する
		missionDatas.sumLoginDay++;

		// Without saving, the callback still runs at once so callers continue the same way.
		if(iIsSave) {
			SaveMissionData(iOnSaveComplete, "SetLastLoginDate");
		}
		else if(iOnSaveComplete != null) {
			iOnSaveComplete();
		}
	}

	/// <summary>
	/// ガチャを引いた
	/// </summary>
	/// <param name="iPriceType">iPriceType == -1 なら無料
	/// 0 カード 1 7本RTA 2 大人ガチャ 3 ナイトガチャ
	/// </param>
	public void DrawGacha(int iPriceType, int iGachaId, int iGachaType, bool iIsSave) {

		//ガチャを引いた数を記録する
		if(iPriceType >= 0) {
			// A price type of -1 skips the per-type count; any other value indexes gachaCounts,
			// which Initialize sized to at least 14 entries.
			missionDatas.gachaCounts[iPriceType]++;
		}

		//ガチャを引いた累計値のミッション一覧を取得する
		var target = MissionMaster.GetMissionsByFilteringValueType(MissionMaster.GetAllPlayableMissions(), MissionMaster.MissionValueType.gachaSumCount);

		//各ミッションへ加算する
		for(int i = 0 ; i < target.Count ; i++) {
			// Reset before adding, so a draw in a new period starts from 0 rather than adding to
			// the old value.
			ResetCounterAtNewDay(target[i]);

			//ガチャの種類や金額の指定があるか
			if(target[i].dataId > 0) {
				// Filters are checked in order and only the first one set applies: gacha id, then
				// price type, then gacha type; with none set any draw counts. Each matching
				// mission gains 1 per call.
				MissionMaster.BasicMissionData baseData = (MissionMaster.BasicMissionData)MissionMaster.GetVariousMissionDataByDataId((MissionMaster.DataType)target[i].dataType, target[i].dataId);

				//ガチャの種類が指定されている
				if(baseData.gachaId != -1) {
					if(baseData.gachaId == iGachaId) {
						AddUserMissionVal(target[i], 1);
					}
				}
				//金額）が指定されている
				else if(baseData.priceType != -1) {
					if(baseData.priceType == iPriceType) {
						AddUserMissionVal(target[i], 1);
					}
				}
				else if(baseData.gachaType != -1) {
					if(baseData.gachaType == iGachaType) {
						AddUserMissionVal(target[i], 1);
					}
				}
				else {
					AddUserMissionVal(target[i], 1);
				}
			}
			else {
				AddUserMissionVal(target[i], 1);
			}
		}

		if(iIsSave) {
			SaveMissionData(null, "DrawGacha");
		}
	}

	/// <summary>
	/// フレンドに送った
	/// </summary>
	public void AddSendEnegyCount(int iAddCount, bool iIsSave) {
		// The lifetime total and each matching mission both grow by the whole iAddCount.
		missionDatas.friendSendEnergy += iAddCount;

		//フレンドに送ったエナジーの数のミッションを取得する
		var target = MissionMaster.GetMissionsByFilteringValueType(MissionMaster.GetAllPlayableMissions(), MissionMaster.MissionValueType.friendSendEnergy);

		//各ミッションへ加算する
		for(int i = 0 ; i < target.Count ; i++) {
			ResetCounterAtNewDay(target[i]);
			AddUserMissionVal(target[i], iAddCount);
		}

		if(iIsSave) {
			SaveMissionData(null, "AddSendEnergyCount");
		}
	}

	/// <summary>
	/// アクセサリを獲得した
	/// </summary>
	public void GotAccessory(List<UserAccessoryData.UserAccessory> iAccessories, bool iIsSave) {
		missionDatas.accessoryCount += iAccessories.Count;

		//アクセサリ獲得数のミッション・アクセサリの累計値のミッションで目標数を探す
		for(int i = 0 ; i < iAccessories.Count ; i++) {
			// The target list is rebuilt for every accessory, and each accessory that passes a
			// mission's filter adds 1 to it.
			var target = MissionMaster.GetMissionsByFilteringValueType(MissionMaster.GetAllPlayableMissions(), MissionMaster.MissionValueType.accessorySumValue);
			//各ミッションへ加算する
			for(int j = 0 ; j < target.Count ; j++) {
				ResetCounterAtNewDay(target[j]);

				//アクセサリの種類やレア度の指定があるか
				if(target[j].dataId > 0) {
					MissionMaster.AccessoryMissionData baseData = (MissionMaster.AccessoryMissionData)MissionMaster.GetVariousMissionDataByDataId((MissionMaster.DataType)target[j].dataType, target[j].dataId);

					//アクセサリの種類が指定されている
					if(baseData.accessoryId != -1) {
						if(baseData.accessoryId == iAccessories[i].id) {
							AddUserMissionVal(target[j], 1);
						}
					}
					//レア度指定
					else if(baseData.accessoryRare != -1) {
						// The rarity filter is a minimum: with accessoryRare 4 and accessories of
						// rarity 3, 4 and 5, the mission gains 2.
						if(AccessoryMaster.GetAccessoryDataById(iAccessories[i].id).rarity >= baseData.accessoryRare) {
							AddUserMissionVal(target[j], 1);
						}
					}
					else {
						AddUserMissionVal(target[j], 1);
					}
				}
				else {
					AddUserMissionVal(target[j], 1);
				}

			}
		}

		if(iIsSave) {
			SaveMissionData(null, "GotAccessory");
		}
	}

	/// <summary>
	/// アクセサリを強化した
	/// </summary>
	public void ReinforcedAccessory(UserAccessoryData.UserAccessory iBaseAccessory, bool iIsSave) {
		//アクセサリが強化された回数を記録する
		missionDatas.accessoryReinforceCount++;


		// One call counts as one reinforcement, judged only by the base accessory's id or rarity.
		var target = MissionMaster.GetMissionsByFilteringValueType(MissionMaster.GetAllPlayableMissions(), MissionMaster.MissionValueType.accessorySynthesisCount);
		//各ミッションへ加算する
		for(int j = 0 ; j < target.Count ; j++) {
			ResetCounterAtNewDay(target[j]);

			//アクセサリの種類やレア度の指定があるか
			if(target[j].dataId > 0) {
				MissionMaster.AccessoryMissionData baseData = (MissionMaster.AccessoryMissionData)MissionMaster.GetVariousMissionDataByDataId((MissionMaster.DataType)target[j].dataType, target[j].dataId);

				//アクセサリの種類が指定されている
				if(baseData.accessoryId != -1) {
					if(baseData.accessoryId == iBaseAccessory.id) {
						AddUserMissionVal(target[j], 1);
					}
				}
				//レア度指定
				else if(baseData.accessoryRare != -1) {
					if(AccessoryMaster.GetAccessoryDataById(iBaseAccessory.id).rarity >= baseData.accessoryRare) {
						AddUserMissionVal(target[j], 1);
					}
				}
				else {
					AddUserMissionVal(target[j], 1);
				}
			}
			else {
				AddUserMissionVal(target[j], 1);
			}
		}

		if(iIsSave) {
			SaveMissionData(null, "ReinforceAccessory");
		}
	}

	/// <summary>
	/// アクセサリを売却した
	/// </summary>
	public void SoledAccessory(List<UserAccessoryData.UserAccessory> iAccessories, bool iIsSave) {
		// Same filters as GotAccessory, applied to each sold accessory.
		missionDatas.accessorySoldCount += iAccessories.Count;

		//アクセサリ獲得数のミッション・アクセサリの累計値のミッションで目標数を探す
		for(int i = 0 ; i < iAccessories.Count ; i++) {
			var target = MissionMaster.GetMissionsByFilteringValueType(MissionMaster.GetAllPlayableMissions(), MissionMaster.MissionValueType.accessorySaleCount);
			//各ミッションへ加算する
			for(int j = 0 ; j < target.Count ; j++) {
				ResetCounterAtNewDay(target[j]);

				//アクセサリの種類やレア度の指定があるか
				if(target[j].dataId > 0) {
					MissionMaster.AccessoryMissionData baseData = (MissionMaster.AccessoryMissionData)MissionMaster.GetVariousMissionDataByDataId((MissionMaster.DataType)target[j].dataType, target[j].dataId);

					//アクセサリの種類が指定されている
					if(baseData.accessoryId != -1) {
						if(baseData.accessoryId == iAccessories[i].id) {
							AddUserMissionVal(target[j], 1);
						}
					}
					//レア度指定
					else if(baseData.accessoryRare != -1) {
						if(AccessoryMaster.GetAccessoryDataById(iAccessories[i].id).rarity >= baseData.accessoryRare) {
							AddUserMissionVal(target[j], 1);
						}
					}
					else {
						AddUserMissionVal(target[j], 1);
					}
				}
				else {
					AddUserMissionVal(target[j], 1);
				}
			}
		}
		if(iIsSave) {
			SaveMissionData(null, "SoledAccessory");
		}
	}

	/// <summary>
	/// 経験値を消費した
	/// </summary>
	public void UsedExpStone(List<int> iStoneCounts, bool iIsSave) {
		int sumCount = 0;
		int stoneSum = 0;
		//経験値をどの経験値を使ったか記録しておく
		for(int i = 0 ; i < iStoneCounts.Count ; i++) {
			// iStoneCounts is added position by position, so it must not be longer than
			// usedExpStoneCounts, which holds at least 5 entries after Initialize.
			missionDatas.usedExpStoneCounts[i] += iStoneCounts[i];

			sumCount += missionDatas.usedExpStoneCounts[i];
			stoneSum += iStoneCounts[i];
		}

		//経験値を消費した累計値のミッション一覧を取得する
		var target = MissionMaster.GetMissionsByFilteringValueType(MissionMaster.GetAllPlayableMissions(), MissionMaster.MissionValueType.shimobeSynthesisCount);

		//各ミッションへ加算する
		for(int i = 0 ; i < target.Count ; i++) {
			ResetCounterAtNewDay(target[i]);

			// Missions get the stones used in this call: counts of 2, 0 and 3 add 5.
			AddUserMissionVal(target[i], stoneSum);
		}

		if(iIsSave) {
			SaveMissionData(null, "UseExpStone");
		}
	}

	/// <summary>
	/// 経験値(柘榴石)を消費した総回数
	/// </summary>
	public int GetSumUsedExpStoneCount() {
		// Lifetime total across all stone kinds.
		int sumCount = 0;
		for(int i = 0 ; i < missionDatas.usedExpStoneCounts.Count ; i++) {

			sumCount += missionDatas.usedExpStoneCounts[i];
		}

		return sumCount;
	}

	/// <summary>
	/// ガチャを引いた回数
	/// </summary>
	public int GetSumGachaCount() {
		// Lifetime draws across all price types; draws passed with price type -1 are not in this
		// list.
		int sumCount = 0;
		for(int i = 0 ; i < missionDatas.gachaCounts.Count ; i++) {
			sumCount += missionDatas.gachaCounts[i];
		}

		return sumCount;
	}

	/// <summary>
	/// アイテム(装備)を獲得した
	/// </summary>
	public void GotItem(ItemMaster.ItemData iItem, bool iIsSave) {
		// Each call counts one item; missions with an item id count only that item, others count
		// any item.
		missionDatas.itemCount++;

		//アイテムを獲得した累計値のミッション一覧を取得する
		var target = MissionMaster.GetMissionsByFilteringValueType(MissionMaster.GetAllPlayableMissions(), MissionMaster.MissionValueType.itemSumValue);

		//各ミッションへ加算する
		for(int i = 0 ; i < target.Count ; i++) {
			ResetCounterAtNewDay(target[i]);

			//アイテムの指定があるか
			if(target[i].dataId > 0) {
				MissionMaster.ItemMissionData baseData = (MissionMaster.ItemMissionData)MissionMaster.GetVariousMissionDataByDataId((MissionMaster.DataType)target[i].dataType, target[i].dataId);

				//アイテムの種類が指定されている
				if(baseData.itemId != -1) {
					if(baseData.itemId == iItem.itemId) {
						AddUserMissionVal(target[i], 1);
					}
				}
				else {
					AddUserMissionVal(target[i], 1);
				}
			}
			else {
				AddUserMissionVal(target[i], 1);
			}

		}

		if(iIsSave) {
			SaveMissionData(null, "GotItem");
		}
	}

	/// <summary>
	/// ダンジョンをクリアした
	/// </summary>
	public void AddDungeonClearCount(DungeonData.DUNGEON_DATA iDungeonData, int iDifficulty, int iContinueCount, bool iIsSave) {
		//ダンジョンを難易度ごとに何回クリアしたか記録する
		missionDatas.dungeonClearedCounts[iDifficulty]++;


		//ダンジョンクリア回数のミッション一覧を取得する
		var target = MissionMaster.GetMissionsByFilteringValueType(MissionMaster.GetAllPlayableMissions(), MissionMaster.MissionValueType.dungeonClear);

		//各ミッションへ加算する
		for(int i = 0 ; i < target.Count ; i++) {
			// Reset first so a clear in a new period is counted from 0; iDifficulty was already
			// used above as an index into dungeonClearedCounts, so it must be below the difficulty
			// table length.
			ResetCounterAtNewDay(target[i]);

			//missionに指定があるか
			if(target[i].dataId > 0) {
				// The master entry is cast with as, so a different data type gives null instead of
				// an exception.
				MissionMaster.BaseMissionData baseData = MissionMaster.GetVariousMissionDataByDataId((MissionMaster.DataType)target[i].dataType, target[i].dataId);
				MissionMaster.DungeonMissionData data = baseData as MissionMaster.DungeonMissionData;
				// Every set condition must pass, and isOK only ever goes from true to false; a
				// dungeon id filter takes precedence over an area filter.
				bool isOK = true;
				if(data != null) {
					//ダンジョンの指定があるか
					if(data.dungeonId != -1) {
						if(data.dungeonId != iDungeonData.dungeonId) {
							isOK = false;
						}
					}
					else if(data.areaId != -1) {//エリアの指定がある
						if(data.areaId != iDungeonData.areaId) {
							isOK = false;
						}
					}

					//指定したしもべID
					if(data.shimobeId.Count > 0) {
						// The deck checks and the supporter, heal and SP checks read MyStatus,
						// DungeonManager and GameManager as they stand when this method runs.
						if(!MyStatus.status.GetIsExistsAllShimobeInCurrentDeck(data.shimobeId)) {
							isOK = false;
						}
					}

					//指定したしもべの種類
					if(data.shimobeType != -1) {
						if(!MyStatus.status.GetIsAllUseableShimobeTypeInCurrentDeck(data.shimobeType)) {
							isOK = false;
						}
					}

					//しもべの数制限
					if(data.shimobeCountLimit != -1) {
						// The count limit is a maximum: a limit of 3 fails with 4 in the deck and
						// passes with 3.
						if(MyStatus.status.GetShimobeCountInCurrentDeck() > data.shimobeCountLimit) {
							isOK = false;
						}
					}

					//しもべのレア度制限以下か
					if(data.shimobeRareLimit != -1) {
						if(MyStatus.status.GetIsExistOverRareInCurrentDeck(data.shimobeRareLimit)) {
							isOK = false;
						}
					}

					//しもべの合計レア度制限以下か
					if(data.shimobeSumRareLimit != -1) {
						if(MyStatus.status.GetIsExistOverSumRareInCurrentDeck(data.shimobeSumRareLimit)) {
							isOK = false;
						}
					}

					if(data.continueLimit != -1) {
						if(iContinueCount > data.continueLimit) {
							isOK = false;
						}
					}

					if(data.difficulty != -1 && iDifficulty != data.difficulty) {
						isOK = false;
					}

					//サポーター不使用縛り
					if(data.nosupporter && DungeonManager.Instance.SelectedSupporter != null) {
						isOK = false;
					}

					//回復不使用縛り
					if(data.notHeal && GameManager.Instance.HealCount > 0) {
						isOK = false;
					}

					//SP不使用縛り
					if(data.notUseSp && GameManager.Instance.UseSpCount > 0) {
						isOK = false;
					}

				}
				else {     // ダンジョンID、ダンジョンエリアID以外のミッション対象データを指定したケース
					// The mismatch is logged, but isOK is still true, so the mission is counted as
					// if it had no filter.
					Log.e("MissionMasterに問題あり>>>DataType/DataId/baseMission.DataId", (MissionMaster.DataType)target[i].dataType, target[i].dataId, baseData.dataId);
				}

				if(isOK) {
					AddUserMissionVal(target[i], 1);
				}
			}
			else {
				AddUserMissionVal(target[i], 1);
			}
		}

		if(iIsSave) {
			SaveMissionData(null, "AddDungeonClearCount");
		}
	}

	/// <summary>
	/// エナジーを使った
	/// </summary>
	public void AddUseEnergy(DungeonData.DUNGEON_DATA iDungeonData, int iDifficulty, int iContinueCount, bool iIsSave) {
		//エナジー以外のチケット等は除外
		if(iDungeonData.priceType != 4) {
			// Only dungeons with price type 4 count; any other price type returns before any
			// counter changes.
			return;
		}

		// The dungeon's price is added both to the lifetime total and to each matching mission.
		missionDatas.useEnergy += iDungeonData.price;

		//ダンジョンクリア回数のミッション一覧を取得する
		var target = MissionMaster.GetMissionsByFilteringValueType(MissionMaster.GetAllPlayableMissions(), MissionMaster.MissionValueType.useEnergy);

		//各ミッションへ加算する
		for(int i = 0 ; i < target.Count ; i++) {
			ResetCounterAtNewDay(target[i]);

			//missionに指定があるか
			if(target[i].dataId > 0) {
				// Direct cast: the master entry must be dungeon mission data here.
				MissionMaster.DungeonMissionData baseData = (MissionMaster.DungeonMissionData)MissionMaster.GetVariousMissionDataByDataId((MissionMaster.DataType)target[i].dataType, target[i].dataId);

				bool isOK = true;
				//ダンジョンの指定があるか
				if(baseData.dungeonId != -1) {
					if(baseData.dungeonId != iDungeonData.dungeonId) {
						isOK = false;
					}
				}
				else if(baseData.areaId != -1) {//エリアの指定がある
					if(baseData.areaId != iDungeonData.areaId) {
						isOK = false;
					}
				}

				if(isOK) {
					AddUserMissionVal(target[i], iDungeonData.price);
				}
			}
			else {
				AddUserMissionVal(target[i], iDungeonData.price);
			}

		}

		if(iIsSave) {
			SaveMissionData(null, "AddUseEnergy");
		}
	}

	/// <summary>
	/// ダンジョンを攻略した総数
	/// </summary>
	public int GetSumDungeonClearCount() {
		// Sums across difficulties and returns 0 when the list is null.
		int sumCount = 0;
		if(missionDatas.dungeonClearedCounts != null) {
			for(int i = 0 ; i < missionDatas.dungeonClearedCounts.Count ; i++) {

				sumCount += missionDatas.dungeonClearedCounts[i];
			}
		}
		return sumCount;
	}

	/// <summary>
	/// 戦闘時に発生したコンボ数、ブロック消去数などを取得する
	/// </summary>
	public void SetBattleCounter(DungeonPlayData.MISSION_DATA iMissionData, bool iIsSave, OnSaveComplete iOnSaveComplete = null) {

		//コンボの最大値を記録する
		if(iMissionData.maxCombo > missionDatas.maxCombo) {
			// The lifetime record keeps the largest combo from any battle.
			missionDatas.maxCombo = iMissionData.maxCombo;
		}
		//とある一回の戦闘中での目標値なので、加算ではなく、指定した値より大きいなら上書きするという挙動にする
		var targetMaxCombo = MissionMaster.GetMissionsByFilteringValueType(MissionMaster.GetAllPlayableMissions(), MissionMaster.MissionValueType.combo);
		for(int i = 0 ; i < targetMaxCombo.Count ; i++) {
			ResetCounterAtNewDay(targetMaxCombo[i]);

			// Combo missions take the larger of the stored value and this battle's combo: a stored
			// 12 and a combo of 9 leaves 12.
			OverrideUserMissionVal(targetMaxCombo[i], iMissionData.maxCombo, true);
		}


		//コンボの総計数を記録する
		missionDatas.totalCombo += iMissionData.totalCombo;

		var targetTotalCombo = MissionMaster.GetMissionsByFilteringValueType(MissionMaster.GetAllPlayableMissions(), MissionMaster.MissionValueType.totalCombo);
		//各ミッションへ加算する
		for(int i = 0 ; i < targetTotalCombo.Count ; i++) {
			ResetCounterAtNewDay(targetTotalCombo[i]);
			AddUserMissionVal(targetTotalCombo[i], iMissionData.totalCombo);
		}



		//倒した敵の種類毎の数を記録する
		missionDatas.enemyKillCount += iMissionData.enemyKillData.Count;

		// Each kill entry is judged on its own, and each one that passes adds 1.
		var target2 = MissionMaster.GetMissionsByFilteringValueType(MissionMaster.GetAllPlayableMissions(), MissionMaster.MissionValueType.enemyKillCount);
		//各ミッションへ加算する
		for(int i = 0 ; i < target2.Count ; i++) {
			ResetCounterAtNewDay(target2[i]);

			//sheetに指定があるか
			if(target2[i].dataId > 0) {
				MissionMaster.InsideDungeonMissionData baseData = (MissionMaster.InsideDungeonMissionData)MissionMaster.GetVariousMissionDataByDataId((MissionMaster.DataType)target2[i].dataType, target2[i].dataId);
				for(int j = 0 ; j < iMissionData.enemyKillData.Count ; j++) {
					bool isOK = true;

					// An enemy id list takes precedence over a type filter; the boss filter
					// applies on top of either.
					if(baseData.enemyId != null && baseData.enemyId.Count > 0) {//特定のしもべの指定
						if(baseData.enemyId.IndexOf(iMissionData.enemyKillData[j].enemyId) == -1) {
							isOK = false;
						}
					}
					else if(baseData.shimobeType != -1) {//種類の指定
						if(baseData.shimobeType != iMissionData.enemyKillData[j].GetEnemyType()) {
							isOK = false;
						}
					}

					if(baseData.BossType) {//BOSSの指定がある
						if(!iMissionData.enemyKillData[j].isBoss) {
							isOK = false;
						}
					}

					if(isOK) {
						AddUserMissionVal(target2[i], 1);
					}
				}
			}
			else {
				// Without a filter the mission gains one per kill entry.
				for(int j = 0 ; j < iMissionData.enemyKillData.Count ; j++) {
					AddUserMissionVal(target2[i], 1);
				}
			}
		}

		//生成したスキルブロック数を記録する
		missionDatas.skillBlock += iMissionData.skillBlockCount;

		var target3 = MissionMaster.GetMissionsByFilteringValueType(MissionMaster.GetAllPlayableMissions(), MissionMaster.MissionValueType.skillBlockGenerate);
		//各ミッションへ加算する
		for(int i = 0 ; i < target3.Count ; i++) {
			ResetCounterAtNewDay(target3[i]);
			AddUserMissionVal(target3[i], iMissionData.skillBlockCount);
		}



		//ブロックを消した数を記録する
		int sumCrushCount = 0;
		for(int i = 0 ; i < iMissionData.blockCrushCounts.Count ; i++) {
			sumCrushCount += iMissionData.blockCrushCounts[i];
		}
		// The lifetime total is the sum over all block kinds from this battle.
		missionDatas.blockCrushCount += sumCrushCount;

		var target4 = MissionMaster.GetMissionsByFilteringValueType(MissionMaster.GetAllPlayableMissions(), MissionMaster.MissionValueType.blockCrushCount);
		//各ミッションへ加算する
		for(int i = 0 ; i < target4.Count ; i++) {
			ResetCounterAtNewDay(target4[i]);

			//ブロックの指定があるか
			if(target4[i].dataId != 0) {
				// Here a nonzero dataId selects a filter, where the other sections test for a
				// value above 0.
				MissionMaster.InsideDungeonMissionData baseData = (MissionMaster.InsideDungeonMissionData)MissionMaster.GetVariousMissionDataByDataId((MissionMaster.DataType)target4[i].dataType, target4[i].dataId);


				//ブロックの種類が指定されている
				if(baseData.blockType != -1) {
					for(int j = 0 ; j < iMissionData.blockCrushCounts.Count ; j++) {
						// The loop only acts when j equals blockType, so the mission gains that
						// block kind's count once. Example: counts 3, 0 and 5 with blockType 2 add
						// 5; a zero count adds nothing.
						if(baseData.blockType == j && iMissionData.blockCrushCounts[baseData.blockType] > 0) {
							AddUserMissionVal(target4[i], iMissionData.blockCrushCounts[baseData.blockType]);
						}
					}
				}
				else {//ブロックの指定なし
					// With no block filter the whole sum is added, 8 in the example above.
					AddUserMissionVal(target4[i], sumCrushCount);
				}
			}
			else {
				// Adds each kind in turn, which totals the same sum.
				for(int j = 0 ; j < iMissionData.blockCrushCounts.Count ; j++) {
					AddUserMissionVal(target4[i], iMissionData.blockCrushCounts[j]);
				}
			}

		}

		//SPを使った回数を記録する
		missionDatas.spCount += iMissionData.spCount;

		var target5 = MissionMaster.GetMissionsByFilteringValueType(MissionMaster.GetAllPlayableMissions(), MissionMaster.MissionValueType.spUseCount);
		//各ミッションへ加算する
		for(int i = 0 ; i < target5.Count ; i++) {
			ResetCounterAtNewDay(target5[i]);
			AddUserMissionVal(target5[i], iMissionData.spCount);
		}

		//フィーバーを発生させた数を記録する
		missionDatas.feverCount += iMissionData.feverCount;

		var target6 = MissionMaster.GetMissionsByFilteringValueType(MissionMaster.GetAllPlayableMissions(), MissionMaster.MissionValueType.feverCount);
		//各ミッションへ加算する
		for(int i = 0 ; i < target6.Count ; i++) {
			ResetCounterAtNewDay(target6[i]);
			AddUserMissionVal(target6[i], iMissionData.feverCount);
		}

		if(iIsSave) {
			// The callback is only passed on when saving; with iIsSave false it is not called.
			SaveMissionData(iOnSaveComplete, "BattleCounter");
		}
	}

	//=============================================
	//■SpecialMission
	//============================================
	/// <summary>
	/// デイリーの判定フラグを解除する
	/// </summary>
	private void ResetCheckAndResetCounterAllAtNewDayFlug() {
		IsCheckedDailyMission = false;
	}

	/// <summary>
	/// 新たに出現したミッショングループかを確認
	/// </summary>
	public bool GetIsNewSpecialMissionGroup(int iMissionGroupId) {
		// A group counts as new when it is not in shownSpMissionGroups and has not been made
		// playable; with a null list it is always new.
		bool isManuallyPaid = false;

		UserMissionData.UserMissionGroup umg = GetUserMissionGroupById(iMissionGroupId);
		if(umg != null) {
			isManuallyPaid = umg.playable;
		}

		if(missionDatas.shownSpMissionGroups != null) {
			return missionDatas.shownSpMissionGroups.IndexOf(iMissionGroupId) == -1 && !isManuallyPaid;
		}

		return true;
	}

	/// <summary>
	/// 新たに出現したミッショングループかを確認状態を更新
	/// </summary>
	public void AddShownSpecialMissionGroup(int iMissionGroupId, OnSaveComplete iOnSaveComplete) {
		// Only a new group is added and saved; otherwise the callback runs at once, so it must not
		// be null.
		if(GetIsNewSpecialMissionGroup(iMissionGroupId)) {
			if(missionDatas.shownSpMissionGroups == null) {
				missionDatas.shownSpMissionGroups = new List<int>();
			}

			missionDatas.shownSpMissionGroups.Add(iMissionGroupId);

			SaveMissionData(iOnSaveComplete, "ShownSpecialMissionGroup");
		}
		else {
			iOnSaveComplete();
		}
	}

	/// <summary>
	/// 既に閲覧したショット箱を既読リストから削除する
	/// </summary>
	/// <param name="iMissionGroupId"></param>
	/// <param name="iIsSave"></param>
	public void DeleteShownSpecialMissionGroup(int iMissionGroupId, bool iIsSave) {
		if(missionDatas.shownSpMissionGroups != null) {
			// Removes the first matching id; when the list is null nothing happens, not even the
			// save.
			missionDatas.shownSpMissionGroups.Remove(iMissionGroupId);

			if(iIsSave) {
				SaveMissionData(null, "ShownSpecialMissionGroup");
			}
		}
	}

	/// <summary>
	/// 既に閲覧したショット箱を既読リストから削除する
	/// </summary>
	/// <param name="iMissionGroupId"></param>
	/// <param name="iIsSave"></param>
	public void DeleteShownSpecialMissionGroup(List<int> iMissionGroupIds, bool iIsSave) {
		if(missionDatas.shownSpMissionGroups != null) {
			for(int i = 0 ; i < iMissionGroupIds.Count ; i++) {
				// Each id removes one occurrence.
				missionDatas.shownSpMissionGroups.Remove(iMissionGroupIds[i]);
			}

			if(iIsSave) {
				SaveMissionData(null, "ShownSpecialMissionGroup");
			}
		}
	}


	/// <summary>
	/// 全てのミッションのデイリー・ウィークリーを初期化
	/// </summary>
	public void CheckAndResetCounterAllAtNewDay() {
		// Resets every stored record whose period string has changed. Daily records compare
		// against today's date string, and the others against the week or month string of their
		// group's loop interval; records with any other interval are left alone.
		bool isSave = false;

		string currentDateStr = SGUtils.GetDateStringByServerTime();
		string currentWeekStr = SGUtils.GetCurrentWeekString();
		string currentMonthStr  = SGUtils.GetCurrentMonthString();


		//ミッションをリセット
		for(int i = 0 ; i < userMissions.Count ; i++) {
			//デイリーの場合
			if(userMissions[i].missionType == MissionMaster.MissionType.daily) {
				// A changed daily record is zeroed and re-stamped; the record of its group is
				// handled in the second loop.
				if(userMissions[i].lastDate != currentDateStr) {
					isSave = true;
					userMissions[i].lastDate = currentDateStr;
					userMissions[i].val = 0;
					userMissions[i].clear = false;
					userMissions[i].gotReward = false;
				}
			}
			else {
				SystemSettings.LOOP_MISSION_INTERVALTYPE mission = MissionMaster.GetLoopMissionIntervalType(userMissions[i].groupId);
				if(mission == SystemSettings.LOOP_MISSION_INTERVALTYPE.week) {
					if(userMissions[i].lastDate != currentWeekStr) {
						isSave = true;
						userMissions[i].lastDate = currentWeekStr;
						userMissions[i].val = 0;
						userMissions[i].clear = false;
						userMissions[i].gotReward = false;
						// Dropping the group from the shown list lets it count as new again once
						// the group's playable flag is cleared in the loop below.
						DeleteShownSpecialMissionGroup(userMissions[i].groupId, false);
					}
				}
				else if(mission == SystemSettings.LOOP_MISSION_INTERVALTYPE.month) {
					if(userMissions[i].lastDate != currentMonthStr) {
						isSave = true;
						userMissions[i].lastDate = currentMonthStr;
						userMissions[i].val = 0;
						userMissions[i].clear = false;
						userMissions[i].gotReward = false;
						DeleteShownSpecialMissionGroup(userMissions[i].groupId, false);
					}
				}
			}
		}

		//ミッショングループをリセット
		for(int i = 0 ; i < userMissionGroups.Count ; i++) {
			//デイリーの場合
			if(userMissionGroups[i].missionType == MissionMaster.MissionType.daily) {
				if(userMissionGroups[i].lastDate != currentDateStr) {
					isSave = true;
					userMissionGroups[i].lastDate = currentDateStr;
					userMissionGroups[i].clear = false;
					userMissionGroups[i].gotReward = false;
				}
			}
			else {
				SystemSettings.LOOP_MISSION_INTERVALTYPE mission = MissionMaster.GetLoopMissionIntervalType(userMissionGroups[i].groupId);
				if(mission == SystemSettings.LOOP_MISSION_INTERVALTYPE.week) {
					if(userMissionGroups[i].lastDate != currentWeekStr) {
						isSave = true;
						userMissionGroups[i].lastDate = currentWeekStr;
						// Weekly and monthly groups also lose playable, so that flag lasts only
						// one period.
						userMissionGroups[i].playable = false;
						userMissionGroups[i].clear = false;
						userMissionGroups[i].gotReward = false;
					}
				}
				else if(mission == SystemSettings.LOOP_MISSION_INTERVALTYPE.month) {
					if(userMissionGroups[i].lastDate != currentMonthStr) {
						isSave = true;
						userMissionGroups[i].lastDate = currentMonthStr;
						userMissionGroups[i].playable = false;
						userMissionGroups[i].clear = false;
						userMissionGroups[i].gotReward = false;
					}
				}
			}
		}

		// One save covers all the changes, and no save happens when nothing changed.
		if(isSave) {
			SaveMissionData(null, "DailyCounter");
		}
	}

	/// <summary>
	/// 指定したmissionが新しい年月日ならデイリーミッションをリセットする
	/// </summary>
	private void ResetCounterAtNewDay(MissionMaster.Mission iMission) {
		//デイリーの場合
		if(iMission.missionType == MissionMaster.MissionType.daily) {
			// Daily missions create their mission and group records if missing, so a daily counter
			// exists after the first event.
			string dateStr = GetDateStringByMissionData(iMission);

			//missionの取得、なければ作る
			UserMission um = AddUserMissionById(iMission);
			if(um.lastDate != dateStr) {
				um.lastDate = dateStr;
				um.val = 0;
				um.clear = false;
				um.gotReward = false;
			}

			//missionGroupの取得、なければ作る
			UserMissionGroup umg = AddUserMissionGroupById(iMission.groupId);
			// The group is reset on its own lastDate, independent of the mission's.
			if(umg.lastDate != dateStr) {
				umg.lastDate = dateStr;
				umg.clear = false;
				umg.gotReward = false;
			}
		}
		else {
			// Non-daily missions are reset only when subGroupId is above 0, and only records that
			// already exist; missing ones are left for AddUserMissionById to create.
			if(iMission.subGroupId > 0) {
				UserMission m = GetUserMissionById(iMission.groupId, iMission.id);
				UserMissionGroup mg = GetUserMissionGroupById(iMission.groupId);

				string dateStr = GetDateStringByMissionData(iMission);

				if(m != null && m.lastDate != dateStr) {
					m.lastDate = dateStr;
					m.val = 0;
					m.clear = false;
					m.gotReward = false;
				}

				if(mg != null && mg.lastDate != dateStr) {
					mg.lastDate = dateStr;
					mg.clear = false;
					mg.gotReward = false;
				}
			}
		}
	}

	public string GetDateStringByMissionData(MissionMaster.Mission iMission) {
		//デイリーの場合
		if(iMission.missionType == MissionMaster.MissionType.daily) {
			// Day string for daily missions; only equality with the stored string is ever tested.
			return SGUtils.GetDateStringByServerTime();
		}
		else {
			// Non-daily missions with a group use the week string for weekly loops and the month
			// string for any other interval; without a group the result is string.Empty.
			if(iMission.groupId > 0) {
				if(iMission.loopMissionIntervalType == SystemSettings.LOOP_MISSION_INTERVALTYPE.week) {
					return SGUtils.GetCurrentWeekString();
				}
				else {
					return SGUtils.GetCurrentMonthString();
				}
			}
		}

		return string.Empty;
	}

	public string GetDateStringByMissionData(MissionMaster.MissionGroup iMissionGroup) {
		// Group overload: unlike the mission overload, an interval other than week or month gives
		// string.Empty.
		if(MissionMaster.GetIsDailyMissionByMissionGroup(iMissionGroup)) {
			return SGUtils.GetDateStringByServerTime();
		}
		else {
			SystemSettings.LOOP_MISSION_INTERVALTYPE mission = MissionMaster.GetLoopMissionIntervalType(iMissionGroup.groupId);
			if(mission == SystemSettings.LOOP_MISSION_INTERVALTYPE.week) {
				return SGUtils.GetCurrentWeekString();
			}
			else if(mission == SystemSettings.LOOP_MISSION_INTERVALTYPE.month) {
				return SGUtils.GetCurrentMonthString();
			}
		}

		return string.Empty;
	}

	private void AddUserMissionVal(MissionMaster.Mission iMission, int iAddVal) {
		UserMission um = AddUserMissionById(iMission);
		// Creates the record if missing, then adds; val can exceed the master target, and clearing
		// is not decided here.
		um.val += iAddVal;
	}

	private void OverrideUserMissionVal(MissionMaster.Mission iMission, int iVal, bool iIsOver) {
		UserMission um = AddUserMissionById(iMission);

		// With iIsOver false the value is always replaced; with true it only rises.
		if(!iIsOver ||
			(iIsOver && iVal > um.val)) {
			um.val = iVal;
		}
	}
}
