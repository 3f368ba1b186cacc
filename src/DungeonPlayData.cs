/*
 * Restores an in-progress dungeon run at startup. Initialize reads the saved JSON text from
 * BigPrefs and decides whether it describes a run still under way. It then maps either that text
 * or the default JsonLoader.dungeonPlayDataJson into the class, and returns the exist flag of the
 * static DungeonPlayDatas. The nested WAVE_DATA and MISSION_DATA classes hold the wave position
 * and the mission counters kept inside DUNGEON_PLAY_DATA.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class DungeonPlayData
{

	/// <summary>
	/// Shared snapshot of the current run. Initialize reads it right after the mapping call and
	/// does not use the instance that call returns.
	/// </summary>
	static public DUNGEON_PLAY_DATA DungeonPlayDatas { get; set; }

	public class DUNGEON_PLAY_DATA
	{
		public int Difficulty;
		public bool IsGameClear;
		public bool IsGameOver;
		public int MyHP;
		public int FeverPoint;
		public int ContinueCount;
		public int MovieCountForContinue;
		public int MovieCountForScream;
		public float[] LeftSpCounters;
		public FriendList.UserData Supporter;
		public float SupporterLeftSpCounter;
		/// <summary>
		/// This flag is checked in the saved text and is also what Initialize returns. A saved run
		/// counts only when the flag parses to true.
		/// </summary>
		public bool exist;
		public int randomSeed;
		public int randomCounter;
		public GameManager.GOT_DATA gotData;
		public List<WaveDamageData.WAVE_DAMAGE_DATA> waveDamageData;
		public int[] colorBlocks;
		public List<int> feverBlocks;
		public List<int> collectFeverBlocks;
		public List<int> healBlocks;
		public List<ColorBlockHealth.ColorBlockSick> ColorBlockSicks;
		public WAVE_DATA waveDatas;
		public List<int> SelectedBoostItemIds;
		public List<Health.Sick> ShimobeSicks;
		public List<BuffIcon.BUFF_DATA> Buffs;
		public int ShimobeIndex;
		public List<AttackData.SKILL_DATA> SkillDatas;
		public List<Wave.WAVE_BOMB_DATA> BombDatas;
		public List<Wave.WaveData> WaveDataList;
		public int[] shownEnemyId;
		public float RPBoost;
		public int day;
		public MISSION_DATA missionData;
		public int SupporterUsedSpCount;
		public int UseSpCount;
		public int HealCount;
		public string ChallengeDungeonWeekIndex;
	}

	public class WAVE_DATA
	{
		public int dungeonID;
		public int currentWaveIndex;
		public int currentViewWaveIndex;
		public int Turn;
		public int TurnCount;
		public int WaveTurnCount;
	}

	public class MISSION_DATA
	{
		public int maxCombo;
		public int totalCombo;
		public List<Wave.WAVE_ENEMY_DATA> enemyKillData;
		public int skillBlockCount;
		public List<int> blockCrushCounts;
		public int spCount;
		public int feverCount;
	}

	static public bool Initialize()
	{
		NetLog.Log.d(new object[]{"DungeonPlayData.Initialize"});

		string savedData = BigPrefs.GetString(PlayerPrefsKey.DUNGEON_PLAYDATA, "");
		NetLog.Log.d(new object[]{"DungeonPlayData.Initialize savedData:", savedData});

		bool hasGameData = false;
		// BigPrefs内の値が空白の場合はexistの値が出ないので、空白では無い場合の確認.
		if (savedData != "")
		{
            // The stored text is a bare object, so it is wrapped under a key named like the static
            // property; for example {"exist":true} becomes {"DungeonPlayDatas":{"exist":true}}.
            savedData = "{\"DungeonPlayDatas\":" + savedData + "}";

            try {
            JsonData jd = JsonMapper.ToObject(savedData);

			// Any parse error, missing key, or exist value that bool.Parse rejects ends in the
			// catch, so such data is treated as having no saved run.
			if (jd["DungeonPlayDatas"] != null && jd["DungeonPlayDatas"]["exist"] != null && bool.Parse(jd["DungeonPlayDatas"]["exist"].ToString()))
			{
				hasGameData = true;
			}
			} catch {
				hasGameData = false;
			}
		}

		if (hasGameData)
		{
			NetLog.Log.d(new object[]{"DungeonPlayData.Initialize BigPrefsにゲーム途中データ発見"});
			NetLog.Log.d(new object[]{"DungeonPlayData.Initialize savedData:", savedData});
			try {
				NetLog.Log.d(new object[]{"DungeonPlayData.Initialize BigPrefsにゲーム途中データ発見 OK"});
				JsonMapper.ToObject<DungeonPlayData>(savedData);
			} catch {
				NetLog.Log.d(new object[]{"DungeonPlayData.Initialize BigPrefsにゲーム途中データ発見 NG"});
				JsonMapper.ToObject<DungeonPlayData>(JsonLoader.dungeonPlayDataJson);
			}
		}
		else
		{
			NetLog.Log.d(new object[]{"DungeonPlayData.Initialize BigPrefsにゲーム途中データ無し"});
			JsonMapper.ToObject<DungeonPlayData>(JsonLoader.dungeonPlayDataJson);
			NetLog.Log.d(new object[]{"DungeonPlayDataJson\n", JsonLoader.dungeonPlayDataJson});
			NetLog.Log.d(new object[]{"DungeonPlayData.Initialize BigPrefsにゲーム途中データ無し OK"});
		}

		return DungeonPlayDatas.exist;
	}
}
