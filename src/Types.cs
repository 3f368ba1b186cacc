/// <summary>
/// Holds shared integer and string codes for item types, item categories, area types and gem types,
/// which other code compares against data values.
/// </summary>
public class Types
{

	// ============================================================
	// アイテムタイプ--アイテムの除外や対象とする種別で使う
	// ============================================================
	public const int ITEM_TYPE = 14;
	public const int ITEMTYPE_COIN = 1;
	public const int ITEMTYPE_GEM = 2;
	public const int ITEMTYPE_ITEM = 3;
	public const int ITEMTYPE_ENERGY = 4;
	public const int ITEMTYPE_EXP = 5;
	public const int ITEMTYPE_CLEARPOINT = 6;
	public const int ITEMTYPE_MESSAGETEXT = 7;
	public const int ITEMTYPE_SHIMOBE = 8;
	public const int ITEMTYPE_EMPTYSHELL = 9;
	public const int ITEMTYPE_ACCESSORY = 10;
	public const int ITEMTYPE_FRIENDPOINT = 11;
	public const int ITEMTYPE_DAILYDUNGEONENERGYKEY = 12;
	public const int ITEMTYPE_TOWERDUNGEONENERGYKEY = 13;
	/// <summary>
	/// The values are not in declaration order: this key is 16, the two point types below are 14
	/// and 15, and ITEM_TYPE above also equals ITEMTYPE_FEVERPOINT.
	/// </summary>
	public const int ITEMTYPE_CHALLENGEDUNGEONENERGYKEY = 16;
	public const int ITEMTYPE_FEVERPOINT = 14;
	public const int ITEMTYPE_DAMAGEPOINT = 15;
	// ============================================================
	// アイテムカテゴリ--重複所持しないアイテムの判定などに使う
	// ============================================================
	public const int ITEMITEMCATEGORY_GACHATICKET = 1;
	public const int ITEMITEMCATEGORY_DUNGEONTICKET = 2;
	/// <summary>
	/// Categories are grouped by hundreds: 1 and 2 for tickets, 1xx for boosters, 2xx for potions
	/// and 3xx for exp stone, limit break and plus, in steps of 10 within each group.
	/// </summary>
	public const int ITEMITEMCATEGORY_BOOSTER_ATACK = 101;
	public const int ITEMITEMCATEGORY_BOOSTER_HP = 111;
	public const int ITEMITEMCATEGORY_BOOSTER_EXP = 121;
	public const int ITEMITEMCATEGORY_ENERGYPOTION = 201;
	public const int ITEMITEMCATEGORY_DAYLYDUNGEONPOTION = 211;
	public const int ITEMITEMCATEGORY_TOWERDUNGEONPOTION = 221;
	public const int ITEMITEMCATEGORY_EXPSTONE = 301;
	public const int ITEMITEMCATEGORY_LIMITBREAK = 311;
	public const int ITEMITEMCATEGORY_PLUS = 321;
	// ============================================================
	// エリアタイプ--Effect，SoundなどのResouceリソースの判定に使う
	// ============================================================
	public const string AREATYPE_NORMAL = "normal";
	public const string AREATYPE_SPECIAL = "special";
	public const string AREATYPE_EVENT = "event";
	public const string AREATYPE_CHALLENGE = "challenge";


	/// <summary>
	/// Lists three of the four area types; AREATYPE_CHALLENGE is not included, so code that walks
	/// this array skips it.
	/// </summary>
	public static string[] AREATYPES = { AREATYPE_NORMAL, AREATYPE_SPECIAL, AREATYPE_EVENT };

	// ============================================================
	// ジェム種別--ジェムの取得や消費で使用
	// ============================================================
	public const int GEMTYPE_ALL = 0;
	public const int GEMTYPE_PAID = 1;
	public const int GEMTYPE_FREE = 2;
}
