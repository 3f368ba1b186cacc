/*
 * Builds and holds the enemy lineup for each wave of a dungeon run. InitializeWave reads the
 * dungeon's wave definitions and rolls which enemies appear in each wave. It then scatters extra
 * chest, key, special and dappiKan enemies onto randomly chosen waves. Each generated enemy passes
 * through GetWaveEnemyData, which combines a dungeon entry with master enemy data into a
 * per-battle WAVE_ENEMY_DATA with scaled per-stage stats. WaveDataList is the shared state:
 * InitializeWave must run before the Add and Get methods, which index into it, and FinalizeManager
 * sets it back to null.
 */
using System;
using System.Collections.Generic;
using NetLog;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SocialPlatforms;

public class Wave
{
	public const int TYPE_ENEMY = 0;	// 敵

	/// <summary>
	/// One wave's contents. InitializeWave creates one per wave in dungeon order, so a wave's
	/// position in WaveDataList matches the WaveIndex stored in each of its entries.
	/// </summary>
	public class WaveData
	{
		public bool IsBoss = false;
		/// <summary>
		/// Set only on the first wave whose dungeon data is marked boss; later boss waves keep
		/// false.
		/// </summary>
		public bool IsWarning = false;
		public bool IsTodome = false;
		/// <summary>
		/// Entries appear in the order they were appended: the wave's base enemies first, then any
		/// extras added later by the Add methods.
		/// </summary>
		public List<OneWaveData> OneWaveDatas = new List<OneWaveData>();

		public WaveData()
		{

		}
	}
	public class OneWaveData
	{
		public int WaveIndex { get; set; }		// 画面上のどのウェーブ位置か
		public int Type { get; set; }			// TYPE_ENEMYとか
		public WAVE_ENEMY_DATA MyEnemyData { get; set; }

		public OneWaveData()
		{
		}

		/// <summary>
		/// Type is checked first, so MyEnemyData is dereferenced only for enemy entries; an enemy
		/// entry with a null MyEnemyData would throw here.
		/// </summary>
		public bool GetIsBoss()
		{
			// ボスの敵か
			if(Type == TYPE_ENEMY && MyEnemyData.isBoss == true)
			{
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Per-battle copy of one enemy, built by GetWaveEnemyData. weveEnemyWaveData holds one entry
	/// per stage of the master enemy, and the getters below take that stage index.
	/// </summary>
	public class WAVE_ENEMY_DATA
	{
		public class SELFDROP_SHIMOBEDTATA
		{
			public int shimobeId;
			public int rarity;
		}

		public int enemyId;
		public float strong_hp;
		public float strong_attack;
		public float strong_healing;
		public int exp;
		public int coin;
		public bool isBoss;
		public bool isExistWeakPoint;
		public float selfdropRatio;
		public SELFDROP_SHIMOBEDTATA selfDropShimobeData;
		public EnemyData.ENEMY_CHEST[] chests;
		public int motionType;
		public float motionSpeed;
		public bool isAngry;
		public int enemyType;
		public WAVE_ENEMY_WAVE_DATA[] weveEnemyWaveData;
		public bool isEnableHardModeStrongRate;
		/// <summary>
		/// GetWaveEnemyData starts hp at stage 0's maxHp, sets turn, posX, posY and
		/// weakPointPosIndex to -1, and sets waveIndex to 0.
		/// </summary>
		public int hp;
		public int turn;
		public int posX;
		public int posY;
		public List<Health.Sick> Sicks;
		public int weakPointPosIndex;
		public int waveIndex;

		public WAVE_ENEMY_DATA()
		{
		}

		// HPリストのインデックスを指定してシールド値を取得(シールド情報が入っていない場合は-1)
		public int GetBarrierType(int iWaveIndex)
		{
			// The condition reduces to barrier being null or its type being -1. Both cases mean no
			// barrier, so all three getters return their sentinels (-1, empty string, 0) together,
			// even when level or attackType still hold values.
			if(this.weveEnemyWaveData[iWaveIndex].barrier == null ||
				(this.weveEnemyWaveData[iWaveIndex].barrier != null && this.weveEnemyWaveData[iWaveIndex].barrier.type == -1))
			{
				return -1;
			}
			return this.weveEnemyWaveData[iWaveIndex].barrier.type;
		}

		// HPリストのインデックスを指定してシールド値を取得(シールド情報が入っていない場合は空文字列)
		public string GetBarrierAttackType(int iWaveIndex)
		{
			if(this.weveEnemyWaveData[iWaveIndex].barrier == null ||
				(this.weveEnemyWaveData[iWaveIndex].barrier != null && this.weveEnemyWaveData[iWaveIndex].barrier.type == -1))
			{
				return string.Empty;
			}
			return this.weveEnemyWaveData[iWaveIndex].barrier.attackType;
		}

		// HPリストのインデックスを指定してシールドレベルを取得(シールド情報が入っていない場合は0)
		public int GetBarrierLevel(int iWaveIndex)
		{
			if(this.weveEnemyWaveData[iWaveIndex].barrier == null ||
				(this.weveEnemyWaveData[iWaveIndex].barrier != null && this.weveEnemyWaveData[iWaveIndex].barrier.type == -1))
			{
				return 0;
			}
			return this.weveEnemyWaveData[iWaveIndex].barrier.level;
		}

		// HPリストのインデックスを指定して元からのシールド値を取得(シールド情報が入っていない場合は-1)
		public int GetOrgBarrierType(int iWaveIndex)
		{
			// Same rule as the barrier getters, but reading orgBarrier, which is stored apart from
			// barrier, so the two can differ.
			if(this.weveEnemyWaveData[iWaveIndex].orgBarrier == null ||
				(this.weveEnemyWaveData[iWaveIndex].orgBarrier != null && this.weveEnemyWaveData[iWaveIndex].orgBarrier.type == -1))
			{
				return -1;
			}
			return this.weveEnemyWaveData[iWaveIndex].orgBarrier.type;
		}

		// HPリストのインデックスを指定して元からのシールド値を取得(シールド情報が入っていない場合は空文字列)
		public string GetOrgBarrierAttackType(int iWaveIndex)
		{
			if(this.weveEnemyWaveData[iWaveIndex].orgBarrier == null ||
				(this.weveEnemyWaveData[iWaveIndex].orgBarrier != null && this.weveEnemyWaveData[iWaveIndex].orgBarrier.type == -1))
			{
				return string.Empty;
			}
			return this.weveEnemyWaveData[iWaveIndex].orgBarrier.attackType;
		}

		// HPリストのインデックスを指定して元からのシールドレベルを取得(シールド情報が入っていない場合は0)
		public int GetOrgBarrierLevel(int iWaveIndex)
		{
			if(this.weveEnemyWaveData[iWaveIndex].orgBarrier == null ||
				(this.weveEnemyWaveData[iWaveIndex].orgBarrier != null && this.weveEnemyWaveData[iWaveIndex].orgBarrier.type == -1))
			{
				return 0;
			}
			return this.weveEnemyWaveData[iWaveIndex].orgBarrier.level;
		}

		// 現在の行動順を指定して、攻撃のパターンを取得
		public EnemyData.ENEMY_ATTACK_PATTERN GetAttackPtnByAttackCycle(int iWaveIndex, int iAttackCycle)
		{
			// Patterns come from the master enemy data found by enemyId, not from
			// weveEnemyWaveData, so iWaveIndex must be a valid stage index in the master data.
			EnemyData.ENEMY_DATA _enemyData = EnemyData.GetEnmyDataByEnemyId(this.enemyId);

			int _attackPtnCount = _enemyData.enemyWaveData[iWaveIndex].attackptn.Length;

			// The cycle wraps around: with 3 pattern rows, attack cycle 7 uses row 1. A stage with
			// no rows makes this modulo divide by zero and throw.
			int _myAttackCycle = iAttackCycle % _attackPtnCount;

			int _weight = 0;
			int _patternCount = _enemyData.enemyWaveData[iWaveIndex].attackptn[_myAttackCycle].Length;
			for (int _k = 0; _k < _patternCount; _k++)
			{
				_weight += _enemyData.enemyWaveData[iWaveIndex].attackptn[_myAttackCycle][_k].weight;
			}

			// Weighted pick: weights 2, 5 and 3 total 10. A draw of 4 is not below the running sum
			// 2 but is below 7, so index 1 is chosen.
			int rand = RandomManager.Range(0, _weight);

			_weight = 0;
			// Stays 0 if the draw never falls under a running sum, for example when every weight
			// is 0.
			int _myPattern = 0;
			for (int _k = 0; _k < _patternCount; _k++)
			{
				_weight += _enemyData.enemyWaveData[iWaveIndex].attackptn[_myAttackCycle][_k].weight;
				if (rand < _weight)
				{
					_myPattern = _k;
					break;
				}
			}

			// 攻撃パターンを取得
			return _enemyData.enemyWaveData[iWaveIndex].attackptn[_myAttackCycle][_myPattern];
		}

		// 敵タイプを返す
		public int GetEnemyType()
		{
			// Uses the entry's own enemyType unless it is -1. Otherwise it falls back to the type
			// of the master enemy's first shimobe. It returns -1 when that shimobe id is 0 or the
			// shimobe lookup yields id 0.
			int _enemyType = -1;
			if(enemyType != -1)
			{
				_enemyType = enemyType;
			}

			if(_enemyType == -1)
			{
				EnemyData.ENEMY_DATA _enemyData = EnemyData.GetEnmyDataByEnemyId(enemyId);
				int _shimobeId = _enemyData.GetShimobeId(0);
				if(_shimobeId != 0)
				{
					ShimobeMaster.ShimobeMasterData _shimobeData = ShimobeMaster.GetShimobeDataById(_shimobeId);
					if(_shimobeData.shimobeId != 0)
					{
						_enemyType = _shimobeData.shimobeType;
					}
				}
			}
			return _enemyType;
		}
	}

	public class WAVE_ENEMY_WAVE_DATA
	{
		public string resourceName;	// 機種依存文字を踏んだ場合用に修正後のリソース名。
		public EnemyData.RESISTANCE_DATA[] resistance;	// 耐性
		public int attack;	// 攻撃力
		public int healing;	// 回復力
		public int maxHp;
		public EnemyData.BARRIER_DATA barrier;
		public float angryBoostRate;
		public int angryBoostManLimit;
		public int angryBoostHPLimit;
		public bool angryTurn0;
		public bool[] invalidShields;
		public EnemyData.BARRIER_DATA orgBarrier;

		public WAVE_ENEMY_WAVE_DATA()
		{
		}
		/// <summary>
		/// Copies one master stage. Resistance entries and both barriers go through the EnemyData
		/// copy helpers, and invalidSicks is copied into a new array. invalidShields stays null
		/// when the source has none. iOrg.resistance must be non-null because its Length is read.
		/// </summary>
		public WAVE_ENEMY_WAVE_DATA(EnemyData.ENEMY_WAVE_DATA iOrg)
		{
			this.resourceName		= iOrg.resourceName;

			this.resistance			= new EnemyData.RESISTANCE_DATA[iOrg.resistance.Length];
			for(int i = 0; i < iOrg.resistance.Length; i++)
			{
				this.resistance[i]		= EnemyData.GetCopiedResistanceData(iOrg.resistance[i]);
			}
			this.attack				= iOrg.attack;
			this.healing			= iOrg.healing;
			this.maxHp				= iOrg.hp;
			this.barrier			= EnemyData.GetCopiedBarrierData(iOrg.barrier);
			this.orgBarrier			= EnemyData.GetCopiedBarrierData(iOrg.orgBarrier);
			this.angryBoostRate		= iOrg.angryBoostRate;
			this.angryBoostManLimit	= iOrg.angryBoostManLimit;
			this.angryBoostHPLimit	= iOrg.angryBoostHPLimit;
			this.angryTurn0			= iOrg.angryTurn0;

			if(iOrg.invalidSicks != null) {
				this.invalidShields = new bool[iOrg.invalidSicks.Length];
				iOrg.invalidSicks.CopyTo(this.invalidShields, 0);
			}
		}
	}

	public class WAVE_BOMB_DATA
	{
		public int Index = 0;					// 波の位置(Wave.csの0～のどれ)
		public int bombId = 0;					// 爆弾情報
		public int leftTime = 0;				// 残り時間
		public int effectiveNum = 0;			// 解除の最低人数
	};

	/// <summary>
	/// Null until InitializeWave runs and again after FinalizeManager; index i holds wave i.
	/// </summary>
	public List<WaveData> WaveDataList { get; private set; }

	public DungeonData.DUNGEON_DATA WaveDungeonData { get; private set; }

	//! ウェーブ初期化
	public void InitializeWave(int iDungeonId, List<WaveData> iWaveDataList)
	{
		// Extras are added only after every wave exists, because each Add method picks its target
		// wave from WaveDataList.Count.
		NetLog.Log.i("Wave.InitializeWave...", iWaveDataList);

		// WaveDungeonData is assigned before the early return, so it is current even when a
		// ready-made list is passed in.
		WaveDungeonData = DungeonData.GetDungeonDataByDungeonId(iDungeonId);
		int _waveCount = DungeonData.GetWaveCountByDungeonData(WaveDungeonData);
		bool _isFirstIsWarning = false;

		// リプレイなど、ウェーブリストが指定されていて、用意する必要がない場合はここで終了
		if (iWaveDataList != null)
		{
			// A supplied list is used as-is: no random draws happen and no chest, key, dappiKan or
			// special enemies are added to it.
			WaveDataList = iWaveDataList;
			return;
		}
		WaveDataList = new List<WaveData>();

		for(int _i = 0;_i < _waveCount;_i++)
		{
			WaveData _data = new WaveData();
			WaveDataList.Add(_data);

			DungeonData.WAVE_DATA _waveData = DungeonData.GetWaveDataByWaveIndex(WaveDungeonData, _i);

			_data.IsBoss = _waveData.isBoss;
			if(_waveData.isBoss == true && _isFirstIsWarning == false)
			{
				_data.IsWarning = true;
				_isFirstIsWarning = true;
			}
			DungeonData.ENEMY_DATA[] _enemies = _waveData.enemies;

			int _createdCount = 0;
			// Group 0 entries are fixed members; each contributes up to count enemies.
			for(int _j = 0;_j < _enemies.Length;_j++)
			{
				if(_enemies[_j].groupId == 0)
				{
					for(int _k = 0;_k < _enemies[_j].count;_k++)
					{
						// _createdCount spans all group-0 entries of the wave, so only the wave's
						// very first enemy is unconditional. Every later slot is dropped when the
						// random value is at or above ratio. Example: a first entry with count 3
						// and ratio 0.5 gives one sure enemy plus two that each survive only on a
						// draw below 0.5.
						if(_createdCount > 0 && RandomManager.Value >= _enemies[_j].ratio) {
							continue;
						}

						OneWaveData _oneWaveData = new OneWaveData();
						_oneWaveData.Type = TYPE_ENEMY;
						_oneWaveData.WaveIndex	= _i;
						_oneWaveData.MyEnemyData	= GetWaveEnemyData(_enemies[_j], true);

						_data.OneWaveDatas.Add(_oneWaveData);
						_createdCount++;
					}
				}
			}

			// Groups above 0 are visited in ascending id order, and each adds exactly one enemy
			// chosen by ratio weight. The loop ends when GetNextGroupId finds no larger id.
			int _prevGroupId = 0;
			while(true) {
				int _nextGroupId = GetNextGroupId(_prevGroupId, _enemies);

				if(_prevGroupId == _nextGroupId) {
					break;
				}

				_prevGroupId = _nextGroupId;
				float _weightTotal = 0;

				for(int _j = 0;_j < _enemies.Length;_j++) {
					if(_enemies[_j].groupId == _prevGroupId) {
						_weightTotal += _enemies[_j].ratio;
					}
				}
				// Roulette pick: group ratios 1 and 3 total 4. A value of 2.5 passes the running
				// sum 1 and stops at 4, picking the second entry. With all ratios 0 the value is
				// 0, and 0 <= 0 picks the first entry.
				float _randomValue = RandomManager.Value * _weightTotal;

				_weightTotal = 0;

				for(int _j = 0;_j < _enemies.Length;_j++) {
					if(_enemies[_j].groupId == _prevGroupId) {
						_weightTotal += _enemies[_j].ratio;

						if(_randomValue <= _weightTotal) {
							OneWaveData _oneWaveData = new OneWaveData();
							_oneWaveData.Type = TYPE_ENEMY;
							_oneWaveData.WaveIndex	= _i;
							_oneWaveData.MyEnemyData = GetWaveEnemyData(_enemies[_j], true);
							_data.OneWaveDatas.Add(_oneWaveData);
							break;
						}
					}
				}
			}
		}

		// おまけエネミーの出現率はハードモードの場合ノーマルにくらべてボーナスレートを増やした状態の確率になる
		NetLog.Log.d("Normal/Hard選択に基づく宝箱の出現率ボーナス値:", SystemSettings.GetChestBonusRatioByDificulty());

		// チュートリアル中は宝箱を出現させない
		if(Scenario.Instance.GetIsClearedFirstTutorial() == true) {
			// The area type decides which shared chest list applies. A dungeon in that type's
			// ignore list gets none, and so does any other area type.
			string areaType = DungeonData.GetAreaTypeByAreaId(WaveDungeonData.areaId);
			List<EnemyData.ENEMY_CHEST> chestList = null;
			switch(areaType) {
			case "normal":
				if(!DungeonData.IsExistDungeonID(DungeonData.NormalDungeonChestsIgnoreDungeons, WaveDungeonData.dungeonId)) {
					chestList = DungeonData.NormalDungeonChests;
				}
				break;
			case "event":
				if(!DungeonData.IsExistDungeonID(DungeonData.EventDungeonChestsIgnoreDungeons, WaveDungeonData.dungeonId)) {
					chestList = DungeonData.EventDungeonChests;
				}
				break;
			case "special":
				if(!DungeonData.IsExistDungeonID(DungeonData.SpecialDungeonChestsIgnoreDungeons, WaveDungeonData.dungeonId)) {
					chestList = DungeonData.SpecialDungeonChests;
				}
				break;
			case "challenge":
				if(!DungeonData.IsExistDungeonID(DungeonData.ChallengeDungeonChestsIgnoreDungeons, WaveDungeonData.dungeonId)) {
					chestList = DungeonData.ChallengeDungeonChests;
				}
				break;
			default:
				break;
			}
			if(chestList != null && 0 < chestList.Count) {
				// Each chest entry rolls independently, so one run can get several chests from
				// this list.
				for(int i = 0; i < chestList.Count; ++i) {
					EnemyData.ENEMY_CHEST enemyChest = chestList[i];
					// 「表示ボーナス値」と「Normal/Hard選択に基づく宝箱の出現率ボーナス値」を乗算して宝箱の出現率を決定
					if(RandomManager.Value < enemyChest.ratio * SystemSettings.GetChestBonusRatioByDificulty()) {
						AddChestEnemy(enemyChest);
					}
				}
			}
		}

		DungeonData.AREA_DATA _areaData;
		_areaData = DungeonData.GetAreaDataByAreaId(WaveDungeonData.areaId);

		// だっぴ関連
		if(Scenario.Instance.GetIsClearedFirstTutorial() == true && _areaData.dappiKanRatios != null)
		{
			// dappiKanRatios are read as percentages (25 becomes 0.25). Index i is paired with
			// GameSettings.DAPPIKAN_ENEMYIDS[i], so the id array must be at least as long and in
			// the same order.
			for(int i = 0; i < _areaData.dappiKanRatios.Length; i++)
			{
				if(RandomManager.Value < _areaData.dappiKanRatios[i] * 0.01f)
				{
					AddEnemy(GameSettings.DAPPIKAN_ENEMYIDS[i], 1f, 1f, 1f);
				}
			}
		}

		// 鍵
		if(Scenario.Instance.GetIsClearedFirstTutorial() == true)
		{
			string areaType = DungeonData.GetAreaTypeByAreaId(WaveDungeonData.areaId);
			// Only normal areas can get the key enemy, which is rolled once per run with the same
			// difficulty bonus as chests.
			if(areaType == "normal"
			   && RandomManager.Value < DungeonData.NormalDungeonKeyEnemyRatio * SystemSettings.GetChestBonusRatioByDificulty()) {
				
				AddKeyEnemy(WaveDungeonData.areaId);
			}
		}

		// 宝箱
		float chestRatio = 1;
		// These area and dungeon chest rolls are not gated by the tutorial check. chestRatio is 1
		// here, so the chance is the chest's ratio times the difficulty bonus; for example, ratio
		// 0.2 with bonus 1.5 gives 0.3.
		if(_areaData.chests != null) {
			for (int i = 0; i < _areaData.chests.Length; i++) {
				EnemyData.ENEMY_CHEST _chestData = _areaData.chests[i];
				// 「表示ボーナス値」と「Normal/Hard選択に基づく宝箱の出現率ボーナス値」を乗算して宝箱の出現率を決定
				if(RandomManager.Value < _chestData.ratio * SystemSettings.GetChestBonusRatioByDificulty() * chestRatio) {
					AddChestEnemy(_chestData);
				}
			}
		}

		if(WaveDungeonData.chests != null) {
			for (int i = 0; i < WaveDungeonData.chests.Length; i++) {
				EnemyData.ENEMY_CHEST _chestData = WaveDungeonData.chests[i];
				// 「表示ボーナス値」と「Normal/Hard選択に基づく宝箱の出現率ボーナス値」を乗算して宝箱の出現率を決定
				if(RandomManager.Value < _chestData.ratio * SystemSettings.GetChestBonusRatioByDificulty() * chestRatio) {
					AddChestEnemy(_chestData);
				}
			}
		}

		// チュートリアル中は特殊エネミーを出現させない
		if(Scenario.Instance.GetIsClearedFirstTutorial() == true) {
			string areaType = DungeonData.GetAreaTypeByAreaId(WaveDungeonData.areaId);
			List<DungeonData.SPECIAL_ENEMY_DATA> specialEnemyList = null;
			switch(areaType) {
			case "normal":
				if(!DungeonData.IsExistDungeonID(DungeonData.NormalDungeonSpecialEnemysIgnoreDungeons, WaveDungeonData.dungeonId)) {
					specialEnemyList = DungeonData.NormalDungeonSpecialEnemys;
				}
				break;
			case "event":
				if(!DungeonData.IsExistDungeonID(DungeonData.EventDungeonSpecialEnemysIgnoreDungeons, WaveDungeonData.dungeonId)) {
					specialEnemyList = DungeonData.EventDungeonSpecialEnemys;
				}
				break;
			case "special":
				if(!DungeonData.IsExistDungeonID(DungeonData.SpecialDungeonSpecialEnemysIgnoreDungeons, WaveDungeonData.dungeonId)) {
					specialEnemyList = DungeonData.SpecialDungeonSpecialEnemys;
				}
				break;
			case "challenge":
				if(!DungeonData.IsExistDungeonID(DungeonData.ChallengeDungeonSpecialEnemysIgnoreDungeons, WaveDungeonData.dungeonId)) {
					specialEnemyList = DungeonData.ChallengeDungeonSpecialEnemys;
				}
				break;
			default:
				break;
			}
			if(specialEnemyList != null && 0 < specialEnemyList.Count) {
				for(int i = 0; i < specialEnemyList.Count; ++i) {
					DungeonData.SPECIAL_ENEMY_DATA specialEnemy = specialEnemyList[i];
					// A min_areaid of 0 or less allows every area. A positive value requires an
					// areaId at least that high: min 5 admits area 5 but not area 4.
					if(specialEnemy.min_areaid <= 0 ||
					   0 < specialEnemy.min_areaid && WaveDungeonData.areaId >= specialEnemy.min_areaid) {
						// 「表示ボーナス値」と「Normal/Hard選択に基づく宝箱の出現率ボーナス値」を乗算して特殊エネミーの出現率を決定
						if(RandomManager.Value < specialEnemy.ratio * SystemSettings.GetChestBonusRatioByDificulty()) {
							AddEnemy(specialEnemy.id, specialEnemy.strong_hp, specialEnemy.strong_attack, specialEnemy.strong_healing);
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Returns the smallest groupId above iFindedGroupId, or iFindedGroupId itself when none is
	/// larger, which is the caller's stop signal. With groups {0, 2, 5}: 0 gives 2, 2 gives 5, and
	/// 5 gives 5.
	/// </summary>
	int GetNextGroupId(int iFindedGroupId, DungeonData.ENEMY_DATA[] iEnemies)
	{
		int _minGroupId = int.MaxValue;
		for(int i = 0; i < iEnemies.Length; i++) {
			if(iEnemies[i].groupId > iFindedGroupId && iEnemies[i].groupId < _minGroupId) {
				_minGroupId = iEnemies[i].groupId;
			}
		}

		if(_minGroupId != int.MaxValue) {
			return _minGroupId;
		}

		return iFindedGroupId;
	}

	/// <summary>
	/// Appends caller-built data to the wave WaveManager reports as current, whereas the private
	/// Add methods pick a random wave and build the data themselves. CurrentWaveIndex must lie
	/// inside WaveDataList.
	/// </summary>
	public void AddEnemyFromDungeon(WAVE_ENEMY_DATA iWaveEnemyData)
	{
		OneWaveData _data = new OneWaveData();

		_data.WaveIndex	= WaveManager.Instance.CurrentWaveIndex;

		_data.Type		= TYPE_ENEMY;
		_data.MyEnemyData	= iWaveEnemyData;
		WaveDataList[WaveManager.Instance.CurrentWaveIndex].OneWaveDatas.Add(_data);
	}

	//! ウェーブに敵を追加する
	private void AddEnemy(int iEnemyID, float iStrongHP, float iStrongAttack, float iStrongHealing)
	{
		// Targets a random wave and builds the data with the hard-mode flag set to true, unlike
		// the key and chest enemies.
		OneWaveData _data = new OneWaveData();
		int _waveIndex = RandomManager.Range(0, WaveDataList.Count);
		_data.Type		= TYPE_ENEMY;
		_data.WaveIndex	= _waveIndex;

		DungeonData.ENEMY_DATA _enemyData = new DungeonData.ENEMY_DATA();
		_enemyData.id = iEnemyID;
		_enemyData.strong_hp = iStrongHP;
		_enemyData.strong_attack = iStrongAttack;
		_enemyData.strong_healing = iStrongHealing;

		_data.MyEnemyData = GetWaveEnemyData(_enemyData, true);
		WaveDataList[_waveIndex].OneWaveDatas.Add(_data);
	}

	//! ウェーブに鍵敵を追加する
	private void AddKeyEnemy(int iAreaId)
	{
		OneWaveData _data = new OneWaveData();
		int _waveIndex = RandomManager.Range(0, WaveDataList.Count);
		_data.Type		= TYPE_ENEMY;
		_data.WaveIndex	= _waveIndex;

		// The key enemy id is KEY_ENEMY_ID offset by the area id, so area 3 uses the id three
		// above the base.
		int _enemyId = SystemSettings.Parameters.KEY_ENEMY_ID + iAreaId;
		DungeonData.ENEMY_DATA _enemyData = new DungeonData.ENEMY_DATA();
		_enemyData.id = _enemyId;
		_enemyData.strong_hp = 1f;
		_enemyData.strong_attack = 1f;
		_enemyData.strong_healing = 1f;

		_data.MyEnemyData = GetWaveEnemyData(_enemyData, false);
		// GetWaveEnemyData leaves enemyId at 0 when the master lookup fails, so an area with no
		// matching key enemy adds nothing.
		if(_data.MyEnemyData.enemyId != 0) {
			WaveDataList[_waveIndex].OneWaveDatas.Add(_data);
		}
	}

	//! ウェーブに敵を追加する
	private void AddChestEnemy(EnemyData.ENEMY_CHEST iChest)
	{
		OneWaveData _data = new OneWaveData();
		int _waveIndex = RandomManager.Range(0, WaveDataList.Count);
		_data.Type		= TYPE_ENEMY;
		_data.WaveIndex	= _waveIndex;

		DungeonData.ENEMY_DATA _enemyData = new DungeonData.ENEMY_DATA();
		// The enemy id comes from the chest's ctype.
		_enemyData.id = EnemyData.GetChestEnemyIdByChestType(iChest.ctype);
		_enemyData.strong_hp = 1f;
		_enemyData.strong_attack = 1f;
		_enemyData.strong_healing = 1f;
		
		_data.MyEnemyData = GetWaveEnemyData(_enemyData, false);
		// Replaces the master chests with a single entry copied from the rolled chest but with
		// ratio 1.
		_data.MyEnemyData.chests = new EnemyData.ENEMY_CHEST[]{new EnemyData.ENEMY_CHEST{ctype = iChest.ctype, type = iChest.type, id = iChest.id, ratio = 1f, value = iChest.value}};	// とりあえず1つだけ設定しておく

		WaveDataList[_waveIndex].OneWaveDatas.Add(_data);
	}

	//! ウェーブ終了処理
	public void FinalizeManager()
	{
		// After this, the Get and Add methods throw on the null list until InitializeWave runs
		// again.
		WaveDataList = null;
		WaveDungeonData = null;
	}

	// ファイル利用に使用する今回のウェーブのエネミーIDリストを取得
	public List<int> GetEnemyIDList()
	{
		// Collects distinct enemy ids in first-seen order across waves; entries of any other Type
		// are skipped.
		List<int> _iconIDList = new List<int>();
		for (int _i = 0; _i < this.WaveDataList.Count; _i++)
		{
			for (int _j = 0; _j < this.WaveDataList[_i].OneWaveDatas.Count; _j++)
			{
				if (this.WaveDataList[_i].OneWaveDatas[_j].Type != Wave.TYPE_ENEMY)
				{
					continue;
				}
				OneWaveData _waveData = this.WaveDataList[_i].OneWaveDatas[_j];

				// 登録
				int _enemyId = _waveData.MyEnemyData.enemyId;
				if (!_iconIDList.Contains(_enemyId))
				{
					_iconIDList.Add(_enemyId);
				}
			}
		}

		return _iconIDList;
	}

	// ウェーブ内の敵のOneWaveData一覧を取得
	public List<OneWaveData> GetEnemyList()
	{
		// Contains compares OneWaveData by reference, since the class defines no equality, so only
		// an object already in the list is skipped.
		List<Wave.OneWaveData> _onaWaveDataList = new List<Wave.OneWaveData>();
		for (int _i = 0; _i < this.WaveDataList.Count; _i++)
		{
			for (int _j = 0; _j < this.WaveDataList[_i].OneWaveDatas.Count; _j++)
			{
				if (this.WaveDataList[_i].OneWaveDatas[_j].Type != Wave.TYPE_ENEMY)
				{
					continue;
				}
				OneWaveData _waveData = this.WaveDataList[_i].OneWaveDatas[_j];
				if (!_onaWaveDataList.Contains(_waveData))
				{
					_onaWaveDataList.Add(_waveData);
				}
			}
		}

		return _onaWaveDataList;
	}

	// ウェーブ内の敵&召喚する敵のOneWaveData一覧を取得
	public List<OneWaveData> GetEnenyAndCallEnemyList() {
		List<Wave.OneWaveData> _onaWaveDataList = GetEnemyList();
		// Only the entries present before this loop are scanned; called enemies appended below are
		// not themselves searched for further calls.
		int _oldCount = _onaWaveDataList.Count;
		
		// ウェーブ内の敵&召喚する敵のOneWaveData一覧を取得
		for(int _j = 0; _j < _oldCount; ++_j) {
			EnemyData.ENEMY_DATA _enemyData = EnemyData.GetEnmyDataByEnemyId(_onaWaveDataList[_j].MyEnemyData.enemyId);
			if(_enemyData != null)
			{
				for (int _k = 0; _k < _enemyData.enemyWaveData.Length; _k++)
				{
					for (int _l = 0; _l < _enemyData.enemyWaveData[_k].attackptn.Length; _l++)
					{
						for (int _m = 0; _m < _enemyData.enemyWaveData[_k].attackptn[_l].Length; _m++)
						{
							for (int _n = 0; _n < _enemyData.enemyWaveData[_k].attackptn[_l][_m].attackData.Length; _n++)
							{
								if (_enemyData.enemyWaveData[_k].attackptn[_l][_m].attackData[_n].attackId == "call" &&
									_enemyData.enemyWaveData[_k].attackptn[_l][_m].attackData[_n].opt != string.Empty)
								{
									// opt is read as comma-separated pairs with the enemy id
									// first; the second value of each pair is not used here.
									// Example: 101,2,205,1 yields ids 101 and 205. An odd trailing
									// token is dropped by the integer division, and a non-numeric
									// id makes int.Parse throw.
									string[] _t = _enemyData.enemyWaveData[_k].attackptn[_l][_m].attackData[_n].opt.Split(',');
									for (int _mm = 0; _mm < _t.Length / 2; _mm++)
									{
										int _id = int.Parse(_t[_mm * 2]);

										// Placeholder entry that carries only each stage's
										// resourceName. Type and WaveIndex keep their default 0,
										// so it counts as TYPE_ENEMY. Nothing is added when the
										// called id has no master data.
										OneWaveData _waveEnemyData = new OneWaveData();
										_waveEnemyData.MyEnemyData = new WAVE_ENEMY_DATA();


										EnemyData.ENEMY_DATA _callenemyData = EnemyData.GetEnmyDataByEnemyId(_id);
										if (_callenemyData != null)
										{
											_waveEnemyData.MyEnemyData.weveEnemyWaveData = new WAVE_ENEMY_WAVE_DATA[_callenemyData.enemyWaveData.Length];
											// ウェーブのみ
											for (int _d = 0; _d < _callenemyData.enemyWaveData.Length; _d++)
											{
												_waveEnemyData.MyEnemyData.weveEnemyWaveData[_d] = new WAVE_ENEMY_WAVE_DATA();
												_waveEnemyData.MyEnemyData.weveEnemyWaveData[_d].resourceName = _callenemyData.GetResourceName(_d);
												// Runs once per stage but adds the same object only
												// once, because Contains finds it after the first
												// pass.
												if (!_onaWaveDataList.Contains(_waveEnemyData))
												{
													_onaWaveDataList.Add(_waveEnemyData);
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
		return _onaWaveDataList;
	}

	// 敵の固有データを取得
	public static WAVE_ENEMY_DATA GetWaveEnemyData(DungeonData.ENEMY_DATA iEnemyData, bool iIsEnableHardModeStrongRate)
	{
		// Builds a fresh WAVE_ENEMY_DATA from a dungeon entry and the master data. When the master
		// lookup fails, the result keeps all defaults, including enemyId 0 and null arrays.
		WAVE_ENEMY_DATA _result = new WAVE_ENEMY_DATA();
		EnemyData.ENEMY_DATA _data = EnemyData.GetEnmyDataByEnemyId(iEnemyData.id);
		if(_data != null)
		{
			// ゼロの時(stageのjsonが未設定だった際などに)、
			// 強化倍率をデフォルトの1.0にする。
			if(iEnemyData.strong_hp == 0)
			{
				iEnemyData.strong_hp = 1.0f;
			}
			if(iEnemyData.strong_attack == 0)
			{
				iEnemyData.strong_attack = 1.0f;
			}
			if(iEnemyData.strong_healing == 0)
			{
				iEnemyData.strong_healing = 1.0f;
			}

			_result.enemyId = iEnemyData.id;
			_result.strong_hp = iEnemyData.strong_hp;
			_result.strong_attack = iEnemyData.strong_attack;
			_result.strong_healing = iEnemyData.strong_healing;
			_result.weveEnemyWaveData = new WAVE_ENEMY_WAVE_DATA[_data.enemyWaveData.Length];
			for (int _i = 0; _i < _data.enemyWaveData.Length; _i++)
			{
				// 一旦全要素コピーしてから、必要な要素だけ書き変える
				_result.weveEnemyWaveData[_i] = new WAVE_ENEMY_WAVE_DATA(_data.enemyWaveData[_i]);

				_result.weveEnemyWaveData[_i].attack	= EnemyData.GetAttackByStrong(_data, _i, iEnemyData.strong_attack);
				_result.weveEnemyWaveData[_i].healing	= EnemyData.GetHealingByStrong(_data, _i, iEnemyData.strong_healing);
				// HP is scaled by the strength multiplier, then by GameManager's enemy HP rate for
				// the hard-mode flag, and truncated to int. If GetHpByStrong returns 1000 and the
				// rate is 1.25, maxHp is 1250; a product of 999.9 would become 999.
				_result.weveEnemyWaveData[_i].maxHp	    = (int)(EnemyData.GetHpByStrong(_data, _i, iEnemyData.strong_hp) * GameManager.Instance.GetEnemyHPRate(iIsEnableHardModeStrongRate));
				_result.weveEnemyWaveData[_i].resistance	= _data.enemyWaveData[_i].resistance;
				_result.weveEnemyWaveData[_i].resourceName	= _data.enemyWaveData[_i].resourceName;
				_result.weveEnemyWaveData[_i].barrier		= _data.enemyWaveData[_i].barrier;
				_result.weveEnemyWaveData[_i].orgBarrier	= _data.enemyWaveData[_i].orgBarrier;
				_result.weveEnemyWaveData[_i].angryBoostRate	= _data.enemyWaveData[_i].angryBoostRate;
				_result.weveEnemyWaveData[_i].angryBoostManLimit	= _data.enemyWaveData[_i].angryBoostManLimit;
				_result.weveEnemyWaveData[_i].angryBoostHPLimit	= _data.enemyWaveData[_i].angryBoostHPLimit;
				_result.weveEnemyWaveData[_i].angryTurn0	= _data.enemyWaveData[_i].angryTurn0;

			}

			// exp and coin always use multiplier 1, independent of the strong values.
			float _usingSp = 1f;
			_result.exp		= EnemyData.GetExpByStrong(_data, _usingSp);
			_result.coin	= EnemyData.GetCoinByStrong(_data, _usingSp);

			_result.isBoss				= _data.isBoss;
			_result.isExistWeakPoint	= _data.isExistWeakPoint;
			_result.selfdropRatio		= _data.selfdropRatio;

			_result.motionType	= _data.motionType;
			_result.motionSpeed	= _data.motionSpeed;

			_result.isAngry					= false;

			_result.isEnableHardModeStrongRate = iIsEnableHardModeStrongRate;

			// 落とすしもべを設定(Rank1のしもべが1種類に決まっているため。新仕様に対応する場合でも1のまま)
			int _shimobeId = _data.GetShimobeId(0);
			ShimobeMaster.ShimobeMasterData _shimobeData = ShimobeMaster.GetShimobeDataById(_shimobeId);
			// A shimobe id of 0 means the enemy has no shimobe, and selfDropShimobeData stays
			// null.
			if (_shimobeData.shimobeId != 0)
			{
				_result.selfDropShimobeData = new WAVE_ENEMY_DATA.SELFDROP_SHIMOBEDTATA();
				_result.selfDropShimobeData.shimobeId = _shimobeData.shimobeId;
				_result.selfDropShimobeData.rarity    = _shimobeData.rarity;
			}

			_result.chests = _data.chests;

			// 敵のシールド情報を取得
			for (int _i = 0; _i < _data.enemyWaveData.Length; _i++)
			{
				// 装備発現シールド無効情報をつける
				if(_data.enemyWaveData[_i].overwriteInvalidSicks == true)
				{
					// エネミーデータの設定で上書き
					_result.weveEnemyWaveData[_i].invalidShields = _data.enemyWaveData[_i].invalidSicks;
				}
				else
				{
					// 個々の設定がなければしもべで決められる
					if(_shimobeData.shimobeId != 0)
					{
						// When the override flag is off and there is no shimobe, invalidShields
						// keeps the constructor's copy of the master invalidSicks.
						_result.weveEnemyWaveData[_i].invalidShields = _shimobeData.invalidSicks;
					}
				}
			}

			_result.enemyType = _data.enemyType;

			// Reads stage 0, so the master enemy needs at least one stage or this index throws.
			_result.hp 			= _result.weveEnemyWaveData[0].maxHp;
			_result.weakPointPosIndex = -1;
			_result.waveIndex = 0;
			_result.turn 		= -1;
			_result.posX 		= -1;
			_result.posY 		= -1;
		}

		return _result;
	}

}
