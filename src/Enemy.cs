/*
 * Runs one on-board enemy's display and turn logic. Initialize finds the HP bars, countdown
 * number, barrier, weak point and sick particles under the parent by fixed child names.
 * InitializeEnemy then fills them from a wave enemy record, and every later change to countdown,
 * sicks, barrier, anger or weak point is written back into that record. The owner calls NextTurn
 * to step the countdown and StartMyTurn to act: when the countdown is at zero the current attack
 * pattern runs step by step through timers and hit callbacks, and the end of the turn is reported
 * once through the delegate given to StartMyTurn. UpdateGameManager, called every frame, animates
 * HP bar drain and refill, barrier shake and a deferred end of turn, while NextWave moves a boss
 * to its next HP wave and jumps it to a blank cell.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using NetLog;

/// <summary>
/// A plain class rather than a component: its owner creates it with the parent SubLayerObject, must
/// call Initialize before InitializeEnemy, and must forward frame ticks through UpdateGameManager
/// for any bar, shake or deferred end-of-turn work to happen.
/// </summary>
public class Enemy {

	/// <summary>
	/// Trigger names passed to SetTrigger on the enemy image's Animator; each must match a trigger
	/// parameter in that Animator or the call has no visible effect.
	/// </summary>
	private const string ANIMATION_TRIGGER_RESCUEUFO		= "RescueUFO";
	private const string ANIMATION_TRIGGER_IDLE				= "Idle";
	private const string ANIMATION_TRIGGER_ATTACK			= "Attack";
	private const string ANIMATION_TRIGGER_DAMAGE			= "Damage";
	private const string ANIMATION_TRIGGER_DEATH			= "Death";
	private const string ANIMATION_TRIGGER_SLEEP			= "Sleep";
	private const string ANIMATION_TRIGGER_PARALYZE			= "Paralyze";
	private const string ANIMATION_TRIGGER_ESCAPE			= "Escape";
	private const string ANIMATION_TRIGGER_SCREAM			= "Scream";

	/// <summary>
	/// Triggers for the Animator on the barrier image, not the enemy image; Attacked fires the
	/// reflect one when an attack does not match the barrier's type.
	/// </summary>
	private const string ANIMATION_TRIGGER_BARRIER_REFRECT	= "refrect";
	private const string ANIMATION_TRIGGER_BARRIER_HIDE		= "hide";

	private const string BARRIERMARK_ANIMATION_DEFAULT		= "Default";
	private const string BARRIERMARK_ANIMATION_LASOR		= "Lasor";

	/// <summary>
	/// Barrier attack type that SetBarrier swaps for a concrete type from
	/// AttackData.GetRandomBarrierType and writes back, so the random pick is made once and then
	/// kept.
	/// </summary>
	private const string BARRIERTYPE_RANDOM					= "random";

	/// <summary>
	/// Display categories for attacks; GetAttackPtnByAttackId maps an attack type and subtype to
	/// one, and the values are cast to int for the attack pattern balloon, so the order of members
	/// is part of what the balloon receives.
	/// </summary>
	public enum ATTACKPTN {
		normal,
		heal,
		sicktoshimobe,
		sicktoblock,
		bomb,
		call,
		scream,
		escape,
		shield,
		drain,
		attackskill,
	};

    private SubLayerObject											Parent;
	private GameObject												EnemyImage;
	private SpriteEx												EnemyHPBar;
	private SpriteEx												EnemyHPBarNext;
	private SpriteEx												EnemyHPBarRed;
	private int														EnemyAttackCountDown;
	/// <summary>
	/// Index of the attack pattern within the current wave; set to 0 by InitializeEnemy and
	/// InitializeNextWaveAttack, and incremented by NextAttack once every entry of a pattern has
	/// run.
	/// </summary>
	private int														EnemyAttackCycle;
	private GameObject												AttachEnemyImage;
	private GameObject												AttachEnemyImageGlow;
	/// <summary>
	/// The number shown by this sprite is the real turn counter: code reads the current count back
	/// with GetNumber and writes it only through SetEnemyAttackCountDown.
	/// </summary>
	private NumberSpriteCountDown									NumberSpriteEnemyAttackCountDown;
	private Animator												EnemyAnimator;
	private GameObject												EnemyOptionObjects;
	private GameObject												WeakPoint;
	private GameObject												Barrier;
	private GameObject												BarrierImage;
	private GameObject												BarrierMarkImage;
	private GameObject												BarrierMarkImageLasor;
	public NumberSprite												BarrierLevelNumberSprite;
	private GameObject												Babarrier;
	private SpriteRenderer											TypeSprite;
	private AttackPtnBalloon										AttackPtnBalloon;

	/// <summary>
	/// -1 means no barrier. Type 0 lets every attack through to the barrier, types 1 and 2 let
	/// through only a matching attack type or a barrier typed "bubble", and type 2 also shows the
	/// babarrier object.
	/// </summary>
	private int														BarrierType;
	private string													BarrierAttackType;
	/// <summary>
	/// Never left below 0: SetBarrierLevel clamps it to 0 and clears the barrier type when a level
	/// drops to zero or less.
	/// </summary>
	private int														BarrierLevel;
	/// <summary>
	/// Shake state for the barrier image: ShakeBarrier sets it and UpdateGameManager shrinks the
	/// size each frame until it passes zero.
	/// </summary>
	private bool													IsShakeBarrier;
	private float													ShakeBarrierSize;

	private static Vector2 ENEMYIMAGE_ORGPOS		= new Vector2( 0f, -20f );
	/// <summary>
	/// Four local positions in a 2x2 layout: index % 2 picks the column (-50 or 50) and index / 2
	/// the row (-12 or 88). GetIsWeakPointByBlockXY uses the same split on board cells, so index 3
	/// is the upper-right position and one cell right and one down from the enemy's cell.
	/// </summary>
	private static Vector2[] WEAKPOINT_POS			= { new Vector2( -50f, -12f ), new Vector2( 50f, -12f ), new Vector2( -50f, 88f ), new Vector2( 50f, 88f ) };
	/// <summary>
	/// Effect offsets added to the parent position for the barrier ring effect; entry 0 is used for
	/// normal enemies and entry 1 for bosses.
	/// </summary>
	private static Vector3[] BARRIER_EFFECT_OFFSET	= { new Vector3( 0f, 35f, 0f ), new Vector3( 0f, 81f, 0f ) };

	private Health													Health;

	private bool													IsDamageAnimation;
	/// <summary>
	/// Frames to wait before a bar animation starts. AttackedReal and Heal set it to 2 and
	/// UpdateGameManager decrements it after its checks, so the third update after the call is the
	/// first one that moves a bar.
	/// </summary>
	private int														DamageAnimationWaitCount;
	public delegate void OnAttackedReal();
	/// <summary>
	/// Set by AttackedReal and invoked once, when the red damage bar has drained to zero in
	/// UpdateGameManager.
	/// </summary>
	public OnAttackedReal											OnAttackedRealDelegate;

	private bool													IsHealAnimation;
	public delegate void OnHealed();
	public OnHealed													OnHealedDelegate;
	/// <summary>
	/// HP fraction that the green bar grows toward during a heal animation; Heal sets it from hp /
	/// maxHp.
	/// </summary>
	private float													TargetHealedScale;

	public delegate void OnEndTurn();
	/// <summary>
	/// Set by StartMyTurn; EndTurn invokes it at most once per turn because it checks and sets
	/// IsEndMyTurn first.
	/// </summary>
	private OnEndTurn												OnEndTurnDelegate;
	
	private EnemyData.ENEMY_DATA									MyEnemyData;

	private GameObject												SickEffect;
	private ParticleSystem[]										SickEffects;

	/// <summary>
	/// The attack pattern for the current cycle and the per-entry attack records looked up from its
	/// attackData ids. Both are indexed by AttackIndex, so NextEnemyAttackData must have at least
	/// as many entries as NextAttackData.attackData.
	/// </summary>
	private EnemyData.ENEMY_ATTACK_PATTERN							NextAttackData;
	private EnemyAttackData.ENEMYATTACK_DATA[]						NextEnemyAttackData;
	private int														AttackIndex;
	/// <summary>
	/// WaitAttackedCount is how many more times the current entry repeats; WaitHitAttackCount is
	/// how many hit callbacks are still due from the attack in flight.
	/// </summary>
	private int														WaitAttackedCount;
	private int														WaitHitAttackCount;

	public Wave.WAVE_ENEMY_DATA										WaveEnemyData { get; private set; }

	/// <summary>
	/// Set true by EndTurn and cleared by NextTurn, so it tells the owner whether this enemy has
	/// finished acting in the current turn.
	/// </summary>
	public bool														IsEndMyTurn { get; private set; }

	/// <summary>
	/// When set, the next UpdateGameManager call ends the turn; StartMyTurn uses it when the enemy
	/// cannot or need not attack, so the end callback runs on a later frame rather than inside
	/// StartMyTurn.
	/// </summary>
	private bool													IsWaitEndTurn;
	private bool													IsMyTurn;

	private bool													IsEscaped;
	private bool													IsAlive;
	/// <summary>
	/// Lets only the first scream add to the countdown; it is cleared only when
	/// ResetEnemyAttackCountDown redraws the countdown from a two-value turn range.
	/// </summary>
	private bool													IsHitScreamTurn;

	public int														EnemyType { get; private set; }

	private bool													IsAngry;
	private bool													IsHitChangeWeakPointAttack;
	private InvalidSickShields										MyInvalidSickShields;
	/// <summary>
	/// Index of the current HP wave, used for both WaveEnemyData.weveEnemyWaveData and
	/// MyEnemyData.enemyWaveData; a boss advances it in NextWave.
	/// </summary>
	private int														WaveIndex;

	public delegate void OnShownBossBalloon();
	private OnShownBossBalloon										OnShownBossBalloonDelegate;
	
	public Enemy(SubLayerObject iParent) {
		Parent = iParent;

		// Health is created once here and reused; InitializeEnemy re-initializes it with this
		// enemy's sick callbacks for each new wave enemy.
		Health = new Health( false );
		IsAngry			= false;
	}
	
	/// <summary>
	/// Binds the scene objects this class drives. All children looked up here except WeakPoint are
	/// required: FindChild returns null for a missing name and the following .gameObject or
	/// GetComponent call then throws.
	/// </summary>
	public void Initialize( int iType, InvalidSickShields iInvalidSickShields ) {
		IsDamageAnimation		= false;
		DamageAnimationWaitCount = 0;
		IsHealAnimation			= false;
		IsWaitEndTurn			= false;
		IsAlive					= true;
		IsAngry					= false;
		MyInvalidSickShields	= iInvalidSickShields;

        EnemyOptionObjects		= Parent.transform.FindChild( "option" ).gameObject;
		if( Parent.transform.FindChild( "WeakPoint" ) != null ) {
			WeakPoint			= Parent.transform.FindChild( "WeakPoint" ).gameObject;
		}

		GameObject EnemyHPObject	= EnemyOptionObjects.transform.FindChild("enemyhp").gameObject;

		EnemyHPBar				= EnemyHPObject.transform.FindChild("bar_enemy").GetComponent<SpriteEx>();
		EnemyHPBar.SetPivot( 1 );
		// Only type 3 binds the next-wave HP bar; InitializeEnemy and ResetHPBarColor use that bar
		// for bosses, so a boss enemy needs to have been initialized with type 3.
		if( iType == 3 ) {
			EnemyHPBarNext		= EnemyHPObject.transform.FindChild("bar_enemy_next").GetComponent<SpriteEx>();
			EnemyHPBarNext.SetPivot( 1 );
		}
		EnemyHPBarRed			= EnemyHPObject.transform.FindChild("bar_enemyRed").GetComponent<SpriteEx>();
		EnemyHPBarRed.SetPivot( 1 );

		EnemyImage				= Parent.transform.FindChild("EnemyImage").gameObject;
		// Routes the image's animation-end events back here; the death and escape timers later
		// invoke these same delegates.
		EnemyImage.GetComponent<EnemyAnimation>().OnShownEnemyDeathAnimationDelegate	= new EnemyAnimation.OnShownEnemyDeathAnimation( OnCompleteEnemyDeathAnimation );
		EnemyImage.GetComponent<EnemyAnimation>().OnShownEnemyEscapeAnimationDelegate	= new EnemyAnimation.OnShownEnemyEscapeAnimation( OnCompleteEnemyEscapeAnimation );
		EnemyImage.GetComponent<EnemyAnimation>().OnStartEnemyIdleAnimationDelegate		= new EnemyAnimation.OnStartEnemyIdleAnimation( OnStartEnemyIdleAnimation );

		EnemyAnimator			= EnemyImage.GetComponent<Animator>();

		TypeSprite				= EnemyHPObject.transform.FindChild("TypeIcon").GetComponent<SpriteRenderer>();
		TypeSprite.gameObject.SetActive( false );

		AttackPtnBalloon		= EnemyHPObject.transform.FindChild("AttackPtnBalloon").GetComponent<AttackPtnBalloon>();

		AttachEnemyImage		= EnemyImage.transform.FindChild("AttachEnemyImage").gameObject;
		AttachEnemyImageGlow	= EnemyImage.transform.FindChild("AttachEnemyImageGlow").gameObject;
		NumberSpriteEnemyAttackCountDown = EnemyOptionObjects.transform.FindChild("NumberSpriteCountDown").GetComponent<NumberSpriteCountDown>();

		Barrier					= EnemyOptionObjects.transform.FindChild("barrier").gameObject;
		BarrierImage			= Barrier.transform.FindChild("barrierImage").gameObject;
		BarrierMarkImage		= BarrierImage.transform.FindChild("barrierMark/barrierMarkImage").gameObject;
		BarrierMarkImageLasor	= BarrierImage.transform.FindChild("barrierMark/barrierMarkImageLasor").gameObject;
		Babarrier				= BarrierImage.transform.FindChild("babarrier").gameObject;
		BarrierLevelNumberSprite	= BarrierImage.transform.FindChild("barrierLevel").GetComponent<NumberSprite>();
		BarrierLevelNumberSprite.Initialize( SpriteResourceManager.Instance.NumbersSpriteGP0Heal, false, NumberSprite.ADJUST_CENTER, false );

		SickEffect				= Parent.transform.FindChild("SickEffect").gameObject;
		// One particle system per sick type; ShowSickEffect and HideSickEffect index this array by
		// Sick.Type, so sick types must stay within 0 to 3.
		SickEffects				= new ParticleSystem[ 4 ];
		for( int intCnt = 0; intCnt < 4; intCnt++ ) {
			SickEffects[ intCnt ] = SickEffect.transform.FindChild("SickEffect" + intCnt).GetComponent<ParticleSystem>();
		}
		HideAllSickEffect();
	}

	/// <summary>
	/// ゲームマネージャーの登録から外すときに呼ばれます
	/// 従って、ゲームマネージャー登録時にInitializeされます
	/// ゲームマネージャーから登録を外すときにFinalizeManagerが呼ばれるので、ゲームオブジェクトを使わないように
	/// 登録しているはずのゲームオブジェクトはActiveメソッドで、登録を外したときはFinalizeManagerで行います
	/// </summary>
	public void FinalizeManager() {
		HideAllSickEffect();
	}
	
	public void UpdateGameManager( float iDeltaTime ) {
		if( IsDamageAnimation && DamageAnimationWaitCount == 0 ) {
			// The red bar shrinks by ENEMY_HPBARRED_SCALE_OFFSET per second; with a rate of 2, a
			// red bar at 0.5 reaches zero after 0.25 s, which clamps it and fires the attacked
			// delegate once.
			float EnemyHPScale		= EnemyHPBarRed.GetScale() - iDeltaTime * GameSettings.ENEMY_HPBARRED_SCALE_OFFSET;
			if( EnemyHPScale <= 0 ) {
				EnemyHPScale		= 0f;
				IsDamageAnimation	= false;
				if( OnAttackedRealDelegate != null ) {
					OnAttackedRealDelegate();
				}
			}

			EnemyHPBarRed.SetScale( EnemyHPScale );
		}
		if( IsHealAnimation && DamageAnimationWaitCount == 0 ) {
			// The green bar grows at ENEMY_HPBARRECOVER_SCALE_OFFSET per second until it reaches
			// TargetHealedScale, where it is clamped and the healed delegate fires once.
			float EnemyHPScale		= EnemyHPBar.GetScale() + iDeltaTime * GameSettings.ENEMY_HPBARRECOVER_SCALE_OFFSET;
			if( EnemyHPScale >= TargetHealedScale ) {
				EnemyHPScale		= TargetHealedScale;
				IsHealAnimation		= false;
				if( OnHealedDelegate != null ) {
					OnHealedDelegate();
				}
			}

			EnemyHPBar.SetScale( EnemyHPScale );
		}

		if( IsShakeBarrier ) {
			ShakeBarrierSize	-= iDeltaTime * GameSettings.BARRIER_SHAKE_SIZE_DELETERATE;

			if( ShakeBarrierSize > 0f ) {
				// Each frame the barrier image jumps to a random offset of up to half the current
				// size on each axis, and it snaps back to the origin once the size runs out.
				BarrierImage.transform.localPosition = new Vector3( ( UnityEngine.Random.value - 0.5f ) * ShakeBarrierSize, ( UnityEngine.Random.value - 0.5f ) * ShakeBarrierSize, 0f );
			} else {
				BarrierImage.transform.localPosition = Vector3.zero;
				IsShakeBarrier = false;
			}
		}

		// Deferred end of turn set by StartMyTurn; EndTurn's own guard keeps this from firing the
		// end callback twice.
		if( IsWaitEndTurn ) {
			EndTurn();
		}

		// Decremented last, so a count set during this frame still blocks both bar animations for
		// that many later calls.
		if( DamageAnimationWaitCount > 0 ) {
			DamageAnimationWaitCount--;
		}
	}
	
	/// <summary>
	/// Stops any bar animation without firing its delegate, leaving both bars at whatever scale
	/// they had reached.
	/// </summary>
	public void Active() {
		IsDamageAnimation		= false;
		IsHealAnimation			= false;
		DamageAnimationWaitCount = 0;
	}
	
	public float GetEnemyAnimationNormalizedTime() {
		return EnemyAnimator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime;
	}
	
	/// <summary>
	/// Prepares this enemy for a wave record placed at board cell (iIdX, iIdY). It resets the turn
	/// flags and restores HP, sicks, barrier, anger, countdown and weak point from the record, so a
	/// record saved mid-dungeon is shown as it was left.
	/// </summary>
	public void InitializeEnemy( LayerObject iLayerObject, Wave.WAVE_ENEMY_DATA iEnemyData, int iIdX, int iIdY ) {
		WaveEnemyData				= iEnemyData;
		// Static enemy data for this id, used for the wave count and each wave's boss balloon
		// message.
		MyEnemyData					= EnemyData.GetEnmyDataByEnemyId( iEnemyData.enemyId );

		IsHitChangeWeakPointAttack	= false;
		IsWaitEndTurn				= false;
		IsMyTurn					= false;
		AttachEnemyImageGlow.SetActive( false );
		IsEscaped					= false;
		IsAlive						= true;
		IsHitScreamTurn				= false;
		IsAngry						= false;
		WaveIndex					= iEnemyData.waveIndex;

		if( iEnemyData.isAngry ) {
			// Passing true restores anger without forcing the countdown to zero, which applies
			// only when anger starts during play.
			Angry( true );
		}

		WaveEnemyData.posX			= iIdX;
		WaveEnemyData.posY			= iIdY;

		SickEffect.SetActive( true );

		// Green bar shows stored HP over the current wave's max; hp 300 of maxHp 1200 gives a
		// scale of 0.25.
		EnemyHPBar.SetScale( (float)iEnemyData.hp / (float)iEnemyData.weveEnemyWaveData[ WaveIndex ].maxHp );
		EnemyHPBarRed.SetScale( 0f );
		if( GetIsBoss() ) {
			EnemyHPBarNext.SetScale( 1f );
		}

		if( GetIsBoss() ) {
			ResetHPBarColor();
		}

		// Forced, so the sprite is set even when this wave shares its resource name with the
		// previous one.
		SetShimobeImage( WaveIndex, true );

		ChangeEnemyAnimation( ANIMATION_TRIGGER_IDLE );

		EnemyImage.transform.localPosition = ENEMYIMAGE_ORGPOS;
		if( iEnemyData.isBoss ) {
			AttachEnemyImage.transform.localScale		= GameSettings.ATTACHBOSS_SCALE;
			AttachEnemyImage.transform.localPosition	= GameSettings.ATTACHBOSS_POSITION;
			AttachEnemyImageGlow.transform.localScale	= GameSettings.ATTACHBOSS_SCALE;
			AttachEnemyImageGlow.transform.localPosition = GameSettings.ATTACHBOSS_POSITION;
		} else {
			AttachEnemyImage.transform.localScale		= GameSettings.ATTACHENEMY_SCALE;
			AttachEnemyImage.transform.localPosition	= GameSettings.ATTACHENEMY_POSITION;
			AttachEnemyImageGlow.transform.localScale = GameSettings.ATTACHENEMY_SCALE;
			AttachEnemyImageGlow.transform.localPosition = GameSettings.ATTACHENEMY_POSITION;
		}
		EnemyType					= iEnemyData.GetEnemyType();

		TypeSprite.gameObject.SetActive( true );
		// Type icons are indexed by EnemyType + 1, so an enemy type of -1 takes slot 0.
		TypeSprite.sprite			= SpriteResourceManager.Instance.TypeSprites[ EnemyType + 1 ];
		
		Health.Initialize( -1, OnSick, OnRecoveredSick, OnTurnedHealth );
		// Sicks saved in the wave record are reapplied here; OnSick and related callbacks keep
		// that saved list current afterwards.
		if( iEnemyData.Sicks != null ) {
			Health.SetSicks( iEnemyData.Sicks );
		}

		// Mode 0 loads barrier type, level and attack type from the wave record.
		SetBarrier( 0 );
		MyInvalidSickShields.InitializeShields( true, iEnemyData.weveEnemyWaveData[ WaveIndex ].invalidShields );

		EnemyAttackCycle			= 0;
		NextAttackData				= WaveEnemyData.GetAttackPtnByAttackCycle( WaveIndex, EnemyAttackCycle );
		NextEnemyAttackData			= EnemyAttackData.GetEnemyAttackDataByAttackId( NextAttackData.attackData );

		// After the first tutorial the countdown resumes from the record's saved turn; before it,
		// the first turn value of the opening pattern is used.
		if( Scenario.Instance.GetIsClearedFirstTutorial() ) {
			ResetEnemyAttackCountDown( WaveEnemyData.turn );
		} else {
			// チュートリアル用に調整
			ResetEnemyAttackCountDown( NextAttackData.turn[ 0 ] );
		}

		// The weak point is shown only for a boss whose record has one, at the record's saved
		// position index.
		if( WeakPoint != null ) {
			if( GetIsBoss() ) {
				if( GetIsExistWeakPoint() ) {
					WeakPoint.SetActive( true );
					ChangeWeakPointPos( iEnemyData.weakPointPosIndex );
				} else {
					WeakPoint.SetActive( false );
				}
			} else {
				WeakPoint.SetActive( false );
			}
		}

		ResetEnemyAttackPtns();
	}

	/// <summary>
	/// True for wave 0 and whenever this wave's resource name differs from the previous wave's,
	/// which decides whether a new wave swaps the sprite.
	/// </summary>
	private bool GetIsChangeShimobeImage( int iWaveIndex ) {
		if( iWaveIndex > 0 && WaveEnemyData.weveEnemyWaveData[ iWaveIndex ].resourceName == WaveEnemyData.weveEnemyWaveData[ iWaveIndex - 1 ].resourceName ) {
			return false;
		}
		return true;
	}
	
	private bool SetShimobeImage( int iWaveIndex, bool iIsForce ) {
		if( GetIsChangeShimobeImage( iWaveIndex ) || iIsForce ) {
			Sprite Image;
			// TryGetValue leaves Image null for a name missing from the dictionary, so both
			// renderers then get no sprite.
			SpriteResourceManager.Instance.ShimobeMiddleSpritesPivotFoot.TryGetValue( WaveEnemyData.weveEnemyWaveData[ iWaveIndex ].resourceName, out Image );
			AttachEnemyImage.GetComponent<SpriteRenderer>().sprite = Image;
			AttachEnemyImageGlow.GetComponent<SpriteRenderer>().sprite = Image;
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Colors the boss bar by how many HP waves are left. With 3 waves at index 0, 2 are left: the
	/// bar takes color 2 and the next-wave bar behind it takes color 1 scaled by 0.9. On the last
	/// wave the next-wave bar is hidden, and counts beyond the color table use its last color.
	/// </summary>
	private void ResetHPBarColor() {
		int intCycle		= GetLeftBossHPCycleCountByWaveIndex();
		if( intCycle >= GameSettings.BOSS_HPBAR_COLORS.Length ) {
			intCycle = GameSettings.BOSS_HPBAR_COLORS.Length - 1;
		}
		EnemyHPBar.GetComponent<SpriteRenderer>().color = GameSettings.BOSS_HPBAR_COLORS[ intCycle ];
		if( intCycle > 0 ) {
			EnemyHPBarNext.gameObject.SetActive( true );
			EnemyHPBarNext.GetComponent<SpriteRenderer>().color = GameSettings.BOSS_HPBAR_COLORS[ intCycle - 1 ] * 0.9f;
		} else {
			EnemyHPBarNext.gameObject.SetActive( false );
		}
	}
	
	private void StartEnemyAttackPtnAnimation( int iIndex ) {
	}

	private void ResetEnemyAttackPtns() {
		List<int> AttackIds		= GetAttackNextAttackPtns();

		this.AttackPtnBalloon.InitializeAttackPtns( AttackIds );
	}

	/// <summary>
	///　すべてのパターン
	/// </summary>
	public List<int> GetAttackNextAttackPtns() {
		List<int> AttackIds		= new List<int>();
		
		for( int intCnt = 0; intCnt < NextAttackData.attackData.Length; intCnt++ ) {
			AttackIds.Add( (int)GetAttackPtnByAttackId( NextEnemyAttackData[ intCnt ].attackType, NextEnemyAttackData[ intCnt ].attackSubType ) );
		}

		return AttackIds;
	}

	/// <summary>
	/// Falls back to normal for any type not listed. For "magic", subtype 0 is normal and any other
	/// subtype, including the default -1, is sicktoshimobe. For the block and enemy magic types,
	/// subtypes 9, 11 and 8 map to heal, shield and attackskill.
	/// </summary>
	public ATTACKPTN GetAttackPtnByAttackId( string iAttackType, int iAttackSubType = -1 ) {
		switch( iAttackType ) {
		case "magic":		if( iAttackSubType == 0 ) {
								return ATTACKPTN.normal;
							} else {
								return ATTACKPTN.sicktoshimobe;
							}
		case "magictoblock":
		case "magictoblockaround":
		case "magictoenemy":	switch( iAttackSubType ) {
								case 9:			return ATTACKPTN.heal;
								case 11:		return ATTACKPTN.shield;
								case 8:			return ATTACKPTN.attackskill;
								default:		return ATTACKPTN.sicktoblock;	// 今のところ
								}
		case "bomb":			return ATTACKPTN.bomb;
		case "call":			return ATTACKPTN.call;
		case "scream":			return ATTACKPTN.scream;
		case "escape":			return ATTACKPTN.escape;
		case "drain":			return ATTACKPTN.drain;
		}
		return ATTACKPTN.normal;
			 
	}
	
	/// <summary>
	/// Anger can start from either of two limits, and a limit of 0 disables it. The HP limit is a
	/// percentage, so 30 triggers at 30 % HP or lower; the head-count limit triggers when the
	/// number of enemies on the board is at or below it. Returns true only when this call made the
	/// enemy angry.
	/// </summary>
	public bool CheckAngry() {
		if( !IsAngry ) {
			if( WaveEnemyData.weveEnemyWaveData[ WaveIndex ].angryBoostHPLimit != 0 && GetHPPer() <= WaveEnemyData.weveEnemyWaveData[ WaveIndex ].angryBoostHPLimit * 0.01f ) {
				Angry( false );
			}
			if( WaveEnemyData.weveEnemyWaveData[ WaveIndex ].angryBoostManLimit != 0 && LayerObjectManager.Instance.GetAllEnemys().Length <= WaveEnemyData.weveEnemyWaveData[ WaveIndex ].angryBoostManLimit ) {
				Angry( false );
			}
			return IsAngry;
		}
		return false;
	}
	
	/// <summary>
	/// Runs once per enemy until InitializeEnemy clears IsAngry. It writes the anger into the wave
	/// record and plays the mark; with angryTurn0 during play the countdown drops to 0, and when
	/// reached from StartMyTurn the enemy then attacks in that same turn.
	/// </summary>
	private void Angry( bool iIsInitialize ) {
		if( !IsAngry ) {
			IsAngry			= true;
			WaveEnemyData.isAngry = true;
			Parent.GetAngryMark().Play();
			
			// 激昂したら次の攻撃１ターン後にする
			if( !iIsInitialize && WaveEnemyData.weveEnemyWaveData[ WaveIndex ].angryTurn0 ) {
				SetEnemyAttackCountDown( 0 );
			}

			WaveManager.Instance.SetIsChangedToAngry( true );
		}
	}
	
	public string GetEnemyResourceName() {
		return WaveEnemyData.weveEnemyWaveData[ WaveIndex ].resourceName;
	}
	
	public Vector3 GetPos() {
		return Parent.GetPos();
	}
	
	public Vector3 GetEffectPos() {
		return Parent.GetEffectPos();
	}
	
	public int GetHP() {
		return Parent.GetHP();
	}
	
	public float GetHPPer() {
		return Parent.GetHPPer();
	}

	/// <summary>
	/// 状態異常に対する表示・挙動
	/// </summary>
	/// <param name="iSick">状態異常</param>
	public void OnSick( Health.Sick iSick ) {
		ShowSickEffect( iSick );
		switch( iSick.Type ) {
		case Health.SICKTYPE_POISON:	break;
		case Health.SICKTYPE_PARALYZE:	EnemyAnimator.SetTrigger( ANIMATION_TRIGGER_PARALYZE );	break;
		case Health.SICKTYPE_SLEEP:		EnemyAnimator.SetTrigger( ANIMATION_TRIGGER_SLEEP );		break;
		case Health.SICKTYPE_FORGET:	break;
		}

		WaveEnemyData.Sicks			= Health.GetSicksForContinue();
	}

	/// <summary>
	/// 状態異常に対する表示・挙動
	/// </summary>
	/// <param name="iSick">状態異常</param>
	public bool OnTurnedHealth( Health.Sick iSick ) {
		bool isAlive = true;
		
		switch( iSick.Type ) {
		case Health.SICKTYPE_POISON:
			int iCnt = (int)( ShimobeManager.Instance.GetSumAttack( -2, 1, false ) * GameSettings.POISON_DAMAGEBONUS );
			isAlive = AttackManager.Instance.AttackedFromEnemySick( this, 0, iCnt );
			break;
		case Health.SICKTYPE_PARALYZE:
			break;
		case Health.SICKTYPE_SLEEP:
			break;
		case Health.SICKTYPE_FORGET:
			break;
		}

		WaveEnemyData.Sicks			= Health.GetSicksForContinue();
		return isAlive;
	}
	
	/// <summary>
	/// 状態異常回復
	/// </summary>
	/// <param name="iSick">回復した状態異常</param>
	/// <param name="iIsFullRecovered">WARN 意味がない</param>
	public void OnRecoveredSick( Health.Sick iSick, bool iIsFullRecovered, bool iIsShowRecoverEffect ) {
		HideSickEffect( iSick );
		switch( iSick.Type ) {
		case Health.SICKTYPE_POISON:
				break;
		case Health.SICKTYPE_PARALYZE:
				EnemyAnimator.SetTrigger( ANIMATION_TRIGGER_IDLE );
				break;
		case Health.SICKTYPE_SLEEP:
				EnemyAnimator.SetTrigger( ANIMATION_TRIGGER_IDLE );
				break;
		case Health.SICKTYPE_FORGET:
				break;
		}

		WaveEnemyData.Sicks			= Health.GetSicksForContinue();
	}

	/// <summary>
	/// Steps the countdown only while the enemy can move and is alive, so sleep or paralysis
	/// freezes it. With iIsStepTurn false, the same number is written again, which only refreshes
	/// the balloon digits and the record. A weak point move queued by a non-normal hit happens
	/// here.
	/// </summary>
	public void NextTurn( bool iIsStepTurn ) {
		IsEndMyTurn	= false;
		
		// 動ける時のみカウントフレーム
		if( Health.IsMoveable() && IsAlive ) {
			int Cnt					= NumberSpriteEnemyAttackCountDown.GetNumber();
			if( iIsStepTurn ) {
				Cnt--;
			}
			SetEnemyAttackCountDown( Cnt );

			if( IsHitChangeWeakPointAttack ) {
				ChangeWeakPointPos();
				IsHitChangeWeakPointAttack = false;
			}
		}
	}

	/// <summary>
	/// Redraws the countdown from the current pattern's turn values.
	/// </summary>
	public void ResetTurn() {
		ResetEnemyAttackCountDown();
	}

	/// <summary>
	/// Ready to attack when the enemy can move, is alive and the countdown is zero or below.
	/// </summary>
	public bool GetIsActiveTurn() {
		return Health.IsMoveable() && IsAlive &&
				NumberSpriteEnemyAttackCountDown != null && NumberSpriteEnemyAttackCountDown.GetNumber() <= 0;
	}

	/// <summary>
	/// Begins this enemy's turn in a fixed order: restart the glow, tick sicks, check anger, then
	/// either start attacking after 0.3 s or queue an end of turn. OnEndTurnDelegate is stored
	/// first so every path can report the end.
	/// </summary>
	public void StartMyTurn( OnEndTurn iOnEndTurnDelegate ) {
		IsMyTurn							= true;
		AttachEnemyImageGlow.SetActive( true );
        AttachEnemyImageGlow.GetComponent<Animator>().Play( 0, 0, 0f );
		OnEndTurnDelegate					= iOnEndTurnDelegate;
		
		// これはモードの状態異常だけ
		if( IsAlive ) {
			// Ticking sicks can kill the enemy through poison, and a dead enemy then skips the
			// anger check and the attack.
			IsAlive							= Health.StepTurn();
		}

		// 生き残っている時に状態異常を解除したら判定
		if( Health.IsMoveable() && IsAlive ) {
			CheckAngry();
		}

		if( Health.IsMoveable() && IsAlive ) {
			if( GetIsActiveTurn() ) {
				TimerController.Instance.AddTimer( 0.3f, OnWaitEnemyStartAttack );
			} else {
				IsWaitEndTurn	= true;
			}
		} else {
			IsWaitEndTurn		= true;
		}
		
		// An enemy whose original barrier type is 2 regrows it whenever its level has fallen to
		// zero, at the start of each turn it survives.
		if( IsAlive && WaveEnemyData.GetBarrierLevel( WaveIndex ) == 0 && WaveEnemyData.GetOrgBarrierType( WaveIndex ) == 2 ) {
			SetBarrier( 1 );
		}

		WaveEnemyData.Sicks			= Health.GetSicksForContinue();
	}
	
	/// <summary>
	/// Moves a boss to its next HP wave and returns false when already on the last one. It refills
	/// and recolors the bar, loads pattern 0 of the new wave and moves the weak point at random. It
	/// then tries to jump to a blank cell, and if there is no cell or the move fails it goes
	/// straight to OnEndJumpMove, so the wave animation always continues.
	/// </summary>
	public bool NextWave() {
		Log.d( "2.1 Enemy.NextWave", WaveIndex, "->", WaveIndex + 1  );
		if( WaveIndex < MyEnemyData.enemyWaveData.Length - 1 ) {
			WaveIndex ++;
			WaveEnemyData.waveIndex = WaveIndex;
			
			IsWaitEndTurn	= false;
			IsAlive			= true;
			
			ResetHPBarColor();
			EnemyHPBar.SetScale( 1f );
			
			InitializeNextWaveAttack();
			ChangeWeakPointPos( -1 );
			
			// 次に来る場所にジャンプ
			int intPrvIdX = GetLayerObject().IdX;
			int intPrvIdY = GetLayerObject().IdY;
			
			LayerObject NextLayerObject = LayerObjectManager.Instance.GetRandomBlankLayerObject( GetIsBoss(), false, true, new List<LayerObject>() );
			if( NextLayerObject != null ) {
				bool boSuccess = LayerObjectManager.Instance.MoveLayerObject( GetLayerObject(), NextLayerObject.IdX,  NextLayerObject.IdY );
				if( boSuccess ) {
					WaveEnemyData.posX = GetLayerObject().IdX;
					WaveEnemyData.posY = GetLayerObject().IdY;
					// After a successful move the record is updated to the new cell before the
					// jump starts; the jump calls OnEndJumpMove when it lands.
					GetLayerObject().StartJumpMove( GetLayerObject().GetPos(), 0f, OnEndJumpMove, true, 1f, 2f );
				} else {
					OnEndJumpMove();
				}
			} else {
				OnEndJumpMove();
			}
			
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Ends the wave change. When the sprite changes, the image shrinks over 0.1 s, is swapped at
	/// its smallest, regrows to boss scale over 0.2 s, and the balloon follows 1 s after the swap;
	/// otherwise the balloon shows at once. Either way the layer object's OnWaitedNextWaveAnimation
	/// is called last.
	/// </summary>
	private void OnEndJumpMove() {
		if( GetIsChangeShimobeImage( WaveIndex ) ) {
			// Cancels earlier tweens on the image so they do not run against the shrink and
			// regrow.
			LeanTween.cancel( AttachEnemyImage );
			LeanTween.scale( AttachEnemyImage, Vector3.zero, 0.1f ).setOnComplete( OnSmalledAtChangeShimobeImage );
			LeanTween.scale( AttachEnemyImage, GameSettings.ATTACHBOSS_SCALE, 0.2f ).setDelay( 0.1f );

			ParticleManager.Instance.Play( "BossDappi", GetEffectPos(), null );
		} else {
			// 形状が変わっていない
			ShowBossBalloon( OnShownBossBalloonAtNewWave );
		}
		
		// Loads the new wave's barrier right away, while the sprite tweens may still be running.
		SetBarrier( 0 );
	}
	
	private void OnSmalledAtChangeShimobeImage() {
		bool NewBoss		= SetShimobeImage( WaveIndex, false );
		TimerController.Instance.AddTimer( 1f, OnShownBossDappiEffect );
	}
	
	private void OnShownBossBalloonAtNewWave() {
		GetLayerObject().OnWaitedNextWaveAnimation();
	}
	
	private void OnShownBossDappiEffect( TimerController.TIMER iTimer ) {
		ShowBossBalloon( OnShownBossBalloonAtNewWave );
	}

	/// <summary>
	/// With no message for the current wave, the callback runs immediately; otherwise it runs once
	/// the balloon animation reports it has been shown.
	/// </summary>
	public void ShowBossBalloon( OnShownBossBalloon iOnShownBossBalloon ) {
		OnShownBossBalloonDelegate			= iOnShownBossBalloon;
		if( !string.IsNullOrEmpty( MyEnemyData.enemyWaveData[ WaveIndex ].msg ) ) {
			BossBalloonManager.Instance.ShowBalloon( (BossBalloon.BossBalloonType)MyEnemyData.enemyWaveData[ WaveIndex ].balloon, MyEnemyData.enemyWaveData[ WaveIndex ].msg, GetPos(), OnShownBossBalloonAnimation );
		} else if( OnShownBossBalloonDelegate != null ) {
			OnShownBossBalloonDelegate();
		}
	}
	
	private void OnShownBossBalloonAnimation() {
		if( OnShownBossBalloonDelegate != null ) {
			OnShownBossBalloonDelegate();
		}
	}
	
	/// <summary>
	/// Multiplier for damage taken: 1, or SLEEP_DAMAGEBONUS while asleep, so a bonus of 1.5 makes a
	/// 100-point hit count as 150 on a sleeping enemy.
	/// </summary>
	public float GetDamageBonusRate() {
		float fltRate = 1f;

		if( Health.GetState( Health.SICKTYPE_SLEEP ) ) {
			fltRate				*= GameSettings.SLEEP_DAMAGEBONUS;
		}

		return fltRate;
	}

	/// <summary>
	/// Shows a hit and applies its side effects. With no barrier, it plays damage, sets the bars,
	/// wakes a sleeper, adds sicks and queues a weak point move. With a barrier, the hit either
	/// reaches the barrier or is reflected. A scream delay is applied in both cases.
	/// </summary>
	public void Attacked( string iAttackType, int iLastHP, int iHP, int iMaxHP, Health.Sick[] iSicks, float iShakeSize, int iScream = 0, bool iIsAttackableBarrier = true ) {
		if( BarrierType == -1 ) {
			if( !Health.GetState( Health.SICKTYPE_PARALYZE ) ) {
				ChangeEnemyAnimation( ANIMATION_TRIGGER_DAMAGE );
			}
			// The red bar is placed at the HP before the hit and the green bar at the HP after it;
			// 800 to 600 of 1000 gives 0.8 and 0.6. The red part drains later, once AttackedReal
			// starts it.
			if( iHP < iMaxHP ) {
				EnemyHPBarRed.gameObject.SetActive( true );
				EnemyHPBarRed.SetScale( (float)iLastHP / (float)iMaxHP );
				EnemyHPBar.SetScale( (float)iHP / (float)iMaxHP );
			}
			
			// 寝ていたら起きる
			if( Health.GetState( Health.SICKTYPE_SLEEP ) ) {
				Health.RecoverSick( Health.SICKTYPE_SLEEP, false );
			}
			
			// 追加状態異常
			if( iSicks != null ) {
				for( int intIdx = 0; intIdx < iSicks.Length; intIdx++ ) {
					// Sick types covered by an invalid-sick shield are skipped, both here and for
					// the shimobe feature sicks below.
					if( !MyInvalidSickShields.HasInvalidShield( iSicks[ intIdx ].Type ) ) {
						Health.AddSick( iSicks[ intIdx ].Type, iSicks[ intIdx ].Level, iSicks[ intIdx ].Turn );
					}
				}
			}
			
			// しもべ付随の状態異常
			int intCurrentNo	= ShimobeManager.Instance.GetCurrentShimobeIndex();
			FeatureMaster.FEATURE_EFFECT[] Effects = ShimobeManager.Instance.GetIsEffectedByFeatureEffectType( intCurrentNo, "addsick", iAttackType.ToString(), true );
			// The feature list is read only up to its first null entry; each entry's subtype text
			// is parsed as a sick type number.
			for( int intCnt = 0; intCnt < Effects.Length; intCnt++ ) {
				if( Effects[ intCnt ] != null ) {
					int intSickKind = int.Parse( Effects[ intCnt ].subtype );
					if( !MyInvalidSickShields.HasInvalidShield( intSickKind ) ) {
						Health.AddSick( intSickKind, GameSettings.FEATURE_ADDSICK_LEVEL, GameSettings.FEATURE_ADDSICK_TURN );
					}
				} else {
					break;
				}
				
			}
			
			if( GetIsExistWeakPoint() ) {
				// Any attack type other than "normal" queues a weak point move, which NextTurn
				// carries out on the next movable turn.
				IsHitChangeWeakPointAttack = iAttackType != "normal";
			}
			
			GameStage.Instance.Shake( iShakeSize );
			SoundManager.Instance.PlaySe("SE08");
		} else {
			bool IsAttack	= false;
			switch( BarrierType ) {
				case 0:
						IsAttack = true;
						break;
				case 1:
				case 2:
						// A type 1 or 2 barrier lets a hit through only when the attack type
						// matches the barrier's type or the barrier's type is "bubble"; anything
						// else is reflected with an effect, a barrier shake and a sound.
						if( BarrierAttackType == iAttackType || BarrierAttackType == "bubble" ) {
							IsAttack = true;
						} else {
							BarrierImage.GetComponent<Animator>().SetTrigger( ANIMATION_TRIGGER_BARRIER_REFRECT );
							string EffectName	= GetIsBoss() ? "BarrierRefrect_Ring_large" : "BarrierRefrect_Ring_small";
							Vector3 Offset		= GetIsBoss() ? BARRIER_EFFECT_OFFSET[ 1 ] : BARRIER_EFFECT_OFFSET[ 0 ];
							ParticleManager.Instance.Play( EffectName, Parent.GetPos() + Offset, null );
							ShakeBarrier();
							SoundManager.Instance.PlaySe("SE20");
						}
						break;
			}

			if( IsAttack ) {
				// A hit that passes the barrier check damages the barrier only when the caller
				// allows it.
				if( iIsAttackableBarrier ) {
					AttackedBarrier( iShakeSize );
				}
			}
		}

		// Adds the scream amount to the countdown once until the lock is cleared; a countdown of 2
		// hit with 3 becomes 5.
		if( iScream != 0 && !IsHitScreamTurn ) {
			IsHitScreamTurn					= true;
			int intCountDown				= NumberSpriteEnemyAttackCountDown.GetNumber() + iScream;
			SetEnemyAttackCountDown( intCountDown );
		}
	}

	/// <summary>
	/// Starts a green bar refill toward hp / maxHp after the usual two-frame wait. If a previous
	/// heal is still animating, its callback is fired first so that callback is not dropped. The
	/// red bar is cleared because the heal replaces any pending damage display.
	/// </summary>
	public void Heal( int iHP, int iMaxHP, OnHealed iOnHealed ) {
		Log.d( "Enemy.Heal...", iHP, iMaxHP );
		if( IsHealAnimation && OnHealedDelegate != null ) {
			OnHealedDelegate();
		}
		IsHealAnimation					= true;
		DamageAnimationWaitCount		= 2;
		OnHealedDelegate				= iOnHealed;
		TargetHealedScale				= (float)iHP / (float)iMaxHP;
		EnemyHPBarRed.SetScale( 0f );

		string EffectName				= GetIsBoss() ? "HealEffectBoss" : "HealEffect";
		ParticleManager.Instance.Play( EffectName, Parent.GetPos(), null );
		SoundManager.Instance.PlaySe( "SE09" );
	}

	/// <summary>
	/// Starts draining the red bar set by Attacked; the callback runs when it empties.
	/// </summary>
	public void AttackedReal( OnAttackedReal iOnAttackedReal ) {
		OnAttackedRealDelegate			= iOnAttackedReal;
		IsDamageAnimation				= true;
		DamageAnimationWaitCount		= 2;
	}

	/// <summary>
	/// Plays the kill effect and death animation. For a boss this happens only on its final HP
	/// wave; on any other wave the method returns without doing anything, and NextWave handles the
	/// change instead.
	/// </summary>
	public void ReserveDeath() {
		Log.d( "Enemy.ReserveDeath" );
		if( !GetIsBoss() ) {
			ParticleManager.Instance.Play( "DeathStar", Parent.GetPos(), null );
		} else if( GetIsTodomeByWaveIndex() ) {
			ParticleManager.Instance.Play( "DeathStarBoss", Parent.GetPos(), null );
		} else {
			return;
		}
		
		SoundManager.Instance.PlaySe("SE_KILL");
		// The green bar is emptied at once, and HideOptions also hides the rest of the HP display.
		EnemyHPBar.SetScale( 0f );

		//Deathのアニメーションを再生する
		bool IsSkipDeathAnimation	= false;

		if( GetIsBoss() && !GetIsTodomeByWaveIndex() ) {
			IsSkipDeathAnimation	= true;
		}
		if( !IsSkipDeathAnimation ) {
			ChangeEnemyAnimation( ANIMATION_TRIGGER_DEATH );
			Parent.StartEnemyDeathAnimation();
		}
		
		HideOptions();
		
		GameStage.Instance.Shake( 1, 40 );
	}

	public bool GetIsTodomeByWaveIndex() {
		return GetLeftBossHPCycleCountByWaveIndex() == 0;
	}

	/// <summary>
	/// HP waves left after the current one: 3 waves at index 2 leaves 0, which
	/// GetIsTodomeByWaveIndex treats as the final wave.
	/// </summary>
	public int GetLeftBossHPCycleCountByWaveIndex() {
		return MyEnemyData.enemyWaveData.Length - WaveIndex - 1;
	}
	
	/// <summary>
	/// Hides the HP display, sick particles, shields and weak point, and starts the layer object's
	/// fly motion.
	/// </summary>
	private void HideOptions() {
		EnemyOptionObjects.SetActive( false );
		SickEffect.SetActive( false );
		GetLayerObject().StartFly();
		MyInvalidSickShields.Hide();
		if( WeakPoint != null ) {
			WeakPoint.SetActive( false );
		}
	}
	
	public bool IsBarrier() {
		return BarrierType != -1;
	}
	
	public void ChangeAlpha(Color iColor) {
		SGUtils.ChangeColorOfGameObject( AttachEnemyImage, iColor );
	}
	
	public void ChangeActive(bool iIsActive) {
		AttachEnemyImage.SetActive( iIsActive );
		// The glow follows the image but is shown only during this enemy's own turn.
		AttachEnemyImageGlow.SetActive( iIsActive && IsMyTurn );
	}

	public void StartFall() {
		EnemyOptionObjects.SetActive( false );
		MyInvalidSickShields.Hide();
	}

	/// <summary>
	/// Reverses StartFall. The countdown is written again so the balloon digits and the record
	/// match the number shown.
	/// </summary>
	public void OnCompleteStartFall() {
		EnemyOptionObjects.SetActive( true );
		MyInvalidSickShields.Show();
		if( IsAngry ) {
			Parent.GetAngryMark().Play();
		}
		SetEnemyAttackCountDown( NumberSpriteEnemyAttackCountDown.GetNumber() );
	}
	
	/// <summary>
	/// Marks the enemy dead and clears all sicks and attached image children. Rewards are given
	/// only when the enemy neither escapes now nor escaped earlier: exp and coin, at most one
	/// chest, the hermit count and the kill record.
	/// </summary>
	public void Death( bool iIsEscape ) {
		IsAlive = false;
		Health.RecoverSick( -1, false );
		
		SGUtils.DestroyChildren( AttachEnemyImage );
		AttachEnemyImage.transform.localScale = Vector3.one;
		
		SGUtils.DestroyChildren( AttachEnemyImageGlow );
		AttachEnemyImageGlow.transform.localScale = Vector3.one;

		if( !iIsEscape && !IsEscaped ) {
			GameManager.Instance.AddSumExp( GetLayerObject().GetEnemyData().exp );
			GameManager.Instance.AddSumCoin( GetLayerObject().GetEnemyData().coin );

			// 自分自身のドロップ
			bool IsDropped = false;
			// The self drop needs a nonzero shimobe id and passes when the roll is at or below
			// selfdropRatio. Rarity 3 or below gives chest kind 0, 4 or 5 gives 1, and higher
			// gives 2.
			if( WaveEnemyData.selfDropShimobeData != null && WaveEnemyData.selfDropShimobeData.shimobeId != 0 && RandomManager.Value <= WaveEnemyData.selfdropRatio ) {
				EnemyData.ENEMY_CHEST SelfDropChest	= new EnemyData.ENEMY_CHEST();
				if( WaveEnemyData.selfDropShimobeData.rarity <= 3 ) {
					SelfDropChest.ctype			= 0;
				} else if( WaveEnemyData.selfDropShimobeData.rarity <= 5 ) {
					SelfDropChest.ctype			= 1;
				} else {
					SelfDropChest.ctype			= 2;
				}
				SelfDropChest.type				= 8;
				SelfDropChest.id				= WaveEnemyData.selfDropShimobeData.shimobeId;
				SelfDropChest.value				= 1;
				GotChestManager.Instance.ShowGotChest( GetPos(), SelfDropChest, OnHitGotChest );
				GameManager.Instance.AddChest( SelfDropChest, false );
				// This flag, set here and below, means at most one chest drops per kill.
				IsDropped = true;
			}

			// Each chest is rolled in array order, and the first one that passes is the drop.
			for( int intIdx = 0; !IsDropped && intIdx < WaveEnemyData.chests.Length; intIdx++ ) {
				EnemyData.ENEMY_CHEST Chest		= WaveEnemyData.chests[ intIdx ];
				if( RandomManager.Value <= Chest.ratio ) {
					GotChestManager.Instance.ShowGotChest( GetPos(), Chest, OnHitGotChest );
					GameManager.Instance.AddChest( Chest, false );
					IsDropped = true;
				}
			}

			// Play data is saved when this kill ends the game in either a clear or a game over.
			if( GameManager.Instance.GetIsGameClear() || GameManager.Instance.GetIsGameOver() ) {
				DungeonPlayDataManager.SaveDungeonPlayData();
			}
			if( EnemyData.GetIsHermit( WaveEnemyData.enemyId ) ) {
				GameManager.Instance.AddKilledHermitCount();
			}
			DungeonPlayDataManager.KillEnemy( WaveEnemyData );
		}
	}

	public void StartRescue() {
		Log.d( "Enemy.StartRescue" );
		GetLayerObject().StartFly();
		ChangeEnemyAnimation( ANIMATION_TRIGGER_RESCUEUFO );
	}

	public LayerObject GetLayerObject() {
		return Parent.GetLayerObject();
	}

	public bool GetIsBoss() {
		// False until InitializeEnemy has assigned a wave record.
		return WaveEnemyData != null && WaveEnemyData.isBoss;
	}

	public bool GetIsExistWeakPoint() {
		return WaveEnemyData != null && WaveEnemyData.isExistWeakPoint;
	}

	/// <summary>
	/// The weak point cell is the enemy's cell shifted by (index % 2, index / 2). An enemy at (3,
	/// 5) with index 3 has its weak point at (4, 6), and only that exact cell returns true.
	/// </summary>
	public bool GetIsWeakPointByBlockXY( int iBlockX, int iBlockY ) {
		int intIdOffsetX	= iBlockX - ( GetLayerObject().IdX + WaveEnemyData.weakPointPosIndex % 2 );
		int intIdOffsetY	= iBlockY - ( GetLayerObject().IdY + WaveEnemyData.weakPointPosIndex / 2 );
		int intIdOffset		= intIdOffsetY * 2 + intIdOffsetX;
		return intIdOffsetX == 0 && intIdOffsetY == 0;
	}

	/// <summary>
	/// Besides setting the trigger, the death animation schedules a 1 s timer that invokes the
	/// death-shown delegate, which leads to the parent's death completion.
	/// </summary>
	private void ChangeEnemyAnimation( string iAnimationType, float iAnimationScale = 1f ) {
		EnemyAnimator.SetTrigger( iAnimationType );

		switch( iAnimationType ) {
		case ANIMATION_TRIGGER_DEATH:	TimerController.Instance.AddTimer( 1f, OnCompleteEnemyDeathAnimationForEndAnimation );	break;
		}
	}

	private void OnCompleteEnemyEscapeAnimationForEndAnimation( TimerController.TIMER iTimer ) {
		if( EnemyImage.GetComponent<EnemyAnimation>().OnShownEnemyEscapeAnimationDelegate != null ) {
			EnemyImage.GetComponent<EnemyAnimation>().OnShownEnemyEscapeAnimationDelegate();
		}
	}

	private void OnCompleteEnemyDeathAnimationForEndAnimation( TimerController.TIMER iTimer ) {
		if( EnemyImage.GetComponent<EnemyAnimation>().OnShownEnemyDeathAnimationDelegate != null ) {
			EnemyImage.GetComponent<EnemyAnimation>().OnShownEnemyDeathAnimationDelegate();
		}
	}

	/// <summary>
	/// Every countdown change goes through here so that the balloon digit count and the record's
	/// turn stay in step with the number shown. Values of 9 or less, including negatives, use one
	/// digit and 10 or more use two.
	/// </summary>
	private void SetEnemyAttackCountDown( int iValue ) {
		NumberSpriteEnemyAttackCountDown.SetNumber( iValue );
		if( iValue <= 9 ) {
			this.AttackPtnBalloon.SetEnemyAttackCountDownDigit( 1 );
		} else {
			this.AttackPtnBalloon.SetEnemyAttackCountDownDigit( 2 );
		}
		WaveEnemyData.turn = iValue;
	}
	
	/// <summary>
	/// Acts only for a boss with a weak point. -1 asks RandomManager for a position from 0 to 4.
	/// The index is stored in the record even when it is outside the four positions, in which case
	/// the weak point is hidden.
	/// </summary>
	public void ChangeWeakPointPos( int iPosIndex = -1 ) {
		if( GetIsBoss() && GetIsExistWeakPoint() ) {
			if( iPosIndex == -1 ) {
				iPosIndex = RandomManager.Range( 0, 4 );
			}

			WaveEnemyData.weakPointPosIndex = iPosIndex;

			if( iPosIndex >= 0 && iPosIndex < WEAKPOINT_POS.Length ) {
				WeakPoint.gameObject.SetActive( true );
				WeakPoint.transform.localPosition = WEAKPOINT_POS[ iPosIndex ];
			} else {
				WeakPoint.gameObject.SetActive( false );
			}
		}
	}

	/// <summary>
	/// With -1 and two turn values, the countdown is drawn between them and the scream lock is
	/// cleared so a new scream can delay it. With -1 and one value, that value is used. An explicit
	/// turn is used as given and leaves the scream lock alone.
	/// </summary>
	private void ResetEnemyAttackCountDown( int iTurn = -1 ) {
		int intTurn		= iTurn;
		if( intTurn == -1 && NextAttackData.turn.Length > 1 ) {
			intTurn		= RandomManager.Range( NextAttackData.turn[ 0 ], NextAttackData.turn[ 1 ] + 1 );
			IsHitScreamTurn = false;
		} else if( intTurn == -1 ) {
			intTurn		= NextAttackData.turn[ 0 ];
		}
		SetEnemyAttackCountDown( intTurn );
	}
	
	/// <summary>
	/// Picks the idle motion: the record's motionType minus one when it is nonzero, otherwise the
	/// motion of the self-drop shimobe, otherwise motion 0. It returns early if InitializeEnemy has
	/// not yet provided a record.
	/// </summary>
	private void OnStartEnemyIdleAnimation() {
		if( EnemyAnimator == null || WaveEnemyData == null ) {
			return;
		}

		if( WaveEnemyData.motionType != 0 ) {
			string strMotion		= ShimobeMaster.ShimobeMasterData.GetMotionNameByIndex( WaveEnemyData.motionType - 1 );
			EnemyAnimator.SetTrigger( strMotion );
		} else if( WaveEnemyData.selfDropShimobeData != null && WaveEnemyData.selfDropShimobeData.shimobeId != 0 ) {
			ShimobeMaster.ShimobeMasterData DropShimobe		= ShimobeMaster.GetShimobeDataById( WaveEnemyData.selfDropShimobeData.shimobeId );
			if( DropShimobe.shimobeId != 0 ) {
				EnemyAnimator.SetTrigger( ShimobeMaster.ShimobeMasterData.GetMotionNameByIndex( DropShimobe.motionType ) );
			} else {
				EnemyAnimator.SetTrigger( ShimobeMaster.ShimobeMasterData.GetMotionNameByIndex( 0 ) );
			}
		} else {
			EnemyAnimator.SetTrigger( ShimobeMaster.ShimobeMasterData.GetMotionNameByIndex( 0 ) );			
		}
	}
	
	private void OnCompleteEnemyDeathAnimation() {
		Parent.OnCompleteEnemyDeathAnimation();
	}
	
	/// <summary>
	/// Escape completion also ends the turn, because the escape attack has no hit callback that
	/// would finish it.
	/// </summary>
	private void OnCompleteEnemyEscapeAnimation() {
		Parent.OnCompleteEnemyEscapeAnimation();
		EndTurn();
	}
	
	//	激昂
	private float GetAngryAttackRate() {
		if( IsAngry ) {
			return WaveEnemyData.weveEnemyWaveData[ WaveIndex ].angryBoostRate * 0.01f;
		}
		return 1.0f;
	}
	
	/// <summary>
	/// Starts at -1 so the first NextAttack runs entry 0 of the current pattern.
	/// </summary>
	private void StartAttack() {
		AttackIndex		= -1;
		NextAttack();
	}
	
	private void NextAttack() {
		AttackIndex		++;
		// Each pattern entry repeats count times. After the last entry, the cycle advances, the
		// next pattern is loaded, which also resets the countdown and balloon, and then the turn
		// ends.
		if( NextAttackData.attackData.Length > AttackIndex ) {
			WaitAttackedCount = NextAttackData.attackData[ AttackIndex ].count;
			Attack();
		} else {
			EnemyAttackCycle ++;
			InitializeNextAttack();
			EndTurn();
		}
	}
	
	private void InitializeNextWaveAttack() {
		EnemyAttackCycle			= 0;
		InitializeNextAttack();
	}
	
	/// <summary>
	/// Loads the pattern for the current cycle from the wave record, redraws the countdown from its
	/// turn values and refreshes the balloon.
	/// </summary>
	private void InitializeNextAttack() {
		NextAttackData				= WaveEnemyData.GetAttackPtnByAttackCycle( WaveIndex, EnemyAttackCycle );
		
		NextEnemyAttackData			= EnemyAttackData.GetEnemyAttackDataByAttackId( NextAttackData.attackData );
		
		// ターンリセット
		ResetEnemyAttackCountDown();
		
		ResetEnemyAttackPtns();
	}

	/// <summary>
	/// Runs one repeat of the current pattern entry. The effective type can be rewritten to a plain
	/// magic attack when skills are blocked or the board is full of enemies. The chosen type
	/// decides how AttackManager is called, and the number it returns is the count of hit callbacks
	/// to wait for before the next step.
	/// </summary>
	private void Attack() {
		StartEnemyAttackPtnAnimation( AttackIndex );
		string strAttackType		= NextEnemyAttackData[ AttackIndex ].attackType;
		int intAttackSubType		= NextEnemyAttackData[ AttackIndex ].attackSubType;
		int intBurst				= NextAttackData.attackData[ AttackIndex ].burst;
		string strOpt				= NextEnemyAttackData[ AttackIndex ].opt;	// アタック設定からのオプション
		string strAddOpt			= NextAttackData.attackData[ AttackIndex ].opt;	// パターンテーブルからのオプション

		//	貪る誓い
		if( !Health.IsAbleSkill() ) {
			strAttackType			= "magic";
			intAttackSubType		= 0;
			intBurst				= 1;
			WaitAttackedCount		= 1;
		}

		//	すでに敵の数がMAXだったらエスケープバグになるので
		if( strAttackType == "call" && LayerObjectManager.Instance.GetMatchTypeCount( LayerObject.TYPE_ENEMY ) >= GameSettings.MAX_ENEMY_COUNT ) {
			strAttackType			= "magic";
			intAttackSubType		= 0;
			intBurst				= 1;
			WaitAttackedCount		= 1;
		}

		int intWaitAttackedCount	= 0;
		switch( strAttackType ) {
		case "magic":
				ChangeEnemyAnimation( ANIMATION_TRIGGER_ATTACK );
				// 敵側は攻撃力にバフはかからないがカウンターには関係する
				int intAttack		= (int)( WaveEnemyData.weveEnemyWaveData[ WaveIndex ].attack * GameManager.Instance.GetEnemyAttackRate( WaveEnemyData.isEnableHardModeStrongRate ) * GetAngryAttackRate() );
				intWaitAttackedCount = AttackManager.Instance.NormalAttack( strAttackType, intAttackSubType, intBurst, EnemyType, Parent.GetEffectPos(), 0, null, null, null, intAttack, strOpt, null, OnHitAttack, strAddOpt, 0 );
				break;
		case "magictoblock":
				ChangeEnemyAnimation( ANIMATION_TRIGGER_ATTACK );
				intWaitAttackedCount = AttackManager.Instance.NormalAttack( strAttackType, intAttackSubType, intBurst, -1, Parent.GetEffectPos(), 2, null, null, null, 0, strOpt, OnHitAttack, null, 0, 0 );
				break;
		case "magictoblockaround":
				ChangeEnemyAnimation( ANIMATION_TRIGGER_ATTACK );
				ColorBlock BlockColor					= ColorBlockManager.Instance.GetBlockByID( Parent.GetIdX(), Parent.GetIdY() );
				// The color block under the enemy's own cell is passed as the center of the
				// around-block attack.
				intWaitAttackedCount = AttackManager.Instance.NormalAttack( strAttackType, intAttackSubType, intBurst, -1, Parent.GetEffectPos(), 2, null, BlockColor, null, 0, strAddOpt, OnHitAttack, null, GetIsBoss(), 0 );
				break;
		case "bomb":
				ChangeEnemyAnimation( ANIMATION_TRIGGER_ATTACK );
				// Bomb power is the wave's healing times the anger rate only, with no hard-mode
				// rate.
				int intHealing		= (int)( WaveEnemyData.weveEnemyWaveData[ WaveIndex ].healing * GetAngryAttackRate() );
				intWaitAttackedCount = AttackManager.Instance.NormalAttack( strAttackType, intAttackSubType, intBurst, -1, Parent.GetEffectPos(), 2, null, null, null, 0, strOpt, OnHitAttack, null, intHealing, 0 );
				break;
					
		case "call":				
				EnemyAnimator.SetTrigger( ANIMATION_TRIGGER_SCREAM );
				List<Wave.WAVE_ENEMY_DATA> WaveEnemys			= new List<Wave.WAVE_ENEMY_DATA>();
				//	同時に複数出せる
				int intHasColledEnemyCount		= 0;
				// The option lists id,rate pairs, for example "5,1.5,7,2", which calls enemy 5 and
				// enemy 7 with all strength rates set to 1.5 and 2. A trailing unpaired value is
				// ignored. intHasColledEnemyCount counts calls made in this loop so the enemy cap
				// includes them.
				if( strAddOpt != string.Empty ) {
					string[] Datas = strAddOpt.Split(',');
					for( int intCnt = 0; intCnt < Datas.Length / 2; intCnt++ ) {
						if( LayerObjectManager.Instance.GetMatchTypeCount( LayerObject.TYPE_ENEMY ) + intHasColledEnemyCount < GameSettings.MAX_ENEMY_COUNT ) {
							intHasColledEnemyCount++;
							int intTargetId						= int.Parse( Datas[ intCnt * 2 ] );
							EnemyData.ENEMY_DATA TargetEnemyData	= EnemyData.GetEnmyDataByEnemyId( intTargetId );
							if( TargetEnemyData == null ) {
								//	ウォルフがいないので
								strAttackType			= "magic";
								intBurst				= 1;
								WaitAttackedCount		= 1;
							} else {
								DungeonData.ENEMY_DATA WaveData		= new DungeonData.ENEMY_DATA();
								WaveData.id							= intTargetId;
								if( Datas.Length > 1 ) {
									//	将軍補正
									float fltRate						= float.Parse( Datas[ intCnt * 2 + 1 ] );
									WaveData.strong_hp					= fltRate;
									WaveData.strong_attack				= fltRate;
									WaveData.strong_healing				= fltRate;
								}
								WaveEnemys.Add( Wave.GetWaveEnemyData( WaveData, true ) );
							}
						}
					}
				} else {
					//	一人
					if( LayerObjectManager.Instance.GetMatchTypeCount( LayerObject.TYPE_ENEMY ) + intHasColledEnemyCount < GameSettings.MAX_ENEMY_COUNT ) {
						intHasColledEnemyCount++;
						WaveEnemys.Add( WaveEnemyData );
					}
				}
				
				WaveManager.Instance.AddEnemysFromDungeon( WaveEnemys );
				intWaitAttackedCount = AttackManager.Instance.NormalAttack( strAttackType, intAttackSubType, intBurst, -1, Parent.GetEffectPos(), -1, null, null, null, 0, strOpt, OnHitAttack, null, WaveEnemys );
				break;
		case "scream":
				int intScream	= 1;
				// The option, when present, is the scream amount passed on; otherwise it is 1.
				if( strAddOpt != string.Empty ) {
					intScream		= int.Parse( strAddOpt );
				}
				EnemyAnimator.SetTrigger( ANIMATION_TRIGGER_SCREAM );
				intWaitAttackedCount = AttackManager.Instance.NormalAttack( strAttackType, intAttackSubType, intBurst, -1, GetPos(), -1, null, null, null, 0, strOpt, OnHitAttack, null, intScream, 0 );
				break;
		case "magictoenemy":
				ChangeEnemyAnimation( ANIMATION_TRIGGER_ATTACK );
				int intDamage			= 0;
				// Only subtype 9, the heal mapped in GetAttackPtnByAttackId, gets a power: healing
				// times the hard-mode healing rate times the anger rate.
				if( intAttackSubType == 9 ) {
					intDamage			= (int)( WaveEnemyData.weveEnemyWaveData[ WaveIndex ].healing * GameManager.Instance.GetEnemyHealingRate( WaveEnemyData.isEnableHardModeStrongRate ) * GetAngryAttackRate() );
				}
				intWaitAttackedCount = AttackManager.Instance.NormalAttack( strAttackType, intAttackSubType, intBurst, EnemyType, Parent.GetEffectPos(), 3, null, null, null, intDamage, strAddOpt, OnHitAttack, null, 0, 0 );
				break;	
		case "escape":
				// Escape waits for no hit; after 0.4 s Escape runs, and its completion ends the
				// turn.
				intWaitAttackedCount = 1;
				TimerController.Instance.AddTimer( 0.4f, OnWaitEnemyEscape );
				break;
		case "drain":
				// The drain option is parsed as an integer, so a drain entry needs a numeric
				// option.
				intWaitAttackedCount = AttackManager.Instance.NormalAttack( strAttackType, intAttackSubType, intBurst, -1, GetPos(), -1, null, null, GetLayerObject(), int.Parse(strAddOpt), string.Empty, OnHitAttack, null );
				break;		
		}

		WaitHitAttackCount = intWaitAttackedCount;
		
		//何か予期せぬ事態（huluなど）がおこっても延々とワンターンがとまる要素を打ち消す
		if( intWaitAttackedCount == 0 ) {
			strAttackType = "magic";
			intAttackSubType = 0;
			intBurst = 1;
			
			ChangeEnemyAnimation( ANIMATION_TRIGGER_ATTACK );
			int attack		= (int)( WaveEnemyData.weveEnemyWaveData[ WaveIndex ].attack * GameManager.Instance.GetEnemyAttackRate( WaveEnemyData.isEnableHardModeStrongRate ) * GetAngryAttackRate() );
			intWaitAttackedCount = AttackManager.Instance.NormalAttack( strAttackType, intAttackSubType, intBurst, EnemyType, Parent.GetEffectPos(), 0, null, null, null, attack, strOpt, null, OnHitAttack, strAddOpt, 0 );
			WaitAttackedCount = intWaitAttackedCount;

			if( intWaitAttackedCount == 0 ) {
				FinishedOneAttack();
			}
		}
	}
	
	private void EndTurn() {
		// Acts only during this enemy's turn and only once per turn, whether it is reached from
		// the deferred flag, the escape completion or the end of a pattern.
		if( IsMyTurn && !IsEndMyTurn ) {
			IsEndMyTurn					= true;
			IsWaitEndTurn				= false;
			IsMyTurn					= false;
			AttachEnemyImageGlow.SetActive( false );
			if( OnEndTurnDelegate != null ) {
				OnEndTurnDelegate();
			}
		}
	}
	
	#region Attack
	/// <summary>
	/// Each hit callback lowers the count; when the last hit arrives, FinishedOneAttack runs after
	/// ENEMY_ATTACK_INTERVAL.
	/// </summary>
	private void OnHitAttack() {
		WaitHitAttackCount--;
		if( WaitHitAttackCount <= 0 ) {
			TimerController.Instance.AddTimer( GameSettings.ENEMY_ATTACK_INTERVAL, OnWaitedEnemyAttackInterval );
		}
	}
	
	private void OnWaitedEnemyAttackInterval( TimerController.TIMER iTimer ) {
		FinishedOneAttack();
	}
	
	/// <summary>
	/// After an interval the same entry is attacked again while repeats remain, otherwise the
	/// pattern moves to its next entry; an entry with count 3 therefore attacks three times.
	/// </summary>
	private void FinishedOneAttack() {
		WaitAttackedCount--;
		if( WaitAttackedCount <= 0 ) {
			TimerController.Instance.AddTimer( GameSettings.ENEMY_ATTACK_INTERVAL, OnWaitedNextEnemyAttackCycleInterval );
		} else {
			TimerController.Instance.AddTimer( GameSettings.ENEMY_ATTACK_INTERVAL, OnWaitedNextEnemyAttackInterval );
		}
	}
	
	private void OnWaitedNextEnemyAttackCycleInterval( TimerController.TIMER iTimer ) {
		// 次の攻撃組み合わせへ
		NextAttack();
	}
	
	private void OnWaitedNextEnemyAttackInterval( TimerController.TIMER iTimer ) {
		// 次の攻撃
		Attack();
	}
	
	#endregion
	
	#region Barrier
	/// <summary>
	/// Writes through to the wave record, so a continue can restore the barrier exactly as it
	/// stands.
	/// </summary>
	private void SetBarrierType( int iBarrierType ) {
		BarrierType									= iBarrierType;
		WaveEnemyData.weveEnemyWaveData[ WaveIndex ].barrier.type	= iBarrierType;
	}

	/// <summary>
	/// A level of zero or less removes the barrier and stores 0. Otherwise the level number is
	/// shown only above 1, so level 1 shows no digits.
	/// </summary>
	public void SetBarrierLevel( int iLevel ) {
		BarrierLevel								= iLevel;
		if( BarrierLevel <= 0 ) {
			SetBarrierType( -1 );
			BarrierLevel							= 0;
		} else {
			BarrierLevelNumberSprite.gameObject.SetActive( BarrierLevel > 1 );
			BarrierLevelNumberSprite.SetNumber( BarrierLevel, false );
		}
		WaveEnemyData.weveEnemyWaveData[ WaveIndex ].barrier.level	= BarrierLevel;
	}
	
	private void SetBarrierAttackType( string iBarrierAttackType ) {
		BarrierAttackType						= iBarrierAttackType;
		WaveEnemyData.weveEnemyWaveData[ WaveIndex ].barrier.attackType	= iBarrierAttackType;
	}
	
	/// <summary>
	/// A levelled barrier loses one level per hit and disappears when it reaches zero, since the
	/// level change has then already cleared the type. A barrier without levels disappears on the
	/// first hit that gets through.
	/// </summary>
	private void AttackedBarrier( float iShakeSize ) {
		// レベルを減らしていく
		if( GetIsExistBarrierLevel() ) {
			DecBarrierLevel();
		}
		
		// バリアーに包まれている状態で、レベルなしと指定と普通なら、またはバリアーレベルをもってなく耐えられないならバリアーが消える
		if( GetIsExistBarrierLevel() && BarrierLevel <= 0 || !GetIsExistBarrierLevel() ) {
			Barrier.SetActive( false );
			SetBarrierType( -1 );
		}

		string EffectName	= GetIsBoss() ? "BarrierRefrect_Ring_large" : "BarrierRefrect_Ring_small";
		Vector3 Offset		= GetIsBoss() ? BARRIER_EFFECT_OFFSET[ 1 ] : BARRIER_EFFECT_OFFSET[ 0 ];
		
		ParticleManager.Instance.Play( EffectName, Parent.GetPos() + Offset, null );

		GameStage.Instance.Shake( iShakeSize );
		SoundManager.Instance.PlaySe("SE21");
	}

	/// <summary>
	/// With no option, a bubble can be added when there is no barrier or only a type 0 barrier;
	/// with an option, only when there is none.
	/// </summary>
	public bool GetIsBabbleBarrierble( string iOpt ) {
		return iOpt == string.Empty ? BarrierType <= 0 : BarrierType == -1;
	}

	/// <summary>
	/// Raises the level first. If no barrier existed, it creates one: an empty or "bubble" option
	/// makes a type 0 barrier at the raised level, while any other option makes a type 1 barrier of
	/// that attack type fixed at level 1. No barrier plus IncBarrierLevel(2) gives a type 0 barrier
	/// showing 2.
	/// </summary>
	public void IncBarrierLevel( int iIncLevel = 1, string iOpt = "" ) {
		Log.d( "Enemy.IncBarrierLevel...", BarrierLevel, iIncLevel, BarrierType, iOpt );

		SetBarrierLevel( BarrierLevel + iIncLevel );
		if( BarrierType == -1 ) {
			if( iOpt == string.Empty || iOpt == "bubble" ) {
				// 泡
				SetBarrierType( 0 );
				SetBarrier( 2 );
			} else {
				// レーザー
				SetBarrierType( 1 );
				SetBarrierLevel( 1 );
				SetBarrierAttackType( iOpt );
				SetBarrier( 2 );
			}
		}
	}

	/// <summary>
	/// Does nothing while the level is already 0.
	/// </summary>
	public void DecBarrierLevel( int iDecLevel = 1 ) {
		if( BarrierLevel > 0 ) {
			SetBarrierLevel( BarrierLevel - iDecLevel );
		}
	}
	
	public bool GetIsExistInvalidSickShields() {
		return MyInvalidSickShields.GetIsExistInvalidSickShields();
	}
	
	private bool GetIsExistBarrierLevel() {
		// Barriers that count levels: type 0, or type 2 typed "bubble".
		return ( BarrierType == 0 ) || ( BarrierType == 2 && BarrierAttackType == "bubble" );
	}
	
	public bool GetIsExistBarrier() {
		// Only types 1 and 2 count here, so a type 0 bubble barrier returns false.
		return BarrierType >= 1;
	}
	
	public int GetWaveIndex() {
		return WaveIndex;
	}
	
	/// <summary>
	/// Mode 0 loads the barrier from the record: the saved values on a continue's first wave,
	/// otherwise the wave's original ones. Mode 1 regrows an original type 2 barrier and raises its
	/// level back to the original if it is lower. Mode 2 keeps the current values. Every mode then
	/// refreshes the visuals and returns whether a barrier is present.
	/// </summary>
	private bool SetBarrier( int iIsInitializeLevel ) {
		if( iIsInitializeLevel == 0 ) {
			if( GameManager.Instance.GetIsContinue() && WaveManager.Instance.IsFirstWave ) {
				SetBarrierType( WaveEnemyData.GetBarrierType( WaveIndex ) );
				SetBarrierLevel( WaveEnemyData.GetBarrierLevel( WaveIndex ) );
				SetBarrierAttackType( WaveEnemyData.GetBarrierAttackType( WaveIndex ) );
			} else {
				SetBarrierType( WaveEnemyData.GetOrgBarrierType( WaveIndex ) );
				SetBarrierLevel( WaveEnemyData.GetOrgBarrierLevel( WaveIndex ) );
				SetBarrierAttackType( WaveEnemyData.GetOrgBarrierAttackType( WaveIndex ) );
			}
		} else if( iIsInitializeLevel == 1 ) {
			// 泡だけオプションで表示する
			if( WaveEnemyData.GetOrgBarrierType( WaveIndex ) == 2 ) {
				SetBarrierType( WaveEnemyData.GetOrgBarrierType( WaveIndex ) );
				if( WaveEnemyData.GetOrgBarrierType( WaveIndex ) == 0 || WaveEnemyData.GetOrgBarrierType( WaveIndex ) == 2 ) {
					// バリア０で形状が変わった時にレベルが下がらないように
					if( BarrierLevel < WaveEnemyData.GetOrgBarrierLevel( WaveIndex ) ) {
						SetBarrierLevel( WaveEnemyData.GetOrgBarrierLevel( WaveIndex ) );
					}
				}
			}
		} else if( iIsInitializeLevel == 2 ) {
			// ターンでの表示
		}
		
		if( GetIsExistBarrierLevel() ) {
			SetBarrierLevel( BarrierLevel );
		} else {
			BarrierLevelNumberSprite.gameObject.SetActive( false );
		}
		
		Barrier.SetActive( BarrierType != -1 );
		BarrierImage.SetActive( BarrierType != -1 );
		Babarrier.SetActive( BarrierType == 2 );
		
		// A "random" attack type is resolved once and stored, so later checks see the concrete
		// type. Mark visibility below is decided after this resolution.
		if( BarrierAttackType == BARRIERTYPE_RANDOM ) {
			SetBarrierAttackType( AttackData.GetRandomBarrierType() );
		}
		// Laser barriers use their own mark object; any other typed barrier gets its mark sprite
		// from BarrierMarkImages by attack type, and that dictionary's indexer throws if the type
		// has no entry.
		BarrierMarkImage.SetActive( BarrierAttackType != string.Empty && BarrierAttackType != "bubble" && BarrierType >= 1 && BarrierAttackType != "laser" );
		BarrierMarkImageLasor.SetActive( BarrierAttackType != string.Empty && BarrierAttackType != "bubble" && BarrierType >= 1 && BarrierAttackType == "laser" );
		if( BarrierAttackType != string.Empty && BarrierAttackType != "bubble" && BarrierType >= 1  ) {
			if( BarrierAttackType != "laser" ) {
				BarrierMarkImage.GetComponent<SpriteRenderer>().sprite = SpriteResourceManager.Instance.BarrierMarkImages[ BarrierAttackType ];
				BarrierMarkImage.GetComponent<Animator>().SetTrigger( BARRIERMARK_ANIMATION_DEFAULT );
			}
		}
		return BarrierType != -1;
	}
	#endregion

	/// <summary>
	/// Setting IsEscaped keeps Death from giving rewards. After 1.4 s the escape-shown delegate
	/// runs, which notifies the parent and ends the turn.
	/// </summary>
	private void Escape() {
		Log.d( "Enemy.Escape" );
		IsEscaped = true;
		HideOptions();
		
		EnemyAnimator.SetTrigger( ANIMATION_TRIGGER_ESCAPE );
		TimerController.Instance.AddTimer( 1.4f, OnCompleteEnemyEscapeAnimationForEndAnimation );
	}
	
	/// <summary>
	/// Restarts the shake at full size even if one is already running.
	/// </summary>
	private void ShakeBarrier() {
		IsShakeBarrier			= true;
		ShakeBarrierSize		= GameSettings.BARRIER_SHAKE_SIZE;
	}

	private void ShowSickEffect( Health.Sick iSick ) {
		// Sick.Type is used directly as the index into the four particle systems.
		SickEffects[ iSick.Type ].Play();
	}

	private void HideSickEffect( Health.Sick iSick ) {
		SickEffects[ iSick.Type ].Stop();
	}

	private void HideAllSickEffect() {
		for( int i = 0; i < SickEffects.Length; i++ ) {
			SickEffects[ i ].Stop();
		}
	}

	/// <summary>
	/// Called when a dropped chest's animation reaches its target, to redraw the chest counts.
	/// </summary>
	private void OnHitGotChest( GotChest iGotChest ) {
		GameManager.Instance.RedrawChestCounts();
	}

	private void OnWaitEnemyEscape( TimerController.TIMER iTimer ) {
		Escape();
	}

	/// <summary>
	/// Fired by the 0.3 s timer that StartMyTurn sets once the countdown has reached zero.
	/// </summary>
	private void OnWaitEnemyStartAttack( TimerController.TIMER iTimer ) {
		StartAttack();
	}

}
