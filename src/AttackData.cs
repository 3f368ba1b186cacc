/*
 * Builds a fixed table of eight attack entries. Each entry pairs a skill id with the chain shapes
 * or minimum chain size that trigger it, plus separate normal and fever effect parameters drawn
 * from GameSettings. InitializeSkillData must run first: it fills AttackDatas and the shared
 * result object, then advances GameManager's initialize sequence. CheckSkill matches a sorted list
 * of chained block offsets against the stored patterns, falls back to a chain-count rule, and
 * returns the skill id with a level computed from the chain length. The effect lookups then pick
 * the normal or fever parameters, depending on whether fever time is active when they are called.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class AttackData
{
		/// <summary>
		/// Indexed by the TYPE_* values. After InitializeSkillData, every entry's AttackId and
		/// SkillId equal its index, and the array is TYPECOUNT long.
		/// </summary>
		public static ATTACK_DATA[] AttackDatas;

		/// <summary>
		/// CheckSkill reuses this one instance: each successful call overwrites its SkillID and
		/// SkillLevel and returns this same object, so a result kept from an earlier call changes
		/// with the next call.
		/// </summary>
		private static SKILL_DATA ResultSkillData;

		#region const define

		/// <summary>
		/// Skill ids. They double as AttackDatas indices and as the cases in GetSkillLevel.
		/// </summary>
		public const int TYPE_DARK_EXPLOSION = 0;
		public const int TYPE_METEO = 1;
		public const int TYPE_BIG_EXPLOSION = 2;
		public const int TYPE_LASOR_VER = 3;
		public const int TYPE_LASOR_TIL = 4;
		public const int TYPE_HEAL = 5;
		/// <summary>
		/// Shares the value 6 with TYPE_METEO_EXPLOSION below.
		/// </summary>
		public const int NORMALSKILLTYPE_COUNT = 6;

		public const int TYPE_METEO_EXPLOSION = 6;
        public const int TYPE_ARROW = 7;

        /// <summary>
        /// Length of AttackDatas. Raising it needs a matching entry in InitializeSkillData, or the
        /// extra slots stay default structs.
        /// </summary>
        public const int TYPECOUNT = 8;

		public const string ATTACKTYPE_NONE = "";
		public const string ATTACKTYPE_NORMAL = "normal";
		public const string ATTACKTYPE_NORMAL_SP = "normalsp";
		public const string ATTACKTYPE_DARK_EXPLOSION = "darkexplosion";
		public const string ATTACKTYPE_METEO = "meteo";
		public const string ATTACKTYPE_BIG_EXPLOSION = "bigexplosion";
		public const string ATTACKTYPE_LASER = "laser";
		public const string ATTACKTYPE_HEAL = "heal";
		public const string ATTACKTYPE_POISON = "poison";
		public const string ATTACKTYPE_PARALYZE = "palalyze";
		public const string ATTACKTYPE_SLEEP = "sleep";
		public const string ATTACKTYPE_FORGET = "forget";
		public const string ATTACKTYPE_SINGLE = "single";
		public const string ATTACKTYPE_ARROW = "arrow";
		public const string ATTACKTYPE_SCREAM = "scream";
		public const string ATTACKTYPE_SUPERGAS = "supergas";
		public const string ATTACKTYPE_HEALFROMENEMY = "healfromenemy";
		public const string ATTACKTYPE_DRAIN = "drain";

		/// <summary>
		/// Values for SHAPE_DATA.ShapeType.
		/// </summary>
		public const int SHAPE_TYPE_NONE = 0;
		public const int SHAPE_TYPE_RECT = 1;
		public const int SHAPE_TYPE_CIRCLE = 2;
		public const int SHAPE_TYPE_CROSSLINE = 3;
		public const int SHAPE_TYPE_DIRECT = 4;
		public const int SHAPE_TYPECOUNT = 5;

		public const string ENEMY_ATTACKTYPE_MAGIC = "magic";
		public const string ENEMY_ATTACKTYPE_MAGICTOBLOCK = "magictoblock";
		public const string ENEMY_ATTACKTYPE_MAGICTOBLOCK_AROUND = "magictoblockaround";
		public const string ENEMY_ATTACKTYPE_BOMB = "bomb";
		public const string ENEMY_ATTACKTYPE_CALL = "call";
		public const string ENEMY_ATTACKTYPE_SCREAM = "scream";
		public const string ENEMY_ATTACKTYPE_MAGICTOENEMY = "magictoenemy";
		public const string ENEMY_ATTACKTYPE_ESCAPE = "escape";
		public const string ENEMY_ATTACKTYPE_DRAIN = "drain";
		public const string ENEMY_ATTACKTYPE_SHIELD = "addbubble";


		public const int ENEMY_ATTACKSUBTYPE_RANDOM = -1;
		public const int ENEMY_ATTACKSUBTYPE_NORMAL = 0;
		public const int ENEMY_ATTACKSUBTYPE_POISON = 1;
		public const int ENEMY_ATTACKSUBTYPE_PARALYZE = 2;
		public const int ENEMY_ATTACKSUBTYPE_SLEEP = 3;
		public const int ENEMY_ATTACKSUBTYPE_FORGET = 4;
		public const int ENEMY_ATTACKSUBTYPE_FROZEN = 5;
		public const int ENEMY_ATTACKSUBTYPE_SPLIT = 6;
		public const int ENEMY_ATTACKSUBTYPE_TREE = 7;
		public const int ENEMY_ATTACKSUBTYPE_ATTACKSKILL = 8;
		public const int ENEMY_ATTACKSUBTYPE_HEAL = 9;

		public const int ENEMY_ATTACKSUBTYPETOSHIMOBE_MAGICCOUNT = 4;
		public const int ENEMY_ATTACKSUBTYPETOBLOCK_MAGICCOUNT = 8;
		public const int HEART_BLOCK_TYPE = 99;
		
		//敵のバリア系魔法の種別
		public const int ENEMY_BARRIER_TYPE_NONE = -1;			//バリア無し
		public const int ENEMY_BARRIER_TYPE_BABBLE = 0;			//シールド
		public const int ENEMY_BARRIER_TYPE_BARRIER = 1;		//バリア
		public const int ENEMY_BARRIER_TYPE_BABARRIER = 2;		//両方
		
		
		public const string ENEMY_BARRIER_ATTACKTYPE_BABBLE = "bubble";
		
		
		#endregion
		
		#region const ATTACK_DATA
		
		#region struct
		
		/// <summary>
		/// Ptn is an n-by-2 table of offsets: column 0 is the row (dy) and column 1 is the column
		/// (dx). The rows are listed in the same order that CheckSkillPtn expects the chained
		/// blocks to be sorted in.
		/// </summary>
		public struct PTN_DATA
		{
		    public int[,] Ptn;
		
		    public PTN_DATA(int[,] iPtn)
		    {
		        this.Ptn = iPtn;
		    }
		}
		
		public struct EFFECT_DATA
		{
		    public string ParticleType;
		    public string SeName;
		    public string AttackType;
		    public float Power;
		    public float PowerAdd;
		    public float Size;
		    public int Count;
		    public float Rotation;
		    public int HitCount;
		    public float ShakeSize;
		    public SHAPE_DATA ShapeData;
		
		    /// <summary>
		    /// The parameter list puts count before size, unlike the field order, so positional
		    /// calls must follow the parameter list.
		    /// </summary>
		    public EFFECT_DATA(string iParticleType, string iAttackType, float iPower, float iPowerAdd, int iCount, float iSize, float iRotation, int iHitCount, float iShakeSize, SHAPE_DATA iShapeData, string iSeName)
		    {
		        this.ParticleType = iParticleType;
		        this.AttackType = iAttackType;
		        this.Power = iPower;
		        this.PowerAdd = iPowerAdd;
		        this.Count = iCount;
		        this.Size = iSize;
		        this.Rotation = iRotation;
		        this.HitCount = iHitCount;
		        this.ShakeSize = iShakeSize;
		        this.ShapeData = iShapeData;
		        this.SeName = iSeName;
		    }
		}
		
		public struct SHAPE_DATA
		{
		    public int ShapeType;
		    public float DmgRate1;
		    public float DmgRate2;
		
		    public SHAPE_DATA(int iShapeType, float iDmgRate1, float iDmgRate2)
		    {
		        this.ShapeType = iShapeType;
		        this.DmgRate1 = iDmgRate1;
		        this.DmgRate2 = iDmgRate2;
		    }
		}
		
		public class SKILL_DATA
		{
		    public int Index;  //スキル自体のindex
		    public int SkillID;
		    public int SkillLevel;
		    public int ShimobeIndex;  //指定された下部パルメのindceインデックス
		    public List<int> lvupSIndex;  //効果が重なった時のスキルのindex リストの1番目はshimobeIndexと同じ
		}
		
		/// <summary>
		/// A SpawnChainCount of -1 turns off the chain-count trigger, and a null PTN_DATAS turns
		/// off pattern triggers.
		/// </summary>
		public struct ATTACK_DATA
		{
		    public int AttackId;
		    public int SkillId;
		    public int SpawnChainCount;
		    public PTN_DATA[] PTN_DATAS;
		    public EFFECT_DATA EffectData;
		    public EFFECT_DATA EffectDataFever;
		}
		
		public struct EFFECTED_DATA
		{
		    public int OffsetXId;
		    public int OffsetYId;
		    public float EffectRate;
		}
		#endregion
		#endregion
		
		#region func
		///<summary>
		///連鎖数からスキル実行
		///PTNの条件に合致した場合、スキル情報と威力ランクを返す
		///</summary>
		public static SKILL_DATA CheckSkill(int[,] iSortedChainBlocks)
		{
			// Row count of the n-by-2 offset table, i.e. how many blocks were chained. It feeds
			// both the count rule and the skill level.
			int chainBlocksCount = iSortedChainBlocks.GetLength(0);

			//スキル発動条件PTN
			for (int i = 0; i < AttackDatas.Length; i++)
			{
				// Pattern triggers are checked before the count rule, and the first match in array
				// order is taken, so entry order decides priority when shapes overlap.
				if (AttackDatas[i].PTN_DATAS != null)
				{
					for (int j = 0; j < AttackDatas[i].PTN_DATAS.Length; j++)
					{
						if (CheckSkillPtn(AttackDatas[i].PTN_DATAS[j], iSortedChainBlocks))
						{
							int skillLevel = GetSkillLevel(AttackDatas[i].SkillId, chainBlocksCount);
							ResultSkillData.SkillID = AttackDatas[i].SkillId;
							ResultSkillData.SkillLevel = skillLevel;
							return ResultSkillData;
						}
					}
				}
			}
			//スキル発動条件 個数
			for (int i = 0; i < AttackDatas.Length; i++)
			{
				// Only entry 0 sets a SpawnChainCount other than -1. This fallback therefore
				// yields the dark explosion whenever no pattern matched and at least
				// COUNT_SKILL_0_LENGTH blocks were chained.
				if (AttackDatas[i].SpawnChainCount != -1 && chainBlocksCount >= AttackDatas[i].SpawnChainCount)
				{
					int skillLevel = GetSkillLevel(AttackDatas[i].SkillId, chainBlocksCount);
					ResultSkillData.SkillID = AttackDatas[i].SkillId;
					ResultSkillData.SkillLevel = skillLevel;
					return ResultSkillData;
				}
			}
			// Returned when neither a pattern nor the count rule applies. Entries 5, 6 and 7 have
			// no patterns and no count, so they are never chosen here.
			return null;
		}

		public static ATTACK_DATA GetAttackDataByAttackId(int iAttackId)
		{
			for (int i = 0; i < AttackDatas.Length; i++)
			{
				if (AttackDatas[i].AttackId == iAttackId)
				{
					return AttackDatas[i];
				}
			}
			// On a miss the result is a default struct: ids of zero, null patterns and null effect
			// strings.
			return new ATTACK_DATA();
		}

		/// <summary>
		/// Both this overload and GetEffectDataBySkillId delegate to the int overload below.
		/// </summary>
		public static EFFECT_DATA GetEffectDataBySkillData(SKILL_DATA iSkillData)
		{
			return GetEffectDataBySkillData(iSkillData.SkillID);
		}
		public static EFFECT_DATA GetEffectDataBySkillId(int iSkillId)
		{
			return GetEffectDataBySkillData(iSkillId);
		}
		///<summary>
		///スキルデータからエフェクト情報を引き出す
		///</summary>
		public static EFFECT_DATA GetEffectDataBySkillData(int iSkillId)
		{
			for (int i = 0; i < AttackDatas.Length; i++)
			{
				if (AttackDatas[i].SkillId == iSkillId)
				{
					// Fever state is read at call time, so the same id yields different parameters
					// inside and outside fever time.
					if (!FeverManager.Instance.IsFeverTime) {
						return AttackDatas[i].EffectData;
					}
					return AttackDatas[i].EffectDataFever;
				}
			}
			// Unknown ids get a default struct with null particle and attack type strings and zero
			// power.
			return new EFFECT_DATA();//何かがおかしい
		}
		
		public static void InitializeSkillData()
		{
			NetLog.Log.d ( "Skill.InitializeSkillData");


			// Creates the object that CheckSkill reuses. Calling CheckSkill or the lookups before
			// this method throws on the null AttackDatas.
			ResultSkillData = new SKILL_DATA();
			AttackDatas = new ATTACK_DATA[TYPECOUNT];

			GameSettings.SKILL_DATA_NORMAL normal = GameSettings.SkillDataNormal;
			GameSettings.SKILL_DATA_FEVER fever = GameSettings.SkillDataFever;

			//デフォルト
			ATTACK_DATA data0 = new ATTACK_DATA();
			data0.AttackId = 0;
			data0.SkillId = 0;
			// The only entry with a count trigger. It has no patterns, so CheckSkill reaches it
			// solely through the count fallback.
			data0.SpawnChainCount = GameSettings.SkillData.COUNT_SKILL_0_LENGTH;
			data0.PTN_DATAS = null;
			SHAPE_DATA shapeData0 = new SHAPE_DATA(SHAPE_TYPE_CIRCLE, 1.0f, 1.0f);
			
			data0.EffectData = new EFFECT_DATA("DarkExplosion", ATTACKTYPE_DARK_EXPLOSION, normal.DARKBOMB_DAMAGE, normal.DARKBOMB_DAMAGE_ADD, 1, normal.DARKBOMB_SIZE, 0.0f, 1, 1.0f, shapeData0, "SE_DARKBOMB");
			data0.EffectDataFever = new EFFECT_DATA("DarkExplosion", ATTACKTYPE_DARK_EXPLOSION, fever.DARKBOMB_DAMAGE, fever.DARKBOMB_DAMAGE_ADD, 1, fever.DARKBOMB_SIZE, 0.0f, 1, 1.0f, shapeData0, "SE_DARKBOMB");
			AttackDatas[0] = data0;
			
			ATTACK_DATA data1 = new ATTACK_DATA();
			data1.AttackId = 1;
			data1.SkillId = 1;
			data1.SpawnChainCount = -1;
			// A plus shape of five blocks, sorted row by row: top centre, the middle row of three,
			// then bottom centre.
			PTN_DATA[] skillPtns1 = new PTN_DATA[1]
			{
				new PTN_DATA( 
					new int[,]{
				        {0, 1},
				        {1, 0},
				        {1, 1},
				        {1, 2},
				        {2, 1} 
				}),
			};
			data1.PTN_DATAS = skillPtns1;
			SHAPE_DATA shapeData1 = new SHAPE_DATA(SHAPE_TYPE_NONE, 0.0f, 0.0f);
			// Power and size are zero here and the count comes from METEO_COUNT. Hit count is 0 in
			// normal mode but 1 in fever.
			data1.EffectData = new EFFECT_DATA("Meteo", ATTACKTYPE_METEO, 0, 0, normal.METEO_COUNT, 0, 0.0f, 0, 0.5f, shapeData1, string.Empty);
			data1.EffectDataFever = new EFFECT_DATA("Meteo", ATTACKTYPE_METEO, 0, 0, fever.METEO_COUNT, 0, 0.0f, 1, 0.5f, shapeData1, string.Empty);
			AttackDatas[1] = data1;

			ATTACK_DATA data2 = new ATTACK_DATA();
			data2.AttackId = 2;
			data2.SkillId = 2;
			data2.SpawnChainCount = -1;

			// The number of possible widths and heights from MIN_RECT_SIZE up to the board size.
			// Their product sizes the array exactly, giving one pattern per width-height pair.
			int countX = GameSettings.BLOCKCOUNT_X - GameSettings.SkillData.MIN_RECT_SIZE + 1;
			int countY = GameSettings.BLOCKCOUNT_Y - GameSettings.SkillData.MIN_RECT_SIZE + 1;
			PTN_DATA[] skillPtnrect = new PTN_DATA[countX * countY];
			int cntCnt = 0;
			// The largest rectangles are stored first. Each pattern lists its offsets row-major;
			// for a 2-wide, 2-tall rectangle that is (0,0),(0,1),(1,0),(1,1).
			for (int x = GameSettings.BLOCKCOUNT_X; x >= GameSettings.SkillData.MIN_RECT_SIZE; x--)
			{
				for (int y = GameSettings.BLOCKCOUNT_Y; y >= GameSettings.SkillData.MIN_RECT_SIZE; y--)
				{
					int length = x * y;
					int[,] location = new int[length, 2];
					int i = 0;
					for (int dy = 0; dy < y; dy++)
					{
						for (int dx = 0; dx < x; dx++)
						{
							location[i, 0] = dy;
							location[i, 1] = dx;
							i++;
						}
					}
					skillPtnrect[cntCnt++] = new PTN_DATA(location);
				}
			}
			data2.PTN_DATAS = skillPtnrect;
			
			SHAPE_DATA shapeData2 = new SHAPE_DATA(SHAPE_TYPE_CIRCLE, 1.0f, 0.4f);
			data2.EffectData = new EFFECT_DATA("BigExplosion", ATTACKTYPE_BIG_EXPLOSION, normal.BIGBOMB_DAMAGE, normal.BIGBOMB_DAMAGE_ADD, 1, normal.BIGBOMB_SIZE, 0.0f, 1, 1.0f, shapeData2, "SE_BIGBOMB");
			data2.EffectDataFever = new EFFECT_DATA("BigExplosion", ATTACKTYPE_BIG_EXPLOSION, fever.BIGBOMB_DAMAGE, fever.BIGBOMB_DAMAGE_ADD, 1, fever.BIGBOMB_SIZE, 0.0f, 1, 1.0f, shapeData2, "SE_BIGBOMB");
			AttackDatas[2] = data2;
			
			
			ATTACK_DATA data3 = new ATTACK_DATA();
			data3.AttackId = 3;
			data3.SkillId = 3;
			data3.SpawnChainCount = -1;
			
			
			// One slot per horizontal length plus one per vertical length, which the two loops
			// below fill exactly.
			countX = GameSettings.BLOCKCOUNT_X - GameSettings.SkillData.MIN_LINE_SIZE + 1;
			countY = GameSettings.BLOCKCOUNT_Y - GameSettings.SkillData.MIN_LINE_SIZE + 1;
			PTN_DATA[] skillPtnvertical = new PTN_DATA[countX + countY];
			//縦
			cntCnt = 0;
			// Horizontal runs, longest first, with offsets (0,0),(0,1),...,(0,x-1).
			for (int x = GameSettings.BLOCKCOUNT_X; x >= GameSettings.SkillData.MIN_LINE_SIZE; x--)
			{
				int length = x;
				int[,] location = new int[length,2];
				int i = 0;
				for (int dx = 0 ; dx < x; dx++)
				{
					location[i, 0] = 0;
					location[i, 1] = dx;
					i++;
				}
				skillPtnvertical[cntCnt++] = new PTN_DATA(location);
			}
			
			// Vertical runs, longest first, with offsets (0,0),(1,0),...,(y-1,0).
			for (int y = GameSettings.BLOCKCOUNT_Y; y >= GameSettings.SkillData.MIN_LINE_SIZE; y--)
			{
				int length = y;
				int[,] location = new int[length, 2];
				int i = 0;
				for (int dy = 0; dy < y; dy++)
				{
					location[i, 0] = dy;
					location[i, 1] = 0;
					i++;
				}
				skillPtnvertical[cntCnt++] = new PTN_DATA(location);
			}
			
			
			data3.PTN_DATAS = skillPtnvertical;
			
			SHAPE_DATA shapeData3 = new SHAPE_DATA(SHAPE_TYPE_CROSSLINE, 1.0f, 0.2f);
			data3.EffectData = new EFFECT_DATA("MyLaserCross", ATTACKTYPE_LASER, normal.LASER_DAMAGE, normal.LASER_DAMAGE_ADD, 1, normal.LASER_SIZE, 0.0f, normal.LASER_HITCOUNT, 1.0f, shapeData3, "SE_LASER");
			data3.EffectDataFever = new EFFECT_DATA("MyLaserCross", ATTACKTYPE_LASER, fever.LASER_DAMAGE, fever.LASER_DAMAGE_ADD, 1, fever.LASER_SIZE, 0.0f, fever.LASER_HITCOUNT, 1.0f, shapeData3, "SE_LASER");
			AttackDatas[3] = data3;
			
			
			ATTACK_DATA data4 = new ATTACK_DATA();
			data4.AttackId = 4;
			data4.SkillId = 4;
			data4.SpawnChainCount = -1;
			
			
			countX = GameSettings.BLOCKCOUNT_X - GameSettings.SkillData.MIN_LINE_SIZE + 1;
			// One slot per length for each of the two diagonal families filled by the loops below.
			PTN_DATA[] skillPtndescending = new PTN_DATA[countX + countX];
			
			
			//x増加
			cntCnt = 0;
			// Diagonal going down-right with offsets (d,d); length 3 gives (0,0),(1,1),(2,2).
			for (int x = GameSettings.BLOCKCOUNT_X; x >= GameSettings.SkillData.MIN_LINE_SIZE; x--)
			{
				int length = x;
				int[,] location = new int[length, 2];
				int i = 0;
				for (int dx = 0 ; dx < x; dx++)
				{
					location[i, 0] = dx;
					location[i, 1] = dx;
					i++;
				}
				skillPtndescending[cntCnt++] = new PTN_DATA(location);
			}
			
			//y増加
			for (int y = GameSettings.BLOCKCOUNT_X; y >= GameSettings.SkillData.MIN_LINE_SIZE; y--)
			{
				int length = y;
				int[,] location = new int[length, 2];
				int i = 0;
				for (int dy = 0; dy < y; dy++)
				{
					location[i, 0] = dy;
					location[i, 1] = y - dy - 1;
					i++;
				}
				skillPtndescending[cntCnt++] = new PTN_DATA(location);
			}
			
			
			data4.PTN_DATAS = skillPtndescending;
			
			SHAPE_DATA shapeData4 = new SHAPE_DATA(SHAPE_TYPE_CROSSLINE, 1.0f, 0.2f);
			// The same laser as entry 3 but rotated 45 degrees, converted to radians by
			// Mathf.Deg2Rad.
			data4.EffectData = new EFFECT_DATA("MyLaserCross", ATTACKTYPE_LASER, normal.LASER_DAMAGE, normal.LASER_DAMAGE_ADD, 1, normal.LASER_SIZE, Mathf.Deg2Rad * 45f, normal.LASER_HITCOUNT, 1.0f, shapeData4, "SE_LASER");
			data4.EffectDataFever = new EFFECT_DATA("MyLaserCross", ATTACKTYPE_LASER, fever.LASER_DAMAGE, fever.LASER_DAMAGE_ADD, 1, fever.LASER_SIZE, Mathf.Deg2Rad * 45f, fever.LASER_HITCOUNT, 1.0f, shapeData4, "SE_LASER");
			AttackDatas[4] = data4;

			ATTACK_DATA data5 = new ATTACK_DATA();
			data5.AttackId = 5;
			data5.SkillId = 5;
			data5.SpawnChainCount = -1;
			// The heal, meteo explosion and arrow entries below have neither patterns nor a count,
			// so they are reached only by id through the lookups.
			data5.PTN_DATAS = null;

			SHAPE_DATA shapeData5 = new SHAPE_DATA(SHAPE_TYPE_RECT, 1.0f, 1.0f);
			data5.EffectData = new EFFECT_DATA("HealEffect", ATTACKTYPE_HEAL, normal.HEAL_POWER, normal.HEAL_POWER_ADD, 1, 1.0f, 0.0f, 1, 0.0f, shapeData5, string.Empty);
			data5.EffectDataFever = new EFFECT_DATA("HealEffect", ATTACKTYPE_HEAL, fever.HEAL_POWER, fever.HEAL_POWER_ADD, 1, 1.0f, 0.0f, 1, 0.0f, shapeData5, string.Empty);
			AttackDatas[5] = data5;

			ATTACK_DATA data6 = new ATTACK_DATA();
			data6.AttackId = 6;
			data6.SkillId = 6;
			data6.SpawnChainCount = -1;
			data6.PTN_DATAS = null;
			SHAPE_DATA shapeData6 = new SHAPE_DATA(SHAPE_TYPE_CIRCLE, 1.0f, 0.3f);

			data6.EffectData = new EFFECT_DATA("MeteoExplosion", ATTACKTYPE_METEO, normal.METEO_POWER, normal.METEO_POWER_ADD, 1, normal.METEO_SIZE, 0.0f, 1, 0.4f, shapeData6, "SE_BOMB");
			data6.EffectDataFever = new EFFECT_DATA("MeteoExplosion", ATTACKTYPE_METEO, fever.METEO_POWER, fever.METEO_POWER_ADD, 1, fever.METEO_SIZE, 0.0f, 1, 0.4f, shapeData6, "SE_BOMB");
			AttackDatas[6] = data6;

            ATTACK_DATA data7 = new ATTACK_DATA();
			data7.AttackId = 7;
            data7.SkillId = 7;
            data7.SpawnChainCount = -1;
            data7.PTN_DATAS = null;

            SHAPE_DATA shapeData7 = new SHAPE_DATA(SHAPE_TYPE_DIRECT, 1.0f, 1.0f);
            // No particle type is given for the arrow. Power is a fixed 1 in both modes rather
            // than a GameSettings value.
            data7.EffectData = new EFFECT_DATA(null, ATTACKTYPE_ARROW, 1.0f, 0.0f, 1, 1.0f, 0.0f, 1, 0.0f, shapeData7, string.Empty);
            data7.EffectDataFever = new EFFECT_DATA(null, ATTACKTYPE_ARROW, 1.0f, 0.0f, 1, 1.0f, 0.0f, 1, 0.0f, shapeData7, string.Empty);
            AttackDatas[7] = data7;

            // Tells GameManager to continue its initialize sequence. It must stay after every
            // entry is stored.
            GameManager.Instance.DoNextInitializeStepRsv();
		}
		
		public static void FinalizeManager()
		{
		}
		private static int GetSkillLevel(int iSkillID, int iChainBlocksCount)
		{
			// Skill ids without a case, such as meteo, heal, 6 and 7, stay at level 1.
			int skillLevel = 1;
			switch (iSkillID)
			{
			case TYPE_DARK_EXPLOSION:
				// Uses integer division, so the level rises by one for each further
				// COUNT_SKILL_0_LEVELUPLENGTH blocks beyond COUNT_SKILL_0_LENGTH.
				skillLevel = 1 + (iChainBlocksCount - GameSettings.SkillData.COUNT_SKILL_0_LENGTH) / GameSettings.SkillData.COUNT_SKILL_0_LEVELUPLENGTH;  //暗闇爆弾のスキルレベルは一定周期で上がる
				break;
			case TYPE_METEO:
			case TYPE_HEAL:
				break;
			case TYPE_BIG_EXPLOSION:
				// The cast truncates: 4 or 5 blocks give 1, 6 or 7 give 2, and 9 gives 3.
				skillLevel = 1 + (int)((iChainBlocksCount - 4) * 0.5f);
				break;
			case TYPE_LASOR_VER:
			case TYPE_LASOR_TIL:
				// One level per block beyond four.
				skillLevel = 1 + (int)((iChainBlocksCount - 4) * 1.0f);   //レーザーのスキルレベルは4なら1 5なら2 6なら3 7なら4
				break;
			}
			return skillLevel;
		}
		
		
		///<summary>
		///スキル条件の辻褄が合っているかチェック
		///</summary>
		private static bool CheckSkillPtn(PTN_DATA iData, int[,] iSortedChainBlocks)
		{
			bool isOK = false;
			//個数が同じ場合は更に詳しくチェックする
			int length = iData.Ptn.GetLength(0);
			// A pattern matches only with the same block count and identical offsets in the same
			// order. The caller's table must therefore use the same origin and row-major order as
			// the patterns.
			if (iSortedChainBlocks.GetLength(0) == length)
			{
				isOK = true;
				for (int i = 0; i < length; i++)
				{
					if (iData.Ptn[i, 0] != iSortedChainBlocks[i, 0] || iData.Ptn[i, 1] != iSortedChainBlocks[i, 1])
					{
						isOK = false;
						break;
					}
				}
			}
			return isOK;
		}
		
		public static string GetRandomBarrierType()
		{
			// Picks one of four attack-type strings, using RandomManager.Range over the list
			// length as the index.
			String[] random_barrier_list= {ATTACKTYPE_DARK_EXPLOSION, ATTACKTYPE_METEO, ATTACKTYPE_BIG_EXPLOSION, ATTACKTYPE_LASER};
			return random_barrier_list[RandomManager.Range(0, random_barrier_list.Length)];
		}
		
		#endregion

}
