/*
 * Loads the table of specials from JSON into the static SpMasterData and looks entries up by id.
 * Initialize maps the JSON through JsonMapper.ToObject<SpMaster>, keeping only the static property
 * it fills. It then turns literal backslash-n sequences in each description into line breaks.
 * GetSpDataBySpId scans that array, so Initialize must run first; before that SpMasterData is null
 * and the lookup throws.
 */
using UnityEngine;

using LitJson;

public class SpMaster {
    /// <summary>
    /// Null until Initialize maps a JSON key of this name; entries keep their JSON order.
    /// </summary>
    public static SpMaster.SP_DATA[] SpMasterData { get; set; }

    //スペシャルのタイプ
    public const string TYPE_SPAWNSKILL = "spawnskill"; //スキルブロックを配置
    public const string TYPE_SKILLLEVELUP = "skilllevelup"; //スキルのレベルアップ
    public const string TYPE_SKILLRANDOMDROP = "skillrandomdrop"; //スキルのランダム入れ替え
    public const string TYPE_SHIELD = "shield"; //防御力アップ
    public const string TYPE_SICKSHIELD = "sickshield"; //毒・睡眠効果+X%
    public const string TYPE_SICKSHIELDSHIELD = "sickshieldshield"; //状態異常C玉耐性
    public const string TYPE_SWORD = "sword"; //攻撃力X％
    public const string TYPE_HEAL = "heal"; //回復力X％
    public const string TYPE_REGENE = "regene"; //毎ターンXXを回復
    public const string TYPE_ATTACKRANDOMONE_BYATTACK = "attackrandomonebyattack"; //敵1体に攻撃力X%ダメージ
    public const string TYPE_ATTACKRANDOMONE_BYVALUE = "attackrandomonebyvalue"; //敵1体に固定XXダメージ
    public const string TYPE_ATTACKRANDOMONE_BYHPPER = "attackrandomonebyhpper"; //敵1体にXX%ダメージ
    public const string TYPE_ATTACKALL_BYATTACK = "attackallbyattack"; //敵全体に攻撃力X%ダメージ
    public const string TYPE_ATTACKALL_BYVALUE = "attackallbyvalue"; //敵全体に固定XXダメージ
    public const string TYPE_ATTACKALL_BYHPPER = "attackallbyhpper"; //敵全体にXX%ダメージ
    public const string TYPE_COLORCHANGE = "colorchange"; //X色消し
    public const string TYPE_SCREAM = "scream"; //X色１ブロック破壊
    public const string TYPE_SUPERGAS = "supergas"; //ランダムな色が左右にXX列破壊
    public const string TYPE_BREAKSICKBLOCK = "breaksickblock"; //状態異常ブロックを全て消去
    public const string TYPE_BREAKBOMB = "breakbomb"; //舞台上の爆弾を全消しして生き返る
    public const string TYPE_REMAKESKILL = "remakeskill"; //とっているスキル全て溜めるまで消えなくする
    public const string TYPE_DRAIN = "drain"; //状態異常になるかわりに、状態異常で受けたダメージ分回復
    public const string TYPE_SPBOOST = "spboost";
    public const string TYPE_FIXCOLOR = "fixcolor";//色固定

    //回復系のタイプ
    public const string SUBTYPE_HEALTYPE_HP = "hp"; //HPを回復
    public const string SUBTYPE_HEALTYPE_SICK = "sick"; //状態異常を回復
    public const string SUBTYPE_HEALTYPE_HPANDSICK = "hpandsick"; //状態異常を回復し、HPも大回復

    //攻撃系のタイプ
    public const string TARGETTYPE_RANDOM = "random"; //ランダムに対象決定
    public const string TARGETTYPE_ALL = "all"; //全てに攻撃
    public const string TARGETTYPE_SELF = "self"; //自分自身に
    public const string TARGETTYPE_OTHER = "other"; //対象の攻撃は除外

    //状態JのVALUETYPE
    public const string VALUETYPE_VALUE = "value"; //固定値でスタートする
    public const string VALUETYPE_PER = "per"; //割合でスタートする


    /// <summary>
    /// One special; its effects array holds however many effect entries the JSON lists for it.
    /// </summary>
    public class SP_DATA
    {
        public int spId;
        public string name;
        public string descript;
        public SP_EFFECT[] effects;
    }

    /// <summary>
    /// Public fields filled from JSON; a missing key leaves 0 for the ints and null for the
    /// strings.
    /// </summary>
    public class SP_EFFECT
    {
        public string type; //スペシャルのタイプ
        public string subtype;
		public string target; //対象ユニットのタイプ
        public int skillid; //スキルID
        public int skilllevel; //スキルレベル
        public int count; //数値N
        public int value; //固定値
        public string valuetype; //「固定値の値」or「X％の値」かの状態 
    }

    /// <summary>
    /// スペシャルの初期化
    /// </summary>
    /// <param name="iJson">スペシャル設定.xlsxを出力したJSON</param>
    public static void Initialize(string iJson) {
        // The mapped instance is thrown away; only the static SpMasterData it sets is used.
        JsonMapper.ToObject<SpMaster>(iJson);

        for (int i = 0; i < SpMasterData.Length; i++)
        {
            // The C# literal "\\n" is a backslash followed by n, so text such as A\nB read from
            // the JSON becomes two lines; a null descript throws here.
            SpMasterData[i].descript = SpMasterData[i].descript.Replace("\\n", "\n");
        }
    }

    public static SpMaster.SP_DATA GetSpDataBySpId(int iId)
    {
        for (int i = 0; i < SpMasterData.Length; i++)
        {
            // Linear scan that returns the first match, so when spIds repeat, the earlier entry
            // wins.
            if (SpMasterData[i].spId == iId) { 
                return SpMasterData[i];
            }
         }
        // Null means no special has this id, and callers must check for it.
        return null;
    }
}
