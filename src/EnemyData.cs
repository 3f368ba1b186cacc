/*
 * Keeps the enemy master table, the chest enemy ids and the hermit ids as static arrays, and
 * provides lookups and per-wave stat math over them. Each ENEMY_DATA carries one ENEMY_WAVE_DATA
 * per wave, and most helpers take a wave index into that array. Initialize must run before any
 * lookup, because it fills EnemyDatas and copies each wave's barrier into orgBarrier.
 */
using UnityEngine;
using System;


public class EnemyData
{

	static public int[] ChestEnemyIds{ get; set; }
	static public int[] HermitIds{ get; set; }

	// 敵の情報
	public class ENEMY_DATA
	{
		public int enemyId;
		public int exp;
		public int coin;
		public bool isBoss; // 雑魚かボスか
		public bool isExistWeakPoint;
		public ENEMY_CHEST[] chests;
		public float selfdropRatio;
		public int motionType;
		public float motionSpeed;
		public int enemyType;
		public ENEMY_WAVE_DATA[] enemyWaveData;
		public string GetResourceName(int iWaveIndex = 0)
		{
			// An index past the last wave yields an empty string rather than an exception.
			if (enemyWaveData.Length > iWaveIndex){
				return enemyWaveData[iWaveIndex].resourceName;
			}
			else {
				return string.Empty;
			}
		}

		public int GetShimobeId(int iWaveIndex = 0)
		{
			if (enemyWaveData.Length > iWaveIndex){
				// Takes the digits before the first '-' of resourceName, so "12-3" gives 12. The
				// name must contain '-' with a number before it, or Substring or int.Parse throws.
				return int.Parse(enemyWaveData[iWaveIndex].resourceName.Substring(0, enemyWaveData[iWaveIndex].resourceName.IndexOf('-')));
			}
			else {
				return 0;
			}
		}
	}

	public class ENEMY_WAVE_DATA
	{
		public string resourceName;
		public string description;
		public ENEMY_ATTACK_PATTERN[][] attackptn;
		public RESISTANCE_DATA[] resistance;
		public int attack;
		public int healing;
		public int hp;
		public BARRIER_DATA barrier;
		public float angryBoostRate;
		public int angryBoostManLimit;
		public int angryBoostHPLimit;
		public bool angryTurn0;
		public bool overwriteInvalidSicks;
		public bool[] invalidSicks;
		public string msg;
		public int balloon;
		/// <summary>
		/// A separate copy of barrier taken at load time, so it keeps the loaded values when
		/// barrier is changed later; it is null when the wave has no barrier.
		/// </summary>
		public BARRIER_DATA orgBarrier;
	}

	public class ENEMY_ATTACK_PATTERN
	{
		public ATTACK_DATA[] attackData;
		public int weight;
		public int[] turn;
	}

	public class ATTACK_DATA
	{
		public string attackId;
		public int burst;
		public int count;
		public string opt;
	}

	public class RESISTANCE_DATA
	{
		public string type;
		public float resist;
	}

	public class ENEMY_CHEST
	{
		public int ctype;
		public int type;
		public int id;
		public int value;
		public float ratio;
		public ShimobeData.AddShimobeResult addShimobeResult;

	}
	
	public class BARRIER_DATA
	{
		public int type;
		public string attackType;
		public int level;
	}

	static public ENEMY_DATA[] EnemyDatas { get; set; }

	// ファイルから情報を取得して、セットしてあるリストを初期化する
	static public void Initialize(string iJson)
	{
		NetLog.Log.d(new object[]{"EnemyData.Initialize"});
		JsonMapper.ToObject<EnemyData>(iJson);
		for (int i = 0; i < EnemyDatas.Length; ++i) {
			for (int j = 0; j < EnemyDatas[i].enemyWaveData.Length; ++j) {
				EnemyDatas[i].enemyWaveData[j].orgBarrier = GetCopiedBarrierData(EnemyDatas[i].enemyWaveData[j].barrier);
			}
		}
	}

	// 敵IDから情報を返す
	static public ENEMY_DATA GetEnmyDataByEnemyId(int iEnemyId)
	{
		// Linear search that returns the first entry with the id, or null when none has it.
		for (int i = 0; i < EnemyDatas.Length; ++i) {
			if (EnemyDatas[i].enemyId == iEnemyId) {
				return EnemyDatas[i];
			}
		}
		return null;
	}

	static public int GetAttackByStrong(ENEMY_DATA iData, int iWaveIndex, float iStrong)
	{
		// Scales the value and then truncates toward zero: attack 150 at strength 1.25 gives 187.
		// The other ByStrong helpers round the same way.
		return (int)(iData.enemyWaveData[iWaveIndex].attack * iStrong);
	}

	static public int GetHealingByStrong(ENEMY_DATA iData, int iWaveIndex, float iStrong)
	{
		return (int)(iData.enemyWaveData[iWaveIndex].healing * iStrong);
	}

	static public int GetHpByStrong(ENEMY_DATA iData, int iWaveIndex, float iStrong)
	{
		return (int)(iData.enemyWaveData[iWaveIndex].hp * iStrong);
	}

	static public int GetExpByStrong(ENEMY_DATA iData, float iStrong)
	{
		return (int)(iData.exp * iStrong);
	}

	static public int GetCoinByStrong(ENEMY_DATA iData, float iStrong)
	{
		return (int)(iData.coin * iStrong);
	}

	// 耐性を考慮したダメージを返す
	static public int GetDamageByResistance(RESISTANCE_DATA[] iResistance, string iAttackType, int iDamage)
	{
		int damage = iDamage;
		// Each entry whose type matches scales the damage in turn, truncating each time, and a
		// result of 0 is raised to 1. Damage 10 with resist 0.05 gives 1, and two 0.5 entries turn
		// 100 into 25.
		for (int i = 0; i < iResistance.Length; ++i) {
			if (iResistance[i].type == iAttackType) {
				damage = (int)(damage * iResistance[i].resist);
				if (damage == 0) {
					damage = 1;
				}
			}
		}
		return damage;
	}

	static public int GetChestEnemyIdByChestType(int iChestType)
	{
		// The chest type is used directly as the array index.
		return ChestEnemyIds[iChestType];
	}

	static public bool GetIsHermit(int iId)
	{
		for (int i = 0; i < HermitIds.Length; ++i) {
			if (HermitIds[i] == iId) {
				return true;
			}
		}
		return false;
	}

	static public BARRIER_DATA GetCopiedBarrierData(BARRIER_DATA iOrg)
	{
		if (iOrg != null) {
			BARRIER_DATA tBarrier = new BARRIER_DATA();
			tBarrier.type = iOrg.type;
			tBarrier.attackType = iOrg.attackType;
			tBarrier.level = iOrg.level;
			return tBarrier;
		}
		return null;
	}

	static public RESISTANCE_DATA GetCopiedResistanceData(RESISTANCE_DATA iOrg)
	{
		// Unlike the barrier copy, this method has no null check, so iOrg must not be null.
		RESISTANCE_DATA tResistance = new RESISTANCE_DATA();
		tResistance.type = iOrg.type;
		tResistance.resist = iOrg.resist;
		return tResistance;
	}

	// 説明文が"#"で始まる場合は、続く敵IDの説明文を返す
	static public string GetEnemyDescriptionById(int iEnemyId, int iWaveIndex)
	{
		ENEMY_DATA tData = GetEnmyDataByEnemyId(iEnemyId);
		// A missing enemy, a wave index out of range or an empty description all give an empty
		// string.
		if (tData != null && tData.enemyWaveData.Length > iWaveIndex && tData.enemyWaveData[iWaveIndex].description != string.Empty) {
			if (tData.enemyWaveData[iWaveIndex].description.Substring(0, 1) == "#") {
				// The text after '#' is parsed as another enemy id and resolved with the same wave
				// index, so "#305" yields enemy 305's text. A reference to its own id gives an
				// empty string.
				int refId = int.Parse(tData.enemyWaveData[iWaveIndex].description.Substring(1));
				if (iEnemyId != refId) {
					return GetEnemyDescriptionById(refId, iWaveIndex);
				}
				return string.Empty;
			}
			return tData.enemyWaveData[iWaveIndex].description;
		}
		return string.Empty;
	}
}
