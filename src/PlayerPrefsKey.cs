/*
 * Builds storage key names by putting a shared static prefix in front of fixed base names. Once
 * SetPrifix has stored a prefix, every property getter after that returns prefix plus base name.
 * Before the first SetPrifix call, the getters return the bare base names. SetPrifix should
 * therefore run before any key is read, or values end up under two different names.
 */
using UnityEngine;


public class PlayerPrefsKey
{
	private const string UUID_BASE = "uuid";

	private const string FRIEND_CODE_BASE = "friendCode";

	private const string DUNGEON_PLAYDATA_BASE = "dungeonPlayData21";

	private const string BGM_BASE = "bgm";

	private const string SE_BASE = "se";

	private const string REVIEW_PRESENT_BASE = "reviewPresent";

	private const string HIDE_OVERRANKWARNING_BASE = "hideOverRankWarning";
	private const string INSTALL_TIME_BASE = "installTime";
	private const string IMEI_BASE = "imei";

	/// <summary>
	/// HOST is a plain constant and is the only public key here that never gets the prefix.
	/// </summary>
	public const string HOST = "host";

	/// <summary>
	/// Candidate prefixes that callers can pass to SetPrifix; the class itself never reads these
	/// fields.
	/// </summary>
	public static string PrifixProduction = "pro_";
	public static string PrifixStaging = "stg_";
	public static string PrifixReview = "rev_";
	public static string PrifixDebug = "debug_";
	public static string PrifixDev = "dev_";
	/// <summary>
	/// Empty until SetPrifix runs, so UUID returns "uuid" at first.
	/// </summary>
	private static string Prifix = string.Empty;
	/// <summary>
	/// There is no validation, and a null prefix adds nothing because C# string concatenation
	/// treats null as empty.
	/// </summary>
	public static void SetPrifix(string iPrifix)
	{
		Prifix = iPrifix;
	}

	/// <summary>
	/// Each getter is computed on every read, so it follows later SetPrifix calls; with "stg_" set,
	/// UUID returns "stg_uuid".
	/// </summary>
	public static string UUID {
		get {
			return Prifix + UUID_BASE;
		}
	}

	public static string FRIEND_CODE {
		get {
			return Prifix + FRIEND_CODE_BASE;
		}
	}

	public static string DUNGEON_PLAYDATA {
		get {
			return Prifix + DUNGEON_PLAYDATA_BASE;
		}
	}

	public static string BGM {
		get {
			return Prifix + BGM_BASE;
		}
	}

	public static string SE {
		get {
			return Prifix + SE_BASE;
		}
	}

	public static string REVIEW_PRESENT {
		get {
			return Prifix + REVIEW_PRESENT_BASE;
		}
	}

	public static string HIDE_OVERRANKWARNING {
		get {
			return Prifix + HIDE_OVERRANKWARNING_BASE;
		}
	}


	public static string INSTALL_TIME {
		get {
			return Prifix + INSTALL_TIME_BASE;
		}
	}

	public static string IMEI {
		get {
			return Prifix + IMEI_BASE;
		}
	}



	private const string SHOW_CLEAREDMISSION_BASE = "showClearedMission";

	public static string SHOW_CLEAREDMISSION {
		get {
			return Prifix + SHOW_CLEAREDMISSION_BASE;
		}
	}

	private const string LAST_RECOVER_BY_MOVIE_TIME_BASE = "lastRecoverByMovieTime";
	public static string LAST_RECOVER_BY_MOVIE_TIME {
		get {
			return Prifix + LAST_RECOVER_BY_MOVIE_TIME_BASE;
		}
	}

	/**
	 * デイリー挑戦で年月を保存する
	 */
	private const string LAST_RECOVER_DAY_DAILY_BASE = "lastRecoverDayDaily";
	public static string LAST_RECOVER_DAY_DAILY {
		get {
			return Prifix + LAST_RECOVER_DAY_DAILY_BASE;
		}
	}

	/**
	 * 長期挑戦で年月を保存する
	 */
	private const string LAST_RECOVER_DAY_CHALLENGE_BASE = "lastRecoverDayChallenge";
	public static string LAST_RECOVER_DAY_CHALLENGE {
		get {
			return Prifix + LAST_RECOVER_DAY_CHALLENGE_BASE;
		}
	}
}
