/*
 * Runs scripted tutorial and scenario overlays on top of the game: speech balloons, a dimmed
 * background with a cut-out hole, a pointing finger, block-path arrows and choice buttons.
 * Initialize(string) parses the JSON master, which must happen before any Play or lookup, since
 * those read ScenarioMaster. The Play overloads turn an id into its chain of Next-linked entries,
 * skip entries already cleared, and queue them in ScenarioDatas. ShowNextScenario takes the front
 * entry and starts its asset loads, counted in WaitLoaindTextureForStartScenario. StartScenario
 * runs once that count falls to zero, fades in and hands off to OnEndFadeAnimation to type the
 * current message page. Taps (OnClickStage) and game events (Act) call EndScenario, which records
 * Clear ids and then moves to the next page or the next entry; with the queue empty it fades out,
 * and Hide fires the OnPlayed callback once.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// MonoBehaviour that owns the scenario overlay; Instance is assigned in Start, so Instance is null
/// until this component's Start has run.
/// </summary>
public class Scenario : MonoBehaviour {

    #region

    /// <summary>
    /// Value holder for a rectangle (X, Y, W, H) plus two flags; Init returns every field to zero
    /// or false, the same state as default(CollisionHoleData).
    /// </summary>
    public struct CollisionHoleData {
        public float X;
        public float Y;
        public float W;
        public float H;
        public bool isDebugView;
        public bool isColNext;

        public CollisionHoleData(float iX, float iY, float iW, float iH, bool iIsDebugView, bool iIsColNext) {
            X = iX;
            Y = iY;
            W = iW;
            H = iH;
            isDebugView = iIsDebugView;
            isColNext = iIsColNext;
        }

        /// <summary>
        /// Resets the struct in place; because this is a struct, calling it on a copy leaves the
        /// original unchanged.
        /// </summary>
        public void Init() {
            X = 0f;
            Y = 0f;
            W = 0f;
            H = 0f;
            isDebugView = false;
            isColNext = false;
        }
    }

    #endregion
    /// <summary>
    /// Set in Start rather than Awake, so code that runs before this object's Start sees null.
    /// </summary>
    public static Scenario Instance { get; private set; }

    /// <summary>
    /// True from Show until EndScenario or Hide clears it; ShowNextScenario returns at once while
    /// it is true, and PlayScenario refuses to start anything while it is true.
    /// </summary>
    public bool IsShow { get; private set; }

    public delegate void OnLoadedTextData(string iTextData);
    public OnLoadedTextData onLoadedTextData { get; private set; }

    public delegate void OnLoadedOneCharacters();
    public OnLoadedOneCharacters OnLoadedOneCharactersDelegate { get; private set; }

    public delegate void OnLoadedAllCharacters();
    public OnLoadedAllCharacters OnLoadedAllCharactersDelegate { get; private set; }

    /// <summary>
    /// Values passed as iActionType to Act; each one is checked against the matching field of the
    /// current entry's NEXT_TRIGGER.
    /// </summary>
    public const string ACTTYPE_BUTTONCLICK = "ButtonClick";
    public const string ACTTYPE_DELETEDBLOCK = "DeletedBlock";
    public const string ACTTYPE_SHOWNSHIMOBEINFO = "ShownShimobeInfo";
    public const string ACTTYPE_DONESPSKILL = "DoneSpSkill";
    public const string ACTTYPE_STARTFEVER = "StartFever";

    /// <summary>
    /// Keys accepted by PlayScenario; each case there reads the TUTORIAL_DATA array with the
    /// matching field name, so adding a scene needs a constant, a TUTORIAL_DATA field and a switch
    /// case.
    /// </summary>
    public const string SCENE_GAME_START = "GameStart";
    public const string SCENE_GAME_MYTURN = "GameMyTurn";
    public const string SCENE_GAME_CLEAR = "GameClear";
    public const string SCENE_AREASELECTED = "AreaSelected";
    public const string SCENE_GAME_SHOWNENEMYINFO = "GameShownEnemyInfo";
    public const string SCENE_GAME_GOTCHEST = "GameGotChest";
    public const string SCENE_GAME_GOTREWARD = "GameGotReward";
    public const string SCENE_GAME_GOTEXP = "GameGotExp";
    public const string SCENE_MAIN = "Main";
    public const string SCENE_V2MAIN = "V2Main";
    public const string SCENE_MAIN_AFTERFIRSTCLEARED = "MainAfterFirstCleared";
    public const string SCENE_MAIN_AFTERFIRSTCLEAREDDUNGEON = "MainAfterFirstClearedDungeon";
    public const string SCENE_DUNGEONMAP = "DungeonMap";
    public const string SCENE_DUNGEONMAPSELECTOR = "DungeonMapSelector";
    public const string SCENE_DUNGEONCONFIRM = "DungeonConfirm";
    public const string SCENE_RANKINFO = "RankInfo";
    public const string SCENE_ENERGYSHOP = "EnergyShop";
    public const string SCENE_SHIMOBEMAIN = "ShimobeMain";
    public const string SCENE_SHIMOBEMAIN_AFTERGACHA = "ShimobeMainAfterGacha";
    public const string SCENE_SHIMOBEMAIN_AFTERGACHA_AND_DAPPI = "ShimobeMainAfterGachaAndDappi";
    public const string SCENE_SHIMOBESELECTOR = "ShimobeSelector";
    public const string SCENE_GOTSTAR = "GotStar";
    public const string SCENE_DAPPI = "Dappi";
    public const string SCENE_RANKUP = "RankUp";
    public const string SCENE_FRIENDRANKING = "FriendRanking";
    public const string SCENE_GLOBALRANKING = "GlobalRanking";
    public const string SCENE_HARDMODE = "HardMode";
    public const string SCENE_HARDMODE_DISABLED = "HardModeDisabled";
    public const string SCENE_CLEAREDKEYDUNGEON = "CleardKeyDungeon";
    public const string SCENE_URGENCYDIALOG = "UrgencyDialog";
    public const string SCENE_TICKETGACHA = "TicketGacha";
    public const string SCENE_GACHADETAIL = "GachaDetail";
    public const string SCENE_DAPPIOK_ATBATTLE1 = "DappiOKAtBattle1";
    public const string SCENE_DAPPIOK_ATBATTLE2 = "DappiOKAtBattle2";
    public const string SCENE_DAPPIOK_ATUSEEXPSTONE = "DappiOKAtUseExpStone";
    public const string SCENE_DAPPIINFO = "DappiInfo";
    public const string SCENE_ITEMLIST = "ItemList";
    public const string SCENE_GACHAMAXCONFLICT = "GachaMaxConflict";
    public const string SCENE_GACHACONFLICT = "GachaCOnflict";
    public const string SCENE_DREW_GACHA = "DrewGacha";
    public const string SCENE_CHALLENGEDUNGEON = "ChallengeDungeon";
    public const string SCENE_ANGRY = "Angry";
    public const string SCENE_WEAKPOINT = "WeakPoint";
    public const string SCENE_USEEXPSTONE = "UseExpStone";
    public const string SCENE_USEPLUS = "UsePlus";
    public const string SCENE_INVALIDSICKSHIELD = "InvalidSickShield";
    public const string SCENE_BARRIER = "Barrier";
    public const string SCENE_ITEMEXCHANGE = "ItemExchange";
    public const string SCENE_EPEVENT = "EPEvent";
    public const string SCENE_DPEVENT = "DPEvent";
    public const string SCENE_EXPEVENT = "ExpEvent";

    private const bool IS_SHOW_DEBUG_COLLISION_HOLE = true;

    /// <summary>
    /// Two-letter prefixes checked against the first two characters of SCENARIO_DATA.Se; a match
    /// routes the sound to VoiceManager instead of SoundManager. The comparison is case-sensitive.
    /// </summary>
    private static List<string> VOICE_W2 = new List<string>() { "al", "cr", "em", "er", "fi", "mr", "rl", "rv", "yz"};
    /// <summary>
    /// Stage0 and Stage1 take turns: ShowNextScenario loads each new entry's images into the stage
    /// not shown last time, and StartScenario frees the other one, so the old picture can stay
    /// visible while the new one loads.
    /// </summary>
    [SerializeField]
    private Stage Stage0;
    /// <summary>
    /// Second of the two alternating stages; see Stage0.
    /// </summary>
    [SerializeField]
    private Stage Stage1;
    /// <summary>
    /// 吹き出しのアニメーター 
    /// </summary>
    [SerializeField]
    private Animator BalloonAnimator;
    /// <summary>
    /// 吹き出し
    /// </summary>
    [SerializeField]
    private ImageSwitcher BalloonS;
    /// <summary>
    /// 吹き出し（大）
    /// </summary>
    [SerializeField]
    private ImageSwitcher BalloonL;
    /// <summary>
    /// バルーン画像
    /// </summary>
    [SerializeField]
    private TextureLoader BalloonSCharacter;

    /// <summary>
    /// 吹き出しメッセージ
    /// </summary>
    [SerializeField]
    private Text BalloonSMessage;
    /// <summary>
    /// 吹き出しメッセージ（大）
    /// </summary>
    [SerializeField]
    private Text BalloonLMessage;
    /// <summary>
    /// 吹き出しメッセージのタイプフェイスアニメーター
    /// </summary>
    [SerializeField]
    private TypefaceAnimator BalloonSMessageYFA;
    /// <summary>
    /// 吹き出しメッセージ（大）のタイプフェイスアニメーター
    /// </summary>
    [SerializeField]
    private TypefaceAnimator BalloonLMessageYFA;
    /// <summary>
    /// 背景 (Sprite / 白一色で 8分割されたもの)
    /// </summary>
    [SerializeField]
    private Sprite BgSpriteWhite8;
    /// <summary>
    /// 背景 (Sprite / 円くくり)
    /// </summary>
    [SerializeField]
    private Sprite BgSpriteHoleCircle;
    /// <summary>
    /// 背景 (Sprite / 四角くくり)
    /// </summary>
    [SerializeField]
    private Sprite BgSpriteHoleSquare;
    /// <summary>
    /// シナリオ画面全体
    /// </summary>
    [SerializeField]
    private GameObject ScenarioObject;
    /// <summary>
    /// メッセージの最終位置の表示を知らせるオブジェクト
    /// </summary>
    [SerializeField]
    private GameObject Indicator;
    /// <summary>
    /// 指（親）
    /// </summary>
    [SerializeField]
    private GameObject Finger;
    /// <summary>
    /// 指（右下に配置する絵柄）
    /// </summary>
    [SerializeField]
    private GameObject Finger0;
    /// <summary>
    /// 指（左下に配置する絵柄）
    /// </summary>
    [SerializeField]
    private GameObject Finger1;
    /// <summary>
    /// くり抜きのインスタンス
    /// </summary>
    [SerializeField]
    private GameObject Bg;
    /// <summary>
    /// くり抜き部分の画像のインスタンス
    /// </summary>
    [SerializeField]
    private GameObject Bg_c;
    /// <summary>
    /// 左の背景のインスタンス
    /// </summary>
    [SerializeField]
    private GameObject Bg_l;
    /// <summary>
    /// 上の背景のインスタンス
    /// </summary>
    [SerializeField]
    private GameObject Bg_t;
    /// <summary>
    /// 右の背景のインスタンス
    /// </summary>
    [SerializeField]
    private GameObject Bg_r;
    /// <summary>
    /// 下の背景のインスタンス
    /// </summary>
    [SerializeField]
    private GameObject Bg_b;
    /// <summary>
    /// くり抜き当たり領域を示す半透明の四角
    /// </summary>
    [SerializeField]
    private Image CollisionRect;
    /// <summary>
    /// くり抜き当たり領域を示すくり抜きのインスタンス
    /// </summary>
    [SerializeField]
    private Image Collision_c;
    /// <summary>
    /// くり抜き当たり領域を左に分割したもの
    /// </summary>
    [SerializeField]
    private Image Collision_l;
    /// <summary>
    /// くり抜き当たり領域を右に分割したもの
    /// </summary>
    [SerializeField]
    private Image Collision_r;
    /// <summary>
    /// くり抜き当たり領域を上に分割したもの
    /// </summary>
    [SerializeField]
    private Image Collision_t;
    /// <summary>
    /// くり抜き当たり領域を下に分割したもの
    /// </summary>
    [SerializeField]
    private Image Collision_b;
    /// <summary>
    /// 背景の白の切り替えを担当するインスタンス
    /// </summary>
    [SerializeField]
    private Image Fade;
    /// <summary>
    /// 選択肢のインスタンス
    /// </summary>
    [SerializeField]
    private GameObject SelectionButton;
    /// <summary>
    /// 選択肢ボタン
    /// </summary>
    [SerializeField]
    private SGButtonEx[] SelectionButtons;
    /// <summary>
    /// ScenarioObject 全体を fade in/out させるために必要
    /// </summary>
    [SerializeField]
    private CanvasGroup ScenarioCanvasGroup;
    /// <summary>
    /// Skipボタン
    /// </summary>
    [SerializeField]
    private SGButtonEx SkipButton;
    /// <summary>
    /// シナリオ画面に対応するステージに保障する指座標系の位置を表す定数
    /// </summary>
    private static Vector3 ATTACHSTAGE_SHOW_POS = new Vector3(0f, 0f, 0f);
    /// <summary>
    /// シナリオ画面に対応するステージに保障しない指座標系の位置を表す定数
    /// </summary>
    private static Vector3 ATTACHSTAGE_HIDE_POS = new Vector3(-1280f*2, 0f, 0f);
    private static Vector2 REVERSE_SCALE =  new Vector2(-1f,1f);
    /// <summary>
    /// Root of the JSON mapped by Initialize(string); JsonMapper fills these fields by name, so
    /// renaming a field breaks loading of the matching key.
    /// </summary>
    public class SCENARIO_MASTER {
        public TUTORIAL_DATA tutorialData;
        public SCENARIO_DATA[] scenarioDatas;
        public TUTORIAL_DUNGEON_DATA[] tutorialDungeonData;
    }
    /// <summary>
    /// Per-scene candidate lists of starting scenario ids. Play(int[]) tries each list in order and
    /// plays the first id whose checks pass. The three FirstClear* values are single ids, SickBlock
    /// is indexed by sick type in PlaySickBlockScenario, and SceneScenarios maps free-form scene
    /// names for PlaySceneScenario.
    /// </summary>
    public class TUTORIAL_DATA {
        public int FirstClearTutorialId;
        public int FirstClearRailedTutorialId;
        public int FirstClearErrorId;
        public int[] GameStart;
        public int[] GameMyTurn;
        public int[] GameClear;
        public int[] AreaSelected;
        public int[] GameShownEnemyInfo;
        public int[] GameGotChest;
        public int[] GameGotReward;
        public int[] GameGotExp;
        public int[] Main;
        public int[] V2Main;
        public int[] MainAfterFirstCleared;
        public int[] MainAfterFirstClearedDungeon;
        public int[] DungeonMap;
        public int[] DungeonMapSelector;
        public int[] DungeonConfirm;
        public int[] RankInfo;
        public int[] EnergyShop;
        public int[] ShimobeMain;
        public int[] ShimobeMainAfterGacha;
        public int[] ShimobeMainAfterGachaAndDappi;
        public int[] ShimobeSelector;
        public int[] GotStar;
        public int[] Dappi;
        public int[] RankUp;
        public int[] FriendRanking;
        public int[] GlobalRanking;
        public int[] HardMode;
        public int[] HardModeDisabled;
        public int[] CleardKeyDungeon;
        public int[] UrgencyDialog;
        public int[] SickBlock;
        public int[] Bomb;
        public int[] RainbowBlock;
        public int[] TicketGacha;
        public int[] GachaDetail;
        public int[] DappiOKAtBattle1;
        public int[] DappiOKAtBattle2;
        public int[] DappiOKAtUseExpStone;
        public int[] DappiInfo;
        public int[] ItemList;
        public int[] GachaMaxConflict;
        public int[] GachaConflict;
        public int[] DrewGacha;
        public int[] ChallengeDungeon;
        public int[] Angry;
        public int[] WeakPoint;
        public int[] UseExpStone;
        public int[] UsePlus;
        public int[] InvalidSickShield;
        public int[] Barrier;
        public int[] ItemExchange;
        public int[] EPEvent;
        public int[] DPEvent;
        public int[] ExpEvent;
        public SCENE_SCENARIO[] SceneScenarios;
    }

    /// <summary>
    /// One name-to-ids pair read by GetSceneScenarios; the first pair whose SceneName matches wins.
    /// </summary>
    public struct SCENE_SCENARIO {
        public string SceneName;
        public int[] Scenario;
    }

    /// <summary>
    /// One overlay screen. Play(int) follows Next from a starting id to build the chain that is
    /// queued, and each entry may hold several message pages that EndScenario steps through before
    /// the next entry is shown.
    /// </summary>
    public class SCENARIO_DATA {
        public int ScenarioId; // シナリオ画面ID
        public int DungeonId; // ダンジョンID
        /// <summary>
        /// 0 ends the chain. Any other value is looked up by ScenarioId in the master and appended
        /// after this entry.
        /// </summary>
        public int Next;     // 次のシナリオ画面ID
        /// <summary>
        /// Checked only for the first entry of an array in PlayWithArray; the whole chain is
        /// skipped unless every id listed here is already cleared.
        /// </summary>
        public int[] KeyTriggers;
        /// <summary>
        /// 0 hides the dim overlay; 1, 2 and 3 choose the sprite in SetBG, and any other nonzero
        /// value shows the overlay with whatever sprite was set last.
        /// </summary>
        public int BgType;   // 背景種類
        public bool IsRepeat;  // リピート再生するか
        public IMAGE_OBJ[] Images;
        /// <summary>
        /// Passed to ImageSwitcher.ChangeImage to pick the balloon art and compared with
        /// (int)BALLOON_TYPE.angry to choose the pop-in easing.
        /// </summary>
        public int Balloon;   // 吹き出しタイプ
        /// <summary>
        /// Empty or null selects the large balloon with no character; any other value selects the
        /// small balloon and is loaded through URLs.GetScenarioImagesURL before the entry can
        /// start.
        /// </summary>
        public string BalloonImg;   // 吹き出し画像
        public Vector2 BalloonPos;  // 吹き出し位置
        /// <summary>
        /// Pages of text; each tap or trigger in EndScenario moves to the next page, and Play
        /// rewrites literal backslash-n sequences into real newlines.
        /// </summary>
        public string[] Message;  // メッセージ群
        /// <summary>
        /// Hole cut out of the dimmed background, centred on x,y with full width w and height h;
        /// applied only on the first page of an entry.
        /// </summary>
        public SCENARIO_HOLE BgHole;   // 背景くり抜き
        /// <summary>
        /// Tap area tested by CheckCollision and drawn by SetCollisionHole.
        /// </summary>
        public SCENARIO_HOLE CollisionHole;   // くり抜き当たり判定
        public SCENARIO_FINGER Finger;  // 指
        public string Se;  // SE再生
        /// <summary>
        /// Null, or all fields at their "none" values, means a plain tap on the stage advances;
        /// otherwise only the matching Act call advances.
        /// </summary>
        public NEXT_TRIGGER NextTrigger;  // 次のシナリオの条件
        public SCENARIO_BLOCKARROW[] BlockArrow;  // 消しパズルの矢印情報
        /// <summary>
        /// Ids marked cleared when this entry ends normally or is dropped by the skip button.
        /// </summary>
        public int[] Clear;  // クリア扱いにするシナリオID
        public string Retention;  // Retention用のID
        public string FTE;  // FTE用のID
        public string BGM;  // BGM
        public string BG;  // BG
        /// <summary>
        /// When true, the first page goes through the white fade: in to full white, stage swap,
        /// then back out.
        /// </summary>
        public bool Fade;  // フェードの有無
        /// <summary>
        /// When present, the choice panel is shown, the skip button is hidden and stage taps are
        /// ignored until OnPressSelectionButton is called.
        /// </summary>
        public SELECTION_BUTTON[] Buttons;  // 選択肢
        public string EndMessage; // シナリオが終了した後に表示するメッセージ
        /// <summary>
        /// When true, StartScenario parks the entry until InitializedScene is called.
        /// </summary>
        public bool waitScenario;  // 次のシナリオを再生する前に、シーンが初期化されるまで待つかどうか
        /// <summary>
        /// Handled by the switch in StartScenario; only "fullspgauge" and "addskillblock3" do
        /// anything.
        /// </summary>
        public string Opt;  // 汎用
    }
    /// <summary>
    /// One choice; pressing it ends the current entry and plays ScenarioId as a new chain.
    /// </summary>
    public class SELECTION_BUTTON {
        public string Label;  // ラベル名
        public int ScenarioId;  // 遷移先シナリオID
    }
    /// <summary>
    /// キャラクターの表示に使用する
    /// </summary>
    public class IMAGE_OBJ {
        /// <summary>
        /// Image data handed to Stage.LoadImages together with SCENARIO_DATA.BG.
        /// </summary>
        public string name;  // 画像名
        public Vector2 pos;  // 位置
        public float scale;  // 拡大
    }
    /// <summary>
    /// Each field has a "no trigger" value: ButtonName null, DeletedBlock 0, StartFever false, and
    /// -1 for ShownShimobeInfo and DoneSpSkill, because 0 is a valid value for those two.
    /// GetNextTriggerIsNull tests exactly these values.
    /// </summary>
    public class NEXT_TRIGGER {
        public string ButtonName;     // ButtonNameの名前と同じボタンをクリックされた場合に、次のシナリオに移る
        /// <summary>
        /// Exact chain length that IsDeletableWithTutorial requires; 0 means this trigger is not
        /// used.
        /// </summary>
        public int DeletedBlock;
        public int ShownShimobeInfo = -1;
        public int DoneSpSkill = -1;
        /// <summary>
        /// When true, an ACTTYPE_STARTFEVER call ends the entry.
        /// </summary>
        public bool StartFever;
    }
    /// <summary>
    /// クリック当たり
    /// </summary>
    public class SCENARIO_HOLE {
        /// <summary>
        /// x and y are the centre; w and h are the full size, so the hole spans x - w/2 to x + w/2
        /// horizontally.
        /// </summary>
        public int x;  // 位置
        public int y;  // 位置
        public int w;  // 辺の長さ
        public int h;  // 辺の長さ
        /// <summary>
        /// Shows Collision_c only when true; SetCollisionHole turns it off otherwise.
        /// </summary>
        public bool isColNext;  //クリック当たり情報を更新する
    }
    /// <summary>
    /// 表示される指
    /// </summary>
    public class SCENARIO_FINGER {
        /// <summary>
        /// Position in the overlay's local space and rotation in degrees; a rotation from 0 to 180
        /// inclusive selects the Finger1 art in InitializeFinger.
        /// </summary>
        public int x;  // 位置
        public int y;  // 位置
        public float rot;  // 回転
    }

    /// <summary>
    /// Per-dungeon setup data returned by GetTutorialDungeonDataByDungeonId; this class does not
    /// read its contents.
    /// </summary>
    public class TUTORIAL_DUNGEON_DATA {
        public int dungeonId;
        public int[] colorBlocks;
        public int[][] objectPos;
        public int[][] meteoPos;
        public int[][] skillblockPos;
        public int[] feverblockIndex;
        public int[] collectfeverblockIndex;
    }

    /// <summary>
    /// Grid cell indices, not pixels: InitializeBlockArrow multiplies them by 100 and adds
    /// GameManager.BLOCK_POS, and IsDeletableWithTutorial compares them with ColorBlock.IdX and
    /// IdY.
    /// </summary>
    public class SCENARIO_BLOCKARROW {
        public int x;
        public int y;
    }

    /// <summary>
    /// シナリオ画面表示中に保持する画面に関するステータス
    /// </summary>
    private Stage CurrentStage;

    /// <summary>
    /// シナリオデータ群
    /// </summary>
    private List<SCENARIO_DATA> ScenarioDatas;
    /// <summary>
    /// 表示中のシナリオ
    /// </summary>
    private SCENARIO_DATA CurrentScenarioData;
    /// <summary>
    /// 直前に表示したシナリオ
    /// </summary>
    private SCENARIO_DATA LastScenarioData;

    /// <summary>
    /// Json形式のデータ
    /// </summary>
    private SCENARIO_MASTER ScenarioMaster;
    /// <summary>
    /// Number of asset loads still pending for the entry being started. ShowNextScenario adds one
    /// before each request (small-balloon character, BGM, stage images) and each callback takes one
    /// off; for example, a small balloon with a BGM gives 3, and StartScenario runs when the third
    /// callback brings the count to 0.
    /// </summary>
    private int WaitLoaindTextureForStartScenario;

    public delegate void OnPlayed();
    /// <summary>
    /// Holds a single callback, not a list: Play replaces it when given a non-null one, AddOnPlayed
    /// always replaces it, and Hide clears it before invoking it.
    /// </summary>
    private OnPlayed OnPlayedDelegate;
    private List<string> CharacterTypes;

    // 表示中のメッセージ ページ番号
    private int CurrentMessageIndex;
    // 最終位置の表示を知らせるオブジェクトの表示が開始されるまでに待つ残りフレーム数
    private int IndicatorVisibleWaitCount;
    // 直前に表示したSCENARIO_DATA.BG（"W1-100-1"など）を保持する配列（前回と異なる表示名が指定された時にフェードする処理になるので）
    private static List<string> LastBGNames;
    private static Image LoadedBg;
    // 真っ白画面のフェードインが終わったかどうか
    private bool IsEndWhiteFade;
    // 何らかのフェードが発動中にTrue
    private bool IsFading;
    // ぴこぴこ表示を行う際に元のメッセージを保持する変数
    private string CurrentMessage;
    // ぴこぴこ表示を行う元
    private Text CurrentMessageTarget;
    // ぴこぴこ表示を行う際に参照されるタイプフェイスアニメーター
    private TypefaceAnimator CurrentMessageTargetTFA;
    // ぴこぴこ表示中は true
    private bool IsShowingMessage;
    // でかい吹き出しと画面切り替えを行う際に、[SceneInitializedEvent] を受けて開始する機能のための bool
    private bool IsWaitingSceneInitialized;
    /// <summary>
    /// Marks FirstClearTutorialId as cleared, which makes GetIsClearedFirstTutorial return true and
    /// lets RedrawSkipButton show the skip button.
    /// </summary>
    public void ForceClearFirstTutorial() {
        MyStatus.status.ClearScenario(new int[] { ScenarioMaster.tutorialData.FirstClearTutorialId });
    }
    /// <summary>
    /// Marks every id in the Main scene list as cleared, so PlayScenario(SCENE_MAIN) will find
    /// nothing left to play unless forced.
    /// </summary>
    public void ForceClearMainScenario() {
        MyStatus.status.ClearScenario(ScenarioMaster.tutorialData.Main);
    }
    /// <summary>
    /// Records exactly one of two fixed ids; the true branch writes the id that GetIsTakeOverV1Data
    /// reads back.
    /// </summary>
    public void ForceClearV2Initialized(bool iIsTakeOverV1Data) {
        if( iIsTakeOverV1Data ) {
            MyStatus.status.ClearScenario(new int[] { 80008 });
        } else {
            MyStatus.status.ClearScenario(new int[] { 80007 });
        }
    }
    /// <summary>
    /// Logs the cleared state of the fixed id and returns the same lookup.
    /// </summary>
    public bool GetIsTakeOverV1Data() {
        NetLog.Log.e("引き継がないシナリオをクリアしている？", MyStatus.status.GetIsCelardByScenarioId(80008));
        return MyStatus.status.GetIsCelardByScenarioId(80008);
    }
    /// <summary>
    /// Returns the cleared state unchanged; when asked, an uncleared result also queues the
    /// first-clear error scenario as a side effect, which Play skips if that scenario is already
    /// cleared.
    /// </summary>
    public bool GetIsClearedFirstTutorial(bool iIsPlayErrorScenario = false) {
        bool aIsClear = MyStatus.status.GetIsCelardByScenarioId(ScenarioMaster.tutorialData.FirstClearTutorialId);
        if (iIsPlayErrorScenario && aIsClear == false) {
            PlayFirstClearErrorScenario();
        }
        return aIsClear;
    }
    /// <summary>
    ///  敵を倒した時の初回ダメージ演出のためのシナリオ
    /// </summary>
    public bool GetIsClearedFirstRailedTutorial() {
        return MyStatus.status.GetIsCelardByScenarioId(ScenarioMaster.tutorialData.FirstClearRailedTutorialId);
    }
    /// <summary>
    /// クリア済みのシナリオを全てリセットする
    /// </summary>
    public void ResetAllClearedScenario() {
        MyStatus.status.ResetAllCelaredScenario();
    }
    /// <summary>
    ///  敵を倒した時の初回ダメージ演出のためのシナリオ
    /// </summary>
    public bool GetIsClearedOldFirstRailedTutorial() {
        return MyStatus.status.GetIsCelardByScenarioId(1701);
    }
    public bool GetIsPlayMainAfterFirstClearedScenario() {
        return false;
    }
    public bool GetIsPlayMainAfterFirstClearedDungeonScenario() {
        return false;
    }
    /// <summary>
    /// Uses the id-based Play without forcing, so the error scenario does not repeat once it has
    /// been cleared.
    /// </summary>
    public void PlayFirstClearErrorScenario() {
        Play( ScenarioMaster.tutorialData.FirstClearErrorId, false, false, null, false );
    }
    /// <summary>
    /// Gate for deleting a block chain while a tutorial step waits on it. No current entry, or no
    /// trigger, allows any chain. Otherwise the chain length must equal DeletedBlock, and if
    /// BlockArrow is set each block must match its arrow cell in the same order. Example:
    /// DeletedBlock 3 with arrows (0,0),(1,0),(2,0) accepts exactly those cells in that order and
    /// rejects the reversed path. iChainBlocks must hold at least iChainBlockCount entries.
    /// </summary>
    public bool IsDeletableWithTutorial(ColorBlock[] iChainBlocks, int iChainBlockCount) {
        if( CurrentScenarioData == null ) return true;
        if (GetNextTriggerIsNull()) return true;
        if( CurrentScenarioData.NextTrigger.DeletedBlock != iChainBlockCount ) return false;
        if( CurrentScenarioData.BlockArrow != null ) {
            if( CurrentScenarioData.BlockArrow.Length != iChainBlockCount ) return false;
            for( int i = 0; i < CurrentScenarioData.BlockArrow.Length; i++ ) {
                if (CurrentScenarioData.BlockArrow[i].x != iChainBlocks[i].IdX ||
                    CurrentScenarioData.BlockArrow[i].y != iChainBlocks[i].IdY) {
                    return false;
                }
            }
        }
        return true;

    }
    /// <summary>
    /// パネルを押さえつけるパズル画面を抜ける際など、指が不正がちなポイントに残ることがある時に明示的に指を隠すために利用する
    /// </summary>
    public void HideFinger() {
        // Hides only the finger; the balloon and overlay stay as they are.
        Finger.SetActive(false);
    }
    /// <summary>
    /// Routes game events to the current entry's trigger. Nothing happens while APIDisabler is
    /// shown or the current dialog is fatal. With no entry or no trigger, a button click ends the
    /// scenario unless the button name contains "Collision" or the call is a pre-call. A pre-call
    /// whose trigger matches only hides the finger and overlay, so the entry stays current until
    /// the matching non-pre call ends it. int.Parse throws on non-numeric iOpt for the two numeric
    /// types.
    /// </summary>
    public void Act(string iActionType, string iOpt, bool iIsPre = false) {
        if (APIDisabler.Instance.IsShow) return;
        if (DialogManager.Instance.Current != null) {
            BaseDialog aCurrentDialog = DialogManager.Instance.Current.GetComponent<BaseDialog>();
            if (aCurrentDialog.isFatal == true) return;
        }
        if (CurrentScenarioData == null) {
            if (iActionType == ACTTYPE_BUTTONCLICK) {
                if (iOpt.IndexOf("Collision") == -1 && iIsPre == false) {
                    EndScenario();
                }
            }
            return;
        }
        if (GetNextTriggerIsNull()) {
            if (iActionType == ACTTYPE_BUTTONCLICK) {
                if (iOpt.IndexOf("Collision") == -1 && iIsPre == false) {
                    EndScenario();
                }
            }
            return;
        }

        switch (iActionType) {
            case ACTTYPE_BUTTONCLICK: {
                if (CurrentScenarioData.NextTrigger.ButtonName == iOpt) {
                    if (iIsPre == false) EndScenario();
                    else HideScenario();
                }
                break;
            }
            case ACTTYPE_SHOWNSHIMOBEINFO: {
                if (CurrentScenarioData.NextTrigger.ShownShimobeInfo == int.Parse(iOpt)) {
                    if (iIsPre == false) EndScenario();
                    else HideScenario();
                }
                break;
            }
            case ACTTYPE_DONESPSKILL: {
                if (CurrentScenarioData.NextTrigger.DoneSpSkill == int.Parse(iOpt)) {
                    if (iIsPre == false) EndScenario();
                    else HideScenario();
                }
                break;
            }
            // The chain length is not compared here; IsDeletableWithTutorial does that comparison.
            // A pre-call falls through without effect.
            case ACTTYPE_DELETEDBLOCK: {
                if (iIsPre == false) {
                    if (iIsPre == false) EndScenario();
                    else HideScenario();
                }
                break;
            }
            case ACTTYPE_STARTFEVER: {
                if (CurrentScenarioData.NextTrigger.StartFever) {
                    if (iIsPre == false) EndScenario();
                    else HideScenario();
                }
                break;
            }
        }
    }
    /// <summary>
    /// Hides only the finger and overlay; CurrentScenarioData and IsShow keep their values, so a
    /// later Act or EndScenario still sees the entry.
    /// </summary>
    private void HideScenario() {
        HideFinger();
        Bg.SetActive(false);
    }
    /// <summary>
    /// くり抜きの辺りをクリックした時のハンドリング
    /// </summary>
    public void OnClickCollisionHole() {
        // Only logs.
        NetLog.Log.i("Scenario.OnClickCollisionHole");
    }
    /// <summary>
    /// 配列を指定してシナリオを再生する
    /// </summary>
    /// <returns>iScenarioDatasを実際に再生したかどうか</returns>
    /// <param name="iScenarioDatas">再生するシナリオ配列</param>
    /// <param name="iOnPlayed">シナリオが終了した時に受け取る delegate</param>
    public bool PlayWithArray(SCENARIO_DATA[] iScenarioDatas, OnPlayed iOnPlayed = null) {
        // Only the first entry's KeyTriggers are checked. Every entry is queued, but only the last
        // is passed iIsStart true and the callback, so the display starts once with everything
        // already queued. Example with three entries: Play(d0, null, false), Play(d1, null,
        // false), Play(d2, cb, true). The result is true for any non-empty array, even when
        // ShowNextScenario returns early because something is already showing.
        NetLog.Log.i("Scenario.PlayWithArray...", iScenarioDatas, "IsShow?:", IsShow);
        if (iScenarioDatas.Length > 0) {
            if (iScenarioDatas[0].KeyTriggers != null && MyStatus.status.GetIsAllClearedByScenarioId(iScenarioDatas[0].KeyTriggers) == false) return false;
        }
        for (int i = 0; i < iScenarioDatas.Length; i++) {
            Play(iScenarioDatas[i], i == iScenarioDatas.Length - 1 ? iOnPlayed : null, i == iScenarioDatas.Length - 1);
        }
        return (iScenarioDatas.Length > 0);
    }
    /// <summary>
    /// シナリオを再生する
    /// </summary>
    /// <param name="iScenarioData">再生するシナリオ</param>
    /// <param name="iOnPlayed">シナリオが終了した時に受け取る delegate</param>
    /// <param name="iIsStart">真なら最初から、偽なら表示中のシナリオに合流する</param>
    public void Play(SCENARIO_DATA iScenarioData, OnPlayed iOnPlayed = null, bool iIsStart = true) {
        // Queues one entry. The newline rewrite changes the shared master data in place, and
        // running it again changes nothing. Both stages are moved off-screen. With iIsStart the
        // page index resets and ShowNextScenario is tried, which does nothing while IsShow is
        // true; the queued entry is then shown when the current one ends.
        NetLog.Log.i("Scenario.Play...", iScenarioData, "IsShow?:", IsShow);
        if (iOnPlayed != null) OnPlayedDelegate = iOnPlayed;
        // データから\nの文字列を実際に改行コードへ変換する
        if (iScenarioData.Message != null) {
            for (int j = 0; j < iScenarioData.Message.Length; j++) {
                iScenarioData.Message[j] = iScenarioData.Message[j].Replace("\\n", "\n");
            }
        }
        ScenarioDatas.Add(iScenarioData);
        HideAttachStage(Stage0);
        HideAttachStage(Stage1);
        SelectionButton.SetActive(false);
        if (iIsStart) {
            CurrentMessageIndex = 0;
            ShowNextScenario();
        }
    }
    /// <summary>
    /// (Deprecated) ゲーム中にシナリオを再生する
    /// </summary>
    public bool PlaySickBlockScenario(int iSickType) {
        // A sick type at or past the list length, or a stored id of 0, plays nothing and returns
        // false.
        if (ScenarioMaster.tutorialData.SickBlock.Length > iSickType) {
            int iScenarioId = ScenarioMaster.tutorialData.SickBlock[iSickType];
            if (iScenarioId != 0) {
                return Play(iScenarioId, false, false, null, false);
            }
        }
        return false;
    }
    /// <summary>
    /// (Deprecated) ゲーム中にシナリオを再生する
    /// </summary>
    /// <returns></returns>
    public bool PlayRainbowColorBlockScenario() {
        // The whole RainbowBlock list goes through Play(int[]), so the first uncleared id in it
        // plays.
        return Play(ScenarioMaster.tutorialData.RainbowBlock, false, false, null);
    }
    /// <summary>
    /// ゲーム中にシナリオを再生する
    /// </summary>
    /// <returns></returns>
    public bool PlayBombsScenario() {
        // Same as the rainbow variant for the Bomb list.
        return Play(ScenarioMaster.tutorialData.Bomb, false, false, null);
    }
    /// <summary>
    /// IDを指定してシナリオを再生する
    /// </summary>
    /// <param name="iScenarioId">シナリオのID</param>
    /// <param name="iIsCheckDungeonId">viewedDungeonIdが一致した時だけ表示するかチェックするかどうか</param>
    /// <param name="iIsCheckAreaId">viewedAreaIdが一致した時だけ表示するかチェックするかどうか</param>
    public bool Play(int iScenarioId, bool iIsCheckDungeonId = false, bool iIsCheckAreaId = false, OnPlayed iOnPlayed = null, bool iIsPlayForce = false) {
        // Returns false for a cleared id unless forced. The dungeon or area check runs only when
        // the id exists, and the area check compares DungeonId with the selected area's areaId.
        // The chain is built with the same walk as GetScenarioChainCount, so the array is sized
        // exactly. Example: 100 with Next 101 and 101 with Next 0 gives [100, 101]. An unknown id
        // gives an empty array and false. Next links must not form a loop, or both walks never
        // end.
        NetLog.Log.i("Scenario.Play", iScenarioId, iOnPlayed);
        if ((MyStatus.status.GetIsCelardByScenarioId(iScenarioId) == true) && iIsPlayForce == false) {
            return false;
        }
        SCENARIO_DATA aChildScenarioData = GetScenarioDataById(iScenarioId);
        if( aChildScenarioData != null ) {
            if( iIsCheckDungeonId == true ) {
                if( aChildScenarioData.DungeonId != MyStatus.status.DungeonManager.GetSelectedDungeonData().dungeonId ) {
                    return false;
                }
            } else if( iIsCheckAreaId == true ) {
                if( aChildScenarioData.DungeonId != MyStatus.status.DungeonManager.GetSelectedAreaData().areaId ) {
                    return false;
                }
            }
        }
        int aChildCount = GetScenarioChainCount( iScenarioId );
        SCENARIO_DATA[] aScenarioData = new SCENARIO_DATA[aChildCount];
        for( int i = 0, j = 0;; i++ ) {
            bool aIsContinue = false;
            for( int k = 0; k < ScenarioMaster.scenarioDatas.Length; k++ ) {
                if( ScenarioMaster.scenarioDatas[k].ScenarioId == iScenarioId ) {
                    aScenarioData[j++] = ScenarioMaster.scenarioDatas[k];
                    if( ScenarioMaster.scenarioDatas[k].Next != 0 ) {
                        aIsContinue = true;
                        iScenarioId = ScenarioMaster.scenarioDatas[k].Next;
                        break;
                    }
                }
            }
            if( aIsContinue == false ) break;
        }
        NetLog.Log.i("Scenario.Play...Count:", aScenarioData.Length);
        return PlayWithArray( aScenarioData, iOnPlayed );
    }
    /// <summary>
    /// IDを配列で指定してシナリオを再生する
    /// </summary>
    /// <param name="iScenarioIds">シナリオのID群</param>
    /// <param name="iIsCheckDungeonId">viewedDungeonIdが一致した時だけ表示するかチェックするかどうか</param>
    /// <param name="iIsCheckAreaId">viewedAreaIdが一致した時だけ表示するかチェックするかどうか</param>
    public bool Play(int[] iScenarioIds, bool iIsCheckDungeonId = false, bool iIsCheckAreaId = false, OnPlayed iOnPlayed = null) {
        // Tries the candidates in order and stops at the first one that actually plays; a null or
        // empty array returns false. Candidates are never forced.
        if (iScenarioIds != null) {
            NetLog.Log.i("Scenario.Play...", iScenarioIds.Length, iIsCheckDungeonId);
            for (int i = 0; i < iScenarioIds.Length; i++) {
                if (Play(iScenarioIds[i], iIsCheckDungeonId, iIsCheckAreaId, iOnPlayed, false)) return true;
            }
        }
        return false;
    }

    /// <summary>
    /// シナリオの終了に引っかかるリスナを追加する
    /// </summary>
    public void AddOnPlayed(OnPlayed iOnPlayed) {
        // Replaces any callback already set rather than adding to it.
        OnPlayedDelegate = iOnPlayed;
    }

    /// <summary>
    /// 主に「ゲーム中」のシーン出発時期に再生が必要なシナリオで利用される
    /// </summary>
    public bool PlayScenario(string iSceneType, OnPlayed iOnPlayed = null) {
        // Does nothing while an overlay is showing. In-game scenes and DungeonConfirm also require
        // the chain's DungeonId to match the selected dungeon, AreaSelected requires it to match
        // the selected area, and an unknown scene name returns false.
        NetLog.Log.i("Scenario.PlaySceneScenario...", iSceneType, IsShow);
        if( IsShow == false ) {
            switch( iSceneType ) {
            case SCENE_GAME_START: return Play( ScenarioMaster.tutorialData.GameStart, true, false, iOnPlayed );
            case SCENE_GAME_MYTURN: return Play( ScenarioMaster.tutorialData.GameMyTurn, true, false, iOnPlayed );
            case SCENE_GAME_CLEAR: return Play( ScenarioMaster.tutorialData.GameClear, true, false, iOnPlayed );
            case SCENE_AREASELECTED: return Play( ScenarioMaster.tutorialData.AreaSelected, false, true, iOnPlayed );
            case SCENE_GAME_SHOWNENEMYINFO: return Play( ScenarioMaster.tutorialData.GameShownEnemyInfo, false, false, iOnPlayed );
            case SCENE_GAME_GOTCHEST: return Play( ScenarioMaster.tutorialData.GameGotChest, true, false, iOnPlayed );
            case SCENE_GAME_GOTREWARD: return Play( ScenarioMaster.tutorialData.GameGotReward, true, false, iOnPlayed );
            case SCENE_GAME_GOTEXP: return Play( ScenarioMaster.tutorialData.GameGotExp, true, false, iOnPlayed );
            case SCENE_MAIN: return Play( ScenarioMaster.tutorialData.Main, false, false, iOnPlayed );
            case SCENE_V2MAIN: return Play( ScenarioMaster.tutorialData.V2Main, false, false, iOnPlayed );
            case SCENE_MAIN_AFTERFIRSTCLEARED: return Play( ScenarioMaster.tutorialData.MainAfterFirstCleared, false, false, iOnPlayed );
            case SCENE_MAIN_AFTERFIRSTCLEAREDDUNGEON: return Play( ScenarioMaster.tutorialData.MainAfterFirstClearedDungeon, false, false, iOnPlayed );
            case SCENE_DUNGEONMAP: return Play( ScenarioMaster.tutorialData.DungeonMap, false, false, iOnPlayed );
            case SCENE_DUNGEONMAPSELECTOR: return Play( ScenarioMaster.tutorialData.DungeonMapSelector, false, false, iOnPlayed );
            case SCENE_DUNGEONCONFIRM: return Play( ScenarioMaster.tutorialData.DungeonConfirm, true, false, iOnPlayed );
            case SCENE_RANKINFO: return Play( ScenarioMaster.tutorialData.RankInfo, false, false, iOnPlayed );
            case SCENE_ENERGYSHOP: return Play( ScenarioMaster.tutorialData.EnergyShop, false, false, iOnPlayed );
            case SCENE_SHIMOBEMAIN: return Play( ScenarioMaster.tutorialData.ShimobeMain, false, false, iOnPlayed );
            case SCENE_SHIMOBEMAIN_AFTERGACHA: return Play( ScenarioMaster.tutorialData.ShimobeMainAfterGacha, false, false, iOnPlayed );
            case SCENE_SHIMOBEMAIN_AFTERGACHA_AND_DAPPI: return Play( ScenarioMaster.tutorialData.ShimobeMainAfterGachaAndDappi, false, false, iOnPlayed );
            case SCENE_SHIMOBESELECTOR: return Play( ScenarioMaster.tutorialData.ShimobeSelector, false, false, iOnPlayed );
            case SCENE_GOTSTAR: return Play( ScenarioMaster.tutorialData.GotStar, false, false, iOnPlayed );
            case SCENE_DAPPI: return Play( ScenarioMaster.tutorialData.Dappi, false, false, iOnPlayed );
            case SCENE_RANKUP: return Play( ScenarioMaster.tutorialData.RankUp, false, false, iOnPlayed );
            case SCENE_FRIENDRANKING: return Play( ScenarioMaster.tutorialData.FriendRanking, false, false, iOnPlayed );
            case SCENE_GLOBALRANKING: return Play( ScenarioMaster.tutorialData.GlobalRanking, false, false, iOnPlayed );
            case SCENE_HARDMODE: return Play( ScenarioMaster.tutorialData.HardMode, false, false, iOnPlayed );
            case SCENE_HARDMODE_DISABLED: return Play( ScenarioMaster.tutorialData.HardModeDisabled, false, false, iOnPlayed );
            case SCENE_CLEAREDKEYDUNGEON: return Play( ScenarioMaster.tutorialData.CleardKeyDungeon, false, false, iOnPlayed );
            case SCENE_URGENCYDIALOG: return Play( ScenarioMaster.tutorialData.UrgencyDialog, false, false, iOnPlayed );
            case SCENE_TICKETGACHA: return Play( ScenarioMaster.tutorialData.TicketGacha, false, false, iOnPlayed );
            case SCENE_GACHADETAIL: return Play( ScenarioMaster.tutorialData.GachaDetail, false, false, iOnPlayed );
            case SCENE_DAPPIOK_ATBATTLE1: return Play( ScenarioMaster.tutorialData.DappiOKAtBattle1, false, false, iOnPlayed );
            case SCENE_DAPPIOK_ATBATTLE2: return Play( ScenarioMaster.tutorialData.DappiOKAtBattle2, false, false, iOnPlayed );
            case SCENE_DAPPIOK_ATUSEEXPSTONE: return Play( ScenarioMaster.tutorialData.DappiOKAtUseExpStone, false, false, iOnPlayed );
            case SCENE_DAPPIINFO: return Play( ScenarioMaster.tutorialData.DappiInfo, false, false, iOnPlayed );
            case SCENE_ITEMLIST: return Play( ScenarioMaster.tutorialData.ItemList, false, false, iOnPlayed );
            case SCENE_GACHAMAXCONFLICT: return Play( ScenarioMaster.tutorialData.GachaMaxConflict, false, false, iOnPlayed );
            case SCENE_GACHACONFLICT: return Play( ScenarioMaster.tutorialData.GachaConflict, false, false, iOnPlayed );
            case SCENE_DREW_GACHA: return Play( ScenarioMaster.tutorialData.DrewGacha, false, false, iOnPlayed );
            case SCENE_CHALLENGEDUNGEON: return Play( ScenarioMaster.tutorialData.ChallengeDungeon, false, false, iOnPlayed );
            case SCENE_ANGRY: return Play( ScenarioMaster.tutorialData.Angry, false, false, iOnPlayed );
            case SCENE_WEAKPOINT: return Play( ScenarioMaster.tutorialData.WeakPoint, false, false, iOnPlayed );
            case SCENE_USEEXPSTONE: return Play( ScenarioMaster.tutorialData.UseExpStone, false, false, iOnPlayed );
            case SCENE_USEPLUS: return Play( ScenarioMaster.tutorialData.UsePlus, false, false, iOnPlayed );
            case SCENE_INVALIDSICKSHIELD: return Play( ScenarioMaster.tutorialData.InvalidSickShield, false, false, iOnPlayed );
            case SCENE_BARRIER: return Play( ScenarioMaster.tutorialData.Barrier, false, false, iOnPlayed );
            case SCENE_ITEMEXCHANGE: return Play( ScenarioMaster.tutorialData.ItemExchange, false, false, iOnPlayed );
            case SCENE_EPEVENT: return Play( ScenarioMaster.tutorialData.EPEvent, false, false, iOnPlayed );
            case SCENE_DPEVENT: return Play( ScenarioMaster.tutorialData.DPEvent, false, false, iOnPlayed );
            case SCENE_EXPEVENT: return Play( ScenarioMaster.tutorialData.ExpEvent, false, false, iOnPlayed );
            }
        }
        return false;
    }
    /// <summary>
    /// Returns false when the tap lies inside the current collision hole, edges included, and true
    /// otherwise or when there is no hole. Example: hole x=0, y=0, w=200, h=100 gives false for
    /// (100, 50) and true for (101, 0). CurrentScenarioData must be set.
    /// </summary>
    public bool CheckCollision(Vector2 iTapPoint) {
        if( CurrentScenarioData.CollisionHole != null ) {
            if (iTapPoint.x >= CurrentScenarioData.CollisionHole.x - CurrentScenarioData.CollisionHole.w * 0.5f &&
                iTapPoint.x <= CurrentScenarioData.CollisionHole.x + CurrentScenarioData.CollisionHole.w * 0.5f &&
                iTapPoint.y >= CurrentScenarioData.CollisionHole.y - CurrentScenarioData.CollisionHole.h * 0.5f &&
                iTapPoint.y <= CurrentScenarioData.CollisionHole.y + CurrentScenarioData.CollisionHole.h * 0.5f) {

                // collision !!
                return false;

            }
        }
        return true;
    }
    /// <summary>
    /// Reads the first id of the TicketGacha list; an empty list throws IndexOutOfRangeException.
    /// </summary>
    public int GetTicketGachaScenarioId() {
        return ScenarioMaster.tutorialData.TicketGacha[0];
    }
    /// <summary>
    /// iScenarioIdのシナリオに紐づくシナリオ数を取得します
    /// </summary>
    private int GetScenarioChainCount(int iScenarioId) {
        // Counts the entries reachable from iScenarioId through Next, including the start. It uses
        // the same walk as Play(int), which depends on this count to size its array.
        int aScenarioCount = 0;
        for (int i = 0 ;; ) {
            bool aIsContinue = false;
            for (int j = 0 ; j < ScenarioMaster.scenarioDatas.Length ; j++) {
                if (ScenarioMaster.scenarioDatas[j].ScenarioId == iScenarioId) {
                    aScenarioCount++;
                    if (ScenarioMaster.scenarioDatas[j].Next != 0) {
                        aIsContinue = true;
                        iScenarioId = ScenarioMaster.scenarioDatas[j].Next;
                        break;
                    }
                }
            }
            if (aIsContinue == false) break;
        }
        return aScenarioCount;
    }
    /// <summary>
    /// シナリオを表示する
    /// </summary>
    private void Show() {
        // Sets IsShow and activates the overlay only on the first call; later calls change nothing
        // until EndScenario or Hide resets IsShow.
        NetLog.Log.i("Scenario.Show IsShow:", IsShow);
        if (IsShow == false) {
            IsShow = true;
            ScenarioObject.SetActive(true);
        }
    }
    /// <summary>
    /// シナリオが利用する Actor Gameobject が表示中か
    /// </summary>
    public bool GetIsActiveScenarioObj() {
        // Reports the overlay object's own active flag, which can differ from IsShow because
        // EndScenario clears IsShow without deactivating the object.
        return ScenarioObject.activeSelf;
    }
    /// <summary>
    /// シナリオを非表示にする
    /// </summary>
    public void Hide(bool iIsForth = false) {
        // Runs only while showing, or when forced. LastBGNames goes back to two nulls so the next
        // background counts as changed. Both stages are freed and moved off-screen, and the hole
        // and collision area collapse to zero. The callback is cleared before it is invoked, so a
        // callback that starts a new Play can register its own callback without it being wiped.
        NetLog.Log.i("Scenario.Hide IsShow:", IsShow, " iIsForth:", iIsForth);
        if (IsShow || iIsForth) {
            if(LastBGNames != null){
                LastBGNames.Clear();
                LastBGNames.Add(null);
                LastBGNames.Add(null);
            }
            Stage0.Free(false);
            Stage1.Free(true);
            IsShow = false;
            HideAttachStage(Stage0);
            HideAttachStage(Stage1);
            ScenarioObject.SetActive(false);
            SetBGCircle(null);
            SetCollisionHole(null);
            CurrentScenarioData = null;
            LastScenarioData = null;

            // 再生した時に渡された delegate 呼び出し
            if (OnPlayedDelegate != null) {
                OnPlayed aOnPlayedDelegate = OnPlayedDelegate.Clone() as OnPlayed;
                OnPlayedDelegate = null;
                aOnPlayedDelegate();
            }
        }
    }
    /// <summary>
    /// シナリオを再生する
    /// </summary>
    public void ShowNextScenario() {
        // Does nothing while IsShow is true. A page index above 0 redraws the same entry for its
        // next page without reloading assets. Otherwise the front queued entry is taken and its
        // loads are started. An empty queue fades the overlay out over 0.5 s, unless the current
        // entry has choice buttons, in which case it waits for OnPressSelectionButton.
        NetLog.Log.d("Scenario.ShowNextScenario IsShow:", IsShow, ScenarioDatas.Count, CurrentMessageIndex);
        if (IsShow) return;
        RedrawSkipButton();
        LeanTween.cancel(BalloonAnimator.gameObject);
        BalloonAnimator.gameObject.transform.localScale = Vector3.zero;
        if (CurrentMessageIndex > 0) {

            // Next-page path: IsShow was cleared by EndScenario, so Show turns it back on before
            // the same entry is redrawn.
            Show();
            ScenarioObject.SetActive(true);

            SetBG(CurrentScenarioData);
            SetCollisionHole( null );
            // Resetting to a zero hole first clears the previous collision layout before the
            // entry's own hole is applied.
            SetCollisionHole( CurrentScenarioData.CollisionHole );

            StartScenario();

        } else {
            
            ScenarioCanvasGroup.alpha = 1f;
            if (ScenarioDatas.Count > 0) {
                Show();
                WaitLoaindTextureForStartScenario = 0;
                IsEndWhiteFade = false;
                // Switches stages each entry: if Stage0 was current, the new images load into
                // Stage1 while Stage0 still shows, and StartScenario later frees Stage0.
                CurrentStage = CurrentStage == Stage0 ? Stage1 : Stage0;
                HideAttachStage(CurrentStage);
                // Update counts this down once per frame and shows the indicator at 0, but
                // StartScenario sets it to 0 first, so the indicator only appears if starting
                // takes about 10 frames or more.
                IndicatorVisibleWaitCount = 10;
                
                // ダメージが入ったりしてしまった場合などのため
                Disabler.Instance.Show();
                
                CurrentScenarioData = ScenarioDatas[0];
                ScenarioDatas.RemoveAt(0);
                SetCollisionHole(null);
                ScenarioObject.SetActive(true);

                SetBG(CurrentScenarioData);
                SetCollisionHole( CurrentScenarioData.CollisionHole );

                // An empty BalloonImg means the large balloon; no message at all hides both
                // balloons.
                bool isLargeBalloon = string.IsNullOrEmpty(CurrentScenarioData.BalloonImg);
                bool isMessageExist = CurrentScenarioData.Message != null && CurrentScenarioData.Message.Length > 0;
                BalloonL.gameObject.SetActive(isLargeBalloon && isMessageExist);
                BalloonS.gameObject.SetActive(isLargeBalloon == false && isMessageExist);
                if (isMessageExist == true) {
                    if (isLargeBalloon == false) {
                        // Each count is added before its request is made, so that request is
                        // already covered when its callback takes the count off.
                        WaitLoaindTextureForStartScenario++;
                        string aPath = URLs.GetScenarioImagesURL(CurrentScenarioData.BalloonImg);
                        BalloonSCharacter.LoadImage(aPath, OnLoadedBalloonCharacter);
                    }
                    BalloonAnimator.gameObject.transform.localPosition = CurrentScenarioData.BalloonPos;
                }
                if (!string.IsNullOrEmpty(CurrentScenarioData.BGM)) {
                    WaitLoaindTextureForStartScenario++;
                    BGMManager.Instance.ResorceLoad(new List<string>() { CurrentScenarioData.BGM }, OnLoadedTexture);
                }
                if (CurrentScenarioData.FTE != null && CurrentScenarioData.FTE != string.Empty) {
                    IGAWorks.FirstTimeExperience(CurrentScenarioData.FTE);
                }
                if (CurrentScenarioData.Retention != null && CurrentScenarioData.Retention != string.Empty) {
                    IGAWorks.Retention(CurrentScenarioData.Retention);
                    string aEventName = "tutorial";
                    Dictionary<string, object> aParam = new Dictionary<string, object>();
                    aParam.Add("id", CurrentScenarioData.Retention);
                    FabricManager.Retention(aEventName, aParam);
                }
                NetLog.Log.d("Scenario.ShowNextScenario WaitLoaindTextureForStartScenario:", WaitLoaindTextureForStartScenario);
                // Keeps a two-slot window of background names: the new name is appended and the
                // oldest dropped. Example: [null, "A"] becomes ["A", "B"], which StartScenario
                // reads as a change and answers with a canvas fade-in.
                LastBGNames.Add(CurrentScenarioData.BG);
                LastBGNames.RemoveAt(0);
                bool aIsFadePanel = false;
                // The stage image load is always counted, so the count is at least 1 and
                // StartScenario is reached from a load callback rather than from here.
                WaitLoaindTextureForStartScenario++;
                CurrentStage.LoadImages(CurrentScenarioData.BG, CurrentScenarioData.Images, OnLoadedTexture,aIsFadePanel);
            } else if (CurrentScenarioData.Buttons == null || CurrentScenarioData.Buttons.Length == 0) {
                Disabler.Instance.Show();
                IsFading = true;
                LeanTween.alphaCanvas(ScenarioCanvasGroup, 0f, 0.5f).setOnComplete(OnEndScenarioAnimation);
                // Restores the BGM that OnEndFadeAnimation saved before starting a scenario BGM.
                SoundManager.Instance.PlaySavedBGM();
            }
        }

    }
    /// <summary>
    /// シーンの初期化完了時に呼ばれ、待機中のシナリオを開始する
    /// </summary>
    public void InitializedScene() {
        // Resumes an entry parked by waitScenario; without one waiting, the call does nothing.
        if (IsWaitingSceneInitialized) StartScenario();
    }
    /// <summary>
    /// パズル中に起こるシナリオを再生する
    /// </summary>
    public void PlaySceneScenario(string iSceneName) {
        // Runs only after the first tutorial is cleared and only for scene names listed in
        // SceneScenarios; the first playable candidate wins.
        NetLog.Log.d("Scenario.PlaySceneSnario...", iSceneName);
        if (GetIsClearedFirstTutorial(false)) {
            int[] aScenarios = GetSceneScenarios(iSceneName);
            if (aScenarios != null) {
                NetLog.Log.d("Scenario.PlaySceneSnario Play>", aScenarios);
                Play(aScenarios, false, false);
            }
        }
    }
    /// <summary>
    /// Linear search; a null SceneScenarios array in the JSON throws NullReferenceException here.
    /// </summary>
    private int[] GetSceneScenarios(string iSceneName) {
        for (int i = 0; i < ScenarioMaster.tutorialData.SceneScenarios.Length; i++) {
            if (ScenarioMaster.tutorialData.SceneScenarios[i].SceneName == iSceneName) {
                return ScenarioMaster.tutorialData.SceneScenarios[i].Scenario;
            }
        }
        return null;
    }
    /// <summary>
    /// End of the closing fade: releases input and force-hides, which fires the stored callback.
    /// </summary>
    private void OnEndScenarioAnimation() {
        IsFading = false;
        Disabler.Instance.Hide();
        Hide(true);
    }
    /// <summary>
    /// The success flag is ignored, so a failed load still counts as finished and the entry starts
    /// anyway.
    /// </summary>
    private void OnLoadedTexture(bool iSuccess, UnityEngine.Object iObj) {
        OnLoadedTexture();
    }
    /// <summary>
    /// Same counting as OnLoadedTexture; the character image's result is not checked.
    /// </summary>
    private void OnLoadedBalloonCharacter(bool success, UnityEngine.Object obj) {
        OnLoadedTexture();
    }
    /// <summary>
    /// The last pending load to finish starts the entry.
    /// </summary>
    private void OnLoadedTexture() {
        WaitLoaindTextureForStartScenario--;
        if (WaitLoaindTextureForStartScenario == 0) {
            StartScenario();
        }
    }
    /// <summary>
    /// Returns while loads are pending or no entry is current. A waitScenario entry needs two
    /// calls: the first sets IsWaitingSceneInitialized and returns, and InitializedScene makes the
    /// second. A Fade entry on page 0 first fades white in over 1.2 s; OnCompleteWhiteFadeIn then
    /// calls this again with IsEndWhiteFade set, taking the else branch, which swaps stages under
    /// the white and fades it out over 1 s.
    /// </summary>
    private void StartScenario() {
        NetLog.Log.d("Scenario.startScenario WaitLoaindTextureForStartScenario:", WaitLoaindTextureForStartScenario);
        if (WaitLoaindTextureForStartScenario > 0 || CurrentScenarioData == null) return;
        if (CurrentScenarioData.waitScenario && IsWaitingSceneInitialized == false) {
            IsWaitingSceneInitialized = true;
            return;
        }
        IsWaitingSceneInitialized = false;
        NetLog.Log.w("***** Scenario.startScenario ***** ", CurrentScenarioData.ScenarioId);
        IndicatorVisibleWaitCount = 0;
        if (IsEndWhiteFade == false && CurrentMessageIndex == 0 && CurrentScenarioData.Fade) {
            IsEndWhiteFade = true;
            IsFading = true;
            Indicator.SetActive(false);
            Disabler.Instance.Show();
            LeanTween.value(gameObject, 0f, 1f, 1.2f)
            .setOnUpdate(OnUpdateWhiteFade)
            .setOnComplete(OnCompleteWhiteFadeIn);
        } else {
            // The stage used by the previous entry; on a first page it is moved off-screen and its
            // images freed.
            Stage aTarget = CurrentStage == Stage0 ? Stage1 : Stage0;
            if (CurrentMessageIndex == 0) {
                HideAttachStage(aTarget);
                if (aTarget != null) {
                    aTarget.Free(false);
                }
            }

            if (CurrentMessageIndex == 0) {
                ShowAttachStage(CurrentStage);
                Indicator.SetActive(false);
                IndicatorVisibleWaitCount = 0;
                Disabler.Instance.Hide();
            }
            bool aIsContinue = false;
            if (CurrentMessageIndex == 0) {
                if (CurrentScenarioData.Fade) {
                    IsFading = true;
                    Disabler.Instance.Show();
                    LeanTween.value(gameObject, 1f, 0f, 1f)
                    .setOnUpdate(OnUpdateWhiteFade)
                    .setOnComplete(OnCompleteWhiteFade);
                    aIsContinue = true;
                }
                // Without a white fade, a non-empty background name that differs from the previous
                // entry's fades the whole canvas from 0 to 1 over 0.8 s; OnEndFadeAnimation then
                // shows the message.
                if (!String.IsNullOrEmpty(LastBGNames[LastBGNames.Count - 1]) && LastBGNames[LastBGNames.Count - 1] != LastBGNames[LastBGNames.Count - 2] && aIsContinue == false) {
                    Disabler.Instance.Show();
                    IsFading = true;

                    ScenarioCanvasGroup.alpha = 0f;
                    LeanTween.alphaCanvas(ScenarioCanvasGroup, 1f, 0.8f).setOnComplete(OnEndFadeAnimation);
                    aIsContinue = true;

                }
            }

            // Finger and arrows are set up again for every page, not only the first.
            InitializeFinger(CurrentScenarioData.Finger);
            InitializeBlockArrow(CurrentScenarioData.BlockArrow);
            SelectionButton.SetActive(false);

            if (CurrentScenarioData.Opt != null && CurrentScenarioData.Opt != string.Empty) {
                switch (CurrentScenarioData.Opt) {
                case "fullspgauge": {
                    // For each shimobe whose GetLeftSpCounter is positive, calls
                    // ChangeSpTurn(-100); those whose counter is already 0 or below are left
                    // alone.
                    int aShimobeCount = ShimobeManager.Instance.GetShimobeCount();
                    for (int i = 0; i < aShimobeCount; i++) {
                        Shimobe aShimobe = ShimobeManager.Instance.GetShimobeByIndex(i);
                        if (aShimobe.GetLeftSpCounter() > 0) {
                            aShimobe.ChangeSpTurn(-100);
                        }
                    }
                }
                break;
                case "addskillblock3": {
                    // Adds 6 random skill blocks through ColorBlockManager.
                    ColorBlockManager.Instance.AddRandomSkillBlocks(6);
                }
                break;
            }
            }

            // With no fade started, the message is shown at once; otherwise the fade's completion
            // callback shows it.
            if (aIsContinue == false) {
                OnEndFadeAnimation();
            }
        }
    }
    /// <summary>
    /// The white is now fully opaque; calling StartScenario again runs the stage swap and the
    /// fade-out.
    /// </summary>
    private void OnCompleteWhiteFadeIn() {
        IsFading = false;
        StartScenario();
    }
    /// <summary>
    /// フェードする
    /// </summary>
    private void OnUpdateWhiteFade(float obj) {
        // obj is the white overlay's alpha, 0 to 1, driven by the LeanTween value tween.
        Fade.GetComponent<Image>().color = new Color(1f, 1f, 1f, obj);
    }
    /// <summary>
    /// End of the white fade-out; goes on to show the message.
    /// </summary>
    private void OnCompleteWhiteFade() {
        IsFading = false;
        OnEndFadeAnimation();
    }

    /// <summary>
    /// Shows the current page. The text goes into the large or small balloon and the typing
    /// animation is reset to 0, and choice buttons appear if the entry has any. The background
    /// hole, sound and BGM are applied only on page 0, so later pages keep them. Input is released
    /// here. Does nothing if the entry was cleared during the fade.
    /// </summary>
    private void OnEndFadeAnimation() {
        IsFading = false;
        if( CurrentScenarioData == null ) return;
        bool isLargeBalloon = String.IsNullOrEmpty(CurrentScenarioData.BalloonImg);
        // The page must exist and be non-empty; an empty page shows no balloon.
        bool isMessageExist = CurrentScenarioData.Message != null && CurrentScenarioData.Message.Length > CurrentMessageIndex && string.IsNullOrEmpty(CurrentScenarioData.Message[CurrentMessageIndex]) == false;
        if (isMessageExist) {
            if (isLargeBalloon) {
                BalloonL.ChangeImage(CurrentScenarioData.Balloon);
                CurrentMessageTarget = BalloonLMessage;
                BalloonLMessage.text = CurrentScenarioData.Message[CurrentMessageIndex];
                CurrentMessageTargetTFA = BalloonLMessageYFA;
                CurrentMessageTargetTFA.progress = 0f;
            } else {
                BalloonS.ChangeImage(CurrentScenarioData.Balloon);
                CurrentMessageTarget = BalloonSMessage;
                BalloonSMessage.text = CurrentScenarioData.Message[CurrentMessageIndex];
                CurrentMessageTargetTFA = BalloonSMessageYFA;
                CurrentMessageTargetTFA.progress = 0f;
            }
            CurrentMessage = CurrentScenarioData.Message[CurrentMessageIndex];
        }
        if (CurrentScenarioData.Buttons != null && CurrentScenarioData.Buttons.Length > 0) {
            SelectionButton.SetActive(true);
            // Buttons beyond the number of SelectionButtons are ignored; unused slots are hidden.
            for (int i = 0; i < SelectionButtons.Length; i++) {
                if (i < CurrentScenarioData.Buttons.Length) {
                    SelectionButtons[i].gameObject.SetActive(true);
                    SelectionButtons[i].SetButtonText(CurrentScenarioData.Buttons[i].Label);
                } else {
                    SelectionButtons[i].gameObject.SetActive(false);
                }
            }
        }
        RedrawSkipButton();

        Disabler.Instance.Hide();
        if (CurrentMessageIndex == 0) {
            SetBGCircle(CurrentScenarioData.BgHole);
        }
        
        if (isMessageExist) {
            StartCoroutine(StartBalloonAnimationCo());
        }

        if( CurrentMessageIndex == 0 && CurrentScenarioData.Se != null ) {
            // キャラクター音声かどうかを判定して、再生方法を切り替える
            bool aIsVoice = false;
            // A sound name of at least two characters is routed by prefix; for example "SE05" does
            // not match the lowercase list and goes to SoundManager.
            if( CurrentScenarioData.Se.Length >= 2 ) {
                string aPrefix = CurrentScenarioData.Se.Substring( 0, 2 );
                if( VOICE_W2.IndexOf( aPrefix ) != -1 ) {
                    aIsVoice = true;
                }
            }
            if( aIsVoice == false ) {
                SoundManager.Instance.PlaySe( CurrentScenarioData.Se );
            } else {
                VoiceManager.Instance.Play( CurrentScenarioData.Se );
            }
        }

        if( CurrentMessageIndex == 0 && string.IsNullOrEmpty( CurrentScenarioData.BGM ) == false) {
            // Saves the playing BGM first, so the PlaySavedBGM call at the end of the scenario can
            // restore it.
            SoundManager.Instance.SaveBGM();
            BGMManager.Instance.Play( CurrentScenarioData.BGM );
        }
    }

    private void RedrawSkipButton() {
        // The skip button appears only after the first tutorial is cleared and only while no
        // choice panel is open.
        SkipButton.gameObject.SetActive(GetIsClearedFirstTutorial(false) && !SelectionButton.activeSelf);
    }

    /// <summary>
    /// Collapses the balloon and resets the typing, waits for the end of the frame, then scales the
    /// balloon in over 0.15 s; angry balloons use easeOutBack, which overshoots, and the others
    /// easeOutQuad. Typing starts only when the scale completes.
    /// </summary>
    private IEnumerator StartBalloonAnimationCo() {
        LeanTween.cancel(BalloonAnimator.gameObject);
        BalloonAnimator.gameObject.transform.localScale = Vector3.zero;
        CurrentMessageTargetTFA.progress = 0f;
        yield return new WaitForEndOfFrame();
        if (CurrentScenarioData.Balloon != (int)BALLOON_TYPE.angry) {
            LeanTween.scale(BalloonAnimator.gameObject, Vector3.one, 0.15f).setEase(LeanTweenType.easeOutQuad).setOnComplete(OnEndBalloonScaleAnimation);
        } else {
            LeanTween.scale(BalloonAnimator.gameObject, Vector3.one, 0.15f).setEase(LeanTweenType.easeOutBack).setOnComplete(OnEndBalloonScaleAnimation);
        }
    }

    private void OnEndBalloonScaleAnimation() {
        CurrentMessageTargetTFA.Play();
    }

    /// <summary>
    /// The ordinal is compared with SCENARIO_DATA.Balloon, so angry corresponds to 2.
    /// </summary>
    public enum BALLOON_TYPE {
        normal,
        sleepy,
        angry
    }

    /// <summary>
    /// Ignored while loading, while choices are open or while a fade runs. A tap during typing
    /// finishes the text and snaps the balloon to full size. A tap on finished text plays a click
    /// sound and advances only when the entry has no trigger; otherwise Act must advance it.
    /// CurrentMessageTargetTFA must already be set by an earlier message.
    /// </summary>
    public void OnClickStage() {
        NetLog.Log.d("Scenario.OnClickStage");
        if (WaitLoaindTextureForStartScenario > 0) return;
        if (SelectionButton.activeSelf) return;
        if (IsFading) return;
        if (CurrentMessageTargetTFA.progress != 1) {
            CurrentMessageTargetTFA.progress = 1f;
            LeanTween.cancel(BalloonAnimator.gameObject);
            BalloonAnimator.gameObject.transform.localScale = Vector3.one;
        } else {
            SoundManager.Instance.PlaySe("SE05");
            if( GetNextTriggerIsNull() ) 
                EndScenario();
        }
    }

    /// <summary>
    /// True when the entry has no trigger or every field holds its "none" value;
    /// CurrentScenarioData must be non-null.
    /// </summary>
    private bool GetNextTriggerIsNull() {
        if (CurrentScenarioData.NextTrigger == null) 
            return true;
        if (CurrentScenarioData.NextTrigger.ButtonName == null &&
            CurrentScenarioData.NextTrigger.DeletedBlock == 0 &&
            CurrentScenarioData.NextTrigger.ShownShimobeInfo == -1 &&
            CurrentScenarioData.NextTrigger.DoneSpSkill == -1 &&  // 0がスキルバトルの開始
            CurrentScenarioData.NextTrigger.StartFever == false
            ) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Force-ends the current entry without showing the next, then plays the chosen id with the
    /// current callback, so the callback fires after the branch ends. If the chosen id is already
    /// cleared, Play returns false and nothing new is queued.
    /// </summary>
    public void OnPressSelectionButton(int iIndex) {
        NetLog.Log.d("Scenario.OnPressSelectionButton...", iIndex, CurrentScenarioData.Buttons);
        if (CurrentScenarioData.Buttons != null && iIndex < CurrentScenarioData.Buttons.Length) {
            int aNext = CurrentScenarioData.Buttons[iIndex].ScenarioId;
            EndScenario(true, false);
            Play(aNext, false, false, OnPlayedDelegate);
        }
    }

    /// <summary>
    /// Ignored while choices are open or while fading. Drops queued entries from the front until
    /// one with choice buttons, saving each dropped entry's Clear ids. Example: queue [A with
    /// Clear, B with buttons, C] clears and drops A, stops at B, and the forced EndScenario then
    /// shows B; with no button entry the queue empties and the overlay fades out.
    /// </summary>
    public void OnPressSkipButton() {
        if (SelectionButton.activeSelf || IsFading) {
            return;
        }

        while (true) {
            if (ScenarioDatas.Count > 0) {
                if (ScenarioDatas[0].Buttons != null && ScenarioDatas[0].Buttons.Length > 0) {
                    break;
                } else {
                    if (ScenarioDatas[0].Clear != null && ScenarioDatas[0].Clear.Length > 0) {
                        MyStatus.status.ClearScenario(ScenarioDatas[0].Clear);

                        MyStatus.status.UpdateFreeData();
                        APIUserSave.Exec("Scenario.SkipScenario");
                    }
                    ScenarioDatas.RemoveAt(0);
                }
            } else {
                break;
            }
        }
        EndScenario(true);
    }

    /// <summary>
    /// IsShow is cleared first so ShowNextScenario can run. Clear ids are saved except when the
    /// first id is the first-tutorial id, while the result screen is shown, or in game before the
    /// first tutorial is cleared. Unless forced, remaining pages come first: three messages go 0 to
    /// 1 to 2, then 2+1 is not below 3, so the index resets and the next queued entry is shown.
    /// LastScenarioData lets SetBG tell whether the hole changed.
    /// </summary>
    public void EndScenario(bool iIsForth = false,bool iIsShowNextScenario = true) {
        NetLog.Log.i("Scenario.EndScenario iIsForth:", iIsForth);
        IsShow = false;
        LastScenarioData = CurrentScenarioData;
        SelectionButton.SetActive(false);
        InitializeFinger(null);
        if (CurrentScenarioData != null) {
            if (CurrentScenarioData.Clear != null && CurrentScenarioData.Clear.Length > 0) {
                MyStatus.status.ClearScenario(CurrentScenarioData.Clear);
                if (CurrentScenarioData.Clear.Length > 0 && CurrentScenarioData.Clear[0] == ScenarioMaster.tutorialData.FirstClearTutorialId) {
                    // チュートリアルシナリオクリアの場合はここでは送信しない
                } else {
                    if (ResultScreen.Instance.GetIsShow()) {
                        // リザルト表示中はここで処理しない
                    } else {
                        if (GetIsClearedFirstTutorial(false) || Loader.Instance.IsGame == false) {
                            MyStatus.status.UpdateFreeData();
                            APIUserSave.Exec("Scenario.EndScenario");
                        }
                    }
                }
            }
            bool aIsContinue = false;
            if (iIsForth == false && CurrentScenarioData != null && CurrentScenarioData.Message != null && CurrentMessageIndex + 1 < CurrentScenarioData.Message.Length) {
                CurrentMessageIndex++;
                aIsContinue = true;
                LeanTween.cancel(BalloonAnimator.gameObject);
                BalloonAnimator.gameObject.transform.localScale = Vector3.zero;
                BalloonLMessage.text = string.Empty;
                BalloonSMessage.text = string.Empty;
            }
            if (aIsContinue == false) {
                CurrentMessageIndex = 0;
            }
            if( iIsShowNextScenario == true ) {
                ShowNextScenario();
            }
        }
    }

    
    /// <summary>
    /// Two slots are needed because StartScenario reads the last two names; Awake runs before any
    /// Play can append.
    /// </summary>
    private void Awake() {
        LastBGNames = new List<string>();
        LastBGNames.Add(null);
        LastBGNames.Add(null);
    }

    /// <summary>
    /// Publishes Instance, resets flags, and runs the private Initialize, which force-hides the
    /// overlay.
    /// </summary>
    private void Start() {
        NetLog.Log.i("Scenario.Start");
        IsShow = false;
        Instance = this;
        Indicator.SetActive(false);
        IndicatorVisibleWaitCount = 0;
        IsShowingMessage = false;
        IsFading = false;
        IsWaitingSceneInitialized = false;
        Initialize();
    }
    /// <summary>
    /// Counts down the frames before the indicator is shown; StartScenario setting the count to 0
    /// cancels it.
    /// </summary>
    private void Update() {
        if (IndicatorVisibleWaitCount > 0) {
            IndicatorVisibleWaitCount--;
            if (IndicatorVisibleWaitCount <= 0) {
                Indicator.SetActive(true);
            }
        }
    }
    /// <summary>
    /// Must run before any Play, lookup or ForceClear call, since all of them dereference
    /// ScenarioMaster.
    /// </summary>
    public void Initialize(string iJson) {
        ScenarioMaster = JsonMapper.ToObject<SCENARIO_MASTER>(iJson);
    }

    /// <summary>
    /// Creates the queue and points CurrentStage at Stage0, so the first ShowNextScenario switches
    /// to Stage1. Hide(true) runs even though nothing is showing.
    /// </summary>
    private void Initialize() {
        NetLog.Log.i("Scenario.initialize");
        IsShow = false;
        ScenarioDatas = new List<SCENARIO_DATA>();
        CurrentStage = Stage0;
        CollisionRect.gameObject.SetActive(false);
        Bg.SetActive(false);
        
        Hide(true);
    }

    /// <summary>
    /// Compares position and size only; isColNext is ignored.
    /// </summary>
    private bool IsMatchHole(SCENARIO_HOLE iHole0, SCENARIO_HOLE iHole1) {
        return (iHole0.x == iHole1.x && iHole0.y == iHole1.y
            && iHole0.w == iHole1.w && iHole0.h == iHole1.h);
    }

    private void OnUpdateSpotlightScale(float iValue) {
        if (CurrentScenarioData != null) {
            SetBGCircle(CurrentScenarioData.BgHole, iValue);
        }
    }

    /// <summary>
    /// Callers pass CurrentScenarioData, which the hole branch reads directly. Types 1 and 2 use a
    /// simple image, type 3 a sliced one. A hole that is new or differs from the previous entry's
    /// starts at scale 0, with the centre hidden; the same hole as before is kept at full size.
    /// </summary>
    private void SetBG(SCENARIO_DATA iScenarioData) {
        Bg.SetActive(iScenarioData.BgType != 0);

        if (iScenarioData.BgType != 0) {
            Image.Type aType = Image.Type.Simple;
            Sprite aSprite = null;
            switch (iScenarioData.BgType) {
                case 1: aSprite = BgSpriteWhite8; break;
                case 2: aSprite = BgSpriteHoleCircle; break;
                case 3:
                    aSprite = BgSpriteHoleSquare;
                    aType = Image.Type.Sliced;
                    break;
            }
            if (aSprite != null) {
                Bg_c.GetComponent<Image>().sprite = aSprite;
                Bg_c.GetComponent<Image>().type = aType;
            }
            if (iScenarioData.BgHole != null) {
                if (LastScenarioData == null
                    || (LastScenarioData != null && LastScenarioData.BgHole == null)
                    || (LastScenarioData != null && LastScenarioData.BgHole != null
                        && !IsMatchHole(LastScenarioData.BgHole, CurrentScenarioData.BgHole))) {
                    SetBGCircle(CurrentScenarioData.BgHole, 0f);
                } else {
                    SetBGCircle(CurrentScenarioData.BgHole, 1f);
                }
            }

        }
    }

    /// <summary>
    /// Places the centre piece and four surrounding panels in a 1280 by 1280 space centred on the
    /// origin, edges at ±640. Null means a zero hole at the origin, and negative sizes are clamped
    /// to 0 on the passed object itself. Example: x=100, y=0, w=200, h=100, rate 1 gives l=0,
    /// r=200, t=50, b=-50, left width 640, right width 440, and top and bottom heights of 690.
    /// </summary>
    public void SetBGCircle(SCENARIO_HOLE iHole, float iScaleRate = 1f) {
        if (iHole == null) {
            iHole = new SCENARIO_HOLE();
        }
        if (iHole.w <= 0) iHole.w = 0;
        if (iHole.h <= 0) iHole.h = 0;
        float sw = (float)iHole.w * 0.5f * iScaleRate;
        float sh = (float)iHole.h * 0.5f * iScaleRate;
        float l = (float)iHole.x - sw;
        float r = (float)iHole.x + sw;
        float t = (float)iHole.y + sh;
        float b = (float)iHole.y - sh;
        Bg_c.transform.localPosition = new Vector3(iHole.x, iHole.y, 0f);
        Bg_l.transform.localPosition = new Vector3(l, iHole.y, 0f);
        Bg_r.transform.localPosition = new Vector3(r, iHole.y, 0f);
        Bg_t.transform.localPosition = new Vector3(0f, t, 0f);
        Bg_b.transform.localPosition = new Vector3(0f, b, 0f);
        Bg_c.GetComponent<RectTransform>().sizeDelta = new Vector2(iHole.w * iScaleRate, iHole.h * iScaleRate);
        Bg_l.GetComponent<RectTransform>().sizeDelta = new Vector2(l + 640f, iHole.h * iScaleRate);
        Bg_r.GetComponent<RectTransform>().sizeDelta = new Vector2(640f - r, iHole.h * iScaleRate);
        Bg_t.GetComponent<RectTransform>().sizeDelta = new Vector2(1280f, 640f - b);
        Bg_b.GetComponent<RectTransform>().sizeDelta = new Vector2(1280f, t + 640f);
        // The centre piece shows only when both sizes and the scale rate are positive.
        Bg_c.SetActive(iHole.w > 0 && iHole.h > 0 && iScaleRate > 0.0f);
    }

    /// <summary>
    /// Same frame layout as SetBGCircle but without a scale rate or clamping. Example: x=0, y=0,
    /// w=200, h=100 gives l=-100, r=100, t=50, b=-50, top and bottom heights 590, and left and
    /// right widths 540. Null gives a zero hole with the centre hidden.
    /// </summary>
    private void SetCollisionHole(SCENARIO_HOLE iCollisionHole) {
        if (iCollisionHole == null) {
            iCollisionHole = new SCENARIO_HOLE();
        }
        float sw = (float)iCollisionHole.w * 0.5f;
        float sh = (float)iCollisionHole.h * 0.5f;
        float l = (float)iCollisionHole.x - sw;
        float r = (float)iCollisionHole.x + sw;
        float t = (float)iCollisionHole.y + sh;
        float b = (float)iCollisionHole.y - sh;
        float th = 640f - t;
        float bh = b + 640f;
        float lw = l + 640f;
        float rw = 640f - r;
        Collision_c.transform.localPosition = new Vector3(iCollisionHole.x, iCollisionHole.y, 0f);
        Collision_c.GetComponent<RectTransform>().sizeDelta = new Vector2(iCollisionHole.w, iCollisionHole.h);
        Collision_t.transform.localPosition = new Vector3(0f, t, 0f);
        Collision_t.GetComponent<RectTransform>().sizeDelta = new Vector2(1280f, th);
        Collision_b.transform.localPosition = new Vector3(0f, b, 0f);
        Collision_b.GetComponent<RectTransform>().sizeDelta = new Vector2(1280f, bh);
        Collision_l.transform.localPosition = new Vector3(l, iCollisionHole.y, 0f);
        Collision_l.GetComponent<RectTransform>().sizeDelta = new Vector2(lw, iCollisionHole.h);
        Collision_r.transform.localPosition = new Vector3(r, iCollisionHole.y, 0f);
        Collision_r.GetComponent<RectTransform>().sizeDelta = new Vector2(rw, iCollisionHole.h);
        Collision_c.gameObject.SetActive( iCollisionHole.isColNext );
    }

    /// <summary>
    /// オブジェクトをステージから外した位置に移動する
    /// </summary>
    private void HideAttachStage(Stage iTarget) {
        // Moves the stage two screen widths to the left, 2560 units, instead of deactivating it,
        // so it can keep loading while out of view.
        iTarget.gameObject.transform.localPosition = ATTACHSTAGE_HIDE_POS;
    }

    /// <summary>
    /// オブジェクトをステージに付随した位置に移動する
    /// </summary>
    private void ShowAttachStage(Stage iTarget) {
        // Puts the stage back at the overlay origin.
        iTarget.gameObject.transform.localPosition = ATTACHSTAGE_SHOW_POS;
    }

    private string TranslateSpecialTag(string iData) {
        iData = TranslateOneSpecialTag(iData, "[RANK]",MyStatus.status.userRank.ToString() );
        iData = TranslateOneSpecialTag(iData, "[COIN]",MyStatus.status.coin.ToString() );
        iData = TranslateOneSpecialTag(iData, "[GEM]",MyStatus.status.totalGem.ToString() );
        return iData;
    }
    private string TranslateOneSpecialTag(string iData, string iTag, string iReplaceData) {
        while (true) {
            int aFindIndex = iData.IndexOf(iTag);
            if (aFindIndex == -1) {
                break;
            } else {
                iData = iData.Replace(iTag, iReplaceData);
            }
        }
        return iData;
    }

    /// <summary>
    /// Null hides the finger. A rotation from 0 to 180 inclusive uses Finger1, and anything else
    /// uses Finger0; for example 90 gives Finger1, while -45 and 270 give Finger0. The rotation is
    /// applied about the z axis.
    /// </summary>
    private void InitializeFinger(SCENARIO_FINGER iFinger) {
        Finger.SetActive(iFinger != null);
        if (iFinger != null) {
            bool isMirror = iFinger.rot >= 0f && iFinger.rot <= 180f;
            Finger0.SetActive(!isMirror);
            Finger1.SetActive(isMirror);
            Finger.transform.localPosition = new Vector2( iFinger.x, iFinger.y );
            Finger.transform.localRotation = Quaternion.Euler(0f, 0f, iFinger.rot);
        }
    }

    /// <summary>
    /// A round marker goes on the first cell, 2 units higher, and an arrow on the midpoint of each
    /// consecutive pair, turned in 45-degree steps by direction. Example: (0,0) to (1,1) puts an
    /// arrow at (50, 50) plus BLOCK_POS at 45 degrees. Two equal cells in a row fall through every
    /// case and keep rotation 0. The objects are parented under the current stage's attached
    /// images.
    /// </summary>
    private void InitializeBlockArrow(SCENARIO_BLOCKARROW[] iBlockArrow) {
        // 矢印の最初に表示される丸型のアイコン
        if (iBlockArrow != null) {
            if (iBlockArrow.Length >= 1) {
                GameObject aRoundObj = (GameObject)Instantiate(Resources.Load("Prefabs/UI/Tutorial/BlockRoundLine"));
                aRoundObj.transform.SetParent(CurrentStage.GetAttachImages().transform);
                aRoundObj.transform.localScale = Vector3.one;
                aRoundObj.transform.localPosition = new Vector2(iBlockArrow[0].x * 100, iBlockArrow[0].y * 100 + 2) + GameManager.BLOCK_POS;
            }

            for (int i = 0; i < iBlockArrow.Length - 1; i++) {
                float x = (iBlockArrow[i].x + iBlockArrow[i + 1].x) * 0.5f;
                float y = (iBlockArrow[i].y + iBlockArrow[i + 1].y) * 0.5f;
                int diffX = iBlockArrow[i + 1].x - iBlockArrow[i].x;
                int diffY = iBlockArrow[i + 1].y - iBlockArrow[i].y;
                float rot = 0f;
                if (diffX > 0 && diffY == 0) {
                    rot = 0f;
                } else if (diffX > 0 && diffY > 0) {
                    rot = 45f;
                } else if (diffX == 0 && diffY > 0) {
                    rot = 90f;
                } else if (diffX < 0 && diffY > 0) {
                    rot = 135f;
                } else if (diffX < 0 && diffY == 0) {
                    rot = 180f;
                } else if (diffX < 0 && diffY < 0) {
                    rot = 225f;
                } else if (diffX == 0 && diffY < 0) {
                    rot = 270f;
                } else if (diffX > 0 && diffY < 0) {
                    rot = 315f;
                }
                GameObject aArrowObj = (GameObject)Instantiate(Resources.Load("Prefabs/UI/Tutorial/BlockArrow")); 
                aArrowObj.transform.SetParent(CurrentStage.GetAttachImages().transform);
                aArrowObj.transform.localScale = Vector3.one;
                aArrowObj.transform.localPosition = new Vector2( x*100, y*100 ) + GameManager.BLOCK_POS;
                aArrowObj.transform.localRotation = Quaternion.Euler(0f, 0f, rot);
            }
        }
    }



    /// <summary>
    /// メッセージの途中でタップされた時の処理
    /// </summary>
    private void SkipMessage() {
        IsShowingMessage = false;
        CurrentMessageTarget.text = CurrentMessage;
    }

    /// <summary>
    /// True if any entry in the master belongs to the dungeon id, whether or not it is cleared.
    /// </summary>
    public bool GetIsExistScenarioByDungeonId( int iDungeonId ) {
        for( int i = 0; i < ScenarioMaster.scenarioDatas.Length; i++ ) {
            if( ScenarioMaster.scenarioDatas[i].DungeonId == iDungeonId ) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the first entry with the id, or null; entries with the same id after it are never
    /// returned.
    /// </summary>
    public SCENARIO_DATA GetScenarioDataById( int iId ) {
        for( int i = 0; i < ScenarioMaster.scenarioDatas.Length; i++ ) {
            if( ScenarioMaster.scenarioDatas[i].ScenarioId == iId ) {
                return ScenarioMaster.scenarioDatas[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first matching dungeon setup, or null; a null tutorialDungeonData array throws
    /// NullReferenceException.
    /// </summary>
    public TUTORIAL_DUNGEON_DATA GetTutorialDungeonDataByDungeonId( int iDungeonId ) {
        for( int i = 0; i < ScenarioMaster.tutorialDungeonData.Length; i++ ) {
            if( ScenarioMaster.tutorialDungeonData[i].dungeonId == iDungeonId ) {
                return ScenarioMaster.tutorialDungeonData[i];
            }
        }
        return null;
    }
}
