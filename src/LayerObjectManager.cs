/*
 * Keeps the board as a grid of cell objects indexed [y, x], one per position, and every board-wide
 * query, search and turn step is a scan over that grid. InitializeCo fills the grid over several
 * frames and tells GameManager when it is done; after that the game manager drives per-frame
 * updates, spawning, attacks and turns through the public methods. AttackedReal and the turn
 * sequences run asynchronously: they count outstanding cell callbacks in shared fields and fire a
 * single completion delegate when the count reaches zero. Placement helpers pick blank cells at
 * random or weighted by how many living enemies a skill would reach, with fixed tutorial positions
 * taking priority.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A MonoBehaviour singleton; Instance is set in Awake, so other objects should only use it after
/// this component has woken.
/// </summary>
public class LayerObjectManager : MonoBehaviour {
	public static LayerObjectManager Instance { get; private set; }

	/// <summary>
	/// Indexed [y, x], the reverse of most method parameters, which take x first. Every position
	/// holds an object, blank ones included, so scans never meet null once InitializeCo has
	/// finished.
	/// </summary>
	private LayerObject[,] LayerObjects;
	/// <summary>
	/// While true, each UpdateGameManager call moves BlinkCounter forward and toggles the active
	/// state of every cell.
	/// </summary>
	private bool IsBlink = false;
	private int BlinkCounter = 0;
	public delegate void OnAttackedReal();
	/// <summary>
	/// Number of enemies still playing their real-attack result; OnAttackedRealAndAnimation
	/// decrements it, and SkillAllBossBalloon reads it.
	/// </summary>
	private int WaitFinishAttackedRealCount = 0;
	/// <summary>
	/// Stored by AttackedReal and invoked once, when the last pending enemy reports back.
	/// </summary>
	private OnAttackedReal OnAttackedRealDelegate;
	public delegate void OnEndTurn();
	/// <summary>
	/// Shared by the enemy and bomb turn sequences, so one sequence has to finish before the other
	/// starts or the first completion callback is replaced.
	/// </summary>
	private OnEndTurn OnEndTurnDelegate;
	/// <summary>
	/// Outstanding single-object turns in the running sequence, enemy or bomb.
	/// </summary>
	private int WaitEndTurnCounter = 0;
	/// <summary>
	/// Reused result buffer for SearchAllBlocks, sized to MAX_BLOCK_COUNT in InitializeCo; only the
	/// first LayerObjectsForSearchCount entries are valid.
	/// </summary>
	private LayerObject[] LayerObjectsForSearch;
	private int LayerObjectsForSearchCount = 0;

	/// <summary>
	/// Creates the lists that InitializeCo fills, so Awake has to run before Initialize.
	/// </summary>
	void Awake() {
		NetLog.Log.d("LayerObjectManager.Start");

		ForWaitReserveDeathObjects = new List<LayerObject> ();
		LayerObjectsForIntelliSearch = new List<LAYEROBJECT_FORSEARCH> ();

		Instance = this;
	}

	public void Initialize() {
		NetLog.Log.d("LayerObjectManager.Initialize");

		StartCoroutine (InitializeCo ());
	}
	
	/// <summary>
	/// Yields one frame before building and one after each column, spreading prefab instantiation
	/// over frames. For each cell it also records a search entry, so the list is in column-major
	/// order. DoNextInitializeStep is called only at the very end, after all buffers exist.
	/// </summary>
	private IEnumerator InitializeCo() {
		SpawnObjectCountForTutorial = 0;
		yield return 0;

		LayerObjects = new LayerObject[GameSettings.BLOCKCOUNT_Y, GameSettings.BLOCKCOUNT_X];

		for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) {
			for( int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++ ) {
				GameObject layerObjectGO = Instantiate( Resources.Load("Prefabs/Game/LayerObject") ) as GameObject;
				LayerObject layerObject = layerObjectGO.GetComponent<LayerObject>();
				LayerObjects[yy,xx] = layerObject;
				layerObject.Initialize(xx, yy);

				LAYEROBJECT_FORSEARCH intelliSearchData = new LAYEROBJECT_FORSEARCH ();
				intelliSearchData.layerObject = layerObject;
				intelliSearchData.score = 0f;
				LayerObjectsForIntelliSearch.Add (intelliSearchData);
			}
			yield return 0;
		}

		LayerObjectsForSearch = new LayerObject[GameSettings.MAX_BLOCK_COUNT];

		SkillDatasForContinue = new List<AttackData.SKILL_DATA> ();
		BombDatasForContinue = new List<Wave.WAVE_BOMB_DATA> ();

		yield return 0;

		GameManager.Instance.DoNextInitializeStep ();
	}

	/// <summary>
	/// Forwards the frame delta to every cell, then runs the blink cycle if it is on.
	/// </summary>
	public void UpdateGameManager(float iDeltaTime) {
		for( int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++ ) {
			for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) {
				LayerObjects[yy,xx].UpdateGameManager(iDeltaTime);
			}
		}

		if( IsBlink ) {
			BlinkCounter++;
			// The counter runs 1..2C and then wraps to 0, and cells are active only above C. With
			// C = 10 that is 11 frames hidden (0..10) followed by 10 frames shown (11..20), a
			// 21-frame cycle.
			if( BlinkCounter > GameSettings.ENEMY_BLINK_CYCLE * 2 ) {
				BlinkCounter = 0;
			}
			ChangeObjectActive( BlinkCounter > GameSettings.ENEMY_BLINK_CYCLE );
		}
	}

	/// <summary>
	/// Resets the tutorial spawn index and the pending-attack counter for a new game, then hands
	/// control back to GameManager.
	/// </summary>
	public void InitializeGame() {
		NetLog.Log.d("LayerObjectManager.InitializeGame");

		SpawnObjectCountForTutorial = 0;
		ShowLayerObjects ();

		IsBlink = false;

		WaitFinishAttackedRealCount = 0;

		GameManager.Instance.DoNextInitializeGameStepRsv ();
	}

	/// <summary>
	/// Null checks let this run even if InitializeCo has not filled the grid; FreeAllLayerObjects
	/// then resets every occupied cell to type -1.
	/// </summary>
	public void FinalizeManager() {
		for( int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++ ) {
			for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) {
				if( LayerObjects[yy,xx] != null ) {
					LayerObjects[yy,xx].FinalizeManager();
				}
			}
		}

		FreeAllLayerObjects ();
	}

	public void StartGame() {
		NetLog.Log.d("LayerObjectManager.StartGame");
	}

	/// <summary>
	/// Only converts a blank cell; an occupied position is left as it is and the skill data is
	/// dropped.
	/// </summary>
	public void ChangeLayerObjectToSkill(int iIdX, int iIdY, AttackData.SKILL_DATA iSkillData, bool iIsPlayVoice) {
		LayerObject layerObject = LayerObjects [iIdY, iIdX];

		if( layerObject.GetIsBlank() ) {
			layerObject.ChangeLayerObjectToSkill(iSkillData);
			int skillBlockCount = GameManager.Instance.RedrawSkillBlockCount();
		}
	}

	public void SkillLevelUp(int iIncLevel, int iShimobeIndex) {
		for( int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++ ) {
			for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) {
				// Touches only cells whose Type is TYPE_SKILL; the cell decides what the increment
				// and index mean for it.
				if( LayerObjects[yy,xx].Type == LayerObject.TYPE_SKILL ) {
					LayerObjects[yy,xx].SkillLevelUp(iIncLevel, iShimobeIndex);
				}
			}
		}
	}

	/// <summary>
	/// True on the first skill block whose data has a matching ShimobeIndex; scan order is rows top
	/// to bottom.
	/// </summary>
	public bool GetIsExistSkillBlockByShimobe(int iShimobeIndex) {
		for( int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++ ) {
			for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) {
				if( LayerObjects[yy,xx].GetIsSkillBlock() && LayerObjects[yy,xx].GetSkillData().ShimobeIndex == iShimobeIndex ) {
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Matches when the skill's lvupSIndex list exists and contains the index; a null list counts
	/// as no match.
	/// </summary>
	public bool GetIsExistLvupSkillBlockByShimobe(int iShimobeIndex) {
		for( int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++ ) {
			for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) {
				if( LayerObjects[yy,xx].GetIsSkillBlock() &&
				   LayerObjects[yy,xx].GetSkillData().lvupSIndex != null &&
				   LayerObjects[yy,xx].GetSkillData().lvupSIndex.IndexOf(iShimobeIndex) != -1 ) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Like ChangeLayerObjectToSkill, this ignores occupied cells.
	/// </summary>
	public void ChangeLayerObjectToBomb(int iIdX, int iIdY, Wave.WAVE_BOMB_DATA iBombData) {
		LayerObject layerObject = LayerObjects [iIdY, iIdX];
		
		if( layerObject.GetIsBlank() ) {
			layerObject.ChangeLayerObjectToBomb(iBombData);
		}
	}

	/// <summary>
	/// The break only leaves the inner row loop, but the result is already set by then. While
	/// GameManager reports a rescue in progress this returns true even on an empty board.
	/// </summary>
	public bool GetIsExisAliveEnemy() {
		bool exist = false;
		for( int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++ ) {
			for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) {
				if( LayerObjects[yy,xx].GetIsAliveEnemy() ) {
					exist = true;
					break;
				}
			}
		}
		if( GameManager.Instance.IsRescuing ) {
			exist = true;
		}
		return exist;
	}

	/// <summary>
	/// Calls CheckAngry on every living enemy cell.
	/// </summary>
	public void CheckAngryAll() {
		for (int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++) {
			for (int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++) {
				if (LayerObjects [yy, xx].GetIsAliveEnemy ()) {
					LayerObjects [yy, xx].CheckAngry ();
				}
			}
		}
	}

	/// <summary>
	/// Checks the whole board after each kill and tells GameManager only once no living enemy
	/// remains and no rescue is in progress.
	/// </summary>
	public void OnKilledEnemy(LayerObject iLayerObject) {
		bool exist = GetIsExisAliveEnemy ();
		if( !exist ) {
			GameManager.Instance.OnKilledAllEnemy();
		}
	}

	/// <summary>
	/// Reused buffer of enemies marked to die; AttackedReal clears and refills it on every call.
	/// </summary>
	private List<LayerObject> ForWaitReserveDeathObjects;
	/// <summary>
	/// Gathers enemies awaiting death, starts every enemy's real-attack playback, and counts how
	/// many report back. Returns false when none did; in that case no wait is registered and the
	/// delegate is never called.
	/// </summary>
	public bool AttackedReal(OnAttackedReal iOnAttackedReal = null) {
		ForWaitReserveDeathObjects.Clear ();

		for (int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++) {
			for (int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++) {
				if (LayerObjects [yy, xx].GetIsEnemy () && LayerObjects [yy, xx].GetIsWaitReserveDeath ()) {
					ForWaitReserveDeathObjects.Add (LayerObjects [yy, xx]);
				}
			}
		}
		// A boss met at index xx is appended and its old slot removed, shifting the entries after
		// it down by one. The order that results is what IndexOf hands each enemy below as its
		// reserve-death index.
		for (int xx = 0; xx < ForWaitReserveDeathObjects.Count; xx++) {
			if (ForWaitReserveDeathObjects [xx].GetEnemy ().GetIsBoss ()) {
				LayerObject boss = ForWaitReserveDeathObjects [xx];
				ForWaitReserveDeathObjects.Add (boss);
				ForWaitReserveDeathObjects.RemoveAt (xx);
			}
		}

		// Stored before the loop so a callback arriving during the loop already finds it; the
		// counter is reset for the same reason.
		OnAttackedRealDelegate = iOnAttackedReal;
		WaitFinishAttackedRealCount = 0;
		for( int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++ ) {
			for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) {
				if( LayerObjects[yy,xx].GetIsEnemy() ) {
					// Enemies not marked for death get -1 here.
					int reserveDeathIndex = ForWaitReserveDeathObjects.IndexOf(LayerObjects[yy,xx]);
					bool isReal = LayerObjects[yy,xx].AttackedReal(reserveDeathIndex, OnAttackedRealAndAnimation);
					if( isReal ) {
						WaitFinishAttackedRealCount++;
					}
				}
			}
		}

		// Each call that registers work is matched by the DecWaitFreeCount in
		// OnAttackedRealAndAnimation when the count returns to zero.
		if( WaitFinishAttackedRealCount > 0 ) {
			GameManager.Instance.IncWaitFreeCount();
		}

		return WaitFinishAttackedRealCount > 0;
	}

	/// <summary>
	/// Only strictly greater damage replaces the target, so ties keep the first in row-major order.
	/// If all damage is 0, the result is null.
	/// </summary>
	public Enemy GetMaxDamagedEnemy() {
		Enemy target = null;
		int maxDamage = 0;
		for( int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++ ) {
			for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) {
				if( LayerObjects[yy,xx].GetIsAliveEnemy() ) {
					int damage = LayerObjects[yy,xx].GetDamage();
					if( damage > maxDamage ) {
						maxDamage = damage;
						target = GetEnemy(xx, yy);
					}
				}
			}
		}
		return target;
	}

	/// <summary>
	/// Makes two passes, first counting and then filling, so the returned array is exactly sized;
	/// an empty array means no match.
	/// </summary>
	public LayerObject[] GetAllBabbleShieldableEnemys(string iOpt) {
		int count = 0;
		for( int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++ ) {
			for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) {
				if( LayerObjects[yy,xx].GetIsAliveEnemy() &&
				   LayerObjects[yy,xx].GetEnemy().GetIsBabbleBarrierble(iOpt) ) {
					count ++;
				}
			}
		}

		LayerObject[] objects = new LayerObject[count];
		count = 0;
		for( int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++ ) {
			for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) {
				if( LayerObjects[yy,xx].GetIsAliveEnemy() &&
				   LayerObjects[yy,xx].GetEnemy().GetIsBabbleBarrierble(iOpt) ) {
					objects[count++] = LayerObjects[yy,xx];
				}
			}
		}

		return objects;
	}

	/// <summary>
	/// The candidate array comes from GetAllBabbleShieldableEnemys with the same option; null when
	/// it is empty.
	/// </summary>
	public Enemy GetRandomBabbleBarrierbleEnemy(string iOpt) {

		LayerObject[] objects = GetAllBabbleShieldableEnemys(iOpt);
		if( objects.Length > 0 ) {
			LayerObject rndTarget = objects [RandomManager.Range (0, objects.Length)];
			return rndTarget.GetEnemy ();
		}
		
		return null;
	}

	/// <summary>
	/// Picks from GetAllEnemys; null when no enemy is alive.
	/// </summary>
	public Enemy GetRandomEnemy() {

		LayerObject[] objects = GetAllEnemys();
		if( objects.Length > 0 ) {
			LayerObject rndTarget = objects [RandomManager.Range (0, objects.Length)];
			return rndTarget.GetEnemy ();
		}

		return null;
	}

	public Enemy GetEnemy(int iIdX, int iIdY) {
		return LayerObjects [iIdY, iIdX].GetEnemy ();
	}

	/// <summary>
	/// Passed to each enemy as its completion callback. Only the call that brings the count to zero
	/// or below advances the color-block delete sequence, invokes the stored delegate and releases
	/// the GameManager wait.
	/// </summary>
	public void OnAttackedRealAndAnimation(LayerObject iLayerObject) {

		WaitFinishAttackedRealCount--;
		if( WaitFinishAttackedRealCount <= 0 ) {
			ColorBlockManager.Instance.ChangeToNextDeleteSequenceAfterAttacked();
			if( OnAttackedRealDelegate != null ) {
				OnAttackedRealDelegate();
			}
			GameManager.Instance.DecWaitFreeCount();
		}
	}
	
	/// <summary>
	/// A non-blank cell is returned as is. A blank cell is checked against a boss to its left, then
	/// above, then diagonally up-left, in that order, so a position covered by a boss's 2x2
	/// footprint resolves to the boss's anchor cell. If none is found, the blank cell itself is
	/// returned.
	/// </summary>
	public LayerObject GetLayerObject(int iIdX, int iIdY) {
		if (LayerObjects [iIdY, iIdX].Type != LayerObject.TYPE_BLANK) {
			return LayerObjects[iIdY, iIdX];
		} else {
			if( iIdX > 0 &&
			    LayerObjects[iIdY, iIdX - 1].GetIsEnemy() &&
			    LayerObjects[iIdY, iIdX - 1].GetEnemyData().isBoss ) {
				return LayerObjects[iIdY, iIdX - 1];
			}
			if( iIdY > 0 &&
			    LayerObjects[iIdY - 1, iIdX].GetIsEnemy() &&
			    LayerObjects[iIdY - 1, iIdX].GetEnemyData().isBoss ) {
				return LayerObjects[iIdY - 1, iIdX];
			}
			if( iIdX > 0 && iIdY > 0 &&
			    LayerObjects[iIdY - 1, iIdX - 1].GetIsEnemy() &&
			    LayerObjects[iIdY - 1, iIdX - 1].GetEnemyData().isBoss ) {
				return LayerObjects[iIdY - 1, iIdX - 1];
			}
			return LayerObjects[iIdY, iIdX];
		}
	}
	
	/// <summary>
	/// Works on the exact cell without the boss lookup in GetLayerObject.
	/// </summary>
	public void RemoveLayerObject(int iIdX, int iIDY) {
		LayerObjects [iIDY, iIdX].FreeLayerObject ();
	}
	public void RemoveLayerObject(LayerObject iLayerObject) {
		RemoveLayerObject (iLayerObject.IdX, iLayerObject.IdY);
	}
	public void HideSkillLayerObject(int iIdX, int iIDY) {
		LayerObjects [iIDY, iIdX].HideSkillLayerObject ();
	}
	public void ShowLayerObject(int iIdX, int iIDY) {
		LayerObjects [iIDY, iIdX].ShowLayerObject ();
	}

	/// <summary>
	/// Counts raw blank cells; positions covered by a boss footprint are counted if their own cell
	/// is blank.
	/// </summary>
	public int GetBlankCount() {
		int count = 0;
		for (int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++) {
			for( int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++ ) {
				if( LayerObjects[yy, xx].GetIsBlank() ) {
					count ++;
				}
			}
		}
		return count;
	}

	/// <summary>
	/// True only when a boss enemy also reports a weak point.
	/// </summary>
	public bool GetIsExistWeakPointEnemy() {
		for (int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++) {
			for( int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++ ) {
				if( LayerObjects[yy,xx].GetIsEnemy() &&
				   LayerObjects[yy,xx].GetEnemy().GetIsBoss() &&
				   LayerObjects[yy,xx].GetEnemy().GetIsExistWeakPoint() ) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// One entry per grid cell, reused across searches; score is overwritten on every search, with
	/// -1 meaning the cell is not eligible.
	/// </summary>
	public class LAYEROBJECT_FORSEARCH {
		public LayerObject	layerObject;
		public float		score;
		public bool			isSearched;
	}

	private List<LAYEROBJECT_FORSEARCH> LayerObjectsForIntelliSearch;
	/// <summary>
	/// Index of the next tutorial position to use; both placement methods consume it, and it is
	/// reset in InitializeCo and InitializeGame.
	/// </summary>
	private int SpawnObjectCountForTutorial;

	/// <summary>
	/// Returns up to iCount cells, fewer if not enough qualify. While tutorial positions remain, it
	/// returns just the next one and ignores the other arguments. Otherwise blank cells are scored
	/// by skill type, cells in iSelected are dropped, and picks are drawn from the top of the score
	/// order, with the spread narrowed as iIntelliScore rises.
	/// </summary>
	public List<LayerObject> GetIntelliRandomBlankLayerObjectBySkill(int iSkillBlockType, int iCount, float iIntelliScore, List<LayerObject> iSelected) {
		List<LayerObject> layerObjects = new List<LayerObject> ();

		if( GameManager.Instance.TutorialDungeonData != null &&
		   GameManager.Instance.TutorialDungeonData.objectPos != null ) {
			if( SpawnObjectCountForTutorial < GameManager.Instance.TutorialDungeonData.objectPos.Length ) {
				int[] pos = GameManager.Instance.TutorialDungeonData.objectPos[SpawnObjectCountForTutorial ++];
				List<LayerObject> aa = new List<LayerObject>();
				aa.Add(GetLayerObject(pos[0], pos[1]));
				return aa;
			}
		}

		switch (iSkillBlockType) {
		case 0:
			// Type 0 scores by radial reach, using 1.5 times the dark-bomb size as the radius.
			for( int xx = 0; xx < LayerObjectsForIntelliSearch.Count; xx++ ) {
				LayerObjectsForIntelliSearch[xx].isSearched = false;
				if( LayerObjectsForIntelliSearch[xx].layerObject.GetIsBlank() ) {
					LayerObjectsForIntelliSearch[xx].score =
						GetDistScore( LayerObjectsForIntelliSearch[xx].layerObject.IdX,
					             LayerObjectsForIntelliSearch[xx].layerObject.IdY,
					             GameSettings.SkillDataNormal.DARKBOMB_SIZE * 1.5f );
				} else {
					LayerObjectsForIntelliSearch[xx].score = -1f;
				}
			}
			break;

		case 2:
			for( int xx = 0; xx < LayerObjectsForIntelliSearch.Count; xx++ ) {
				LayerObjectsForIntelliSearch[xx].isSearched = false;
				if( LayerObjectsForIntelliSearch[xx].layerObject.GetIsBlank() ) {
					LayerObjectsForIntelliSearch[xx].score =
						GetDistScore( LayerObjectsForIntelliSearch[xx].layerObject.IdX,
						             LayerObjectsForIntelliSearch[xx].layerObject.IdY,
						             GameSettings.SkillDataNormal.BIGBOMB_SIZE );
				} else {
					LayerObjectsForIntelliSearch[xx].score = -1f;
				}
			}
			break;

		// Type 3 scores by GetVerDistScore and type 4 by GetTilDistScore, both with the laser
		// size.
		case 3:
			for( int xx = 0; xx < LayerObjectsForIntelliSearch.Count; xx++ ) {
				LayerObjectsForIntelliSearch[xx].isSearched = false;
				if( LayerObjectsForIntelliSearch[xx].layerObject.GetIsBlank() ) {
					LayerObjectsForIntelliSearch[xx].score =
						GetVerDistScore( LayerObjectsForIntelliSearch[xx].layerObject.IdX,
						             LayerObjectsForIntelliSearch[xx].layerObject.IdY,
						             GameSettings.SkillDataNormal.LASER_SIZE );
				} else {
					LayerObjectsForIntelliSearch[xx].score = -1f;
				}
			}
			break;

		case 4:
			for( int xx = 0; xx < LayerObjectsForIntelliSearch.Count; xx++ ) {
				LayerObjectsForIntelliSearch[xx].isSearched = false;
				if( LayerObjectsForIntelliSearch[xx].layerObject.GetIsBlank() ) {
					LayerObjectsForIntelliSearch[xx].score =
						GetTilDistScore( LayerObjectsForIntelliSearch[xx].layerObject.IdX,
					                LayerObjectsForIntelliSearch[xx].layerObject.IdY,
					                GameSettings.SkillDataNormal.LASER_SIZE );
				} else {
					LayerObjectsForIntelliSearch[xx].score = -1f;
				}
			}
			break;

		// Any other type scores every blank cell 1, so all of them count as scored and the picks
		// are uniform after the shuffle.
		default:
			for( int xx = 0; xx < LayerObjectsForIntelliSearch.Count; xx++ ) {
				LayerObjectsForIntelliSearch[xx].isSearched = false;
				if( LayerObjectsForIntelliSearch[xx].layerObject.GetIsBlank() ) {
					LayerObjectsForIntelliSearch[xx].score = 1f;
				} else {
					LayerObjectsForIntelliSearch[xx].score = -1f;
				}
			}
			break;
		}

		List<LAYEROBJECT_FORSEARCH> checkedDatas = new List<LAYEROBJECT_FORSEARCH> ();
		int haveScoreCount = 0;
		// Zero-score blanks stay as fallbacks in checkedDatas but are left out of haveScoreCount,
		// which limits the weighted range to the cells that scored.
		for( int xx = 0; xx < LayerObjectsForIntelliSearch.Count; xx++ ) {
			if( LayerObjectsForIntelliSearch[xx].score >= 0f ) {
				checkedDatas.Add(LayerObjectsForIntelliSearch[xx]);
			}
			if( LayerObjectsForIntelliSearch[xx].score > 0f ) {
				haveScoreCount ++;
			}
		}

		if (iSelected != null) {
			// Walks backwards so RemoveAt does not shift entries still to be checked, and matches
			// by coordinates rather than by reference.
			for( int xx = checkedDatas.Count - 1; xx >= 0; xx-- ) {
				for( int yy = 0; yy < iSelected.Count; yy++ ) {
					if( checkedDatas[xx].layerObject.IdX == iSelected[yy].IdX &&
					   checkedDatas[xx].layerObject.IdY == iSelected[yy].IdY ) {
						if( checkedDatas[xx].score > 0f ) { haveScoreCount --; }
						checkedDatas.RemoveAt(xx);
						break;
					}
				}
			}
		}

		// Shuffling before the descending sort gives equal scores a random order, so ties are not
		// always resolved the same way.
		checkedDatas = RandomManager.ShuffleList (checkedDatas);
		checkedDatas.Sort (CompareByScore);

		for (int xx = 0; xx < iCount; xx++) {
			if( checkedDatas.Count > 0 ) {
				int rndIndex = 0;
				// Once the scored cells are used up, index 0 is taken, which is the next
				// zero-score fallback. Each pick of a scored cell shrinks the range by one,
				// because it was removed from the front block.
				if( haveScoreCount > 0 ) {
					rndIndex = GetRndByRangeAndIntelli( haveScoreCount, 1f - iIntelliScore );
					haveScoreCount --;
				}
				layerObjects.Add(checkedDatas[rndIndex].layerObject);
				checkedDatas.RemoveAt(rndIndex);
			} else {
				break;
			}
		}

		return layerObjects;
	}

	/// <summary>
	/// Maps a [0,1] random value onto the first iMax * iRange indices. With iMax 10 and iRange 0.2
	/// (intelli 0.8) the result is 0, 1 or 2; with iRange 1, a value of exactly 1 gives 10, which
	/// is clamped to 9.
	/// </summary>
	private int GetRndByRangeAndIntelli(int iMax, float iRange) {
		float rndRange = UnityEngine.Random.value * ((float)iMax * iRange);
		int intRange = (int)(rndRange);
		if( intRange >= iMax ) {
			intRange = iMax - 1;
		}
		return intRange;
	}

	/// <summary>
	/// Sorts in descending order. The difference is scaled by 10000 and truncated, so scores closer
	/// than 0.0001 compare as equal (0.00005 * 10000 = 0.5 becomes 0).
	/// </summary>
	private int CompareByScore(LAYEROBJECT_FORSEARCH iData1, LAYEROBJECT_FORSEARCH iData2) {
		return (int)((iData2.score - iData1.score) * 10000);
	}
	
	/// <summary>
	/// Adds a linear falloff for each living enemy closer than iMaxDist. With iMaxDist 3, an enemy
	/// at distance 1 adds 0.667, and one at 3 or more adds nothing.
	/// </summary>
	private float GetDistScore(int iIdX, int iIdY, float iMaxDist) {
		float result = 0f;
		for (int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++) {
			for (int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++) {
				if (LayerObjects [yy, xx].GetIsAliveEnemy ()) {
					float dist = LayerObjects [iIdY, iIdX].GetDistance (LayerObjects [yy, xx]);
					if (iMaxDist > dist) {
						result += (iMaxDist - dist) / iMaxDist;
					}
				}
			}
		}
		return result;
	}
	
	/// <summary>
	/// Uses the smaller of the X and Y distances, so an enemy sharing the cell's row or column adds
	/// the full 1.
	/// </summary>
	private float GetVerDistScore(int iIdX, int iIdY, float iMaxDist) {
		float result = 0f;
		for (int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++) {
			for (int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++) {
				if (LayerObjects [yy, xx].GetIsAliveEnemy ()) {
					float distX = LayerObjects [iIdY, iIdX].GetDistanceX (LayerObjects [yy, xx]);
					float distY = LayerObjects [iIdY, iIdX].GetDistanceY (LayerObjects [yy, xx]);
					float dist = (distX < distY) ? distX : distY;
					if (iMaxDist > dist) {
						result += (iMaxDist - dist) / iMaxDist;
					}
				}
			}
		}
		return result;
	}
	
	/// <summary>
	/// Uses the gap between the X and Y distances, which is zero when they are equal, so enemies
	/// along those lines score highest.
	/// </summary>
	private float GetTilDistScore(int iIdX, int iIdY, float iMaxDist) {
		float result = 0f;
		for (int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++) {
			for (int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++) {
				if (LayerObjects [yy, xx].GetIsAliveEnemy ()) {
					float distX = LayerObjects [iIdY, iIdX].GetDistanceX (LayerObjects [yy, xx]);
					float distY = LayerObjects [iIdY, iIdX].GetDistanceY (LayerObjects [yy, xx]);
					float dist = Mathf.Abs (distX - distY);
					if (iMaxDist > dist) {
						result += (iMaxDist - dist) / iMaxDist;
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Tries the inner area first, excluding the outer ring when iIsAvoidAround is set, then the
	/// whole board, then, if iIsForce is set, a forced pass that accepts cells not rejected by
	/// GetIsEnemyThinkLargeSize. Returns null if every pass finds nothing. iSelected must not be
	/// null, since SearchAllBlocks calls Contains on it.
	/// </summary>
	public LayerObject GetRandomBlankLayerObject(bool iIsLargeSize, bool iIsAvoidAround, bool iIsForce, List<LayerObject> iSelected) {
		LayerObject rnd = null;

		// For large objects, the ring restriction is dropped on 40% of calls.
		if( iIsLargeSize && RandomManager.Value < 0.4f ) {
			iIsAvoidAround = false;
		}

		if( GameManager.Instance.TutorialDungeonData != null &&
		   GameManager.Instance.TutorialDungeonData.objectPos != null ) {
			if( SpawnObjectCountForTutorial < GameManager.Instance.TutorialDungeonData.objectPos.Length ) {
				int[] pos = GameManager.Instance.TutorialDungeonData.objectPos[SpawnObjectCountForTutorial ++];
				return GetLayerObject(pos[0], pos[1]);
			}
		}

		// The buffer is only reset here; later passes run only while it is still empty, so they
		// never add to earlier results.
		LayerObjectsForSearchCount = 0;
		
		int xmin = (!iIsAvoidAround) ? 0 : 1; 
		int xmax = (!iIsAvoidAround) ? GameSettings.BLOCKCOUNT_X : GameSettings.BLOCKCOUNT_X - 1;
		int ymin = (!iIsAvoidAround) ? 0 : 1;
		int ymax = (!iIsAvoidAround) ? GameSettings.BLOCKCOUNT_Y : GameSettings.BLOCKCOUNT_Y - 1;
		SearchAllBlocks ( iIsLargeSize, xmin, xmax, ymin, ymax, false, iSelected);

		if (LayerObjectsForSearchCount == 0) {
			if( iIsAvoidAround ) {
				SearchAllBlocks ( iIsLargeSize, 0, GameSettings.BLOCKCOUNT_X, 0, GameSettings.BLOCKCOUNT_Y, false, iSelected);
			}
		}

		if (LayerObjectsForSearchCount == 0) {
			if( iIsForce ) {
				SearchAllBlocks ( iIsLargeSize, 0, GameSettings.BLOCKCOUNT_X, 0, GameSettings.BLOCKCOUNT_Y, true, iSelected);
			}
		}

		if (LayerObjectsForSearchCount > 0) {
			int rndIndex = RandomManager.Range (0, LayerObjectsForSearchCount);
			rnd = LayerObjectsForSearch [rndIndex];
		}

		return rnd;
	}

	/// <summary>
	/// The target check goes through GetLayerObject, so a blank cell under a boss footprint
	/// resolves to the boss and the move is refused. On success the two objects swap grid slots,
	/// both get their new coordinates, and the blank one now at the old position is freed.
	/// </summary>
	public bool MoveLayerObject(LayerObject iTarget, int iToX, int iToY) {
		if (GetLayerObject (iToX, iToY).GetIsBlank ()) {
			int fromX = iTarget.IdX;
			int fromY = iTarget.IdY;

			LayerObject prevLayerObject = GetLayerObject (iToX, iToY);
			LayerObjects[iToY, iToX] = iTarget;
			LayerObjects[fromY, fromX] = prevLayerObject;
			LayerObjects [iToY, iToX].ResetId (iToX, iToY);
			LayerObjects [fromY, fromX].ResetId (fromX, fromY);
			prevLayerObject.FreeLayerObject();

			return true;
		} else {
			return false;
		}
	}
	
	/// <summary>
	/// Appends matches to LayerObjectsForSearch. For large size each candidate is the top-left of a
	/// 2x2 block, so the loops stop one short of the max on both axes to keep the block on the
	/// board. Only the anchor cell is checked against the selected list.
	/// </summary>
	private void SearchAllBlocks(bool iIsLargeSize, int xmin, int xmax, int ymin, int ymax, bool iIsForce, List<LayerObject> iSelectedObjects) {
		if (iIsLargeSize) {
			for (int yy = ymin; yy < ymax - 1; yy++) {
				for (int xx = xmin; xx < xmax - 1; xx++) {
					if (!iIsForce) {
						if (LayerObjects [yy, xx].GetIsBlank () &&
						    LayerObjects [yy + 1, xx].GetIsBlank () &&
						    LayerObjects [yy, xx + 1].GetIsBlank () &&
						    LayerObjects [yy + 1, xx + 1].GetIsBlank () &&
						    !iSelectedObjects.Contains(LayerObjects[yy, xx])) {
							LayerObjectsForSearch [LayerObjectsForSearchCount++] = LayerObjects [yy, xx];
						}
					} else {
						// The forced pass does not require blanks; it accepts any cells that
						// GetIsEnemyThinkLargeSize does not reject.
						if (!LayerObjects [yy, xx].GetIsEnemyThinkLargeSize () &&
						    !LayerObjects [yy + 1, xx].GetIsEnemyThinkLargeSize () &&
						    !LayerObjects [yy, xx + 1].GetIsEnemyThinkLargeSize () &&
						    !LayerObjects [yy + 1, xx + 1].GetIsEnemyThinkLargeSize () && 
						    !iSelectedObjects.Contains(LayerObjects[yy, xx])) {
							LayerObjectsForSearch [LayerObjectsForSearchCount++] = LayerObjects [yy, xx];
						}
					}
				}
			}
		} else {
			for (int yy = ymin; yy < ymax; yy++) {
				for (int xx = xmin; xx < xmax; xx++) {
					if (!iIsForce) {
						if (LayerObjects [yy, xx].GetIsBlank () && 
						    !iSelectedObjects.Contains(LayerObjects[yy, xx])) {
							LayerObjectsForSearch [LayerObjectsForSearchCount++] = LayerObjects [yy, xx];
						}
					} else {
						if (!LayerObjects [yy, xx].GetIsEnemyThinkLargeSize () &&
						    !iSelectedObjects.Contains(LayerObjects[yy, xx])) {
							LayerObjectsForSearch [LayerObjectsForSearchCount++] = LayerObjects [yy, xx];
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Counts cells for which the cell's own GetIsMatchType check passes.
	/// </summary>
	public int GetMatchTypeCount(int iType) {
		int count = 0;
		for (int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++) {
			for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) {
				if( LayerObjects[yy,xx].GetIsMatchType (iType) ) {
					count ++;
				}
			}
		}
		return count;
	}

	/// <summary>
	/// Two passes, count then fill, give an exactly sized array of living enemies in row-major
	/// order.
	/// </summary>
	public LayerObject[] GetAllEnemys() {
		int count = 0;
		for( int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++ ) {
			for (int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++) {
				if (LayerObjects [yy, xx].GetIsAliveEnemy ()) {
					count ++;
				}
			}
		}

		LayerObject[] objects = new LayerObject[count];
		count = 0;
		for( int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++ ) {
			for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) {
				if( LayerObjects[yy,xx].GetIsAliveEnemy() ) {
					objects[count++] = LayerObjects[yy,xx];
				}
			}
		}
		
		return objects;
	}

	/// <summary>
	/// Counts the damageable cells, draws an index, then walks to that cell in the same order. When
	/// no cell is damageable the second pass finds nothing and null is returned.
	/// </summary>
	public LayerObject GetRandomDamageableLayerObject() {
		int damageableCount = 0;
		for (int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++) {
			for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) {
				if( LayerObjects[yy,xx].GetIsDamageable() ) {
					damageableCount ++;
				}
			}
		}
		int targetIndex = RandomManager.Range (0, damageableCount);
		damageableCount = 0;
		for (int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++) {
			for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) {
				if( LayerObjects[yy,xx].GetIsDamageable() ) {
					if( damageableCount == targetIndex ) {
						return LayerObjects[yy,xx];
					}
					damageableCount ++;
				}
			}
		}

		return null;
	}

	public int GetSkillBlockCount() {
		int skillBlockCount = 0;
		for (int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++) {
			for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) {
				if( LayerObjects[yy,xx].Type == LayerObject.TYPE_SKILL ) {
					skillBlockCount ++;
				}
			}
		}
		return skillBlockCount;
	}

	/// <summary>
	/// Same count-then-walk approach as GetRandomDamageableLayerObject, restricted to TYPE_SKILL
	/// cells.
	/// </summary>
	public LayerObject GetRandomSkillBlock() {
		int skillBlockCount = GetSkillBlockCount ();
		int targetIndex = RandomManager.Range (0, skillBlockCount);
		skillBlockCount = 0;
		for (int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++) {
			for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) {
				if( LayerObjects [yy, xx].Type == LayerObject.TYPE_SKILL ) {
					if( skillBlockCount == targetIndex ) {
						return LayerObjects[yy,xx];
					}
					skillBlockCount ++;
				}
			}
		}
		
		return null;
	}

	/// <summary>
	/// Counts cells whose GetIsActiveTurn is true.
	/// </summary>
	public int GetActiveTurnEnemyCount() {
		int count = 0;
		for (int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++) {
			for (int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++) {
				if (LayerObjects [yy, xx].GetIsActiveTurn ()) {
					count ++;
				}
			}
		}
		return count;
	}

	/// <summary>
	/// Calls ResetTurnEnemy on living enemies only.
	/// </summary>
	public void ResetTurnEnemy() {
		for (int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++) {
			for (int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++) {
				if( LayerObjects[yy,xx].GetIsAliveEnemy() ) {
					LayerObjects [yy, xx].ResetTurnEnemy ();
				}
			}
		}
	}

	/// <summary>
	/// Passes iIsStepTurn through to each living enemy's NextTurnEnemy.
	/// </summary>
	public void NextTurnEnemy(bool iIsStepTurn) {
		for (int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++) {
			for (int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++) {
				if( LayerObjects[yy,xx].GetIsAliveEnemy() ) {
					LayerObjects [yy, xx].NextTurnEnemy (iIsStepTurn);
				}
			}
		}
	}

	/// <summary>
	/// Same as NextTurnEnemy, but for bomb cells.
	/// </summary>
	public void NextTurnBomb(bool iIsStepTurn) {
		for (int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++) {
			for (int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++) {
				if( LayerObjects[yy,xx].GetIsBomb() ) {
					LayerObjects [yy, xx].NextTurnBomb (iIsStepTurn);
				}
			}
		}
	}

	/// <summary>
	/// Starts enemies one at a time in row-major order; each finished turn starts the next. The
	/// delegate fires immediately if no enemy needs a turn.
	/// </summary>
	public void StartTurnEnemy(OnEndTurn iOnEndTurn) {
		OnEndTurnDelegate = iOnEndTurn;
		WaitEndTurnCounter = 0;
		StartNextTurnEnemy ();
	}

	/// <summary>
	/// Starts the first living enemy whose turn has not ended and returns. Nothing happens while
	/// the game is not running, including the completion call.
	/// </summary>
	private void StartNextTurnEnemy() {
		if( GameManager.Instance.IsGamming ) {
			for (int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++) {
				for (int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++) {
					if (LayerObjects [yy, xx].GetIsAliveEnemy () && !LayerObjects [yy, xx].GetIsEndMyTurnEnemy ()) {
						WaitEndTurnCounter++;
						LayerObjects [yy, xx].StartMyTurnEnemy (OnEndOneEnemyTurn);
						return;
					}
				}
			}

			if (WaitEndTurnCounter <= 0 && OnEndTurnDelegate != null) {
				OnEndTurnDelegate ();
			}
		}
	}

	/// <summary>
	/// Starts the next enemy before decrementing, so the counter stays above zero until the last
	/// one finishes. With two enemies: the start gives 1, the first end raises it to 2 and lowers
	/// it to 1, and the second end finds nothing new and lowers it to 0, which fires the delegate
	/// once.
	/// </summary>
	private void OnEndOneEnemyTurn() {
		StartNextTurnEnemy ();
		WaitEndTurnCounter--;
		if (WaitEndTurnCounter <= 0 && OnEndTurnDelegate != null) {
			OnEndTurnDelegate ();
		}
	}

	/// <summary>
	/// The bomb version of StartTurnEnemy. It runs without the game-running check and shares the
	/// same delegate and counter fields.
	/// </summary>
	public void StartTurnBomb(OnEndTurn iOnEndTurn) {
		OnEndTurnDelegate = iOnEndTurn;
		WaitEndTurnCounter = 0;
		StartNextTurnBomb ();
	}

	/// <summary>
	/// Starts the first bomb whose turn has not ended, in row-major order.
	/// </summary>
	private void StartNextTurnBomb() {
		for (int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++) {
			for (int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++) {
				if (LayerObjects [yy, xx].GetIsBomb () && !LayerObjects [yy, xx].GetIsEndMyTurnBomb ()) {
					WaitEndTurnCounter++;
					LayerObjects [yy, xx].StartMyTurnBomb (OnEndOneBombTurn);
					return;
				}
			}
		}
		
		if (WaitEndTurnCounter <= 0 && OnEndTurnDelegate != null) {
			OnEndTurnDelegate ();
		}
	}
	
	/// <summary>
	/// The same increment-then-decrement ordering as OnEndOneEnemyTurn, so the delegate fires once
	/// after the last bomb.
	/// </summary>
	private void OnEndOneBombTurn() {
		StartNextTurnBomb ();
		WaitEndTurnCounter--;
		if (WaitEndTurnCounter <= 0 && OnEndTurnDelegate != null) {
			OnEndTurnDelegate ();
		}
	}

	public List<LayerObject> GetAllBombs() {
		List<LayerObject> bombs = new List<LayerObject> ();
		for (int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++) {
			for (int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++) {
				if (LayerObjects [yy, xx].GetIsBomb ()) {
					bombs.Add (LayerObjects [yy, xx]);
				}
			}
		}
		return bombs;
	}

	/// <summary>
	/// Passes the flag to every cell, blank cells included.
	/// </summary>
	public void ChangeObjectAlpha(bool iIs0) {
		for (int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++) {
			for (int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++) {
				LayerObjects[yy, xx].ChangeObjectAlpha(iIs0);
			}
		}
	}

	/// <summary>
	/// Also driven by the blink cycle in UpdateGameManager every frame while blinking is on.
	/// </summary>
	public void ChangeObjectActive(bool iIsActive) {
		for (int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++) {
			for (int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++) {
				LayerObjects[yy, xx].ChangeObjectActive(iIsActive);
			}
		}
	}

	/// <summary>
	/// Resets every occupied cell to layer type -1 and skips null slots, so it can run on a partly
	/// built grid.
	/// </summary>
	public void FreeAllLayerObjects() {
		for (int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++) {
			for (int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++) {
				if (LayerObjects [yy, xx] != null) {
					if (!LayerObjects [yy, xx].GetIsBlank ()) {
						LayerObjects [yy, xx].ChangeLayerType (-1);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Toggles only this manager's own GameObject.
	/// </summary>
	public void ShowLayerObjects() {
		gameObject.SetActive (true);
	}

	public void HideLayerObjects() {
		gameObject.SetActive (false);
	}

	/// <summary>
	/// Selects the "small" or "idle" animation and applies it to every cell.
	/// </summary>
	public void ChangeObjectSmallAnimation(bool iIsSmall) {
		string anime;
		if (iIsSmall) {
			anime = "small";
		} else {
			anime = "idle";
		}
		for (int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++) {
			for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) {
				LayerObjects[yy,xx].ChangeAttachTargetAnimation(anime);
			}
		}
	}

	/// <summary>
	/// Rows with smaller y get larger orders, and x breaks ties. With BLOCKCOUNT_X 6 and
	/// BLOCKCOUNT_Y 8, cell (2, 0) gets 8*6+2 = 50 and cell (2, 7) gets 1*6+2 = 8.
	/// </summary>
	public int GetSortingOrder(int iIdX, int iIdY) {
		return (GameSettings.BLOCKCOUNT_Y - iIdY) * GameSettings.BLOCKCOUNT_X + iIdX;
	}

	public void ChangeAttachTargetAnimation(int iIdX, int iIdY, string iAnimationID) {
		LayerObjects [iIdY, iIdX].ChangeAttachTargetAnimation (iAnimationID);
	}

	/// <summary>
	/// Resolves through GetLayerObject and removes the found object by its own coordinates. The
	/// skill count is redrawn even when nothing was removed.
	/// </summary>
	public void BrokenSkill(int iIdX, int iIdY) {
		LayerObject lo = GetLayerObject (iIdX, iIdY);
		if( lo != null && lo.Type == LayerObject.TYPE_SKILL ) {
			Instance.RemoveLayerObject(lo.IdX, lo.IdY);
			ParticleManager.Instance.Play("BrokenSkill", lo.GetPos(), null, 0, string.Empty);
		}
		GameManager.Instance.RedrawSkillBlockCount ();
	}

	/// <summary>
	/// Heals each living enemy from GetAllEnemys by the same amount.
	/// </summary>
	public void HealAllEnemy(int iHealValue) {
		foreach (LayerObject lo in GetAllEnemys()) {
			lo.Heal(iHealValue, null);
		}
	}

	/// <summary>
	/// Reused result list; callers get the same instance each time, and the next call clears it.
	/// </summary>
	private List<AttackData.SKILL_DATA> SkillDatasForContinue;
	/// <summary>
	/// Collects data from cells matching type 0 and stamps each entry with its cell's index, which
	/// ChangeLayerObjectToSkillForContinue later turns back into coordinates.
	/// </summary>
	public List<AttackData.SKILL_DATA> GetSkillDatasForContinue() {
		SkillDatasForContinue.Clear ();
		for (int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++) {
			for (int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++) {
				if( !LayerObjects[yy, xx].GetIsBlank() &&
				   LayerObjects[yy,xx].GetIsMatchType(0) ) {
					AttackData.SKILL_DATA data = LayerObjects[yy, xx].GetSkillData();
					data.Index = LayerObjects[yy, xx].GetIndex();
					SkillDatasForContinue.Add(data);
				}
			}
		}

		return SkillDatasForContinue;
	}

	private List<Wave.WAVE_BOMB_DATA> BombDatasForContinue;
	/// <summary>
	/// Same as GetSkillDatasForContinue, but for cells matching type 5, which read bomb data.
	/// </summary>
	public List<Wave.WAVE_BOMB_DATA> GetBombDatasForContinue() {
		BombDatasForContinue.Clear ();
		for (int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++) {
			for (int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++) {
				if( !LayerObjects[yy, xx].GetIsBlank() &&
				   LayerObjects[yy,xx].GetIsMatchType(5) ) {
					Wave.WAVE_BOMB_DATA data = LayerObjects[yy, xx].GetBombData();
					data.Index = LayerObjects[yy, xx].GetIndex();
					BombDatasForContinue.Add(data);
				}
			}
		}
		
		return BombDatasForContinue;
	}

	/// <summary>
	/// Places each saved skill at the coordinates decoded from its Index; positions that are no
	/// longer blank are skipped by ChangeLayerObjectToSkill.
	/// </summary>
	public void ChangeLayerObjectToSkillForContinue() {
		for( int xx = 0; xx < DungeonPlayData.DungeonPlayDatas.SkillDatas.Count; xx++ ) {
			AttackData.SKILL_DATA skillData = DungeonPlayData.DungeonPlayDatas.SkillDatas[xx];
			ChangeLayerObjectToSkill( GameManager.Instance.GetIDXByIndex( skillData.Index ),
			                         GameManager.Instance.GetIDYByIndex( skillData.Index ),
			                         skillData, false );
		}
	}

	/// <summary>
	/// Restores saved bombs the same way; occupied positions are skipped.
	/// </summary>
	public void ChangeLayerObjectToBombForContinue() {
		for( int xx = 0; xx < DungeonPlayData.DungeonPlayDatas.BombDatas.Count; xx++ ) {
			Wave.WAVE_BOMB_DATA bombData = DungeonPlayData.DungeonPlayDatas.BombDatas[xx];
			ChangeLayerObjectToBomb( GameManager.Instance.GetIDXByIndex( bombData.Index ),
			                        GameManager.Instance.GetIDYByIndex( bombData.Index ),
			                        bombData );
		}
	}

	/// <summary>
	/// True on the first non-blank cell that reports a barrier.
	/// </summary>
	public bool GetIsExistBarriers() {
		for (int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++) {
			for (int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++) {
				if( !LayerObjects[yy, xx].GetIsBlank() &&
				   LayerObjects[yy, xx].GetIsExistBarrier() ) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// True on the first non-blank cell that reports an invalid sick shield.
	/// </summary>
	public bool GetIsExistInvalidSickShields() {
		for (int yy = 0; yy < GameSettings.BLOCKCOUNT_Y; yy++) {
			for( int xx = 0; xx < GameSettings.BLOCKCOUNT_X; xx++ ) {
				if( !LayerObjects[yy, xx].GetIsBlank() &&
				   LayerObjects[yy, xx].GetIsExistInvalidSickShields() ) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Skips the boss balloons only while real-attack playback is still pending.
	/// </summary>
	public void SkillAllBossBalloon() {
		if( WaitFinishAttackedRealCount > 0 ) {
			BossBalloonManager.Instance.SkipAll();
		}
	}
}
