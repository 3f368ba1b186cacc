/*
 * Holds the static table of shimobe master records and answers lookups on it by id: names,
 * resource names, the gem-dappi flag, and OOO appearance and stat multipliers. Initialize must run
 * before any lookup; outside dev mode it drops records flagged isDevOnly. Every lookup scans the
 * array in order, and a miss from GetShimobeDataById yields a default record whose shimobeId is 0,
 * which callers treat as not found. OOO appearance is decided by GetIsExistOoo; the HP, attack,
 * healing and treasure multipliers build on it, and the first three also apply challenge dungeon
 * buffs.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using LitJson;

public class ShimobeMaster
{
    public struct ShimobeMasterData
    {
        public int     shimobeId;
        public int     shimobeType;
        public int     secretType;
        public int     rarity;
        public int     initialAttack;
        public float    addAttack;
        public int     initialLife;
        public float   addLife;
        public int     initialHealing;
        public float   addHealing;
        public int      motionType;
        public float    motionSpeed;
        public Rebirth[] rebirth;
        public bool disableGemDappi;
        public bool isDevOnly;
        public string OooAreaIds;
        public float OooHP;
        public float OooStatusUpValue;
        public float OooHealing;
        public float OooTreatureUpValue;
        public long OooStartDate;
        public long OooEndDate;
        public bool[] invalidSicks;
        public string Catchphrase;

        /// <summary>
        /// GetMotionName indexes this array with motionType, so the order of the names is the
        /// mapping from motionType to motion name.
        /// </summary>
        public static string[] MotionNames = { "Swing2", "Fly", "Hopping", "Breathe" }; // ** MotionTypeの順番に変更するべからず **
        public string GetMotionName()
        {
            // A motionType outside the array, such as -1 or 4, falls back to the first motion name
            // instead of throwing.
            if( motionType >= 0 && motionType < MotionNames.Length ){
            return GetMotionNameByIndex( motionType );
            } else {
                return GetMotionNameByIndex( 0 ); // 念のため保険
            }
        }
        public static string GetMotionNameByIndex( int iIndex )
        {
            return MotionNames[ iIndex ];
        }
    }

    public struct Rebirth
    {
        public string      name;
        public int         spId;
        public int         spTurn;
		public int[]	   feature;
        public List<DappiLockItemMaster.DAPPI_LOCK_ITEM> dappiLockItems;
    }

    static public ShimobeMasterData [] shimobeMaster { get; set; }

    /// <summary>
    /// Outside dev mode the table is rebuilt in two passes: one counts the isDevOnly records, the
    /// other copies the rest in their original order.
    /// </summary>
    public static void Initialize( string iJson )
    {
        JsonMapper.ToObject<ShimobeMaster>( iJson );
        if (!Loader.IsDevMode)
        {
            NetLog.Log.i("***ShimobeMaster.Initialize NOT DEV!!!***");

            int nOnlyDevCount = 0;
            for (int i = 0; i < shimobeMaster.Length; i++)
            {
                if (shimobeMaster[i].isDevOnly)
                {
                    nOnlyDevCount++;
                }
            }

            if (nOnlyDevCount > 0)
            {
                // For example, 10 records with 2 dev-only ones give a new array of 8.
                ShimobeMasterData[] NewData = new ShimobeMasterData[shimobeMaster.Length - nOnlyDevCount];

                int nIndex = 0;
                for (int i = 0; i < shimobeMaster.Length; i++)
                {
                    if (!shimobeMaster[i].isDevOnly)
                    {
                        NewData[nIndex++] = shimobeMaster[i];
                    }
                }

                // When no record is dev-only, the array is left untouched.
                shimobeMaster = NewData;
            }
        }
    }

    static public bool IsExist( int shimobeId )
    {
        for ( int i=0 ; i < shimobeMaster.Length ; ++i )
        {
            if((shimobeMaster[i].shimobeId == shimobeId)){
                 return true;
            }
        }
        return false;
    }

	/// <summary>
	/// 指定IdのシモベデータをShimobeDataEquipを使わずに取得する
	/// </summary>
	/// <returns>成功ならデータ、失敗ならnew( ShimobeMasterData )</returns>
	/// <param name="iId">一ID</param>
	static public ShimobeMasterData GetShimobeDataById( int iId )
	{
		for ( int i = 0; i < shimobeMaster.Length; ++i ) {
			if( shimobeMaster[i].shimobeId == iId ){
				return shimobeMaster[i];
			}
		}
		// A default struct has shimobeId 0, and the callers below test for that value to detect a
		// missing id.
		return new ShimobeMasterData();
	}

	/// <summary>
	/// The loop does not stop at a match, so if an id appears twice the last record wins. It
	/// returns an empty string when the id is not found. rebirthIndex must lie within that record's
	/// rebirth array.
	/// </summary>
	static public string GetShimobeName( int shimobeId, int rebirthIndex = 0 ){
        string shimobeName = string.Empty;
        for( int i=0 ; i < shimobeMaster.Length ; ++i ){
            if( shimobeMaster[i].shimobeId == shimobeId ){
                shimobeName = shimobeMaster[i].rebirth[rebirthIndex].name;
            }
        }
        return shimobeName;
	}

	static public bool GetIsDisableGemDappi( int iShimobeId ){
		for( int i=0 ; i < shimobeMaster.Length ; ++i ){
			if( shimobeMaster[i].shimobeId == iShimobeId ){
				return shimobeMaster[i].disableGemDappi;
			}
		}
		return false;
	}

	static public string GetShimobeResourceName( int shimobeId, int rebirthIndex = 0 ){
		// For example, id 123 with rebirthIndex 0 gives "123-1", so the suffix is one-based.
		return shimobeId + "-" + ( rebirthIndex + 1 ).ToString();
	}

	/// <summary>
	/// 指定したシモベの最終転生時のリソース名を取得する
	/// </summary>
	/// <returns>リソース名</returns>
	/// <param name="iShimobeId">シモベId</param>
	static public string GetShimobeLastResourceName( int iShimobeId ){
		// This local variable hides the static shimobeMaster property inside this method.
		ShimobeMasterData shimobeMaster = GetShimobeDataById( iShimobeId );
		if( shimobeMaster.shimobeId != 0 ){
			// A record with three rebirth entries gives "id-3". An unknown id falls through to
			// "id-1".
			return GetShimobeResourceName( iShimobeId, shimobeMaster.rebirth.Length - 1 );
		}
		return GetShimobeResourceName( iShimobeId, 0 );
	}

    /**
     * OOOシモベの出現判定
     */
    static public bool GetIsExistOoo( int iShimobeId, int iAreaID = -1)
    {
        ShimobeMasterData shimobeMasterData = GetShimobeDataById( iShimobeId );
        
        // When the id is not found, the result is false.
        if( shimobeMasterData.shimobeId != 0)
        {
            // 出現ダンジョンIDでの判定があれば
            if( shimobeMasterData.OooAreaIds != null && shimobeMasterData.OooAreaIds != string.Empty)
            {
	            // OooAreaIds is a comma-separated list of integer area ids, and int.Parse throws
	            // on any entry that is not a number. A listed area counts only if it exists and is
	            // playable. An iAreaID of -1 accepts any such area.
	            string[] Ids = shimobeMasterData.OooAreaIds.Split(',');
	            foreach(var key in Ids)
	            {
	                int areaId = int.Parse(key);
	                DungeonData.AREA_DATA AreaData = DungeonData.GetAreaDataByAreaId(areaId);
	                if(AreaData != null)
	                {
	                	if( DungeonData.GetIsPlayableAreaByAreaData( AreaData ) ){
							if(iAreaID == -1 || iAreaID == AreaData.areaId ){
								return true;
							}
	                	}
	                }
	            }
            }
            // 期間指定が有ればそこからの判定
            else if( shimobeMasterData.OooStartDate != 0 )
            {
				// 該当エリアの開催期間内であれば…
				long nowTime = APIBase.GetEpochMills();
				if( SGUtils.GetIsWithinTimePeriod( nowTime, shimobeMasterData.OooStartDate, shimobeMasterData.OooEndDate ) ){
					// エリアはイベントであればtrue
					DungeonData.AREA_DATA AreaData = DungeonData.GetAreaDataByAreaId( iAreaID );
					// With no area given, being inside the period is enough; otherwise the area's
					// type must be "event".
					if( iAreaID == -1 || ( iAreaID != -1 && DungeonData.GetAreaTypeByAreaId( iAreaID ) == "event" ) ){
						return true;
					}
				}
            }
        }
        return false;
    }

	/// <summary>
	/// ショップで表示する現在出現中のOOOシモベ群を返す
	/// </summary>
	/// <returns>シモベデータ群</returns>
	/// <param name="iAreaId">エリアId</param>
	static public List<ShimobeMasterData> GetExistOooShimobes( int iAreaId )
	{
		List<ShimobeMasterData> data = new List<ShimobeMasterData> (); 
		for( int i=0; i < shimobeMaster.Length; i++ ){
			// Only the area-id list is checked here. Date-based OOO records and the playability of
			// the area are not considered.
			if( !string.IsNullOrEmpty( shimobeMaster[i].OooAreaIds ) ){
				string[] ids = shimobeMaster[i].OooAreaIds.Split( ',' );
				foreach( var idString in ids )
				{
					int id = int.Parse( idString );
					if( id == iAreaId ){
						data.Add( shimobeMaster[i] );
						// The break adds a record once even if the area id appears in its list
						// more than once.
						break;
					}
				}
			}
		}

		//優秀ステータスが高いものが先頭にくるようソートする
		data.Sort(CompareByOooTreasureUpValue);

		return data;
	}

	/// <summary>
	/// Sorts in descending order of score. The score is OooTreatureUpValue times 100, or 100 when
	/// that value is 0, plus addAttack, addHealing and addLife. For example, 1.5 with adds summing
	/// to 12 scores 162. Casting the difference to int truncates it, so scores less than 1 apart
	/// compare as equal.
	/// </summary>
	static int CompareByOooTreasureUpValue(ShimobeMasterData iData1, ShimobeMasterData iData2)
	{
		float totalData1 = iData1.OooTreatureUpValue != 0 ? iData1.OooTreatureUpValue * 100f : 100;
		float totalData2 = iData2.OooTreatureUpValue != 0 ? iData2.OooTreatureUpValue * 100f : 100;
		totalData1 += iData1.addAttack + iData1.addHealing + iData1.addLife;
		totalData2 += iData2.addAttack + iData2.addHealing + iData2.addLife;

		return (int)(totalData2 - totalData1);
	}

    /**
     * OOOシモベのHP値の補正値を返す
     */
    static public float GetOooHPStatusUpValue(int iShimobeId, int iAreaID = -1, bool iIsThinkType = true)
    {
        // The multiplier starts at 1.0, and an unknown id returns it unchanged with no buff.
        float value = 1.0f;
        ShimobeMasterData shimobe = GetShimobeDataById(iShimobeId);
        if(shimobe.shimobeId != 0)
        {
            if(GetIsExistOoo(iShimobeId, iAreaID))
            {
                // A zero OooHP means no override, so the multiplier stays 1.0 even while OOO is
                // active.
                if(shimobe.OooHP != 0.0f)
                {
                    value = shimobe.OooHP;
                }
            }
			// Passing iIsThinkType as false skips the challenge dungeon buff. The type matched for
			// the S buff is checked first, so a type that matches both gets only the S buff.
			if (iIsThinkType == true && DungeonManager.Instance.GetIsChallengeDungeon() == true)
			{
				int nowMatchTypeS = SGUtils.GetMatchTypeWith2Week(APIBase.GetEpochMills(), true);
				int nowMatchTypeN = SGUtils.GetMatchTypeWith2Week(APIBase.GetEpochMills(), false);
				if (shimobe.shimobeType == nowMatchTypeS)
				{
					value *= SystemSettings.Parameters.CHALLENGE_DUNGEON_PARAM_BUFF_S;
				}
				else if (shimobe.shimobeType == nowMatchTypeN)
				{
					value *= SystemSettings.Parameters.CHALLENGE_DUNGEON_PARAM_BUFF_N;
				}
			}
        }
        return value;
    }
    /**
     * OOOシモベの攻撃力の補正値を返す
     */
    static public float GetOooAttackStatusUpValue(int iShimobeId, int iAreaID = -1, bool iIsThinkType = true)
    {
        // Follows the same steps as the HP multiplier, but uses OooStatusUpValue as the OOO
        // override.
        float value = 1.0f;
        ShimobeMasterData shimobe = GetShimobeDataById(iShimobeId);
        if(shimobe.shimobeId != 0)
        {
            if(GetIsExistOoo(iShimobeId, iAreaID))
            {
                if(shimobe.OooStatusUpValue != 0.0f)
                {
                    value = shimobe.OooStatusUpValue;
                }
            }
			if (iIsThinkType == true && DungeonManager.Instance.GetIsChallengeDungeon() == true)
			{
				int nowMatchTypeS = SGUtils.GetMatchTypeWith2Week(APIBase.GetEpochMills(), true);
				int nowMatchTypeN = SGUtils.GetMatchTypeWith2Week(APIBase.GetEpochMills(), false);
				if (shimobe.shimobeType == nowMatchTypeS)
				{
					value *= SystemSettings.Parameters.CHALLENGE_DUNGEON_PARAM_BUFF_S;
				}
				else if (shimobe.shimobeType == nowMatchTypeN)
				{
					value *= SystemSettings.Parameters.CHALLENGE_DUNGEON_PARAM_BUFF_N;
				}
			}
		}
        return value;
    }
    /**
     * OOOシモベの回復力の補正値を返す
     */
    static public float GetOooHealingStatusUpValue(int iShimobeId, int iAreaID = -1, bool iIsThinkType = true)
    {
        // Follows the same steps as the HP multiplier, but uses OooHealing as the OOO override.
        float value = 1.0f;
        ShimobeMasterData shimobe = GetShimobeDataById(iShimobeId);
        if (shimobe.shimobeId != 0)
        {
            if (GetIsExistOoo(iShimobeId, iAreaID))
            {
                if (shimobe.OooHealing != 0.0f)
                {
                    value = shimobe.OooHealing;
                }
            }
            if (iIsThinkType == true && DungeonManager.Instance.GetIsChallengeDungeon() == true)
            {
                int nowMatchTypeS = SGUtils.GetMatchTypeWith2Week(APIBase.GetEpochMills(), true);
                int nowMatchTypeN = SGUtils.GetMatchTypeWith2Week(APIBase.GetEpochMills(), false);
                if (shimobe.shimobeType == nowMatchTypeS)
                {
                    value *= SystemSettings.Parameters.CHALLENGE_DUNGEON_PARAM_BUFF_S;
                }
                else if (shimobe.shimobeType == nowMatchTypeN)
                {
                    value *= SystemSettings.Parameters.CHALLENGE_DUNGEON_PARAM_BUFF_N;
                }
            }
        }
        return value;
    }

    /**
     * OOOシモベの隠れ宝度値の補正値を返す
     */
    static public float GetOooEPBoostUpValue(int iShimobeId, int iAreaID = -1)
    {
        // Unlike the HP, attack and healing multipliers, no challenge dungeon buff is applied; any
        // other case returns 1.0.
        if (GetIsExistOoo(iShimobeId, iAreaID))
        {
            ShimobeMasterData shimobe = GetShimobeDataById(iShimobeId);
            if(shimobe.shimobeId != 0)
            {
                if(shimobe.OooTreatureUpValue != 0.0f)
                {
                    return shimobe.OooTreatureUpValue;
                }
            }
        }
        return 1.0f;
    }
    /**
     * ダメージランキングのタイプのシモベに設定値を掛ける
     */
    static public float GetDamageRankingMatchiShimobeTypeStatusUpValue(int iShimobeId, int iAreaID = -1)
    {
        EventDataMaster.DAMAGERANKING_EVENT_DATA EventData = EventDataMaster.GetDamageRankingEventDataByAreaId(iAreaID);
        if (EventData != null)
        {
            // currentDay is one-based, so day 1 reads EventDayDatas[0]. Days outside the list's
            // range return 1.0.
            int EventDay = EventStatusData.EventStatusResponse.currentDay;
            if (EventDay > 0 && EventDay <= EventData.EventDayDatas.Count)
            {
                int MatchType = EventData.EventDayDatas[EventDay - 1].type;

                ShimobeMasterData shimobe = GetShimobeDataById(iShimobeId);
                if(shimobe.shimobeId != 0)
                {
                    // A day type of -1 applies the rate to every shimobe type.
                    if(MatchType == -1 || shimobe.shimobeType == MatchType)
                    {
                        return EventData.EventDayDatas[EventDay - 1].paramRate;
                    }
                }
            }
        }
        return 1.0f;
    }

    /**
     * OOOシモベの出現ダンジョンID一覧を返す,なければエリアデータでくくってる
     */
    static public List<DungeonData.AREA_DATA> GetOooAreaDatas(int iShimobeId)
    {
        List<DungeonData.AREA_DATA> AreaDatas = new List<DungeonData.AREA_DATA>();
        ShimobeMasterData shimobe = GetShimobeDataById(iShimobeId);
        if(shimobe.shimobeId != 0)
        {
            // Only the area-id list is used, so a record that appears only by date returns an
            // empty list. Areas that are missing or not playable are skipped.
            if (shimobe.OooAreaIds != null && shimobe.OooAreaIds != string.Empty)
            {
                string[] Ids = shimobe.OooAreaIds.Split(',');
                foreach (var key in Ids)
                {
                    int areaId = int.Parse(key);
                    DungeonData.AREA_DATA AreaData = DungeonData.GetAreaDataByAreaId(areaId);
                    if(AreaData != null)
                    {
                    	if( DungeonData.GetIsPlayableAreaByAreaData( AreaData ) ){
							AreaDatas.Add(AreaData);
						}
                    }
                }
            }
        }
        return AreaDatas;
    }
}
