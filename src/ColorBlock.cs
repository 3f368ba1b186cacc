/*
 * Drives one block of the puzzle grid, made up of a color type, at most one of the fever,
 * collect-fever or heal roles, and a ColorBlockHealth whose callbacks (OnSick, OnSickLevelChanged,
 * OnRecoveredSick) swap sprites and may remove the block. UpdateGameManager is called from outside
 * with a delta time each step. It advances a quadratic fall, decays the push offset applied to the
 * SAnimator child, and can redraw the selection line. Removal by drawing starts effects whose
 * callbacks decrement WaitEndDeleteCount, and the OnDelete delegate runs when an EndDelete call
 * finds that count at zero or below. Blocks are reused: Initialize, InitializeForContinue and
 * RespawnToNewColorBlock set a block up again, and FinalizeColorBlock clears its state.
 */
using UnityEngine;

public class ColorBlock : Block {
	/// <summary>
	/// Color type 5 shows ColorBlockMulti instead of ColorBlockImage and is never given the fever
	/// role; the methods below compare against the literal 5, not this constant.
	/// </summary>
	public const int COLORTYPE_ALMIGHTY							= 5;
	private const int OPTTYPE_BOMB								= 0;
	
	public delegate void OnDelete();
	public delegate void OnEndSplit();
	public delegate void OnFell( Block iBlock );
	
	/// <summary>
	/// Child object whose localPosition carries the push offset and skill-match jitter, so those
	/// effects move the visuals without changing the block's grid position.
	/// </summary>
	public GameObject						SAnimator								= null;
	public Animator							ColorBlockAnimator						= null;
	public GameObject						ColorBlockImage							= null;
	public GameObject						ColorBlockMulti							= null;
	public GameObject						NormalOpt								= null;
	public SpriteRenderer					ImageFSpriteRenderer					= null;
	public SpriteRenderer					ImageBSpriteRenderer					= null;
	public GameObject						SelectedMarkDot							= null;
	public GameObject						SelectedMarkLine						= null;
	public GameObject						ColorBlockSick							= null;
	public GameObject						ColorBlockSickSkin						= null;
	public GameObject						FeverImage								= null;
	public GameObject						CollectFeverImage						= null;
	public GameObject						HealImage								= null;
	
	public SortingLayerGroup 				MySortingLayerGroup						= null;

	public int								ColorType								{ get; private set; }
	public bool								SameColorChecked						{ get; set; }
	public bool								IsBlank									{ get; private set; }
	/// <summary>
	/// Damage stored by SetSelected when the block is selected and handed to AttackFromColorBlock
	/// when the block is removed by drawing.
	/// </summary>
	public int 								RsvDamage								{ get; private set; }
	public ColorBlockHealth 				ColorBlockHealth						{ get; private set; }
	public bool								IsFeverBlock							{ get; private set; }
	public bool								IsCollectFeverBlock						{ get; private set; }
	public bool								IsHealBlock								{ get; private set; }
	
	/// <summary>
	/// FallStartY and PassedTimeForFall define the fall curve y = FallStartY + t² · FALL_SPEED,
	/// with t reset to 0 in StartFall.
	/// </summary>
	private float							FallStartY;
	private float							PassedTimeForFall;
	private bool							IsFalling;
	/// <summary>
	/// A result fall ignores the blocks below and only stops once the block is past -SCREEN_HEIGHT.
	/// </summary>
	private bool							IsFallingForResult;
	private bool							IsDark;
	/// <summary>
	/// Number of pending removal effects; each one adds 1 when started and subtracts 1 in its
	/// callback, and EndDelete only runs OnDeleteDelegate when this is zero or below.
	/// </summary>
	private int								WaitEndDeleteCount						= 0;
	private OnFell							OnFellDelegate							= null;
	private OnEndSplit						OnEndSplitDelegate						= null;
	private OnDelete						OnDeleteDelegate						= null;
	
	/// <summary>
	/// Remember which selection marks HideForBlink turned off, so that ShowForBlink can restore
	/// exactly those.
	/// </summary>
	private bool							IsShowDotForBlink						= false;
	private bool							IsShowLineForBlink						= false;
	
	/// <summary>
	/// Static, so every block shares one landing-sound throttle; resetting it in any block resets
	/// it for all of them.
	/// </summary>
	private static float					LastPlayedGetDownSETime					= 0;
	private static float 					GetDownSeCount							= 0;

	private bool							IsPushed										= false;
	/// <summary>
	/// Accumulated impulse from Push calls; it decays each update and feeds
	/// SAnimatorPositionForPushedPower.
	/// </summary>
	private Vector3							PushedPower										= new Vector3();
	private bool							IsSkillMatched									= false;

	private Vector3							SAnimatorPositionForPushedPower					= new Vector3();
	
	private Vector3							SAnimatorPosition								= Vector3.zero;
	
	/// <summary>
	/// When set, SelectedMarkLine is drawn from this block toward this target.
	/// </summary>
	private ColorBlock						ConnectionTargetBlock							= null;
	
	private bool							IsAutoCalcRedrawSelectedMarkLine				= false;
	/*
	 * LIFECYCLE...
	 */
	void Awake() {
		// Awake creates the health object and registers its callbacks; the other methods
		// dereference ColorBlockHealth without checks, so this must run before them.
		ColorBlockHealth = new ColorBlockHealth();
		ColorBlockHealth.Initialize( OnSick, OnSickLevelChanged, OnRecoveredSick, OnTurnedHealth );
		
		IsPushed = false;
		PushedPower = new Vector3();
		IsSkillMatched = false;
		
		SAnimatorPosition = Vector3.zero;
		
		SAnimatorPositionForPushedPower = Vector3.zero;
	}
	
	public void UpdateGameManager( float iDeltaTime ) {
		/* DURING FALLING...
		 */
		if ( IsFalling == true ) {
			PassedTimeForFall += iDeltaTime;
			// Example: 0.5 s into the fall the block sits at FallStartY + 0.25 · FALL_SPEED.
			float aNextY = ( FallStartY + ( PassedTimeForFall * PassedTimeForFall * GameSettings.FALL_SPEED ) );
			
			if ( IsFallingForResult == false ) {
				// Query the manager for a block in column IdX starting at row IdY - 1; the landing
				// check below keeps this block 100 units above it.
				ColorBlock aFirstBlock = ColorBlockManager.Instance.FindFirstBottomBlock( IdX, ( IdY - 1 ) );
				
				if ( aFirstBlock != null )                                                                              {
					// Example: the block below rests at y 300 and aNextY is 350. Since 350 - 100 ≤
					// 300, the block is clamped to 400. If the lower block is still falling, this
					// block only rides 100 above it; otherwise it snaps to fixed y + 100 and
					// stops.
					if ( ( aNextY - 100 ) <= aFirstBlock.GetY() )                                 {
						aNextY = ( aFirstBlock.GetY() + 100 );
						
						if ( aFirstBlock.IsFalling == false )                                                           {
							aNextY = ( aFirstBlock.GetFixedY() + 100 );
							
							StopFall( aFirstBlock.IdY + 1 );
						}
					}
				}
				else {
					// With nothing below, the block lands at y 0, which is row 0.
					if ( aNextY <= 0 ) {
						aNextY = 0;
						
						StopFall( 0 );
					}
				}
				
				SetY( aNextY );
			}
			else {
				// Result falls only move; StopFall skips the snap and landing sound for them.
				SetY( aNextY );
				if ( aNextY <= -GameSettings.SCREEN_HEIGHT ) {
					StopFall( 0 );
				}
			}
		}
		
		if ( IsSkillMatched == true || IsPushed == true ) {
			if ( IsPushed == true ) {
				// The push impulse is damped by 1 - 6·dt and the offset by 1 - 12·dt, each clamped
				// at 0. At dt = 1/60 these are 0.9 and 0.8. Starting from offset 0 and power
				// (10,0), the offset becomes 10, then 10 + 9 - 8 = 11, and it shrinks as the power
				// decays.
				float aPushPowerRate = ( 1.0f - (  6 * iDeltaTime ) ); 
				if ( aPushPowerRate < 0 ) aPushPowerRate = 0;
				PushedPower *= aPushPowerRate;
				
				float aRolloutPowerRate = ( 1.0f - ( 12 * iDeltaTime ) ); 
				if ( aRolloutPowerRate < 0 ) aRolloutPowerRate = 0;
				SAnimatorPositionForPushedPower += ( PushedPower - ( ( SAnimatorPositionForPushedPower ) * aRolloutPowerRate ) );
				
				// Once the offset is under 2 units it is zeroed and the push ends.
				if ( SAnimatorPositionForPushedPower.magnitude < 2 ) {
					SAnimatorPositionForPushedPower = Vector3.zero;
					IsPushed = false;
				}
			}
			
			SAnimatorPosition.x = SAnimatorPositionForPushedPower.x;
			SAnimatorPosition.y = SAnimatorPositionForPushedPower.y;
			
			if ( IsSkillMatched == true ) {
				// Unity's integer Random.Range excludes its maximum, so the jitter is -2 to 1 on
				// each axis, drawn again every update while IsSkillMatched holds.
				SAnimatorPosition.x += ( Random.Range( -2, 2 ) );
				SAnimatorPosition.y += ( Random.Range( -2, 2 ) );
			}
			
			SAnimator.transform.localPosition = SAnimatorPosition;
		}
		
		/* WHEN YOU AUTORECALC...
		 */
		if ( IsAutoCalcRedrawSelectedMarkLine == true ) {
			// Redrawn every update because both ends of the line include SAnimator offsets that
			// can move each frame.
			RedrawSelectedMarkLine();
		}
	}
	
	/*
	 * COMMAND...
	 */
	public void Push( Vector3 iFrom, float iPower ) {
		IsPushed = true;
		// Impulses add up, directed away from iFrom; if iFrom equals the block position the
		// direction normalizes to zero, but IsPushed is still set.
		PushedPower += ( ( GetPos() - iFrom ).normalized * iPower );
	}
	
	public void Initialize( int iIdX, int iIdY, int iColorType, bool iIsFeverBlock, bool iIsCollectFeverBlock, bool iIsHealBlock, ColorBlockHealth.ColorBlockSick iSick, float iY ) {
		// Hands the manager's transform and the grid ids to the base Block setup, then resets the
		// per-use state.
		InitializeCommon( ColorBlockManager.Instance.gameObject.transform, iIdX, iIdY );
		gameObject.name				= "ColorBlock";
		IsBlank 					= false;
		IsFalling					= false;
		RsvDamage					= 0;
		IsSkillMatched				= false;
		IsPushed					= false;
		
		SAnimatorPosition 					= Vector3.zero;
		SAnimatorPositionForPushedPower 	= Vector3.zero;
		
		IsAutoCalcRedrawSelectedMarkLine	= false;
		
		gameObject.SetActive( true );
		
		// HideColorBlockSick restores the normal images and reapplies the previous color and
		// flags; the SetColorType call after it then applies the new values.
		HideColorBlockSick( false );
		
		SetColorType( iColorType, iIsFeverBlock, iIsCollectFeverBlock, iIsHealBlock, iSick, true, false );
		SetSelected( false );
		
		// Colors are first set to light and then ToDark is called, so every initialized block
		// starts dark. ToDark darkens the sick skin only if the current sickness is a skin type.
		IsDark = false;
		ImageFSpriteRenderer.color					= GameSettings.COLOR_LIGHT;
		ImageBSpriteRenderer.color					= GameSettings.COLOR_LIGHT;
		ColorBlockSickSkin.GetComponent<SpriteRenderer>().color	= GameSettings.COLOR_LIGHT;
		ToDark();
		
		SetY( iY );
	}
	
	public void InitializeForContinue( int iColorType, bool iIsFeverBlock, bool iIsCollectFeverBlock, bool iIsHealBlock, ColorBlockHealth.ColorBlockSick iSick ) {
		// Sickness is cleared before SetColorType applies the new sick state.
		ColorBlockHealth.RecoverSick( -1, false, false );
		gameObject.SetActive( true );
		HideColorBlockSick( false );
		SetColorType( iColorType, iIsFeverBlock, iIsCollectFeverBlock, iIsHealBlock, iSick, true, false );
		IsBlank = false;
		RsvDamage					= 0;
		// Restarts the shared landing-sound throttle.
		LastPlayedGetDownSETime 	= Time.time;
		GetDownSeCount				= 0;
		
		IsPushed					= false;
		IsSkillMatched				= false;
		
		SAnimatorPosition 					= Vector3.zero;
		SAnimatorPositionForPushedPower 	= Vector3.zero;
		
		IsAutoCalcRedrawSelectedMarkLine	= false;
		
		IsDark = false;
		ImageFSpriteRenderer.color					= GameSettings.COLOR_LIGHT;
		ImageBSpriteRenderer.color					= GameSettings.COLOR_LIGHT;
		ToDark();
		
		SetSelected( false );
	}
	
	public void FinalizeColorBlock() {
		SameColorChecked 		= false;
		IsBlank 				= false;
		RsvDamage				= 0;
		IsFeverBlock 			= false;
		IsCollectFeverBlock		= false;
		IsHealBlock				= false;
		IsFalling 				= false;
		IsFallingForResult		= false;
		IsDark					= false;
		WaitEndDeleteCount 		= 0;
		OnFellDelegate 			= null;
		OnEndSplitDelegate		= null;
		OnDeleteDelegate		= null;
		
		IsShowDotForBlink		= false;
		IsShowLineForBlink		= false;
		
		// These statics are shared, so finalizing one block resets the landing-sound throttle for
		// all blocks.
		LastPlayedGetDownSETime	= 0;
		GetDownSeCount			= 0;
		
		IsPushed				= false;
		PushedPower				= new Vector3();
		IsSkillMatched			= false;
		
		SAnimatorPositionForPushedPower 	= Vector3.zero;
		
		SAnimatorPosition 		= Vector3.zero;
		
		ConnectionTargetBlock	= null;
		
		IsAutoCalcRedrawSelectedMarkLine	= false;
		
		// Guarded because ColorBlockHealth is only created in Awake.
		if ( ColorBlockHealth != null ) {
			ColorBlockHealth.RecoverSick( -1, false, false );
			HideColorBlockSick( false );
		}
		
		SAnimator.transform.localPosition = Vector3.zero;
	}
	
	/// <summary>
	/// Moves the block to iNextY before activating it and applying the new color, and leaves it not
	/// falling.
	/// </summary>
	public void RespawnToNewColorBlock( int iColorType, bool iIsFeverBlock, bool iIsCollectFeverBlock, bool iIsHealBlock, ColorBlockHealth.ColorBlockSick iSick, float iNextY ) {
		IsBlank 	= false;
		IsFalling	= false;

		IsAutoCalcRedrawSelectedMarkLine	= false;
		
		ColorBlockHealth.RecoverSick( -1, false, false );
		SetY( iNextY );
		
		gameObject.SetActive( true );

		SetColorType( iColorType, iIsFeverBlock, iIsCollectFeverBlock, iIsHealBlock, iSick, true, false );
		SetSelected( false );
	}

	
	public bool GetIsSelectable() {
		// Selectable means removable and also in a state that the health object reports as
		// selectable.
		return ( GetIsRemovable() == true ) && ( ColorBlockHealth.GetIsSelectableState() == true );
	}
	
	public bool GetIsRemovable() {
		// A negative ColorType has no sprites (ChangeColorType skips them), and such blocks, like
		// blank or falling ones, can't be removed.
		return ( ( IsBlank == false ) && ( ColorType >= 0 ) && ( IsFalling == false ) );
	}
	
	public void Attacked( bool iIsSpecialSickStateOnly ) {
		// A normal block is removed outright. A sick block, or any block when only special sick
		// states are targeted, instead loses one sick level if its health allows recovery from
		// attacks.
		bool aIsNormal = ( ( iIsSpecialSickStateOnly == false ) && ( ColorBlockHealth.GetIsNormalBlockState() == true ) );
		
		if( aIsNormal == false ) {
			if( ColorBlockHealth.GetIsRecoverSickFromAttack() == true ) {
				ColorBlockHealth.RecoverSick( 1, true, false );
			}
		}
		else {
			RemoveBlock( true );
		}
	}
			
	public void RemoveBlockByDraw( bool iIsAttack, int iDeleteIndex, int iChainBlockCount, bool iIsLast, OnDelete iOnDelete ) {
		// Stored before any effect starts, because the callbacks below call EndDelete, which
		// invokes it.
		OnDeleteDelegate = iOnDelete;
		
		int aCurrentPlayerIndex = ShimobeManager.Instance.GetCurrentShimobeIndex();

		if ( GetIsRemovable() == true ) {
			int aRecoverHp = 0;
			WaitEndDeleteCount = 0;
			
			// A chain-sick block only loses its chain; it is not removed and deals no attack or
			// heal, and EndDelete runs immediately with the count still 0.
			if ( ColorBlockHealth.GetState( ColorBlockHealth.COLORBLOCKSICKTYPE_CHAIN ) == true ) {
				ColorBlockHealth.RecoverSick( -1, true, false );
				
				EndDelete();
				return;
			}
			else {
				IsSkillMatched = false;
					
				// Only the first matching role applies. A sick normal-state block fires a sick
				// attack, a fever block shows the fever effect, and a collect-fever block collects
				// nearby fever blocks on a timer; each of these adds one pending effect. A heal
				// block adds the player's resilience to the HP to recover.
				if ( ( ColorBlockHealth.IsHealthy() == false ) && ( ColorBlockHealth.GetIsNormalBlockState() == true ) ) {
					DoSick( OnHitSick );
					WaitEndDeleteCount += 1;
				}
				else if ( IsFeverBlock == true ) {
					GotFeverManager.Instance.ShowGotFever( GetPos(), OnHitGotFeverEffect );
					WaitEndDeleteCount += 1;
				}
				else if ( IsCollectFeverBlock == true ) {
					ParticleManager.Instance.Play( "CollectFever", GetPos() );
					ColorBlockManager.Instance.CollectFeverBlock( GetPos(), GameSettings.COLLECTFEVER_NORMALRADIUS );

					TimerController.Instance.AddTimer( GameSettings.GOTFEVER_EFFECT_TIMEBASE, OnCollectedAllFeverBlock );
					WaitEndDeleteCount += 1;
				}
				else if ( IsHealBlock == true ) {
					aRecoverHp += ShimobeManager.Instance.GetSumResilience( aCurrentPlayerIndex, 0, true );
				}
			}
			
			if ( iIsAttack == true ) {
				if ( ColorBlockHealth.GetState( ColorBlockHealth.COLORBLOCKSICKTYPE_CHAIN ) == false ) {
					ColorBlockManager.Instance.AttackFromColorBlock( this, GetRsvDamage(), true );
				}
			}
				
			// On the last block of a chain, passive effects replace (not add to) aRecoverHp.
			// Example: resilience 50, chain of 8, matchcolorrecover 1.25 gives 50 · 8 · 0.25 =
			// 100. A longchainrecover result then overwrites it again, using a rate above 1 or
			// else a flat value.
			if ( iIsLast == true ) {
				ShimobeManager.EFFECTED_VALUE aEffectedValueForColorCount = ShimobeManager.Instance.GetEffectedValuesByFeatureEffectType( aCurrentPlayerIndex, "matchcolorrecover", ColorType.ToString() );
				if ( aEffectedValueForColorCount.SumPerValue > 1 ) {
					int aResilience = ShimobeManager.Instance.GetSumResilience( aCurrentPlayerIndex, 0, false );
					aRecoverHp = (int) ( aResilience * iChainBlockCount * ( aEffectedValueForColorCount.SumPerValue - 1 ) );
				}
				
				ShimobeManager.EFFECTED_VALUE aEffectedValueForChainBlockCount = ShimobeManager.Instance.GetEffectedValuesByFeatureEffectType( aCurrentPlayerIndex, "longchainrecover", (float) iChainBlockCount );
				if ( aEffectedValueForChainBlockCount.SumPerValue > 1 ) {
					int aResilience = ShimobeManager.Instance.GetSumResilience( aCurrentPlayerIndex, 0, false );
					aRecoverHp = (int) ( aResilience * ( aEffectedValueForChainBlockCount.SumPerValue - 1 ) );
				}
				else if ( aEffectedValueForChainBlockCount.SumValue > 1 ) {
					aRecoverHp = (int) ( aEffectedValueForChainBlockCount.SumValue );
				}
			}
			
			if ( aRecoverHp > 0 ) {
				GotHealManager.Instance.ShowGotHeal( GetPos(), aRecoverHp, OnHitGotHealEffect );
				WaitEndDeleteCount += 1;
			}
			
			// EndDelete runs before RemoveBlock, so with no pending effects OnDeleteDelegate fires
			// while the block is still active.
			EndDelete();
			
			if ( ColorBlockHealth.GetState( ColorBlockHealth.COLORBLOCKSICKTYPE_CHAIN ) == false ) {
				RemoveBlock( true );
			}
		}
	}
	
	private void OnCollectedAllFeverBlock( TimerController.TIMER iTimer ) {
		// Balances the +1 made when the collect-fever timer was started.
		WaitEndDeleteCount -= 1;
		
		EndDelete();
	}
	
	private void EndDelete() {
		if ( ( WaitEndDeleteCount <= 0 ) && ( OnDeleteDelegate != null ) ) {
			OnDeleteDelegate();
		}
	}
	
	private void OnHitGotHealEffect( GotHeal iGotHeal ) {
		// The heal is only applied when the effect arrives, before the pending count is released.
		MyHP.Instance.Recover( iGotHeal.HealPoint, false );
		
		WaitEndDeleteCount -= 1;
		EndDelete();
	}
	
	private void OnHitGotFeverEffect( GotFever iGotFever ) {
		FeverManager.Instance.AddFeverPoint( GameSettings.FEVERBLOCK_POINT );
		
		WaitEndDeleteCount -= 1;
		EndDelete();
	}

	private void OnHitSick() {
		WaitEndDeleteCount -= 1;
		EndDelete();
	}
	
	private void RemoveBlock( bool iIsRecoverSick = true, bool iIsShowEffect = true ) {
		// IsBlank makes removal happen once: a second call neither plays the effect nor counts the
		// crushed block again.
		if ( IsBlank == false ) {
			if ( iIsRecoverSick == true ) {
				ColorBlockHealth.RecoverSick( -1, iIsShowEffect, false );
			}
			
			if ( iIsShowEffect == true ) {
				ParticleManager.Instance.Play( "NormalDelete", GetPos(), null, ColorType );
			}
			
			DungeonPlayDataManager.CrushBlock( ColorType, 1 );
			
			gameObject.SetActive( false );
			
			IsBlank = true;
		}
	}
	
	private void DoSick( AttackManager.OnHit iOnHitSick ) {
		// Only sick type 0 deals damage: max HP times COLORBLOCK_SICKDAMAGE_RATIO, raised to at
		// least 1. Other types send 0. Completion comes back through iOnHitSick.
		int aType = ColorBlockHealth.GetSick().Type;
		
		int aDamage = 0;
		if( aType == 0 ) {
			aDamage = (int) ( ShimobeManager.Instance.GetSumMaxHP() * GameSettings.COLORBLOCK_SICKDAMAGE_RATIO );
			if( aDamage <= 0 ) aDamage = 1;
		}
		
		AttackManager.Instance.NormalAttack( "magic", aType, 1, -1, new Vector2( GetX(), GetY() ), 0, null, null, null, aDamage, string.Empty, iOnHitSick, null, GameSettings.COLORBLOCK_SICK_LASER_WIDTH, GameSettings.COLORBLOCK_SICK_LASER_TIME );
	}

	public int GetRsvDamage() {
		return RsvDamage;
	}

	public int Fall( OnFell iOnFell, bool iIsResultFall ) {
		// A fall starts only for a non-blank block above its fixed y, or for any non-blank block
		// in a result fall. The return of 1 or 0 lets callers add up how many blocks started
		// falling.
		if ( ( GetY() > GetFixedY() ) || ( iIsResultFall == true ) ) {
			if ( ( IsBlank == false ) ) {
				// Replaced on every successful call, even if the block is already falling and
				// StartFall leaves the current fall alone.
				OnFellDelegate = iOnFell;
				
				StartFall( iIsResultFall );
				
				return 1;
			}
		}
		
		return 0;
	}
	
	public void RestorePosition() {
		SetPos( GetFixedX(), GetFixedY() );
	}
	
	public void ChangeLayerObjectToSkill( AttackData.SKILL_DATA iSkillData, bool iIsPlayVoice ) {
		LayerObjectManager.Instance.ChangeLayerObjectToSkill( IdX, IdY, iSkillData, iIsPlayVoice );
		DungeonPlayDataManager.AddSkillBlockCount(1);
	}
	
	/* SELECTED...
     */
	public void SetSelected( bool iIsSelected, ColorBlock iConnectionTargetBlock = null, bool iIsAnimation = false, int iSelectedMarkDotType = -1, int iDamage = -1 ) {
		if ( iIsAnimation == true ) {
			if ( iIsSelected == true ) {
				ParticleManager.Instance.Play( "BlockSelect_RippleW", GetPos() );
			}
		}
		
		// RsvDamage is updated only on selection; deselecting keeps the last value.
		if ( iIsSelected == true ) {
			RsvDamage = iDamage;
		}
		
		SelectedMarkDot.SetActive( iIsSelected );
		ConnectionTargetBlock = iConnectionTargetBlock;
		
		RedrawSelectedMarkLine();
		
		// Deselecting resets the dot to type 0, which also clears IsSkillMatched, before any
		// explicit iSelectedMarkDotType is applied.
		if ( iIsSelected == false ) {
			SetSelectedMarkDotType( 0 );
			IsShowDotForBlink	= false;
			IsShowLineForBlink	= false;
		}
			
		if ( iSelectedMarkDotType != -1 ) {
			SetSelectedMarkDotType( iSelectedMarkDotType );
		}
	}
	
	public void StartAutoCalcRedrawSelectedMarkLine() {
		IsAutoCalcRedrawSelectedMarkLine = true;
	}
	
	public void RedrawSelectedMarkLine() {
		SelectedMarkLine.SetActive( ConnectionTargetBlock != null );
		
		if ( ConnectionTargetBlock != null ) {
			// aDiff points from the target to this block, and the line's local position is half of
			// it back toward the target, which puts it at the midpoint.
			Vector3 aDiff			= GetPosWithSAnimatorPosition() - ConnectionTargetBlock.GetPosWithSAnimatorPosition();
			Vector3 aChildLocalPos 	= ( -aDiff / 2 );
			SelectedMarkLine.transform.localPosition = aChildLocalPos;
			
			// Vector3.Angle is unsigned. Flipping aDiff when x > 0 makes both directions give the
			// same angle: a target 100 to the right gives aDiff (-100,0) and one to the left is
			// flipped to (-100,0), so both yield 90°.
			float aAngle = Vector3.Angle( aDiff.x > 0 ? -aDiff : aDiff, Vector3.up );
			SelectedMarkLine.transform.localRotation = Quaternion.AngleAxis( aAngle, Vector3.forward );

			// The line sprite spans 100 units at scale 1, so neighbors 100 apart give scale 1 and
			// diagonal neighbors about 141 apart give about 1.41.
			SelectedMarkLine.transform.localScale = Vector3.one * ( aDiff.magnitude / 100 );
		}
	}
	
	public Vector3 GetPosWithSAnimatorPosition() {
		return ( GetPos() + SAnimatorPosition );
	}
	
	public void HideForBlink() {
		// The visible state is saved only if a mark is showing, so hiding twice in a row keeps the
		// first saved state.
		if ( ( SelectedMarkDot.activeSelf == true ) || ( SelectedMarkLine.activeSelf == true ) ) {
			IsShowDotForBlink	= SelectedMarkDot.activeSelf;
			IsShowLineForBlink	= SelectedMarkLine.activeSelf;
			
			SelectedMarkDot.SetActive( false );
			SelectedMarkLine.SetActive( false );
		}
	}
	
	public void ShowForBlink() {
		// The saved flags stay set after showing; they are only cleared by deselecting or by
		// FinalizeColorBlock.
		if ( ( IsShowDotForBlink == true ) || ( IsShowLineForBlink == true ) ) {
			SelectedMarkDot.SetActive( IsShowDotForBlink );
			SelectedMarkLine.SetActive( IsShowLineForBlink );
		}
	}
	
	public void SetSelectedMarkDotType( int iType ) {
		SelectedMarkDot.GetComponent<SpriteRenderer>().sprite = SpriteResourceManager.Instance.SelectedMarkDot[ iType ];
		
		// Dot type 1 turns on the skill-match jitter in UpdateGameManager, and every other type
		// turns it off.
		IsSkillMatched = ( ( iType == 1 ) ? true : false );
	}
	
	public bool GetIsDark() {
		return IsDark;
	}
	
	public void ToDark() {
		IsDark = true;
		ImageFSpriteRenderer.color						= GameSettings.COLOR_DARK;
		ImageBSpriteRenderer.color						= GameSettings.COLOR_DARK;
		ColorBlockMulti.GetComponent<SpriteRenderer>().color	= GameSettings.COLOR_DARK;
		HealImage.GetComponent<SpriteRenderer>().color			= GameSettings.COLOR_DARK;
		CollectFeverImage.GetComponent<SpriteRenderer>().color	= GameSettings.COLOR_DARK;
		
		if ( ColorBlockHealth.GetIsSkinTypeSick() == true ) {
			ColorBlockSickSkin.GetComponent<SpriteRenderer>().color = GameSettings.COLOR_DARK;
		}
	}
	
	public void ToLight() {
		IsDark = false;
		ImageFSpriteRenderer.color						= GameSettings.COLOR_LIGHT;
		ImageBSpriteRenderer.color						= GameSettings.COLOR_LIGHT;
		ColorBlockMulti.GetComponent<SpriteRenderer>().color	= GameSettings.COLOR_LIGHT;
		HealImage.GetComponent<SpriteRenderer>().color			= GameSettings.COLOR_LIGHT;
		CollectFeverImage.GetComponent<SpriteRenderer>().color	= GameSettings.COLOR_LIGHT;
		
		if ( ColorBlockHealth.GetIsSkinTypeSick() == true ) {
			ColorBlockSickSkin.GetComponent<SpriteRenderer>().color = GameSettings.COLOR_LIGHT;
		}
	}
	
	/* SICK...
	 */
	public void OnSick( ColorBlockHealth.ColorBlockSick iSick, bool iIsSpawnBlock ) {
		// Frozen and chain lay a skin over the block, with the sprite chosen by Level - 1, so
		// level 1 uses index 0. Split and tree replace the block image and drop the heal and fever
		// roles. Any other type shows the ColorBlockSick sprite picked by its type.
		switch( iSick.Type ) {
		case ColorBlockHealth.COLORBLOCKSICKTYPE_FROZEN:
			ColorBlockSickSkin.GetComponent<SpriteRenderer>().sprite = SpriteResourceManager.Instance.ColorBlockSickFrozenSprites[ iSick.Level - 1 ];
 			ColorBlockSickSkin.SetActive( true );
			
			// When the sickness is applied while spawning, the layer skill is left in place.
			BrokenSkill( iIsSpawnBlock );
			break;
			
		case ColorBlockHealth.COLORBLOCKSICKTYPE_SPLIT:
			HealToNormal();
			
			ColorBlockImage.SetActive( true );
			ColorBlockImage.GetComponent<SpriteRenderer>().sprite = SpriteResourceManager.Instance.ColorBlockSickSplitSprite;
			ColorBlockMulti.SetActive( false );
			NormalOpt.SetActive( false );
			SetIsFever( false );
			
			BrokenSkill( iIsSpawnBlock );
			break;
			
		case ColorBlockHealth.COLORBLOCKSICKTYPE_TREE:
			HealToNormal();
			
			ColorBlockImage.SetActive( true );
			ColorBlockImage.GetComponent<SpriteRenderer>().sprite = SpriteResourceManager.Instance.ColorBlockSickTreeSprites[ iSick.Level - 1 ];
			ColorBlockMulti.SetActive( false );
			NormalOpt.SetActive( false );
			NormalOpt.SetActive( false );
			SetIsFever( false );
			
			BrokenSkill( iIsSpawnBlock );
			break;
			
		case ColorBlockHealth.COLORBLOCKSICKTYPE_CHAIN:
			ColorBlockSickSkin.GetComponent<SpriteRenderer>().sprite = SpriteResourceManager.Instance.ColorBlockSickChainSprites[ iSick.Level - 1 ];
 			ColorBlockSickSkin.SetActive( true );
			
			BrokenSkill( iIsSpawnBlock );
			break;
			
		default:
			{
				HealToNormal();
				
				ColorBlockSick.SetActive( true );
				ColorBlockSick.GetComponent<SpriteRenderer>().sprite = SpriteResourceManager.Instance.ColorBlockSickSprites[ iSick.Type ];
				NormalOpt.SetActive( true );
			}
			break;
		}
	}
	
	private void BrokenSkill( bool iIsSpawnBlock ) {
		if ( iIsSpawnBlock == false ) {
			LayerObjectManager.Instance.BrokenSkill( IdX, IdY );
		}
	}
	
	public float GetFeverAnimationNormalizedTime() {
		return FeverImage.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime;
	}
	
	public float GetHealAnimationNormalizedTime() {
		return HealImage.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime;
	}
	
	public void OnSickLevelChanged( ColorBlockHealth.ColorBlockSick iSick, bool iIsAdded ) {
		switch( iSick.Type ) {
			case ColorBlockHealth.COLORBLOCKSICKTYPE_FROZEN:
				ColorBlockSickSkin.GetComponent<SpriteRenderer>().sprite = SpriteResourceManager.Instance.ColorBlockSickFrozenSprites[ iSick.Level - 1 ];
				break;
				
			case ColorBlockHealth.COLORBLOCKSICKTYPE_TREE:
				ColorBlockImage.GetComponent<SpriteRenderer>().sprite = SpriteResourceManager.Instance.ColorBlockSickTreeSprites[ iSick.Level - 1 ];
				break;
		}
		
		// When the change is not an addition, frozen and tree play their break effect and sound.
		if( iIsAdded == false ) {
			switch( iSick.Type ) {
				case ColorBlockHealth.COLORBLOCKSICKTYPE_FROZEN:
					ParticleManager.Instance.Play( "ColorBlockSickBrokenFrozen", GetPos() );
					SoundManager.Instance.PlaySe("SE18");
				break;
				
				case ColorBlockHealth.COLORBLOCKSICKTYPE_TREE:
					ParticleManager.Instance.Play( "ColorBlockSickBrokenTree", GetPos() );
					SoundManager.Instance.PlaySe("SE17");
				break;
			}
		}
	}
	
	public void OnTurnedHealth( ColorBlockHealth.ColorBlockSick iSick ) {;}
	
	public void OnRecoveredSick( ColorBlockHealth.ColorBlockSick iSick, bool iIsFullRecovered, bool iIsShowEffect, bool iIsNotBreakBlock ) {
		// Recovery always hides the sick visuals and deselects the block.
		HideColorBlockSick( iIsNotBreakBlock );
		SetSelected( false );
		
		switch( iSick.Type ) {
			case ColorBlockHealth.COLORBLOCKSICKTYPE_FROZEN:
				if( iIsShowEffect == true ) {
					ParticleManager.Instance.Play( "ColorBlockSickBrokenFrozen", GetPos() );
					SoundManager.Instance.PlaySe("SE18");
				}
				break;
				
			case ColorBlockHealth.COLORBLOCKSICKTYPE_SPLIT:
				ColorBlockManager.Instance.OnDeleteSplit();
				if( iIsShowEffect == true ) {
					ParticleManager.Instance.Play( "ColorBlockSickBrokenSplit", GetPos() );
					SoundManager.Instance.PlaySe("SE19");
				}
				
				if ( iIsNotBreakBlock == false ) {
					// Passing false keeps RemoveBlock from calling RecoverSick again from inside
					// this recovery callback.
					RemoveBlock( false, true );	
				}
				break;
				
			case ColorBlockHealth.COLORBLOCKSICKTYPE_TREE:
				if( iIsShowEffect == true ) {
					ParticleManager.Instance.Play( "ColorBlockSickBrokenTree", GetPos() );
					SoundManager.Instance.PlaySe("SE17");
				}
				
				if ( iIsNotBreakBlock == false ) {
					RemoveBlock( false, true );
				}
				break;
				
			case ColorBlockHealth.COLORBLOCKSICKTYPE_CHAIN:
				if( iIsShowEffect == true ) {
					ParticleManager.Instance.Play( "ColorBlockSickBrokenChain", GetPos() );
					SoundManager.Instance.PlaySe("SE28");
				}
				
				IsSkillMatched = false;
				break;
		}
	}
	
	/* FOR THE COLORBLOCK SICK...
	 */
	public void SetColorBlockSick( int iSickType, bool iIsSpawnBlock  ) {
		ColorBlockHealth.AddSick( iSickType, 1, iIsSpawnBlock );
	}
	
	public void HideColorBlockSick( bool iIsNotBreakBlock ) {
		// Restores the plain image for the current color, then reapplies the current roles with no
		// sickness. iIsNotBreakBlock forces the color update in ChangeColorType even while tree or
		// split is still reported.
		ColorBlockImage.SetActive( ColorType != 5 );
		ColorBlockMulti.SetActive( ColorType == 5 );
		
		if ( ColorBlockSick.activeSelf == true ) {
			ColorBlockSick.SetActive( false );
		}
		
		ColorBlockSickSkin.SetActive( false );
		NormalOpt.SetActive( true );
		
		SetColorType( ColorType, IsFeverBlock, IsCollectFeverBlock, IsHealBlock, null, false, iIsNotBreakBlock );
	}
	
	public bool GetIsChangeToSplit() {
		return ColorBlockHealth.GetIsNormalBlockState();
	}
	
	public void SplitFrom( int iDir, OnEndSplit iOnEndSplit ) {
		OnEndSplitDelegate = iOnEndSplit;
		NetLog.Log.d( "ColorBlock.SplitFrom...", OnEndSplitDelegate, GetPos() );
		
		int aX = 0;
		int aY = 0;
		// Direction 0 is +y, 1 is +x, 2 is -y and 3 is -x in grid ids; any other value leaves both
		// offsets 0.
		switch( iDir ) {
			case 0:		aY = 1;		break;
			case 1:		aX = 1;		break;
			case 2:		aY = -1;	break;
			case 3:		aX = -1;	break;
		}
		
		ColorBlock aTarget = ColorBlockManager.Instance.GetBlockByID( IdX + aX, IdY + aY );
		if( aTarget != null ) {
			SplitSplitter.Instance.ShowSplitSplitterAnimation( GetPos(), aTarget.GetPos(), aTarget, OnCompleteSplitSplitterAnimation );
		}
		else {
			// With no block in that direction, the split ends at once without an animation.
			EndSplit();
		}
	}
	
	private void OnCompleteSplitSplitterAnimation( ColorBlock iTarget ) {
		// When the animation finishes, the target receives one level of split sickness and then
		// the source's end-of-split delegate runs.
		iTarget.SplitTo( this );
		EndSplit();
	}
	
	public void SplitTo( ColorBlock iFrom  ) {
		NetLog.Log.d( "ColorBlock.SplitTo...", iFrom );
		
		ColorBlockHealth.AddSick( ColorBlockHealth.COLORBLOCKSICKTYPE_SPLIT, 1, false );
	}
	
	public void BlockToHeal() {
		if ( IsHealBlock == false ) {
			// Sickness is cleared before the block becomes a heal block.
			ColorBlockHealth.RecoverSick( -1, false, true );
			SetIsHeal( true );
		}
	}
	
	public void HealToNormal() {
		if ( IsHealBlock == true ) {
			SetIsHeal( false );
		}
	}
	
	public void FeverToNormal() {
		if ( IsFeverBlock == true ) {
			SetIsFever( false );
		}
	}
	
	public void ChangeColorType( int iColorType, bool iIsForce = false ) {		
		// && binds tighter than ||, so the color changes when the block has neither tree nor split
		// sickness, or when forced.
		if ( ColorBlockHealth.GetState( ColorBlockHealth.COLORBLOCKSICKTYPE_TREE ) == false && ColorBlockHealth.GetState( ColorBlockHealth.COLORBLOCKSICKTYPE_SPLIT ) == false  || iIsForce == true ) {
			ColorType = iColorType;
			
			// A negative color only sets ColorType; the sprites are left as they were.
			if ( iColorType >= 0 ) {
				ImageFSpriteRenderer.sprite = SpriteResourceManager.Instance.BlockFSprites[ iColorType ];
				ImageBSpriteRenderer.sprite = SpriteResourceManager.Instance.BlockBSprites[ iColorType ];
				FeverImage.GetComponent<SpriteRenderer>().sprite = SpriteResourceManager.Instance.ColorBlockFeverSprites[ iColorType ];
				
				ColorBlockImage.SetActive( ColorType != 5 );
				ColorBlockMulti.SetActive( ColorType == 5 );
			}
		}
	}
	
	private void SetColorType( int iColorType, bool iIsFeverBlock, bool iIsCollectFeverBlock, bool iIsHealBlock, ColorBlockHealth.ColorBlockSick iSick, bool iIsSpawnBlock, bool iIsNotBreakBlock ) {
		
		ChangeColorType( iColorType, iIsNotBreakBlock );
		
		// Precedence of the roles: a present sickness clears all three, then collect-fever beats
		// heal, and heal beats fever. Example: fever and heal both true with no sickness leaves
		// only heal. Color type 5 never keeps fever.
		if ( ( iSick != null ) && ( iSick.Has == true ) ) {
			iIsFeverBlock	= false;
			iIsHealBlock	= false;
			iIsCollectFeverBlock = false;
		}
		else if ( iIsCollectFeverBlock == true ) {
			iIsFeverBlock	= false;
			iIsHealBlock	= false;
		}
		else if ( iIsHealBlock == true ) {
			iIsFeverBlock	= false;
			iIsCollectFeverBlock = false;
		}
		else if ( iIsFeverBlock == true ) {
			iIsCollectFeverBlock = false;
			iIsHealBlock	= false;
		}
		
		if ( iColorType == 5 ) {
			iIsFeverBlock	= false;
		}
		
		SetIsFever( iIsFeverBlock );
		SetIsCollectFever( iIsCollectFeverBlock );
		SetIsHeal( iIsHealBlock );
		
		// The sickness is applied last, after the roles are set, through AddSick.
		if ( ( iSick != null ) && ( iSick.Has == true ) ) {
			ColorBlockHealth.AddSick( iSick.Type, iSick.Level, iIsSpawnBlock );
		}
	}
	
	private void SetIsFever( bool iIsFeverBlock ) {
		IsFeverBlock = iIsFeverBlock;
		FeverImage.SetActive( IsFeverBlock );
		if ( IsFeverBlock == true ) {
			// The fever animation starts at the time the manager returns from
			// GetOtherFeverAnimationTime, rather than at 0.
			FeverImage.GetComponent<SpriteRenderer>().sprite	= SpriteResourceManager.Instance.ColorBlockFeverSprites[ ColorType ];
			FeverImage.GetComponent<Animator>().Play( 0, 0, ColorBlockManager.Instance.GetOtherFeverAnimationTime() );
		}
	}
	
	private void SetIsCollectFever( bool iIsCollectFeverBlock ) {
		IsCollectFeverBlock = iIsCollectFeverBlock;
		CollectFeverImage.SetActive( IsCollectFeverBlock );
	}
	
	public void ChangeHealBlockToNormal() {
		SetIsHeal( false );
	}
	
	private void SetIsHeal( bool iIsHealBlock ) {
		IsHealBlock = iIsHealBlock;
		HealImage.SetActive( IsHealBlock );
		if ( IsHealBlock == true ) {
			HealImage.GetComponent<Animator>().Play( 0, 0, ColorBlockManager.Instance.GetOtherHealAnimationTime() );
		}
	}
	
	private void StartFall( bool iIsResultFall ) {
		// Ignored while already falling, so the start height and elapsed time of a running fall
		// are kept.
		if ( IsFalling == false ) {
			IsFallingForResult						= iIsResultFall;
			FallStartY								= GetY();
			PassedTimeForFall						= 0;
			IsFalling 								= true;
		}
	}
	
	private void StopFall( int iNextIdY ) {
		if ( IsFalling == true ) {
			IsFalling = false;
			
			// Normal landings snap to the fixed y, trigger GetDown and play the landing sound. If
			// more than 0.2 s has passed since the last sound, it plays and the count resets.
			// Otherwise the count grows and the tenth quick landing plays SE_GETDOWNG once. The
			// time is not updated in that branch, so the window runs from the last played sound.
			if ( IsFallingForResult == false ) {
				SetY( GetFixedY() );
				ColorBlockAnimator.SetTrigger( "GetDown" );
				
				if ( ( Time.time - LastPlayedGetDownSETime ) > 0.2f ) {
					GetDownSeCount = 0;
					LastPlayedGetDownSETime = Time.time;
					SoundManager.Instance.PlaySe("SE_GETDOWN");
				}
				else {
					++GetDownSeCount;
					if ( GetDownSeCount == 10 ) {
						SoundManager.Instance.PlaySe("SE_GETDOWNG");
					}
				}
			}
			
			// Example: IdX 2, IdY 3 gives -30 + 20 - 10 = -20, so higher rows sort lower and
			// columns further right sort higher.
			MySortingLayerGroup.SetSortingOrder( IdY * -10 + ( ( IdX * 10 ) - 10 ) );
			
			// The fell callback runs last, after the position and sorting have been settled.
			if ( OnFellDelegate != null ) {
				OnFellDelegate( this );
			}
		}
	}
	
	private void EndSplit() {
		NetLog.Log.d( "ColorBlock.EndSplit...", OnEndSplitDelegate, GetPos() );
		
		if ( OnEndSplitDelegate != null ) {
			OnEndSplitDelegate();
		}
	}
}
