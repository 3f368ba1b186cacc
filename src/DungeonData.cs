/*
 * Holds the game's area and dungeon master data in static lists split four ways (normal, event,
 * special, challenge) and answers questions about them: lookups by id, wave counts, which dungeons
 * in an area are unlocked, whether an area or dungeon can be played right now, and whether an
 * urgency area is rolled after a clear. Initialize maps the JSON into the static members and,
 * outside dev mode, drops dev-only dungeons; InitializeNormal, InitializeEvent, InitializeSpecial
 * and InitializeChallenge then each replace one category, so AreaDatas and DungeonDatas must
 * already exist when they run. Availability checks chain beginner status, weekday lists, repeating
 * day cycles, urgency time windows, date ranges, daily schedules, key items and key dungeons,
 * reading player state from MyStatus.status and the clock from SGUtils and APIBase.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using LitJson;

public class DungeonData
{
	#region ADMINページで設定可能なデータ

	public const int AREAID_EVENT = 100000;
	public const int AREAID_SPECIAL = 200000;

	public const int TutorialAreaId = 1;

	/// <summary>
	/// GetEventType and GetCurrentEventType return -1, the same value as EVENTTYPE_NONE, when the
	/// area is unknown or not playable; other values come straight from
	/// EventScheduleData.GetRankingTypeByAreaId.
	/// </summary>
	public const int EVENTTYPE_NONE = -1;
	public const int EVENTTYPE_EXPBONUS = 0;
	public const int EVENTTYPE_EPRANKING = 1;
	public const int EVENTTYPE_DAMAGERANKING = 2;

	// GetIsPlayableDungeonWithTimeLimit の戻り値（1 はエリアなし）
	public enum MESSAGE
	{
		NONE = 0,
		DUNGEON_LEVEL = 2,	// 曜日指定に合わない
		COMING_SOON = 3,	// 時間指定の開始前か終了後
	}

	/// <summary>
	/// Base for turning intervalStartDay, a count of seconds, into a DateTime; it has no time zone
	/// kind, so the 9-hour shift added after it decides how it lines up with
	/// SGUtils.GetServerDateTime.
	/// </summary>
	private static DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, 0);

	/// <summary>
	/// JSON shape read by the four category initializers: the areas and dungeons of one category,
	/// before filtering.
	/// </summary>
	public class AREA_AND_DUNGEON_DATA
	{
		public List<AREA_DATA> AreaDatas;
		public List<DUNGEON_DATA> DungeonDatas;

	}

	/// <summary>
	/// One area list per category, held in the static AreaDatas; lookups by area id search these
	/// lists in the order normal, event, challenge, special and stop at the first match.
	/// </summary>
	public class AREA_DATAS
	{
		public List<AREA_DATA> AreaEvent;
		public List<AREA_DATA> AreaSpecial;
		public List<AREA_DATA> AreaNormal;
		public List<AREA_DATA> AreaChallenge;
	}

	/// <summary>
	/// One dungeon list per category, held in the static DungeonDatas; GetDungeonDataByDungeonId
	/// searches normal, event, special, challenge in that order.
	/// </summary>
	public class DUNGEON_DATAS
	{
		public List<DUNGEON_DATA> AreaEvent;
		public List<DUNGEON_DATA> AreaSpecial;
		public List<DUNGEON_DATA> AreaNormal;
		public List<DUNGEON_DATA> AreaChallenge;
	}

	public class AREA_DATA
	{
		public int areaId;
		public int parentAreaId;
		public string areaName;

		/// <summary>
		/// Set by the category initializer to "normal", "event", "special" or "challenge" for every
		/// area it keeps.
		/// </summary>
		public string type;

		public int shimobeType;			// 表示用シモベタイプ
		public int[] shimobeTypeHabitat;		// ランキングエリア用生息シモベタイプ（通常マップ以外はできない）

		public string eventDescription;
		public string description;
		public EnemyData.ENEMY_CHEST[] chests;

		/// <summary>
		/// Each value is compared with (int)DayOfWeek, so 0 is Sunday through 6 Saturday; a null or
		/// empty array places no weekday limit.
		/// </summary>
		public int[] weekLimits;			// 期限
		/// <summary>
		/// Seconds since the epoch (multiplied by 1000 before comparing with GetEpochMills); before
		/// this moment an area with a day cycle is closed.
		/// </summary>
		public long intervalStartDay;		// 反復期限の開始
		/// <summary>
		/// With intervalLimitIntervalDay this forms a repeating cycle: open for intervalLimitDay
		/// days, then closed for intervalLimitIntervalDay days; the cycle only applies when both
		/// values are above 0.
		/// </summary>
		public int intervalLimitDay;		// 反復期限の1つあたりの日数
		public int intervalLimitIntervalDay;// 反復期限の間隔日数
		public bool clearFlagAtNextTime;	// 掃討フラグをクリアした時に保持する
		public float[] dappiKanRatios;		// 脱皮並みを出す比率

		/// <summary>
		/// Any nonzero value limits the area to a window of this many minutes starting at the time
		/// MyStatus.status.GetUrgencyTimeByAreaId reports; with no recorded time the area is
		/// closed.
		/// </summary>
		public int timeLimit;				// 制限時間（単位は分）

		/// <summary>
		/// 緊急開催時に出現条件を緩和するかどうか 0: なし, 1: あり, 2: ノーマルエリアと組み合わせた場合のみ
		/// </summary>
		public int urgencyType;				// 0: なし, 1: あり, 2: ノーマルエリアと組み合わせた場合のみ

		/// <summary>
		/// GetIsPlayableAreaByAreaData rejects such an area unless InfoData.GetIsBegginer is true;
		/// GetBeginnerAreaId returns the first event area with this flag.
		/// </summary>
		public bool beginner;				// 初心者モード（NORMALのbeg以降のエリア + 初心者エリア）

		// ガチャ情報
		public int gachaGroupId;

		/// <summary>
		/// ランキングのイベントパート
		/// </summary>
		public int eventPart;

		public string baseImg;

		/// <summary>
		/// The category initializers remove hidden areas from AreaDatas, but their dungeons stay in
		/// DungeonDatas.
		/// </summary>
		public bool hide;

		/// <summary>
		/// A parentAreaId of 0 means no parent; unlike DungeonData.GetAreaIdOrParentAreaId, this
		/// does not check whether the parent is playable.
		/// </summary>
		public int GetAreaOrParentAreaId()
		{
			if (parentAreaId != 0)
			{
				return parentAreaId;
			}
			else
			{
				return areaId;
			}
		}
	}

	public class DUNGEON_DATA
	{
		/// <summary>
		/// Values for the iChallengeType arguments, tested by IsMatchChallengeType against the
		/// challenge flag.
		/// </summary>
		public const int CHALLENGETYPE_ALL = 0;
		public const int CHALLENGETYPE_CHALLENGEONLY = 1;
		public const int CHALLENGETYPE_UNCHALLENGEONLY = 2;

		public int dungeonId;
		public int areaId;
		public int mapId;
		public string dungeonName;
		public string description;
		public float[] colorRatio;		// [r,g,b]
		public float feverRatio;
		public float cfeverRatio;
		public float healRatio;
		public float[] sickRatios;		// [poison, darkness, paralysis, stone, petrify, curse]
		public bool star;
		public STAGEREWARD reward;
		public FIRSTREWARD firstReward;

		private int priceTypeValue;
		/// <summary>
		/// Reads as 4 whenever the stored value is 0 or negative and writes 4 back, so a dungeon
		/// with no price type set behaves as type 4; GetUrgencyAreaByDungeonData uses type 4 to
		/// select the small-stamina bonus tables.
		/// </summary>
		public int priceType
		{
			get
			{
				if (priceTypeValue <= 0)
				{
					priceTypeValue = 4;
				}
				return priceTypeValue;
			}
			private set
			{
				if (value <= 0)
				{
					value = 4;
				}
				priceTypeValue = value;
			}
		}
		public int priceItemId;
		private int priceValue;
		/// <summary>
		/// Negative stored values read as 0 and are overwritten with 0 on the first read.
		/// </summary>
		public int price
		{
			get
			{
				if (priceValue < 0)
				{
					priceValue = 0;
				}
				return priceValue;
			}
			private set
			{
				if (value < 0)
				{
					value = 0;
				}
				priceValue = value;
			}
		}

		public bool challenge;

		public int opt;

		public int nextTime; // 次の敵の出現タイミング

		public WAVE_DATA[] waves;

		public int shimobeCountLimit;
		public int shimobeRareLimit;
		public int shimobeSumRareLimit;
		public int continueLimit;		// 7回目以降でクリア確定（最大値を指定しないこと。-1から）

		/// <summary>
		/// Indexes userRank by the difficulty currently selected in DungeonManager; when the array
		/// is shorter it falls back to the first entry, and to 1 when it is null or empty. Example:
		/// userRank [5, 10] with difficulty 2 gives 5, with difficulty 1 gives 10.
		/// </summary>
		public int GuideOfUserRank
		{
			get
			{
				int difficulty = DungeonManager.Instance.GetSelectedDifficulty();
				if (userRank != null)
				{
					if (userRank.Length > difficulty)
					{
						return userRank[difficulty];
					}
					if (userRank.Length > 0)
					{
						return userRank[0];
					}
				}
				return 1;
			}
		}

		/// <summary>
		/// When set, GetIsShowableDungeon hides the dungeon once its clear count is above 0.
		/// </summary>
		public bool hideAtClear;

		/// <summary>
		/// Both are seconds since the epoch; a startDate of 0 turns the range check off, and
		/// endDate is only read when startDate is nonzero. InitializeBeginnerDungeonEndData sets
		/// startDate to 1 so the range check applies from the epoch onward.
		/// </summary>
		public long startDate;
		public long endDate;

		/// <summary>
		/// 0 means no key; otherwise the dungeon only appears once the key dungeon has been cleared
		/// at least once, and GetOpendDungeonsByKeyDungeon reports it on that first clear.
		/// </summary>
		public int keydungeonId;
		/// <summary>
		/// Checked as a whole by MyStatus.status.GetIsGotItemByStrData; null or empty means no item
		/// is needed.
		/// </summary>
		public string keyItems;			// (id,id)
		public URGENCY_DATA[] urgencyDatas;
		public int[] userRank;

		public bool isDevOnly;			// DEVOPSモードでのみプレイ可能かどうか

		public EnemyData.ENEMY_CHEST[] chests;
		public int bgm;
		public int bossbgm;

		public string baseImg;

		/// <summary>
		/// Write-only: parses text in the format read by InitializeUrgencyData and stores the
		/// result in urgencyDatas; a null or empty string sets urgencyDatas to null.
		/// </summary>
		public string urgencyRatiosStr
		{
			set
			{
				urgencyDatas = InitializeUrgencyData(value);
			}
		}

		/// <summary>
		/// startTime and interval are milliseconds compared with
		/// SGUtils.GetTodayPassedMilliSeconds; endTime is not read by this class.
		/// </summary>
		public TIME_SCHEDULE[] timeSchedules;
		public struct TIME_SCHEDULE
		{
			public int startTime;
			public int interval;
			public int endTime;
		}

		public class URGENCY_DATA
		{
			public int AreaId;
			public float[] Ratios;	// 対応する開催確率(0,0.05,0.1....)
		}

		public string GetAreaType()
		{
			return GetAreaTypeByAreaId( areaId );
		}

		/// <summary>
		/// Checks event, challenge and special lists in that order and returns "normal" for any
		/// other id, including ids found in no list, whereas DungeonData.GetAreaTypeByAreaId
		/// returns string.Empty for unknown ids.
		/// </summary>
		public static string GetAreaTypeByAreaId( int iAreaId )
		{
			for ( int i = 0; i < AreaDatas.AreaEvent.Count; i++ )
			{
				if ( iAreaId == AreaDatas.AreaEvent[i].areaId )
				{
					return "event";
				}
			}
			for ( int i = 0; i < AreaDatas.AreaChallenge.Count; i++ )
			{
				if ( iAreaId == AreaDatas.AreaChallenge[i].areaId )
				{
					return "challenge";
				}
			}
			for ( int i = 0; i < AreaDatas.AreaSpecial.Count; i++ )
			{
				if ( iAreaId == AreaDatas.AreaSpecial[i].areaId )
				{
					return "special";
				}
			}
			return "normal";
		}

		/// <summary>
		/// Entries are separated by ':' and values inside an entry by ','; the first value is the
		/// area id and the rest are ratios. Example: "300,0,0.05,0.1:301,0.2" gives two entries,
		/// area 300 with ratios [0, 0.05, 0.1] and area 301 with [0.2]. int.Parse and float.Parse
		/// throw on text they cannot read, and float.Parse follows the current culture's decimal
		/// separator.
		/// </summary>
		public static URGENCY_DATA[] InitializeUrgencyData(string iBaseStr)
		{
			if ( iBaseStr == null || iBaseStr == string.Empty)
			{
				return null;
			}
			string[] strs = iBaseStr.Split( ':' );

			URGENCY_DATA[] urgencyDatas = new URGENCY_DATA[strs.Length];
			for( int i = 0; i < urgencyDatas.Length; i++ )
			{
				URGENCY_DATA urgencyData = new URGENCY_DATA();
				string[] ratioStr = strs[i].Split( ',' );

				urgencyData.AreaId = int.Parse( ratioStr[0] );
				// An entry with only an area id gets an empty ratio array.
				urgencyData.Ratios = new float[ratioStr.Length -1];
				for( int j = 1; j < ratioStr.Length; j++ )
				{
					urgencyData.Ratios[j -1] = float.Parse( ratioStr[j] );
				}
				urgencyDatas[i] = urgencyData;
			}
			return urgencyDatas;
		}

		public List<DungeonData.ENEMY_DATA> GetBossEnemies(int iMaxCount)
		{
			List<DungeonData.ENEMY_DATA> retVal = new List<DungeonData.ENEMY_DATA>();
			// Once the list exceeds iMaxCount the oldest entry is dropped, so the last bosses in
			// wave order are kept; with iMaxCount 0 or less every add is removed again.
			for (int i = 0; i < this.waves.Length; i++)
			{
				for (int j = 0; j < this.waves[i].enemies.Length; j++)
				{
					DungeonData.ENEMY_DATA enemyData = this.waves[i].enemies[j];
					EnemyData.ENEMY_DATA eData = EnemyData.GetEnmyDataByEnemyId(enemyData.id);
					// Only enemies whose master entry is marked as a boss and whose ratio is at
					// least 1.0 count; ids missing from EnemyData are skipped.
					if (eData != null && eData.isBoss && enemyData.ratio >= 1.0f)
					{
						retVal.Add(enemyData);
					}
					if (retVal.Count > iMaxCount)
					{
						retVal.RemoveAt(0);
					}
				}
			}
			return retVal;
		}
		/// <summary>
		/// Flattens every wave's enemies in wave order, keeping duplicates.
		/// </summary>
		public List<DungeonData.ENEMY_DATA> GetEnemies()
		{
			List<DungeonData.ENEMY_DATA> retVal = new List<DungeonData.ENEMY_DATA>();
			for (int i = 0; i < this.waves.Length; i++)
			{
				for (int j = 0; j < this.waves[i].enemies.Length; j++)
				{
					DungeonData.ENEMY_DATA enemyData = this.waves[i].enemies[j];
					retVal.Add(enemyData);
				}
			}
			return retVal;
		}
	}

	public class WAVE_DATA
	{
		/// <summary>
		/// Holds either one 1-based wave number or a range; the wave helpers read wave[0] as the
		/// first number and the last element (or wave[1]) as the end.
		/// </summary>
		public int[] wave;
		public bool isBoss;
		public DungeonData.ENEMY_DATA[] enemies;
	}

	public class CHEST_DATA
	{
		public int chestId;
		public float chestIncidence;	// たま発生確率（分母はなし。値は0～1で）
	}

	public class COINBOX_DATA
	{
		public int coinboxId;
		public float coinboxIncidence;	// たま発生確率（分母はなし。値は0～1で）
	}

	public class STAGEREWARD
	{
		public int clearPoint;
		public int exp;
		public int userExp;
		public int coin;
	}

	public class FIRSTREWARD : Reward
	{
		public ShimobeData.AddShimobeResult addShimobeResult;
	}

	public class SPECIAL_ENEMY_DATA : ENEMY_DATA
	{
		public int min_areaid;
	}

	public class ENEMY_DATA
	{
		public int id;
		public float strong_hp;
		public float strong_attack;
		public float strong_healing;
		/// <summary>
		/// GetBossEnemies only takes boss entries whose ratio is 1.0 or more.
		/// </summary>
		public float ratio;
		public int count;
		public int groupId;
	}
	#endregion  ADMINページで設定可能なデータ

	#region ランダム出現の設定を定義
	/// <summary>
	/// 緊急開催の出現率の設定
	/// 1番目の項目から抽選し、当たったエリアを返す（処理を抜ける）
	/// </summary>
	public static DUNGEON_DATA.URGENCY_DATA[] EventDefaultUrgencyRatios;
	/// <summary>
	/// GetUrgencyAreaByDungeonData falls back to the list for the dungeon's category when the
	/// dungeon has no urgencyDatas of its own; the event list is only used for EP ranking events.
	/// Each list is filled through the matching string setter below.
	/// </summary>
	public static DUNGEON_DATA.URGENCY_DATA[] NormalDefaultUrgencyRatios;
	public static DUNGEON_DATA.URGENCY_DATA[] SpecialDefaultUrgencyRatios;
	public static DUNGEON_DATA.URGENCY_DATA[] ChallengeDefaultUrgencyRatios;

	/// <summary>
	/// Write-only; parses the same ':' and ',' format as DUNGEON_DATA.urgencyRatiosStr, and null or
	/// empty text clears the list to null.
	/// </summary>
	public static string EventDefaultUrgencyRatiosStr
	{
		set
		{
			EventDefaultUrgencyRatios = DUNGEON_DATA.InitializeUrgencyData(value);
		}
	}
	public static string NormalDefaultUrgencyRatiosStr
	{
		set
		{
			NormalDefaultUrgencyRatios = DUNGEON_DATA.InitializeUrgencyData(value);
		}
	}
	public static string SpecialDefaultUrgencyRatiosStr
	{
		set
		{
			SpecialDefaultUrgencyRatios = DUNGEON_DATA.InitializeUrgencyData(value);
		}
	}
	public static string ChallengeDefaultUrgencyRatiosStr
	{
		set
		{
			ChallengeDefaultUrgencyRatios = DUNGEON_DATA.InitializeUrgencyData(value);
		}
	}

	/// <summary>
	/// 小さいスタミナ消費によって出現率が変わる（各メインクエストで異なる）
	/// スタミナ率が何%あたり、何%追加になる
	/// </summary>
	public static float[] SmallStaminaEventUrgencyRatioBonus;
	/// <summary>
	/// Indexed by MyStatus.status.energy and added to the urgency chance only for dungeons with
	/// priceType 4; an energy value at or past the array's length adds nothing.
	/// </summary>
	public static float[] SmallStaminaNormalUrgencyRatioBonus;
	public static float[] SmallStaminaSpecialUrgencyRatioBonus;
	public static float[] SmallStaminaChallengeUrgencyRatioBonus;

	public static float NormalDungeonKeyEnemyRatio;
	#endregion

	#region 通常クエストの設定を定義
	/// <summary>
	/// 通常クエスト用のドロップ率
	/// </summary>
	public static List<EnemyData.ENEMY_CHEST> NormalDungeonChests;
	/// <summary>
	/// イベントクエスト用のドロップ率
	/// </summary>
	public static List<EnemyData.ENEMY_CHEST> EventDungeonChests;
	/// <summary>
	/// 特攻クエスト用のドロップ率
	/// </summary>
	public static List<EnemyData.ENEMY_CHEST> SpecialDungeonChests;
	/// <summary>
	/// 挑戦クエスト用のドロップ率
	/// </summary>
	public static List<EnemyData.ENEMY_CHEST> ChallengeDungeonChests;
	public static int[] NormalDungeonChestsIgnoreDungeons;
	public static int[] EventDungeonChestsIgnoreDungeons;
	public static int[] SpecialDungeonChestsIgnoreDungeons;
	public static int[] ChallengeDungeonChestsIgnoreDungeons;

	public static List<SPECIAL_ENEMY_DATA> NormalDungeonSpecialEnemys;
	public static List<SPECIAL_ENEMY_DATA> EventDungeonSpecialEnemys;
	public static List<SPECIAL_ENEMY_DATA> SpecialDungeonSpecialEnemys;
	public static List<SPECIAL_ENEMY_DATA> ChallengeDungeonSpecialEnemys;
	public static int[] NormalDungeonSpecialEnemysIgnoreDungeons;
	public static int[] EventDungeonSpecialEnemysIgnoreDungeons;
	public static int[] SpecialDungeonSpecialEnemysIgnoreDungeons;
	public static int[] ChallengeDungeonSpecialEnemysIgnoreDungeons;
	#endregion

	#region プロパティ

	/// <summary>
	/// Must be non-null before any category initializer runs, since those assign into its lists;
	/// every lookup in this class reads it.
	/// </summary>
	public static AREA_DATAS AreaDatas
	{
		get;
		set;
	}

	public static DUNGEON_DATAS DungeonDatas
	{
		get;
		set;
	}

	#endregion

	public static void Initialize( string iJson )
	{
		NetLog.Log.d("DungeonData.Initialize");

		// The returned object is discarded; the loops below read the static DungeonDatas, so this
		// call is relied on to have filled it.
		JsonMapper.ToObject<DungeonData>(iJson);

		// Outside dev mode dev-only dungeons are dropped from all four dungeon lists; the area
		// lists are left unchanged here. Each loop runs backwards so RemoveAt does not shift
		// entries that have not yet been checked.
		if(!Loader.IsDevMode)
		{
			// 開発モードではない場合、ここでIsDevOnly = trueのダンジョンが除外される
			for(int i = DungeonDatas.AreaEvent.Count - 1;i >= 0;i--)
			{
				if(DungeonDatas.AreaEvent[i].isDevOnly)
				{
					DungeonDatas.AreaEvent.RemoveAt(i);
				}
			}

			for(int i = DungeonDatas.AreaNormal.Count - 1;i >= 0;i--)
			{
				if(DungeonDatas.AreaNormal[i].isDevOnly)
				{
					DungeonDatas.AreaNormal.RemoveAt(i);
				}
			}

			for(int i = DungeonDatas.AreaSpecial.Count - 1;i >= 0;i--)
			{
				if(DungeonDatas.AreaSpecial[i].isDevOnly)
				{
					DungeonDatas.AreaSpecial.RemoveAt(i);
				}
			}

			for(int i = DungeonDatas.AreaChallenge.Count - 1;i >= 0;i--)
			{
				if(DungeonDatas.AreaChallenge[i].isDevOnly)
				{
					DungeonDatas.AreaChallenge.RemoveAt(i);
				}
			}
		}
	}

	/// <summary>
	/// Replaces the normal category, then keeps only areas that own at least one dungeon, ordered
	/// by the first appearance of their id in the dungeon list rather than the area list. Example:
	/// dungeon area ids [3, 1, 3, 2] and areas [1, 2, 3, 4] give areas [3, 1, 2], and area 4 is
	/// dropped. GetPlayableAreasByType caps normal areas by index, so this order is the unlock
	/// order.
	/// </summary>
	public static void InitializeNormal( string iJson )
	{
		AREA_AND_DUNGEON_DATA areadungeons = JsonMapper.ToObject<AREA_AND_DUNGEON_DATA>( iJson );
		AreaDatas.AreaNormal = areadungeons.AreaDatas;
		DungeonDatas.AreaNormal = areadungeons.DungeonDatas;

		// エリア取得
		List<int> areadicisions = new List<int>();
		for ( int i = 0; i < DungeonDatas.AreaNormal.Count; i++ )
		{
			int dungeonareaId = DungeonDatas.AreaNormal[i].areaId;
			if ( !areadicisions.Contains( dungeonareaId ) )
			{
				areadicisions.Add( dungeonareaId );
			}
		}
		// 帯域を決定
		List<AREA_DATA> areas = new List<AREA_DATA>();
		for ( int i = 0; i < areadicisions.Count; i++ )
		{
			for ( int j = 0; j < AreaDatas.AreaNormal.Count; j++ )
			{
				// If the area list repeats an id, only its first entry is kept because of the
				// break.
				if ( AreaDatas.AreaNormal[j].areaId == areadicisions[i] )
				{
					AreaDatas.AreaNormal[j].type = "normal";
					areas.Add( AreaDatas.AreaNormal[j] );
					break;
				}
			}
		}
		AreaDatas.AreaNormal = areas;
		// Hidden areas are removed only after ordering, so they still take no slot in the final
		// list; the loop runs backwards so RemoveAt does not skip entries.
		for ( int i = AreaDatas.AreaNormal.Count - 1; i >= 0; i-- )
		{
			// hide = trueのエリアは潰す
			if ( AreaDatas.AreaNormal[i].hide )
			{
				AreaDatas.AreaNormal.RemoveAt( i );
			}
		}
	}

	/// <summary>
	/// イベントクエストを初期化
	/// </summary>
	public static void InitializeEvent( string iJson )
	{
		// Same steps as InitializeNormal applied to the event lists, tagging each kept area
		// "event".
		AREA_AND_DUNGEON_DATA areadungeons = JsonMapper.ToObject<AREA_AND_DUNGEON_DATA>( iJson );
		AreaDatas.AreaEvent = areadungeons.AreaDatas;
		DungeonDatas.AreaEvent = areadungeons.DungeonDatas;

		// エリア取得
		List<int> areadicisions = new List<int>();
		for ( int i = 0; i < DungeonDatas.AreaEvent.Count; i++ )
		{
			int dungeonareaId = DungeonDatas.AreaEvent[i].areaId;
			if ( !areadicisions.Contains( dungeonareaId ) )
			{
				areadicisions.Add( dungeonareaId );
			}
		}
		// 帯域を決定
		List<AREA_DATA> areas = new List<AREA_DATA>();
		for ( int i = 0; i < areadicisions.Count; i++ )
		{
			for ( int j = 0; j < AreaDatas.AreaEvent.Count; j++ )
			{
				if ( AreaDatas.AreaEvent[j].areaId == areadicisions[i] )
				{
					AreaDatas.AreaEvent[j].type = "event";
					areas.Add( AreaDatas.AreaEvent[j] );
					break;
				}
			}
		}
		AreaDatas.AreaEvent = areas;
		for ( int i = AreaDatas.AreaEvent.Count - 1; i >= 0; i-- )
		{
			// hide = trueのエリアは潰す
			if ( AreaDatas.AreaEvent[i].hide )
			{
				AreaDatas.AreaEvent.RemoveAt( i );
			}
		}
	}

	/// <summary>
	/// 特攻クエストを初期化
	/// </summary>
	public static void InitializeSpecial( string iJson )
	{
		// Same steps as InitializeNormal applied to the special lists, tagging each kept area
		// "special".
		AREA_AND_DUNGEON_DATA areadungeons = JsonMapper.ToObject<AREA_AND_DUNGEON_DATA>( iJson );
		AreaDatas.AreaSpecial = areadungeons.AreaDatas;
		DungeonDatas.AreaSpecial = areadungeons.DungeonDatas;

		// エリア取得
		List<int> areadicisions = new List<int>();
		for ( int i = 0; i < DungeonDatas.AreaSpecial.Count; i++ )
		{
			int dungeonareaId = DungeonDatas.AreaSpecial[i].areaId;
			if ( !areadicisions.Contains( dungeonareaId ) )
			{
				areadicisions.Add( dungeonareaId );
			}
		}
		// 帯域を決定
		List<AREA_DATA> areas = new List<AREA_DATA>();
		for ( int i = 0; i < areadicisions.Count; i++ )
		{
			for ( int j = 0; j < AreaDatas.AreaSpecial.Count; j++ )
			{
				if ( AreaDatas.AreaSpecial[j].areaId == areadicisions[i] )
				{
					AreaDatas.AreaSpecial[j].type = "special";
					areas.Add( AreaDatas.AreaSpecial[j] );
					break;
				}
			}
		}
		AreaDatas.AreaSpecial = areas;
		for ( int i = AreaDatas.AreaSpecial.Count - 1; i >= 0; i-- )
		{
			// hide = trueのエリアは潰す
			if ( AreaDatas.AreaSpecial[i].hide )
			{
				AreaDatas.AreaSpecial.RemoveAt( i );
			}
		}
	}

	/// <summary>
	/// 挑戦クエストを初期化
	/// </summary>
	public static void InitializeChallenge( string iJson )
	{
		// Same steps as InitializeNormal applied to the challenge lists, tagging each kept area
		// "challenge".
		AREA_AND_DUNGEON_DATA areadungeons = JsonMapper.ToObject<AREA_AND_DUNGEON_DATA>(iJson);
		AreaDatas.AreaChallenge = areadungeons.AreaDatas;
		DungeonDatas.AreaChallenge = areadungeons.DungeonDatas;

		// エリア取得
		List<int> areadicisions = new List<int>();
		for (int i = 0; i < DungeonDatas.AreaChallenge.Count; i++)
		{
			int dungeonareaId = DungeonDatas.AreaChallenge[i].areaId;
			if ( !areadicisions.Contains(dungeonareaId) )
			{
				areadicisions.Add(dungeonareaId);
			}
		}
		// 帯域を決定
		List<AREA_DATA> areas = new List<AREA_DATA>();
		for (int i = 0; i < areadicisions.Count; i++)
		{
			for (int j = 0; j < AreaDatas.AreaChallenge.Count; j++)
			{
				if (AreaDatas.AreaChallenge[j].areaId == areadicisions[i])
				{
					AreaDatas.AreaChallenge[j].type = "challenge";
					areas.Add(AreaDatas.AreaChallenge[j]);
					break;
				}
			}
		}
		AreaDatas.AreaChallenge = areas;
		for ( int i = AreaDatas.AreaChallenge.Count - 1; i >= 0; i-- )
		{
			// hide = trueのエリアは潰す
			if (AreaDatas.AreaChallenge[i].hide)
			{
				AreaDatas.AreaChallenge.RemoveAt( i );
			}
		}
	}



	/// <summary>
	/// 初心者期間のダンジョンの終了時間を上書きする
	/// </summary>
	public static void InitializeBeginnerDungeonEndData()
	{
		// Returns -1 when no event area has the beginner flag, so the loop below then changes only
		// dungeons whose areaId is -1.
		int beginnerAreaId = GetBeginnerAreaId();
		// startingDate is in milliseconds; BEGINNER_DAY days are added in milliseconds using a
		// long (24L) so the product does not overflow int, then divided by 1000 into seconds to
		// match endDate. Example: BEGINNER_DAY 7 adds 604,800,000 ms, which becomes 604,800 s
		// after the division.
		long endtime = ( InfoData.SystemInfoResponse.startingDate + ( SystemSettings.Parameters.BEGINNER_DAY * 24L * 60 * 60 * 1000 ) );
		endtime = endtime / 1000;

		// 初心者
		for ( int i = 0; i < DungeonDatas.AreaEvent.Count; i++ )
		{
			// Only event dungeons are changed, so this must run after the event data is loaded;
			// setting startDate to 1 turns on the date range check in GetIsShowableDungeon.
			if ( DungeonDatas.AreaEvent[i].areaId == beginnerAreaId )
			{
				DungeonDatas.AreaEvent[i].startDate = 1;
				DungeonDatas.AreaEvent[i].endDate = endtime;
			}
		}
	}

	/// <summary>
	/// A null array gives false; the first matching element ends the search.
	/// </summary>
	public static bool IsExistDungeonID( int[] iTargetDungeonIds, int iTargetDungeonId )
	{
		if ( null != iTargetDungeonIds )
		{
			for ( int i = 0; i < iTargetDungeonIds.Length; ++i )
			{
				if ( iTargetDungeonIds[i] == iTargetDungeonId )
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Returns the first dungeon with this id, searching normal, event, special, challenge in that
	/// order, or null when none matches.
	/// </summary>
	public static DUNGEON_DATA GetDungeonDataByDungeonId(int iId)
	{
		for (int i = 0; i < DungeonDatas.AreaNormal.Count; ++i)
		{
			if (DungeonDatas.AreaNormal[i].dungeonId == iId)
			{
				return DungeonDatas.AreaNormal[i];
			}
		}

		for (int i = 0; i < DungeonDatas.AreaEvent.Count; ++i)
		{
			if (DungeonDatas.AreaEvent[i].dungeonId == iId)
			{
				return DungeonDatas.AreaEvent[i];
			}
		}

		for (int i = 0; i < DungeonDatas.AreaSpecial.Count; ++i)
		{
			if (DungeonDatas.AreaSpecial[i].dungeonId == iId)
			{
				return DungeonDatas.AreaSpecial[i];
			}
		}

		for (int i = 0; i < DungeonDatas.AreaChallenge.Count; ++i)
		{
			if (DungeonDatas.AreaChallenge[i].dungeonId == iId)
			{
				return DungeonDatas.AreaChallenge[i];
			}
		}

		return null;
	}

	/// <summary>
	/// ダンジョンのデータから表示用のウェーブ数を取得する
	/// </summary>
	/// <param name="iDungeonData"></param>
	/// <param name="iCurrentWaveIsBoss"></param>
	/// <returns></returns>
	public static int GetViewWaveCountByDungeonData(DUNGEON_DATA iDungeonData, bool iCurrentWaveIsBoss)
	{
		int ret = 0;
		for ( int i = 0; i < iDungeonData.waves.Length; i++ )
		{
			if ( iDungeonData.waves[i].wave.Length == 1 )
			{
				ret++;
				continue;
			}
			{
				// 範囲指定のウェーブ数を加算
				int distance = iDungeonData.waves[i].wave[iDungeonData.waves[i].wave.Length - 1] - iDungeonData.waves[i].wave[0] + 1;
				ret += distance;
			}
		}
		return ret;
	}

	/// <summary>
	/// Returns the highest last wave number across entries, not a sum. Example: waves [1], [2,4],
	/// [5] give 5; a dungeon with no wave entries gives 0.
	/// </summary>
	public static int GetWaveCountByDungeonData( DUNGEON_DATA iDungeonData )
	{
		int ret = 0;
		for ( int i = 0; i < iDungeonData.waves.Length; i++ )
		{
			int maxWaveIndex = iDungeonData.waves[i].wave[iDungeonData.waves[i].wave.Length -1];
			if ( maxWaveIndex > ret )
			{
				ret = maxWaveIndex;
			}
		}
		return ret;
	}

	/// <summary>
	/// iWaveIndex is 0-based while the stored wave numbers are 1-based, hence the -1. Example:
	/// index 2 is wave 3, which falls in the range [2,4] because 1 &lt;= 2 &lt;= 3. Entries with an
	/// empty wave array are skipped, and null is returned when no entry matches.
	/// </summary>
	public static WAVE_DATA GetWaveDataByWaveIndex( DUNGEON_DATA iDungeonData, int iWaveIndex )
	{
		for ( int i = 0; i < iDungeonData.waves.Length; i++ )
		{
			if ( iDungeonData.waves[i].wave.Length == 1 )
			{
				if ( ( iDungeonData.waves[i].wave[0] - 1 ) == iWaveIndex )
				{
					return iDungeonData.waves[i];
				}
			}
			else if ( iDungeonData.waves[i].wave.Length > 1 )
			{
				// A range uses only wave[0] and wave[1], even when the array has more elements.
				if ( iWaveIndex >= ( iDungeonData.waves[i].wave[0] - 1 ) && iWaveIndex <= ( iDungeonData.waves[i].wave[1]-1 ) )
				{
					return iDungeonData.waves[i];
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the stored list itself, so a caller that changes it changes the shared data; an
	/// unknown type returns null.
	/// </summary>
	public static List<AREA_DATA> GetAreasByType( string iType )
	{
		switch( iType )
		{
		case "normal":
			return AreaDatas.AreaNormal;
		case "event":
			return AreaDatas.AreaEvent;
		case "challenge":
			return AreaDatas.AreaChallenge;
		case "special":
			return AreaDatas.AreaSpecial;
		}
		return null;
	}

	/// <summary>
	/// Uses difficulty 0 and checks every area in the category, without the cleared-count cap that
	/// the two-argument overload applies to normal areas.
	/// </summary>
	public static List<AREA_DATA> GetPlayableAreasByType( string iType )
	{
		List<AREA_DATA> retVal = new List<AREA_DATA>();
		List<AREA_DATA> areas = GetAreasByType( iType );
		for(int i = 0;i < areas.Count;i++)
		{
			if(GetIsPlayableAreaByAreaData(areas[i], 0))
			{
				retVal.Add( areas[i] );
			}
		}
		return retVal;
	}

	/// <summary>
	/// Returns the id of the first event area with the beginner flag, or -1 when there is none.
	/// </summary>
	public static int GetBeginnerAreaId()
	{
		for ( int i = 0; i < AreaDatas.AreaEvent.Count; i++ )
		{
			if ( AreaDatas.AreaEvent[i].beginner )
			{
				return AreaDatas.AreaEvent[i].areaId;
			}
		}
		return -1;
	}

	/// <summary>
	/// プレイ可能なエリアか
	/// </summary>
	/// <param name="iAreaData"></param>
	/// <param name="iDifficulty"></param>
	/// <returns></returns>
	public static bool GetIsPlayableAreaByAreaData(AREA_DATA iAreaData, int iDifficulty = 0)
	{
		DateTime current = SGUtils.GetServerDateTime();

		// 初心者専用
		if ( iAreaData.beginner && !InfoData.GetIsBegginer() )
		{
			return false;
		}

		// 曜日指定
		if(iAreaData.weekLimits != null && iAreaData.weekLimits.Length > 0)
		{
			bool anyWeeks = false;
			for(int i = 0;i < iAreaData.weekLimits.Length;i++)
			{
				if((int)current.DayOfWeek == iAreaData.weekLimits[i])
				{
					anyWeeks = true;
					break;
				}
			}
			if(!anyWeeks)
			{
				return false;
			}
		}

		// 区切り指定
		if ( iAreaData.intervalLimitDay > 0 && iAreaData.intervalLimitIntervalDay > 0 )
		{
			// Before the cycle start the area is closed. After it, diff.Days counts whole days
			// (rounding toward zero) since the start shifted by 9 hours. Example: 3 open days and
			// 4 closed days form a 7-day cycle; day 9 gives 9 % 7 = 2, which is below 3 and open,
			// while day 12 gives 5 and is closed.
			if ( APIBase.GetEpochMills() > ( iAreaData.intervalStartDay * 1000 ) )
			{
				DateTime from = UNIX_EPOCH.AddMilliseconds( iAreaData.intervalStartDay * 1000);
				from = from.AddHours(9);  // なぜか公開したものは9時間分ずれている
				TimeSpan diff = current - from;
				int passedDay = diff.Days;
				int cycle = passedDay % ( iAreaData.intervalLimitDay + iAreaData.intervalLimitIntervalDay );
				if ( cycle >= iAreaData.intervalLimitDay )
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}

		// 時間指定
		if(iAreaData.timeLimit != 0)
		{
			// Closed when no urgency start is recorded (-1), when the start lies in the future, or
			// when more than timeLimit minutes have passed. Example: timeLimit 30 allows 1800 s,
			// so a diff of 1,800,999 ms (1800 s after integer division) is open and 1,801,000 ms
			// is closed.
			long serveredFrom = MyStatus.status.GetUrgencyTimeByAreaId(iAreaData.areaId);
			if(serveredFrom == -1)
			{
				return false;
			}
			long diff = APIBase.GetEpochMills() - serveredFrom;
			if( diff / 1000 > iAreaData.timeLimit * 60  || diff < 0)
			{
				return false;
			}
		}

		// 出現数指定
		List<DUNGEON_DATA> nextDungeons = GetDungeonDatasByAreaId(iAreaData.areaId, 0, true, iDifficulty);
		return nextDungeons.Count > 0;
	}

	/// <summary>
	/// Returns the date on which the current cycle began as year, month and day joined by
	/// underscores with no zero padding, even during the closed part of the cycle; string.Empty
	/// when the area has no cycle or the cycle has not started. Example: a 7-day cycle and 16
	/// elapsed days give cycle 2, so the start is the shifted start plus 14 days.
	/// </summary>
	public static string GetCycleAreaCurrentStartDate( AREA_DATA iAreaData )
	{
		DateTime current = SGUtils.GetServerDateTime();

		if ( iAreaData.intervalLimitDay > 0 && iAreaData.intervalLimitIntervalDay > 0 )
		{
			if ( APIBase.GetEpochMills() > ( iAreaData.intervalStartDay * 1000 ) )
			{
				DateTime from = UNIX_EPOCH.AddMilliseconds( iAreaData.intervalStartDay * 1000 );
				from = from.AddHours( 9 );  // なぜか公開したものは9時間分ずれている
				TimeSpan diff = current - from;
				int passedDay = diff.Days;

				int CycleDay = iAreaData.intervalLimitDay + iAreaData.intervalLimitIntervalDay;
				int cycle = passedDay / CycleDay;
				DateTime startDate = from.AddDays( ( CycleDay * cycle ) );
				return startDate.Year + "_" + startDate.Month + "_" + startDate.Day;
			}
			else
			{
				return string.Empty;
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Returns, in seconds since the epoch, the end of the current open part of the cycle, or -1
	/// when there is no cycle, it has not started, or it is in its closed part. Example: 3 open and
	/// 4 closed days with 9 elapsed days give cycleCount 1 and position 2, so the end is
	/// intervalStartDay + (2 * 7 - 4) * 86400, that is 10 days after the raw intervalStartDay,
	/// which has no 9-hour shift.
	/// </summary>
	public static long GetIntervalAreaEndDate( AREA_DATA iAreaData )
	{
		DateTime current = SGUtils.GetServerDateTime();

		// 区切り指定
		if ( iAreaData.intervalLimitDay > 0 && iAreaData.intervalLimitIntervalDay > 0 )
		{
			if ( APIBase.GetEpochMills() > ( iAreaData.intervalStartDay * 1000 ) )
			{
				DateTime from = UNIX_EPOCH.AddMilliseconds( iAreaData.intervalStartDay * 1000 );
				from = from.AddHours( 9 );  // なぜか公開したものは9時間分ずれている
				TimeSpan diff = current - from;
				int passedDay = diff.Days;
				int cycle = passedDay % ( iAreaData.intervalLimitDay + iAreaData.intervalLimitIntervalDay );
				int cycleCount = passedDay / ( iAreaData.intervalLimitDay + iAreaData.intervalLimitIntervalDay );

				if ( cycle < iAreaData.intervalLimitDay )
				{
					return iAreaData.intervalStartDay + ( ( ( cycleCount + 1 ) * ( iAreaData.intervalLimitDay + iAreaData.intervalLimitIntervalDay ) - iAreaData.intervalLimitIntervalDay ) * 60 * 60 * 24 );
				}
			}
		}
		return -1;
	}


	/// <summary>
	/// 現在開催中のイベントか？
	/// </summary>
	/// <param name="iAreaId"></param>
	/// <param name="iIsShowError"></param>
	/// <returns></returns>
	public static bool GetIsCurrentEvent( int iAreaId , bool iIsShowError)
	{
		// Compared with EventScheduleData.GetCurrentEventAreaId; when iIsShowError is set, a
		// mismatch also opens a message dialog before false is returned.
		int eventId = EventScheduleData.GetCurrentEventAreaId();
		bool isEventArealId = ( iAreaId == eventId );
		if(iIsShowError &&  !isEventArealId )
		{
			MessageReceiveDialog.Show("現在そのイベントは開催されていません。",null,true);
		}
		return isEventArealId;
	}

	/// <summary>
	/// ランキング対象のエリアデータを取得
	/// falseの場合はnull
	/// </summary>
	/// <returns></returns>
	public static AREA_DATA GetCurrentRankingArea()
	{
		int eventId = EventScheduleData.GetCurrentEventAreaId();

		// -1 means no current event; a current event id that matches no loaded area also gives
		// null through GetAreaDataByAreaId.
		if ( eventId != -1 )
		{
			return DungeonData.GetAreaDataByAreaId( eventId );
		}

		return null;
	}

	/// <summary>
	/// 現在選択可能か
	/// </summary>
	/// <returns></returns>
	public static bool GetIsExistPlayableRankingArea()
	{
		// True only when a current ranking area exists and passes GetIsPlayableAreaByAreaData at
		// difficulty 0.
		AREA_DATA areaData = DungeonData.GetCurrentRankingArea();
		if ( areaData != null )
		{
			bool ret = false;
			if ( areaData != null )
			{
				ret = DungeonData.GetIsPlayableAreaByAreaData( areaData , 0 );
			}
			if ( areaData != null )
			{
				if ( ret )
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// 現在選択可能の緊急イベントか
	/// </summary>
	/// <returns></returns>
	public static bool GetIsExistPlayableRankingUrgencyArea()
	{
		if(GetIsExistPlayableRankingArea())
		{
			AREA_DATA areaData = DungeonData.GetCurrentRankingArea();
			// The child is the first event area whose parentAreaId is the ranking area's id; with
			// no child, the result is false.
			AREA_DATA cyokkanAreaData = DungeonData.GetChildAreaByParentArea( areaData.areaId );
			if(cyokkanAreaData != null)
			{
				return DungeonData.GetIsPlayableAreaByAreaData ( cyokkanAreaData, 0 );
			}
		}

		return false;
	}

	/// <summary>
	/// 子エリアを探して返す
	/// </summary>
	/// <param name="iAreaId"></param>
	/// <returns></returns>
	public static AREA_DATA GetChildAreaByParentArea( int iAreaId )
	{
		for(int i = 0;i < AreaDatas.AreaEvent.Count;i++)
		{
			if(AreaDatas.AreaEvent[i].parentAreaId == iAreaId)
			{
				return AreaDatas.AreaEvent[i];
			}
		}
		return null;
	}

	/// <summary>
	/// 現在のエリアのタイプを変えす
	/// EVENTTYPE_* を返す（-1: RANKINGじゃない）
	/// </summary>
	/// <returns></returns>
	public static int GetCurrentEventType(bool iConsiderPlayable)
	{
		// Looks up the event type of the current ranking area; -1 when there is no such area.
		AREA_DATA areaData = DungeonData.GetCurrentRankingArea();
		if(areaData != null)
		{
			return DungeonData.GetEventType(areaData.areaId, iConsiderPlayable);
		}
		return -1;
	}

	/// <summary>
	/// 親エリアがあればその親を取得する
	/// </summary>
	/// <returns></returns>
	public static int GetAreaIdOrParentAreaId(int iAreaId, int iDifficulty = 0)
	{
		// Returns the parent id only when the area has a parent that exists and is playable now at
		// iDifficulty; otherwise it returns iAreaId unchanged, even when that id is unknown.
		AREA_DATA areaData = GetAreaDataByAreaId(iAreaId);
		if ( areaData != null && areaData.parentAreaId != 0 )
		{
			AREA_DATA parentAreaData = GetAreaDataByAreaId( areaData.parentAreaId );

			if(parentAreaData != null)  // NotNull
			{
				if ( GetIsPlayableAreaByAreaData( parentAreaData, iDifficulty ) )
				{
					return parentAreaData.areaId;
				}
			}
		}
		return iAreaId;
	}

	/// <summary>
	/// エリアIDからタイプを返す
	/// EVENTTYPE_* を返す（-1: RANKINGじゃない）
	/// </summary>
	/// <returns></returns>
	public static int GetEventType(int iAreaId, bool iConsiderPlayable = false)
	{
		AREA_DATA areaData = GetAreaDataByAreaId(iAreaId);
		if(areaData != null)
		{
			// With iConsiderPlayable set, an area that is not playable at difficulty 0 reports -1
			// as if it were not a ranking area.
			if(iConsiderPlayable && !GetIsPlayableAreaByAreaData(areaData, 0))
			{
				return -1;
			}

			// The ranking type is looked up on the parent id when the parent is playable,
			// otherwise on the area's own id.
			int eventId = GetAreaIdOrParentAreaId( iAreaId, 0 );

			int type;
			type = EventScheduleData.GetRankingTypeByAreaId( eventId );

			return type;
		}
		return -1;
	}

	/// <summary>
	/// 現在のエリアIDかどうか
	/// </summary>
	/// <param name="iAreaId"></param>
	/// <returns></returns>
	public static bool GetIsCurrentRankingArea(int iAreaId)
	{
		AREA_DATA currentAreaData = DungeonData.GetCurrentRankingArea();
		return currentAreaData != null && currentAreaData.areaId == iAreaId;
	}

	/// <summary>
	/// プレイ可能なエリアの数を返す
	/// </summary>
	/// <returns></returns>
	public static int GetPlayableAreaCountByType(string iType)
	{
		// Goes through the one-argument GetPlayableAreasByType, so difficulty 0 applies and normal
		// areas are not capped by clear count.
		return GetPlayableAreasByType(iType).Count;
	}

	/// <summary>
	/// エリアの総数を返す
	/// </summary>
	/// <returns></returns>
	public static int GetFullAreaCountByType(string iType)
	{
		return GetAreasByType(iType).Count;
	}

	/// <summary>
	/// プレイ可能なエリアを返す
	/// </summary>
	/// <param name="iType"></param>
	/// <returns></returns>
	public static List<AREA_DATA> GetPlayableAreasByType(string iType, int iDifficulty)
	{
		List<AREA_DATA> areas = GetAreasByType(iType);
		List<AREA_DATA> playableAreas = new List<AREA_DATA>();

		// 通常エリアは掃討。
		int count = areas != null ? areas.Count : 0;
		if(iType == "normal")
		{
			count = MyStatus.status.GetClearedNormalAreaCountByDifficulty(iDifficulty) + 1;
		}
		if(areas != null)
		{
			for(int i = 0;i < areas.Count;i++)
			{
				if ( i < count && GetIsPlayableAreaByAreaData(areas[i], iDifficulty) )
				{
					playableAreas.Add(areas[i]);
				}
			}
		}

		return playableAreas;
	}

	/// <summary>
	/// 緊急開催時間の確認
	/// </summary>
	/// <param name="iAreaData"></param>
	/// <returns></returns>
	public static bool GetIsExistPlayableUrgencyAreaByAreaData(AREA_DATA iAreaData)
	{
		DateTime current = SGUtils.GetServerDateTime();

		// True only for an area with a nonzero timeLimit whose recorded urgency start is at most
		// timeLimit minutes in the past and not in the future; this is the same window as the time
		// check in GetIsPlayableAreaByAreaData, without the other checks.
		if ( iAreaData.timeLimit != 0 )
		{
			long serveredFrom = MyStatus.status.GetUrgencyTimeByAreaId(iAreaData.areaId);
			if (serveredFrom != -1)
			{
				long diff = APIBase.GetEpochMills() - serveredFrom;
				if (diff / 1000 <= iAreaData.timeLimit * 60 && diff >= 0)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// 期間内の緊急があるかどうか
	/// </summary>
	/// <param name="iType"></param>
	/// <returns></returns>
	public static bool GetIsExistUrgencyAreaByType(string iType)
	{
		// True as soon as any area of the type has an open urgency window; an unknown type gives
		// false.
		List<AREA_DATA> areas = GetAreasByType(iType);
		if(areas != null)
		{
			for(int i = 0;i < areas.Count;i++)
			{
				if(GetIsExistPlayableUrgencyAreaByAreaData(areas[i]))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Returns 0 when playable, 1 when the dungeon's area is unknown, 2 when the weekday does not
	/// match, and 3 when no urgency start is recorded or the window has passed; the values match
	/// the MESSAGE enum. The window here is compared in milliseconds and a start in the future is
	/// not rejected.
	/// </summary>
	public static int GetIsPlayableDungeonWithTimeLimit(DUNGEON_DATA iDungeonData)
	{
		DateTime current = SGUtils.GetServerDateTime();

		// ダンジョンの属するエリアを取得
		AREA_DATA areaData = GetAreaDataByAreaId(iDungeonData.areaId);
		if(areaData != null)
		{
			// 曜日指定
			if(areaData.weekLimits != null && areaData.weekLimits.Length > 0)
			{
				bool anyWeeks = false;
				for(int i = 0;i < areaData.weekLimits.Length;i++)
				{
					if((int)current.DayOfWeek == areaData.weekLimits[i])
					{
						anyWeeks = true;
						break;
					}
				}
				if(!anyWeeks)
				{
					return 2;
				}
			}

			// 時間指定
			if(areaData.timeLimit != 0)
			{
				long serveredFrom = MyStatus.status.GetUrgencyTimeByAreaId(areaData.areaId);
				if(serveredFrom == -1)
				{
					return 3;
				}
				long diff = APIBase.GetEpochMills() - serveredFrom;
				if( diff > areaData.timeLimit * 60 * 1000)
				{
					return 3;
				}
			}
		}
		else
		{
			return 1;
		}

		return 0;
	}

	/// <summary>
	/// エリアIDからエリアデータを返す
	/// </summary>
	/// <param name="iAreaId"></param>
	/// <returns></returns>
	public static AREA_DATA GetAreaDataByAreaId(int iAreaId)
	{
		// Searches normal, event, challenge, special in that order and returns the first area with
		// the id, or null when none has it.
		for(int i = 0;i < AreaDatas.AreaNormal.Count;i++)
		{
			if(AreaDatas.AreaNormal[i].areaId == iAreaId)
			{
				return AreaDatas.AreaNormal[i];
			}
		}
		for(int i = 0;i < AreaDatas.AreaEvent.Count;i++)
		{
			if(AreaDatas.AreaEvent[i].areaId == iAreaId)
			{
				return AreaDatas.AreaEvent[i];
			}
		}
		for(int i = 0;i < AreaDatas.AreaChallenge.Count;i++)
		{
			if(AreaDatas.AreaChallenge[i].areaId == iAreaId)
			{
				return AreaDatas.AreaChallenge[i];
			}
		}
		for ( int i = 0; i < AreaDatas.AreaSpecial.Count; i++ )
		{
			if ( AreaDatas.AreaSpecial[i].areaId == iAreaId )
			{
				return AreaDatas.AreaSpecial[i];
			}
		}
		return null;
	}

	/// <summary>
	/// エリアIDから属する種別を返す
	/// </summary>
	/// <param name="iAreaId"></param>
	/// <returns></returns>
	public static string GetAreaTypeByAreaId(int iAreaId)
	{
		// Same search order as GetAreaDataByAreaId; string.Empty for unknown ids.
		for(int i = 0;i < AreaDatas.AreaNormal.Count;i++)
		{
			if(AreaDatas.AreaNormal[i].areaId == iAreaId)
			{
				return "normal";
			}
		}
		for(int i = 0;i < AreaDatas.AreaEvent.Count;i++)
		{
			if(AreaDatas.AreaEvent[i].areaId == iAreaId)
			{
				return "event";
			}
		}
		for(int i = 0;i < AreaDatas.AreaChallenge.Count;i++)
		{
			if(AreaDatas.AreaChallenge[i].areaId == iAreaId)
			{
				return "challenge";
			}
		}
		for ( int i = 0; i < AreaDatas.AreaSpecial.Count; i++ )
		{
			if ( AreaDatas.AreaSpecial[i].areaId == iAreaId )
			{
				return "special";
			}
		}
		return string.Empty;
	}

	public static DungeonData.DUNGEON_DATA GetFirstDungeonDataByAreaId( int iAreaId, int iChallengeType = 0, bool iIsCheckPlayable = false, int iDifficulty = 0 )
	{
		// Returns the first element of GetDungeonDatasByAreaId with the same arguments, or null
		// when that list is empty.
		List<DungeonData.DUNGEON_DATA> datas = GetDungeonDatasByAreaId(iAreaId, iChallengeType, iIsCheckPlayable, iDifficulty);
		if(datas.Count > 0)
		{
			return datas[0];
		}
		return null;

	}

	/// <summary>
	/// エリアに属するダンジョンのリストを返す
	/// </summary>
	/// <param name="iAreaId"></param>
	/// <returns></returns>
	public static List<DungeonData.DUNGEON_DATA> GetDungeonDatasByAreaId(int iAreaId, int iChallengeType = 0, bool iIsCheckPlayable = false, int iDifficulty = 0, bool iIsAllAtChllenge = false, long iTargetTimeAtChallenge = 0)
	{
		List<DungeonData.DUNGEON_DATA> dungeonDatas = null;
		// Uses the nested DUNGEON_DATA.GetAreaTypeByAreaId, so an id in no event, challenge or
		// special list is looked up in the normal dungeon list.
		string strAreaType = DUNGEON_DATA.GetAreaTypeByAreaId( iAreaId );
		switch(strAreaType)
		{
		case "event":
			dungeonDatas = DungeonDatas.AreaEvent;
			break;
		case "challenge":
			dungeonDatas = DungeonDatas.AreaChallenge;
			break;
		case "special":
			dungeonDatas = DungeonDatas.AreaSpecial;
			break;
		default:
			dungeonDatas = DungeonDatas.AreaNormal;
			break;
		}
		// 挑戦クエストは、一部だけ取得するようにする

		List<DungeonData.DUNGEON_DATA> dungeonDatasInArea = new List<DungeonData.DUNGEON_DATA>();
		// The current challenge area shows a subset of its dungeons chosen by
		// SGUtils.GetRandomChallengeDungeonsIndex; every other area takes all of its dungeons in
		// list order.
		int challengeAreaId = DungeonManager.Instance.GetChallengeDungeonAreaId();
		if (iAreaId == challengeAreaId)
		{
			// 指定エリアのダンジョンのみ候補とする
			List<DungeonData.DUNGEON_DATA> targetDungeonDatas = new List<DungeonData.DUNGEON_DATA>();
			for (int i = 0; i < dungeonDatas.Count; ++i)
			{
				if (dungeonDatas[i].areaId == iAreaId)
				{
					targetDungeonDatas.Add(dungeonDatas[i]);
				}
			}

			if (iIsAllAtChllenge == false)
			{
				// 現在時刻(ユニークならなんでもいいが)をソート順に取得
				if (iTargetTimeAtChallenge == 0)
				{
					iTargetTimeAtChallenge = APIBase.GetEpochMills();
				}
				List<int> indexes = SGUtils.GetRandomChallengeDungeonsIndex(iTargetTimeAtChallenge);
				for (int i = 0; i < indexes.Count; ++i)
				{
					// One dungeon is added per returned index while the loop position is below the
					// candidate count; the index value picks which dungeon, so the order follows
					// the returned list.
					if (targetDungeonDatas.Count > i)
					{
						dungeonDatasInArea.Add(targetDungeonDatas[indexes[i]]);
					}
				}
			}
			else
			{
				// With iIsAllAtChllenge set, every dungeon of the challenge area is returned.
				dungeonDatasInArea = targetDungeonDatas;
			}
		}
		else
		{
			for (int i = 0; i < dungeonDatas.Count; i++)
			{
				if (dungeonDatas[i].areaId == iAreaId)
				{
					dungeonDatasInArea.Add(dungeonDatas[i]);
				}
			}
		}
		// Without the playable check the list is returned as gathered, with no challenge type,
		// visibility or key filtering.
		if(!iIsCheckPlayable)
		{
			return dungeonDatasInArea;
		}

		// 出来る限りダンジョンを返す
		List<DungeonData.DUNGEON_DATA> ret = new List<DungeonData.DUNGEON_DATA>();

		// チャレンジタイプと表示可否で絞り込む
		List<DungeonData.DUNGEON_DATA> list = new List<DungeonData.DUNGEON_DATA>();
		for (int j = 0; j < dungeonDatasInArea.Count;j++)
		{
			DungeonData.DUNGEON_DATA data = dungeonDatasInArea[j];
			// Keeps dungeons that match iChallengeType and pass GetIsShowableDungeon with no wait
			// time.
			if(IsMatchChallengeType(data, iChallengeType) && GetIsShowableDungeon(data, iDifficulty, 0))
			{
				list.Add(data);
			}
		}

		int nextIndex = 0;
		bool exitch = false;
		// Normal areas open step by step: a dungeon counts as cleared when its clear count is
		// above iDifficulty, and the walk adds each passing dungeon until the first uncleared one,
		// which is added if its key allows and then ends the walk. Example: difficulty 0, clear
		// counts [2, 1, 0, 0] and no keys give the first three dungeons.
		if ( strAreaType != "event" && strAreaType != "special" && strAreaType != "challenge" )
		{
			for ( int i = 0; i < list.Count; i++ )
			{
				bool ch = MyStatus.status.GetClearCountByDungeonId( list[i].dungeonId ) > iDifficulty;
				// キーダンジョンIDのクリアしていない物を除外
				if ( ch || list[i].keydungeonId == 0 || ( list[i].keydungeonId != 0 && MyStatus.status.GetClearCountByDungeonId( list[i].keydungeonId ) > 0 ) )
				{
					ret.Add( list[i] );
					nextIndex = i;
				}
				if ( ch )
				{
					if ( list[i].star )
					{
						exitch = true;
					}
				}
				else
				{
					// 一つでもクリアしてなければ、後がダメ
					break;
				}
			}

			// When any cleared dungeon on the walk has the star flag, every later dungeon whose
			// key is absent or cleared is also added. Example: [A cleared with star, B uncleared,
			// C, D] adds A and B in the walk, then C and D here.
			if ( exitch )
			{
				for ( int i = nextIndex + 1; i < list.Count; i++ )
				{
					// キーダンジョンIDのクリアしていない物を除外
					if ( list[i].keydungeonId == 0 )
					{
						ret.Add( list[i] );
					}
					else if ( MyStatus.status.GetClearCountByDungeonId( list[i].keydungeonId ) > 0 )
					{
						ret.Add( list[i] );
					}
				}
			}
		}
		else
		{
			// キーダンジョンIDのクリアしていない物を除外
			for ( int i = 0; i < list.Count; i++ )
			{
				if ( list[i].keydungeonId == 0 )
				{
					ret.Add( list[i] );
				}
				else if ( MyStatus.status.GetClearCountByDungeonId( list[i].keydungeonId ) > 0 )
				{
					ret.Add( list[i] );
				}
			}
		}

		return ret;
	}

	/// <summary>
	/// クエストをクリアしたときに開放されるクエストを返す
	/// </summary>
	/// <param name="iClearedDungeon"></param>
	/// <returns></returns>
	public static List<DungeonData.DUNGEON_DATA> GetOpendDungeonsByKeyDungeon(DungeonData.DUNGEON_DATA iClearedDungeon)
	{
		List<DungeonData.DUNGEON_DATA> datas = new List<DUNGEON_DATA>();
		// Only when GameManager's clear count is exactly 1, that is on the first clear, are
		// dungeons keyed to the cleared one collected from all four categories; otherwise the list
		// is empty.
		if(GameManager.Instance.GotData.ClearCount == 1)
		{
			for(int i = 0;i < DungeonDatas.AreaNormal.Count;i++)
			{
				if(DungeonDatas.AreaNormal[i].keydungeonId == iClearedDungeon.dungeonId)
				{
					datas.Add(DungeonDatas.AreaNormal[i]);
				}
			}
			for(int i = 0;i < DungeonDatas.AreaEvent.Count;i++)
			{
				if(DungeonDatas.AreaEvent[i].keydungeonId == iClearedDungeon.dungeonId)
				{
					datas.Add(DungeonDatas.AreaEvent[i]);
				}
			}
			for(int i = 0;i < DungeonDatas.AreaSpecial.Count;i++)
			{
				if(DungeonDatas.AreaSpecial[i].keydungeonId == iClearedDungeon.dungeonId)
				{
					datas.Add(DungeonDatas.AreaSpecial[i]);
				}
			}
			for(int i = 0;i < DungeonDatas.AreaChallenge.Count;i++)
			{
				if(DungeonDatas.AreaChallenge[i].keydungeonId == iClearedDungeon.dungeonId)
				{
					datas.Add(DungeonDatas.AreaChallenge[i]);
				}
			}
		}
		return datas;
	}

	public static List<DungeonData.DUNGEON_DATA> GetOpendDungeonsByItem(int iItemId)
	{
		List<DungeonData.DUNGEON_DATA> datas = new List<DUNGEON_DATA>();
		for ( int i = 0; i < DungeonDatas.AreaNormal.Count; i++ )
		{
			// Matching is by substring of the keyItems text, so item id 1 also matches text that
			// contains 12 or 21. At most one dungeon per area is kept, the first found in the
			// order normal, event, special, challenge.
			if ( DungeonDatas.AreaNormal[i].keyItems != null && DungeonDatas.AreaNormal[i].keyItems.Contains( iItemId.ToString() ) )
			{
				AddDungeonDataIfNotConflictAreaId( datas, DungeonDatas.AreaNormal[i] );
			}
		}
		for ( int i = 0; i < DungeonDatas.AreaEvent.Count; i++ )
		{
			if ( DungeonDatas.AreaEvent[i].keyItems != null && DungeonDatas.AreaEvent[i].keyItems.Contains( iItemId.ToString() ) )
			{
				AddDungeonDataIfNotConflictAreaId( datas, DungeonDatas.AreaEvent[i] );
			}
		}
		for ( int i = 0; i < DungeonDatas.AreaSpecial.Count; i++ )
		{
			if ( DungeonDatas.AreaSpecial[i].keyItems != null && DungeonDatas.AreaSpecial[i].keyItems.Contains( iItemId.ToString() ) )
			{
				AddDungeonDataIfNotConflictAreaId( datas, DungeonDatas.AreaSpecial[i] );
			}
		}
		for ( int i = 0; i < DungeonDatas.AreaChallenge.Count; i++ )
		{
			if ( DungeonDatas.AreaChallenge[i].keyItems != null && DungeonDatas.AreaChallenge[i].keyItems.Contains( iItemId.ToString() ) )
			{
				AddDungeonDataIfNotConflictAreaId( datas, DungeonDatas.AreaChallenge[i] );
			}
		}

		return datas;
	}

	/// <summary>
	/// すでに同一エリアのダンジョンデータがなければ、リストに追加する
	/// </summary>
	/// <param name="iDungeonDatas"></param>
	/// <param name="iAddData"></param>
	public static void AddDungeonDataIfNotConflictAreaId(List<DungeonData.DUNGEON_DATA> iDungeonDatas, DungeonData.DUNGEON_DATA iAddData )
	{
		// Nothing is added when any dungeon already in the list has the same areaId.
		for ( int i = 0; i < iDungeonDatas.Count; i++ )
		{
			if ( iDungeonDatas[i].areaId == iAddData.areaId )
			{
				return;
			}
		}
		iDungeonDatas.Add( iAddData );
	}

	/// <summary>
	/// 表示可能なクエストか
	/// </summary>
	/// <param name="iDungeonData"></param>
	/// <param name="iDifficulty"></param>
	/// <param name="iNextWaitTime"></param>
	/// <returns></returns>
	public static bool GetIsShowableDungeon(DungeonData.DUNGEON_DATA iDungeonData, int iDifficulty, long iNextWaitTime = 0)
	{
		// All conditions must hold: not hidden after a clear; inside the startDate to endDate
		// range (bounds inclusive, skipped when startDate is 0) at now plus iNextWaitTime
		// milliseconds; inside a daily schedule; holding the key items. iNextWaitTime shifts only
		// the date range check forward.
		if(!iDungeonData.hideAtClear || ( iDungeonData.hideAtClear && MyStatus.status.GetClearCountByDungeonId(iDungeonData.dungeonId) == 0 ) )
		{
			if(iDungeonData.startDate == 0 || ( APIBase.GetEpochMills() + iNextWaitTime >= ( iDungeonData.startDate * 1000 ) && APIBase.GetEpochMills() + iNextWaitTime <= ( iDungeonData.endDate * 1000 ) ) )
			{
				if(DungeonData.GetIsPlayableTimeBySchedule(iDungeonData))
				{
					if(iDungeonData.keyItems == null || iDungeonData.keyItems == string.Empty || MyStatus.status.GetIsGotItemByStrData(iDungeonData.keyItems))
					{
						// parentArea is the dungeon's own area; when that area has a parent, the
						// parent must be playable at iDifficulty, while an unknown parent id does
						// not block the dungeon.
						AREA_DATA parentArea = DungeonData.GetAreaDataByAreaId( iDungeonData.areaId );
						if ( parentArea != null )
						{
							if ( parentArea.parentAreaId != 0 )
							{
								AREA_DATA grandParentArea = DungeonData.GetAreaDataByAreaId( parentArea.parentAreaId );
								if ( grandParentArea != null )
								{
									if ( !DungeonData.GetIsPlayableAreaByAreaData( grandParentArea, iDifficulty ) )
									{
										return false;
									}
								}
							}
						}

						return true;
					}
				}
			}
		}
		return false;
	}

	public static bool GetIsPlayableTimeBySchedule(DUNGEON_DATA iDungeonData)
	{
		// With no schedules the dungeon is open at any time of day.
		if( iDungeonData.timeSchedules == null || iDungeonData.timeSchedules.Length == 0)
		{
			return true;
		}

		// iDungeonData.timeSchedulesから、クエストの現在プレイ可能時刻を見る
		int todayPassMilliSecond = SGUtils.GetTodayPassedMilliSeconds();
		for(int i = 0;i < iDungeonData.timeSchedules.Length;i++)
		{
			// A window covers startTime through startTime + interval, both ends inclusive.
			// Example: startTime 43,200,000 and interval 3,600,000 are open for elapsed values
			// 43,200,000 through 46,800,000.
			if(todayPassMilliSecond >= iDungeonData.timeSchedules[i].startTime && todayPassMilliSecond <= ( iDungeonData.timeSchedules[i].startTime + iDungeonData.timeSchedules[i].interval ) )
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// エリア配下のダンジョンを見て、タイプに新規アイコンがあるか
	/// </summary>
	/// <param name="iAreaType"></param>
	/// <param name="iDifficulty"></param>
	/// <returns></returns>
	public static bool GetIsExistNewIconByAreaType( string iAreaType, int iDifficulty )
	{
		// Only areas from the capped, difficulty-aware GetPlayableAreasByType are checked, and the
		// first area with a new icon ends the search.
		List<AREA_DATA> areaDatas = GetPlayableAreasByType( iAreaType, iDifficulty );
		for ( int i = 0; i < areaDatas.Count; i++ )
		{
			if ( GetIsExistNewIconByAreaId( areaDatas[i].areaId, iDifficulty ) )
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// エリア配下のダンジョンを見て、新規アイコンがあるか
	/// </summary>
	/// <param name="iAreaId"></param>
	/// <param name="iDifficulty"></param>
	/// <returns></returns>
	public static bool GetIsExistNewIconByAreaId(int iAreaId, int iDifficulty = 0)
	{
		// True when any dungeon in the area's playable list has never been played.
		List<DungeonData.DUNGEON_DATA> data = GetDungeonDatasByAreaId(iAreaId, DungeonData.DUNGEON_DATA.CHALLENGETYPE_ALL, true, iDifficulty);

		for (int i = 0; i < data.Count; i++)
		{
			if (!MyStatus.status.GetIsPlayedByDungeonId(data[i].dungeonId))
			{
				 return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the area's shimobeTypeHabitat, or null when the area id is unknown.
	/// </summary>
	public static int[] GetMatchShimobeType( int iAreaId )
	{
		AREA_DATA areaData = GetAreaDataByAreaId( iAreaId );
		if ( areaData != null )
		{
			EventDataMaster.DAMAGERANKING_EVENT_DATA damagerankingEventData = EventDataMaster.GetDamageRankingEventDataByAreaId( areaData.areaId );
			if ( damagerankingEventData != null )
			{
				int day = EventStatusData.EventStatusResponse.currentDay;
				if ( day > 0 && damagerankingEventData.EventDayDatas.Count > ( day-1 ) )
				{
					EventDataMaster.EVENT_DAY_DATA eventDayData = damagerankingEventData.EventDayDatas[day - 1];
				}
			}
			return areaData.shimobeTypeHabitat;
		}

		return null;
	}

	public static int GetDungeonCountByAreaType( string iAreaType,bool iIsStarDungeonOnly, int iChallengeType, bool iIsCheckPlayable, int iDifficulty )
	{
		int cnt = 0;
		List<AREA_DATA> targetAreaDatas = GetAreasByType( iAreaType );
		for ( int i = 0; i < targetAreaDatas.Count; i++ )
		{
			// Sums GetDungeonCountByAreaId over every area of the type, including areas that are
			// not playable.
			cnt += GetDungeonCountByAreaId( targetAreaDatas[i].areaId, iIsStarDungeonOnly, iChallengeType, iIsCheckPlayable, iDifficulty );
		}
		return cnt;
	}

	public static int GetDungeonCountByAreaId(int iAreaId, bool iIsStarDungeonOnly,  int iChallengeType, bool iIsCheckPlayable, int iDifficulty = 0)
	{
		List<DungeonData.DUNGEON_DATA> data = GetDungeonDatasByAreaId(iAreaId, iChallengeType, iIsCheckPlayable, iDifficulty);

		int cnt = 0;

		for (int i = 0; i < data.Count; i++)
		{
			if (data[i].areaId == iAreaId)
			{
				if (!iIsStarDungeonOnly || ( iIsStarDungeonOnly && data[i].star ) )
				{
					// Testing the challenge type here makes the filter apply even when
					// iIsCheckPlayable is false, since GetDungeonDatasByAreaId only filters by
					// type when checking playability.
					if ( IsMatchChallengeType( data[i], iChallengeType) )
					{
						cnt++;
					}
				}
			}
		}
		return cnt;
	}
	public static int GetDungeonCountByAreaIdWithKeyDungeonId( int iAreaId, bool iIsStarDungeonOnly, int iChallengeType, bool iIsCheckPlayable, bool iIsExistKeyDungeonId, int iDifficulty = 0 )
	{
		List<DungeonData.DUNGEON_DATA> data = GetDungeonDatasByAreaId(iAreaId, iChallengeType, iIsCheckPlayable, iDifficulty);
		int cnt = 0;
		for ( int i = 0; i < data.Count; i++ )
		{
			if ( data[i].areaId == iAreaId )
			{
				if ( !iIsStarDungeonOnly || ( iIsStarDungeonOnly && data[i].star ) )
				{
					if ( IsMatchChallengeType( data[i], iChallengeType ) )
					{
						// Counts only dungeons whose having a key dungeon (keydungeonId nonzero)
						// equals iIsExistKeyDungeonId.
						if ( iIsExistKeyDungeonId == !( data[i].keydungeonId == 0 ) )
						{
							cnt++;
						}
					}
				}
			}
		}
		return cnt;
	}

	/// <summary>
	/// 通常クエストのダンジョン一覧の中で、指定エリアに属する最初のダンジョンのインデックスを返す
	/// </summary>
	/// <param name="iAreaId"></param>
	/// <returns></returns>
	public static int GetNormalDungeonIndex(int iAreaId)
	{
		// Returns 0 when no normal dungeon belongs to the area, which is the same value as a match
		// at the first position.
		int index = 0;
		for (int i = 0; i < DungeonData.DungeonDatas.AreaNormal.Count; i++)
		{
			if (DungeonData.DungeonDatas.AreaNormal[i].areaId == iAreaId)
			{
				index = i;
				break;
			}
		}
		return index;
	}

	/// <summary>
	/// エリアIDでそれに紐づくダンジョン配列からindexを取る
	/// iMaxは、最大値　
	/// DBを先に編集してしまった場合や初回クリアで失敗する際に引く
	/// </summary>
	/// <param name="iAreaId"></param>
	/// <param name="iDungeonId"></param>
	/// <param name="iMax"></param>
	/// <returns></returns>
	public static int GetDungeonIndexByAreaId(int iAreaId, int iDungeonId, int iMax )
	{
		// The index is taken from the area's unfiltered list; for the current challenge area this
		// list is the time-chosen subset, because iIsAllAtChllenge is left false.
		List<DungeonData.DUNGEON_DATA> data = GetDungeonDatasByAreaId(iAreaId, DungeonData.DUNGEON_DATA.CHALLENGETYPE_ALL, false, 0);
		int ret = -1;
		for ( int i = 0; i < data.Count; i++ )
		{
			if ( data[i].dungeonId == iDungeonId )
			{
				ret = i;
				break;
			}
		}
		// -1 is returned when the dungeon is not found, and a found index above iMax is lowered to
		// iMax. Example: index 5 with iMax 3 gives 3.
		if(ret > iMax)
		{
			ret = iMax;
		}

		return ret;
	}

	/// <summary>
	/// ダンジョンのチャレンジタイプと比較する
	/// </summary>
	/// <param name="iDungeonData"></param>
	/// <param name="iChallengeType"></param>
	/// <returns></returns>
	public static bool IsMatchChallengeType(DungeonData.DUNGEON_DATA iDungeonData, int iChallengeType)
	{
		if ( iChallengeType == DungeonData.DUNGEON_DATA.CHALLENGETYPE_ALL )
		{
			return true;
		}
		else
		{
			// CHALLENGETYPE_CHALLENGEONLY keeps challenge dungeons; any other value besides ALL,
			// including CHALLENGETYPE_UNCHALLENGEONLY, keeps dungeons without the flag.
			return iChallengeType == DungeonData.DUNGEON_DATA.CHALLENGETYPE_CHALLENGEONLY ? iDungeonData.challenge : !iDungeonData.challenge;
		}
	}

	public static bool GetIsUrgencyDungeon( DungeonData.DUNGEON_DATA iDungeonData )
	{
		AREA_DATA areaData = GetAreaDataByAreaId( iDungeonData.areaId );

		if ( areaData != null )
		{
			// Only a timeLimit above 0 counts here; the playability checks elsewhere treat any
			// nonzero timeLimit as an urgency area.
			return areaData.timeLimit > 0;
		}
		else
		{
			return false;
		}
	}

	public static AREA_DATA GetUrgencyAreaByDungeonData( DungeonData.DUNGEON_DATA iBaseDungeon )
	{

		// ノーマルエリアは、一個先をクリアしたら次のエリアが無限に出続ける可能性があるので潰す
		if ( MyStatus.status.GetIsNextClearNormalByClearDungeon( iBaseDungeon.dungeonId ) )
		{
			return null;
		}

		// 緊急が発生するかどうかは、クエスト(マップ)によって変更しなければならない
		DungeonData.DUNGEON_DATA.URGENCY_DATA[] urgencyDatas = null;
		int areaId = -1;

		//iBaseDungeon.priceType は、スタミナの量を表す

		// まずクエストが持ってる確率を見る
		if ( null != iBaseDungeon.urgencyDatas && iBaseDungeon.urgencyDatas.Length > 0 )
		{
			urgencyDatas = iBaseDungeon.urgencyDatas;
		}
		else
		{
			// 次にエリア種別ごとのデフォルト確率を見る
			switch ( iBaseDungeon.GetAreaType() )
			{
			case "event":
				// EPランキングのイベントのみ
				AREA_DATA areaData = DungeonData.GetAreaDataByAreaId( iBaseDungeon.areaId );
				// Event dungeons get the event defaults only when their area's event type is
				// EVENTTYPE_EPRANKING; otherwise urgencyDatas stays null and no area is rolled.
				if ( areaData != null && DungeonData.GetEventType( areaData.areaId, false ) == EVENTTYPE_EPRANKING )
				{
					urgencyDatas = EventDefaultUrgencyRatios;
				}
				break;
			case "normal":
				urgencyDatas = NormalDefaultUrgencyRatios;
				break;
			case "challenge":
				urgencyDatas = ChallengeDefaultUrgencyRatios;
				break;
			case "special":
				urgencyDatas = SpecialDefaultUrgencyRatios;
				break;
			}
		}
		float[] energyRatio = null;

		// priceType reads as 4 for any stored value of 0 or less, so such dungeons also get the
		// small-stamina bonus table of their category.
		if ( iBaseDungeon.priceType == 4 )
		{
			switch ( iBaseDungeon.GetAreaType() )
			{
			case "event":
				energyRatio = SmallStaminaEventUrgencyRatioBonus;
				break;
			case "normal":
				energyRatio = SmallStaminaNormalUrgencyRatioBonus;
				break;
			case "challenge":
				energyRatio = SmallStaminaChallengeUrgencyRatioBonus;
				break;
			case "special":
				energyRatio = SmallStaminaSpecialUrgencyRatioBonus;
				break;
			}
		}
		NetLog.Log.d("緊急抽選...？", urgencyDatas);

		if ( null != urgencyDatas && urgencyDatas.Length > 0)
		{
			NetLog.Log.d("緊急抽選...", urgencyDatas[0]);

			// Each entry is drawn on its own, in list order, and the first success returns that
			// entry's area, so earlier entries take priority.
			for ( int i = 0; i < urgencyDatas.Length; i++ )
			{
				// The base chance comes from GameManager.GetUrgencyClearCountRatio applied to the
				// entry's ratio list, then the bonus at the player's energy is added. Example: a
				// base of 0.05 plus a bonus of 0.1 gives 0.15, about a 15% chance per entry.
				float rndurgency = GameManager.Instance.GetUrgencyClearCountRatio( urgencyDatas[i].Ratios );

				// スタミナ率に応じて、出現率を増やす
				if ( energyRatio != null && ( energyRatio.Length > MyStatus.status.energy ) )
				{
					rndurgency += energyRatio[MyStatus.status.energy];
				}

				NetLog.Log.d("緊急抽選...", rndurgency, energyRatio);

				if ( UnityEngine.Random.value <= rndurgency )
				{
					NetLog.Log.d("緊急抽選...あたり！");

					areaId = urgencyDatas[i].AreaId;
					// Returns null when the drawn area id matches no loaded area.
					return GetAreaDataByAreaId( areaId );
				}
			}
		}
		return null;
	}

	public static long GetEndDateByDungeonData(DUNGEON_DATA iDungeonData)
	{
		// Returns seconds since the epoch, or 0 when nothing limits the dungeon. The dungeon's own
		// date range takes priority over a daily schedule, and a schedule takes priority over the
		// area's urgency and cycle limits.
		bool look = iDungeonData.startDate == 0 ? false : true;
		long endDate = 0;

		if (look)
		{
			// 期間指定
			endDate = iDungeonData.endDate;
		}
		else
		{
			if ( null != iDungeonData.timeSchedules && iDungeonData.timeSchedules.Length > 0 )
			{
				// スケジュール
				int todayPassMilliSecond = SGUtils.GetTodayPassedMilliSeconds();
				for ( int i = 0; i < iDungeonData.timeSchedules.Length; i++ )
				{
					if ( todayPassMilliSecond >= iDungeonData.timeSchedules[i].startTime && todayPassMilliSecond <= ( iDungeonData.timeSchedules[i].startTime + iDungeonData.timeSchedules[i].interval ) )
					{
						// Remaining milliseconds in the open window are added to now and converted
						// to seconds. Example: a window ending at 46,800,000 with 45,000,000
						// elapsed leaves 1,800,000 ms, so the end is now plus 1800 s.
						long passMilliSecond = ( iDungeonData.timeSchedules[i].startTime + iDungeonData.timeSchedules[i].interval ) - todayPassMilliSecond;
						endDate = ( APIBase.GetEpochMills() + passMilliSecond ) / 1000;
						break;
					}
				}
			}
			else
			{
				// 自身のエリアに緊急や期間が指定されていないか探す
				AREA_DATA areaData = DungeonData.GetAreaDataByAreaId( iDungeonData.areaId );
				if(areaData != null)
				{
					long urgencyFrom = MyStatus.status.GetUrgencyTimeByAreaId(areaData.areaId);
					if ( urgencyFrom != -1 && areaData.timeLimit > 0)
					{
						look = true;
						// The urgency start is in milliseconds and timeLimit in minutes. Example:
						// timeLimit 30 gives the start in seconds plus 1800.
						endDate = ( urgencyFrom / 1000 ) + ( areaData.timeLimit * 60 );
					}

					// When the area also has an open cycle, the cycle end replaces the urgency
					// end.
					long cycleEndDate = GetIntervalAreaEndDate( areaData );
					if ( cycleEndDate != -1 )
					{
						look = true;
						endDate = cycleEndDate;
					}
				}
			}
		}
		return endDate;
	}

	public static bool GetIsNew(DUNGEON_DATA iDungeonData)
	{
		// New means the dungeon has no clears and has never been played.
		bool isNew = MyStatus.status.GetClearCountByDungeonId(iDungeonData.dungeonId) == 0  && !MyStatus.status.GetIsPlayedByDungeonId(iDungeonData.dungeonId);
		return isNew;
	}
}
