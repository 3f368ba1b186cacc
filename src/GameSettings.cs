/*
 * Holds game-wide tuning values as static properties that one JSON document fills in a single
 * step. Initialize hands the JSON to LitJson's JsonMapper.ToObject<GameSettings> and discards the
 * instance it returns. What it keeps are the values the mapping assigns to the shared static
 * properties. It then derives the block totals from the grid size. The nested classes receive
 * nested JSON objects the same way. Initialize must run before any setting is read, because until
 * then every member holds its type's default.
 */
using UnityEngine;
using LitJson;
using UnityEngine.UI;

/// <summary>
/// Values are process-wide: a second Initialize call overwrites only the keys its JSON contains and
/// leaves every other value from the earlier call.
/// </summary>
public class GameSettings {
    /// <summary>
    /// A plain static field that Initialize sets to MAX_BLOCK_COUNT after mapping, so whatever it
    /// held before, including a JSON value, is replaced.
    /// </summary>
    public static int MAX_LAYEROBJECT_COUNT = 0;

    /// <summary>
    /// Parameterless public constructor the JSON mapper uses to create its throwaway instance; it
    /// sets nothing, so all state lives in the statics.
    /// </summary>
    public GameSettings() {

    }
    /// <summary>
    /// Static auto-properties with no validation: a key missing from the JSON leaves 0, null, or a
    /// zeroed Color or vector, and an out-of-range value is stored exactly as given.
    /// </summary>
    public static  int SCREEN_WIDTH { get; set; }
    public static  int SCREEN_HEIGHT { get; set; }
    /// <summary>
    /// Grid size in blocks; Initialize multiplies the two, so both must come from the JSON for
    /// MAX_BLOCK_COUNT to be meaningful.
    /// </summary>
    public static  int BLOCKCOUNT_X { get; set; }
    public static  int BLOCKCOUNT_Y { get; set; }
    /// <summary>
    /// Derived rather than read: Initialize overwrites any JSON value here with BLOCKCOUNT_X *
    /// BLOCKCOUNT_Y.
    /// </summary>
    public static  int MAX_BLOCK_COUNT { get; set; }
    public static  float MYHP_WARNING_PER { get; set; }

    /// <summary>
    /// Jagged table: each inner array keeps whatever length the JSON gives it, and an absent key
    /// leaves the outer array null.
    /// </summary>
    public static  int[][] MATCH_SHIMOBE_TYPES { get; set; }

    /// <summary>
    /// These three and the three UNMATCH_ values below are separate keys; nothing here ties one set
    /// to the other.
    /// </summary>
    public static  float MATCH_SHIMOBE_TYPE_ATTACKBONUS { get; set; }
    public static  float MATCH_SHIMOBE_TYPE_HEALINGBONUS { get; set; }
    public static  float MATCH_SHIMOBE_TYPE_HPBONUS { get; set; }

    public static  float UNMATCH_SHIMOBE_TYPE_ATTACKBONUS { get; set; }
    public static  float UNMATCH_SHIMOBE_TYPE_HEALINGBONUS { get; set; }
    public static  float UNMATCH_SHIMOBE_TYPE_HPBONUS { get; set; }

    public static  float ATTACK_RATE { get; set; }
    public static  float NORMAL_DAMAGE_RATE { get; set; }
    public static  float HEALING_RATE { get; set; }

    public static  float SAME_COLOR_ATTACK_BONUS { get; set; }
    /// <summary>
    /// Array stored with whatever length the JSON supplies, so code indexing it must stay within
    /// that length.
    /// </summary>
    public static  float[] CHAIN_BLOCK_ATTACK_BONUS { get; set; }

    public static  float DAMAGE_EFFECT_BASE_SIZE { get; set; }
    public static  float DAMAGE_EFFECT_ADD_SIZE { get; set; }
    public static  float DAMAGE_EFFECT_MAX_SIZE { get; set; }
    public static  float AROUND_DAMAGE_RATIO { get; set; }
    public static  float NOT_WEAKPOINT_DAMAGERATE { get; set; }

    public static  float DEATH_ANIMATION_TIME { get; set; }
    public static  float DEATH_ANIMATION_SCALE { get; set; }
    public static  float DEATH_ANIMATION_MAXDIST_X { get; set; }
    public static  float DEATH_ANIMATION_MAXDIST_Y { get; set; }
    public static  float DEATH_ANIMATION_INTERVAL { get; set; }

    /// <summary>
    /// Six arrays read independently; nothing here makes their lengths agree, so a lookup that uses
    /// one index across all of them relies on the JSON giving each the same length.
    /// </summary>
    public static  float[] DIFFICULTY_ENEMY_HP_RATE { get; set; }
    public static  float[] DIFFICULTY_ENEMY_ATTACK_RATE { get; set; }
    public static  float[] DIFFICULTY_ENEMY_HEALING_RATE { get; set; }
    public static  float[] DIFFICULTY_ENEMY_COIN_RATE { get; set; }
    public static  float[] DIFFICULTY_ENEMY_EXP_RATE { get; set; }
    public static  float[] DIFFICULTY_CP_RATE { get; set; }

    /// <summary>
    /// Maximum and default counts are separate keys; any ordering between a pair, such as default
    /// not exceeding maximum, is left to the JSON.
    /// </summary>
    public static  int NUMBERSPRITEDAMAGE_MAX_COUNT { get; set; }
    public static  int NUMBERSPRITEDAMAGE_DEFAULT_COUNT { get; set; }
    public static  int NUMBERSPRITECOMBO_MAX_COUNT { get; set; }
    public static  int NUMBERSPRITECOMBO_DEFAULT_COUNT { get; set; }

    public static  int COMBOBONUS_MIN_COUNT { get; set; }
    public static  int COMBOBONUS_ADD_COUNT { get; set; }
    public static  int COMBOBONUSSPAWN_MAX_COUNT { get; set; }
    public static  int COMBOBONUSSPAWN_LEVEL { get; set; }
    public static  int COMBOBONUSSPAWN_LEVELADD { get; set; }


    public static  int COLOR_TYPE { get; set; }
    public static  float DELETING_DELAY { get; set; }
    public static  float DELETING_SPEED { get; set; }
    public static  float DELETING_SPEED_ACCELE { get; set; }
    public static  float DELETING_SPEED_MAX { get; set; }
    public static  int ATTACK_UFO_INTERPOLATE { get; set; }
    public static  float ATTACK_UFO_DELETINGSPEED { get; set; }
    public static  float ATTACK_UFO_LASTSPEED { get; set; }
    /// <summary>
    /// Color and vector settings are filled by the same mapping as the numbers, and a missing key
    /// leaves all their components at zero.
    /// </summary>
    public static  Color COLOR_LIGHT { get; set; }
    public static  Color COLOR_DARK { get; set; }
    public static  float FALL_SPEED { get; set; }
    public static  float DELETABLE_DRAG_DISTANCE { get; set; }
    public static  int[] DEFAULT_LAYEROBJECT_COUNTS { get; set; }

    public static  int CHARACTER_COUNT { get; set; }

    public static  Vector2 GOTCOIN_TARGET_POS { get; set; }
    public static  int COINBOX_TYPE { get; set; }
    public static  int COINBOX_COIN_TYPE { get; set; }
    public static  int MAX_COINBOX_COUNT { get; set; }
    public static  int MAX_GOTCOINEFFECT_COUNT { get; set; }
    public static  int DEFAULT_GOTCOINEFFECT_COUNT { get; set; }
    public static  float GOTCOIN_NUMERANIMATION_TIME { get; set; }

    public static  int MAX_ENEMY_COUNT { get; set; }
    public static  Color ENEMY_COLOR_NORMAL { get; set; }
    public static  Color ENEMY_COLOR_ALPHA { get; set; }
    public static  Vector2 ATTACHENEMY_SCALE { get; set; }
    public static  Vector2 ATTACHENEMY_POSITION { get; set; }
    public static  Vector2 ENEMY_POSITION { get; set; }
    public static  float ENEMY_HPBARRED_SCALE_OFFSET { get; set; }
    public static  float ENEMY_HPBARRECOVER_SCALE_OFFSET { get; set; }
    public static  float ENEMY_THROW_BASETIME { get; set; }
    public static  float ENEMY_THROW_SPEED { get; set; }
    public static  float ENEMY_ATTACK_INTERVAL { get; set; }

    public static  Vector2 ATTACHBOSS_SCALE { get; set; }
    public static  Vector2 ATTACHBOSS_POSITION { get; set; }
    public static  Vector2 BOSS_POSITION { get; set; }


    public static  int ENEMY_BLINK_CYCLE { get; set; }
    public static Vector3 LAYEROBJECT_SELECTED_SCALE { get; set; }


    /// <summary>
    /// Array of colors kept in JSON order; its length is whatever the JSON lists.
    /// </summary>
    public static  Color[] BOSS_HPBAR_COLORS { get; set; }


    public static  Vector3 RESCUEUFO_STARTPOS { get; set; }
    public static  Vector3 RESCUEUFO_ENDPOS { get; set; }
    public static  Vector3 RESCUEUFO_OFFSET { get; set; }


    public static  int MAX_CHEST_COUNT { get; set; }
    public static  int DEFAULT_CHEST_COUNT { get; set; }
    public static  int GOTCHEST_WAIT_COUNT { get; set; }
    public static  Vector2[] GOTCHEST_TARGETPOS { get; set; }
    public static  float GOTCHEST_EFFECT_TIMEBASE { get; set; }
    public static  float GOTCHEST_EFFECT_TIMEADD { get; set; }
    public static  float GOTCHEST_EFFECT_CONTROLOFFSETY { get; set; }
    public static  Vector3 RESULTCHEST_BASEPOS { get; set; }
    public static  Vector3 RESULTCHEST_OFFSET { get; set; }
    public static  int RESULTCHEST_VIEWCOUNT_X { get; set; }
    public static  int RESULTCHEST_VIEWCOUNT_Y { get; set; }

    public static  int MAX_LASER_COUNT { get; set; }
    public static  int DEFAULT_LASER_COUNT { get; set; }

    public static  float ENEMY_NORMAL_LASER_WIDTH { get; set; }
    public static  float ENEMY_NORMAL_LASER_TIME { get; set; }
    public static  float COLORBLOCK_SICK_LASER_WIDTH { get; set; }
    public static  float COLORBLOCK_SICK_LASER_TIME { get; set; }

    public static  int MAX_MAGIC_COUNT { get; set; }
    public static  int DEFAULT_MAGIC_COUNT { get; set; }
    public static  float MAGIC_SPEED { get; set; }
    /// <summary>
    /// Jagged color table; each inner array may have its own length.
    /// </summary>
    public static  Color[][] MAGIC_COLORS { get; set; }
    /// <summary>
    /// Lower and upper bounds are read as separate keys and are not checked against each other
    /// here.
    /// </summary>
    public static  int DEFAULT_BOMB_LEFT_TIME_MIN { get; set; }
    public static  int DEFAULT_BOMB_LEFT_TIME_MAX { get; set; }



    public static float GAMEUI_SHAKE_SIZE_DEFAULT { get; set; }
    public static float GAMEUI_SHAKE_SIZE_RATE { get; set; }
    public static float GAMEUI_MAX_SHAKE_SIZE { get; set; }
    public static float GAMEUI_SHAKE_SIZE_DELETERATE { get; set; }
    public static float GAMEUI_MYHP_ANIMATION_TIME { get; set; }

    public static float SHAKE_SIZE_DEFAULT { get; set; }
    public static float SHAKE_SIZE_RATE { get; set; }
    public static float MAX_SHAKE_SIZE { get; set; }
    public static float SHAKE_SIZE_DELETERATE { get; set; }
    public static float SHAKE_ROTATION_RATE { get; set; }

    public static float BARRIER_SHAKE_SIZE { get; set; }
    public static float BARRIER_SHAKE_SIZE_DELETERATE { get; set; }



    public static  int FEVERBLOCK_POINT        { get; set; }
    public static  int MAX_FEVER_COUNT      { get; set; }
    public static  float FEVERBLOCK_BONUSRATIO { get; set; }
    public static  int DEFAULT_FEVER_COUNT  { get; set; }
    public static  int GOTFEVER_WAIT_COUNT  { get; set; }
    public static  Vector2 FEVER_TARGETPOS  { get; set; }
    public static  int FEVER_TIME { get; set; }
    public static  int RECOVER_FIVER_TIME { get; set; }
    public static  float FEVERTIME_MYTURNSPCHARGE { get; set; }
    public static  float GAMESPEED_FEVER    { get; set; }
    public static  float GAMESPEED_COMBO_ADD    { get; set; }
    public static  float GAMESPEED_COMBO_MAX    { get; set; }
    public static  float GOTFEVER_EFFECT_TIMEBASE { get; set; }
    public static  float GOTFEVER_EFFECT_TIMEADD { get; set; }
    public static  float GOTFEVER_EFFECT_CONTROLOFFSETY { get; set; }
    public static  float COLLECTFEVER_NORMALRADIUS { get; set; }


    /// <summary>
    /// One object built from a nested JSON object; an absent key leaves it null.
    /// </summary>
    public static  EnemyData.ENEMY_CHEST SUBSTITUTE_CHEST_DATA { get; set; }


    //スペシャル設定エラー
    public static  string DOUBLE_SPSKILLBLOCK_ERROR { get; set; }       //スキルブロックを配置する設定が複数入った場合のエラー
    /// <summary>
    /// Unlike the other settings, these messages are instance properties of a nested class, so one
    /// nested JSON object fills them through SP_ERRORS.
    /// </summary>
    public class SpErrors
    {
        public string NOEXIST_SKILLBLOCK_ERROR { get; set; }     //スキル用の玉が配置できなかった場合のエラー
        public string NOEXIST_SPAWNSKILL { get; set; }              //スキルブロック配置系のスペシャルであるのにスキル用ブロックを配置する設定が入ってない場合のエラー
        public string HP_FULL { get; set; }                         //HPが満タンの時のレイズエラー
        public string NOEXIST_SICK { get; set; }                    //状態異常の場合のエラー
        public string NOEXIST_MATCHCOLOR { get; set; }              //色消しの場合のエラー
        public string NOEXIST_SICKBLOCK { get; set; }               //状態異常玉消しサポートで状態異常玉が無いエラー
        public string NOEXIST_BOMB { get; set; }               //爆弾復活空整備２の時で爆弾玉が無い場合のエラー
        public string NOEXIST_SICKBLOCKFORCHANGESKILL { get; set; }//状態異常玉を消して組み変えスキルの時で消す玉がない場合のエラー
        public string NOEXIST_SICKBLOCKORHEALBLOCKFORCHANGESKILL { get; set; }//状態異常玉か回復スキル玉を消して組み変えスキルの時で消す玉がない場合のエラー
    }
    /// <summary>
    /// Null until the JSON supplies this key, so reading any message through it needs the key
    /// present.
    /// </summary>
    public static  SpErrors SP_ERRORS { get; set; }
    public static  string DOUBLE_SPSKILLLEVELUP_ERROR { get; set; }//ハンターが使うスキルが２個存在してしまう場合のエラー



    public static  int MAX_HEAL_COUNT { get; set; }
    public static  int DEFAULT_HEAL_COUNT { get; set; }
    public static  int GOTHEAL_WAIT_COUNT { get; set; }
    public static  Vector2 GOTHEAL_TARGETPOS { get; set; }
    public static  float GOTHEAL_EFFECT_TIMEBASE { get; set; }
    public static  float GOTHEAL_EFFECT_TIMEADD { get; set; }
    public static  float GOTHEAL_EFFECT_CONTROLOFFSETY { get; set; }

    public static  int MAX_SKILLBLOCK_COUNT { get; set; }
    public static  float SKILL_EFFECT_TIME_DEF { get; set; }
    public static  float SKILL_EFFECT_TIME_OFFSET { get; set; }
    public static  float SKILL_EFFECT_TIME_MIN { get; set; }
    public static  float SKILL_DONE_TIME_DEF { get; set; }
    public static  float SKILL_DONE_TIME_OFFSET { get; set; }
    public static  float SKILL_DONE_TIME_MIN { get; set; }
    public static  float SKILL_COMBO_BONUSRATE { get; set; }
    public static  float SKILL_COMBO_ADD_BONUSRATE { get; set; }
    public static  float SKILL_COMBO_MAX_BONUSRATE { get; set; }
    public static  float SKILL_MULTIHIT_TIME_OFFSET { get; set; }

    public static  Color[] BARRIER_COLORS { get; set; }
    public static  Color[] PAINT_COLORS { get; set; }
    public static  Color[] SUPERGASSMOKE_COLORS { get; set; }

    public static  int MAX_SHIMOBE_COUNT { get; set; }
    public static  Vector2 ATTACHSHIMOBE_SCALE { get; set; }
    public static  Vector2 ATTACHSHIMOBE_RESULT_SCALE { get; set; }

    public static  int ATTRIBUTE_COUNT { get; set; }
    public static  Color[] FIRE_PARTICLE_START_COLORS { get; set; }

    public static  float CLEARANIMATION_FIREWORKS_START { get; set; }
    public static  float CLEARANIMATION_FIREWORKS_INTERVAL { get; set; }
    public static  int CLEARANIMATION_FIREWORKS_COUNT { get; set; }

    public static  float FIRST_CLEAR_REWARD_RATIO { get; set; }

    public static  float RESULT_PAGE_ANIMATIONTIME { get; set; }
    public static  float RESULT_SHIMOBEICON_MOVETIME { get; set; }
    public static  float RESULT_SHIMOBEICON_MOVETIMEDELAY { get; set; }
    public static  Vector3 RESULT_SHIMOBEICON_IMAGESCALE { get; set; }
    public static  Vector3 RESULT_SHIMOBEICON_BASEPOS { get; set; }
    public static  Vector3 RESULT_SHIMOBEUNIT_BASEPOS { get; set; }
    public static  float RESULT_SHIMOBEUNIT_OFFSET_Y { get; set; }
    public static  float RESULT_SHIMOBEEXP_FILLTIME { get; set; }
    public static  float RESULT_GOTNUM_ANIMATIONTIME { get; set; }
    public static  float RESULT_GOTNUM_ANIMATION_OFFSETTIME { get; set; }
    public static float SLEEP_DAMAGEBONUS { get; set; }
    public static  float SLEEP_MYDAMAGEADDRATE { get; set; }
    public static  float POISON_DAMAGEBONUS { get; set; }
    public static  float POISON_MYDAMAGERATE { get; set; }
    public static  float COLORBLOCK_SICKDAMAGE_RATIO { get; set; }
    public static  int FEATURE_ADDSICK_LEVEL { get; set; }
    public static  int FEATURE_ADDSICK_TURN { get; set; }
    public static  int SICK_FORGET_MINUSCHARGE_COUNT { get; set; }

    public static  float SHIMOBEBALLOON_TIME { get; set; }
    /// <summary>
    /// Message arrays keep the JSON order and length; an absent key leaves the array null.
    /// </summary>
    public static  string[] FEVER_BUTTON_NOCHARGED_MESSAGES { get; set; }
    public static  string[] FEVER_BUTTON_CHARGED_MESSAGES { get; set; }
    public static  string[] FEVER_BUTTON_FEVER_MESSAGES { get; set; }

    public static  string[] SICK_SLEEP_SP_MESSAGES { get; set; }
    public static  string[] SICK_PARALYZE_SP_MESSAGES { get; set; }
    public static  string[] SICK_FORGET_SP_MESSAGES { get; set; }


    public static  int MAX_BUFF_COUNT { get; set; }


    public static  float METEO_SPEED { get; set; }
    public static  float ARROW_SPEED { get; set; }
    public static  int ARROW_VIEWCOUNT { get; set; }
    public static  int ARROW_SHOWCOUNT { get; set; }

    /// <summary>
    /// Array stored as given; its length comes from the JSON alone.
    /// </summary>
    public static  float[] SkillIntelliByRare { get; set; }
    /// <summary>
    /// Each of these three holds one object built from a nested JSON object, and each stays null if
    /// its key is absent.
    /// </summary>
    public static  SKILL_DATA SkillData { get; set; }
    public static  SKILL_DATA_NORMAL SkillDataNormal { get; set; }
    public static  SKILL_DATA_FEVER SkillDataFever { get; set; }

    /// <summary>
    /// Id list kept in JSON order with no duplicate check.
    /// </summary>
    public static  int[] DAPPIKAN_ENEMYIDS { get; set; }

    public static  float SUPPORTER_SP_GAUGE { get; set; }
    public static  int SUPPORTER_SP_COUNT { get; set; }

    public static  int CLAIRE_AREA_ID { get; set; }
    public static  int ALGOL_AREA_ID { get; set; }

    /// <summary>
    /// Instance properties so that the nested JSON object under SkillData maps onto one object.
    /// </summary>
    public class SKILL_DATA
    {
        public int COUNT_SKILL_0_LENGTH { get; set; }
        public int COUNT_SKILL_0_LEVELUPLENGTH { get; set; }
        public int MIN_RECT_SIZE { get; set; }
        public int MIN_LINE_SIZE { get; set; }
    }
    /// <summary>
    /// Same members as SKILL_DATA_FEVER; separate types let SkillDataNormal and SkillDataFever take
    /// separate JSON objects that use the same key names.
    /// </summary>
    public class SKILL_DATA_NORMAL
    {
        public float BIGBOMB_DAMAGE { get; set; }
        public float BIGBOMB_DAMAGE_ADD { get; set; }
        public float BIGBOMB_SIZE { get; set; }
        public float DARKBOMB_DAMAGE { get; set; }
        public float DARKBOMB_DAMAGE_ADD { get; set; }
        public float DARKBOMB_SIZE { get; set; }
        public float LASER_DAMAGE { get; set; }
        public float LASER_DAMAGE_ADD { get; set; }
        public float LASER_SIZE { get; set; }
        public int LASER_HITCOUNT { get; set; }
        public float HEAL_POWER { get; set; }
        public float HEAL_POWER_ADD { get; set; }
        public float METEO_SIZE { get; set; }
        public float METEO_POWER { get; set; }
        public float METEO_POWER_ADD { get; set; }
        public int METEO_COUNT { get; set; }
    }
    public class SKILL_DATA_FEVER
    {
        public float BIGBOMB_DAMAGE { get; set; }
        public float BIGBOMB_DAMAGE_ADD { get; set; }
        public float BIGBOMB_SIZE { get; set; }
        public float DARKBOMB_DAMAGE { get; set; }
        public float DARKBOMB_DAMAGE_ADD { get; set; }
        public float DARKBOMB_SIZE { get; set; }
        public float LASER_DAMAGE { get; set; }
        public float LASER_DAMAGE_ADD { get; set; }
        public float LASER_SIZE { get; set; }
        public int LASER_HITCOUNT { get; set; }
        public float HEAL_POWER { get; set; }
        public float HEAL_POWER_ADD { get; set; }
        public float METEO_SIZE { get; set; }
        public float METEO_POWER { get; set; }
        public float METEO_POWER_ADD { get; set; }
        public int METEO_COUNT { get; set; }
    }

    /// <summary>
    /// ゲーム設定の初期化
    /// </summary>
    /// <param name="iJson"ゲーム設定.xlsxを出力したJSON></param>
    public static void Initialize(string iJson)
    {
        // The returned object is discarded: the call is made for the static properties it assigns
        // while mapping iJson, and those are what the rest of the class serves.
        JsonMapper.ToObject<GameSettings>(iJson);

        // Must follow the mapping because it reads the grid size just loaded; for example,
        // BLOCKCOUNT_X 6 and BLOCKCOUNT_Y 8 give 48.
        MAX_BLOCK_COUNT = BLOCKCOUNT_X * BLOCKCOUNT_Y;
        // Copied from the block total, so with the 6 by 8 grid this is also 48.
        MAX_LAYEROBJECT_COUNT = MAX_BLOCK_COUNT;
    }
}
