/*
 * Runs one dungeon battle in the game scene, from start to exit. It sets up the helper managers,
 * starts a new run or restores a saved one, reads input and ticks the managers each frame, and
 * controls pause and speed. It also handles clear, game over and retries, and the exit sequence
 * that saves user data and switches to another mode. Setup is callback-driven:
 * InitializeGameManager walks DoNextInitializeStep, then StartGameManager runs coroutines whose
 * sprite, map and BGM loads chain into DoNextInitializeGameStep, StartGamePre and StartGame.
 * WaitFreeCount counts pending blocking work and board input is taken only while it is zero. Exit
 * goes through ExitGame, an API chain in APIEventHandler and NextExitGameCallAPI, and finally
 * IsExitGameFlag, which Update turns into DoExitGame once play has stopped; GOT_DATA holds the
 * run's collected rewards and sums them for payout.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Attached to the scene root: the FindChild lookups below expect children such as
/// GameScreen/BGandWall and GameScreen/GameUI/Header under this object. Implements the API callback
/// interface, so APIPing, APIUserSave and the event APIs started here all report back to
/// APIEventHandler.
/// </summary>
public class GameManager : MonoBehaviour, APIBase.IAPIBaseEventHandler {

	/// <summary>
	/// Assigned in Awake, so the most recently awakened GameManager wins; GetAllGoldAndGemAndItems
	/// and GOT_DATA also reach state through it.
	/// </summary>
	public static GameManager Instance { get; private set; }
	/// <summary>
	/// Time.deltaTime times GameSpeed, handed to every manager in Update. It is written only on
	/// playing, unpaused frames, so while paused or stopped it keeps its last value;
	/// StartGameManagerCo resets it to 0.
	/// </summary>
	public static float UpdateDeltaTime { get; private set; }

	/// <summary>
	/// Latched by OnKilledAllEnemy so its fever stop and voice run once per wave; StartNewWave and
	/// StartGame clear it.
	/// </summary>
	public bool IsKelledEnemyAll { get; private set; }

	/// <summary>
	/// Sorting layer names; LAYER_OVERLAYUI is also the child name that StartGameManagerCo
	/// reactivates under GameScreen.
	/// </summary>
	public const string LAYER_BLOCKS = "Blocks";
	public const string LAYER_LAYEROBJECTS = "LayerObjects";
	public const string LAYER_EFFECT = "Effect";
	public const string LAYER_EFFECT2 = "Effect2";
	public const string LAYER_GAMEUI = "GameUI";
	public const string LAYER_OVERLAYUI = "GameOverlayUI";
	public const int INITIALIZE_COUNT = 15;

	private bool IsInitializedGameManager = false;
	/// <summary>
	/// Set from the return of ColorBlockManager.OnTapDownBlock on mouse down; while true,
	/// UpdateInput forwards the pointer to OnDragBlock every frame. ResetDownInfo, ShowPauseDialog
	/// and both initializers clear it.
	/// </summary>
	private bool IsDragBlock;
	private bool IsInitialized = false;
	private bool IsPlaying = false;
	private bool IsPause = false;
	/// <summary>
	/// Request to run DoExitGame. Update checks it only while IsPlaying is false, and
	/// FinalizeGameManager, called from DoExitGame, clears it again, so the exit runs once.
	/// </summary>
	private bool IsExitGameFlag = false;

	// 宝箱の数
	private NumberSprite[] NumberSpriteChests;

	/// <summary>
	/// Product of GameSpeedForFever and GameSpeedForCombo, kept in step by SetGameSpeed; 0 while
	/// paused.
	/// </summary>
	private float GameSpeed = 1.0f;

	private float GameSpeedForFever;
	private float GameSpeedForCombo;
	/// <summary>
	/// Copies of the two factors taken by Pause and restored by Resume.
	/// </summary>
	private float GameSpeedForFeverAtPause;
	private float GameSpeedForComboAtPause;

	/// <summary>
	/// Extra per-frame callbacks ticked at the end of Update. The list is created in
	/// StartGameManagerCo, so AddUpdater and RemoveApdater need that coroutine to have run first.
	/// </summary>
	List<Updater> Updaters = null;

	/// <summary>
	/// World position of GameStage/BlockPos, captured once per StartGameManagerCo; drag points are
	/// converted into BLOCL_POS_TRANSFORM's local space.
	/// </summary>
	public static Vector2 BLOCK_POS { get; private set; }
	public static Transform BLOCL_POS_TRANSFORM { get; private set; }

	private GameObject HeaderGo;
	private GameObject FooterGo;
	
	/// <summary>
	/// Object under the pointer at the last board mouse down; an icon or fever tap counts only if
	/// mouse up hits this same object.
	/// </summary>
	private GameObject LastDownObject;
	/// <summary>
	/// Down target for the button half of UpdateInput, which runs even while WaitFreeCount is
	/// non-zero, so button taps are matched apart from board taps.
	/// </summary>
	private GameObject LastDownObjectW;

	private GameObject SpawnSkillBlock;
	private GameObject SpawnSkillBlockImage;
	private GameObject SpawnSkillBlockImageLight;

	private GameObject ScreamButton;
	
	private NumberSprite SpawnSkillBlockLevelNumberSprite;
	public 
	NumberSprite NumberSpriteMaxSkillBlock;
	public 
	NumberSprite NumberSpriteSkillBlock;
	public 
	SpriteRenderer NumberSpriteSkillBlockSlash;

	private NormalAnimation YouLoseAnimation;
	private NormalAnimation YouWinAnimation;
	
	private const string EFFECTCONTROLLER_GAMESTART_WAITWAVE = "effectcontroller_gamestartwaitwave";

	public const float SLOWMOTION_SPEED = 0.01f;
	public const float SLOWMOTION_TIME = 0.5f;
	public const float NORMAL_SPEED = 1.0f;

	public const float TIMEBYFLAME = 0.016666668f;

	/// <summary>
	/// Count of pending blocking actions: start animation, clear or over, retry, ad playback, exit
	/// transition. Board taps, the pause dialog and the scream prompt are accepted only at 0, so
	/// every IncWaitFreeCount needs a matching DecWaitFreeCount.
	/// </summary>
	private int WaitFreeCount;

	public GOT_DATA GotData { get; private set; }

	private bool IsGameClear;
	private bool IsGameOver;
	public bool IsGamming { get; private set; }

	/// <summary>
	/// Created in StartGameManagerCo and seeded from saved data on restore; its total score is the
	/// value sent for damage-ranking events.
	/// </summary>
	public WaveDamageData MyWaveDamageData { get; private set; }

	/// <summary>
	/// True when StartGameManagerCo found saved play data. It switches random seeding, where
	/// GotData comes from, whether the ping and save precede StartGame, and the replay of a saved
	/// clear or game over.
	/// </summary>
	private bool IsContinue;
	public bool IsContinueAndFirstWave { get; set; }

	/// <summary>
	/// Stored by InitializeGameManager and invoked at the final step of DoNextInitializeStep.
	/// </summary>
	private OnInitializedGameManager OnInitializedGameManagerDelegate = null;
	public OnInitializedOneGameManager OnInitializedOneGameManagerDelegate { get; set; }
	/// <summary>
	/// Stored by the simulate methods; called at once when no API is needed, or when APIEventReward
	/// completes.
	/// </summary>
	private OnSimulatedEventResult OnSimulatedEventResultDelegate = null;

	/// <summary>
	/// Current index for both step machines, DoNextInitializeStep and DoNextInitializeGameStep;
	/// each is reset to 0 before its chain starts, so the two chains must not run at the same time.
	/// </summary>
	private int InitializeStep = 0;
	/// <summary>
	/// Set by the Rsv methods to ask for the next step right after the current step's increment.
	/// </summary>
	private bool IsRsvDoNextInitializeStep = false;

	/// <summary>
	/// Computed in the last step of DoNextInitializeGameStep; the ratios below are set in its step
	/// 1.
	/// </summary>
	public int FeverTime { get; private set; }
	public float FeverRatio { get; private set; }
	public float HealRatio { get; private set; }
	public float CollectFeverRatio { get; private set; }

	/// <summary>
	/// Tells APIEventHandler what a finished APIUserSave means: continue the exit chain, finish a
	/// retry, or start the game.
	/// </summary>
	private int UserSaveType = USERSAVETYPE_EXIT;
	
	private GameObject BGandWallNormal;
	private GameObject BGandWallFever;

	/// <summary>
	/// Position in the exit API chain; APIEventHandler sets it to -1 and NextExitGameCallAPI
	/// pre-increments, so the first step handled is case 0.
	/// </summary>
	private int ExitGameCallAPIIndex;
	private int GotClearPoint;
	private int GotEventPoint;
	private long GotDamagePoint;

	/// <summary>
	/// Gates the tap logging in UpdateInput.
	/// </summary>
	private bool IS_SHOW_TAPLOG = true;
	
	/// <summary>
	/// Boost items chosen for the run; replaced whole by SetSelectedBoostItemIds and searched by
	/// item category, first match winning.
	/// </summary>
	public List<int> SelectedBoostItemIds { get; private set; }
	public float AttackBoostValue { get; private set; }

	public Scenario.TUTORIAL_DUNGEON_DATA TutorialDungeonData { get; private set; }
	
	public bool IsRescuing { get; private set; }

	public float LastDungeonMapScrollY { get; set; }
	public float LastDungeonMapSelectorScrollY { get; set; }

	public int KilledHermitCount { get; private set; }

	/// <summary>
	/// Runs cleared since InitializeGameManager or ResetGameClearCount; ExitGame adds one per clear
	/// and GetUrgencyClearCountRatio uses it as an index.
	/// </summary>
	public int GameClearCount { get; set; }
	
	public int ContinueCount { get; set; }

	public int MovieCountForContinue { get; set; }
	public int MovieCountForScream { get; set; }
	public int SupporterUsedSpCount { get; set; }
	public int UseSpCount { get; set; }
	public int HealCount { get; set; }

	public string ChallengeDungeonWeekIndex { get; set; }

	void Awake() {
		// Registers the singleton and marks that InitializeGameManager still has to run.
		NetLog.Log.d("GameManager.Awake");
		Instance = this;
		IsInitializedGameManager = false;
	}

	public bool GetIsInitializedGameManager() {
		return IsInitializedGameManager;
	}

	// ロード画面を出して遷移
	public void InitializeGameManager(OnInitializedGameManager iOnInitializedGameManager) {
		// On the first call, stores the callback, finds the normal and fever backgrounds, resets
		// per-session counters and starts the DoNextInitializeStep chain, which calls the callback
		// at its last step. A later call while already initialized runs FinalizeGameManager and
		// calls the callback at once without rerunning the steps.
		NetLog.Log.d("GameManager.InitializeGameManager");
		if (IsInitializedGameManager == true) {
			// シーンが未開放の状態で、再度InitializeCallが呼ばれた場合はFinalizeして初期化する
			FinalizeGameManager();

			if (iOnInitializedGameManager != null) {
				iOnInitializedGameManager();
			}
			return;
		}
		
		IsInitializedGameManager = true;
		
		// Baseline for ShowDebugTime, which logs the time since the previous step.
		debugLastTime = Time.realtimeSinceStartup;
		
		this.OnInitializedGameManagerDelegate = iOnInitializedGameManager;
		
		InitializeStep = 0;
		IsRsvDoNextInitializeStep = false;
		
		BGandWallNormal = transform.FindChild ("GameScreen/BGandWall").gameObject;
		BGandWallFever = transform.FindChild ("GameScreen/BGandWallFever").gameObject;
		// SetBGMode dereferences both background objects, so it must come after the two lookups
		// above.
		SetBGMode (false);
		LastDungeonMapScrollY = 1.0f;
		LastDungeonMapSelectorScrollY = 0.0f;

		SelectedBoostItemIds = new List<int> ();

		GameClearCount = 0;
		
		ContinueCount = 0;
		
		MovieCountForContinue = 0;
		MovieCountForScream = 0;
		SupporterUsedSpCount = 0;
		UseSpCount = 0;
		HealCount = 0;
		
		IsForceReturnToTitle = false;

		IsGotAccessory = false;
		// Starts the chain at step 0; later steps come from the managers' callbacks or from the
		// Rsv flag.
		DoNextInitializeStep();
	}

	/// <summary>
	/// Base cap from GameSettings plus the summed skillblockplus effects, truncated by the int
	/// cast: a base of 5 with an effect sum of 2.6 gives 7. Without a ShimobeManager the base alone
	/// is used.
	/// </summary>
	private int GetMaxSkillBlockCount() {
		if(ShimobeManager.Instance != null) {
			return GameSettings.MAX_SKILLBLOCK_COUNT + (int)ShimobeManager.Instance.GetEffectedValuesByFeatureEffectType (-1,"skillblockplus","").SumValue;
		} else {
			return GameSettings.MAX_SKILLBLOCK_COUNT;
		}

	}

	/// <summary>
	/// Shows the current skill block count from LayerObjectManager, white while another skill block
	/// may spawn and red at the cap, and returns the count. If any of the three display widgets is
	/// unassigned, only the count is returned.
	/// </summary>
	public int RedrawSkillBlockCount() {
		int val = LayerObjectManager.Instance.GetSkillBlockCount ();
		if (NumberSpriteSkillBlock != null && NumberSpriteMaxSkillBlock != null && NumberSpriteSkillBlockSlash != null) {
			NumberSpriteSkillBlock.SetNumber (val);
			if(GetIsEnableSpawnNewSkillBlock()) {
				NumberSpriteSkillBlock.SetColor(Color.white);
				NumberSpriteMaxSkillBlock.SetColor(Color.white);
				NumberSpriteSkillBlockSlash.color = Color.white;
			} else {
				NumberSpriteSkillBlock.SetColor(Color.red);
				NumberSpriteMaxSkillBlock.SetColor(Color.red);
				NumberSpriteSkillBlockSlash.color = Color.red;
			}
		}
		return val;
	}

	public void ResetGameClearCount() {
		GameClearCount = 0;
	}

	/// <summary>
	/// This and GetIsEnableSpawnNewSkillBlock compare the cap with the number shown on
	/// NumberSpriteSkillBlock, not with a fresh count, so both reflect the last
	/// RedrawSkillBlockCount. Example: cap 7 and 5 shown give 2 and true.
	/// </summary>
	public int GetEnableSpawnNewSkillBlockCount() {
		return (GetMaxSkillBlockCount () - NumberSpriteSkillBlock.GetNumber ());
	}

	public bool GetIsEnableSpawnNewSkillBlock() {
		return (GetMaxSkillBlockCount () > NumberSpriteSkillBlock.GetNumber ());
	}

	public void SetIsRescuing(bool iValue){
		IsRescuing = iValue;
	}

	/// <summary>
	/// Each call handles the current InitializeStep, then increments it. Steps 1 to 13 each
	/// initialize one manager and wait for the next call. Step 14 and above switch the camera and
	/// canvas off and report completion through the stored delegate. Title.Instance.AddStep runs on
	/// every call, including the inner call made by step 0.
	/// </summary>
	public void DoNextInitializeStep() {
		NetLog.Log.d("GameManager.DoNextInitializeStep [", InitializeStep, "]");

		Title.Instance.AddStep ();

		switch(InitializeStep) {
			// Step 0 only advances and recurses, so the first call also performs step 1; after the
			// outer return InitializeStep is 2, because this case returns before the shared
			// increment.
			case 0  :
				InitializeStep++;
				DoNextInitializeStep();
				return;
			
			case 1  :
				ShowDebugTime("SpriteResourceManager.Initialized");
				// Camera and UI canvas stay active while the managers set up and are switched off
				// again at the final step.
				Loader.Instance.GameCamera.SetActive(true);
				Loader.Instance.GameUICanvas.SetActive(true);
				AttackData.InitializeSkillData();
				break;
			
			case 2  :
				ShowDebugTime("Skill.Initialized");
				ParticleManager.Instance.InitializeParticles();
				break;

			case 3  :
				ShowDebugTime("Particle.Initialized");
				SoundManager.Instance.Initialize();
				break;

			case 4  :
				ShowDebugTime("SoundManager.Initialized");
				ColorBlockManager.Instance.Initialize();
				break;
				
			case 5  :
				ShowDebugTime("ColorBlockManager.Initialized");
				LayerObjectManager.Instance.Initialize();
				break;

			case 6  :
				ShowDebugTime("LayerObjectManager.Initialized");
				SubLayerObjectManager.Instance.Initialize();
				break;

			case 7  :
				ShowDebugTime("SubLayerObjectManager.Initialized");
				NumberSpriteDamageAndHealManager.Instance.Initialize();
				break;

			case 8  :
				ShowDebugTime("NumberSpriteDamageManager.Initialized");
				NumberSpriteComboManager.Instance.Initialize();
				break;
				
			case 9  :
				ShowDebugTime("NumberSpriteComboManager.Initialized");
				GotChestManager.Instance.Initialize();
				break;

			case 10  :
				ShowDebugTime("GotChestManager.Initialized");
				LaserManager.Instance.Initialize();
				break;
				
			case 11  :
				ShowDebugTime("LaserManager.Initialized");
				MagicManager.Instance.Initialize();
				break;

			case 12  :
				ShowDebugTime("MagicManager.Initialized");
				GotFeverManager.Instance.Initialize();
				break;

			case 13  :
				ShowDebugTime("GotFeverManager.Initialized");
				GotHealManager.Instance.Initialize();
				break;
				
			default :
				ShowDebugTime("GotHealManager.Initialized");
				Loader.Instance.GameCamera.SetActive(false);
				Loader.Instance.GameUICanvas.SetActive(false);
				if (OnInitializedGameManagerDelegate != null) {
					OnInitializedGameManagerDelegate();
				}
				break;
		}

		// A manager that finishes synchronously must ask for the next step with
		// DoNextInitializeStepRsv. Calling DoNextInitializeStep inside its Initialize would run
		// before this increment and repeat the same step. The flag is consumed only after the
		// increment.
		InitializeStep++;
		if(IsRsvDoNextInitializeStep == true) {
			IsRsvDoNextInitializeStep = false;
			DoNextInitializeStep();
		}
	}

	public void DoNextInitializeStepRsv() {
		IsRsvDoNextInitializeStep = true;
	}

	// ロード画面下でのユニティリソース類のインスタンス化・オブジェクト設定
	public void StartGameManager() {
		// Runs setup as a coroutine so the work is spread over frames by its yield statements.
		StartCoroutine(StartGameManagerCo());
	}

	/// <summary>
	/// Finds the battle UI objects, prepares the chest counters and the skill block spawn marker,
	/// and resets run state. It then restores a saved play or seeds a fresh one, and finally starts
	/// the Initialize coroutine. Each yield return 0 waits one frame.
	/// </summary>
	public IEnumerator StartGameManagerCo() {
		NetLog.Log.d("GameManager.StartGamemanagerCo");

		GameObject gameScreen = SGUtils.FindChild (gameObject, "GameScreen");
		
		HeaderGo = SGUtils.FindChild (gameScreen, "GameUI/Header");
		FooterGo = SGUtils.FindChild (gameScreen, "GameUI/Footer");
		
		YouWinAnimation = SGUtils.FindChild (gameScreen, "UFOAndIxsavel/UFOAndIxsavelAnimation/YouWin").GetComponent<NormalAnimation> ();
		// The two result animations call back here when they stop: a win leads toward the result
		// screen, a loss to the retry dialog.
		YouWinAnimation.OnStop = OnStopYouWinAnimation;
		YouWinAnimation.gameObject.SetActive (false);
		
		YouLoseAnimation = SGUtils.FindChild (gameScreen, "UFOAndIxsavel/UFOAndIxsavelAnimation/YouLose").GetComponent<NormalAnimation> ();
		YouLoseAnimation.OnStop = OnStopYouLoseAnimation;
		YouLoseAnimation.gameObject.SetActive (false);

		ScreamButton = HeaderGo.transform.FindChild("btn_movie").gameObject;
		
		bool isClearedFirstTutorial = Scenario.Instance.GetIsClearedFirstTutorial();
		
		GameObject PauseButton = SGUtils.FindChild(gameScreen, "GameUI/Header/btn_pause");
		GameObject PauseButtonDisable = SGUtils.FindChild(gameScreen, "GameUI/Header/btn_pause_disable");
		// The pause button works only after the first tutorial is cleared; until then its disabled
		// twin is shown instead.
		PauseButton.SetActive(isClearedFirstTutorial);
		PauseButtonDisable.SetActive(!isClearedFirstTutorial);
		
		yield return 0;
		int dungeonId = MyStatus.status.DungeonManager.GetSelectedDungeonData().dungeonId;
		TutorialDungeonData = Scenario.Instance.GetTutorialDungeonDataByDungeonId(dungeonId);
		// 無償ガチャチュートリでの強制編成
		if (dungeonId >= 101 && dungeonId <= 104) {
			// Fills deck slot i with the unit for coloIDs[i], in slot order.
			int[] coloIDs = new int[] {101001,101002,101003,101004};
			MyStatus.DeckData deckData = MyStatus.status.GetDeck(-1);
			for(int i = 0; i < deckData.shimobeList.Count; i++) {
				deckData.shimobeList[i] = MyStatus.status.GetUserShimobeData(coloIDs[i]);
			}
		}

		// 宝箱の画像をインスタンス化・設定
		NumberSpriteChests = new NumberSprite[GameSettings.GOTCHEST_TARGETPOS.Length];
		
		// One counter per chest target position; child names are built from the index, e.g.
		// IconChest0/NumberSpriteChest0, so the footer needs a matching child for every entry.
		for (int i = 0; i < GameSettings.GOTCHEST_TARGETPOS.Length; i++) {
			NumberSpriteChests[i] = FooterGo.transform.FindChild ("IconChest" + i + "/NumberSpriteChest" + i).GetComponent<NumberSprite> ();
			NumberSpriteChests[i].Initialize (SpriteResourceManager.Instance.NumbersSpriteGP3UI,false,NumberSprite.ADJUST_RIGHT);
		}
		
		yield return 0;

		// ブロックの位置名を元にブロック位置を特定する
		GameObject blockPos = gameScreen.transform.FindChild ("GameStage/BlockPos").gameObject;
		BLOCL_POS_TRANSFORM = blockPos.transform;
		BLOCK_POS = BLOCL_POS_TRANSFORM.position;

		yield return 0;
		
		SpawnSkillBlock = blockPos.transform.FindChild("SpawnSkillBlock").gameObject;
		SpawnSkillBlockImage = SpawnSkillBlock.transform.FindChild("SkillImage").gameObject;
		SpawnSkillBlockImageLight = (SpawnSkillBlock.transform.FindChild("SkillImageLight").gameObject);
		SpawnSkillBlockLevelNumberSprite = SpawnSkillBlock.transform.FindChild("NumberSprite").GetComponent<NumberSprite>();
		SpawnSkillBlockLevelNumberSprite.Initialize(SpriteResourceManager.Instance.NumbersSpriteGP0BWMini, false, NumberSprite.ADJUST_RIGHT);
		
		yield return 0;

		// Reset on every StartGameManager call; IsInitialized false lets the Initialize coroutine
		// started below do its work.
		IsInitialized = false;
		IsPlaying = false;
		IsGamming = false;
		IsExitGameFlag = false;

		UpdateDeltaTime = 0.0f;
		Updaters = new List<Updater>();
		
		GameSpeed = 1.0f;
		
		WaitFreeCount = 0;
		
		IsContinue = false;
		IsContinueAndFirstWave = false;

		GameSpeedForFever = 1.0f;
		GameSpeedForCombo = 1.0f;
		
		IsForceReturnToTitle = false;
		
		// Lets OnStopYouWinAnimation act once in this run.
		IsStopedYouWinAnimation = false;
		
		ContinueCount = 0;
		
		MovieCountForContinue = 0;
		MovieCountForScream = 0;
		SupporterUsedSpCount = 0;
		UseSpCount = 0;
		HealCount = 0;

		GameObject gameOverlayUI = gameScreen.transform.FindChild (LAYER_OVERLAYUI).gameObject;
		gameOverlayUI.SetActive (true);
		// Every direct child of the overlay layer is reactivated, undoing anything a previous run
		// hid.
		for (int i = 0; i < gameOverlayUI.transform.childCount; i++) {
			gameOverlayUI.transform.GetChild (i).gameObject.SetActive (true);
		}

		yield return 0;
		
		SetBGMode (false);

		// True when saved play data exists; the run then resumes with its stored random state,
		// boosts, area and challenge week instead of a new seed.
		if (DungeonPlayDataManager.Initialize()) {
			NetLog.Log.i("GameManager.StartGameManagerCo 復元データあり");
			IsContinue = true;
			IsContinueAndFirstWave = true;
			DungeonPlayDataManager.LoadDungeonPlayData();
			DungeonPlayDataManager.InitializeRandomManager(false);
			SetSelectedBoostItemIds(DungeonPlayData.DungeonPlayDatas.SelectedBoostItemIds);

			// *** 復元する場合は、選択エリアを設定しなおす
			int areaId = MyStatus.status.DungeonManager.GetSelectedDungeonData().areaId;
			// The saved dungeon's area is looked up again and selected only if it resolves.
			DungeonData.AREA_DATA areaData = DungeonData.GetAreaDataByAreaId(areaId);
			
			if(areaData != null) {
				MyStatus.status.DungeonManager.SetSelectedAreaData(areaData);
			}
			
			ChallengeDungeonWeekIndex = DungeonPlayData.DungeonPlayDatas.ChallengeDungeonWeekIndex;
		} else {
			// Fresh runs seed with a value from 0 to 9,999,999, since the int upper bound of Range
			// is exclusive, and start the counter at 0.
			int seed = UnityEngine.Random.Range(0, 10000000);
			RandomManager.InitializeSeedAndCounter(seed, 0);

			ChallengeDungeonWeekIndex = SGUtils.GetFirst2WeekYearAndMonthAndDayStrByMilliSeconds(APIBase.GetEpochMills());
		}

		MyWaveDamageData = new WaveDamageData();
		// 初期化
		if(IsContinue == false) {
			// New runs start with empty reward totals; restored runs take the saved GotData and
			// redraw the chest counters from its chest list.
			GotData = new GOT_DATA ();
			GotData.Initialize ();
			MyWaveDamageData.InitializeGame(null);
		} else {
			GotData = DungeonPlayData.DungeonPlayDatas.gotData;
			MyWaveDamageData.InitializeGame(DungeonPlayData.DungeonPlayDatas.waveDamageData);
			RedrawChestCounts();
			MyStatus.status.DungeonManager.SetSelectedDifficulty(DungeonPlayData.DungeonPlayDatas.Difficulty);
			MyStatus.status.DungeonManager.SetRPBoost(DungeonPlayData.DungeonPlayDatas.RPBoost);
		}
		// Initialize runs as its own coroutine and goes on after this one ends; Pauser is resumed
		// straight away.
		StartCoroutine (Initialize (dungeonId));

		Pauser.Resume();
	}

	/// <summary>
	/// Stops tweens, clears play flags and calls FinalizeManager on each helper, skipping any
	/// singleton that is null. The second LeanTween.cancelAll also drops tweens started during
	/// those calls. Saved play data is deleted unless ForceReturnToTitle set IsForceReturnToTitle,
	/// which keeps it for the next StartGameManagerCo to restore.
	/// </summary>
	public void FinalizeGameManager() {
		NetLog.Log.d ("GameManager.FinalizeGameManager");
		LeanTween.cancelAll();
		IsPlaying = false;
		IsPause = false;
		IsPause = false;
		IsGamming = false;
		IsExitGameFlag = false;
		if (YouLoseAnimation != null) {
			YouLoseAnimation.FinalizeManager ();
		}
		if (YouWinAnimation != null) {
			YouWinAnimation.FinalizeManager ();
		}
		if (GameClearAnimation.Instance != null) {
			GameClearAnimation.Instance.FinalizeManager();
		}
		if (NumberSpriteComboManager.Instance != null) {
			NumberSpriteComboManager.Instance.FinalizeManager ();
		}
		if (NumberSpriteDamageAndHealManager.Instance != null) {
			NumberSpriteDamageAndHealManager.Instance.FinalizeManager ();
		}
		if (SubLayerObjectManager.Instance != null) {
			SubLayerObjectManager.Instance.FinalizeManager ();
		}
		if (ColorBlockManager.Instance != null) {
			ColorBlockManager.Instance.FinalizeManager ();
		}
		SplineStream.FinalizeManager ();
		SpriteResourceManager.FinalizeManager ();
		if (WaveManager.Instance != null) {
			WaveManager.Instance.FinalizeManager ();
		}
		if (ParticleManager.Instance != null) {
			ParticleManager.Instance.FinalizeManager ();
		}
		AttackData.FinalizeManager ();
		if (LayerObjectManager.Instance != null) {
			LayerObjectManager.Instance.FinalizeManager ();
		}
		if (ShimobeManager.Instance != null) {
			ShimobeManager.Instance.FinalizeManager ();
		}
		if (MyHP.Instance != null) {
			MyHP.Instance.FinalizeManager ();
		}
		if (GotChestManager.Instance != null) {
			GotChestManager.Instance.FinalizeManager ();
		}
		if (LaserManager.Instance != null) {
			LaserManager.Instance.FinalizeManager ();
		}
		if (ResultScreen.Instance != null) {
			ResultScreen.Instance.FinalizeManager();
		}
		if (MagicManager.Instance != null) {
			MagicManager.Instance.FinalizeManager();
		}
		if (ArrowManager.Instance != null) {
			ArrowManager.Instance.FinalizeManager();
		}
		if (MyTurnController.Instance != null) {
			MyTurnController.Instance.FinalizeManager();
		}
		if (EnemyTurnController.Instance != null) {
			EnemyTurnController.Instance.FinalizeManager();
		}
		if (TimerController.Instance != null) {
			TimerController.Instance.FinalizeManager();
		}
		if (UFOAndIxsavel.Instance != null) {
			UFOAndIxsavel.Instance.FinalizeManager();
		}

		LeanTween.cancelAll();

		if (EnemyInfoBalloon.Instance != null) {
			EnemyInfoBalloon.Instance.HideBalloon();
		}
		if (ShimobeBalloon.Instance != null) {
			ShimobeBalloon.Instance.HideBalloon();
		}
		if (BuffIcons.Instance != null) {
			BuffIcons.Instance.FinalizeAllBuffs();
		}

		if(IsForceReturnToTitle == false) {
			DungeonPlayDataManager.ClearDungeonPlayData();
		}
	}

	/// <summary>
	/// Only for restored runs: if the restored HP leaves the player dead, the run goes straight to
	/// GameOver.
	/// </summary>
	public void CheckGameOverForContinue() {
		if(IsContinue == true) {
			if(MyHP.Instance.IsAlive() == false) {
				GameOver();
			}
		}
	}

	/// <summary>
	/// Returns the resource name of the stage or boss track. A dungeon value of 0 falls back by
	/// area type: normal 1, event 2, special and challenge 3, so bgm 0 in an event area gives
	/// BGM-BATTLE-2. Any other area type keeps 0. OnInitializedMap preloads both names and FEVER
	/// with this.
	/// </summary>
	public string GetBattleBGM(bool iIsBoss) {
		if(iIsBoss == false) {
			int BGM = MyStatus.status.DungeonManager.GetSelectedDungeonData().bgm;
			if(BGM == 0) {
				switch(MyStatus.status.DungeonManager.GetSelectedDungeonData().GetAreaType()) {
				case "normal":
					BGM = 1;
					break;
				case "event":
					BGM = 2;
					break;
				case "special":
					BGM = 3;
					break;
				case "challenge":
					BGM = 3;
					break;
				}
			}
			return "BGM-BATTLE-" + BGM;
		} else {
			int BOSSBGM = MyStatus.status.DungeonManager.GetSelectedDungeonData().bossbgm;
			if(BOSSBGM == 0) {
				switch(MyStatus.status.DungeonManager.GetSelectedDungeonData().GetAreaType()) {
				case "normal":
					BOSSBGM = 1;
					break;
				case "event":
					BOSSBGM = 2;
					break;
				case "special":
					BOSSBGM = 3;
					break;
				case "challenge":
					BOSSBGM = 3;
					break;
				}
			}
			return "BGM-BOSS-" + BOSSBGM;		
		}

	}


	/// <summary>
	/// During fever the battle track stops and FEVER starts on a 1 second timer; TimerController
	/// advances with UpdateDeltaTime, so a pause delays it.
	/// </summary>
	public void PlayBattleBGM() {
		if(FeverManager.Instance.IsFeverTime == false) {
			BGMManager.Instance.Play(GetBattleBGM(WaveManager.Instance.GetIsBoss()));
		} else {
			// 恐怖空港演出 
			SoundManager.Instance.StopBgm();
			TimerController.Instance.AddTimer(1.0f, OnWaitFeverBGM);
		}
	}

	private void OnWaitFeverBGM(TimerController.TIMER iTimer) {
		BGMManager.Instance.Play("FEVER");
	}

	public void AddKilledHermitCount(){
		KilledHermitCount++;
	}

	public void DeleteKilledHermitCount(){
		KilledHermitCount--;
	}

	/// <summary>
	/// Second setup stage, guarded by IsInitialized so it runs once per StartGameManagerCo. It
	/// hands the restored or default wave state to WaveManager, then starts sprite loading. The
	/// loading callback begins the OnInitializedSpriteResources, OnInitializedMap, OnLoadedBGM,
	/// InitializeGame chain.
	/// </summary>
	private IEnumerator Initialize(int iDungeonID) {
		if(IsInitialized == false) {
			NetLog.Log.d ("GameManager.Initialize", iDungeonID);
			// Reset, then set to 1 so board input waits until OnShownStartUFOAndIxsavelAnimation
			// releases it.
			WaitFreeCount = 0;
			IncWaitFreeCount();
			yield return 0;

			IsInitialized = true;

			IsDragBlock = false;

			List<Wave.WaveData> WaveDataList = null;
			int CurrentWaveIndex = 0;
			int Turn = 0;
			int TurnCount = 0;
			int WaveTurnCount = 0;
			int FeverPoint = 0;
			int Day = EventStatusData.GetCurrentDay();

			// Restored runs take wave position, turn counters, fever points and per-run counters
			// from the saved data; new runs use zeros and the current event day.
			if(IsContinue == true) {
				WaveDataList = DungeonPlayData.DungeonPlayDatas.WaveDataList;
				CurrentWaveIndex = DungeonPlayData.DungeonPlayDatas.waveDatas.currentWaveIndex;
				Turn = DungeonPlayData.DungeonPlayDatas.waveDatas.Turn;
				TurnCount = DungeonPlayData.DungeonPlayDatas.waveDatas.TurnCount;
				WaveTurnCount = DungeonPlayData.DungeonPlayDatas.waveDatas.WaveTurnCount;
				FeverPoint = DungeonPlayData.DungeonPlayDatas.FeverPoint;
				ContinueCount = DungeonPlayData.DungeonPlayDatas.ContinueCount;
				
				MovieCountForContinue = DungeonPlayData.DungeonPlayDatas.MovieCountForContinue;
				MovieCountForScream = DungeonPlayData.DungeonPlayDatas.MovieCountForScream;
				Day = DungeonPlayData.DungeonPlayDatas.day;
				SupporterUsedSpCount = DungeonPlayData.DungeonPlayDatas.SupporterUsedSpCount;
				UseSpCount = DungeonPlayData.DungeonPlayDatas.UseSpCount;
				HealCount = DungeonPlayData.DungeonPlayDatas.HealCount;
			}
			WaveManager.Instance.InitializeGame(iDungeonID, WaveDataList, CurrentWaveIndex, TurnCount, Turn, WaveTurnCount, Day);
			yield return 0;

			// シンボルを変更しての編成退避＆リージョン更新
			if (IsContinue == true && DungeonPlayData.DungeonPlayDatas.exist) {
				// The saved supporter is reselected only when the saved data exists.
				MyStatus.status.DungeonManager.SetSelectedSupporter (DungeonPlayData.DungeonPlayDatas.Supporter);
			}

			// リソース読み込み
			SpriteResourceManager.InitializeResources (OnInitializedSpriteResources);
			yield return 0;

			
			GameFooter.Instance.InitializeGame ();
			FeverManager.Instance.InitializeGame (FeverPoint);
			AttackManager.Instance.InitializeGame ();
			RedrawScreamButton();
			yield return 0;

			
			SpawnSkillBlockImage.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 0.8f);
			yield return 0;
			
			// Hides the spawn marker until ShowSpawnSkillBlock places it.
			HideSpawnSkillBlock ();
		}
	}

	/// <summary>
	/// Each link of this callback chain starts the next only after its own load reports back:
	/// sprites, then map, then BGM for stage, boss and FEVER, then InitializeGame.
	/// </summary>
	private void OnInitializedSpriteResources() {
		NetLog.Log.d ("GameManager.OnInitializedSpriteResources");
		BGandWall.Instance.InitializeMap (OnInitializedMap);
	}

	private void OnInitializedMap() {
		string Stage = GetBattleBGM (false);
		string Boss = GetBattleBGM (true);
		BGMManager.Instance.ResorceLoad (new List<string>(){Stage, Boss, "FEVER"}, OnLoadedBGM);
	}

	private void OnLoadedBGM() {
		InitializeGame ();
	}

	/// <summary>
	/// Clears per-run flags and starts the second step machine. InitializeStep and the Rsv flag are
	/// reset because DoNextInitializeStep left them at its last value.
	/// </summary>
	private void InitializeGame() {
		NetLog.Log.d ("GameManager.InitializeGame");

		IsDragBlock = false;
		IsPlaying = false;
		IsPause = false;
		IsGamming = false;
		IsGameOver = false;
		IsGameClear = false;

		IsForceReturnToTitle = false;
		
		KilledHermitCount = 0;

		SetHeaderVisible (false);

		InitializeStep = 0;
		IsRsvDoNextInitializeStep = false;

		PlayBattleBGM();
		
		DoNextInitializeGameStep();
	}

	/// <summary>
	/// Same increment and Rsv rule as DoNextInitializeStep. Steps 0 to 2 set up the unit, color
	/// block and layer object managers. Any later step finishes the rest and starts hiding the UFO
	/// transition, whose callback leads through the footer to StartGamePre.
	/// </summary>
	public void DoNextInitializeGameStep() {
		switch(InitializeStep) {
		case 0:
			ShimobeManager.Instance.InitializeGame ();
			break;
		case 1:
			// feverRatio
			FeverRatio = WaveManager.Instance.GetWaveDungeonData().feverRatio;
			// Example: a dungeon feverRatio of 0.1 raised by effects to 0.12 becomes 0.24 if
			// FEVERBLOCK_BONUSRATIO were 2.
			FeverRatio = ShimobeManager.Instance.GetEffectedValueByFeatureEffectType (-1, "feverblockratioplus", "", FeverRatio);
			FeverRatio = FeverRatio * GameSettings.FEVERBLOCK_BONUSRATIO;

			// healRatio
			HealRatio = WaveManager.Instance.GetWaveDungeonData().healRatio;
			HealRatio = ShimobeManager.Instance.GetEffectedValueByFeatureEffectType (-1, "healblockratioplus", "", HealRatio);

			// Taken from the dungeon data as is, with no effect adjustment.
			CollectFeverRatio = WaveManager.Instance.GetWaveDungeonData().cfeverRatio;

			ColorBlockManager.Instance.InitializeGame ();
			break;
		case 2:
			LayerObjectManager.Instance.InitializeGame ();
			break;
		default :
			
			// ここでアイテム補正の読み込み
			float val = GetSelectedBoostItemByItemCategoryValue (111);
			
			// Category 111 scales max HP and gives 1.0 when no such boost is selected: a sum of
			// 1000 with value 1.2 yields 1200, truncated to int.
			int maxHP = (int)((float)ShimobeManager.Instance.GetSumMaxHP() * val);

			int myHP = 0;
			// Saved HP wins whenever play data exists, so a restored run can start below max.
			if( DungeonPlayData.DungeonPlayDatas.exist ){
				myHP = DungeonPlayData.DungeonPlayDatas.MyHP;
			} else {
				myHP = maxHP;
			}
			MyHP.Instance.InitializeGame (maxHP, myHP, OnDeath);
			
			ResultScreen.Instance.InitializeGame ();

			ParticleManager.Instance.SetGameSpeed(GameSpeed);
			
			BuffIcons.Instance.InitializeGame();
			ArrowManager.Instance.InitializeGame();
			
			MyTurnController.Instance.InitializeGame();
			EnemyTurnController.Instance.InitializeGame();
			
			TimerController.Instance.InitializeGame();
			
			DungeonManager.Instance.InitializeGame();
			
			IsKelledEnemyAll = false;

			// Base fever time adjusted by fevertimeplus effects, times GAMESPEED_FEVER, truncated
			// to int.
			FeverTime = GameSettings.FEVER_TIME;
			FeverTime = (int)((float)(ShimobeManager.Instance.GetEffectedValueByFeatureEffectType (-1, "fevertimeplus", "", ((float)FeverTime))) * GameSettings.GAMESPEED_FEVER);
			
			NumberSpriteMaxSkillBlock.Initialize (SpriteResourceManager.Instance.NumbersSpriteGP3UI, false, NumberSprite.ADJUST_LEFT);
			NumberSpriteSkillBlock.Initialize (SpriteResourceManager.Instance.NumbersSpriteGP3UI, false, NumberSprite.ADJUST_RIGHT);
			
			// The cap is drawn once here; RedrawSkillBlockCount then updates the current count and
			// the colors.
			NumberSpriteMaxSkillBlock.SetNumber (GetMaxSkillBlockCount());
			RedrawSkillBlockCount ();

			GameFooter.Instance.HideFooter (false, null);

			MyStatus.status.AddPlayedDungeon (MyStatus.status.DungeonManager.GetSelectedDungeonData().dungeonId);
			MyStatus.status.AddLastPlayedDungeonTime (MyStatus.status.DungeonManager.GetSelectedDungeonData().dungeonId);
			MyStatus.status.AddLastClearedAreaTime (MyStatus.status.DungeonManager.GetSelectedDungeonData().areaId);
			MyStatus.status.UpdateFreeData ();

			
			UFOTransition.Instance.HideUFOTransition(OnHidedUFOTransition);
			break;
		}

		InitializeStep++;
		if(IsRsvDoNextInitializeStep == true) {
			IsRsvDoNextInitializeStep = false;
			DoNextInitializeGameStep();
		}
	}

	/// <summary>
	/// New runs ping the server first with the Disabler shown. APIEventHandler then saves play data
	/// and user data, and only the user save result calls StartGame. Restored runs start directly.
	/// </summary>
	private void StartGamePre() {
		NetLog.Log.d ("GameManager.StartGamePre", IsContinue);
		if(IsContinue == false) {
			APIPing.Exec (this);
			Disabler.Instance.Show();
		} else {
			StartGame ();
		}
	}

	/// <summary>
	/// Starts every gameplay manager, rebuilds saved state for restored runs, then plays the Show
	/// animation, whose callback releases WaitFreeCount and starts the first wave. Setting
	/// IsPlaying here is what lets Update tick the managers.
	/// </summary>
	private void StartGame() {
		NetLog.Log.d ("GameManager.StartGame", IsContinue);

		ColorBlockManager.Instance.StartGame ();
		LayerObjectManager.Instance.StartGame ();
		ShimobeManager.Instance.StartGame ();
		WaveManager.Instance.StartGame ();
		MyHP.Instance.StartGame ();
		GotChestManager.Instance.StartGame ();
		MagicManager.Instance.StartGame ();
		GotFeverManager.Instance.StartGame ();
		GotHealManager.Instance.StartGame ();

		UFOAndIxsavel.Instance.InitializeCharacters();
		
		// Saved state and buff icons are rebuilt only for restored runs, after the managers have
		// started.
		if(IsContinue == true) {
			DungeonPlayDataManager.Continue ();
			
			BuffIcons.Instance.InitializeBuffs();
		}

		UFOAndIxsavel.Instance.ShowAnimation("Show", OnShownStartUFOAndIxsavelAnimation);
		
		IsPlaying = true;
		IsGamming = true;
		IsKelledEnemyAll = false;
	}

	/// <summary>
	/// Exactly one of the two backgrounds stays active.
	/// </summary>
	public void SetBGMode(bool iIsFeverMode) {
		BGandWallNormal.SetActive(!iIsFeverMode);
		BGandWallFever.SetActive(iIsFeverMode);
	}

	private void OnHidedUFOTransition() {
		GameFooter.Instance.ShowFooter (true, OnShownFooter);
	}
	
	private void OnShownFooter() {
		StartGamePre();
	}

	public void DoNextInitializeGameStepRsv() {
		IsRsvDoNextInitializeStep = true;
	}

	/// <summary>
	/// Before StartGame sets IsPlaying, only the pending-exit check runs. Input is read even while
	/// paused, but the manager updates are then skipped. Managers tick in a fixed order with the
	/// same scaled delta, timers first and registered Updaters last, in the order they were added.
	/// </summary>
	private void Update() {

		if (IsPlaying == false) {
			if(IsExitGameFlag == true) {
				DoExitGame();
			}
			return;
		}
		
		UpdateInput ();
		
		if (IsPause == true) { // ポーズ状態でもクリックを受け付けるようにするために、Update関数の後半はポーズかどうかによって切り分けるようにした
			return;
		}
		
		UpdateDeltaTime = Time.deltaTime * GameSpeed;

		TimerController.Instance.UpdateGameManager (UpdateDeltaTime);
		
		ColorBlockManager.Instance.UpdateGameManager (UpdateDeltaTime);
		LayerObjectManager.Instance.UpdateGameManager (UpdateDeltaTime);
		MyHP.Instance.UpdateGameManager (UpdateDeltaTime);
		
		GameUI.Instance.UpdateGameManager (UpdateDeltaTime);
		
		GameStage.Instance.UpdateGameManager (UpdateDeltaTime);

		MagicManager.Instance.UpdateGameManager (UpdateDeltaTime);
		GotFeverManager.Instance.UpdateGameManager(UpdateDeltaTime);
		GotHealManager.Instance.UpdateGameManager(UpdateDeltaTime);

		ResultScreen.Instance.UpdateGameManager (UpdateDeltaTime);
		FeverManager.Instance.UpdateGameManager (UpdateDeltaTime);
		GotChestManager.Instance.UpdateGameManager (UpdateDeltaTime);
		AttackManager.Instance.UpdateGameManager (UpdateDeltaTime);

		ArrowManager.Instance.UpdateGameManager (UpdateDeltaTime);

		// Count is read on each pass, so an Updater added during this loop is ticked in the same
		// frame.
		for(int i = 0; i < Updaters.Count; i++) {
			Updaters[i].UpdateGameManager (UpdateDeltaTime);
		}
	}
	
	/// <summary>
	/// Ignored while a dialog is open or the Disabler shows. The first half handles the board
	/// (blocks, unit icons, fever button, drag) only when WaitFreeCount is 0. The second half
	/// handles named buttons and the result screen regardless, so pause, help and result taps still
	/// work during blocking animations.
	/// </summary>
	private void UpdateInput() {
		if (DialogManager.Instance.DialogCount == 0 && !Disabler.Instance.IsShow) {
			if (WaitFreeCount == 0) {
				if (Input.GetMouseButtonDown (0)) {
					
					LastDownObjectIsShimobeIcon = false;
					LastDownObjectIsFeverButton = false;
					
					if(IS_SHOW_TAPLOG == true){
						NetLog.Log.d ("GameManager.Update [MouseDown]");
					}
					
					// CheckCollision(true) returns null where the tutorial overlay claims the
					// point, so a blocked tap leaves LastDownObject null.
					GameObject hitObject = CheckCollision (true);
					if (hitObject != null) {
						LastDownObject = hitObject;
						
						// Board objects react to a press only during the player's turn, but the
						// pressed object is still remembered for the release check.
						if (WaveManager.Instance.GetIsMyTurn() == true) {
							if (LastDownObject.transform.name == "ColorBlock") {
								if(hitObject.transform.gameObject.GetComponent<ColorBlock>()) {
									IsDragBlock = ColorBlockManager.Instance.OnTapDownBlock(hitObject.transform.gameObject.GetComponent<ColorBlock>());
								}
							} else if(LastDownObject.transform.name.Contains("ShimobeIcon") == true || LastDownObject.transform.name == "SupporterIcon") {
								LastDownObjectIsShimobeIcon = true;
								ShimobeManager.Instance.OnDownShimobeIcon(hitObject.transform.gameObject.GetComponent<ShimobeIcon>());
							} else if(LastDownObject.transform.name.Contains("btn_feverP") == true) {
								LastDownObjectIsFeverButton = true;
								FeverManager.Instance.OnDownFeverButton();
							}
						}
					} else {
						LastDownObject = null;
					}
				} else if (Input.GetMouseButtonUp (0)){
					
					if(IS_SHOW_TAPLOG == true){
						NetLog.Log.d ("GameManager.Update [MouseUp]");
					}
					
					GameObject hitObject = CheckCollision (true);
					
					// OnTapUpBlock is called on every release, with null unless the release lands
					// on a ColorBlock during the player's turn.
					ColorBlock TargetBlock = null;
					if(hitObject!=null) {
						if(IS_SHOW_TAPLOG == true){
							NetLog.Log.d ("GameManager.Update [MouseUp] hitObject:", hitObject, hitObject.transform.name, "LastDownObjectName:", LastDownObject, "IsMyTurn:", WaveManager.Instance.GetIsMyTurn());
						}
						
						switch(hitObject.transform.name) {
						case "ColorBlock" :
							if (WaveManager.Instance.GetIsMyTurn() == true) {
								TargetBlock = hitObject.transform.gameObject.GetComponent<ColorBlock>();
							}
							break;
						case "ResultScreen" :
							ResultScreen.Instance.OnTapScreen();
							break;
						default :
							// Icon and fever taps fire only when press and release land on the
							// same object, so sliding off cancels them.
							if (LastDownObject == hitObject) {
								if(LastDownObjectIsShimobeIcon == true) {
									if(IS_SHOW_TAPLOG == true){
										NetLog.Log.d ("GameManager.Update [MouseUp] HIT SHIMOBE ICON !");
									}
									ShimobeManager.Instance.OnTapShimobeIcon(hitObject.transform.gameObject.GetComponent<ShimobeIcon>());
								} else if(LastDownObjectIsFeverButton == true) {
									FeverManager.Instance.OnClickFeverButton();
								}
							}
							break;
						}
					}

					ShimobeBalloon.Instance.HideBalloon ();

					ColorBlockManager.Instance.OnTapUpBlock (TargetBlock);

					ResetDownInfo ();
				}

				// Drag tracking uses CheckCollision(false), so the tutorial overlay does not block
				// it, and passes the pointer in BlockPos-local coordinates with z forced to 0.
				if (IsDragBlock == true) {
					GameObject hitObject = CheckCollision (false);

					Vector3 clickPoint = BLOCL_POS_TRANSFORM.InverseTransformPoint(Camera.main.ScreenToWorldPoint (new Vector3 (Input.mousePosition.x, Input.mousePosition.y, 0)));
					clickPoint.z = 0;

					ColorBlock TargetBlock = null;
					if(hitObject!=null) {
						if(hitObject.transform.name == "ColorBlock" && hitObject.transform.gameObject.GetComponent<ColorBlock>()) {
							TargetBlock = hitObject.transform.gameObject.GetComponent<ColorBlock>();
						}
					}

					ColorBlockManager.Instance.OnDragBlock(TargetBlock, clickPoint);
				}
				
				// While an icon or the fever button is held, the balloon hides as soon as the
				// pointer leaves that object.
				if (LastDownObjectIsFeverButton || LastDownObjectIsShimobeIcon) {
					GameObject hitObject = CheckCollision (false);
					if(hitObject != null) {
						if (hitObject != LastDownObject) {
							ShimobeBalloon.Instance.HideBalloon ();
						}
					} else {
						ShimobeBalloon.Instance.HideBalloon ();
					}
				}

			} else {
				if (Input.GetMouseButtonDown (0)) {
					NetLog.Log.w ("GameManager.UpdateInput MouseDownWorning ...WaitFreeCount:", WaitFreeCount);
				}
			}



			// Button half: runs whatever WaitFreeCount is; names containing btn_ go to
			// ResultScreen's press handler on press.
			if (Input.GetMouseButtonDown (0)) {
				
				if(IS_SHOW_TAPLOG == true){
					NetLog.Log.d ("GameManager.Update [MouseDown(W)]");
				}
				
				GameObject hitObject = CheckCollision (true);
				if (hitObject != null) {
					
					if(IS_SHOW_TAPLOG == true){
						NetLog.Log.d ("GameManager.Update [MouseDown(W)] hitObject:", hitObject, hitObject.transform.name);
					}

					LastDownObjectW = hitObject;
					
					if (hitObject.transform.name.Contains ("btn_")) {
						ResultScreen.Instance.OnMouseDownButton (hitObject);
					} else if (hitObject.name == "BossWarning") {
						WarningAnimation.Instance.OnPressWarning ();
					}
				} else {
					LastDownObjectW = null;
				}
			} else if (Input.GetMouseButtonUp (0)) {
				
				if(IS_SHOW_TAPLOG == true){
					NetLog.Log.d ("GameManager.Update [MouseUp(W)]");
				}
				
				GameObject hitObject = CheckCollision (true);

				if (hitObject != null) {
					
					if(IS_SHOW_TAPLOG == true){
						NetLog.Log.d ("GameManager.Update [MouseUp(W)] hitObject:", hitObject, hitObject.transform.name);
					}
					
					switch (hitObject.transform.name) {

					case "ResultScreen":
						ResultScreen.Instance.OnTapScreen();
						break;
					}
					
					// An action, its click sound and the scenario event happen only when released
					// on the object pressed; unknown names clear isPlaySe so nothing is raised.
					if (LastDownObjectW == hitObject) {
						bool isPlaySe = true;

						switch (hitObject.transform.name) {
						case "DappiLockButton":
							ResultScreen.Instance.ShowNextPage ();
							break;

						case "btn_loserhelp":
							ResultScreen.Instance.ShowLoserHelp ();
							break;

						case "btn_pause":
							ShowPauseDialog();
							break;

						case "btn_help":
							ShowHelp ();
							break;
							
						case "btn_movie":
							ShowMovie();
							break;

						case "btn_enemyInfoClose":
							EnemyInfoBalloon.Instance.HideBalloon();
							break;

						case "btn_helpClose":
							GameHelp.Instance.HideHelp();
							break;
							
						default:
							isPlaySe = false;
							break;
						}
						LastDownObjectW = null;
						
						if (isPlaySe == true) {
							SoundManager.Instance.PlaySe ("SE01");
							if (Scenario.Instance != null) {
								Scenario.Instance.Act ("ButtonClick", hitObject.transform.name);
							}
						}
					}
				}

				// Runs on every release, hit or not; during a clear, a release also skips the
				// YouWin animation.
				LayerObjectManager.Instance.SkillAllBossBalloon();

				if(IsGameClear == true) {
					ForceStopYouWinAnimation();
				}
			}
		}
	}

	public void ResetDownInfo() {
		IsDragBlock = false;
		LastDownObjectIsShimobeIcon = false;
		LastDownObjectIsFeverButton = false;
		LastDownObject = null;
	}

	/// <summary>
	/// Converts the mouse position to world space at this object's screen depth. With
	/// iIsTutorialCheck set and a scenario showing, a point the scenario claims gives null.
	/// Otherwise, when a 2D collider overlaps the point, it returns the object of the first hit of
	/// a downward raycast from there; else null.
	/// </summary>
	private GameObject CheckCollision(bool iIsTutorialCheck) {
		Vector3 cameraPos = Camera.main.WorldToScreenPoint (gameObject.transform.position);
		Vector3 clickPoint = Camera.main.ScreenToWorldPoint (new Vector3 (Input.mousePosition.x, Input.mousePosition.y, cameraPos.z));
		Vector2 point = new Vector2 (clickPoint.x, clickPoint.y);
		if(Scenario.Instance.IsShow == true) {
			if(iIsTutorialCheck == true) {
				if(Scenario.Instance.CheckCollision(point) == true) {
					return null;
				}
			}
		}
		Collider2D c2d = Physics2D.OverlapPoint (point);
		if (c2d) {
			RaycastHit2D hit = Physics2D.Raycast (point, -Vector2.up);
			return hit.transform.gameObject;
		}
		return null;
	}

	
	private void FixedUpdate() {
		if (IsPlaying == false) {
			return;
		}
	}
	
	public void IncChestCount(int iChestType, int iCount) {
		NetLog.Log.d("GameManager.IncChestCount...", iChestType, iCount);
	}

	/// <summary>
	/// Reads the numbers shown on the chest counters, one per chest slot, not the GotData chest
	/// list.
	/// </summary>
	public int[] GetChestNumbers() {
		int[] ret = new int[NumberSpriteChests.Length];
		for (int i = 0; i < NumberSpriteChests.Length; i++) {
			ret[i] = NumberSpriteChests[i].GetNumber();
		}
		return ret;
	}
	
	public void SetChestNumbers(int[] iChestNumbers) {
		for (int i = 0; i < iChestNumbers.Length; i++) {
			IncChestCount(0, iChestNumbers[i]);
		}
	}

	public void OnKilledAllEnemy() {
		NetLog.Log.d ("GameManager.OnKilledAllEnemy...IsKelledEnemyAll:", IsKelledEnemyAll);
		if (IsKelledEnemyAll == false) {

			IsKelledEnemyAll = true;
			
			if(FeverManager.Instance.IsFeverTime == true) {
				FeverManager.Instance.ForceStopFever();
			}

			SoundManager.Instance.PlayCurrentCharacterVoice("voice-yatta");
		}
	}

	public void AddUpdater(Updater iUpdater) {
		Updaters.Add (iUpdater);
	}

	public void RemoveApdater(Updater iUpdater) {
		Updaters.Remove (iUpdater);
	}

	public bool GetIsContinue() {
		return IsContinue;
	}

	/// <summary>
	/// Takes effect only once the first tutorial is cleared, with no scenario or transition showing
	/// and during active play. The fever and combo factors are saved only while the speed is
	/// non-zero, so a second pause cannot overwrite them with zeros. Speed goes to 0 through
	/// SetGameSpeed without touching Time.timeScale; tweens and Pauser are paused separately.
	/// </summary>
	public void Pause(bool iIsShowDialog) {
		NetLog.Log.d ("GameManager.Pause...", IsPause, Scenario.Instance.GetIsClearedFirstTutorial(), Scenario.Instance.IsShow, UFOTransition.Instance.IsShow, IsPlaying, IsGamming);
		if (IsPause == false && Scenario.Instance.GetIsClearedFirstTutorial () == true && Scenario.Instance.IsShow == false
		    && UFOTransition.Instance.IsShow == false && IsPlaying == true
				 && IsGamming == true) {
			NetLog.Log.d ("GameManager.Pause");

			if (iIsShowDialog == true) {
				GameOptionDialog.Show ();
			}

			IsPause = true;

			if (GameSpeed != 0) {
				GameSpeedForFeverAtPause = GameSpeedForFever;
				GameSpeedForComboAtPause = GameSpeedForCombo;
			}

			LeanTween.pauseAll();
			
			SetGameSpeed (0, 0, false);
			
			Pauser.Pause();
		}
	}
	
	/// <summary>
	/// Restores the saved factors, again leaving Time.timeScale alone.
	/// </summary>
	public void Resume() {
		if (IsPause == true){
			NetLog.Log.d ("GameManager.Resume");
			IsPause = false;

			LeanTween.resumeAll();
			
			SetGameSpeed (GameSpeedForFeverAtPause, GameSpeedForComboAtPause, false);
			
			Pauser.Resume();
		}
	}

	/// <summary>
	/// Passing -1 for either factor keeps its current value. GameSpeed is their product, e.g. fever
	/// 1.5 and combo 2 give 3.0. ParticleManager, and Time.timeScale when asked, are updated only
	/// when the product changes.
	/// </summary>
	public void SetGameSpeed(float iSpeedForFever = -1, float iSpeedForCombo = -1, bool iIsChangeTimeScale = true) {
		if(iSpeedForFever == -1) {
			iSpeedForFever = GameSpeedForFever;
		}
		if(iSpeedForCombo == -1) {
			iSpeedForCombo = GameSpeedForCombo;
		}
		GameSpeedForFever = iSpeedForFever;
		GameSpeedForCombo = iSpeedForCombo;

		float value = iSpeedForFever * iSpeedForCombo;
		if(GameSpeed != value) {
			GameSpeed = value;
			ParticleManager.Instance.SetGameSpeed(value);
			if(iIsChangeTimeScale == true){
				Time.timeScale = value;
			}
		}
	}

	public float GetGameSpeed() {
		return GameSpeed;
	}

	/// <summary>
	/// Places the spawn marker over iBlock with sorting order IdY*-10 + IdX*10 - 10 + 140: block
	/// (2,3) gets -30 + 10 + 140 = 120, so a larger IdY lowers the order and a larger IdX raises
	/// it. Skill marks are indexed by SkillID; the level number shows only above level 1.
	/// </summary>
	public void ShowSpawnSkillBlock(AttackData.SKILL_DATA iSkillData, ColorBlock iBlock) {

		NetLog.Log.d ("GameManager.ShowSpawnSkillBlock", iSkillData.SkillID, iSkillData.SkillLevel, iBlock);

		SpawnSkillBlock.GetComponent<SortingLayerGroup>().SetSortingOrder(iBlock.IdY * -10 + (iBlock.IdX * 10 - 10)  + 140);

		SpawnSkillBlock.transform.localPosition = iBlock.GetPos();
		
		SpawnSkillBlock.SetActive (true);
		
		SpawnSkillBlockImage.GetComponent<SpriteRenderer>().sprite = SpriteResourceManager.Instance.SkillMarks[iSkillData.SkillID];
		
		SpawnSkillBlockImageLight.GetComponent<SpriteRenderer>().sprite = SpriteResourceManager.Instance.SkillMarkLights[iSkillData.SkillID];
		SpawnSkillBlockImageLight.GetComponent<Animator>().SetTrigger("spawnblink");
		SpawnSkillBlockLevelNumberSprite.gameObject.SetActive(iSkillData.SkillLevel > 1);
		if(iSkillData.SkillLevel > 1) {
			SpawnSkillBlockLevelNumberSprite.SetNumber(iSkillData.SkillLevel);
		}

		UFOAndIxsavel.Instance.ShowSkillView (iSkillData);
	}

	public void HideSpawnSkillBlock(bool iIsPlaySE = false) {
		SpawnSkillBlock.SetActive (false);
		UFOAndIxsavel.Instance.HideSkillView (iIsPlaySE);
	}

	public bool GetIsGameClear() {
		return IsGameClear;
	}
	
	public bool GetIsGameOver() {
		return IsGameOver;
	}
	
	public bool GetIsPause() {
		return IsPause;
	}

	/// <summary>
	/// Marks the clear, blocks board input, stops fever, starts the win animations and the clear
	/// scenario, and fills GotData's clear count and star flag. ClearCount comes from
	/// GetClearCountByAddedClear, and the first-clear checks throughout treat 1 as the first clear.
	/// The star is granted only for dungeons flagged star, and a first clear of a normal area also
	/// updates the area id.
	/// </summary>
	public void GameClear() {
		NetLog.Log.d ("GameManager.GameClear");

		IsGameClear = true;
		IsGameOver = false;
		IsGamming = false;

		IncWaitFreeCount();

		ShimobeManager.Instance.HideAllTurnDamageAndHeal ();

		FeverManager.Instance.ForceStopFever();

		YouWinAnimation.Play("Show");
		
		GameClearAnimation.Instance.Show();
		
		UFOAndIxsavel.Instance.ShowAnimation("YouWin");

		// Retention analytics events tagged with the dungeon id.
		IGAWorks.Retention ("gameclear_" + MyStatus.status.DungeonManager.GetSelectedDungeonData().dungeonId);
		FabricManager.Retention("gameclear", new Dictionary<string, object> (){{"id", MyStatus.status.DungeonManager.GetSelectedDungeonData().dungeonId.ToString ()}});

		GotData.IsGetStar = false;
		GotData.ClearCount = MyStatus.status.GetClearCountByAddedClear (MyStatus.status.DungeonManager.GetSelectedDungeonData().dungeonId);
		if (GotData.ClearCount > 0 && MyStatus.status.DungeonManager.GetSelectedDungeonData().star == true) {
			GotData.IsGetStar = true;
		}
		if(GotData.ClearCount == 1 && MyStatus.status.DungeonManager.GetSelectedDungeonData().GetAreaType() == "normal") {
			MyStatus.status.UpdateAreaId(MyStatus.status.DungeonManager.GetSelectedDungeonData().areaId);
		}

		Scenario.Instance.PlayScenario("GameClear");

		// The clear voice comes 0.5 s later on the game timer, after the jingle has started.
		TimerController.Instance.AddTimer(0.5f, OnWaitedPlayClearVoice);
		SoundManager.Instance.StopBgm();
		SoundManager.Instance.PlaySe ("JINGLE03");

		// Saving a play marked as cleared means a restored session skips straight to GameClear in
		// OnShownStartUFOAndIxsavelAnimation, rather than replaying waves.
		DungeonPlayData.DungeonPlayDatas.IsGameClear = true;
		DungeonPlayData.DungeonPlayDatas.IsGameOver = false;
		DungeonPlayDataManager.SaveDungeonPlayData();
	}

	private void OnWaitedPlayClearVoice(TimerController.TIMER iTimer) {
		SoundManager.Instance.PlayVoice("voice-gameclear", 1.2f);
	}

	/// <summary>
	/// Guarded by IsGameOver, so repeated deaths run it once until OnRetryComplete clears the flag.
	/// Unlike GameClear it deletes the saved play data; a retry saves it again. The enemy turn is
	/// forcibly ended, and the YouLose stop callback opens the retry dialog.
	/// </summary>
	public void GameOver() {
		if (IsGameOver == false) {
			NetLog.Log.d ("GameManager.GameOver");

			IsGamming = false;
			IsGameOver = true;
			IsGameClear = false;

			IncWaitFreeCount();
			
			ShimobeManager.Instance.HideAllTurnDamageAndHeal ();

			FeverManager.Instance.ForceStopFever();

			IGAWorks.Retention ("gameover_" + MyStatus.status.DungeonManager.GetSelectedDungeonData().dungeonId);
			FabricManager.Retention("gameover", new Dictionary<string, object> (){{"id", MyStatus.status.DungeonManager.GetSelectedDungeonData().dungeonId.ToString ()}});
			
			YouLoseAnimation.Play();
			UFOAndIxsavel.Instance.ShowAnimation("YouLose");
			
			SoundManager.Instance.PlayVoice("voice-gameover", 1.2f);
			SoundManager.Instance.StopBgm ();
			SoundManager.Instance.PlaySe ("JINGLE04");

			EnemyTurnController.Instance.ForceEndEnemyTurn();
			
			DungeonPlayDataManager.ClearDungeonPlayData();
		}
	}

	/// <summary>
	/// Picks the ratio for the current GameClearCount and clamps to the last entry: with {1.0, 0.8,
	/// 0.5} and 5 clears it returns 0.5. The array must not be empty.
	/// </summary>
	public float GetUrgencyClearCountRatio(float[] iRatios) {
		if(iRatios.Length > GameClearCount){
			return iRatios[GameClearCount];
		} else {
			return iRatios[iRatios.Length -1];
		}
	}

	/// <summary>
	/// Path taken when no retry is chosen: hides header and footer, drops the blocks, frees layer
	/// objects, then shows results through OnStopYouWinAnimation after 0.5 s.
	/// </summary>
	private void OnWaitedForGameOver(TimerController.TIMER iTimer) {
		SetHeaderVisible (false);

		GameFooter.Instance.HideFooter (true, null);

		ColorBlockManager.Instance.FallBlocksForResult();
		LayerObjectManager.Instance.FreeAllLayerObjects();

		TimerController.Instance.AddTimer (0.5f, OnWaitedForGameOverResult);
	}

	private void OnWaitedForGameOverResult(TimerController.TIMER iTimer) {
		OnStopYouWinAnimation ();
	}

	/// <summary>
	/// Acts only while the animator's current state plays at positive speed, then jumps straight to
	/// the clear animation and the results.
	/// </summary>
	public void ForceStopYouWinAnimation() {
		if (YouWinAnimation.GetComponent<Animator> ().GetCurrentAnimatorStateInfo (0).speed > 0) {
			YouWinAnimation.Stop();
			GameClearAnimation.Instance.PlayGameClearAnimation();
			OnStopYouWinAnimation ();
		}
	}

	public void ForceStopYouLoseAnimation() {
		YouLoseAnimation.Stop();
		OnStopYouLoseAnimation();
	}

	/// <summary>
	/// Makes OnStopYouWinAnimation act once per run; only StartGameManagerCo resets it.
	/// </summary>
	bool IsStopedYouWinAnimation = false;

	/// <summary>
	/// Shared by the win path and the no-retry game-over path. While a scenario is showing, the
	/// results wait for its end through AddOnPlayed.
	/// </summary>
	private void OnStopYouWinAnimation() {
		if (IsStopedYouWinAnimation == false) {
			IsStopedYouWinAnimation = true;

			if (YouWinAnimation.GetComponent<Animator> ().GetCurrentAnimatorStateInfo (0).speed > 0) {
				YouWinAnimation.Stop();
			}

			// SCENARIO_CheckAndPlay
			if (Scenario.Instance.IsShow == false) {
				ResultScreen.Instance.ShowResult();
			} else {
				Scenario.Instance.AddOnPlayed(OnPlayedScenario);
			}
		}
	}

	private void OnPlayedScenario() {
		ResultScreen.Instance.ShowResult();
	}
	
	public void StartNewWave() {
		IsKelledEnemyAll = false;
	}

	/// <summary>
	/// Scaled by the difficulty rate and truncated: 15 at rate 1.5 adds 22.
	/// </summary>
	public void AddSumExp(int iAddSumExp) {
		NetLog.Log.i("GameManager.AddSumExp...", iAddSumExp);
		GotData.Exp += (int)((float)iAddSumExp * GetEnemyExpRate());
	}

	/// <summary>
	/// The EP rate is fixed at 1.0, so this adds the value unchanged.
	/// </summary>
	public void AddSumEp(int iAddSumEp) {
		NetLog.Log.i("GameManager.AddSumEp...", iAddSumEp);
		GotData.ClearPoint += (int)((float)iAddSumEp * GetEnemyEpRate());
	}

	public void AddSumCoin(int iAddSumCoin) {
		NetLog.Log.i("GameManager.AddSumCoin...", iAddSumCoin);
		GotData.Coin += (int)((float)iAddSumCoin * GetEnemyCoinRate());
	}

	/// <summary>
	/// Callers can pass false to add several chests and redraw once.
	/// </summary>
	public void AddChest(EnemyData.ENEMY_CHEST iChestData, bool iRedrawChestCount) {
		NetLog.Log.i("GameManager.AddChest", iChestData, GotData.Chests.Count);
		GotData.Chests.Add (iChestData);
		if (iRedrawChestCount) {
			RedrawChestCounts();
		}
	}

	/// <summary>
	/// Counts chests per ctype, so every ctype must index within GOTCHEST_TARGETPOS. Example:
	/// ctypes 0, 0, 2 show 2, 0, 1 over three slots.
	/// </summary>
	public void RedrawChestCounts() {
		int[] counts = new int[GameSettings.GOTCHEST_TARGETPOS.Length];
		for (int i = 0; i < GotData.Chests.Count; i++) {
			counts[GotData.Chests[i].ctype]++;
		}
		for (int i = 0; i < NumberSpriteChests.Length; i++) {
			NumberSpriteChests[i].SetNumber(counts[i]);
		}
	}

	public void SetHeaderVisible(bool iVisible) {
		HeaderGo.SetActive (iVisible);
	}
	
	private void OnStopYouLoseAnimation() {
		ShowRetryConfirmDialog();
	}

	public void OnEndResult() {
		ExitGame();
	}

	private void OnDeath() {
		GameOver();
	}

	private void OnCloseClearDialog(bool iPositive) {
		ExitGame();
	}
	



	/// <summary>
	/// Pays out and saves when leaving a run; timers and the character view are torn down first.
	/// Only while IsPlaying is true: coins are granted and the win or loss is recorded. On a clear,
	/// mission progress is saved first and its callback OnSaveMission starts the user save; a loss
	/// starts the save directly. APIEventHandler then continues the exit chain, and IsPlaying false
	/// makes repeat calls skip the payout.
	/// </summary>
	public void ExitGame() {
		NetLog.Log.d ("GameManager.ExitGame iSplaying:", IsPlaying, "SelectedAreaId/DungeonId:", MyStatus.status.DungeonManager.GetSelectedDungeonData().areaId, MyStatus.status.DungeonManager.GetSelectedDungeonData().dungeonId);

		TimerController.Instance.DeleteAllTimers();
		
		UFOAndIxsavel.Instance.FinalizeManager ();
		
		//ここで送信しよう
		if (IsPlaying == true) {
			
			Disabler.Instance.Show();

			IsPlaying = false;

			// The clear flag is passed for both the battle and stage parts. A lost run therefore
			// gets the effect-adjusted enemy coins plus any first-clear coin for
			// GotData.ClearCount, which stays 0 unless GameClear or the restored data set it.
			int addCoin = GotData.GetSumCoin (GetIsGameClear (), GetIsGameClear (), GotData.ClearCount);
			MyStatus.status.AddItem (new Reward (1, 0, addCoin), false, null);
			
			if (IsGameClear == true) {

				//レビュー用
				if(UserFreeData.freeData.reviewShow == false) {
					UserFreeData.freeData.reviewCount += 1;
				}
				
				// 緊急ダンジョンチェック
				if(DungeonData.GetIsUrgencyDungeon(MyStatus.status.DungeonManager.GetSelectedDungeonData()) &&
				   MyStatus.status.DungeonManager.GetSelectedDungeonData().GetAreaType() != "event") {
					// Clearing a non-event urgency dungeon removes its urgency timer and keeps the
					// dungeon as the one to go back to.
					MyStatus.status.RemoveUrgencyTimeByAreaId(MyStatus.status.DungeonManager.GetSelectedDungeonData().areaId);
					

					MyStatus.status.DungeonManager.SetSelectedDungeonDataForBack(MyStatus.status.DungeonManager.GetSelectedDungeonData());
				}
				
				GameClearCount += 1;
				MyStatus.status.AddWinCount();
				
				// Mission progress is saved with a callback; the user save waits for it.
				UserMissionData.Instance.AddDungeonClearCount(MyStatus.status.DungeonManager.GetSelectedDungeonData(), MyStatus.status.DungeonManager.GetSelectedDifficulty(), ContinueCount, false);
				UserMissionData.Instance.AddUseEnergy(MyStatus.status.DungeonManager.GetSelectedDungeonData(), MyStatus.status.DungeonManager.GetSelectedDifficulty(), ContinueCount, false);
				UserMissionData.Instance.SetBattleCounter(DungeonPlayData.DungeonPlayDatas.missionData, true, OnSaveMission);
				
			} else {
				MyStatus.status.AddLoseCount();
			}
			// Runs for both outcomes, before the user save starts.
			DungeonPlayDataManager.ShownEnemyIdMoveToMyStatus();
			
			//ユーザーデータの保存
			if (IsGameClear == false) {
				Disabler.Instance.Show();
				UserSaveType = USERSAVETYPE_EXIT;
				MyStatus.status.UpdateFreeData ();
				APIUserSave.Exec ("GameManager.ExitGame", this);
			}
		}
	}

	private void OnSaveMission() {
		//ユーザーデータの保存
		Disabler.Instance.Show();
		UserSaveType = USERSAVETYPE_EXIT;
		MyStatus.status.UpdateFreeData ();
		APIUserSave.Exec ("GameManager.ExitGame", this);
	}

	private bool IsForceReturnToTitle = false;
	/// <summary>
	/// Leaves the run with no payout: play stops and IsExitGameFlag lets the next Update call
	/// DoExitGame. That keeps the saved play data and switches to the title mode. Calls after the
	/// first only tear down timers and the character view again.
	/// </summary>
	public void ForceReturnToTitle(){
		NetLog.Log.d ("GameManager.ForceReturnToTitle iSplaying:", IsPlaying, "SelectedAreaId/DungeonId:", MyStatus.status.DungeonManager.GetSelectedDungeonData().areaId, MyStatus.status.DungeonManager.GetSelectedDungeonData().dungeonId);
		
		TimerController.Instance.DeleteAllTimers();
		
		UFOAndIxsavel.Instance.FinalizeManager ();
		
		if(IsForceReturnToTitle == false) {
			IsForceReturnToTitle = true;
			
			Disabler.Instance.Show();
			
			IsPlaying = false;
			IsExitGameFlag = true;

		}
	}

	/// <summary>
	/// Asks for an event reward simulation and calls the delegate when done. EP ranking areas send
	/// the summed event points only on a clear; damage ranking areas send the wave damage total
	/// whatever the outcome. The server path goes APIEventSimulate then APIEventReward in
	/// APIEventHandler; any other case calls the delegate at once. GotEventPoint and GotDamagePoint
	/// are kept for later grants.
	/// </summary>
	public void SimulateEevntResult(OnSimulatedEventResult iOnSimulatedEventResult) {
		NetLog.Log.d ("GameManager.SimulateEevntResult");
		OnSimulatedEventResultDelegate = iOnSimulatedEventResult;

		bool isSendedAPI = false;

		int eventType =DungeonData.GetEventType (MyStatus.status.DungeonManager.GetSelectedDungeonData().areaId, false);
		// 獲得イベントポイント計算
		if (eventType == DungeonData.EVENTTYPE_EPRANKING) {
			if(IsGameClear == true) {
				GotEventPoint = GotData.GetSumEventPoint (GetIsGameClear (), GetIsGameClear (), GotData.ClearCount);
				isSendedAPI = true;
				Disabler.Instance.Show ();
				
				DungeonData.AREA_DATA areaData = DungeonData.GetAreaDataByAreaId (MyStatus.status.DungeonManager.GetSelectedDungeonData().areaId);
				APIEventSimulate.Exec (this, areaData.GetAreaOrParentAreaId ().ToString (), GotEventPoint, WaveManager.Instance.Day);
			}
		} else if (eventType == DungeonData.EVENTTYPE_DAMAGERANKING){
			GotDamagePoint = MyWaveDamageData.GetTotalScore();
			isSendedAPI = true;
			Disabler.Instance.Show ();
			
			DungeonData.AREA_DATA areaData = DungeonData.GetAreaDataByAreaId (MyStatus.status.DungeonManager.GetSelectedDungeonData().areaId);
			APIEventSimulate.Exec (this, areaData.GetAreaOrParentAreaId ().ToString (), GotDamagePoint, WaveManager.Instance.Day);
		}

		if(isSendedAPI == false) {
			OnSimulatedEventResultDelegate();
		}
	}

	/// <summary>
	/// Damage ranking areas only, and only on a clear; otherwise the delegate runs at once.
	/// </summary>
	public void SimulateDamageRankingEevntResult(OnSimulatedEventResult iOnSimulatedEventResult) {
		NetLog.Log.d ("GameManager.SimulateDamageRankingEevntResult");

		OnSimulatedEventResultDelegate = iOnSimulatedEventResult;
		
		bool isSendedAPI = false;
		
		if (IsGameClear == true && DungeonData.GetEventType(MyStatus.status.DungeonManager.GetSelectedDungeonData().areaId, false) == DungeonData.EVENTTYPE_DAMAGERANKING) {
			GotDamagePoint = MyWaveDamageData.GetTotalScore();
			isSendedAPI = true;
			Disabler.Instance.Show ();
			
			DungeonData.AREA_DATA areaData = DungeonData.GetAreaDataByAreaId (MyStatus.status.DungeonManager.GetSelectedDungeonData().areaId);
			APIEventSimulate.Exec (this, areaData.GetAreaOrParentAreaId ().ToString (), GotDamagePoint, WaveManager.Instance.Day);
		}
		
		if(isSendedAPI == false) {
			OnSimulatedEventResultDelegate();
		}
	}

	// ユーザーデータにダメージ酔を入れ込む
	public void AddDamagePoint() {
		// Records the GotDamagePoint from the last simulation under the area or parent area id for
		// the current event day.
		if (DungeonData.GetEventType (MyStatus.status.DungeonManager.GetSelectedDungeonData().areaId, false) == DungeonData.EVENTTYPE_DAMAGERANKING) {
			DungeonData.AREA_DATA event_areaData = DungeonData.GetAreaDataByAreaId (MyStatus.status.DungeonManager.GetSelectedDungeonData().areaId);
			if (event_areaData != null) {
				MyStatus.status.AddDamagePoint (event_areaData.GetAreaOrParentAreaId ().ToString (), WaveManager.Instance.Day, GotDamagePoint);
			}
		}
	}

	/// <summary>
	/// Counts a challenge only on a clear count of 1 and only when the area data resolves.
	/// </summary>
	public void SaveChallenge() {
		if (DungeonManager.Instance.IsChallenge && MyStatus.status.GetClearCountByAddedClear (MyStatus.status.DungeonManager.GetSelectedDungeonData ().dungeonId) == 1) {
			
			DungeonData.AREA_DATA areaData = DungeonData.GetAreaDataByAreaId (MyStatus.status.DungeonManager.GetSelectedDungeonData ().areaId);
			
			if (areaData != null) {
				MyStatus.status.AddChallenge ();
			}
		}
	}

	/// <summary>
	/// Grants the clear rewards other than coins: gems, clear points, EP ranking event points,
	/// energy, chest items and the first-clear reward. Does nothing unless the run was cleared.
	/// </summary>
	public void GetAllGoldAndGemAndItems() {
		if (GameManager.Instance.IsGameClear == true) {
			int addGem = GotData.GetSumGem (this.GetIsGameClear (), this.GetIsGameClear (), GotData.ClearCount);
			
			MyStatus.status.AddItem (new Reward (2, 0, addGem), false, null);

			MyStatus.status.AddClearPoint (GotClearPoint);

			if (DungeonData.GetEventType (MyStatus.status.DungeonManager.GetSelectedDungeonData().areaId, false) == DungeonData.EVENTTYPE_EPRANKING) {


				DungeonData.AREA_DATA event_areaData = DungeonData.GetAreaDataByAreaId (MyStatus.status.DungeonManager.GetSelectedDungeonData().areaId);
				if (event_areaData != null) {
					MyStatus.status.AddEventPoint (event_areaData.GetAreaOrParentAreaId ().ToString (), GotEventPoint, false, null);
				}
			}

			MyStatus.status.RefreshEnergy ();
			MyStatus.status.AddEnergy (GotData.GetSumEnergy (this.GetIsGameClear (), this.GetIsGameClear (), GotData.ClearCount));
			
			// Chest types 1, 2, 4, 5 and 6 are counted through GOT_DATA's sum methods; here type 8
			// is skipped, types 9, 10, 11 and 3 are granted one by one, and 10 also marks an
			// accessory for the exit chain.
			for (int i = 0; i < GotData.Chests.Count; i++) {
				EnemyData.ENEMY_CHEST chest = GotData.Chests [i];
				bool force = i == GotData.Chests.Count - 1;
				
				if (chest.type == 8) {
					continue;
				}
				
				if (chest.type == 9) {
					int addGem_Chest = chest.value;
					MyStatus.status.AddItem (new Reward (9, 0, addGem_Chest), false, null);


				} else if (chest.type == 10) {
					MyStatus.status.AddItem (new Reward (chest), false, null);
					IsGotAccessory = true;
					
				} else if (chest.type == 11) {
					int addEnergy_Chest = chest.value;
					MyStatus.status.AddItem (new Reward (11, 0, addEnergy_Chest), false, null);
					
				} else if (chest.type == 3) {
					MyStatus.status.AddItem (new Reward (chest), false, null);
				}
			}
			
			DungeonData.FIRSTREWARD firstReward = null;
			//初回報酬獲得
			// 初回クリヤーチェック
			if (GotData.ClearCount == 1) { // 1度目のクリアー
				firstReward = MyStatus.status.DungeonManager.GetSelectedDungeonData().firstReward;
			} else if (GotData.ClearCount >= 2) { // 2度目以降
				// Later clears use a difficulty table entry at ClearCount - 1, so the second clear
				// reads entry 1.
				firstReward = SystemSettings.GetFirstRewardByDificulty (GotData.ClearCount - 1);
			}
			
			if (firstReward != null) {
				// Types 1, 2, 4 and 5 are already paid through GetFirstClearReward in GOT_DATA's
				// sums, so only other types are granted here; 6 and 8 are skipped as well.
				if (firstReward.type != 8 
				    && firstReward.type != 6 
				    && firstReward.type	!= 1 
				    && firstReward.type	!= 5 
				    && firstReward.type	!= 2 
				    && firstReward.type	!= 4) {
					
					MyStatus.status.AddItem (new Reward (firstReward), false, null);
					
				}
				
				// アクセサリさん
				if (firstReward.type == 10) {
					IsGotAccessory = true;
				}
			}
		}
	}

	/// <summary>
	/// The attack boost is cached as category 101's value, which is 1.0 when none is selected.
	/// </summary>
	public void SetSelectedBoostItemIds(List<int> iItemIds) {
		
		SelectedBoostItemIds = iItemIds;
		
		AttackBoostValue = GetSelectedBoostItemByItemCategoryValue (101);
		NetLog.Log.i ("LayerObject.Attacked...Booster ATK:", AttackBoostValue);
	}

	/// <summary>
	/// Id of the first selected boost in the category, or 0 if there is none.
	/// </summary>
	public int GetBoostItemIdByItemCategory(int iItemCategory) {
		for (int i = 0; i < SelectedBoostItemIds.Count; i++) {
			if(ItemMaster.GetItemMasterDataById(SelectedBoostItemIds[i]).itemCategory == iItemCategory) {
				return SelectedBoostItemIds[i];
			}
		}
		return 0;
	}

	/// <summary>
	/// Value of the first selected boost in the category, or 1.0 if there is none, so callers can
	/// multiply it in directly. Every selected id must resolve in ItemMaster.
	/// </summary>
	public float GetSelectedBoostItemByItemCategoryValue(int iItemCategory) {
		for (int i = 0; i < SelectedBoostItemIds.Count; i++) {
			ItemMaster.ItemData itemData = ItemMaster.GetItemMasterDataById(SelectedBoostItemIds[i]);
			if(itemData.itemCategory == iItemCategory) {
				return itemData.value;
			}
		}
		return 1.0f;
	}


	/// <summary>
	/// Runs from Update once IsExitGameFlag is set and play has stopped. It finalizes every
	/// manager. On a normal exit with more than two scenes it pops scenes before switching to the
	/// system mode; a forced return goes to the title mode instead. OnExitGame follows when the
	/// switch completes.
	/// </summary>
	private void DoExitGame() {
		NetLog.Log.d ("GameManager.DoExitGame", IsForceReturnToTitle);
		FinalizeGameManager();

		Disabler.Instance.Hide();

		HeaderAndFooter.Instance.Footer.UpdateGachaBadge();
		
		if (IsForceReturnToTitle == false) {
			// Each matching case removes one more scene with false, and a final removal passes
			// true.
			if(SceneManager.Instance.GetScenesCount () > 2) { // イベント新規ステージの対応やっつけ
				DungeonData.DUNGEON_DATA dungeonData = MyStatus.status.DungeonManager.GetSelectedDungeonData();
				if (dungeonData.GetAreaType() == "normal"
				    && dungeonData.star == true
				    && dungeonData.challenge == false
				    && DungeonManager.Instance.Selecteddifficulty == 0
				    && GotData.ClearCount == 1
				    && SceneManager.Instance.GetScenesCount () > 3) {
					SceneManager.Instance.DeleteLastScene (false);
				}
				
				if (dungeonData.GetAreaType() == "event" && DungeonManager.Instance.IsUrgencyArea == true) {
					SceneManager.Instance.DeleteLastScene (false);
				}
				
				if (DungeonManager.Instance.IsChallenge == false) {// チャレンジは戻る
					SceneManager.Instance.DeleteLastScene (false);
				}
				
				SceneManager.Instance.DeleteLastScene(true);
			}
			Loader.Instance.SwitchMainMode (Loader.MainMode_SYSTEM, true, OnExitGame);
		} else {
			Loader.Instance.SwitchMainMode (Loader.MainMode_TITLE, true, OnExitGame);
		}
	}
	/// <summary>
	/// Releases the WaitFreeCount taken by GameClear or GameOver, then hides the transition.
	/// </summary>
	private void OnExitGame() {
		NetLog.Log.d ("GameManager.OnExitGame");
		
		DecWaitFreeCount();
		UFOTransition.Instance.HideUFOTransition(OnHiddenUFOTransition);
	}

	private void OnHiddenUFOTransition() {
		BGMManager.Instance.Play ("BGM22"); // 選択画面の音楽を再生する
		
		CheckReview ();
	}

	// レビュー告知用処理
	private void CheckReview(){
		// 脱出成功回数がレビューの告知回数の設定回数を超えたら、告知する。
		if (APIResolver.IsReview == false) {
			// Once the clear count reaches REVIEW_COUNT, reviewShow is set and saved before the
			// prompt, so the prompt appears only once.
			if (UserFreeData.freeData.reviewCount >= SystemSettings.Parameters.REVIEW_COUNT && UserFreeData.freeData.reviewShow == false) {
				UserFreeData.freeData.reviewShow = true;
				MyStatus.status.UpdateFreeData ();
				APIUserSave.Exec ("DungeonMapDialog.Initialize(ShowReview)");

				QueryDialog.Show (SystemSettings.Words.Descriptions.REVIEW_PREVMESSAGE, OnClosePrevReviewDialog, true, false, false, false, true, "", "");
			}
		}
	}

	private void OnClosePrevReviewDialog(bool iPositive) {
		if (iPositive == true) {
			ReviewDialog.Show();
		}
	}

	/// <summary>
	/// Refreshes the text of an open QueryDialog through its GameRetryDialog component; with no
	/// such dialog open nothing happens.
	/// </summary>
	public void HideAndShowRetryConfirmDialog() {
		BaseDialog baseDialog = DialogManager.Instance.GetDialogByName("QueryDialog");
		if (baseDialog != null) {
			GameRetryDialog gameRetryDialog = baseDialog.GetComponent<GameRetryDialog>();
			gameRetryDialog.RefreshText();
		}
	}

	/// <summary>
	/// Remaining continues are continueLimit - ContinueCount, and a negative limit means no limit.
	/// With a limit of 3 and 3 used, 0 remain, so the no-continue message appears instead; its
	/// close leads to OnWaitedForGameOver after 0.6 s. Both dialogs ignore the back button.
	/// </summary>
	public void ShowRetryConfirmDialog() {
		NetLog.Log.d ("GameManager.ShowRetryConfirmDialog");
		bool enable_continue = true;
		
		if(MyStatus.status.DungeonManager.GetSelectedDungeonData().continueLimit >= 0) {
			int continueCount = MyStatus.status.DungeonManager.GetSelectedDungeonData().continueLimit - ContinueCount;
			if(continueCount <= 0) {
				enable_continue = false;
			}
		}

		if(enable_continue == true) {
			GameRetryDialog gameRetryDialog = GameRetryDialog.Show(OnCloseRetryConfirmDialog, true, false, false);
			gameRetryDialog.isIgnorePressBack = true;
		} else {
			string message = GameRetryDialog.GetRetryConfirmDialogMessage();
			GameObject dialog = MessageReceiveDialog.Show(message, OnCloseRetryLimitCountOverDialog, true, false, false);
			MessageReceiveDialog messageReceiveDialog = dialog.GetComponent<MessageReceiveDialog>();
			messageReceiveDialog.isIgnorePressBack = true;
		}
	}

	private void OnCloseRetryLimitCountOverDialog(){
		TimerController.Instance.AddTimer(0.6f, OnWaitedForGameOver);
	}
	
	/// <summary>
	/// A chosen retry also releases one WaitFreeCount here, besides the pair inside Retry: GameOver
	/// raised it to 1, Retry to 2, and OnRetryComplete plus this line bring it back to 0. Declining
	/// goes to the result path after 0.6 s.
	/// </summary>
	private void OnCloseRetryConfirmDialog(RetryLevel iRetryLevel) {
		NetLog.Log.d ("GameManager.OnCloseRetryConfirmDialog", iRetryLevel);
		if (iRetryLevel != RetryLevel.none) {
			Retry (iRetryLevel);
			DecWaitFreeCount();
		} else {
			TimerController.Instance.AddTimer(0.6f, OnWaitedForGameOver);
		}
	}
	
	public enum RetryLevel{gem, movie, none};

	/// <summary>
	/// Ends any running block delete sequence and drag before pausing with the options dialog.
	/// Blocked during transitions and scenarios, before the first tutorial and while WaitFreeCount
	/// is non-zero.
	/// </summary>
	public void ShowPauseDialog() {
		if (UFOTransition.Instance.IsShow == false && Scenario.Instance.IsShow == false && Scenario.Instance.GetIsClearedFirstTutorial() == true && WaitFreeCount == 0) {
			ColorBlockManager.Instance.ForceEndDeleteSequence (true);
			LayerObjectManager.Instance.ChangeObjectSmallAnimation (false);
			IsDragBlock = false;
			Pause(true);
		}
	}

	/// <summary>
	/// Pauses without the options dialog; the image dialog resumes play through OnClickResume.
	/// </summary>
	public void ShowHelp() {
		Pause (false);
		PickupDialog.ShowImages (new string[]{URLs.GetGameHelpImageURL()}, OnClickResume, "ヒント");
	}

	/// <summary>
	/// The scream can be used once per run: the prompt appears only while MovieCountForScream is 0
	/// and nothing blocks.
	/// </summary>
	public void ShowMovie() {
		if (WaitFreeCount == 0 && MovieCountForScream == 0) {
			QueryDialog.Show ("大声で叫んで全ての敵のターンに+1しますか？\n\n1回のクエストで1度だけ使用出来ます。", OnCloseShowMovieQueryDialog, true, true, false, false, false, "", "");
		}
	}

	/// <summary>
	/// WaitFreeCount is held from here until the ad fails or the scream lands in
	/// OnShownMyScreamWave.
	/// </summary>
	private void OnCloseShowMovieQueryDialog(bool iPositive) {
		if (iPositive == true) {
			IncWaitFreeCount();
			UnityAdsManager.ShowAds(OnShownGameMovie);
		}
	}

	/// <summary>
	/// On success the count rises, which hides the button through RedrawScreamButton, and the
	/// scream lands 1.8 s later.
	/// </summary>
	private void OnShownGameMovie(bool iIsSuccess) {
		if (iIsSuccess == true) {
			MovieCountForScream++;
			Vector2 pos = new Vector2(300, 100);
			ParticleManager.Instance.Play("MyScreamWave", pos);
			TimerController.Instance.AddTimer(1.8f, OnShownMyScreamWave);
			SoundManager.Instance.PlaySe("SE30");
			RedrawScreamButton();
		} else {
			DecWaitFreeCount();
		}
	}

	private void RedrawScreamButton() {
		ScreamButton.SetActive(MovieCountForScream == 0);
	}

	/// <summary>
	/// Builds a one-off scream effect (skill id -1, level 1, count 1, value 1 of type per) and
	/// applies it through AttackManager before releasing WaitFreeCount.
	/// </summary>
	private void OnShownMyScreamWave(TimerController.TIMER iTimer) {
		
		SpMaster.SP_EFFECT sp_effect = new SpMaster.SP_EFFECT ();
		sp_effect.type = "scream";
		sp_effect.skillid = -1;
		sp_effect.skilllevel = 1;
		sp_effect.count = 1;
		sp_effect.value = 1;
		sp_effect.valuetype = "per";
		
		AttackManager.Instance.DoMyScream(sp_effect);
		
		DecWaitFreeCount();
	}

	public void OnClickResume() {
		Resume ();
	}

	public void ShowGiveupConfirmDialog() {
		QueryDialog.Show (SystemSettings.Words.GIVEUP_MESSAGE, OnCloseGiveupConfirmDialog, true, true, false, true, false, "", "");
	}

	/// <summary>
	/// Confirming leaves the run through ExitGame; cancelling reopens the options dialog.
	/// </summary>
	private void OnCloseGiveupConfirmDialog(bool iPositive) {
		if (iPositive == true) {
			ExitGame ();
		} else {
			GameOptionDialog.Show ();
		}
	}
	
	/// <summary>
	/// The gem recovery block runs only when the balance covers RETRY_PRICE; ConsumeItem is then
	/// called and reports to OnRetryComplete, whose failure branch reopens the retry dialog. Movie
	/// retries recover half HP and complete at once. Both reset enemy turns, clear the saved
	/// game-over flag, count the continue and re-save play data, so a restore resumes after the
	/// retry.
	/// </summary>
	private void Retry(RetryLevel iRetryLevel) {
		IncWaitFreeCount();

		if (iRetryLevel == GameManager.RetryLevel.gem) {
			if (SGUtils.GetIsEnoughPrice (2, SystemSettings.Parameters.RETRY_PRICE)) {
				MyHP.Instance.FullRecover ();
				LayerObjectManager.Instance.ResetTurnEnemy ();
				
				// Gem retries also refill the fever gauge.
				FeverManager.Instance.AddFullFeverPoint();
				
				DungeonPlayData.DungeonPlayDatas.IsGameOver = false;
				
				ContinueCount ++;
				
				MyWaveDamageData.AddContinueCount();
				
				DungeonPlayDataManager.SaveDungeonPlayData();
				
			}
			
			Disabler.Instance.Show();
			MyStatus.status.ConsumeItem (2, SystemSettings.Parameters.RETRY_PRICE, true, OnRetryComplete);
			
		} else if (iRetryLevel == GameManager.RetryLevel.movie) {
			MyHP.Instance.HalfRecover();
			LayerObjectManager.Instance.ResetTurnEnemy ();
			
			DungeonPlayData.DungeonPlayDatas.IsGameOver = false;
			
			ContinueCount++;
			
			MyWaveDamageData.AddContinueCount();
			DungeonPlayDataManager.SaveDungeonPlayData();
			
			
			OnRetryComplete(true);
		}
		
		IGAWorks.Retention ("gameretry_" + MyStatus.status.DungeonManager.GetSelectedDungeonData().dungeonId);
		FabricManager.Retention("gameretry", new Dictionary<string, object> (){{"id", MyStatus.status.DungeonManager.GetSelectedDungeonData().dungeonId.ToString ()}});
	}
	/// <summary>
	/// Success resumes play: clears IsGameOver, hides YouLose and restores IsGamming. It also plays
	/// the Retry animation, whose callback rechecks kills, and restarts the battle BGM. The
	/// Disabler is hidden in both cases.
	/// </summary>
	private void OnRetryComplete(bool iIsSuccess) {
		NetLog.Log.d ("Retry:", iIsSuccess);
		
		Disabler.Instance.Hide();
		
		if (iIsSuccess) {
			DecWaitFreeCount();
			
			IsGameOver = false;
			
			YouLoseAnimation.gameObject.SetActive (false);

			IsGamming = true;
			
			UFOAndIxsavel.Instance.ShowAnimation("Retry", OnShownRetryAnimation);
			
			PlayBattleBGM();
			
			SoundManager.Instance.PlayCurrentCharacterVoice("voice-retry");
		} else {
			ShowRetryConfirmDialog();
		}
		
	}

	private void OnShownRetryAnimation() {
		CheckKilledAllAndContinueGame();
	}

	/// <summary>
	/// iLayerObject defaults to null, which is what the retry path passes.
	/// </summary>
	public void CheckKilledAllAndContinueGame(LayerObject iLayerObject = null) {
		// ここでまず、生き残った敵を全部やっつける
		LayerObjectManager.Instance.OnKilledEnemy(iLayerObject);
		// 全滅チェック ここでウエーブを進めて、次の敵が出現したり、次のウェーブに進んでしまうかも
		WaveManager.Instance.CheckKilledAll();
	}

	private void OnClosedRetryErrorMessage(bool iPositive) {
		ShowGiveupConfirmDialog ();
	}
	
	/// <summary>
	/// Releases the WaitFreeCount raised in Initialize. A restored run that was cleared skips the
	/// wave start and replays GameClear; one saved as over replays GameOver, which deletes the
	/// saved data again. Before that, restored layer objects are turned back into skills and bombs.
	/// </summary>
	private void OnShownStartUFOAndIxsavelAnimation() {
		DecWaitFreeCount();
		// ★ここからが本番★
		if(IsContinue == false || (IsContinue == true && DungeonPlayData.DungeonPlayDatas.IsGameClear == false)) {
			// Waveを開始する。
			WaveManager.Instance.StartNewWave();
		}
		if(IsContinue == true) {
			LayerObjectManager.Instance.ChangeLayerObjectToSkillForContinue();
			LayerObjectManager.Instance.ChangeLayerObjectToBombForContinue();

			if(DungeonPlayData.DungeonPlayDatas.IsGameClear == true) {
				GameClear();
			} else if (DungeonPlayData.DungeonPlayDatas.IsGameOver == true) {
				GameOver();
			}
		}
		
		ShimobeManager.Instance.ShowOooMarkAnimation ();
	}

	

	public void IncWaitFreeCount() {
		WaitFreeCount++;
	}
	
	/// <summary>
	/// Clamped at 0: a negative count would never equal 0 again and would keep blocking board
	/// input.
	/// </summary>
	public void DecWaitFreeCount() {
		WaitFreeCount--;
		if(WaitFreeCount < 0) {
			WaitFreeCount = 0;
		}
	}

	// 初期化関数のデバッグ
	private float debugLastTime;
	/// <summary>
	/// Logs the seconds since the previous call and moves the baseline forward.
	/// </summary>
	private void ShowDebugTime(string p) {
		NetLog.Log.d ("***** Debug [", p, "]", (Time.realtimeSinceStartup - debugLastTime) + "s *****");
		debugLastTime = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// Scans the whole board once. Each sick type present plays its scenario once, in the order
	/// first found. A block of color type 5 triggers the rainbow scenario. Any bomb layer object
	/// triggers the bomb scenario, the nested loops stopping at the first bomb.
	/// </summary>
	public void CheckAndShowSubScenarioBlock() {
		List<int> alreadyShowedTypes = new List<int> ();
		bool isRainbow = false;
		for (int i = 0; i < GameSettings.BLOCKCOUNT_Y; i++) {
			for (int j = 0; j < GameSettings.BLOCKCOUNT_X; j++) {
				ColorBlockHealth.ColorBlockSick sick = ColorBlockManager.Instance.GetBlockByID(j,i).ColorBlockHealth.GetSick();
				if (sick.Has && alreadyShowedTypes.FindIndex(item => {return item == sick.Type;}) == -1) {
					alreadyShowedTypes.Add(sick.Type);
				}
				if (isRainbow == false
				    && ColorBlockManager.Instance.GetBlockByID(j,i).ColorType == 5) {
					isRainbow = true;
				}
			}
		}
		if (alreadyShowedTypes.Count > 0) {
			for (int i = 0; i < alreadyShowedTypes.Count; i++) {
				Scenario.Instance.PlaySickBlockScenario(alreadyShowedTypes[i]);
			}
		}
		if (isRainbow) {
			Scenario.Instance.PlayRainbowColorBlockScenario();
		}
		bool isBomb = false;
		for (int i = 0; i < GameSettings.BLOCKCOUNT_Y; i++) {
			for (int j = 0; j < GameSettings.BLOCKCOUNT_X; j++) {
				if (LayerObjectManager.Instance.GetLayerObject(j,i).GetIsBomb()) {
					isBomb = true;
					break;
				}
			}
			if (isBomb) {
				break;
			}
		}
		if (isBomb) {
			Scenario.Instance.PlayBombsScenario();
		}
	}

	/// <summary>
	/// Shared callback for every API started here; the Disabler is hidden first on each result.
	/// User saves branch on UserSaveType. A successful ping saves play data, then user data with
	/// USERSAVETYPE_START, whose result calls StartGame; a failed ping goes no further. Ranking and
	/// friend list results advance the exit chain. A simulation result sends the reward request,
	/// whose result calls the stored delegate.
	/// </summary>
	public void APIEventHandler(APIBase iSender, bool iSuccess) {
		NetLog.Log.d ("GameManager.APIEventHandler...", iSender, iSuccess, UserSaveType, ExitGameCallAPIIndex);
		Disabler.Instance.Hide ();
		
		if (iSender is APIUserSave) {
			switch (UserSaveType) {
			case USERSAVETYPE_EXIT:
				// Index初期化してNextを呼ぶ。
				ExitGameCallAPIIndex = -1;
				NextExitGameCallAPI();
				break;

			case USERSAVETYPE_RETRY:
				MyHP.Instance.FullRecover ();
				DecWaitFreeCount();
				break;

			case USERSAVETYPE_START:
				Disabler.Instance.Hide();
				StartGame();
				break;
			}

		} else if (iSender is APIPing) {
			if (iSuccess == true) {
				DungeonPlayDataManager.SaveDungeonPlayData();
				UserSaveType = USERSAVETYPE_START;
				APIUserSave.Exec ("GameManager.StartGame", this);
			}
		} else if (iSender is APIFriendList) {
			NextExitGameCallAPI();
		} else if (iSender is APIEventRanking) {
			NextExitGameCallAPI();
		} else if (iSender is APIEventFriendRanking) {
			NextExitGameCallAPI();
		} else if (iSender is APIEventSimulate) {
			APIEventReward.Exec(this, DungeonData.GetAreaIdOrParentAreaId(MyStatus.status.DungeonManager.GetSelectedDungeonData().areaId), 0);
		} else if (iSender is APIEventReward) {
			Disabler.Instance.Hide();
			OnSimulatedEventResultDelegate();
		}
	}

	/// <summary>
	/// Step 0 fetches event ranking only when APIInfo.Named is set; step 1 saves accessory data
	/// only if one was won. Skipped steps recurse straight on. Past the last step IsExitGameFlag is
	/// set and Update runs DoExitGame. The Disabler is shown at every step, including the last.
	/// </summary>
	private void NextExitGameCallAPI() {
		ExitGameCallAPIIndex++;
		NetLog.Log.d ("GameManager.NextExitGameCallAPI", ExitGameCallAPIIndex);
		Disabler.Instance.Show();
		switch(ExitGameCallAPIIndex) {
		case 0:
			if(APIInfo.Named == true) {
				APIEventRanking.Exec (this, 0, 0);
			} else {
				NextExitGameCallAPI();
			}
			break;

			
		case 1:
			if(IsGotAccessory == true) {
				UserAccessoryData.Instance.SaveAccessoryData(NextExitGameCallAPI);
			} else {
				NextExitGameCallAPI();
			}
			break;
		default:
			IsExitGameFlag = true;
			break;
		}
	}
	/// <summary>
	/// Set by accessory rewards from chests or first-clear rewards and by SetIsGotAccessory; read
	/// by exit step 1 and reset in InitializeGameManager.
	/// </summary>
	bool IsGotAccessory = false;
	public void SetIsGotAccessory(){
		IsGotAccessory = true;
	}

	/// <summary>
	/// Opens the pause dialog only when no dialog is open and the run is neither cleared nor over.
	/// </summary>
	public void ResumeGame() {
		if (DialogManager.Instance.DialogCount == 0 && IsGameClear == false && IsGameOver == false) {
			// ポーズダイアログ表示
			ShowPauseDialog();
		}
	}

	/// <summary>
	/// Difficulty tables are indexed by the selected difficulty, which must lie within each table;
	/// passing false returns a neutral 1.0.
	/// </summary>
	public float GetEnemyHPRate(bool iIsEnableHardModeStrongRate) {
		if(iIsEnableHardModeStrongRate == true) {
			return GameSettings.DIFFICULTY_ENEMY_HP_RATE [MyStatus.status.DungeonManager.GetSelectedDifficulty ()];
		} else {
			return 1.0f;
		}
	}

	public float GetEnemyAttackRate(bool iIsEnableHardModeStrongRate) {
		if(iIsEnableHardModeStrongRate == true) {
			return GameSettings.DIFFICULTY_ENEMY_ATTACK_RATE [MyStatus.status.DungeonManager.GetSelectedDifficulty ()];
		} else {
			return 1.0f;
		}
	}

	public float GetEnemyHealingRate(bool iIsEnableHardModeStrongRate) {
		if(iIsEnableHardModeStrongRate == true) {
			return GameSettings.DIFFICULTY_ENEMY_HEALING_RATE [MyStatus.status.DungeonManager.GetSelectedDifficulty ()];
		} else {
			return 1.0f;
		}
	}



	/// <summary>
	/// The coin, exp and CP rates always come from the difficulty tables, while the EP rate is
	/// fixed at 1.0.
	/// </summary>
	public float GetEnemyCoinRate() {
		return GameSettings.DIFFICULTY_ENEMY_COIN_RATE [MyStatus.status.DungeonManager.GetSelectedDifficulty ()];
	}
	
	public float GetEnemyEpRate() {
		return 1.0f;
	}
	
	public float GetEnemyExpRate() {
		return GameSettings.DIFFICULTY_ENEMY_EXP_RATE [MyStatus.status.DungeonManager.GetSelectedDifficulty ()];
	}

	public float GetCpRate(){
		return GameSettings.DIFFICULTY_CP_RATE [MyStatus.status.DungeonManager.GetSelectedDifficulty ()];
	}
	
	/// <summary>
	/// Board indexes are row-major: if BLOCKCOUNT_X were 6, index 13 maps to x 1, y 2.
	/// </summary>
	public int GetIDXByIndex(int iIndex) {
		return iIndex % GameSettings.BLOCKCOUNT_X;
	}
	
	public int GetIDYByIndex(int iIndex) {
		return iIndex / GameSettings.BLOCKCOUNT_X;
	}

	/// <summary>
	/// True when no blocking action is pending.
	/// </summary>
	public bool GetIsFree() {
		return (WaitFreeCount <= 0);
	}

	private bool LastDownObjectIsFeverButton;

	private bool LastDownObjectIsShimobeIcon;
	
	/// <summary>
	/// Values for UserSaveType, read by APIEventHandler.
	/// </summary>
	private const int USERSAVETYPE_EXIT  = 0;
	private const int USERSAVETYPE_RETRY = 1;
	private const int USERSAVETYPE_START = 2;

	/// <summary>
	/// Rewards collected during a run, restored from play data when continuing. The constructor
	/// leaves Chests null, so Initialize must run before chests are added or summed, unless the
	/// object came from saved data.
	/// </summary>
	public class GOT_DATA
	{
		public int ClearCount;
		public bool IsGetStar;
		public int ClearPoint;
		public int Coin;		// ゴールド
		public int Gem;
		public int Energy;		// スタミナ
		public int Exp;			// シモベ経験値
		public List<EnemyData.ENEMY_CHEST> Chests;

		public GOT_DATA ()
		{

		}

		/// <summary>
		/// Enemy clear points when iBattleReward is set, plus the dungeon's clear point reward when
		/// iStageReward is set; iClearCount is only logged.
		/// </summary>
		public int GetSumClearPoint (bool iBattleReward, bool iStageReward, int iClearCount)
		{
			int n1 = iBattleReward == true ? ClearPoint : 0;

			int n2 = iStageReward == true ? MyStatus.status.DungeonManager.GetSelectedDungeonData ().reward.clearPoint : 0;

			int n3 = 0;
			NetLog.Log.i ("GameManager.GetSumClearPoint:n1:n2:n3", n1, n2, n3, iBattleReward, iStageReward, iClearCount);
			return n1 + n2 + n3;
		}
		
		/// <summary>
		/// Battle part is ClearPoint plus type 6 chest values, or ClearPoint alone; the stage part
		/// adds the dungeon's clear point. The sum is multiplied by RPBoost when above 1.0 and
		/// truncated: 100 + 20 + 30 = 150 with RPBoost 1.5 gives 225.
		/// </summary>
		public int GetSumEventPoint (bool iBattleReward, bool iStageReward, int iClearCount)
		{
			int n1 = iBattleReward == true ? ClearPoint + GetSumChestValue (6) : ClearPoint;
			
			int n2 = iStageReward == true ? MyStatus.status.DungeonManager.GetSelectedDungeonData ().reward.clearPoint : 0;
			
			// 初回ランキング報酬
			int n3 = 0;
			
			NetLog.Log.i ("GameManager.GetSumEventPoint:n1:n2:n3", n1, n2, n3, iBattleReward, iStageReward, iClearCount);
			return (int) GetFirstClearValue (n1 + n2) + n3;
		}

		/// <summary>
		/// Enemy coins plus the stage coin, adjusted by coinplus effects. Type 1 chest values are
		/// then added when iBattleReward is set, plus the first-clear coin reward. A negative total
		/// becomes 0.
		/// </summary>
		public int GetSumCoin (bool iBattleReward, bool iStageReward, int iClearCount)
		{
			int stageCoin = MyStatus.status.DungeonManager.GetSelectedDungeonData ().reward.coin;

			int n1 = Coin + (iStageReward == true ? stageCoin : 0);
			n1 = (int)ShimobeManager.Instance.GetEffectedValueByFeatureEffectType (-1, "coinplus", "", n1);
			NetLog.Log.i ("GameManager.GetSumExp:coin(enemy)", this.Coin, "coin(stage)", stageCoin, "coin(effected:stageAndEnemy)", n1);

			n1 = iBattleReward == true ? n1 + GetSumChestValue (1) : n1;

			int n2 = 0;
			
			int n3 = GetFirstClearReward (1, iClearCount);
			
			// 難易度の補正をいれる
			float diffCoinRate = SystemSettings.GetCoinRatioByDificulty ();
			n2 = (int)((float)n2 * diffCoinRate);
			
			NetLog.Log.i ("GameManager.GetSumCoin:n1:n2:n3", n1, n2, n3, iBattleReward, iStageReward, iClearCount);
			
			int ret = n1 + n2 + n3;
			if (ret < 0) {
				ret = 0;
			}
			return ret;
		}

		/// <summary>
		/// Built like GetSumCoin with expplus effects, type 5 chests and the first-clear type 5
		/// reward. The total is raised to at least 1 before the category 121 boost, so an empty run
		/// with a boost of 1.5 yields (int)1.5 = 1.
		/// </summary>
		public int GetSumExp (bool iBattleReward, bool iStageReward, int iClearCount)
		{
			int stageExp = MyStatus.status.DungeonManager.GetSelectedDungeonData ().reward.exp;
			int n1 = Exp + (iStageReward == true ? stageExp : 0);
			n1 = (int)ShimobeManager.Instance.GetEffectedValueByFeatureEffectType (-1, "expplus", "", n1);
			NetLog.Log.i ("GameManager.GetSumExp:exp(enemy)", this.Exp, "exp(stage)", stageExp, "exp(effected:stageAndEnemy)", n1);

			n1 = iBattleReward == true ? n1 + GetSumChestValue  (5) : n1;
			
			int n2 = 0;
			
			int n3 = GetFirstClearReward (5, iClearCount);
			
			// 難易度の補正をいれる
			float diffExpRate = SystemSettings.GetShimobeExpRatioByDificulty ();
			n2 = (int)((float)n2 * diffExpRate);

			float val = GameManager.Instance.GetSelectedBoostItemByItemCategoryValue (121);

			NetLog.Log.i ("GameManager.GetSumExp:n1:n2:n3:ExpBoostValue:Result", n1, n2, n3, val, (int)((n1 + n2 + n3)*val), iBattleReward, iStageReward, iClearCount);
			int ret1 = n1 + n2 + n3;
			if (ret1 < 1) {
				ret1 = 1;
			}
			return (int) ((float) ret1 * val);
		}
		
		/// <summary>
		/// Gem plus type 2 chests on a battle reward, plus first-clear gems; there is no stage
		/// part.
		/// </summary>
		public int GetSumGem (bool iBattleReward, bool iStageReward, int iClearCount)
		{
			int n1 = iBattleReward == true ? Gem + GetSumChestValue (2) : Gem;
			
			int n2 = iStageReward == true ? 0 : 0;
			int n3 = GetFirstClearReward (2, iClearCount);
			
			NetLog.Log.i ("GameManager.GetSumGem:n1:n2:n3", n1, n2, n3, iBattleReward, iStageReward, iClearCount);
			
			return n1 + n2 + n3;
		}

		/// <summary>
		/// Energy plus type 4 chests on a battle reward, plus first-clear energy; there is no stage
		/// part.
		/// </summary>
		public int GetSumEnergy (bool iBattleReward, bool iStageReward, int iClearCount)
		{
			int n1 = iBattleReward == true ? Energy + GetSumChestValue (4) : Energy;
			
			int n2 = iStageReward == true ? 0 : 0;
			int n3 = GetFirstClearReward (4, iClearCount);
			
			NetLog.Log.i ("GameManager.GetSumEnergy:n1:n2:n3", n1, n2, n3, iBattleReward, iStageReward, iClearCount);
			
			return n1 + n2 + n3;
		}

		//受け取った数値h永久補正の数値をかけて返す
		private float GetFirstClearValue(int iBaseNum){

			// An RPBoost at or below 1.0 leaves the value unchanged, so it can only raise points.
			float _value = iBaseNum;

			if (MyStatus.status.DungeonManager.RPBoost > 1.0f) {
				_value *= MyStatus.status.DungeonManager.RPBoost;
			}

			return _value;

		}
		
		/// <summary>
		/// Returns the first-clear reward value only when its id is non-zero and its type matches
		/// iType. A clear count of 0 finds no reward and gives 0.
		/// </summary>
		private int GetFirstClearReward (int iType, int iClearCount)
		{
			DungeonData.FIRSTREWARD firstReward = null;
			
			// 初回クリヤーチェック
			if (iClearCount == 1) { // 1度目のクリアー
				firstReward = MyStatus.status.DungeonManager.GetSelectedDungeonData ().firstReward;
			} else if (iClearCount >= 2) { // 2度目以降
				firstReward = SystemSettings.GetFirstRewardByDificulty (iClearCount - 1);
			}
			
			if (firstReward != null) {
				if (firstReward.id != 0) {
					if (firstReward.type == iType) {
						return firstReward.value;
					}
				}
			}
			
			return 0;
		}
		
		/// <summary>
		/// Sums the value of every chest of the given type; 0 when none match.
		/// </summary>
		private int GetSumChestValue (int iType)
		{
			int ret = 0;
			
			for (int i = 0; i < Chests.Count; i++) {
				if (Chests [i].type == iType) {
					ret += Chests [i].value;
				}
			}

			return ret;
		}

		/// <summary>
		/// Clears only enemy coin and exp; chests, gems, energy and clear points stay.
		/// </summary>
		public void InitializeForRetry() {
			Coin = 0;
			Exp = 0;
		}

		public void Initialize() {
			ClearCount = 0;
			IsGetStar = false;
			ClearPoint = 0;
			Coin = 0;
			Gem = 0;
			Energy = 0;
			Exp = 0;
			Chests = new List<EnemyData.ENEMY_CHEST> ();
		}
	}

	/// <summary>
	/// Callback types for the end of InitializeGameManager, for OnInitializedOneGameManagerDelegate
	/// and for the event simulation.
	/// </summary>
	public delegate void OnInitializedGameManager();
	public delegate void OnInitializedOneGameManager();
	public delegate void OnSimulatedEventResult();
}
