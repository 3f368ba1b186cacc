/*
 * Runs the puzzle board: a grid of color blocks that the player chains by dragging, then deletes,
 * attacks from, and refills. A tap starts a chain, each drag step adds or backtracks a block, and
 * releasing either cancels or starts a staged delete sequence. UpdateGameManager advances that
 * sequence once per frame: deleting, skill spawn, skill heal, skill run, real attack, combo bonus,
 * then end. Ending shifts blocks down, respawns blanks and drops them. Callbacks from blocks,
 * timers and attack code move the sequence forward. Initialize must run before InitializeGame, and
 * each reports back through GameManager's step methods.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using LitJson;

public class ColorBlockManager : MonoBehaviour {
	public const string EFFECTCONTROLLER_SKILL = "effectcontroller_skill";
	public const string EFFECTCONTROLLER_SPAWNSKILL = "effectcontroller_spawnskill";
	/// <summary>
	/// Delete-sequence stages. ChangeToNextDeleteSequence steps through them by adding one, so
	/// their values must stay consecutive from DELETING to COMBOBONUS; NONE (-1) means idle.
	/// </summary>
	private const int DELETE_SEQUENCE_NONE = -1;
	private const int DELETE_SEQUENCE_DELETING = 0;
	private const int DELETE_SEQUENCE_SPAWNSKILL = 1;
	private const int DELETE_SEQUENCE_SKILLRECOVER = 2;
	private const int DELETE_SEQUENCE_DOSKILL = 3;
	private const int DELETE_SEQUENCE_ATTACKREAL = 4;
	private const int DELETE_SEQUENCE_COMBOBONUS = 5;
	/// <summary>
	/// Height added to a block's resting position when it is spawned or respawned, so new blocks
	/// start above the board and fall into place.
	/// </summary>
	private const float SPAWN_POINT_Y = 1280f;

	/// <summary>
	/// Board grid indexed [y, x]. SwitchBlock keeps each block's IdX/IdY equal to its slot, and
	/// many methods read the ids back to index this array.
	/// </summary>
	private ColorBlock[,] Blocks;
	/// <summary>
	/// Buffer of blocks the current chain can still reach, filled by SetSameColorBlocks; only the
	/// first SameColorBlocksCount entries are valid.
	/// </summary>
	private ColorBlock[] SamecolorBlocks;
	/// <summary>
	/// Scratch buffer for the random pickers; it is refilled on each call, so it holds no state
	/// between calls.
	/// </summary>
	private ColorBlock[] ColorBlocksForRandom;
	private int SameColorBlocksCount;
	/// <summary>
	/// Blocks of the current chain in drag order; only the first ChainBlockCount entries are valid,
	/// and the last one is the chain's head.
	/// </summary>
	private ColorBlock[] ChainBlocks;
	
	/// <summary>
	/// Reused output buffers for the dungeon-play-data getters; each getter clears and refills its
	/// own buffer, so a caller's result changes on the next call.
	/// </summary>
	private int[] BlocksForDungeonPlayData;
	private List<int> FeverBlocksForDungeonPlayData;
	private List<int> CollectFeverBlocksForDungeonPlayData;
	private List<int> HealBlocksForDungeonPlayData;
	private List<ColorBlockHealth.ColorBlockSick> colorBlockSicksForDungeonPlayData;
	private int ChainBlockCount;
	/// <summary>
	/// Chain head captured on release; skill effects and base power are read from it after
	/// ChainBlocks has been cleared.
	/// </summary>
	private ColorBlock ChainLastBlock;
	public AttackData.SKILL_DATA SkillDataByChainBlocks
	{
		get;
		private set;
	}
	/// <summary>
	/// Chain block chosen to receive a newly formed skill, scanned from the chain's end; null when
	/// no chain block allows one.
	/// </summary>
	private ColorBlock SpawnableSkillBlock;

	public static ColorBlockManager Instance
	{
		get;
		private set;
	}

	/// <summary>
	/// Current stage, one of the DELETE_SEQUENCE_* values.
	/// </summary>
	private int DeleteSequence;
	/// <summary>
	/// Highest chain index whose delete animation has started; -1 before the first.
	/// </summary>
	private int DeletingIndex;
	/// <summary>
	/// Delete timer in chain-index units. It starts negative, which gives a delay, and its integer
	/// part picks how many blocks have started deleting.
	/// </summary>
	private float DeletingTime;
	private int SkillingIndex;
	private bool IsExistSkillAtDeleting;
	private List<LayerObject> ReserveComboLayerObjects;
	private float DeletingSpeed;
	/// <summary>
	/// Number of OnFell callbacks still expected from the last FallBlocks call.
	/// </summary>
	private int WaitFellBlockCount;
	/// <summary>
	/// Skills run in the current delete sequence. It drives the combo voice, the game speed and the
	/// combo bonus, and is saved as the combo when the sequence ends.
	/// </summary>
	private int DidSkillCount;
	/// <summary>
	/// Set once a stage has started its one-time work, so later frames in that stage do not repeat
	/// it. Every stage change clears it.
	/// </summary>
	private bool IsInitializedAtDeleteSequence;
	/// <summary>
	/// Blocks whose delete animation finished; when it reaches ChainBlockCount the DELETING stage
	/// ends.
	/// </summary>
	private int DeletedDrawBlockCount;

	/// <summary>
	/// Sets the static accessor; the most recently awakened instance wins.
	/// </summary>
	void Awake() {
		Instance = this;
	}

	/// <summary>
	/// Allocates all buffers, then builds the board over several frames. The split-candidate buffer
	/// gets four entries per block because each block can pair with up to four neighbours.
	/// </summary>
	public void Initialize() {
		NetLog.Log.d("ColorBlockManager.Initialize");

		Blocks = new ColorBlock[GameSettings.BLOCKCOUNT_Y,GameSettings.BLOCKCOUNT_X];
		SamecolorBlocks = new ColorBlock[GameSettings.MAX_BLOCK_COUNT];
		ColorBlocksForRandom = new ColorBlock[GameSettings.MAX_BLOCK_COUNT];
		ChainBlocks = new ColorBlock[GameSettings.MAX_BLOCK_COUNT];
		
		BlocksForDungeonPlayData = new int[GameSettings.MAX_BLOCK_COUNT];
		FeverBlocksForDungeonPlayData = new List<int>();
		CollectFeverBlocksForDungeonPlayData = new List<int>();
		HealBlocksForDungeonPlayData = new List<int>();
		colorBlockSicksForDungeonPlayData = new List<ColorBlockHealth.ColorBlockSick>();

		ReserveComboLayerObjects = new List<LayerObject>();

		TargetSplitBlocks = new TargetSplitBlock[GameSettings.MAX_BLOCK_COUNT * 4];
		for( int i = 0; i < TargetSplitBlocks.Length; i++ ) {
			TargetSplitBlocks[i] = new TargetSplitBlock();
		}

		StartCoroutine (InitializeBlocks());
	}
	
	/// <summary>
	/// Creates one column of block objects per frame, yielding after each. Every block gets color 0
	/// as a placeholder and a start height above its rest position that grows with yy*yy*10; for
	/// row 3 that is rest + 1280 + 90. Real colors come later in InitializeGameCo.
	/// </summary>
	private IEnumerator InitializeBlocks() {
		NetLog.Log.d("ColorBlockManager.InitializeBlocks");

		int index = 0;
		
		for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++) { 
			for( int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++ ) {
				GameObject blockObj = Instantiate(Resources.Load("Prefabs/Game/ColorBlock") ) as GameObject;
				Blocks[yy, xx] = blockObj.GetComponent<ColorBlock>();
				
				int randomColor = 0;
				ColorBlock block = blockObj.GetComponent<ColorBlock>();
				block.Initialize(xx, yy, randomColor, false, false, false, null, block.GetFixedY() + ColorBlockManager.SPAWN_POINT_Y + yy * yy * 10);
				SamecolorBlocks[index++] = blockObj.GetComponent<ColorBlock>();
			}
			yield return 0;
		}

		GameManager.Instance.DoNextInitializeStep();
	}

	public void InitializeGame() {
		StartCoroutine(InitializeGameCo());
	}

	/// <summary>
	/// Resets per-game state and tutorial counters, then gives every block its real color, flags
	/// and sickness. It works one row per frame and lifts the blocks to the spawn height so
	/// StartGame can drop them in.
	/// </summary>
	private IEnumerator InitializeGameCo() {
		NetLog.Log.d("ColorBlockManager.InitializeGame");

		SkillDataByChainBlocks = null;
		ChangeDeleteSequence(DELETE_SEQUENCE_NONE);
		DidSkillCount = 0;
		SpawnBlockCountForTutorial = 0;
		SpawnMeteoCountForTutorial = 0;
		SpawnCheckFeverBlockCountForTutorial = 0;
		SpawnCheckCollectFeverBlockCountForTutorial = 0;
		IsShowEnemyInfoBalloon = false;
		IsConnectedOver2Blocks = false;

		yield return 0;

		for( int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++ ) {
			for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) {
				// The five random draws must happen in this order because the tutorial versions
				// advance counters per call.
				int randomColor = GetRandomColor();
				bool isFeverBlock = GetRandomIsFever();
				bool isCollectFeverBlock = GetRandomIsCollectFever();
				bool isHealBlock = GetRandomIsHeal();
				ColorBlockHealth.ColorBlockSick sick = GetRandomSick();
				Blocks[yy, xx].InitializeForContinue(randomColor, isFeverBlock, isCollectFeverBlock, isHealBlock, sick);
				Blocks[yy, xx].SetY(Blocks[yy, xx].GetFixedY() + ColorBlockManager.SPAWN_POINT_Y + yy * yy * 10);
			}
			yield return 0;
		}

		GameManager.Instance.DoNextInitializeGameStep();
	}

	public void StartGame() {
		NetLog.Log.d("ColorBlockManager.StartGame");

		// Drops the blocks placed above the board by InitializeGameCo. IsMyTurnEndFall stays
		// unchanged, so no turn-end callback is expected from this fall.
		FallBlocks(false);
	}

	public void FinalizeManager() {
		NetLog.Log.d("ColorBlockManager.Finalize");

		for( int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++ ) {
			for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) { 
				if( Blocks[yy, xx] != null ) {
					Blocks[yy, xx].FinalizeColorBlock();
				}
			}
		}

		WaitFellBlockCount = 0;
	}

	/// <summary>
	/// Per-frame driver. The stages run in the switch, then the enemy info balloon check, then
	/// every block's own update. Stages that wait on timers or callbacks do nothing here once
	/// IsInitializedAtDeleteSequence is set.
	/// </summary>
	public void UpdateGameManager(float iDeltaTime) {
		if( DeleteSequence >= DELETE_SEQUENCE_DELETING ) {
			switch( DeleteSequence ) {
			case DELETE_SEQUENCE_DELETING:
				// DeletingTime only becomes positive after the initial -DELETING_DELAY is used up,
				// and DeletingSpeed rises each frame from then on up to DELETING_SPEED_MAX, so the
				// deletion speeds up.
				DeletingTime += iDeltaTime  * DeletingSpeed;
				if( DeletingTime > 0 ) {
					// Example: with ChainBlockCount 3 and DeletingIndex -1, a DeletingTime of 1.4
					// gives index 1. Blocks 0 and 1 start deleting, block 2 is marked selected as
					// the next in line, DeletingIndex becomes 1, and "SE07_2" plays.
					int deletingIndex = (int)DeletingTime;
					if( deletingIndex >= ChainBlockCount ) {
						deletingIndex = ChainBlockCount - 1;
					}
					DeletingSpeed += GameSettings.DELETING_SPEED_ACCELE;
					if( DeletingSpeed > GameSettings.DELETING_SPEED_MAX ) {
						DeletingSpeed = GameSettings.DELETING_SPEED_MAX;
					}
					if( deletingIndex > DeletingIndex ) {
						for( int i = DeletingIndex + 1; i <= deletingIndex; i++ ) {
							if( i < ChainBlockCount ) {
								if( i + 1 < ChainBlockCount ) {
									ChainBlocks[i + 1].SetSelected(true, null, false, -1, ChainBlocks[i + 1].GetRsvDamage());
								}
								// A single-block delete, which only happens for a lone skill
								// block, is removed without the draw effect. Each removal reports
								// to OnDeleteOneDrawBlock, which counts finished blocks.
								bool isDrawRemove = ChainBlockCount > 1;
								ChainBlocks[i].RemoveBlockByDraw(isDrawRemove, i, ChainBlockCount, (i == ChainBlockCount - 1) , new ColorBlock.OnDelete(OnDeleteOneDrawBlock));
							}
						}
						DeletingIndex = deletingIndex;
						if( ChainBlockCount > 1) {
							// The sound-effect number follows the deleting position, capped at 16
							// for long chains.
							int seIndex = DeletingIndex + 1;
							if( seIndex > 16 ) {
								seIndex = 16;
							}
							SoundManager.Instance.PlaySe("SE07_" + seIndex);
						}
					}
				}
				break;
			case DELETE_SEQUENCE_SPAWNSKILL:
				if( !IsInitializedAtDeleteSequence ) {
					// Rechecks the chain's shape for a new skill without showing the preview. On a
					// match, the skill appears on SpawnableSkillBlock after 0.4 s, and the stage
					// advances from the 0.45 s timer. With no match it advances at once.
					AttackData.SKILL_DATA skillData = CheckSpawnSkillByChainBlocks(false);
					if( skillData != null && ! IsInitializedAtDeleteSequence ) {
						IsInitializedAtDeleteSequence = true;
						AttackData.SKILL_DATA tempSkillData = new AttackData.SKILL_DATA();
						tempSkillData.SkillID = SkillDataByChainBlocks.SkillID;
						tempSkillData.SkillLevel = SkillDataByChainBlocks.SkillLevel;
						// Skill data built here is a copy of the detected skill with no owner
						// list; the same -2 owner index is used for every skill this class
						// creates.
						tempSkillData.ShimobeIndex = -2;
						tempSkillData.lvupSIndex = new List<int>();
						SPAWNSKILL_DATA spawnSkillData = new SPAWNSKILL_DATA();
						spawnSkillData.IsComboBonus = false;
						spawnSkillData.SkillData = tempSkillData;
						spawnSkillData.IsPlayVoice = true;
						spawnSkillData.SpawnableSkillBlock = SpawnableSkillBlock;
						SoundManager.Instance.PlaySe("SE_SKILL_SPAWN");
						ParticleManager.Instance.Play("SpawnSkillBlockEffect", SpawnableSkillBlock.GetPos());
						TimerController.Instance.AddTimer(0.4f, OnActionSkillSpawnEffect, null, spawnSkillData);
						TimerController.Instance.AddTimer(0.45f, OnEndSpawnSkillBlockEffect, null, null);
					}
					else {
						ChangeToNextDeleteSequence();
					}
				}
				break;
			case DELETE_SEQUENCE_SKILLRECOVER: {
				// If the chain formed a skill and the current member's "skillrecover" multiplier
				// is not 1, heals by the extra fraction of total resilience. Example: resilience
				// 200 and multiplier 1.25 give (int)(200*0.25) = 50.
				AttackData.SKILL_DATA recoverSkillData = CheckSpawnSkillByChainBlocks(false);
				// After the heal starts, the next frame falls into the outer else and advances, so
				// the heal animation runs alongside the next stages.
				if( recoverSkillData != null && !IsInitializedAtDeleteSequence ) {
					IsInitializedAtDeleteSequence = true;
					LayerObject layerObject = LayerObjectManager.Instance.GetLayerObject(SpawnableSkillBlock.IdX, SpawnableSkillBlock.IdY);
					
					AttackData.EFFECT_DATA effectData = AttackData.GetEffectDataBySkillId (SkillDataByChainBlocks.SkillID);
					int userIndex = ShimobeManager.Instance.GetCurrentShimobeIndex();
					ShimobeManager.EFFECTED_VALUE skillRecoverEffectedValue = ShimobeManager.Instance.GetEffectedValuesByFeatureEffectType( userIndex, "skillrecover" ,effectData.AttackType );
					if( skillRecoverEffectedValue.SumPerValue != 1 ) {
						int totalRecover = ShimobeManager.Instance.GetSumResilience( userIndex, 0, false );
						int recoverValue = (int)( totalRecover * ( skillRecoverEffectedValue.SumPerValue - 1 ) );
						GotHealManager.Instance.ShowGotHeal(layerObject.GetPos(), recoverValue, OnHitGotMatchSkillHealEffect);
					}
					else {
						ChangeToNextDeleteSequence();
					}
				}
				else {
					ChangeToNextDeleteSequence();
				}
				break;
			}
			case DELETE_SEQUENCE_DOSKILL:
				if( !IsInitializedAtDeleteSequence ) {
					// IsExistSkillAtDeleting is true only for a single-block chain on a skill
					// block. The skill chain started here ends by itself through DoNextSkill.
					if( IsExistSkillAtDeleting ) {
						IsInitializedAtDeleteSequence = true;
						StartSkill();
					}
					else {
						ChangeToNextDeleteSequence();
					}
				}
				break;
			case DELETE_SEQUENCE_ATTACKREAL:
				if( !IsInitializedAtDeleteSequence ) {
					// If AttackedReal returns false, the stage advances at once. Otherwise it
					// stays here until ChangeToNextDeleteSequenceAfterAttacked or another advance
					// is called.
					bool result = LayerObjectManager.Instance.AttackedReal ();
					IsInitializedAtDeleteSequence = true;
					if (! result ) {
						ChangeToNextDeleteSequence();
					}
				}
				break;
			case DELETE_SEQUENCE_COMBOBONUS:
				if( !IsInitializedAtDeleteSequence ) {
					IsInitializedAtDeleteSequence = true;
					
					// A combo bonus is awarded only when enough skills ran this sequence.
					// StartCombobonusAnimation advances the stage through its timer, or directly
					// when no block could be spawned.
					if( DidSkillCount >= GameSettings.COMBOBONUS_MIN_COUNT ) {
						StartCombobonusAnimation();
					}
					else {
						ChangeToNextDeleteSequence();
					}
				}
				break;
			}
		}
		
			// Holding a single block for over a second while idle, without ever linking a second
			// block, opens the info balloon for an enemy on that cell. OnTapUpBlock(null) then
			// cancels the chain, and IsShowEnemyInfoBalloon blocks any delete on release.
			if( !IsShowEnemyInfoBalloon && DeleteSequence == -1 && ChainBlockCount == 1 && !IsConnectedOver2Blocks && Time.time - TapDownBlockTime > 1 ) {
				ColorBlock tapDownBlock = ChainBlocks[0];
				if( tapDownBlock != null ) {
					LayerObject tapDownLayerObject = LayerObjectManager.Instance.GetLayerObject(tapDownBlock.IdX, tapDownBlock.IdY);
					if( tapDownLayerObject != null ) {
						if( tapDownLayerObject.GetIsEnemy() ) {
							Wave.WAVE_ENEMY_DATA waveEnemyData = tapDownLayerObject.GetEnemyData();
							string description = string.Empty;
							if (waveEnemyData != null) {
								int levelIndex = tapDownLayerObject.GetEnemy().GetWaveIndex();
								description = EnemyData.GetEnemyDescriptionById(waveEnemyData.enemyId, levelIndex);
							}
							if( waveEnemyData != null && description != string.Empty ) {
								IsShowEnemyInfoBalloon = true;
								GameManager.Instance.ResetDownInfo();
								OnTapUpBlock(null);
								int levelIndex = tapDownLayerObject.GetEnemy().GetWaveIndex();
								EnemyInfoBalloon.Instance.ShowBalloon(waveEnemyData, levelIndex, false , false);
							}
						}
					}
				}
			}

		
		for( int i = 0; i < GameSettings.BLOCKCOUNT_Y; i++ ) {
			for( int j = 0; j < GameSettings.BLOCKCOUNT_X; j++ ) {
				Blocks[i, j].UpdateGameManager (iDeltaTime);
			}
		}
	}
	
	/// <summary>
	/// Takes x then y and swaps them into the array's [y, x] order.
	/// </summary>
	public ColorBlock GetBlockByID(int iIdX, int iIdY) {
		return Blocks[iIdY, iIdX];
	}
	
	/// <summary>
	/// Frame counter for blinking the blocks while the drag is outside the deletable area.
	/// </summary>
	private int IndexForBlink ;
	private bool IsDragPositionInDeletableArea;

	/// <summary>
	/// Begins a chain at the tapped block. An idle board first clears all selection marks. Taps
	/// during a delete sequence, off-turn, or during a rescue are refused. Returns true only when
	/// the block is found on the grid and becomes the chain's first block.
	/// </summary>
	public bool OnTapDownBlock(ColorBlock iBlock) {

		IndexForBlink = 0;
		IsDragPositionInDeletableArea = true;

		TapDownBlockTime = Time.time;
		IsShowEnemyInfoBalloon = false;
		IsConnectedOver2Blocks = false;
		
		if( DeleteSequence == DELETE_SEQUENCE_NONE ) {
			ForceUnselectedAll();
		}

		if( DeleteSequence != DELETE_SEQUENCE_NONE || ! MyTurnController.Instance.IsPlayable() || GameManager.Instance.IsRescuing ) return false;
		
		// Holding Left Control turns the tapped block into a random skill (ID 0–4, level 1–4) and
		// starts no chain.
		if( Input.GetKey(KeyCode.LeftControl) ) {
			AttackData.SKILL_DATA skillData = new AttackData.SKILL_DATA();
			skillData.SkillID = UnityEngine.Random.Range(0, 5);
			skillData.SkillLevel = UnityEngine.Random.Range(1, 5);
			skillData.ShimobeIndex = -2;
			skillData.lvupSIndex = new List<int>();
			iBlock.ChangeLayerObjectToSkill(skillData, true);
			return false;
		}

		LayerObjectManager.Instance.ChangeObjectSmallAnimation(true);
		
		ChainBlockCount = 0;
		SkillDataByChainBlocks = null;
		StartDeleteSequence ();
		Vector2 posIndex = GetBlockPosIndexByBlock (iBlock);
		if (posIndex.x >= 0 && posIndex.y >= 0) {
			AddChainBlock (iBlock);
			return true;
		}

		return false;
	}

	/// <summary>
	/// Called per drag step. A non-null block is tried as the next chain link, and a null block
	/// only updates the deletable-area state. When the drag point is farther than
	/// DELETABLE_DRAG_DISTANCE from the chain head, the board blinks: 10 calls shown, then 10
	/// hidden, by IndexForBlink % 20.
	/// </summary>
	public void OnDragBlock(ColorBlock iBlock, Vector3 iDragVector) {

		if( iBlock != null ) {
			if( DeleteSequence != DELETE_SEQUENCE_NONE || ! MyTurnController.Instance.IsPlayable() || GameManager.Instance.IsRescuing ) return;
			if( iBlock != null && !iBlock.GetIsSelectable() ) {
				return;
			}
			
			// Once the chain's first block is in a non-selectable health state, the chain cannot
			// grow.
			if (ChainBlockCount > 0 && !ChainBlocks[0].ColorBlockHealth.GetIsSelectableState()) {
				return;
			}
			AddChainBlock (iBlock);
		}

		bool isDragPositionInDeletableArea = false;
		if( ChainBlockCount > 0 ) {
			ColorBlock lastBlock = ChainBlocks[ChainBlockCount - 1];
			if( lastBlock != null ) {
				isDragPositionInDeletableArea = (lastBlock.GetPos() - iDragVector).magnitude <= GameSettings.DELETABLE_DRAG_DISTANCE;
			}
		}
		if( isDragPositionInDeletableArea != IsDragPositionInDeletableArea ) {
			IsDragPositionInDeletableArea = isDragPositionInDeletableArea;
			if( IsDragPositionInDeletableArea ) {
				ShowForBlink();
			}
		}

		if( ! IsDragPositionInDeletableArea ) {
			IndexForBlink++;
			if( IndexForBlink % 20 < 10 ) {
				ShowForBlink();
			}
			else {
				HideForBlink();
			}
		}
	}
	
	/// <summary>
	/// Decides on release whether the chain is deleted. Example: 3 linked blocks qualify. 2 never
	/// do. A lone skill block qualifies only if no second block was ever linked during this press.
	/// The release must also be inside the deletable area, allowed by the tutorial, and not during
	/// an open enemy balloon.
	/// </summary>
	public void OnTapUpBlock(ColorBlock iBlock) {
		
		if( DeleteSequence != DELETE_SEQUENCE_NONE || ChainBlockCount == 0 || ! MyTurnController.Instance.IsPlayable() || GameManager.Instance.IsRescuing ) {
			return;
		}
		
		LayerObjectManager.Instance.ChangeObjectSmallAnimation(false);

		bool isDeletable = ChainBlockCount > 2 || ( GetIsExistSkillInChainBlocks() && ChainBlockCount == 1 && !IsConnectedOver2Blocks );
		isDeletable &= IsDragPositionInDeletableArea;
		isDeletable &= Scenario.Instance.IsDeletableWithTutorial(ChainBlocks, ChainBlockCount);

		if( IsShowEnemyInfoBalloon ) {
			isDeletable = false;
		}

		GameManager.Instance.HideSpawnSkillBlock(false);

		// The speed is reset on every release, so each sequence starts at the base delete speed.
		DeletingSpeed = GameSettings.DELETING_SPEED;

		ChainLastBlock = ChainBlocks[ChainBlockCount - 1];
		
		if( isDeletable ) {
			ChangeDeleteSequence(DELETE_SEQUENCE_DELETING);
			DeletedDrawBlockCount = 0;
			DeletingIndex = -1;
			// A negative start time gives the delay before the first block is removed.
			DeletingTime = -GameSettings.DELETING_DELAY;
			
			// CheckEffectSkillLayerObjectsByChainBlocks returns null when no chain block carries a
			// skill, so the DOSKILL stage runs only for a single skill block.
			if( CheckEffectSkillLayerObjectsByChainBlocks() != null && ChainBlockCount == 1 ) {
				IsExistSkillAtDeleting = true;
			}
			else {
				IsExistSkillAtDeleting = false;
			}

			for (int i = 0; i < ChainBlockCount; i++) {
				ChainBlocks [i].StartAutoCalcRedrawSelectedMarkLine ();
			}

			Scenario.Instance.HideFinger();
		}
		else {
			ForceEndDeleteSequence(false);
		}
	}
	
	/// <summary>
	/// Clears the chain and ends the sequence as not deleted. With iIsNormalStateOnly true it does
	/// this only while idle, which leaves a running delete sequence alone.
	/// </summary>
	public void ForceEndDeleteSequence(bool iIsNormalStateOnly = false) {
		if( DeleteSequence == DELETE_SEQUENCE_NONE || !iIsNormalStateOnly ) {
			for( int i = 0; i < ChainBlockCount; i++ ) {
				ChainBlocks[i].SetSelected(false, null, true);
			}
			ChainBlockCount = 0;
			EndDeleteSequence(false);
		
			GameManager.Instance.HideSpawnSkillBlock(false);
		}
	}

	/// <summary>
	/// Writes the board row by row into a flat array (index yy * BLOCKCOUNT_X + xx), with -1 for
	/// blank cells. InitializeColorBlocksByDungeonPlayData reads it back in that same order.
	/// </summary>
	public int[] GetColorBlocksForDungeonPlayData() {
		int index = 0;
		for( int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++ ) {
			for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) { 
				if( !Blocks[yy, xx].IsBlank ) {
					BlocksForDungeonPlayData[index++] = Blocks[yy, xx].ColorType;
				}
				else {
					BlocksForDungeonPlayData[index++] = -1;
				}
			}
		}
		return BlocksForDungeonPlayData;
	}
	
	public List<int> GetFeverBlocksForDungeonPlayData() {
		FeverBlocksForDungeonPlayData.Clear();
		for( int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++ ) {
			for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) { 
				if( Blocks[yy, xx].IsFeverBlock ) {
					FeverBlocksForDungeonPlayData.Add(Blocks[yy, xx].GetIndex());
				}
			}
		}
		return FeverBlocksForDungeonPlayData;
	}
	
	public List<int> GetCollectFeverBlocksForDungeonPlayData() {
		CollectFeverBlocksForDungeonPlayData.Clear();
		for( int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++ ) {
			for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) { 
				if( Blocks[yy, xx].IsCollectFeverBlock ) {
					CollectFeverBlocksForDungeonPlayData.Add(Blocks[yy, xx].GetIndex());
				}
			}
		}
		return CollectFeverBlocksForDungeonPlayData;
	}
	
	public List<int> GetHealBlocksForDungeonPlayData() {
		HealBlocksForDungeonPlayData.Clear();
		for( int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++ ) {
			for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) { 
				if( Blocks[yy, xx].IsHealBlock ) {
					HealBlocksForDungeonPlayData.Add(Blocks[yy, xx].GetIndex());
				}
			}
		}
		return HealBlocksForDungeonPlayData;
	}
	
	/// <summary>
	/// Each sick entry from GetSick() is stamped with its block's index before being added, which
	/// is what the restore path looks up by.
	/// </summary>
	public List<ColorBlockHealth.ColorBlockSick> GetColorBlockSicksForDungeonPlayData() {
		colorBlockSicksForDungeonPlayData.Clear();
		for( int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++ ) {
			for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) { 
				if( Blocks[yy, xx].ColorBlockHealth.GetSick().Has ) {
					ColorBlockHealth.ColorBlockSick sick = Blocks[yy, xx].ColorBlockHealth.GetSick();
					sick.Index = Blocks[yy, xx].GetIndex();
					colorBlockSicksForDungeonPlayData.Add(sick);
				}
			}
		}
		return colorBlockSicksForDungeonPlayData;
	}
	
	/// <summary>
	/// Rebuilds the board from saved play data in the same row-major order as the getters. Flags
	/// are set when a list contains the running index. A missing sick entry passes null from
	/// List.Find. Cells saved as -1 get fresh random contents, which also advances the tutorial
	/// counters.
	/// </summary>
	public void InitializeColorBlocksByDungeonPlayData(int[] iColorBlocksForDungeonPlayData, List<int> iFeverColorBlockForDungeonPlayData, List<int> iCollectFeverBlocksForDungeonPlayData, List<int> iHealBlocksForDungeonPlayData, List<ColorBlockHealth.ColorBlockSick> iColorBlockSicksForDungeonPlayData) {
		int index = 0;
		int yy, xx;
		for( yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++ ) {
			for( xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) { 
				if( iColorBlocksForDungeonPlayData[index] != -1 ) {
					Blocks[yy, xx].InitializeForContinue(iColorBlocksForDungeonPlayData[index], iFeverColorBlockForDungeonPlayData.Contains(index), iCollectFeverBlocksForDungeonPlayData.Contains(index), iHealBlocksForDungeonPlayData.Contains(index), iColorBlockSicksForDungeonPlayData.Find(c => c.Index == index));
				}
				else {
					Blocks[yy, xx].InitializeForContinue(GetRandomColor(), GetRandomIsFever(), GetRandomIsCollectFever(), GetRandomIsHeal(), GetRandomSick());
				}
				index += 1;
			}
		}
	}

	/// <summary>
	/// Damages the block's own cell at full scaled damage and its four orthogonal neighbours at a
	/// smaller ratio, both at least 1. It pushes each neighbour away from the block with a force of
	/// 15 plus DeletingIndex, capped at 35. Example: at DeletingIndex 5 the push is 20. Neighbours
	/// outside the grid are skipped.
	/// </summary>
	public void AttackFromColorBlock(ColorBlock iBlock, int iDamage, bool iIsCheckFeverExplosion) {

		iDamage = iDamage = (int)(iDamage * GameSettings.NORMAL_DAMAGE_RATE);
		if( iDamage <= 0 ) iDamage = 1;

		int aroundDamage = (int)(iDamage * GameSettings.AROUND_DAMAGE_RATIO);
		if( aroundDamage <= 0 ) aroundDamage = 1;

		float counter = 15 + DeletingIndex * 1;
		if (counter > 35) {
			counter = 35;
		}
		List<LayerObject> attackedRealLayerObjects = new List<LayerObject> ();
		AttackManager.Instance.AttackFromColorBlock (ColorBlockManager.Instance.GetBlockByID (iBlock.IdX, iBlock.IdY), iBlock.IdX, iBlock.IdY, iDamage, false, attackedRealLayerObjects);

		if (iBlock.IdY < GameSettings.BLOCKCOUNT_Y - 1) {
			AttackManager.Instance.AttackFromColorBlock (ColorBlockManager.Instance.GetBlockByID (iBlock.IdX, iBlock.IdY + 1), iBlock.IdX, iBlock.IdY + 1, aroundDamage, iIsCheckFeverExplosion, attackedRealLayerObjects);
			ColorBlockManager.Instance.GetBlockByID (iBlock.IdX, iBlock.IdY + 1).Push (iBlock.GetPos (),counter);
		}

		if (iBlock.IdY > 0) {
			AttackManager.Instance.AttackFromColorBlock (ColorBlockManager.Instance.GetBlockByID (iBlock.IdX, iBlock.IdY - 1), iBlock.IdX, iBlock.IdY - 1, aroundDamage, iIsCheckFeverExplosion, attackedRealLayerObjects);
			ColorBlockManager.Instance.GetBlockByID (iBlock.IdX, iBlock.IdY - 1).Push (iBlock.GetPos (),counter);
		}

		if (iBlock.IdX < GameSettings.BLOCKCOUNT_X - 1) {
			AttackManager.Instance.AttackFromColorBlock (ColorBlockManager.Instance.GetBlockByID (iBlock.IdX + 1, iBlock.IdY), iBlock.IdX + 1, iBlock.IdY, aroundDamage, iIsCheckFeverExplosion, attackedRealLayerObjects);
			ColorBlockManager.Instance.GetBlockByID (iBlock.IdX + 1, iBlock.IdY).Push (iBlock.GetPos (),counter);
		}

		if (iBlock.IdX > 0) {
			AttackManager.Instance.AttackFromColorBlock (ColorBlockManager.Instance.GetBlockByID (iBlock.IdX - 1, iBlock.IdY), iBlock.IdX - 1, iBlock.IdY, aroundDamage, iIsCheckFeverExplosion, attackedRealLayerObjects);
			ColorBlockManager.Instance.GetBlockByID (iBlock.IdX - 1, iBlock.IdY).Push (iBlock.GetPos (),counter);
		}

	}

	/// <summary>
	/// Linear search of the grid by reference; returns (x, y) or (-1, -1) when the block is not on
	/// the board.
	/// </summary>
	public Vector2 GetBlockPosIndexByBlock(Block iBlock) {
		for( int i = 0; i < GameSettings.BLOCKCOUNT_Y; i++ ) {
			for( int j = 0; j < GameSettings.BLOCKCOUNT_X; j++ ) {
				if( Blocks[i, j] == iBlock ) {
					return new Vector2(j, i);
				}
			}
		}
		return new Vector2(-1, -1);
	}

	/// <summary>
	/// Scans column iIdX from row iIdY down to row 0 and returns the first non-blank block, or null
	/// when the column is blank down to the bottom or iIdY is negative.
	/// </summary>
	public ColorBlock FindFirstBottomBlock(int iIdX, int iIdY) {
		if( iIdY >= 0 ) {
			for( int i = iIdY; i >= 0; i-- ) {
				if( ! Blocks[i, iIdX].IsBlank ) {
					return Blocks[i, iIdX];
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Queues a layer object for the combo skill chain run by DoNextSkill. It is appended, and if
	/// the list holds a null slot, that first slot is also set to the object.
	/// </summary>
	public void AddReserveComboLayerObjects(LayerObject iLayerObject) {
		ReserveComboLayerObjects.Add(iLayerObject);
		int blankIndex = GetReserveComboLayerObjectBlankIndex();
		if( blankIndex != -1 ) {
			ReserveComboLayerObjects[blankIndex] = iLayerObject;
		}
	}
	
	/// <summary>
	/// Removes only the first matching entry.
	/// </summary>
	public void RemoveReserveComboLayerObjects(LayerObject iLayerObject) {
		int index = GetReserveComboLayerObjectIndex(iLayerObject);
		if( index != -1 ) {
			ReserveComboLayerObjects.RemoveAt(index);
		}
	}
	
	public void ToDarkAllBlocks() {
		for( int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++ ) {
			for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) { 
				Blocks[yy, xx].ToDark();
			}
		}
	}
	
	public void ToLightAllBlocks() {
		for( int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++ ) {
			for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) { 
				Blocks[yy, xx].ToLight();
			}
		}
	}
	
	public void StartMyTurn() {

	}

	/// <summary>
	/// Candidate (block, direction) pairs for a split, rebuilt by each SplitSplitOneBlock call;
	/// only the first TargetSplitBlocksCount are valid.
	/// </summary>
	private TargetSplitBlock[] TargetSplitBlocks;
	private int TargetSplitBlocksCount;

	private struct TargetSplitBlock {
		public ColorBlock Target;
		public int Dir;
	}
	
	private OnEndSplit OnEndSplitDelegate;
	
	public delegate void OnEndSplit();
	/// <summary>
	/// Splits at most one block per call, then reports through iOnEndSplit. The callback fires at
	/// once when no block is in health state 6 or no neighbour can take a split, and otherwise
	/// after the chosen block finishes splitting.
	/// </summary>
	public void StartSplit(OnEndSplit iOnEndSplit) {
		OnEndSplitDelegate = iOnEndSplit;
		if( IsExistSplit() ) {
			SplitSplitOneBlock();
		}
		else {
			EndSplitTurn ();
		}
	}
	
	public void OnDeleteSplit() {
	}

	public bool IsExistSplit() {
		for( int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++ ) {
			for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) { 
				if( Blocks[yy, xx].ColorBlockHealth.GetState(6) ) {
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Lists every pair of a state-6 block and a neighbour that can change to split. Direction
	/// codes are 0 for y+1, 1 for x+1, 2 for y-1 and 3 for x-1. One pair is picked at random, so
	/// one block with two eligible neighbours has twice the weight.
	/// </summary>
	public void SplitSplitOneBlock() {
		TargetSplitBlocksCount = 0;
		for( int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++ ) {
			for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) { 
				if( Blocks[yy, xx].ColorBlockHealth.GetState(6) ) {
					if( yy < GameSettings.BLOCKCOUNT_Y - 1 && Blocks[yy + 1, xx].GetIsChangeToSplit() ) {
						TargetSplitBlocks[TargetSplitBlocksCount].Target = Blocks[yy, xx];
						TargetSplitBlocks[TargetSplitBlocksCount].Dir = 0;
						TargetSplitBlocksCount++;
					}
					if( xx < GameSettings.BLOCKCOUNT_X - 1 && Blocks[yy, xx + 1].GetIsChangeToSplit() ) {
						TargetSplitBlocks[TargetSplitBlocksCount].Target = Blocks[yy, xx];
						TargetSplitBlocks[TargetSplitBlocksCount].Dir = 1;
						TargetSplitBlocksCount++;
					}
					if( yy > 0 && Blocks[yy - 1, xx].GetIsChangeToSplit() ) {
						TargetSplitBlocks[TargetSplitBlocksCount].Target = Blocks[yy, xx];
						TargetSplitBlocks[TargetSplitBlocksCount].Dir = 2;
						TargetSplitBlocksCount++;
					}
					if( xx > 0 && Blocks[yy, xx - 1].GetIsChangeToSplit() ) {
						TargetSplitBlocks[TargetSplitBlocksCount].Target = Blocks[yy, xx];
						TargetSplitBlocks[TargetSplitBlocksCount].Dir = 3;
						TargetSplitBlocksCount++;
					}
				}
			}
		}
		if( TargetSplitBlocksCount > 0 ) {
			int rand = RandomManager.Range(0, TargetSplitBlocksCount);
			TargetSplitBlocks[rand].Target.SplitFrom(TargetSplitBlocks[rand].Dir, new ColorBlock.OnEndSplit(OnEndSplitColorBlock));
		}
		else {
			EndSplitTurn ();
		}
	}
	
	/// <summary>
	/// Returns the animation time of the first fever block in row-major order, or 0 when there is
	/// none.
	/// </summary>
	public float GetOtherFeverAnimationTime() {
		for( int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++ ) {
			for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) { 
				if( Blocks[yy, xx].IsFeverBlock ) {
					return Blocks[yy, xx].GetFeverAnimationNormalizedTime();
				}
			}
		}
		return 0;
	}
	
	public float GetOtherHealAnimationTime() {
		for( int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++ ) {
			for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) { 
				if( Blocks[yy, xx].IsHealBlock ) {
					return Blocks[yy, xx].GetHealAnimationNormalizedTime();
				}
			}
		}
		return 0;
	}
	
	
	public delegate void OnFellAll();
	/// <summary>
	/// Called after a fall completes, but only for falls started with the turn-end flag set.
	/// </summary>
	public OnFellAll OnFellAllDelegate;

	/// <summary>
	/// Set by each ShiftBlocksForCloseSpaceAndFallBlocks call and read by OnFell to decide whether
	/// to fire OnFellAllDelegate.
	/// </summary>
	private bool IsMyTurnEndFall;
	
	public bool GetIsDeleting() {
		return DeleteSequence != DELETE_SEQUENCE_NONE;
	}
	
	/// <summary>
	/// The guard makes this do nothing while idle, so calls that arrive after a sequence has ended
	/// are harmless.
	/// </summary>
	public void ChangeToNextDeleteSequenceAfterAttacked() {
		if( DeleteSequence >= DELETE_SEQUENCE_DELETING ) {
			ChangeToNextDeleteSequence();
		}
	}

	public void FallBlocksForResult() {
		FallBlocks(true);
	}
	
	public void FallBlocksForSpSkill() {
		ShiftBlocksForCloseSpaceAndFallBlocks (false);
	}
	
	public void FallBlocksForStartWaveFeature() {
		ShiftBlocksForCloseSpaceAndFallBlocks(false);
	}
	
	public void FallBlocksForStartTurnSp() {
		ShiftBlocksForCloseSpaceAndFallBlocks(false);
	}
	
	/// <summary>
	/// Applies the sick type to the 3x3 area around (iIdX, iIdY), clipped at the grid edges; a
	/// corner cell affects 4 blocks. A type of -1 picks one random type that is used for the whole
	/// area.
	/// </summary>
	public void ShowColorBlockSickAround(int iIdX, int iIdY, int iSickType) {
		int minIdX = Math.Max(iIdX - 1, 0);
		int maxIdX = Math.Min(iIdX + 1, GameSettings.BLOCKCOUNT_X - 1);
		int minIdY = Math.Max(iIdY - 1, 0);
		int maxIdY = Math.Min(iIdY + 1, GameSettings.BLOCKCOUNT_Y - 1);
		if (iSickType == -1) {
			iSickType = ColorBlockHealth.GetRandomColorBlockSickType();
		}
		for( int i = minIdY; i <= maxIdY; i++ ) {
			for( int j = minIdX; j <= maxIdX; j++ ) {
				AddColorBlockSick(j, i, iSickType, false);
			}
		}
	}
	
	public void AddColorBlockSick(int iIdX, int iIdY, int iSickType, bool iIsSpawnBlock = false) {
		Blocks[iIdY, iIdX].SetColorBlockSick(iSickType, iIsSpawnBlock);
	}

    /// <summary>
    /// Type -1 matches every sick block, any other type matches only that type, and 99 returns heal
    /// blocks instead. With iAllowOnSkillBlock false, blocks whose layer cell is not blank are
    /// skipped.
    /// </summary>
    public List<ColorBlock> GetSickColorBlocks(int iSickType = -1, bool iAllowOnSkillBlock = true)
    {
        List<ColorBlock> catchedColorBlocks = new List<ColorBlock>();
        if (iSickType != 99) {
            for( int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++ ) {
                for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) { 
                    ColorBlockHealth.ColorBlockSick sick = Blocks[yy, xx].ColorBlockHealth.GetSick();
                    if( sick.Has ) {
                        if (sick.Type == iSickType || iSickType == -1 ) {
                            if (  iAllowOnSkillBlock || !iAllowOnSkillBlock && LayerObjectManager.Instance.GetLayerObject(xx, yy).GetIsBlank()  ) {
                                catchedColorBlocks.Add(Blocks[yy , xx]);
                            }
                        }
                    }
                }
            }
        } else {
            if (iSickType != -1) {
                for( int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++ ) {
                    for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) { 
                        if ( Blocks[yy, xx].IsHealBlock ) {
                            catchedColorBlocks.Add(Blocks[yy , xx]);
                        }
                    }
                }
            }
        }
        return catchedColorBlocks;
    }
	
	public void RemoveColorBlockSick(int iIdX, int iIdY) {
		Blocks[iIdY, iIdX].HideColorBlockSick(false);
	}
	
	public void HideAllColorBlockSick() {
		for( int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++ ) {
			for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) { 
				Blocks[yy, xx].HideColorBlockSick(false);
			}
		}
	}
	
	public ColorBlock GetRandomColorBlock() {
		return Blocks[RandomManager.Range(0, GameSettings.BLOCKCOUNT_Y), RandomManager.Range(0, GameSettings.BLOCKCOUNT_X)];
	}

	/// <summary>
	/// Chooses uniformly among blocks whose layer cell is blank; returns null when none are.
	/// </summary>
	public ColorBlock GetRandomFreeColorBlock() {
		int cnt = 0;
		for( int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++ ) {
			for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) { 
				if( LayerObjectManager.Instance.GetLayerObject(xx, yy).GetIsBlank() ) {
					ColorBlocksForRandom[cnt++] = Blocks[yy, xx];
				}
			}
		}
		if( cnt > 0 ) {
			return ColorBlocksForRandom[RandomManager.Range(0, cnt)];
		}
		return null;
	}
	
	/// <summary>
	/// ChainLastBlock is only set in OnTapUpBlock, so this reads the last released chain.
	/// </summary>
	public float GetChainBlockBasePower() {
		return ChainLastBlock.GetRsvDamage();
	}
	
	/// <summary>
	/// Re-enters the skill loop at the DOSKILL stage, continuing from the current SkillingIndex.
	/// </summary>
	public void ContinueSkill() {
		ChangeDeleteSequence(DELETE_SEQUENCE_DOSKILL);
		DoNextSkill();
	}
	
	/// <summary>
	/// Each block of a listed base color gets a random replacement color. The inner loop keeps
	/// checking the block's new color against the later base colors, so a block can be changed more
	/// than once in one call.
	/// </summary>
	public void ChangeColorBlocks(int[] iBaseBlockColors, int[] iChangeBlockColors) {
		for( int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++ ) {
			for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) { 
				for( int i = 0; i < iBaseBlockColors.Length; i++ ) {
					if( Blocks[yy, xx].ColorType == iBaseBlockColors[i] ) {
						Blocks[yy, xx].ChangeColorType(iChangeBlockColors[RandomManager.Range(0, iChangeBlockColors.Length)], false);
					}
				}
			}
		}
	}
	
	public bool GetIsExistBaseColorBlocks(int[] iBaseBlockColors) {
		for( int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++ ) {
			for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) { 
				for( int i = 0; i < iBaseBlockColors.Length; i++ ) {
					if( Blocks[yy, xx].ColorType == iBaseBlockColors[i] ) {
						return true;
					}
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Shifts the position by a random offset on each axis and clamps it to the grid, so near an
	/// edge the result lands on the edge row or column more often.
	/// </summary>
	public Vector2 GetRandomAroundPosition(int iX, int iY) {
		int xDef = RandomManager.Range(-1, 2);
		int yDef = RandomManager.Range(-1, 2);
		int xValue = iX + xDef;
		int yValue = iY + yDef;
		if( xValue < 0 ) {
			xValue = 0;
		}
		else if( xValue >= GameSettings.BLOCKCOUNT_X ) {
			xValue = GameSettings.BLOCKCOUNT_X - 1;
		}
		if( yValue < 0 ) {
			yValue = 0;
		}
		else if( yValue >= GameSettings.BLOCKCOUNT_Y ) {
			yValue = GameSettings.BLOCKCOUNT_Y - 1;
		}
		return new Vector2(xValue, yValue);
	}

	/// <summary>
	/// In a tutorial with scripted meteor positions, each call uses the next [x, y] pair until the
	/// list runs out; after that the position is uniform random over the grid.
	/// </summary>
	public Vector2 GetRandomMeteoPosID() {
		if (GameManager.Instance.TutorialDungeonData != null && GameManager.Instance.TutorialDungeonData.meteoPos != null && SpawnMeteoCountForTutorial < GameManager.Instance.TutorialDungeonData.meteoPos.Length) {
			int[] ids = GameManager.Instance.TutorialDungeonData.meteoPos[SpawnMeteoCountForTutorial++];
			return new Vector2(ids[0], ids[1]);
		}
		else {
			int x = RandomManager.Range(0, GameSettings.BLOCKCOUNT_X);
			int y = RandomManager.Range(0, GameSettings.BLOCKCOUNT_Y);
			return new Vector2(x, y);
		}
	}
	
	public ColorBlock GetRandomFeverBlock() {
		int cnt = 0;
		for( int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++ ) {
			for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) {
				if( ! Blocks[yy, xx].IsBlank && Blocks[yy, xx].IsFeverBlock ) {
					ColorBlocksForRandom[cnt++] = Blocks[yy, xx];
				}
			}
		}
		if( cnt > 0 ) {
			return ColorBlocksForRandom[RandomManager.Range(0, cnt)];
		}
		return null;
	}
	
	/// <summary>
	/// Collects every non-blank fever or heal block within iRadius of iCenter. Fever blocks turn
	/// normal and add fever points when their effect lands. Heal blocks turn normal and heal by the
	/// current member's resilience. A block that is both fever and heal is handled only as fever.
	/// Returns whether anything was collected.
	/// </summary>
	public bool CollectFeverBlock(Vector3 iCenter, float iRadius) {
		bool result = false;
		for( int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++ ) {
			for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) {
				if( ! Blocks[yy, xx].IsBlank && Blocks[yy, xx].IsFeverBlock ) {
					Vector3 dist = iCenter - Blocks[yy, xx].GetPos();
					if( dist.magnitude <= iRadius ) {
						result = true;
						Blocks[yy, xx].FeverToNormal();

						GotFeverManager.Instance.ShowGotFever( (Vector2)Blocks[yy, xx].GetPos(), OnHitGotFeverEffect );
					}
				}
				else if( ! Blocks[yy, xx].IsBlank && Blocks[yy, xx].IsHealBlock ) {
					Vector3 dist = iCenter - Blocks[yy, xx].GetPos();
					if( dist.magnitude <= iRadius ) {
						result = true;
						Blocks[yy, xx].HealToNormal();
						int userIndex = ShimobeManager.Instance.GetCurrentShimobeIndex();
						int healValue = ShimobeManager.Instance.GetSumResilience( userIndex, 0, true );
						GotHealManager.Instance.ShowGotHeal((Vector2)Blocks[yy, xx].GetPos(), healValue, OnHitGotHealEffect);
					}
				}
			}
		}
		return result;
	}

	public void HideForBlink() {
		for( int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++ ) {
			for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) {
				Blocks[yy, xx].HideForBlink();
			}
		}
	}

	public void ShowForBlink() {
		for( int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++ ) {
			for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) {
				Blocks[yy, xx].ShowForBlink();
			}
		}
	}
	
	private void OnHitGotFeverEffect(GotFever iGotFever) {
		FeverManager.Instance.AddFeverPoint(GameSettings.FEVERBLOCK_POINT);
	}
	
	private void OnHitGotHealEffect(GotHeal iGotHeal) {
		MyHP.Instance.Recover(iGotHeal.HealPoint, false);
	}
	
	private void OnHitGotMatchSkillHealEffect(GotHeal iGotHeal) {
		MyHP.Instance.Recover(iGotHeal.HealPoint, false);
	}
	
	/// <summary>
	/// Outside tutorials, the fix-color buff's ratio replaces the wave's color ratio. A tutorial
	/// uses its scripted colors in order, one per call, then falls back to the wave ratio.
	/// </summary>
	private int GetRandomColor() {
		if (GameManager.Instance.TutorialDungeonData == null) {
			if (BuffIcons.Instance.IsExistBuff(BuffIcons.TYPE_FIXCOLOR)) {
				return RandomManager.Range(BuffIcons.Instance.GetColorRatioByFixColor());
			}
			else {
				return RandomManager.Range(WaveManager.Instance.GetWaveDungeonData().colorRatio);
			}
		}
		else {
			if (SpawnBlockCountForTutorial < GameManager.Instance.TutorialDungeonData.colorBlocks.Length) {
				return GameManager.Instance.TutorialDungeonData.colorBlocks[SpawnBlockCountForTutorial++];
			}
			else {
				return RandomManager.Range(WaveManager.Instance.GetWaveDungeonData().colorRatio);
			}
		}
	}
	
	/// <summary>
	/// In a tutorial with a fever index list, every call counts up, and the call whose zero-based
	/// number is listed returns true. Example: list {0, 5} makes the 1st and 6th generated blocks
	/// fever blocks.
	/// </summary>
	private bool GetRandomIsFever() {
		if (GameManager.Instance.TutorialDungeonData == null) {
			return RandomManager.Value <= GameManager.Instance.FeverRatio;
		}
		else {
			if (GameManager.Instance.TutorialDungeonData.feverblockIndex != null) {
				SpawnCheckFeverBlockCountForTutorial++;
				for (int i = 0; i < GameManager.Instance.TutorialDungeonData.feverblockIndex.Length; i++) {
					if (GameManager.Instance.TutorialDungeonData.feverblockIndex[i] == (SpawnCheckFeverBlockCountForTutorial - 1)) {
						return true;
					}
				}
				return false;
			}
			else {
				return RandomManager.Value <= GameManager.Instance.FeverRatio;
			}
		}
	}
	
	private bool GetRandomIsCollectFever() {
		if (GameManager.Instance.TutorialDungeonData == null) {
			return RandomManager.Value <= GameManager.Instance.CollectFeverRatio;
		}
		else {
			if (GameManager.Instance.TutorialDungeonData.collectfeverblockIndex != null) {
				SpawnCheckCollectFeverBlockCountForTutorial++;
				for (int i = 0; i < GameManager.Instance.TutorialDungeonData.collectfeverblockIndex.Length; i++) {
					if (GameManager.Instance.TutorialDungeonData.collectfeverblockIndex[i] == (SpawnCheckCollectFeverBlockCountForTutorial - 1)) {
						return true;
					}
				}
				return false;
			}
			else {
				return RandomManager.Value <= GameManager.Instance.CollectFeverRatio;
			}
		}
	}
	
	private bool GetRandomIsHeal() {
		return RandomManager.Value <= GameManager.Instance.HealRatio;
	}
	
	/// <summary>
	/// A -1 from the weighted pick means no sickness and yields null; otherwise a level-1 sickness
	/// of the picked type.
	/// </summary>
	private ColorBlockHealth.ColorBlockSick GetRandomSick() {
		int sickRatio = RandomManager.RangeWithPer(WaveManager.Instance.GetWaveDungeonData().sickRatios);
		if (sickRatio == -1) {
			return null;
		}
		else {
			ColorBlockHealth.ColorBlockSick sick = new ColorBlockHealth.ColorBlockSick();
			sick.Type = sickRatio;
			sick.Has = true;
			sick.Level = 1;
			return sick;
		}
	}
	
	private Vector2 GetRandomPos() {
		return new Vector2(RandomManager.Range(0, GameSettings.BLOCKCOUNT_X) * 100, RandomManager.Range(0, GameSettings.BLOCKCOUNT_Y) * 100);
	}
	
	/// <summary>
	/// Fills SamecolorBlocks with the blocks the chain can still reach from iBlock, which
	/// ResetBlockDarkByDeletable leaves lit. A normal color flood-fills through 8-neighbours of the
	/// same color or color 5. Color 5 itself reaches only its 3x3 neighbourhood of unselected,
	/// selectable blocks. A non-selectable iBlock leaves the set empty.
	/// </summary>
	private void SetSameColorBlocks(ColorBlock iBlock) {
		SameColorBlocksCount = 0;
		
		if( ! iBlock.GetIsSelectable() ) {
			return;
		}
		
		for( int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++ ) {
			for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) { 
				// The visited flags must be cleared before each fill, or blocks from the previous
				// fill would be skipped.
				Blocks[yy, xx].SameColorChecked = false;
			}
		}
		
		if( iBlock.ColorType != 5 ) {
			SetSameColorBlocksCo(iBlock.ColorType, iBlock);
		}
		else {
			for( int i = -1; i <= 1; i++ ) {
				for( int j = -1; j <= 1; j++ ) {
					int idY = iBlock.IdY + i;
					int idX = iBlock.IdX + j;
					if( idX >= 0 && idX < GameSettings.BLOCKCOUNT_X ) {
						if( idY >= 0 && idY < GameSettings.BLOCKCOUNT_Y ) {
							if( ! GetIsSelected(Blocks[idY, idX]) || Blocks[idY, idX] == iBlock ) {
								if( Blocks[idY, idX].GetIsSelectable() ) {
									SamecolorBlocks[SameColorBlocksCount] = Blocks[idY, idX];
									SameColorBlocksCount++;
								}
							}
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Recursive 8-neighbour flood fill, with recursion depth up to the number of matched blocks.
	/// The original color is passed on unchanged, so a color-5 block bridges only to blocks of that
	/// original color.
	/// </summary>
	private void SetSameColorBlocksCo(int iColor, ColorBlock iBlock) {
		SamecolorBlocks[SameColorBlocksCount] = iBlock;
		iBlock.SameColorChecked = true;
		SameColorBlocksCount++;
		
		if( iBlock.IdX > 0 ) {
			CheckNextSameColorBlockCo(iColor, Blocks[iBlock.IdY, iBlock.IdX - 1]);
		}
		if( iBlock.IdX > 0 && iBlock.IdY > 0 ) {
			CheckNextSameColorBlockCo(iColor, Blocks[iBlock.IdY - 1, iBlock.IdX - 1]);
		}
		if( iBlock.IdY > 0 ) {
			CheckNextSameColorBlockCo(iColor, Blocks[iBlock.IdY - 1, iBlock.IdX]);
		}
		if( iBlock.IdX < GameSettings.BLOCKCOUNT_X - 1 && iBlock.IdY > 0 ) {
			CheckNextSameColorBlockCo(iColor, Blocks[iBlock.IdY - 1, iBlock.IdX + 1]);
		}
		if( iBlock.IdX < GameSettings.BLOCKCOUNT_X - 1 ) {
			CheckNextSameColorBlockCo(iColor, Blocks[iBlock.IdY, iBlock.IdX + 1]);
		}
		if( iBlock.IdX < GameSettings.BLOCKCOUNT_X - 1 && iBlock.IdY < GameSettings.BLOCKCOUNT_Y - 1 ) {
			CheckNextSameColorBlockCo(iColor, Blocks[iBlock.IdY + 1, iBlock.IdX + 1]);
		}
		if( iBlock.IdY < GameSettings.BLOCKCOUNT_Y - 1 ) {
			CheckNextSameColorBlockCo(iColor, Blocks[iBlock.IdY + 1, iBlock.IdX]);
		}
		if( iBlock.IdX > 0 && iBlock.IdY < GameSettings.BLOCKCOUNT_Y - 1 ) {
			CheckNextSameColorBlockCo(iColor, Blocks[iBlock.IdY + 1, iBlock.IdX - 1]);
		}
	}
	
	private void CheckNextSameColorBlockCo(int iColor, ColorBlock iBlock) {
		if( iBlock.ColorType == iColor || iBlock.ColorType == 5 ) {
			if( ! iBlock.SameColorChecked && iBlock.GetIsSelectable() ) {
				SetSameColorBlocksCo(iColor, iBlock);
			}
		}
	}
	
	/// <summary>
	/// Swaps two grid slots and resets both blocks' ids so they match their new positions.
	/// </summary>
	private void SwitchBlock(int iIdX1, int iIdY1, int iIdX2, int iIdY2) {
		ColorBlock temp = Blocks[iIdY1, iIdX1];
		Blocks[iIdY1, iIdX1] = Blocks[iIdY2, iIdX2];
		Blocks[iIdY2, iIdX2] = temp;
		Blocks[iIdY1, iIdX1].ResetId(iIdX1, iIdY1);
		Blocks[iIdY2, iIdX2].ResetId(iIdX2, iIdY2);
	}

	/// <summary>
	/// Order matters: blanks must be moved to the top of each column before they can be respawned
	/// above the board, and respawned before anything falls.
	/// </summary>
	private void ShiftBlocksForCloseSpaceAndFallBlocks(bool iIsMyTurnEndFall) {
		IsMyTurnEndFall = iIsMyTurnEndFall;
		ShiftBlocksForCloseSpace();
		RespawnToNewColorBlocks();
		FallBlocks(false);
	}
		
	/// <summary>
	/// Compacts each column toward row 0 by moving every non-blank block down past the blanks below
	/// it. Example: a column A, blank, B, blank, C ends as A, B, C, blank, blank. Blanks at or
	/// below the highest moved row are then reset to their grid positions.
	/// </summary>
	private void ShiftBlocksForCloseSpace() {
		for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) {
			int blankCnt = 0;
			int swapCnt = 0;
			int highestFallY = 0;
			for( int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++ ) {
				if( Blocks[yy, xx].IsBlank ) {
					blankCnt++;
				}
				else if( blankCnt > 0 ) {
					SwitchBlock(xx, yy, xx, yy - blankCnt);
					swapCnt++;
					highestFallY = yy;
				}
			}
			if( swapCnt > 0 ) {
				for( int yy = 0; yy < highestFallY + 1; yy++ ) {
					if( Blocks[yy, xx].IsBlank ) {
						Blocks[yy, xx].ResetPosByID();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Fall returns how many OnFell calls a block will make, and their sum is the wait count. When
	/// nothing needs to fall, OnFell(null) is called directly so completion still runs, taking the
	/// count from 0 to -1.
	/// </summary>
	private void FallBlocks(bool iIsResultFall) {
		WaitFellBlockCount = 0;
		for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) {
			for( int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++ ) {
				WaitFellBlockCount += Blocks[yy, xx].Fall(OnFell, iIsResultFall);
			}
		}

		if( WaitFellBlockCount == 0 ) {
			OnFell(null);
		}
	}

	public void RestoreBlocksPosition() {
		for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) {
			for( int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++ ) {
				Blocks[yy, xx].RestorePosition();
			}
		}
	}

	public void ForceUnselectedAll() {
		for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) {
			for( int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++ ) {
				Blocks[yy, xx].SetSelected(false, null, false);
			}
		}
	}
	
	/// <summary>
	/// When the last fall lands, pending bombs take priority: they explode and the sequence ends as
	/// deleted, which shifts and falls again. Otherwise the turn-end callback fires only for
	/// turn-end falls.
	/// </summary>
	private void OnFell(Block iBlock) {
		WaitFellBlockCount--;
		if( WaitFellBlockCount <= 0 ) {
			if( SubLayerObjectManager.Instance.GetStandbyExplosionBombs().Count > 0 ) {
				SubLayerObjectManager.Instance.ExplosionAllStandbyBombs();
				EndDeleteSequence(true);
				return;
			}
			if (OnFellAllDelegate != null && IsMyTurnEndFall) {
				OnFellAllDelegate();
			}
		}
	}
	
	/// <summary>
	/// Gives each blank block fresh random contents and stacks the new blocks above the board 100
	/// apart, in row order. Example: two blanks in a column start at 1280 and 1380.
	/// </summary>
	private void RespawnToNewColorBlocks() {
		for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) {
			int blankCnt = 0;
			for( int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++ ) {
				if( Blocks[yy, xx].IsBlank ) {
					Blocks[yy, xx].RespawnToNewColorBlock(
						GetRandomColor(),
						GetRandomIsFever(),
						GetRandomIsCollectFever(),
						GetRandomIsHeal(),
						GetRandomSick(),
						SPAWN_POINT_Y + blankCnt++ * 100
					);
				}
			}
		}
	}
	
	private bool GetIsSelected(ColorBlock iBlock) {
		for( int i = 0; i < ChainBlockCount; i++ ) {
			if( ChainBlocks[i] == iBlock ) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Tries to extend the chain with iBlock. Re-entering the block just before the head backtracks
	/// by one, and any other repeat is ignored. A new block must touch the head in 8 directions and
	/// match its color, or one of them must be color 5. On success it updates the skill preview,
	/// the attack preview and the lit reachable area.
	/// </summary>
	private bool AddChainBlock (ColorBlock iBlock) {

		for (int i = 0; i < ChainBlockCount; i++) {
			if (ChainBlocks [i] == iBlock) {
				if (i == ChainBlockCount - 2) {
					RemoveChainBlock (1);
					SoundManager.Instance.PlaySe ("SE06");
				}
				return false;
			}
		}
		bool result = false;
		if( ChainBlockCount == 0 ) {
			result = true;
		}
		else {
			result = GetIsConnectable(ChainBlocks[ChainBlockCount - 1], iBlock);
		}
		if( result ) {
			ChainBlocks[ChainBlockCount++] = iBlock;
			
			if( ChainBlockCount >= 2 ) {
				IsConnectedOver2Blocks = true;
			}

			int userIndex = ShimobeManager.Instance.GetCurrentShimobeIndex();
			AttackData.SKILL_DATA skillData = CheckSpawnSkillByChainBlocks(true);
			// Attack preview uses the chain length after this block was added.
			int attackPoint = ShimobeManager.Instance.GetSumAttack( userIndex, ChainBlockCount, false );
			if( ChainBlockCount == 1 ) {
				iBlock.SetSelected(true, null, true, -1, attackPoint);
			}
			else {
				iBlock.SetSelected(true, ChainBlocks[ChainBlockCount - 2], true, skillData == null ? 0 : 1, attackPoint);
			}

			CheckEffectSkillLayerObjectsByChainBlocks();
			SetSameColorBlocks(iBlock);
			// Lighting everything first, then darkening blocks outside the new reachable set,
			// keeps the board in step as the set shrinks or grows.
			ResetBlockDarkByDeletable(false);
			ResetBlockDarkByDeletable(true);
			
				SoundManager.Instance.PlaySe("SE05");
			
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Callers pass a count that leaves at least one block, since the new head is read at index
	/// ChainBlockCount - 1.
	/// </summary>
	private void RemoveChainBlock(int iRemoveCount) {
		if( ChainBlockCount >= iRemoveCount ) {
			for( int i = 0; i < iRemoveCount; i++ ) {
				ChainBlocks[ChainBlockCount - i - 1].SetSelected(false, null, true);
			}
			ChainBlockCount -= iRemoveCount;
			SetSameColorBlocks(ChainBlocks[ChainBlockCount - 1]);
			ResetBlockDarkByDeletable(false);
			ResetBlockDarkByDeletable(true);
			CheckSpawnSkillByChainBlocks(true);
			CheckEffectSkillLayerObjectsByChainBlocks();
		}
	}

	private bool GetIsExistSkillInChainBlocks() {
		for( int i = 0; i < ChainBlockCount; i++ ) {
			if( LayerObjectManager.Instance.GetLayerObject(ChainBlocks[i].IdX, ChainBlocks[i].IdY).GetIsMatchType(0) ) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Turns the chain into a shape for AttackData.CheckSkill. The (y, x) pairs are sorted, then
	/// shifted so the smallest x and the first sorted y become 0, which makes a shape match
	/// anywhere on the board. The skill is dropped when no chain block can receive one or spawning
	/// is disabled. It also shows or hides the preview and, while idle, sets the chain's dot style.
	/// </summary>
	private AttackData.SKILL_DATA CheckSpawnSkillByChainBlocks(bool iIsShowSpawnSkillBlock) {
		int[,] posIndexes = new int[ChainBlockCount, 2];
		for( int i = 0; i < ChainBlockCount; i++ ) {
			posIndexes[i, 0] = ChainBlocks[i].IdY;
			posIndexes[i, 1] = ChainBlocks[i].IdX;
		}
		if( posIndexes.GetLength(0) == 0 ) {
			return null;
		}
		int[,] sortedPosIndexes = SGUtils.Sort2TwoDimArray(posIndexes);
		int xMin = Int32.MaxValue;
		int yMin = sortedPosIndexes[0, 0];
		int len1 = sortedPosIndexes.GetLength(0);
		for( int i = 0; i < len1; i++ ) {
			if( sortedPosIndexes[i, 1] < xMin ) {
				xMin = sortedPosIndexes[i, 1];
			}
		}
		for( int i = 0; i < len1; i++ ) {
			sortedPosIndexes[i, 0] -= yMin;
			sortedPosIndexes[i, 1] -= xMin;
		}
		// Example: cells (3,2), (3,3), (4,3) with 3 as the first sorted y become (0,0), (0,1),
		// (1,1).
		SkillDataByChainBlocks = AttackData.CheckSkill(sortedPosIndexes);
		SpawnableSkillBlock = null;
		for( int i = ChainBlockCount - 1; i >= 0; i-- ) {
			if( LayerObjectManager.Instance.GetLayerObject(ChainBlocks[i].IdX, ChainBlocks[i].IdY).GetIsSpawnableUnderColorBlock() ) {
				SpawnableSkillBlock = ChainBlocks[i];
				break;
			}
		}
		if( SpawnableSkillBlock == null ) {
			SkillDataByChainBlocks = null;
		}
		if( ! GameManager.Instance.GetIsEnableSpawnNewSkillBlock() ) {
			SkillDataByChainBlocks = null;
		}
		if( SkillDataByChainBlocks == null || SpawnableSkillBlock == null || !iIsShowSpawnSkillBlock ) {
			GameManager.Instance.HideSpawnSkillBlock(true);
		}
		else {
			GameManager.Instance.ShowSpawnSkillBlock(SkillDataByChainBlocks, SpawnableSkillBlock);
		}
		if( ! GetIsDeleting() ) {
			SetSelectedMarkDotType(SkillDataByChainBlocks == null ? 0 : 1);
		}
		return SkillDataByChainBlocks;
	}

	/// <summary>
	/// Returns the layer objects on chain cells that carry skill data, in chain order, or null when
	/// there are none; callers treat null as "no skill".
	/// </summary>
	private LayerObject[] CheckEffectSkillLayerObjectsByChainBlocks() {
		LayerObject[] result = null;
		int cnt = 0;
		for( int i = 0; i < ChainBlockCount; i++ ) {
			if( LayerObjectManager.Instance.GetLayerObject(ChainBlocks[i].IdX, ChainBlocks[i].IdY).GetSkillData() != null ) {
				cnt++;
			}
		}
		
		if( cnt > 0 ) {
			int index = 0;
			result = new LayerObject[cnt];
			for( int i = 0; i < ChainBlockCount; i++ ) {
				LayerObject layerObject = LayerObjectManager.Instance.GetLayerObject(ChainBlocks[i].IdX, ChainBlocks[i].IdY);
				if( layerObject.GetSkillData() != null ) {
					result[index++] = layerObject;
				}
			}
		}
		return result;
	}

	private void RemoveSkillsByChainBlocks() {
		for( int i = 0; i < ChainBlockCount; i++ ) {
			if( LayerObjectManager.Instance.GetLayerObject(ChainBlocks[i].IdX, ChainBlocks[i].IdY).GetSkillData() != null ) {
				LayerObjectManager.Instance.GetLayerObject(ChainBlocks[i].IdX, ChainBlocks[i].IdY).FreeLayerObject();
			}
		}
	}

	/// <summary>
	/// Maps the offset from block2 to block1 to 0–7: same x with y greater is 0, and x greater with
	/// y greater is 1. The rest follow as 2 (x greater), 3 (x greater, y smaller), 4 (same x,
	/// otherwise), 5 (x smaller, y smaller), 6 (x smaller) and 7 (x smaller, y greater). Identical
	/// positions fall through to 4.
	/// </summary>
	private int GetRotIndexBetween2Block(Block iBlock1, Block iBlock2) {
		if( iBlock1.IdX > iBlock2.IdX ) {
			if( iBlock1.IdY > iBlock2.IdY ) {
				return 1;
			}
			else if( iBlock1.IdY < iBlock2.IdY ) {
				return 3;
			}
			return 2;
		}
		else if( iBlock1.IdX < iBlock2.IdX ) {
			if( iBlock1.IdY > iBlock2.IdY ) {
				return 7;
			}
			else if( iBlock1.IdY < iBlock2.IdY ) {
				return 5;
			}
			return 6;
		}
		if( iBlock1.IdY > iBlock2.IdY ) {
			return 0;
		}
		return 4;
	}

	private void SetSelectedMarkDotType(int iType) {
		for( int i = 0; i < ChainBlockCount; i++ ) {
			ChainBlocks[i].SetSelectedMarkDotType(iType);
		}
	}

	/// <summary>
	/// Connectable means the cells are distinct 8-neighbours and share a color, or either block has
	/// color 5.
	/// </summary>
	private bool GetIsConnectable(ColorBlock iBlock1, ColorBlock iBlock2) {
		int x = iBlock1.IdX - iBlock2.IdX;
		int y = iBlock1.IdY - iBlock2.IdY;
		if( ( iBlock1.ColorType == iBlock2.ColorType || iBlock1.ColorType == 5 || iBlock2.ColorType == 5 ) && x >= -1 && x <= 1 && y >= -1 && y <= 1 && ! ( x == 0 && y == 0 ) ) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Counts finished delete animations; the DELETING stage ends when every chain block has
	/// reported.
	/// </summary>
	private void OnDeleteOneDrawBlock() {
		DeletedDrawBlockCount++;
		if( DeletedDrawBlockCount >= ChainBlockCount ) {
			ChangeToNextDeleteSequence();
		}
	}

	/// <summary>
	/// Spawn count is (DidSkillCount - COMBOBONUS_MIN_COUNT) / COMBOBONUS_ADD_COUNT + 1, capped at
	/// COMBOBONUSSPAWN_MAX_COUNT. Example: with min 3 and step 2, 6 skills give 3 / 2 + 1 = 2.
	/// Every "addcombobonus" feature count is added after the cap, and each spawn's skill level is
	/// its loop index.
	/// </summary>
	private void StartCombobonusAnimation() {
		int addCount = DidSkillCount - GameSettings.COMBOBONUS_MIN_COUNT;
		int spawnCount = addCount / GameSettings.COMBOBONUS_ADD_COUNT + 1;
		if( spawnCount > GameSettings.COMBOBONUSSPAWN_MAX_COUNT ) {
			spawnCount = GameSettings.COMBOBONUSSPAWN_MAX_COUNT;
		}
		
		int userIndex = ShimobeManager.Instance.GetCurrentShimobeIndex();

		FeatureMaster.FEATURE_EFFECT[] comboEffectedValues = ShimobeManager.Instance.GetIsEffectedByFeatureEffectType( userIndex, "addcombobonus" ,   string.Empty ,  true );
		int comboEffectValue = 0;
		for ( int i = 0 ; i < comboEffectedValues.Length ; i++ ) {
			if ( comboEffectedValues[i] != null ) {
				comboEffectValue += comboEffectedValues[i].count;
			}
		}
		spawnCount += comboEffectValue;


		bool isFirst = true;
		List<LayerObject> selectedLayerObjects = new List<LayerObject>();
		for( int i = 0 ; i < spawnCount ; i++ ) {
			isFirst = AddRandomSkillBlock(i, isFirst, selectedLayerObjects, false, true);
		}
		// isFirst still true means no block was spawned, so no end timer exists and the stage must
		// advance here.
		if ( isFirst ) {
			ChangeToNextDeleteSequence();
		}
	}
	
	public void AddRandomSkillBlocks(int iCount) {
		List<LayerObject> selectedLayerObjects = new List<LayerObject>();
		for( int i = 0; i < iCount; i++ ) {
			AddRandomSkillBlock(1, false, selectedLayerObjects, false, false);
		}
	}
	
	/// <summary>
	/// Creates a random skill (ID 3 becomes 4 half the time) on a blank cell chosen by
	/// LayerObjectManager, avoiding cells already in iSelected. It then applies it after 0.4 s.
	/// Only the first successful spawn of a batch schedules the 0.45 s timer that advances the
	/// sequence. Returns false once a spawn has happened, and the flag passed in otherwise.
	/// </summary>
	private bool AddRandomSkillBlock(int iSkillLevel, bool iIsFirst, List<LayerObject> iSelected, bool iIsPlayVoice, bool iIsComboBonus = true) {
		AttackData.SKILL_DATA skillData = new AttackData.SKILL_DATA();
		skillData.SkillID = RandomManager.Range(0, 4);
		skillData.SkillLevel = iSkillLevel;
		skillData.ShimobeIndex = -2;
		skillData.lvupSIndex = new List<int>();
		if( skillData.SkillID == 3 && RandomManager.Value <= 0.5f ) {
			skillData.SkillID = 4;
		}
		List<LayerObject> layerObjects;
		layerObjects = LayerObjectManager.Instance.GetIntelliRandomBlankLayerObjectBySkill(skillData.SkillID, 1, 0.3f, iSelected);
		if( layerObjects.Count > 0 ) {
			iSelected.AddRange(layerObjects);
			ColorBlock spawnBlock = GetBlockByID(layerObjects[0].IdX, layerObjects[0].IdY);
			SPAWNSKILL_DATA spawnSkillData = new SPAWNSKILL_DATA();
			spawnSkillData.IsComboBonus = iIsComboBonus;
			spawnSkillData.SkillData = skillData;
			spawnSkillData.IsPlayVoice = iIsPlayVoice;
			spawnSkillData.SpawnableSkillBlock = spawnBlock;
			SoundManager.Instance.PlaySe("SE_SKILL_SPAWN");
			ParticleManager.Instance.Play("SpawnSkillBlockEffect", layerObjects[0].GetPos());
			TimerController.Instance.AddTimer(0.4f, OnActionSkillSpawnEffect, null, spawnSkillData);
			if( iIsFirst ) {
				TimerController.Instance.AddTimer(0.45f, OnEndSpawnSkillBlockEffect, null, null);
			}
			iIsFirst = false;
		}
		return iIsFirst;
	}
	
	private void StartDeleteSequence() {
		ResetBlockDarkByDeletable(true);
	}
	
	/// <summary>
	/// COMBOBONUS is the last stage, so advancing from it ends the sequence as deleted.
	/// </summary>
	private void ChangeToNextDeleteSequence() {
		if( DeleteSequence == DELETE_SEQUENCE_COMBOBONUS ) {
			EndDeleteSequence(true);
		}
		else {
			ChangeDeleteSequence(DeleteSequence + 1);
		}
	}
	
	/// <summary>
	/// Every stage change clears the once-per-stage flag. Fever is paused when skills start and
	/// resumed in EndDeleteSequence.
	/// </summary>
	private void ChangeDeleteSequence(int iDeleteSequence) {
		IsInitializedAtDeleteSequence = false;
		DeleteSequence = iDeleteSequence;
		if( DeleteSequence == DELETE_SEQUENCE_DOSKILL ) {
			FeverManager.Instance.Pause();
		}
		if( DeleteSequence == DELETE_SEQUENCE_DELETING ) {
			MyTurnController.Instance.IncDisturb();
		}
	}
	
	/// <summary>
	/// Runs pending bombs' fall first, then returns to idle, records the combo count and clears the
	/// dark overlay. A deleted chain shifts, respawns and drops blocks with the turn-end callback,
	/// uses up one sword buff and notifies the scenario. A cancelled chain just lights the board
	/// again.
	/// </summary>
	private void EndDeleteSequence(bool iIsDeleted) {
		if( SubLayerObjectManager.Instance.GetStandbyExplosionBombs().Count > 0 ) {
			ShiftBlocksForCloseSpaceAndFallBlocks (true);
		}

		ChangeDeleteSequence(DELETE_SEQUENCE_NONE);

		ChainBlockCount = 0;
		DungeonPlayDataManager.SetCombo(DidSkillCount);
		DidSkillCount = 0;
		DarkEffectBase.Instance.HideDark();

		if( ! iIsDeleted ) {
			ResetBlockDarkByDeletable(false);
		}

		if( iIsDeleted ) {
			ShiftBlocksForCloseSpaceAndFallBlocks(true);
			BuffIcons.Instance.DecBuff(BuffIcons.TYPE_SWORD, true);
		}
		
		if( iIsDeleted ) {
			Scenario.Instance.Act("DeletedBlock", string.Empty);
		}

	
		GameManager.Instance.SetGameSpeed(-1, 1, true);

		GameManager.Instance.RedrawSkillBlockCount();

		FeverManager.Instance.Resume();
	}
	
	/// <summary>
	/// true darkens every block outside the reachable set, and false lights every dark block.
	/// </summary>
	private void ResetBlockDarkByDeletable(bool iIsDark) {
		if( iIsDark ) {
			for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) {
				for( int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++ ) {
					bool isInChain = false;
					for( int i = 0; i < SameColorBlocksCount; i++ ) {
						if( SamecolorBlocks[i] == Blocks[yy, xx] ) {
							isInChain = true;
							break;
						}
					}
					if( ! isInChain && ! Blocks[yy, xx].GetIsDark() ) {
						Blocks[yy, xx].ToDark();
					}
				}
			}
		}
		else {
			for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) {
				for( int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++ ) {
					if( Blocks[yy, xx].GetIsDark() ) {
						Blocks[yy, xx].ToLight();
					}
				}
			}
		}
	}

	private void StartSkill() {
		SkillingIndex = -1;
		DarkEffectBase.Instance.ShowDark();
		SoundManager.Instance.PlaySe("SE_SKILL_USE");
		DoNextSkill();
	}

	/// <summary>
	/// Skill loop. Chain skills run first: the first one waits 0.5 s after its effect, and later
	/// ones start at once. Each DoSkill removes its layer object, so the chain eventually reports
	/// none. Then queued combo objects run from the front of the list. When both are empty,
	/// leftover chain skills are freed and the sequence advances.
	/// </summary>
	private void DoNextSkill() {
		SkillingIndex++;
		LayerObject[] layerObjects = CheckEffectSkillLayerObjectsByChainBlocks();
		if( layerObjects != null ) {
			if( SkillingIndex == 0 ) {
				DidSkillCount++;
				ParticleManager.Instance.Play("DoSkill", ChainLastBlock.GetPos());
				TimerController.Instance.AddTimer(0.5f, OnActionDoSkillMarkEffect, null, null);
			}
			else {
				DoSkillMarkEffect();
			}
		}
		else {
			LayerObject layerObject = GetNextReserveComboLayerObject();
			if( layerObject == null ) {
				RemoveSkillsByChainBlocks();
				ChangeToNextDeleteSequence();
			}
			else {
				DidSkillCount++;
				Block block = GetBlockByID(layerObject.IdX, layerObject.IdY);
				DoSkill(block, layerObject);
			}
		}
	}
	
	/// <summary>
	/// The object leaves the combo queue before it is checked, so an invalid entry cannot stall the
	/// loop. The voice follows SkillingIndex, with 4 and above sharing one clip. From the second
	/// skill on, game speed is 1 + (DidSkillCount - 1) * GAMESPEED_COMBO_ADD, capped. Example: 3
	/// skills with an add of 0.1 give 1.2.
	/// </summary>
	private void DoSkill(Block iEffectBaseBlock, LayerObject iLayerObject) {
		RemoveReserveComboLayerObjects(iLayerObject);
		if( iLayerObject == null || iLayerObject.GetSkillData() == null ) {
			DoNextSkill();
			return;
		}
		
		switch( SkillingIndex ) {
		case 0:
			SoundManager.Instance.PlayCurrentCharacterVoice("voice-combo0");
			break;
		case 1:
			SoundManager.Instance.PlayCurrentCharacterVoice("voice-combo1");
			break;
		case 2:
			SoundManager.Instance.PlayCurrentCharacterVoice("voice-combo2");
			break;
		case 3:
			SoundManager.Instance.PlayCurrentCharacterVoice("voice-combo3");
			break;
		default:
			SoundManager.Instance.PlayCurrentCharacterVoice("voice-combo4");
			break;
		}
		
		AttackData.EFFECT_DATA effectData = AttackData.GetEffectDataBySkillData(iLayerObject.GetSkillData());
		
		if( DidSkillCount > 1 ) {
			NumberSpriteComboManager.Instance.ShowCombo(iEffectBaseBlock.GetPos().x, iEffectBaseBlock.GetPos().y, DidSkillCount);
		}
		float gameSpeed;
		if( DidSkillCount > 1 ) {
			gameSpeed = 1 + (DidSkillCount - 1) * GameSettings.GAMESPEED_COMBO_ADD;
			if( gameSpeed > GameSettings.GAMESPEED_COMBO_MAX ) {
				gameSpeed = GameSettings.GAMESPEED_COMBO_MAX;
			}
			GameManager.Instance.SetGameSpeed(-1, gameSpeed, true);
		}
		// OnEndDoSkill continues the loop when the attack finishes. The layer object is removed
		// right after starting it, which is what lets the chain check move past this skill.
		AttackManager.Instance.DoSkill(iEffectBaseBlock, iLayerObject, effectData, DidSkillCount, OnEndDoSkill);
		LayerObjectManager.Instance.RemoveLayerObject(iLayerObject);

		GameManager.Instance.RedrawSkillBlockCount();
	}

	private void OnEndDoSkill() {
		DoNextSkill();
	}

	/// <summary>
	/// Clears the flag before advancing, so the next stage starts fresh even though the change also
	/// resets it.
	/// </summary>
	private void OnEndSpawnSkillBlockEffect(TimerController.TIMER iTimer) {
		IsInitializedAtDeleteSequence = false;
		ChangeToNextDeleteSequence();
	}

	private void OnActionDoSkillMarkEffect(TimerController.TIMER iTimer) {
		DoSkillMarkEffect();
	}

	/// <summary>
	/// Always takes the first remaining chain skill, since each one run is removed from the layer.
	/// </summary>
	private void DoSkillMarkEffect() {
		LayerObject[] layerObjects = CheckEffectSkillLayerObjectsByChainBlocks();
		if( layerObjects != null ) {				
			DoSkill(ChainLastBlock, layerObjects[0]);
		}
	}
	
	private void OnEndSkillEffect(TimerController.TIMER iTimer) {
		DoNextSkill();
	}
		
	/// <summary>
	/// The timer carries a SPAWNSKILL_DATA object; a null target block skips the change.
	/// </summary>
	private void OnActionSkillSpawnEffect(TimerController.TIMER iTimer) {
		ColorBlock spawnBlock = (iTimer.Object as SPAWNSKILL_DATA).SpawnableSkillBlock;
		AttackData.SKILL_DATA skillData = (iTimer.Object as SPAWNSKILL_DATA).SkillData;
		bool isComboBonus = (iTimer.Object as SPAWNSKILL_DATA).IsComboBonus;
		bool isPlayVoice = (iTimer.Object as SPAWNSKILL_DATA).IsPlayVoice;
		
		if( spawnBlock != null ) {
			spawnBlock.ChangeLayerObjectToSkill(skillData, isPlayVoice);
			if( isComboBonus ) {
				ParticleManager.Instance.Play("ComboBonus", spawnBlock.GetPos());
			}
		}
	}
	
	/// <summary>
	/// Payload passed through TimerController from a spawn request to OnActionSkillSpawnEffect.
	/// </summary>
	private class SPAWNSKILL_DATA {
		public ColorBlock SpawnableSkillBlock;
		public AttackData.SKILL_DATA SkillData;
		public bool IsComboBonus;
		public bool IsPlayVoice;
	}

	private void OnEndSplitColorBlock() {
		EndSplitTurn();
	}
	
	private void EndSplitTurn() {
		if( OnEndSplitDelegate != null ) {
			OnEndSplitDelegate();
		}
	}
	
	/// <summary>
	/// Peeks without removing; DoSkill removes the entry when it runs.
	/// </summary>
	private LayerObject GetNextReserveComboLayerObject() {
		if( ReserveComboLayerObjects.Count > 0 ) {
			return ReserveComboLayerObjects[0];
		}
		return null;
	}
	
	private int GetReserveComboLayerObjectBlankIndex() {
		for( int i = 0; i < ReserveComboLayerObjects.Count; i++ ) {
			if( ReserveComboLayerObjects[i] == null ) {
				return i;
			}
		}
		return -1;
	}
	
	private int GetReserveComboLayerObjectIndex(LayerObject iLayerObject) {
		for( int i = 0; i < ReserveComboLayerObjects.Count; i++ ) {
			if( ReserveComboLayerObjects[i] == iLayerObject ) {
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Tutorial counters, reset in InitializeGameCo. Each one counts calls to its random generator,
	/// so the number and order of those calls decide which scripted entry comes next.
	/// </summary>
	private int SpawnBlockCountForTutorial;
	private int SpawnMeteoCountForTutorial;
	private int SpawnCheckFeverBlockCountForTutorial;
	private int SpawnCheckCollectFeverBlockCountForTutorial;
	private bool IsShowEnemyInfoBalloon;
	
	/// <summary>
	/// Time of the last tap, used for the one-second hold check that opens the enemy balloon.
	/// </summary>
	private float TapDownBlockTime;
	
	/// <summary>
	/// Set once the chain has held two blocks during this press, even after backtracking to one; it
	/// keeps a lone skill block from being deleted and stops the balloon check.
	/// </summary>
	private bool IsConnectedOver2Blocks;
}
