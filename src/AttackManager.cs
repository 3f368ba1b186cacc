/*
 * Resolves attacks in the block battle: it picks targets, launches magic, bombs, summons and skill
 * particles through the manager singletons, and turns skill shapes into per-block damage. Most
 * flows are asynchronous: a public method stores callbacks and options in shared fields, then
 * starts particles or TimerController timers, and later callbacks read those fields to apply
 * damage and report progress. NormalAttack counts how many launches succeeded, and each hit or
 * delete callback reports back through OnHitDelegate and OnDeleteDelegate; skill and special flows
 * end by calling OnEndActionSkillEffectDelegate. These fields are single slots, so starting a new
 * flow of the same kind replaces the callbacks of one still in flight. InitializeGame must run
 * before any attack because it creates the skill buffer and the target list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

public class AttackManager : MonoBehaviour
{
	#region struct

	/// <summary>
	/// Result of GetHitType for a shimobe type matchup; OnHitMagicToShimobe passes it to
	/// MyHP.Damage.
	/// </summary>
	public enum HIT_TYPE : int
	{
		Normal = 0,
		Critical,
		Guard,
	};

	// skill col data struct
	private struct SKILL_COL_DATA
	{
		/// <summary>
		/// Distance from the skill centre times 100, truncated to an int so entries can be sorted
		/// by an integer compare; for example 1.414 becomes 141.
		/// </summary>
		public int Distance;
		public int IdX;
		public int IdY;
		public float DistRate;
		/// <summary>
		/// In the circle shape this receives the per-distance rate, and OnActionSkillEffect deletes
		/// the block when it is above 0.6.
		/// </summary>
		public float AreaRate;
		public int Damage;
		/// <summary>
		/// Set only for a boss cell that is one of its weak points; it is passed through to
		/// LayerObject.Attacked.
		/// </summary>
		public bool IsWeakPoint;
		public void Initialize(int iDistance, int iIdX, int iIdY, float iDistRate, float iAreaRate, int iDamage, bool iIsWeakPoint)
		{
			Distance = iDistance;
			IdX = iIdX;
			IdY = iIdY;
			DistRate = iDistRate;
			AreaRate = iAreaRate;
			Damage = iDamage;
			IsWeakPoint = iIsWeakPoint;
		}
	};

	#endregion // struct

	#region constance

	/// <summary>
	/// Target kinds for NormalAttack; only SHIMOBE_ONE and BLOCK get a random target when none is
	/// given, and every other kind aims at the zero position.
	/// </summary>
	public const int TARGETTYPE_SHIMOBE_NONE = -1;
	public const int TARGETTYPE_SHIMOBE_ONE = 0;
	public const int TARGETTYPE_SHIMOBE_ALL = 1;
	public const int TARGETTYPE_BLOCK = 2;
	public const int TARGETTYPE_ENEMY = 3;

	#endregion // constance

	#region field

	public delegate void OnHit();
	public delegate void OnDelete();
	public delegate void OnEndActionSkillEffect();
	/// <summary>
	/// Single-slot callbacks from NormalAttack; each later NormalAttack call overwrites them.
	/// </summary>
	private OnHit OnHitDelegate;
	private OnDelete OnDeleteDelegate;
	private OnEndActionSkillEffect OnEndActionSkillEffectDelegate;
	/// <summary>
	/// Set to NormalAttack's launch count and decremented once per hit or delete callback.
	/// </summary>
	private int LeftWaitHitCount;
	private int LeftWaitDeleteCount;
	/// <summary>
	/// Extra option from NormalAttack, read later in a different form per attack: a "key:value"
	/// string for normal magic, a List of WAVE_ENEMY_DATA for "call", an int for "scream".
	/// </summary>
	private object Opt0;

	// skill col data
	private SKILL_COL_DATA[] SkillColDatas;
	private int SkillColDataCount;

	// use skill attack shimobe
	private SpMaster.SP_EFFECT SpEffect;

	// for multi hit
	private int WaitEndEffectCount;
	/// <summary>
	/// Number of skills already done in the chain; higher values shorten GetSkillEffectTime and
	/// GetSkillDoneTime.
	/// </summary>
	private int DidSkillCount;

	/// <summary>
	/// Cells already chosen during one bomb or call sequence, passed to GetRandomBlankLayerObject
	/// so two targets do not land on the same cell.
	/// </summary>
	private List<LayerObject> SelectedTargets;

	// use enemy data
	private Enemy TargetEnemy;

	#endregion // field

	#region property

	// access me
	public static AttackManager Instance { get; private set; }

	#endregion // property

	#region MonoBehaviour functions

	// use this for first activity
	private void Start()
	{
		// Other managers reach this component only through Instance, which exists only after Unity
		// has run Start.
		Instance = this;
	}

	#endregion // MonoBehaviour functions


	#region game functions

	// initialize GameManager
	public void InitializeGame()
	{
		// One slot per block, so every cell of the board can hold its own entry; boss cells are
		// merged in AddSkillColData.
		SkillColDatas = new SKILL_COL_DATA[GameSettings.MAX_BLOCK_COUNT];
		for(int i = 0; i < SkillColDatas.Length; i++ )
		{
			// SKILL_COL_DATA is a struct, so the element is reached by ref to reset it in place.
			ref SKILL_COL_DATA SkillColData = ref SkillColDatas[i];
			SkillColData = new SKILL_COL_DATA();
		}

		SelectedTargets = new List<LayerObject>();
	}

	// update GameManager progress
	public void UpdateGameManager(float iDeltaTime)
	{
	}

	#endregion // game functions


	#region method

	/// <summary>
	/// Launches iBurst attacks of one type and returns how many actually started; the caller then
	/// waits for that many OnHit and OnDelete calls. A burst that finds no target is skipped with
	/// continue and is not counted. iTargetShimobe, iTargetBlock and iTargetEnemy fix the target;
	/// when null, the target is chosen anew for each burst.
	/// </summary>
	public int NormalAttack(string iAttackType, int iAttackSubType, int iBurst, int iFromType, Vector2 iFrom,
		int iTargetType, Shimobe iTargetShimobe, ColorBlock iTargetBlock, LayerObject iTargetEnemy,
		int iDamage = 0, string iAttackOpt = "", 
		OnHit iOnHit = null, OnDelete iOnDelete = null, object iOpt0 = null, object iOpt1 = null)
	{
		OnHitDelegate = iOnHit;
		OnDeleteDelegate = iOnDelete;
		Opt0 = iOpt0;
		int waitCount = 0;
		// Cleared so bombs thrown in this call avoid only the cells picked by this call.
		SelectedTargets.Clear();
		for( int i = 0; i < iBurst; i++ )
		{
			bool selectOK = false;

			Shimobe ts = iTargetShimobe;
			ColorBlock tb = iTargetBlock;
			LayerObject tl = iTargetEnemy;

			// Picking a free shimobe per burst lets a multi-burst magic spread over different
			// shimobe.
			if (iTargetType == TARGETTYPE_SHIMOBE_ONE && ts == null)
			{
				ts = ShimobeManager.Instance.GetFreeRandomShimobe();
				if( ts == null )
				{
					continue;
				}
			}
			else if( iTargetType == TARGETTYPE_BLOCK && tb == null )
			{
				// bomb skill
				if (iAttackSubType != (int)LayerObject.LAYER_TYPE.BombSkill)
				{
					// Ordinary block attacks take any free block, while the bomb-skill subtype
					// must aim at the block under an existing skill block.
					tb = ColorBlockManager.Instance.GetRandomFreeColorBlock();
					if (tb == null)
					{
						continue;
					}
				}
				else
				{
					LayerObject bomb = LayerObjectManager.Instance.GetRandomSkillBlock();
					if( bomb != null )
					{
						tb = ColorBlockManager.Instance.GetBlockByID(bomb.IdX, bomb.IdY);
					}
					else { continue; }
				}
			}

			Vector2 to;
			switch (iTargetType)
			{
				case AttackManager.TARGETTYPE_SHIMOBE_ONE:
					to = ShimobeManager.Instance.GetShimobeIconPosByPosIndex(ts.PosIndex);
					break;
				case AttackManager.TARGETTYPE_BLOCK:
					to = (Vector2)tb.GetPos();
					break;
				case AttackManager.TARGETTYPE_SHIMOBE_ALL:
				default:
					to = Vector3.zero;
					break;
			}

			int idx;
			string[] vss;
			float value;
			Enemy maxDamagedEnemy, randomEnemy, randomExistEnemy;
			EnemyAttackData.ENEMYATTACK_DATA data;
			EffectActionData effectActionData;
			LayerObject lo;
			Wave.WAVE_BOMB_DATA wbd;
			int t;
			string[] vs;
			int min, max;
			switch (iAttackType)
			{
				// magic
				case "magic":
					if (ts != null)
					{
						// The parameter is overwritten here, so once it has been chosen at random
						// every later burst of the same call reuses that subtype.
						if (iAttackSubType == -1)
						{
							iAttackSubType = RandomManager.Range(1, 5);	// exclude 'normal'
						}

						// normal
						if (iAttackSubType == 0)
						{
							idx = iDamage;							
							// Opt0 like "maxhprate:0.1" scales the player's maximum HP; with MaxHP
							// 1000 the damage becomes 100. Any other key keeps iDamage.
							if (Opt0.ToString() != string.Empty)
							{
								vss = Opt0.ToString().Split(':');
								if (vss.Length == 2)
								{
									value = float.Parse(vss[1]);
									switch (vss[0])
									{
										case "maxhprate":
											idx = (int)(MyHP.Instance.MaxHP * value);
											break;
										case "hprate":
											idx = (int)(MyHP.Instance.HP * value);
											break;
										default:
											break;
									}
									// The floor of 1 applies only when a two-part option was
									// parsed; a plain iDamage of 0 is passed on unchanged.
									if ( idx <= 0 )
									{
										idx = 1;
									}
								}
							}
						}
						else
						{
							// Non-normal subtypes send the value 3 as MagicValue, which
							// OnHitMagicToShimobe passes to AddSick.
							idx = 3;
						}

						selectOK = MagicManager.Instance.ShowMagic(iAttackSubType, 0, idx, ts, null, null, iFromType, iFrom, to, OnHitMagicToShimobe, OnDeleteAttack);
						SoundManager.Instance.PlaySe("SE32");
					}
					break;

				// magic to enemy
				case "magictoenemy":
					// Subtype 9 targets the most damaged enemy first and falls back to a random
					// enemy; OnHitMagicToEnemy then heals it.
					if (iAttackSubType == 9)
					{
						// set target
						if( tl == null )
						{
							maxDamagedEnemy = LayerObjectManager.Instance.GetMaxDamagedEnemy();
							if( maxDamagedEnemy != null )
							{
								tl = maxDamagedEnemy.GetLayerObject();
							}
						}
						if (tl == null)
						{
							randomEnemy = LayerObjectManager.Instance.GetRandomEnemy();
							if( randomEnemy != null )
							{
								tl = LayerObjectManager.Instance.GetRandomEnemy().GetLayerObject();
							}
						}

						if( tl != null )
						{
							to = (Vector2)tl.GetPos();
							selectOK = MagicManager.Instance.ShowMagic(iAttackSubType, 0, iDamage, null, null, tl, iFromType, iFrom, to, OnHitMagicToEnemy, OnDeleteAttack);
						}
					}
					else if( iAttackSubType == 11 )
					{
						if( tl == null )
						{
							randomExistEnemy = LayerObjectManager.Instance.GetRandomBabbleBarrierbleEnemy(iAttackOpt);
							if( randomExistEnemy != null )
							{
								tl = randomExistEnemy.GetLayerObject();
							}
						}
						if( tl != null )
						{
							to = (Vector2)tl.GetPos();
							selectOK = MagicManager.Instance.ShowMagic(iAttackSubType, 0, iDamage, null, null, tl, iFromType, iFrom, to, OnHitMagicToEnemy, 
								OnDeleteAttack, false, 1.0f, iAttackOpt);
						}
					}
					// This sound plays even when no enemy could be targeted.
					SoundManager.Instance.PlaySe("SE32");
					break;

				// magic to block
				case "magictoblock":
					// Uses the block picked above and the damage value 0; OnHitMagicToBlock
					// applies a block sickness of the magic's type instead of damage.
					selectOK = MagicManager.Instance.ShowMagic(iAttackSubType, 0, 0, null, tb, null, iFromType, iFrom, to, OnHitMagicToBlock, OnDeleteAttack);
					SoundManager.Instance.PlaySe("SE32");
					break;

				// magic to block around
				case "magictoblockaround":
					// Only the particle decides selectOK; the sickness itself is applied 0.3 s
					// later by OnShownAroundGas, which reports the hit.
					selectOK = ParticleManager.Instance.Play("AroundGas", iFrom) != null ? true : false;
					SoundManager.Instance.PlaySe("SE10");
					data = new EnemyAttackData.ENEMYATTACK_DATA();
					data.attackSubType = iAttackSubType;
					if( iAttackOpt == string.Empty )
					{
						iAttackOpt = "1";
					}
					// Packs "range,include" for OnShownAroundGas: an empty option becomes range 1
					// and 1 * 1.1 gives "1.1"; iOpt0 supplies the second part, which is read with
					// bool.Parse. The range is written with the invariant culture so it parses
					// back the same way there.
					iAttackOpt = ((float.Parse(iAttackOpt) * 1.1f).ToString(CultureInfo.InvariantCulture) + "," + iOpt0);
					data.opt = iAttackOpt;
					// The target block's grid position becomes the centre that OnShownAroundGas
					// measures distances from.
					effectActionData = new EffectActionData(tb.IdX, tb.IdY, new AttackData.EFFECT_DATA(), 0, 0);
					TimerController.Instance.AddTimer(0.3f, OnShownAroundGas, effectActionData, data);
					break;

				// bomb
				case "bomb":
					// Excluding SelectedTargets keeps bombs of one burst on distinct blank cells.
					lo = LayerObjectManager.Instance.GetRandomBlankLayerObject(false, false, false, SelectedTargets);
					if( lo != null )
					{
						SelectedTargets.Add(lo);
						wbd = new Wave.WAVE_BOMB_DATA();
						wbd.bombId = iAttackSubType;
						t = 0;
						if( iAttackOpt != string.Empty )
						{
							// An option "min,max" such as "2,4" picks a fuse of 2 to 4 with the
							// inclusive max passed as max + 1.
							vs = iAttackOpt.Split(',');
							if (vs.Length == 2)
							{
								min = int.Parse(vs[0]);
								max = int.Parse(vs[1]);
								t = RandomManager.Range(min, max + 1);
							}
						}
						// A fuse of 0 counts as unset, so a range of "0,0" also falls back to the
						// GameSettings default range.
						if( t == 0 )
						{
							t = RandomManager.Range(GameSettings.DEFAULT_BOMB_LEFT_TIME_MIN, GameSettings.DEFAULT_BOMB_LEFT_TIME_MAX + 1);
						}
						wbd.leftTime = t;
						// iOpt0 must hold an int-formatted value here.
						wbd.effectiveNum = int.Parse(iOpt0.ToString());
						lo.ChangeLayerObjectToBombAndThrowFromEnemy(iFrom, wbd, OnHitBomb);
						selectOK = true;
					}
					break;

				// call
				case "call":
					ParticleManager.Instance.Play("WhistleScreamWave", iFrom);
					// The summon is delayed until the scream particle has run for 1.8 s;
					// OnShownCallWave reads the enemy list from Opt0.
					TimerController.Instance.AddTimer(1.8f, OnShownCallWave);
					selectOK = true;
					SoundManager.Instance.PlaySe("SE29");
					break;

				// scream
				case "scream":
					ParticleManager.Instance.Play("ScreamWave", iFrom);
					// OnShownScreamWave reads the sp turn change from Opt0 as an int.
					TimerController.Instance.AddTimer(1.8f, OnShownScreamWave);
					selectOK = true;
					SoundManager.Instance.PlaySe("SE30");
					break;

				// drain
				case "drain":
					// The drain counts as launched only when a heal effect could be shown toward
					// the enemy.
					selectOK = DrainEnemy(tl, iDamage);
					break;

				default:
					break;
			}

			if (selectOK)
			{
				waitCount++;
			}

		}
		// Both counters start from the same launch count, since every launched attack reports one
		// hit and one delete.
		LeftWaitHitCount = waitCount;
		LeftWaitDeleteCount = waitCount;
		return waitCount;
	}

	/// <summary>
	/// Damages the layer object over a cleared colour block. iHitTargets is owned by the caller and
	/// shared across its blocks, so an enemy spanning several blocks takes damage once per batch,
	/// while each block is still marked attacked.
	/// </summary>
	public void AttackFromColorBlock(ColorBlock iTargetBlock, int iTargetIdX, int iTargetIdY, int iDamage, bool iIsCheckFeverExplosion, List<LayerObject> iHitTargets)
	{
		LayerObject lo = LayerObjectManager.Instance.GetLayerObject(iTargetBlock.IdX, iTargetBlock.IdY);
		#region weakpoint check
		bool isWeakPoint = false;
		// On a boss with weak points, only weak-point cells keep full damage; other cells are
		// scaled by NOT_WEAKPOINT_DAMAGERATE.
		if ( lo.GetIsEnemy() )
		{
			Enemy e = lo.GetEnemy();
			if( e.GetIsBoss() )
			{
				if( e.GetIsExistWeakPoint() )
				{
					if( e.GetIsWeakPointByBlockXY(iTargetIdX, iTargetIdY) )
					{
						// weak point!
						isWeakPoint = true;
					}
					else
					{
						iDamage = (int)(iDamage * GameSettings.NOT_WEAKPOINT_DAMAGERATE);
					}
				}
			}
		}
		#endregion // weakpoint check

		// If the scaled damage truncates to 0, neither the layer object nor the block is touched.
		if (iDamage > 0)
		{
			// set already attacked layerobject
			bool setdmg = false;
			if (iHitTargets.IndexOf(lo) == -1)
			{
				setdmg = true;
				iHitTargets.Add(lo);
				int type = ShimobeManager.Instance.GetCurrentShimobeType();
				int ShimobeIndex = ShimobeManager.Instance.GetCurrentShimobeIndex();
				lo.Attacked(ShimobeIndex, "normal", iDamage, type, false, true, true, null, 0.2f, 0, null, setdmg, isWeakPoint);
			}

			// damage
			iTargetBlock.Attacked(true);
		}
	}

	/// <summary>
	/// Damages whatever sits on the block in the name of the current shimobe and returns the damage
	/// Attacked reports; Drain uses that value as the heal amount. iIsDeleteBlock also removes the
	/// block itself.
	/// </summary>
	public int AttackFromShimobe(string iAttackType, ColorBlock iTargetBlock, int iDamage, bool iIsDeleteBlock, bool iIsBuffable, bool iIsWeakPoint = false)
	{
		int fromType = ShimobeManager.Instance.GetCurrentShimobeType();
		int ShimobeIndex = ShimobeManager.Instance.GetCurrentShimobeIndex();
		int dmg = LayerObjectManager.Instance.GetLayerObject(iTargetBlock.IdX, iTargetBlock.IdY).Attacked(
			ShimobeIndex, iAttackType, iDamage, fromType, true, iIsBuffable, true, null, 1.0f, 0, null, true, iIsWeakPoint);

		// damage
		if (iIsDeleteBlock)
		{
			iTargetBlock.Attacked(false);
		}
		return dmg;
	}

	/// <summary>
	/// Applies a turn tick of enemy sickness and returns true if the enemy still has HP afterwards.
	/// Only poison is handled; other types deal nothing and just report the current HP.
	/// </summary>
	public bool AttackedFromEnemySick(Enemy iEnemy, int iSickType, int iDamage)
	{
		LayerObject lo = iEnemy.GetLayerObject();
		if (lo != null)
		{
			switch (iSickType)
			{
				case Health.SICKTYPE_POISON:// poison
					// receive attack
					lo.Attacked(-1, "poison", iDamage, -1, false, true, true, null, 1.0f, 0, null, true, false);
					// OnPoisoned runs after the damage is resolved, so a poison kill can end the
					// wave.
					lo.AttackedReal(-1, OnPoisoned);
					break;
			}
		}


		return lo != null && lo.HP > 0;
	}

	private void OnPoisoned(LayerObject iLayerObject)
	{
		NetLog.Log.d("AttackManager.OnPoisoned HP:", iLayerObject.HP);
		if (iLayerObject.HP <= 0)
		{
			WaveManager.Instance.CheckKilledAll();
		}

	}

	public void AttackedFromShimobeSick(Shimobe iShimobe, int iSickType, int iDamage)
	{
		// do nothing
	}

	/// <summary>
	/// Starts a skill's particles and schedules its hit and end timers. Each particle schedules
	/// HitCount hits (after the hitcountbonus feature): the j-th at GetSkillEffectTime() +
	/// SKILL_MULTIHIT_TIME_OFFSET * j, so with an offset of 0.1 three hits land at base, base+0.1
	/// and base+0.2. Non-meteo skills schedule the end callback for each spawned particle, after
	/// its last hit; meteo defers it to OnHitMeteo.
	/// </summary>
	public void DoSkill(Block iEffectBaseBlock, LayerObject iLayerObject, AttackData.EFFECT_DATA iEffectData, int iDidSkillCount, OnEndActionSkillEffect iOnEndActionSkillEffect)
	{
		DidSkillCount = iDidSkillCount;
		OnEndActionSkillEffectDelegate = iOnEndActionSkillEffect;

		int currentShimobeIndex = ShimobeManager.Instance.GetCurrentShimobeIndex();
		GameStage.Instance.Shake(iEffectData.ShakeSize);

		int count = iEffectData.Count;
		if (iEffectData.AttackType == "meteo")	// meteo
		{
			// attack count plus
			ShimobeManager.EFFECTED_VALUE procValue = ShimobeManager.Instance.GetEffectedValuesByFeatureEffectType(currentShimobeIndex, "meteoplus");
			// Meteo skills fire extra particles equal to the summed meteoplus value of the current
			// shimobe.
			count += (int)procValue.SumValue;
		}
		// Counts only particles that actually spawned, so OnHitMeteo waits for exactly those.
		WaitEndEffectCount = 0;
		for (int i = 0; i < count; i++)
		{
			Particle p = ParticleManager.Instance.Play(iEffectData.ParticleType, iEffectBaseBlock.GetPos());
			if (p != null)
			{
				WaitEndEffectCount++;
				// Rotation is held in radians; the particle wants degrees about Z.
				p.transform.eulerAngles = new Vector3(0.0f, 0.0f, iEffectData.Rotation * Mathf.Rad2Deg);

				int hitCount = iEffectData.HitCount;

				// hit count post bonus (exHitCount)				
				hitCount = (int)ShimobeManager.Instance.GetEffectedValueByFeatureEffectType(currentShimobeIndex, "hitcountbonus", iEffectData.AttackType.ToString(), hitCount);				
				if (hitCount > 0)
				{
					// if meteo, effect is wait during hit count
					for( int j = 0; j < hitCount; j++ )
					{
						float t = GetSkillEffectTime() + GameSettings.SKILL_MULTIHIT_TIME_OFFSET * j;
						EffectActionData ead = new EffectActionData(iEffectBaseBlock.IdX, iEffectBaseBlock.IdY, iEffectData, DidSkillCount, iLayerObject.GetSkillData().SkillLevel);
						TimerController.Instance.AddTimer(t, OnActionSkillEffect, ead);
					}

					// if meteo, do not show impact effect
					if (iEffectData.AttackType != "meteo")	// meteo
					{
						float t = GetSkillDoneTime() + GameSettings.SKILL_MULTIHIT_TIME_OFFSET * (hitCount - 1);
						EffectActionData ead = new EffectActionData(iEffectBaseBlock.IdX, iEffectBaseBlock.IdY, iEffectData, DidSkillCount, iLayerObject.GetSkillData().SkillLevel);
						TimerController.Instance.AddTimer(t, OnEndSkillEffect, ead);
					}

				}

				switch (iEffectData.AttackType)
				{
					// meteo
					case "meteo":
						Vector2 temVect = ColorBlockManager.Instance.GetRandomMeteoPosID();
						// GetRandomMeteoPosID returns grid ids; multiplying by 100 turns them into
						// the landing position, while the ids themselves go into effectActionData
						// as the hit centre.
						Vector2 temPos = new Vector2(temVect.x * 100.0f, temVect.y * 100.0f);
						// Each meteo landing uses effect data 6, not the skill's own data, for its
						// hits and shake.
						AttackData.EFFECT_DATA effectToHit = AttackData.GetEffectDataBySkillData(6);
						EffectActionData effectActionData = new EffectActionData((int)temVect.x, (int)temVect.y, effectToHit, iDidSkillCount, iLayerObject.GetSkillData().SkillLevel);
						p.GetComponent<Meteo>().Show(true, iEffectBaseBlock.GetPos(), temPos, i, OnHitMeteo, effectActionData);
						break;
				}

				if (iEffectData.SeName != string.Empty)
				{
					SoundManager.Instance.PlaySe(iEffectData.SeName);
				}
			}
		}
	}

	/// <summary>
	/// Special attack on every enemy: the LargeMeteo particle's callback deals the damage, while
	/// timers add a sound at 0.5 s and a large shake at 3 s.
	/// </summary>
	public void AttackAll(SpMaster.SP_EFFECT iSpEffect, OnEndActionSkillEffect iOnEndActionSkillEffect)
	{
		SpEffect = iSpEffect;
		OnEndActionSkillEffectDelegate = iOnEndActionSkillEffect;
		ParticleManager.Instance.Play("LargeMeteo", new Vector2(300, 438), OnHitAndDeleteArrows);		
		TimerController.Instance.AddTimer(3.0f, BigShake2);
		TimerController.Instance.AddTimer(0.5f, PlayAttackAllSe);
	}

	private void PlayAttackAllSe(TimerController.TIMER iTimer)
	{
		SoundManager.Instance.PlaySe("SE43");
	}

	private void OnHitAndDeleteArrows()
	{
		// Damage is computed per enemy because the "hpper" type depends on each enemy's own HP.
		LayerObject[] allEnemys = LayerObjectManager.Instance.GetAllEnemys();
		bool isBuffable = true;
		for( int i = 0; i < allEnemys.Length; i++ )
		{
			int damage = 0;
			switch (SpEffect.type)
			{
				// attack all by attack
				case "attackallbyattack":
					int idx = ShimobeManager.Instance.GetCurrentUseSpShimobeIndex();
					// Percent of the sp user's summed attack: attack 2000 with value 150 gives
					// 3000.
					damage = (int)(ShimobeManager.Instance.GetSumAttack(idx, 1, false) * (float)SpEffect.value * 0.01f);
					break;

				// attack all by value
				case "attackallbyvalue":
					damage = SpEffect.value;
					break;

				// attack all by hp per
				case "attackallbyhpper":
					// HP-percent damage skips attack buffs; 20 percent of an enemy with 450 HP
					// gives 90.
					isBuffable = false;
					damage = (int)(allEnemys[i].HP * (float)SpEffect.value * 0.01f);
					break;

				default:
					break;
			}
			ColorBlock blcok = ColorBlockManager.Instance.GetBlockByID(allEnemys[i].IdX, allEnemys[i].IdY);
			AttackFromShimobe("arrow", blcok, damage, false, isBuffable);
		}
		// All the Attacked calls above come first, then AttackedReal resolves them and checks for
		// a wave kill; the end callback follows one second later.
		LayerObjectManager.Instance.AttackedReal(OnAttackedReal);
		TimerController.Instance.AddTimer(1.0f, OnWaitHitAndDeleteArrows);
	}

	/// <summary>
	/// Special attack on one random enemy. Damage is applied by the 2.5 s timer, the particle's own
	/// end callback resolves it and ends the effect, and a shake at 1 s and a sound at 0.3 s run
	/// alongside. iDelay and iShimobe are not read by this code.
	/// </summary>
	public void AttackRandomOne(SpMaster.SP_EFFECT iSpEffect, float iDelay, Shimobe iShimobe, OnEndActionSkillEffect iOnEndActionSkillEffect)
	{
		SpEffect = iSpEffect;
		OnEndActionSkillEffectDelegate = iOnEndActionSkillEffect;		
		TargetEnemy = LayerObjectManager.Instance.GetRandomEnemy();
		if (TargetEnemy != null)
		{
			Vector2 enemyPos = (Vector2)TargetEnemy.GetPos();
			int shimobeType = ShimobeManager.Instance.GetCurrentShimobeType();
			ParticleManager.Instance.Play("SingleAttack", enemyPos + new Vector2(0.0f, 50.0f), OnDeleteAttackRandomOne);
			TimerController.Instance.AddTimer(1.0f, BigShake);
			TimerController.Instance.AddTimer(2.5f, OnDeleteAttackRandomeOne);
			TimerController.Instance.AddTimer(0.3f, PlayAttackOneSe);
		}
		else
		{
			// With no enemy the effect ends at once; this path calls the delegate without a null
			// check.
			OnEndActionSkillEffectDelegate();
		}
	}

	private void PlayAttackOneSe(TimerController.TIMER iTimer)
	{
		SoundManager.Instance.PlaySe("SE42");
	}

	private void BigShake(TimerController.TIMER iTimer)
	{
		GameStage.Instance.Shake(32.0f, 0.0f, 10.0f);
	}

	private void BigShake2(TimerController.TIMER iTimer)
	{
		GameStage.Instance.Shake(50.0f, 0.0f, 8.0f);
	}

	/// <summary>
	/// Computes the single-target damage on its timer from SpEffect and TargetEnemy as stored by
	/// AttackRandomOne.
	/// </summary>
	private void OnDeleteAttackRandomeOne(TimerController.TIMER iTimer)
	{
		bool isBuffable = true;
		int damage = 0;
		switch (SpEffect.type)
		{
			// attack random one by attack
			case "attackrandomonebyattack":
				int idx = ShimobeManager.Instance.GetCurrentUseSpShimobeIndex();
				damage = (int)(ShimobeManager.Instance.GetSumAttack(idx, 1, false) * (float)SpEffect.value * 0.01f);
				break;

			// attack random one by value
			case "attackrandomonebyvalue":
				damage = SpEffect.value;
				break;

			// attack random one by hp per
			case "attackrandomonebyhpper":
				isBuffable = false;
				// Uses the target's current HP at the time the timer fires, not when it was
				// chosen.
				damage = (int)(TargetEnemy.GetHP() * (float)SpEffect.value * 0.01f);
				break;

			default:
				break;
		}
		// Non-HP-percent types add the current shimobe's "attackbuff" feature for single attacks
		// before dealing damage.
		if( isBuffable )
		{
			int shimobeIndex = ShimobeManager.Instance.GetCurrentShimobeIndex();
			damage = (int)ShimobeManager.Instance.GetEffectedValueByFeatureEffectType(shimobeIndex, "attackbuff", "single", damage);
		}
		ColorBlock blcok = ColorBlockManager.Instance.GetBlockByID(TargetEnemy.GetLayerObject().IdX, TargetEnemy.GetLayerObject().IdY);
		AttackFromShimobe("arrow", blcok, damage, false, isBuffable);
	}

	/// <summary>
	/// Called when the SingleAttack particle is deleted; resolves pending damage, then ends the
	/// effect one second later.
	/// </summary>
	private void OnDeleteAttackRandomOne()
	{
		LayerObjectManager.Instance.AttackedReal(OnAttackedReal);
		TimerController.Instance.AddTimer(1.0f, OnWaitHitAndDeleteAttackRandomeOne);
	}

	private void OnWaitHitAndDeleteAttackRandomeOne(TimerController.TIMER iTimer)
	{
		if (OnEndActionSkillEffectDelegate != null)
		{
			OnEndActionSkillEffectDelegate();
		}
	}

	/// <summary>
	/// Special drain: damages one random enemy and shows the damage flying back as player healing.
	/// Each branch ends with one call to the end delegate, either directly or after the heal lands
	/// via OnHitGotHealEffect.
	/// </summary>
	public void Drain(SpMaster.SP_EFFECT iSpEffect, OnEndActionSkillEffect iOnEndActionSkillEffect)
	{
		OnEndActionSkillEffectDelegate = iOnEndActionSkillEffect;
		Enemy enemy = LayerObjectManager.Instance.GetRandomEnemy();
		if (enemy != null)
		{
			int damage = 0;
			switch (iSpEffect.valuetype)
			{
				case "value":
					damage = iSpEffect.value;
					// Flat drain is capped at the enemy's HP: value 500 against 300 HP drains 300.
					if (damage > enemy.GetHP())
					{
						damage = enemy.GetHP();
					}
					break;

				case "per":
					// Percent drain is based on the player's MaxHP and is not capped: value 10
					// with MaxHP 1200 gives 120.
					damage = (int)(MyHP.Instance.MaxHP * iSpEffect.value * 0.01);
					break;
			}
			if (damage > 0)
			{
				ColorBlock blcok = ColorBlockManager.Instance.GetBlockByID(enemy.GetLayerObject().IdX, enemy.GetLayerObject().IdY);
				int actHeal = AttackFromShimobe("drain", blcok, damage, false, false);

				if (actHeal > 0)
				{
					GotHealManager.Instance.ShowGotHeal(enemy.GetPos(), actHeal, OnHitGotHealEffect);
				}
				else
				{
					OnEndActionSkillEffectDelegate();
				}
			}
			else
			{
				OnEndActionSkillEffectDelegate();
			}
		}
		else
		{
			OnEndActionSkillEffectDelegate();
		}
	}

	/// <summary>
	/// Enemy drain from NormalAttack: damages the player by iHealPoint and sends that amount as a
	/// heal effect to the enemy, which OnHitGotEnemyHealEffect applies on arrival. Returns false
	/// when nothing is drained or the effect cannot be shown.
	/// </summary>
	public bool DrainEnemy(LayerObject iTargetEnemy, int iHealPoint)
	{
		if (iHealPoint > 0)
		{
			int acrHeal = MyHP.Instance.Damage(AttackManager.HIT_TYPE.Normal, iHealPoint, -1);
			if( acrHeal > 0 )
			{
				return GotHealManager.Instance.ShowGotEnemyHeal(iTargetEnemy, acrHeal, OnHitGotEnemyHealEffect);
			}
		}
		return false;
	}

	/// <summary>
	/// Called when one meteo lands: schedules its hits at the landing cell, and when it is the last
	/// meteo still in flight, schedules the end callback after the last hit.
	/// </summary>
	private void OnHitMeteo(Meteo iMeteo, EffectActionData iEffectActionData)
	{
		WaitEndEffectCount--;

		int hitCount = iEffectActionData.EffectData.HitCount;
		int currentShimobeIndex = ShimobeManager.Instance.GetCurrentShimobeIndex();
		// hit count post bonus (exHitCount)
		hitCount = (int)ShimobeManager.Instance.GetEffectedValueByFeatureEffectType(currentShimobeIndex, "hitcountbonus", iEffectActionData.EffectData.AttackType.ToString(), hitCount);
		if (hitCount > 0)
		{
			// if meteo, effect is wait during hit count
			for (int j = 0; j < hitCount; j++)
			{
				float t = GetSkillEffectTime() + GameSettings.SKILL_MULTIHIT_TIME_OFFSET * j;
				EffectActionData ead = new EffectActionData(iEffectActionData.EffectIDX, iEffectActionData.EffectIDY, iEffectActionData.EffectData, DidSkillCount, iEffectActionData.SkillLevel);
				TimerController.Instance.AddTimer(t, OnActionSkillEffect, ead);
			}

			// if meteo, do not show impact effect
			if (WaitEndEffectCount == 0 && iEffectActionData.EffectData.AttackType == "meteo")	// meteo
			{
				float t = GetSkillDoneTime() + GameSettings.SKILL_MULTIHIT_TIME_OFFSET * (hitCount - 1);
				EffectActionData ead = new EffectActionData(iEffectActionData.EffectIDX, iEffectActionData.EffectIDY, iEffectActionData.EffectData, DidSkillCount, iEffectActionData.SkillLevel);
				TimerController.Instance.AddTimer(t, OnEndSkillEffect, ead);
			}
		}

		ParticleManager.Instance.Play("MeteoExplosion", iMeteo.transform.localPosition);
		AttackData.EFFECT_DATA effectToHit = AttackData.GetEffectDataBySkillData(6);
		GameStage.Instance.Shake(effectToHit.ShakeSize);
		SoundManager.Instance.PlaySe("SE_BOMB");
	}

	/// <summary>
	/// Magic type 8 breaks the skill object on the block; every other type adds a block sickness of
	/// that type.
	/// </summary>
	private void OnHitMagicToBlock(Magic iMagic)
	{
		ColorBlock cb = iMagic.TargetColorBlock;
		Vector2 toPoint = (Vector2)cb.GetPos();
		ParticleManager.Instance.Play("HitEffect_Me_Explosion", toPoint);
		if (iMagic.MagicType != 8)
		{
			ColorBlockManager.Instance.AddColorBlockSick(cb.IdX, cb.IdY, iMagic.MagicType);
		}
		else
		{
			LayerObjectManager.Instance.BrokenSkill(cb.IdX, cb.IdY);
		}
		OnHitAttack();
	}

	/// <summary>
	/// Type 0 deals HP damage scaled by the type matchup; types 1 to 4 add a one-level sickness
	/// whose third argument is MagicValue, unless the shimobe's shield blocks it.
	/// </summary>
	private void OnHitMagicToShimobe(Magic iMagic)
	{
		Shimobe toShimobe = iMagic.TargetShimobe;

		Vector2 toPoint = ShimobeManager.Instance.GetShimobeIconPosByPosIndex(toShimobe.PosIndex);
		ParticleManager.Instance.Play("HitEffect_Me_Explosion", toPoint);
		switch (iMagic.MagicType)
		{
			case 0:	// attack
				AttackManager.HIT_TYPE atkType = GetHitType(iMagic.FromType, toShimobe.ShimobeData.ShimobeType);
				MyHP.Instance.Damage(atkType, iMagic.MagicValue, toShimobe.PosIndex);
				break;

			case 1:	// poison
				if (!toShimobe.HasInvalidShield(Health.SICKTYPE_POISON))
				{
					toShimobe.MyHealth.AddSick(Health.SICKTYPE_POISON, 1, iMagic.MagicValue);					
				}
				break;

			case 2:// descare
				if (!toShimobe.HasInvalidShield(Health.SICKTYPE_PARALYZE))
				{
					toShimobe.MyHealth.AddSick(Health.SICKTYPE_PARALYZE, 1, iMagic.MagicValue);
				}
				break;

			case 3:// barrier
				if (!toShimobe.HasInvalidShield(Health.SICKTYPE_SLEEP))
				{
					toShimobe.MyHealth.AddSick(Health.SICKTYPE_SLEEP, 1, iMagic.MagicValue);
				}
				break;

			case 4:// babble
				if (!toShimobe.HasInvalidShield(Health.SICKTYPE_FORGET))
				{
					toShimobe.MyHealth.AddSick(Health.SICKTYPE_FORGET, 1, iMagic.MagicValue);
				}
				break;
		}
		GameUI.Instance.Shake(1.0f);
		toShimobe.OnHitAttack();

		OnHitAttack();
	}

	/// <summary>
	/// Types 0, 11, 12 and any unlisted type count their hit at once; type 9 counts it later in
	/// OnHealed, after the heal on the enemy is done.
	/// </summary>
	private void OnHitMagicToEnemy(Magic iMagic)
	{
		LayerObject toEnemy = iMagic.TargetEnemy;

		Vector2 toPoint = (Vector2)toEnemy.GetPos();
		int shimobeIndex = ShimobeManager.Instance.GetCurrentShimobeIndex();
		ParticleManager.Instance.Play("HitEffect_Me_Explosion", toPoint);
		switch (iMagic.MagicType)
		{
			case 9:
				toEnemy.Attacked(-1, "healfromenemy", iMagic.MagicValue, iMagic.FromType, false, iMagic.IsBuffable, true, null, 0.0f, 0, OnHealed);
				break;

			case 11:
				toEnemy.GetEnemy().IncBarrierLevel(1, iMagic.MagicOpt);
				LeftWaitHitCount--;
				if (OnHitDelegate != null)
				{
					OnHitDelegate();
				}
				break;

			case 0:
				toEnemy.Attacked(shimobeIndex, "normalsp", iMagic.MagicValue, iMagic.FromType, false, iMagic.IsBuffable, true, null, 1.0f);
				LeftWaitHitCount--;
				if (OnHitDelegate != null)
				{
					OnHitDelegate();
				}
				break;

			case 12:
				toEnemy.Attacked(shimobeIndex, "single", iMagic.MagicValue, iMagic.FromType, false, iMagic.IsBuffable, true, null, 1.0f);
				LeftWaitHitCount--;
				if (OnHitDelegate != null)
				{
					OnHitDelegate();
				}
				break;

			default:
				LeftWaitHitCount--;
				if (OnHitDelegate != null)
				{
					OnHitDelegate();
				}
				break;
		}
	}

	private void OnHealed()
	{
		LeftWaitHitCount--;
		if (OnHitDelegate != null)
		{
			OnHitDelegate();
		}
	}

	private void OnHealedEnemy()
	{
		LeftWaitHitCount--;
		if (OnHitDelegate != null)
		{
			OnHitDelegate();
		}
	}

	/// <summary>
	/// Shared end of every hit path: decrements the pending count and notifies the NormalAttack
	/// caller.
	/// </summary>
	private void OnHitAttack()
	{
		LeftWaitHitCount--;
		if (OnHitDelegate != null)
		{
			OnHitDelegate();
		}
	}

	private void OnDeleteAttack()
	{
		LeftWaitDeleteCount--;
		if (OnDeleteDelegate != null)
		{
			OnDeleteDelegate();
		}
	}

	private void OnHitBomb()
	{
		OnHitAttack();
	}

	private void OnShownCallWave(TimerController.TIMER iTimer)
	{
		// Opt0 must hold the List of enemies given to NormalAttack for "call".
		List<Wave.WAVE_ENEMY_DATA> wavedatas = Opt0 as List<Wave.WAVE_ENEMY_DATA>;
		SelectedTargets.Clear();

		for (int i = 0; i < wavedatas.Count; i++)
		{
			LayerObject layerObject = LayerObjectManager.Instance.GetRandomBlankLayerObject(wavedatas[i].isBoss, true, true, SelectedTargets);			
			if (layerObject != null)
			{
				SelectedTargets.Add(layerObject);
				layerObject.ChangeLayerObjectToEnemy(wavedatas[i]);
				// Only the first enemy reports completion, so a whole call counts as one hit
				// however many enemies fall.
				if (i == 0)
				{
					layerObject.StartFall(0.0f, OnCompleteFallNewEnemyAnimation);
				}
				else
				{
					layerObject.StartFall(0.0f, null);
				}
			}
			else
			{
				// If the first enemy finds no blank cell, completion is reported at once so the
				// caller is not left waiting.
				if(i == 0)
				{
					OnCompleteFallNewEnemyAnimation();
				}				
			}
		}
	}

	private void OnCompleteFallNewEnemyAnimation()
	{
		OnHitAttack();
		WaveManager.Instance.CheckAndShowEnemyInfo(false);
	}

	/// <summary>
	/// Hits every shimobe, shifts the sp turn by Opt0 and counts one hit.
	/// </summary>
	private void OnShownScreamWave(TimerController.TIMER iTimer)
	{
		ShimobeManager.Instance.OnHitAttackAll(0);
		ShimobeManager.Instance.ChangeSpTurn((int)Opt0);
		OnHitAttack();
	}

	/// <summary>
	/// Heals the player once the drain effect arrives, resolves the pending drain damage and ends
	/// the effect one second later.
	/// </summary>
	private void OnHitGotHealEffect(GotHeal iGotHeal)
	{
		MyHP.Instance.Recover(iGotHeal.HealPoint);
		LayerObjectManager.Instance.AttackedReal(OnAttackedReal);
		TimerController.Instance.AddTimer(1.0f, OnWaitHitAndDeleteDrain);
	}

	private void OnHitGotEnemyHealEffect(GotHeal iGotHeal)
	{
		LayerObject LayerObject = iGotHeal.TargetEnemy;
		LayerObject.Attacked(-1, "healfromenemy", iGotHeal.HealPoint, -1, false, false, true, null, 1.0f, 0, OnHealedEnemy);
	}

	/// <summary>
	/// Spreads block sickness around the centre stored in the timer. With include true the centre
	/// is a 2x2 footprint (offsets 0 and 1 from the centre); otherwise it is one cell. A cell is
	/// affected when its distance from any footprint cell is below range. A subtype of -1 picks a
	/// random sickness; the bomb-skill type breaks skill objects instead.
	/// </summary>
	private void OnShownAroundGas(TimerController.TIMER iTimer)
	{
		EnemyAttackData.ENEMYATTACK_DATA d = (EnemyAttackData.ENEMYATTACK_DATA)iTimer.Object;
		string[] vss = d.opt.Split(',');
		int t = d.attackSubType;
		if( t == -1 )
		{
			t = ColorBlockHealth.GetRandomColorBlockSickType();
		}

		if (vss.Length > 1)
		{
			float range = float.Parse(vss[0], CultureInfo.InvariantCulture);
			bool include = bool.Parse(vss[1]);
			List<int> aroundBlockIds = new List<int>();
			int aroundVal = include ? 2 : 1;

			// to colorblocksick! (idx,idy range)
			for (int y = 0; y < GameSettings.BLOCKCOUNT_Y; y++)
			{
				for (int x = 0; x < GameSettings.BLOCKCOUNT_X; x++)
				{
					for (int i = 0; i < aroundVal; i++)
					{
						for (int j = 0; j < aroundVal; j++)
						{
							float d2 = SGUtils.GetDistance(iTimer.EffectActionData.EffectIDX + j, iTimer.EffectActionData.EffectIDY + i, x, y);
							if (d2 < range)
							{
								// Cell (3, 2) maps to 2 * BLOCKCOUNT_X + 3; this index keeps a
								// cell that is near several footprint cells from being affected
								// twice.
								int vi = y * GameSettings.BLOCKCOUNT_X + x;
								if (!aroundBlockIds.Contains(vi))
								{
									aroundBlockIds.Add(vi);
									if (t != (int)LayerObject.LAYER_TYPE.BombSkill)
									{
										ColorBlockManager.Instance.AddColorBlockSick(x, y, t);
									}
									else
									{
										LayerObjectManager.Instance.BrokenSkill(x, y);
									}									
								}
							}
						}
					}
				}
			}
		}
		// The hit is counted even when the option had no range part and nothing was affected.
		OnHitAttack();
	}

	// timer functions
	private void OnWaitHitAndDeleteDrain(TimerController.TIMER iTimer)
	{
		if (OnEndActionSkillEffectDelegate != null)
		{
			OnEndActionSkillEffectDelegate();
		}
	}

	private void OnEndSkillEffect(TimerController.TIMER iTimer)
	{
		if (OnEndActionSkillEffectDelegate != null)
		{
			OnEndActionSkillEffectDelegate();
		}
	}

	/// <summary>
	/// Resolves one hit of a skill: builds the list of hit cells for the shape, sorts it
	/// nearest-first and deals damage, then applies any non-area effect. Base damage is basePower *
	/// (Power + PowerAdd * (SkillLevel - 1)) * rate * comboTurboRate; Power 100, PowerAdd 10 at
	/// level 3 gives 120 before the other factors.
	/// </summary>
	private void OnActionSkillEffect(TimerController.TIMER iTimer)	// skill to shimobe, enemys...
	{
		// chain power
		float basePower = ColorBlockManager.Instance.GetChainBlockBasePower();

		// combo power
		float comboTurboRate = GetComboBonusByCombo(iTimer.EffectActionData);

		AttackData.EFFECT_DATA effectData = iTimer.EffectActionData.EffectData;
		// Reset for each hit; AddSkillColData appends from this index.
		SkillColDataCount = 0;
		switch (effectData.ShapeData.ShapeType)
		{
			case 2: // circle
				for (int y = 0; y < GameSettings.BLOCKCOUNT_Y; y++)
				{
					for (int x = 0; x < GameSettings.BLOCKCOUNT_X; x++)
					{
						// damage rate
						float dist = SGUtils.GetDistance(iTimer.EffectActionData.EffectIDX, iTimer.EffectActionData.EffectIDY, x, y);
						float rate = 1.0f;
						float p = effectData.Size - 0.5f;
						// Together these accept every cell with dist <= Size + 0.5; with Size 2
						// that is up to 2.5 cells away.
						if (dist <= p || 1.0f - (dist - p) >= 0.0f)
						{
							#region damage drop
							// distance rate
							float distRate = effectData.ShapeData.DmgRate1 + (effectData.ShapeData.DmgRate2 - effectData.ShapeData.DmgRate1) * (dist / (effectData.Size + 0.5f));
							#endregion // damage drop

							if (distRate > 0.0f)
							{
								int value = (int)(basePower * ((effectData.Power + effectData.PowerAdd * (iTimer.EffectActionData.SkillLevel - 1)) * rate * distRate * comboTurboRate));

								// The per-distance rate goes into the AreaRate slot here, which
								// the deletion test below reads.
								AddSkillColData(x, y, value, dist, rate, distRate);
							}
						}
					}
				}

				// fill max
				for (int idx = SkillColDataCount; idx < SkillColDatas.Length; idx++)
				{
					// Unused slots get int.MaxValue so the sort puts them after every live entry.
					SkillColDatas[idx].Distance = int.MaxValue;
				}
				// sort
				System.Array.Sort(SkillColDatas, CompareByDistance);

				for (int idx = 0; idx < SkillColDataCount; idx++)
				{
					// Cells are hit nearest-first; only those with a distance rate above 0.6 also
					// delete their block.
					Instance.AttackFromShimobe(effectData.AttackType, ColorBlockManager.Instance.GetBlockByID(SkillColDatas[idx].IdX, SkillColDatas[idx].IdY),
						SkillColDatas[idx].Damage, SkillColDatas[idx].AreaRate > 0.6f, true, SkillColDatas[idx].IsWeakPoint);
				}
				break;

			case 3: // row column cross
				// Half width of the band, truncated: Size 3 gives size 1, a three-row band; Size 1
				// gives 0 and no cells at all.
				int size = (int)(effectData.Size / 2);
				if (effectData.Rotation == 0.0f)
				{
					// row
					for (int y = iTimer.EffectActionData.EffectIDY - size; y < iTimer.EffectActionData.EffectIDY + size + 1; y++)
					{
						if (y >= 0 && y < GameSettings.BLOCKCOUNT_Y && size > 0)
						{							
							int dmgId = Mathf.Abs(y - iTimer.EffectActionData.EffectIDY);
							if( dmgId <= effectData.Size )
							{
								#region damage drop
								// dmgId / size is integer division, so rt stays DmgRate1 for every
								// row inside the band and becomes DmgRate2 only at the outer edge.
								float rt = effectData.ShapeData.DmgRate1 - (effectData.ShapeData.DmgRate1 - effectData.ShapeData.DmgRate2) * (dmgId / size);								
								#endregion // damage drop
								if (rt > 0.0f)
								{
									int pw = (int)(basePower * (effectData.Power + effectData.PowerAdd * (iTimer.EffectActionData.SkillLevel - 1)) * rt * comboTurboRate);

									for (int x = 0; x < GameSettings.BLOCKCOUNT_X; x++)
									{
										float d = SGUtils.GetDistance(iTimer.EffectActionData.EffectIDX, iTimer.EffectActionData.EffectIDY, x, y);
										AddSkillColData(x, y, pw, d, rt, 0.0f);
									}
								}
							}
						}
					}

					// column
					for (int x = iTimer.EffectActionData.EffectIDX - size; x < iTimer.EffectActionData.EffectIDX + size + 1; x++)
					{
						if (x >= 0 && x < GameSettings.BLOCKCOUNT_X && size > 0)
						{							
							int dmgId = Mathf.Abs(x - iTimer.EffectActionData.EffectIDX);
							if( dmgId <= effectData.Size )
							{
								#region damage drop
								float rt = effectData.ShapeData.DmgRate1 - (effectData.ShapeData.DmgRate1 - effectData.ShapeData.DmgRate2) * (dmgId / size);
								#endregion // damage drop
								int pw = (int)(basePower * (effectData.Power + effectData.PowerAdd * (iTimer.EffectActionData.SkillLevel - 1)) * rt * comboTurboRate);
								for (int y = 0; y < GameSettings.BLOCKCOUNT_Y; y++)
								{
									float d = SGUtils.GetDistance(iTimer.EffectActionData.EffectIDX, iTimer.EffectActionData.EffectIDY, x, y);
									AddSkillColData(x, y, pw, d, rt, 0.0f);
								}
							}
						}
					}
				}
				else
				{
					// right down
					for( int i = -size; i < size + 1 && size > 0; i++ )
					{
						for( int j = 0; j < GameSettings.BLOCKCOUNT_X; j++ )
						{
							// down
							int ptnY = iTimer.EffectActionData.EffectIDY - iTimer.EffectActionData.EffectIDX + j + i;
							if( (ptnY) >= 0 && (ptnY) < GameSettings.BLOCKCOUNT_Y )
							{
								int dmgId = Mathf.Abs(i);
								if( dmgId <= effectData.Size )
								{
									#region damage drop
									float rt = effectData.ShapeData.DmgRate1 - (effectData.ShapeData.DmgRate1 - effectData.ShapeData.DmgRate2) * (dmgId / size);
									#endregion // damage drop
									int pw = (int)(basePower * (effectData.Power + effectData.PowerAdd * (iTimer.EffectActionData.SkillLevel - 1)) * rt * comboTurboRate);
									float d = SGUtils.GetDistance(iTimer.EffectActionData.EffectIDX, iTimer.EffectActionData.EffectIDY, j, ptnY);
									AddSkillColData(j, ptnY, pw, d, rt, 0.0f);
								}
							}

							// up
							ptnY = iTimer.EffectActionData.EffectIDY + iTimer.EffectActionData.EffectIDX - j + i;
							if ((ptnY) >= 0 && (ptnY) < GameSettings.BLOCKCOUNT_Y)
							{
								int dmgId = Mathf.Abs(i);
								if( dmgId <= effectData.Size )
								{
									#region damage drop
									float rt = effectData.ShapeData.DmgRate1 - (effectData.ShapeData.DmgRate1 - effectData.ShapeData.DmgRate2) * (dmgId / size);
									#endregion // damage drop
									int pw = (int)(basePower * (effectData.Power + effectData.PowerAdd * (iTimer.EffectActionData.SkillLevel - 1)) * rt * comboTurboRate);
									float d = SGUtils.GetDistance(iTimer.EffectActionData.EffectIDX, iTimer.EffectActionData.EffectIDY, j, ptnY);
									AddSkillColData(j, ptnY, pw, d, rt, 0.0f);
								}
							}
						}
					}
				}

				// fill max
				for (int idx = SkillColDataCount; idx < SkillColDatas.Length; idx++)
				{
					SkillColDatas[idx].Distance = int.MaxValue;
				}
				// sort
				System.Array.Sort(SkillColDatas, CompareByDistance);

				for (int idx = 0; idx < SkillColDataCount; idx++)
				{
					// The cross shapes store rt in DistRate, so cells with a rate above 0.5 delete
					// their block.
					Instance.AttackFromShimobe(effectData.AttackType, ColorBlockManager.Instance.GetBlockByID(SkillColDatas[idx].IdX, SkillColDatas[idx].IdY),
						SkillColDatas[idx].Damage, SkillColDatas[idx].DistRate > 0.5f, true, SkillColDatas[idx].IsWeakPoint);
				}
				break;
		}

		// not area skill
		switch (effectData.AttackType)
		{
			// heal
			case "heal":
				// Heal recovers player HP with the same power formula, without distance falloff.
				int val = (int)(basePower * (effectData.Power + effectData.PowerAdd * (iTimer.EffectActionData.SkillLevel - 1)) * 1.0f * comboTurboRate);
				MyHP.Instance.Recover(val);

				for( int y = iTimer.EffectActionData.EffectIDY - 1; y <= iTimer.EffectActionData.EffectIDY + 1; y++ )
				{
					if (y >= 0 && y < GameSettings.BLOCKCOUNT_Y)
					{
						for( int x = iTimer.EffectActionData.EffectIDX - 1; x <= iTimer.EffectActionData.EffectIDX + 1; x++ )
						{
							if( x >= 0 && x < GameSettings.BLOCKCOUNT_X )
							{
								// The 3x3 cells around the centre get zero-damage "heal" attacks
								// without deleting their blocks.
								Instance.AttackFromShimobe(effectData.AttackType, ColorBlockManager.Instance.GetBlockByID(x, y), 0, false, false);
							}
						}
					}
				}
				break;
		}
	}

	/// <summary>
	/// Appends a hit cell, with damage of at least 1. A boss covers several cells, so only its
	/// first cell gets an entry; a later cell only replaces that entry's damage and weak-point flag
	/// when it deals more. Boss cells that are not weak points are first scaled by
	/// NOT_WEAKPOINT_DAMAGERATE.
	/// </summary>
	private void AddSkillColData(int iXId, int iYId, int iDamage, float iDist, float iDistRate, float iAreaRate)
	{
		if (iDamage < 1)
		{
			iDamage = 1;
		}

		Enemy enemy = LayerObjectManager.Instance.GetLayerObject(iXId, iYId).GetEnemy();

		bool isContinue = false;
		bool isWeakPoint = false;
		if (enemy != null && enemy.GetIsBoss())
		{
			if (enemy.GetIsExistWeakPoint())
			{
				if (!enemy.GetIsWeakPointByBlockXY(iXId, iYId))
				{
					iDamage = (int)(iDamage * GameSettings.NOT_WEAKPOINT_DAMAGERATE);
				}
				else
				{
					isWeakPoint = true;
				}
			}

			// overlap boss check.
			for (int idx = 0; idx < SkillColDataCount; idx++)
			{
				Enemy temEnemy = LayerObjectManager.Instance.GetLayerObject(SkillColDatas[idx].IdX, SkillColDatas[idx].IdY).GetEnemy();
				if (enemy == temEnemy)
				{
					isContinue = true;	// skip
					if (iDamage > SkillColDatas[idx].Damage)
					{
						SkillColDatas[idx].Damage = iDamage;
						SkillColDatas[idx].IsWeakPoint = isWeakPoint;
					}
					break;
				}
			}
		}

		if (!isContinue)
		{
			// add new
			SkillColDatas[SkillColDataCount].Initialize((int)(iDist * 100.0f), iXId, iYId, iDistRate, iAreaRate, iDamage, isWeakPoint);
			SkillColDataCount++;
		}
	}

	/// <summary>
	/// Combo 0 or 1 gives 1.0; combo 2 gives SKILL_COMBO_BONUSRATE and each further combo adds
	/// SKILL_COMBO_ADD_BONUSRATE, capped at SKILL_COMBO_MAX_BONUSRATE. Combo 4 gives the base rate
	/// plus twice the step.
	/// </summary>
	private float GetComboBonusByCombo(EffectActionData iEffectActionData)
	{
		int combo = iEffectActionData.Combo;
		float comboTurboRate = 1.0f;
		if (combo > 1)
		{
			comboTurboRate = GameSettings.SKILL_COMBO_BONUSRATE + ((combo - 2) * GameSettings.SKILL_COMBO_ADD_BONUSRATE);
			if (comboTurboRate > GameSettings.SKILL_COMBO_MAX_BONUSRATE)
			{
				comboTurboRate = GameSettings.SKILL_COMBO_MAX_BONUSRATE;
			}
		}
		
		return comboTurboRate;
	}

	/// <summary>
	/// Ascending by Distance; unused slots hold int.MaxValue and sort last.
	/// </summary>
	private int CompareByDistance(SKILL_COL_DATA iData1, SKILL_COL_DATA iData2)
	{
		return iData1.Distance - iData2.Distance;
	}


	// do screamwave
	public void DoMyScream(SpMaster.SP_EFFECT iSpEffect)
	{
		LayerObject[] allEnemys = LayerObjectManager.Instance.GetAllEnemys();
		int shimobeIndex = ShimobeManager.Instance.GetCurrentShimobeIndex();
		int val = iSpEffect.value;
		for (int i = 0; i < allEnemys.Length; i++)
		{
			ColorBlock blcok = ColorBlockManager.Instance.GetBlockByID(allEnemys[i].IdX, allEnemys[i].IdY);
			LayerObjectManager.Instance.GetLayerObject(blcok.IdX, blcok.IdY).Attacked(shimobeIndex, "scream", 0, -1, true, false, true, null, 1.0f, val);
		}
	}

	/// <summary>
	/// Inflicts one sickness on every enemy, with its type parsed from subtype, its level from
	/// skilllevel and its turn count from value; a new array is built for each enemy.
	/// </summary>
	public void DoSuperGas(SpMaster.SP_EFFECT iSpEffect)
	{
		LayerObject[] allEnemys = LayerObjectManager.Instance.GetAllEnemys();
		int shimobeIndex = ShimobeManager.Instance.GetCurrentShimobeIndex();
		for (int i = 0; i < allEnemys.Length; i++)
		{
			ColorBlock blcok = ColorBlockManager.Instance.GetBlockByID(allEnemys[i].IdX, allEnemys[i].IdY);
			Health.Sick[] sick = new Health.Sick[] { new Health.Sick { ShimobeIndex = -1, Type = int.Parse(iSpEffect.subtype), Has = true, Level = iSpEffect.skilllevel, Turn = iSpEffect.value } };
			LayerObjectManager.Instance.GetLayerObject(blcok.IdX, blcok.IdY).Attacked(shimobeIndex, "supergas", 0, -1, true, false, true, sick);
		}
	}

	public void DoSkillLevelUp(int iIncLevel, int iShimobeIndex)
	{
		LayerObjectManager.Instance.SkillLevelUp(iIncLevel, iShimobeIndex);
	}

	/// <summary>
	/// Clears sickness from up to iCount random blocks of type iType. The list is shuffled only
	/// when there are more blocks than will be cleared; otherwise all of them are cleared in list
	/// order.
	/// </summary>
	public void DoBreakSickBlock(int iType, int iCount)
	{
		List<ColorBlock> sickedBlocks = ColorBlockManager.Instance.GetSickColorBlocks(iType);

		// シャッフル
		int count = iCount;
		if(count < sickedBlocks.Count)
		{
			int n = sickedBlocks.Count;
			while (n > 1)
			{
				n--;
				// UnityEngine.Random.Range with int arguments excludes the maximum, so k is in
				// 0..n, as this swap shuffle needs.
				int k = UnityEngine.Random.Range(0, n + 1);
				ColorBlock temblock = sickedBlocks[k];
				sickedBlocks[k] = sickedBlocks[n];
				sickedBlocks[n] = temblock;
			}
		}

		// 先頭x個解除
		for (int i = 0; i < count; i++)
		{
			if (i < sickedBlocks.Count)
			{
				sickedBlocks[i].ColorBlockHealth.RecoverSick();
				ParticleManager.Instance.Play("HealSickBlock", sickedBlocks[i].GetPos());
			}
		}
	}

	public bool GetIsExistSpecificSickBlock(SpMaster.SP_EFFECT iSpEffect)
	{
		List<ColorBlock> sickedBlocks = ColorBlockManager.Instance.GetSickColorBlocks(int.Parse(iSpEffect.subtype));
		return sickedBlocks.Count > 0;
	}

	public bool GetIsExistSickBlock()
	{
		List<ColorBlock> sickedBlocks = ColorBlockManager.Instance.GetSickColorBlocks();
		return sickedBlocks.Count > 0;
	}

	/// <summary>
	/// Counts blocks under sickness type 99.
	/// </summary>
	public bool GetIsExistHeardBlock()
	{
		List<ColorBlock> sickedBlocks = ColorBlockManager.Instance.GetSickColorBlocks(99);
		return sickedBlocks.Count > 0;
	}

	/// <summary>
	/// Destroys up to iSpEffect.count bombs, chosen at random by the same shuffle as
	/// DoBreakSickBlock when more bombs exist than the count.
	/// </summary>
	public void DoBreakBomb(SpMaster.SP_EFFECT iSpEffect)
	{
		List<LayerObject> bombs = LayerObjectManager.Instance.GetAllBombs();

		// シャッフル
		int count = iSpEffect.count;
		if(count < bombs.Count)
		{
			int n = bombs.Count;
			while (n > 1)
			{
				n--;
				int k = UnityEngine.Random.Range(0, n + 1);
				LayerObject temblock = bombs[k];
				bombs[k] = bombs[n];
				bombs[n] = temblock;
			}
		}

		// 先頭x個解除
		for (int i = 0; i < count; i++)
		{
			if (i < bombs.Count)
			{
				bombs[i].DeathBomb();
			}
		}
	}

	public bool GetIsExistBoms(SpMaster.SP_EFFECT iSpEffect)
	{
		List<LayerObject> bombs = LayerObjectManager.Instance.GetAllBombs();
		return bombs.Count > 0;
	}


	private void OnWaitHitAndDeleteArrows(TimerController.TIMER iTimer)
	{
		if (OnEndActionSkillEffectDelegate != null)
		{
			OnEndActionSkillEffectDelegate();
		}
	}

	private void OnAttackedReal()
	{
		WaveManager.Instance.CheckKilledAll();
	}

	/// <summary>
	/// Delay before the first hit, shorter by SKILL_EFFECT_TIME_OFFSET for each earlier skill in
	/// the chain but never below SKILL_EFFECT_TIME_MIN; DidSkillCount 1 gives
	/// SKILL_EFFECT_TIME_DEF.
	/// </summary>
	private float GetSkillEffectTime()
	{
		float time = GameSettings.SKILL_EFFECT_TIME_DEF - GameSettings.SKILL_EFFECT_TIME_OFFSET * (DidSkillCount - 1);
		if (time < GameSettings.SKILL_EFFECT_TIME_MIN)
		{
			time = GameSettings.SKILL_EFFECT_TIME_MIN;
		}
		return time;
	}

	/// <summary>
	/// Delay before the end callback, shrinking with DidSkillCount in the same way down to
	/// SKILL_DONE_TIME_MIN.
	/// </summary>
	private float GetSkillDoneTime()
	{
		float time = GameSettings.SKILL_DONE_TIME_DEF - GameSettings.SKILL_DONE_TIME_OFFSET * (DidSkillCount - 1);
		if (time < GameSettings.SKILL_DONE_TIME_MIN)
		{
			time = GameSettings.SKILL_DONE_TIME_MIN;
		}
		return time;
	}


	// shimobe type matching
	public static HIT_TYPE GetHitType(int iFromType, int iToType)
	{
		if (iFromType == -1 || iToType == -1)
		{
			return HIT_TYPE.Normal;
		}

		for (int i = 0; i < GameSettings.MATCH_SHIMOBE_TYPES.Length; i++)
		{
			if (GameSettings.MATCH_SHIMOBE_TYPES[i][0] == iFromType && GameSettings.MATCH_SHIMOBE_TYPES[i][1] == iToType)
			{
				return HIT_TYPE.Critical;
			}
			else if (GameSettings.MATCH_SHIMOBE_TYPES[i][1] == iFromType && GameSettings.MATCH_SHIMOBE_TYPES[i][0] == iToType)
			{
				return HIT_TYPE.Guard;
			}
		}
		return HIT_TYPE.Normal;
	}

	#endregion // method
}
