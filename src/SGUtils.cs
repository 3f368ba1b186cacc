/*
 * Shared helpers for the whole game, all static and without state of their own apart from what
 * they read from PlayerPrefs, MyStatus, UserFreeData and the master tables. The time helpers turn
 * the server-corrected epoch milliseconds into Japan-time calendar values; week, two-week period,
 * seed and rotation values are all built on one floor-division week count, so they change together
 * at Monday 0:00 Japan time. The holdings, name, icon and rarity helpers switch on the item type
 * and fall back through ItemMaster for types without a table of their own. The sorting helpers
 * read the player's saved sort settings, and the remaining helpers cover GameObjects, text,
 * hashing and jumping to a scene by name.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ゲーム全体で使う共通処理.
/// 時刻はすべてサーバー補正済みの APIBase.GetEpochMills() を基準にし、日付の区切りは日本時間 (UTC+9) で数える.
/// 報酬・価格の種別は Types.ITEMTYPE_* (1 コイン, 2 ジェム, 3 アイテム, 4 体力, 8 シモベ, 9 抜け殻, 10 アクセサリー,
/// 11 フレンドポイント, 12/13/16 各ダンジョンのキー) の値を使う.
/// </summary>
public static class SGUtils
{
	/// <summary>
	/// Has DateTimeKind.Unspecified, so the DateTimes built from it carry plain wall-clock fields
	/// and do not depend on the device's time zone.
	/// </summary>
	private static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, 0);

	/// <summary>サーバーの日付の区切り (日本時間). 他のクラスも開始日時に 9 時間を足して比べている.</summary>
	private const int SERVER_TIME_OFFSET_HOURS = 9;

	/// <summary>
	/// 86,400,000. It is a long so that the floor divisions on epoch milliseconds stay in 64-bit
	/// arithmetic.
	/// </summary>
	private const long DAY_MILLISECONDS = 24L * 60L * 60L * 1000L;

	/// <summary>1970/1/1 (木曜) から最初の月曜までの日数. 週は月曜始まりで数える.</summary>
	private const int DAYS_TO_FIRST_MONDAY = 4;

	/// <summary>シモベのタイプ数. ソートのフィルター (SHIMOBE_SORT_DATA.filter) は 0 番が全件、1 番以降がタイプ+1.</summary>
	private const int SHIMOBE_TYPE_COUNT = 6;

	/// <summary>端末コードを保存する PlayerPrefs のキー</summary>
	private const string DEVICE_CODE_KEY = "deviceCode";

	#region 時刻

	/// <summary>
	/// エポックミリ秒をサーバーの日時 (日本時間) に変換する
	/// </summary>
	private static DateTime ToServerDateTime(long iMilliSeconds)
	{
		// Moves the instant forward by 9 hours so that the DateTime's fields read as the Japan
		// calendar and clock, e.g. 0 ms gives 1970/1/1 09:00.
		return UNIX_EPOCH.AddMilliseconds(iMilliSeconds).AddHours(SERVER_TIME_OFFSET_HOURS);
	}

	/// <summary>
	/// サーバーの日付 (日本時間の 0 時) をエポックミリ秒に戻す
	/// </summary>
	private static long ToEpochMilliSeconds(DateTime iServerDateTime)
	{
		// Inverse of ToServerDateTime for a wall-clock date: 1970/1/5 00:00 is 4 days =
		// 345,600,000 ms, minus 32,400,000 gives 313,200,000.
		return (long)(iServerDateTime - UNIX_EPOCH).TotalMilliseconds - SERVER_TIME_OFFSET_HOURS * 60L * 60L * 1000L;
	}

	/// <summary>
	/// Division that rounds toward negative infinity, unlike C#'s `/`, which rounds toward zero;
	/// the week and period numbers need it so that times before their base land in the earlier
	/// bucket.
	/// </summary>
	private static long FloorDiv(long iValue, long iDivisor)
	{
		long result = iValue / iDivisor;
		// Only adjusts when there is a remainder and the signs differ: -1 / 7 is 0 in C#, so
		// result becomes -1; 7 / 7 stays 1 and -7 / 7 stays -1.
		if ((iValue % iDivisor != 0) && ((iValue < 0) != (iDivisor < 0)))
		{
			result--;
		}
		return result;
	}

	private static int Mod(long iValue, int iDivisor)
	{
		// Remainder that is never negative for a positive divisor: Mod(-1, 6) = -1 - (-1 * 6) = 5,
		// where -1 % 6 would give -1.
		return (int)(iValue - FloorDiv(iValue, iDivisor) * iDivisor);
	}

	/// <summary>
	/// 現在のサーバー日時 (日本時間)
	/// </summary>
	public static DateTime GetServerDateTime()
	{
		return ToServerDateTime(APIBase.GetEpochMills());
	}

	/// <summary>
	/// 今日 (日本時間) の 0 時から経過したミリ秒
	/// </summary>
	public static int GetTodayPassedMilliSeconds()
	{
		// Shifts the epoch into Japan time before taking the remainder, so that the day boundary
		// falls at 0:00 Japan time rather than 0:00 UTC.
		long local = APIBase.GetEpochMills() + SERVER_TIME_OFFSET_HOURS * 60L * 60L * 1000L;
		// Subtracting floor(local / day) * day leaves 0 to 86,399,999, which fits in an int.
		return (int)(local - FloorDiv(local, DAY_MILLISECONDS) * DAY_MILLISECONDS);
	}

	/// <summary>
	/// 今日の日付文字列 (yyyyMMdd). 日が変わったかの判定に使う
	/// </summary>
	public static string GetDateStringByServerTime()
	{
		return GetYearAndMonthAndDayStrByMilliSeconds(APIBase.GetEpochMills());
	}

	/// <summary>
	/// 日付文字列 (yyyyMMdd)
	/// </summary>
	public static string GetYearAndMonthAndDayStrByMilliSeconds(long iMilliSeconds)
	{
		return ToServerDateTime(iMilliSeconds).ToString("yyyyMMdd");
	}

	/// <summary>
	/// 年月文字列 (yyyyMM)
	/// </summary>
	public static string GetYearAndMonthStrByMilliSeconds(long iMilliSeconds)
	{
		return ToServerDateTime(iMilliSeconds).ToString("yyyyMM");
	}

	/// <summary>
	/// 年月の数値 (yyyyMM)
	/// </summary>
	public static int GetYearAndMonthByMilliSeconds(long iMilliSeconds)
	{
		DateTime date = ToServerDateTime(iMilliSeconds);
		// 2016 January gives 2016 * 100 + 1 = 201601.
		return date.Year * 100 + date.Month;
	}

	/// <summary>
	/// 週の番号 (1970/1/5 の月曜から始まる週を 1 として数える)
	/// </summary>
	private static long GetWeekNumber(long iMilliSeconds)
	{
		// Days since the epoch, counted from Japan-time midnights.
		long days = FloorDiv(iMilliSeconds + SERVER_TIME_OFFSET_HOURS * 60L * 60L * 1000L, DAY_MILLISECONDS);
		// Adding 7 - 4 = 3 makes Monday the first day of a week: day 4 (1970/1/5) gives (4+3)/7 =
		// 1, day 0 (Thursday 1/1) gives 3/7 = 0, and day 10 (Sunday 1/11) still gives 13/7 = 1.
		return FloorDiv(days + (7 - DAYS_TO_FIRST_MONDAY), 7);
	}

	/// <summary>
	/// 週の番号からその週の月曜の日付
	/// </summary>
	private static DateTime GetMondayByWeekNumber(long iWeekNumber)
	{
		// Inverse of GetWeekNumber: week 1 gives 1*7 - 3 = 4 days after the epoch, which is Monday
		// 1970/1/5, and each further week adds 7 days.
		return UNIX_EPOCH.AddDays(iWeekNumber * 7 - (7 - DAYS_TO_FIRST_MONDAY));
	}

	/// <summary>
	/// その週の最初の日 (月曜) の日付文字列 (yyyyMMdd)
	/// </summary>
	public static string GetFirstWeekYearAndMonthAndDayStrByMilliSeconds(long iMilliSeconds)
	{
		return GetMondayByWeekNumber(GetWeekNumber(iMilliSeconds)).ToString("yyyyMMdd");
	}

	/// <summary>
	/// 今週の文字列 (週の最初の月曜, yyyyMMdd)
	/// </summary>
	public static string GetCurrentWeekString()
	{
		return GetFirstWeekYearAndMonthAndDayStrByMilliSeconds(APIBase.GetEpochMills());
	}

	/// <summary>
	/// 今月の文字列 (yyyyMM)
	/// </summary>
	public static string GetCurrentMonthString()
	{
		return GetYearAndMonthStrByMilliSeconds(APIBase.GetEpochMills());
	}

	/// <summary>
	/// 今週の間は変わらない乱数の種 (週の最初の月曜, yyyyMMdd の数値)
	/// </summary>
	public static int GetCurrentWeekSeed()
	{
		// The week string is an 8-digit date such as 20160104, which still fits in an int, so the
		// seed is the same for every call within that Monday-to-Sunday week.
		return int.Parse(GetCurrentWeekString());
	}

	/// <summary>
	/// 今月の間は変わらない乱数の種 (yyyyMM の数値)
	/// </summary>
	public static int GetCurrentMonthSeed()
	{
		return int.Parse(GetCurrentMonthString());
	}

	/// <summary>
	/// 挑戦ダンジョンの開始週 (SystemSettings.Parameters.DUNGEON_START_WEEK_NUMBER) から何週目か. 開始前は負の値
	/// </summary>
	public static long GetWeekOffsetNum(long iMilliSeconds)
	{
		// Plain week difference: the start week itself gives 0, the week before it gives -1.
		return GetWeekNumber(iMilliSeconds) - SystemSettings.Parameters.DUNGEON_START_WEEK_NUMBER;
	}

	/// <summary>
	/// 挑戦ダンジョンの 2 週間単位の期間の番号
	/// </summary>
	private static long Get2WeekPeriodNumber(long iMilliSeconds)
	{
		// Floor division pairs the weeks as offsets 0-1 to period 0 and 2-3 to period 1, and sends
		// offsets -1 and -2 to period -1 rather than 0.
		return FloorDiv(GetWeekOffsetNum(iMilliSeconds), 2);
	}

	/// <summary>
	/// 2 週間単位の期間の最初の日 (月曜)
	/// </summary>
	private static DateTime GetFirst2WeekDate(long iMilliSeconds)
	{
		// Start week plus two weeks per period: with a start week of 100 and a current week of
		// 103, the offset is 3, the period is 1 and the result is the Monday of week 102.
		long weekNumber = SystemSettings.Parameters.DUNGEON_START_WEEK_NUMBER + Get2WeekPeriodNumber(iMilliSeconds) * 2;
		return GetMondayByWeekNumber(weekNumber);
	}

	/// <summary>
	/// 2 週間単位の期間の最初の日の日付文字列 (yyyyMMdd). 期間のキーとして保存される
	/// </summary>
	public static string GetFirst2WeekYearAndMonthAndDayStrByMilliSeconds(long iMilliSeconds)
	{
		return GetFirst2WeekDate(iMilliSeconds).ToString("yyyyMMdd");
	}

	/// <summary>
	/// GetFirst2WeekYearAndMonthAndDayStrByMilliSeconds の文字列を、その日の 0 時 (日本時間) のエポックミリ秒に戻す.
	/// 空や読めない文字列は 0
	/// </summary>
	public static long GetMilliSecondsByFirst2WeekYearAndMonthAndDayStr(string iDateStr)
	{
		DateTime date;
		// TryParseExact with the invariant culture accepts only the 8-digit yyyyMMdd form that the
		// period key is written in.
		if (string.IsNullOrEmpty(iDateStr) ||
			!DateTime.TryParseExact(iDateStr, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out date))
		{
			return 0L;
		}
		// The parsed date has no time part, so the result is that day's 0:00 Japan time in epoch
		// milliseconds.
		return ToEpochMilliSeconds(date);
	}

	/// <summary>
	/// 2 週間単位の期間の表示 (例 "1/5～1/18")
	/// </summary>
	public static string GetPeriod2WeekYearAndMonthAndDayStrByMilliSeconds(long iMilliSeconds)
	{
		DateTime from = GetFirst2WeekDate(iMilliSeconds);
		// 13 days after the Monday is the Sunday of the second week, so the shown range covers the
		// whole 14-day period.
		DateTime to = from.AddDays(13);
		return from.Month + "/" + from.Day + "～" + to.Month + "/" + to.Day;
	}

	/// <summary>
	/// 2 週間ごとに入れ替わる、挑戦ダンジョンで強化されるシモベのタイプ.
	/// iIsStrength が true なら大きく強化されるタイプ、false なら通常の強化のタイプ (両者は重ならない)
	/// </summary>
	public static int GetMatchTypeWith2Week(long iMilliSeconds, bool iIsStrength)
	{
		// Both types rotate with the two-week period and not with the week, so they stay fixed for
		// the whole period.
		long period = Get2WeekPeriodNumber(iMilliSeconds);
		if (iIsStrength)
		{
			// Period 4 gives type 4; a negative period such as -1 still gives 5 because Mod keeps
			// the result within 0-5.
			return Mod(period, SHIMOBE_TYPE_COUNT);
		}
		// Shifted by half the type count (3) within six types, so the normal type always differs
		// from the strength type: period 4 gives 1, period -1 gives 2.
		return Mod(period + SHIMOBE_TYPE_COUNT / 2, SHIMOBE_TYPE_COUNT);
	}

	/// <summary>
	/// 挑戦ダンジョンで出すダンジョンの添字 (エリア内のダンジョン一覧の順).
	/// 各階 (SystemSettings.Parameters.CHALLENGE_DUNGEON_FLOORS の要素がその階の候補数) から 1 つずつ、
	/// 2 週間の期間ごとに同じ結果になる種で選ぶ
	/// </summary>
	public static List<int> GetRandomChallengeDungeonsIndex(long iTargetTime)
	{
		List<int> indexes = new List<int>();
		int[] floors = SystemSettings.Parameters.CHALLENGE_DUNGEON_FLOORS;
		// Without floor settings no dungeons are chosen, and the seed is left untouched.
		if (floors == null)
		{
			return indexes;
		}

		// The seed is the period's Monday as a number, so every call within the same two-week
		// period draws the same indexes; the seed has to be set before the first Range call.
		RandomManager.SetTempSeed(int.Parse(GetFirst2WeekYearAndMonthAndDayStrByMilliSeconds(iTargetTime)), 0);
		int baseIndex = 0;
		for (int i = 0; i < floors.Length; i++)
		{
			// A floor with no candidates is skipped and adds nothing to the base, so it yields no
			// index. With floors {3, 0, 4}, the picks come from 0 + Range(0, 3) and 3 + Range(0,
			// 4).
			if (floors[i] > 0)
			{
				indexes.Add(baseIndex + RandomManager.Range(0, floors[i]));
				baseIndex += floors[i];
			}
		}
		// Restores the normal random sequence so that later random draws elsewhere are not tied to
		// this period's seed.
		RandomManager.BackToTrueSeed();
		return indexes;
	}

	/// <summary>
	/// iNow (ミリ秒) が開始〜終了 (秒) の期間内か.
	/// 表示日数と休み日数 (日) があれば、開始日から (表示日数+休み日数) の周期のうち表示日数の間だけ期間内とする
	/// </summary>
	public static bool GetIsWithinTimePeriod(long iNow, long iStartDate, long iEndDate, int iIntervalLimitDay = 0, int iIntervalLimitIntervalDay = 0)
	{
		// The start and end arrive in seconds while iNow is in milliseconds; both ends are
		// inclusive.
		if (iNow < iStartDate * 1000L || iNow > iEndDate * 1000L)
		{
			return false;
		}

		if (iIntervalLimitDay > 0 && iIntervalLimitIntervalDay > 0)
		{
			// Both sides get the same 9-hour shift, so span.Days is the number of whole 24-hour
			// spans since the start instant rather than a count of calendar dates.
			TimeSpan span = ToServerDateTime(iNow) - ToServerDateTime(iStartDate * 1000L);
			// Position within a repeating cycle of shown and rest days: with 3 shown and 4 rest
			// days, day 9 gives 9 % 7 = 2 (inside) and day 5 gives 5 (outside).
			int cycleCount = span.Days % (iIntervalLimitDay + iIntervalLimitIntervalDay);
			if (cycleCount >= iIntervalLimitDay)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// 月/日 (例 "1/15")
	/// </summary>
	public static string GetDateStrMonthDayByMilliSeconds(long iMilliSeconds)
	{
		DateTime date = ToServerDateTime(iMilliSeconds);
		return date.Month + "/" + date.Day;
	}

	/// <summary>
	/// 月/日 時:分 (例 "1/15 09:05")
	/// </summary>
	public static string GetDateStrMonthDayHourMinuteByMilliSeconds(long iMilliSeconds)
	{
		DateTime date = ToServerDateTime(iMilliSeconds);
		return date.Month + "/" + date.Day + " " + date.ToString("HH:mm");
	}

	/// <summary>
	/// 年/月/日 (例 "2016/1/15")
	/// </summary>
	public static string GetDateStrYearMonthDayByMilliSeconds(long iMilliSeconds)
	{
		DateTime date = ToServerDateTime(iMilliSeconds);
		return date.Year + "/" + date.Month + "/" + date.Day;
	}

	/// <summary>
	/// 残り時間を大きい方から 2 つの単位で (例 "1日3時間", "3時間5分", "5分30秒", "30秒")
	/// </summary>
	public static string getMinimumTimeStringBySeconds(long iSeconds)
	{
		if (iSeconds < 0)
		{
			// A time that has already passed shows as "0秒" instead of negative values.
			iSeconds = 0;
		}
		// 93784 seconds gives 1 day, 7384 / 3600 = 2 hours, so the result is "1日2時間"; the lower
		// units are dropped.
		long days = iSeconds / 86400;
		long hours = iSeconds % 86400 / 3600;
		long minutes = iSeconds % 3600 / 60;
		long seconds = iSeconds % 60;
		if (days > 0)
		{
			return days + "日" + hours + "時間";
		}
		if (hours > 0)
		{
			return hours + "時間" + minutes + "分";
		}
		if (minutes > 0)
		{
			return minutes + "分" + seconds + "秒";
		}
		return seconds + "秒";
	}

	/// <summary>
	/// 時間をすべての単位で (例 "1日3時間5分30秒". 0 の上位の単位は省く)
	/// </summary>
	public static string getTimeStringBySeconds(long iSeconds)
	{
		if (iSeconds < 0)
		{
			iSeconds = 0;
		}
		long days = iSeconds / 86400;
		long hours = iSeconds % 86400 / 3600;
		long minutes = iSeconds % 3600 / 60;
		long seconds = iSeconds % 60;
		string str = string.Empty;
		if (days > 0)
		{
			str += days + "日";
		}
		// Once a larger unit is shown, every smaller unit is shown even when it is zero: 3605
		// seconds gives "1時間0分5秒".
		if (days > 0 || hours > 0)
		{
			str += hours + "時間";
		}
		if (days > 0 || hours > 0 || minutes > 0)
		{
			str += minutes + "分";
		}
		return str + seconds + "秒";
	}

	/// <summary>
	/// 時計の形式 (iIsShowHour なら "1:04:59"、そうでなければ "64:59")
	/// </summary>
	public static string getSimpleTimeStringByMilliSeconds(long iMilliSeconds, bool iIsShowHour)
	{
		// Integer division truncates toward zero, so -1500 ms becomes -1 and is then clamped to 0.
		long totalSeconds = iMilliSeconds / 1000;
		if (totalSeconds < 0)
		{
			totalSeconds = 0;
		}
		long seconds = totalSeconds % 60;
		if (iIsShowHour)
		{
			// 3899 seconds gives 1 hour, 299 / 60 = 4 minutes and 59 seconds, so "1:04:59"; the
			// hour part is not padded.
			return (totalSeconds / 3600) + ":" + (totalSeconds % 3600 / 60).ToString("00") + ":" + seconds.ToString("00");
		}
		// Minutes are not wrapped at 60, so 3899 seconds shows as "64:59".
		return (totalSeconds / 60).ToString("00") + ":" + seconds.ToString("00");
	}

	/// <summary>
	/// 経過時間を「〜前」で (例 "3日前", "2時間前", "5分前"). iMaxDay を超えたら "iMaxDay日以上前"
	/// </summary>
	public static string getDayStringBySeconds(long iSeconds, int iMaxDay = 0)
	{
		if (iSeconds < 0)
		{
			iSeconds = 0;
		}
		long days = iSeconds / 86400;
		// With iMaxDay 30, anything from 30 days up shows as "30日以上前"; with iMaxDay 0 there is no
		// cap.
		if (iMaxDay > 0 && days >= iMaxDay)
		{
			return iMaxDay + "日以上前";
		}
		if (days > 0)
		{
			return days + "日前";
		}
		if (iSeconds >= 3600)
		{
			return (iSeconds / 3600) + "時間前";
		}
		if (iSeconds >= 60)
		{
			return (iSeconds / 60) + "分前";
		}
		// Anything under 60 seconds, including clamped negative values, shows as "1分以内".
		return "1分以内";
	}

	/// <summary>
	/// 終了日時 (秒) までの残り時間. iIsWithPrefix なら頭に「あと」を付ける
	/// </summary>
	public static string GetLeftTimeString(long iEndDate, bool iIsWithPrefix = false)
	{
		// Now is truncated to whole seconds to match the end date; once the end is past, the
		// string is "0秒".
		string str = getMinimumTimeStringBySeconds(iEndDate - APIBase.GetEpochMills() / 1000);
		if (iIsWithPrefix)
		{
			return "あと" + str;
		}
		return str;
	}

	/// <summary>
	/// 終了日時 (秒) までの残り時間を時計の形式で (例 "1:04:59")
	/// </summary>
	public static string GetLeftTimeStringSimple(long iEndDate)
	{
		// The seconds are scaled back to milliseconds only to reuse the clock formatter, so the
		// precision stays at whole seconds.
		return getSimpleTimeStringByMilliSeconds((iEndDate - APIBase.GetEpochMills() / 1000) * 1000, true);
	}

	#endregion

	#region 所持数・価格

	/// <summary>
	/// 支払い種別ごとの所持数. ジェムは iGemType (Types.GEMTYPE_*) で全体・有償・無償を分ける
	/// </summary>
	public static int GetHaveCountByPriceType(int iPriceType, int iItemId = 0, int iGemType = Types.GEMTYPE_ALL)
	{
		switch (iPriceType)
		{
			case Types.ITEMTYPE_COIN:
				return MyStatus.status.coin;
			case Types.ITEMTYPE_GEM:
				switch (iGemType)
				{
					case Types.GEMTYPE_PAID:
						return MyStatus.status.paidGem;
					case Types.GEMTYPE_FREE:
						return MyStatus.status.freeGem;
					default:
						return MyStatus.status.totalGem;
				}
			case Types.ITEMTYPE_ITEM:
				return MyStatus.status.GetHaveItemCount(iItemId);
			case Types.ITEMTYPE_ENERGY:
				return MyStatus.status.energy;
			case Types.ITEMTYPE_CLEARPOINT:
				// Unlike the other counts, clearPoint is converted through long before being
				// narrowed to int.
				return (int)(long)MyStatus.status.clearPoint;
			case Types.ITEMTYPE_SHIMOBE:
				// Owning a shimobe counts as 1 so that a price or reward check of 1 works for it
				// too.
				return MyStatus.status.GetIsUserShimobe(iItemId) ? 1 : 0;
			case Types.ITEMTYPE_EMPTYSHELL:
				return MyStatus.status.emptyShell;
			case Types.ITEMTYPE_ACCESSORY:
				// Each owned accessory instance with the matching master id adds one, so
				// duplicates are counted; a missing list counts as 0.
				int count = 0;
				if (UserAccessoryData.userAccessories != null)
				{
					for (int i = 0; i < UserAccessoryData.userAccessories.Count; i++)
					{
						if (UserAccessoryData.userAccessories[i].id == iItemId)
						{
							count++;
						}
					}
				}
				return count;
			case Types.ITEMTYPE_FRIENDPOINT:
				return MyStatus.status.friendPoint;
			case Types.ITEMTYPE_DAILYDUNGEONENERGYKEY:
				return UserFreeData.GetEnergyByType(UserFreeData.EnergyKeyType.Daily);
			case Types.ITEMTYPE_TOWERDUNGEONENERGYKEY:
				return UserFreeData.GetEnergyByType(UserFreeData.EnergyKeyType.Tower);
			case Types.ITEMTYPE_CHALLENGEDUNGEONENERGYKEY:
				return UserFreeData.GetEnergyByType(UserFreeData.EnergyKeyType.Dungeon);
		}
		// Any type not listed, such as an unknown value, counts as nothing held.
		return 0;
	}

	/// <summary>
	/// 価格を払えるだけ持っているか
	/// </summary>
	public static bool GetIsEnoughPrice(int iPriceType, int iPrice, int iItemId = 0, int iGemType = Types.GEMTYPE_ALL)
	{
		return GetHaveCountByPriceType(iPriceType, iItemId, iGemType) >= iPrice;
	}

	/// <summary>
	/// 所持数の表示 (iMaxCount で頭打ち). 価格に足りなければ赤字
	/// </summary>
	public static string GetHaveCountString(int iPriceType, int iPrice, int iItemId = 0, int iMaxCount = 9999, string iPrefix = "", int iGemType = Types.GEMTYPE_ALL)
	{
		int have = GetHaveCountByPriceType(iPriceType, iItemId, iGemType);
		// Only the shown number is capped, while the comparison uses the real amount: 12000 held
		// with a cap of 9999 and a price of 500 shows "9999" in plain text, and 3 held against a
		// price of 5 is shown in red.
		string str = iPrefix + Math.Min(have, iMaxCount);
		if (have < iPrice)
		{
			return "<color=#ff0000>" + str + "</color>";
		}
		return str;
	}

	/// <summary>
	/// 価格の表示. iIsShowHaveCount なら "価格/所持数" (所持数は iMaxHaveCount で頭打ち、足りなければ赤字)
	/// </summary>
	public static string GetPriceString(int iPriceType, int iPrice, int iItemId = 0, bool iIsShowHaveCount = false, int iMaxHaveCount = 9999, int iGemType = Types.GEMTYPE_ALL)
	{
		string str = iPrice.ToString();
		if (iIsShowHaveCount)
		{
			str += "/" + GetHaveCountString(iPriceType, iPrice, iItemId, iMaxHaveCount, string.Empty, iGemType);
		}
		return str;
	}

	/// <summary>
	/// 実際のお金の価格 (例 "¥1,200")
	/// </summary>
	public static string GetPriceString(int iPrice)
	{
		return "¥" + iPrice.ToString("#,0");
	}

	#endregion

	#region 名前・アイコン・レアリティ

	/// <summary>
	/// 種別と ID からアイテムのマスターデータ. アイテム以外の種別 (コインなど) は、ID がその種別に無ければ種別の代表のアイテム
	/// </summary>
	private static ItemMaster.ItemData GetItemData(int iType, int iId)
	{
		// Items are looked up by id alone; the other types first try their own table, then their
		// type's representative entry, and finally the id alone.
		if (iType == Types.ITEMTYPE_ITEM)
		{
			return ItemMaster.GetItemMasterDataById(iId);
		}
		// An id of 0 always skips the exact lookup, so for example a coin price with no item id
		// resolves to the coin's representative item.
		if (iId != 0 && ItemMaster.GetIsExistMasterDataById(iType, iId))
		{
			return ItemMaster.GetItemMasterDataById(iType, iId);
		}
		if (ItemMaster.GetItemsByType(iType) != null)
		{
			return ItemMaster.GetItemByType(iType);
		}
		return ItemMaster.GetItemMasterDataById(iId);
	}

	/// <summary>
	/// シモベの転生段階. iFixLv が 0 以上ならそれを、負なら所持しているシモベの段階 (未所持は 0)
	/// </summary>
	private static int GetShimobeRebirthIndex(int iShimobeId, int iFixLv)
	{
		// Callers pass -1 to mean "use the stage of the player's own copy"; any value of 0 or more
		// is used as given.
		if (iFixLv >= 0)
		{
			return iFixLv;
		}
		ShimobeData shimobe = MyStatus.status.GetUserShimobeData(iShimobeId);
		// GetUserShimobeData is expected to return data even for shimobe the player does not own,
		// with isUserData telling owned and unowned apart.
		if (shimobe.isUserData)
		{
			return shimobe.DappiCount;
		}
		return 0;
	}

	/// <summary>
	/// マスターにあるか (ガチャ結果の確認用)
	/// </summary>
	public static bool GetIsExitItem(int iType, int iId)
	{
		switch (iType)
		{
			case Types.ITEMTYPE_SHIMOBE:
				// A missing shimobe or item is recognised by an id of 0 in the returned data,
				// while a missing accessory comes back as null.
				return ShimobeMaster.GetShimobeDataById(iId).shimobeId != 0;
			case Types.ITEMTYPE_ACCESSORY:
				return AccessoryMaster.GetAccessoryDataById(iId) != null;
			case Types.ITEMTYPE_ITEM:
				return ItemMaster.GetItemMasterDataById(iId).itemId != 0;
		}
		// Types without a master table, such as coins, are always treated as existing.
		return true;
	}

	/// <summary>
	/// 名前
	/// </summary>
	public static string GetName(int iType, int iId)
	{
		switch (iType)
		{
			case Types.ITEMTYPE_SHIMOBE:
				if (ShimobeMaster.GetShimobeDataById(iId).shimobeId == 0)
				{
					return string.Empty;
				}
				// The name depends on the player's own rebirth stage of that shimobe, so an owned
				// shimobe can show a different name than an unowned one.
				return ShimobeMaster.GetShimobeName(iId, GetShimobeRebirthIndex(iId, -1));
			case Types.ITEMTYPE_ACCESSORY:
				AccessoryMaster.ACCESSORY_DATA accessory = AccessoryMaster.GetAccessoryDataById(iId);
				return accessory != null ? accessory.name : string.Empty;
		}
		string name = GetItemData(iType, iId).itemName;
		return name != null ? name : string.Empty;
	}

	/// <summary>
	/// 説明文
	/// </summary>
	public static string GetDescription(int iType, int iId)
	{
		string description;
		switch (iType)
		{
			case Types.ITEMTYPE_SHIMOBE:
				description = ShimobeMaster.GetShimobeDataById(iId).Catchphrase;
				break;
			case Types.ITEMTYPE_ACCESSORY:
				AccessoryMaster.ACCESSORY_DATA accessory = AccessoryMaster.GetAccessoryDataById(iId);
				description = accessory != null ? accessory.discription : null;
				break;
			default:
				description = GetItemData(iType, iId).description;
				break;
		}
		return description != null ? description : string.Empty;
	}

	/// <summary>
	/// 入手方法 (アイテムのみ. 無ければ空文字)
	/// </summary>
	public static string GetObtaining(int iType, int iId)
	{
		if (iType == Types.ITEMTYPE_SHIMOBE || iType == Types.ITEMTYPE_ACCESSORY)
		{
			return string.Empty;
		}
		string obtaining = GetItemData(iType, iId).obtaining;
		return obtaining != null ? obtaining : string.Empty;
	}

	/// <summary>
	/// レアリティ
	/// </summary>
	public static int GetRarity(int iType, int iId)
	{
		// The count does not matter for rarity, so 0 is passed.
		return new Reward(iType, iId, 0).GetRarity();
	}

	/// <summary>
	/// アイコンの URL. シモベは小、アクセサリーは小、それ以外はアイテムの中サイズ
	/// </summary>
	public static string GetIconResourceURL(int iType, int iId, int iFixLv = -1)
	{
		switch (iType)
		{
			case Types.ITEMTYPE_SHIMOBE:
				// The resource name is chosen by rebirth stage, so iFixLv picks a fixed stage's
				// picture and -1 uses the owned one.
				return URLs.GetShimobeTextureURL(ShimobeMaster.GetShimobeResourceName(iId, GetShimobeRebirthIndex(iId, iFixLv)), URLs.TEXTURE_SIZE.small);
			case Types.ITEMTYPE_ACCESSORY:
				return URLs.GetAccessoryTextureURL(iId.ToString(), URLs.TEXTURE_SIZE.small);
		}
		return URLs.GetItemMiddleURL(GetItemData(iType, iId).itemId);
	}

	/// <summary>
	/// アイコンを読み込む
	/// </summary>
	public static void LoadIcon(TextureLoader iLoader, int iType, int iId, TextureLoader.OnTextrueLoadedDelegate iOnLoaded = null, int iFixLv = -1)
	{
		iLoader.LoadImage(GetIconResourceURL(iType, iId, iFixLv), iOnLoaded);
	}

	/// <summary>
	/// 支払い種別の小アイコンを読み込む (アイテム払いは iItemId のアイテム)
	/// </summary>
	public static void LoadPriceSmallIcon(TextureLoader iLoader, int iPriceType, TextureLoader.OnTextrueLoadedDelegate iOnLoaded = null, int iItemId = 0)
	{
		// GetItemData maps a price type like coins or gems to its representative item, whose id
		// picks the icon.
		iLoader.LoadImage(URLs.GetItemSmallURL(GetItemData(iPriceType, iItemId).itemId), iOnLoaded);
	}

	/// <summary>
	/// 支払い種別の中アイコンを読み込む (アイテム払いは iItemId のアイテム)
	/// </summary>
	public static void LoadPriceMiddleIcon(TextureLoader iLoader, int iPriceType, TextureLoader.OnTextrueLoadedDelegate iOnLoaded = null, int iItemId = 0)
	{
		iLoader.LoadImage(URLs.GetItemMiddleURL(GetItemData(iPriceType, iItemId).itemId), iOnLoaded);
	}

	/// <summary>
	/// 報酬のレアリティの画像を設定する. シモベは転生段階ごとの画像 (iFixLv が負なら所持しているシモベの段階)
	/// </summary>
	public static void SetRaritySprite(int iType, int iId, Image iImage, int iFixLv = -1)
	{
		// For types other than shimobe, iFixLv is passed through as the sprite index, so the
		// default -1 shows the first sprite.
		int index = iType == Types.ITEMTYPE_SHIMOBE ? GetShimobeRebirthIndex(iId, iFixLv) : iFixLv;
		SetRaritySpriteeByRare(GetRarity(iType, iId), iImage, index);
	}

	/// <summary>
	/// レアリティの画像を設定する (SpriteResourceManager.RareSprites[レアリティ-1].Sprites[iIndex]).
	/// iIndex が負なら先頭の画像. レアリティの画像が無ければ非表示
	/// </summary>
	public static void SetRaritySpriteeByRare(int iRarity, Image iImage, int iIndex)
	{
		SpriteResourceManager.SpriteList[] rareSprites = SpriteResourceManager.Instance.RareSprites;
		// Rarity is 1-based: rarity 3 uses RareSprites[2]. A rarity of 0, one beyond the table or
		// one with no sprites hides the image instead of throwing.
		if (iRarity <= 0 || rareSprites == null || iRarity - 1 >= rareSprites.Length ||
			rareSprites[iRarity - 1].Sprites == null || rareSprites[iRarity - 1].Sprites.Length == 0)
		{
			iImage.enabled = false;
			return;
		}
		Sprite[] sprites = rareSprites[iRarity - 1].Sprites;
		// Clamped index: with 4 sprites, index 5 shows sprites[3] and -1 shows sprites[0].
		iImage.sprite = sprites[Mathf.Clamp(iIndex, 0, sprites.Length - 1)];
		iImage.enabled = true;
	}

	#endregion

	#region 並び替え

	/// <summary>
	/// Returns the comparison reversed for order 0, so larger keys come first; any other order
	/// value sorts ascending.
	/// </summary>
	private static int CompareBySortOrder(long iA, long iB, int iSortOrder)
	{
		// 0: 高い順/新しい順/多い順, 1: その逆
		return iSortOrder == 0 ? iB.CompareTo(iA) : iA.CompareTo(iB);
	}

	/// <summary>
	/// An unknown sort type gives every element the key 0, so the list falls back to the tie-break
	/// order.
	/// </summary>
	private static long GetShimobeSortKey(ShimobeData iData, int iSortType)
	{
		switch (iSortType)
		{
			case (int)ShimobeSortDialog.SORTTYPE.rare:
				return iData.Rarity;
			case (int)ShimobeSortDialog.SORTTYPE.level:
				return iData.Level;
			case (int)ShimobeSortDialog.SORTTYPE.time:
				return iData.getDate;
			case (int)ShimobeSortDialog.SORTTYPE.hp:
				return iData.Life;
			case (int)ShimobeSortDialog.SORTTYPE.attack:
				return iData.Attack;
			case (int)ShimobeSortDialog.SORTTYPE.healing:
				return iData.Healing;
		}
		return 0;
	}

	private static long GetAccessorySortKey(UserAccessoryData.UserAccessory iData, int iSortType)
	{
		switch (iSortType)
		{
			case (int)AccessorySortDialog.SORTTYPE.rare:
				// An accessory with no master data sorts as rarity 0.
				return iData.masterData != null ? iData.masterData.rarity : 0;
			case (int)AccessorySortDialog.SORTTYPE.level:
				return iData.level;
			case (int)AccessorySortDialog.SORTTYPE.time:
				return iData.getDate;
			case (int)AccessorySortDialog.SORTTYPE.hp:
				return iData.life;
			case (int)AccessorySortDialog.SORTTYPE.attack:
				return iData.attack;
			case (int)AccessorySortDialog.SORTTYPE.healing:
				return iData.healing;
		}
		return 0;
	}

	/// <summary>
	/// ユーザーのソート設定 (UserFreeData.freeData.sortData) でシモベを並び替える. 同じ値は ID 順
	/// </summary>
	public static void SortShimobeListByUserSettings(List<ShimobeData> iList)
	{
		UserFreeData.SHIMOBE_SORT_DATA sortData = UserFreeData.freeData.sortData;
		// The settings are read once before sorting, so every comparison during the Sort uses the
		// same sort type and order.
		iList.Sort(delegate(ShimobeData a, ShimobeData b)
		{
			int result = CompareBySortOrder(GetShimobeSortKey(a, sortData.sort), GetShimobeSortKey(b, sortData.sort), sortData.sortorder);
			if (result == 0)
			{
				// List.Sort is not stable, so this id tie-break is what keeps elements with equal
				// keys in the same order from one call to the next.
				result = ((int)a.shimobeId).CompareTo((int)b.shimobeId);
			}
			return result;
		});
	}

	/// <summary>
	/// ユーザーのソート設定 (UserFreeData.freeData.aSortData) でアクセサリーを並び替える. 同じ値は ID、入手の順
	/// </summary>
	public static void SortAccessoryListByUserSettings(List<UserAccessoryData.UserAccessory> iList)
	{
		UserFreeData.ACCESSORY_SORT_DATA sortData = UserFreeData.freeData.aSortData;
		iList.Sort(delegate(UserAccessoryData.UserAccessory a, UserAccessoryData.UserAccessory b)
		{
			int result = CompareBySortOrder(GetAccessorySortKey(a, sortData.sort), GetAccessorySortKey(b, sortData.sort), sortData.sortorder);
			if (result == 0)
			{
				result = a.id.CompareTo(b.id);
			}
			if (result == 0)
			{
				// The instance id breaks ties between copies of the same accessory, so the order
				// is fully determined.
				result = a.insId.CompareTo(b.insId);
			}
			return result;
		});
	}

	/// <summary>
	/// Accessory sort types are looked up through the shimobe enum, so both enums must keep the
	/// same values in the same order.
	/// </summary>
	private static string GetSortTypeName(int iSortType)
	{
		// シモベとアクセサリーのソート種別は同じ並び (rare, level, time, hp, attack, healing)
		switch (iSortType)
		{
			case (int)ShimobeSortDialog.SORTTYPE.rare:
				return "レア度";
			case (int)ShimobeSortDialog.SORTTYPE.level:
				return "レベル";
			case (int)ShimobeSortDialog.SORTTYPE.time:
				return "入手日";
			case (int)ShimobeSortDialog.SORTTYPE.hp:
				return "体力";
			case (int)ShimobeSortDialog.SORTTYPE.attack:
				return "攻撃力";
			case (int)ShimobeSortDialog.SORTTYPE.healing:
				return "回復力";
		}
		return string.Empty;
	}

	/// <summary>
	/// ソートボタンの文字 (例 "レア度 高い順"). シモベかアクセサリーの設定のどちらかを渡す. iIsNewLine なら順序を次の行に
	/// </summary>
	public static string GetSortButtonLabel(UserFreeData.SHIMOBE_SORT_DATA iShimobeSortData, UserFreeData.ACCESSORY_SORT_DATA iAccessorySortData = null, bool iIsNewLine = false)
	{
		string separator = iIsNewLine ? "\n" : " ";
		if (iShimobeSortData != null)
		{
			// The shimobe settings win when both are passed; with neither, the label is empty.
			return GetSortTypeName(iShimobeSortData.sort) + separator + ShimobeSortDialog.GetSortOrderText(iShimobeSortData.sort, iShimobeSortData.sortorder);
		}
		if (iAccessorySortData != null)
		{
			return GetSortTypeName(iAccessorySortData.sort) + separator + AccessorySortDialog.GetSortOrderText(iAccessorySortData.sort, iAccessorySortData.sortorder);
		}
		return string.Empty;
	}

	/// <summary>
	/// 2 次元配列 [n, 2] を行の値 (0 列目、次に 1 列目) の小さい順に並べた新しい配列
	/// </summary>
	public static int[,] Sort2TwoDimArray(int[,] iArray)
	{
		// Rows are copied out so that they can be sorted as units; the input array is left
		// unchanged.
		int rowCount = iArray.GetLength(0);
		int columnCount = iArray.GetLength(1);
		List<int[]> rows = new List<int[]>();
		for (int i = 0; i < rowCount; i++)
		{
			int[] row = new int[columnCount];
			for (int j = 0; j < columnCount; j++)
			{
				row[j] = iArray[i, j];
			}
			rows.Add(row);
		}
		rows.Sort(delegate(int[] a, int[] b)
		{
			// Compares column by column, so {{2,1},{1,5},{1,3}} becomes {{1,3},{1,5},{2,1}}; the
			// code works for any number of columns, not just 2.
			for (int j = 0; j < columnCount; j++)
			{
				int result = a[j].CompareTo(b[j]);
				if (result != 0)
				{
					return result;
				}
			}
			return 0;
		});
		int[,] sorted = new int[rowCount, columnCount];
		for (int i = 0; i < rowCount; i++)
		{
			for (int j = 0; j < columnCount; j++)
			{
				sorted[i, j] = rows[i][j];
			}
		}
		return sorted;
	}

	#endregion

	#region ゲームオブジェクト

	/// <summary>
	/// 子をすべて破棄する
	/// </summary>
	public static void DestroyChildren(GameObject iParent)
	{
		Transform parent = iParent.transform;
		// Destroy takes effect at the end of the frame in Unity, so the children are still there,
		// and childCount unchanged, until then.
		for (int i = parent.childCount - 1; i >= 0; i--)
		{
			UnityEngine.Object.Destroy(parent.GetChild(i).gameObject);
		}
	}

	/// <summary>
	/// パス ("A/B/C") で子を探す. 無ければ null
	/// </summary>
	public static GameObject FindChild(GameObject iParent, string iPath)
	{
		// Transform.Find follows the slash-separated path from direct children downwards.
		Transform child = iParent.transform.Find(iPath);
		return child != null ? child.gameObject : null;
	}

	/// <summary>
	/// 自分と子のスプライトの色を変える
	/// </summary>
	public static void ChangeColorOfGameObject(GameObject iTarget, Color iColor)
	{
		// GetComponentsInChildren includes the object itself, and by default skips inactive
		// children.
		SpriteRenderer[] renderers = iTarget.GetComponentsInChildren<SpriteRenderer>();
		for (int i = 0; i < renderers.Length; i++)
		{
			renderers[i].color = iColor;
		}
	}

	/// <summary>
	/// iFrom から iTo への向き (度. x 軸の正の向きが 0、反時計回り)
	/// </summary>
	public static float GetAim(Vector2 iFrom, Vector2 iTo)
	{
		// Atan2 gives -180 to 180 degrees: from (0,0) to (0,1) is 90 and to (-1,0) is 180.
		return Mathf.Atan2(iTo.y - iFrom.y, iTo.x - iFrom.x) * Mathf.Rad2Deg;
	}

	/// <summary>
	/// マス目の距離
	/// </summary>
	public static float GetDistance(int iX1, int iY1, int iX2, int iY2)
	{
		int dx = iX2 - iX1;
		int dy = iY2 - iY1;
		// Straight-line distance between cells, not steps: (0,0) to (3,4) is 5.
		return Mathf.Sqrt(dx * dx + dy * dy);
	}

	#endregion

	#region その他

	/// <summary>
	/// 端末コード. インストールごとに一度だけ作り、PlayerPrefs に保存する
	/// </summary>
	public static string GetDeviceCode()
	{
		string code = PlayerPrefs.GetString(DEVICE_CODE_KEY, string.Empty);
		if (string.IsNullOrEmpty(code))
		{
			// Format "N" gives 32 lowercase hex digits without hyphens.
			code = Guid.NewGuid().ToString("N");
			PlayerPrefs.SetString(DEVICE_CODE_KEY, code);
			// Saved at once so that the code survives the app being closed before PlayerPrefs
			// would otherwise be written.
			PlayerPrefs.Save();
		}
		return code;
	}

	/// <summary>
	/// MD5 (小文字の 16 進)
	/// </summary>
	public static string calcMd5(string iText)
	{
		using (MD5 md5 = MD5.Create())
		{
			// Null hashes like the empty string; the text is encoded as UTF-8 before hashing.
			byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(iText != null ? iText : string.Empty));
			StringBuilder builder = new StringBuilder();
			for (int i = 0; i < hash.Length; i++)
			{
				// Two lowercase hex digits per byte, so the 16-byte hash becomes a 32-character
				// string.
				builder.Append(hash[i].ToString("x2"));
			}
			return builder.ToString();
		}
	}

	/// <summary>
	/// イベントで獲得したポイント (EventPointData の対象イベントがこのエリアの場合. イベント ID はエリア ID)
	/// </summary>
	public static long GetEventPointByAreaId(int iAreaId)
	{
		// The stored event id is a string, so the area id is compared in its decimal string form;
		// any other area yields 0.
		if (EventPointData.EventPointResponse.eventId == iAreaId.ToString())
		{
			return EventPointData.EventPointResponse.eventPoint;
		}
		return 0L;
	}

	/// <summary>
	/// 現在のデッキのシモベ (空きの枠は null のまま、枠の順)
	/// </summary>
	public static List<ShimobeData> GetUseableShimobeList()
	{
		// A new list, so callers can reorder or remove entries without touching the deck, though
		// the ShimobeData objects themselves are shared.
		return new List<ShimobeData>(MyStatus.status.GetDeck().shimobeList);
	}

	/// <summary>
	/// 現在のデッキのシモベの数
	/// </summary>
	public static int GetUseableShimobeCount()
	{
		int count = 0;
		List<ShimobeData> list = GetUseableShimobeList();
		for (int i = 0; i < list.Count; i++)
		{
			// Empty deck slots are null and are not counted.
			if (list[i] != null)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// 確認のうえキャッシュを削除し、完了のメッセージを閉じたら iOnClose を呼ぶ
	/// </summary>
	public static void ClearCache(BaseDialog.OnCloseDelegate iOnClose)
	{
		QueryDialog.Show(SystemSettings.Words.Descriptions.CACHE_CLEAR, delegate(bool iPositive)
		{
			// On a negative answer nothing is cleared and iOnClose is never called.
			if (iPositive)
			{
				WWWUtils.ClearCache();
				MessageReceiveDialog.Show(SystemSettings.Words.Descriptions.CACHE_CLEAR_COMP, iOnClose);
			}
		});
	}

	/// <summary>
	/// 文字列を iMaxLength 文字までに切り詰める
	/// </summary>
	public static string GetTrimmingText(string iText, int iMaxLength)
	{
		if (iText == null)
		{
			return string.Empty;
		}
		if (iText.Length > iMaxLength)
		{
			return iText.Substring(0, iMaxLength);
		}
		return iText;
	}

	/// <summary>
	/// color タグを取り除く
	/// </summary>
	public static string GetRemovedColorTag(string iText)
	{
		if (iText == null)
		{
			return string.Empty;
		}
		// Removes both "<color=...>" opening tags and "</color>" closing tags, leaving the text
		// between them.
		return Regex.Replace(iText, "</?color[^>]*>", string.Empty);
	}

	/// <summary>
	/// マスターの文章が表示枠 (1 行 iLineWidth 半角文字分、iMaxLines 行) に収まるか調べ、はみ出せばエラーを出す.
	/// 全角文字は半角 2 文字分として数える. データは変えない
	/// </summary>
	public static void CheckWordLengthAndPutError(string iKind, int iLineWidth, int iMaxLines, string iText)
	{
		if (string.IsNullOrEmpty(iText) || iLineWidth <= 0)
		{
			return;
		}
		int lineCount = 0;
		string[] lines = iText.Split('\n');
		for (int i = 0; i < lines.Length; i++)
		{
			int width = 0;
			string line = GetRemovedColorTag(lines[i]);
			for (int j = 0; j < line.Length; j++)
			{
				// Characters up to U+00FF count as one column and all others as two, so a
				// 15-character full-width line is 30 columns wide.
				width += line[j] <= 0xff ? 1 : 2;
			}
			// Each source line is rounded up to whole display lines, and an empty line still takes
			// one: 30 columns at a width of 20 is 2 lines, and "abc\n\n" counts 3.
			lineCount += Math.Max(1, (width + iLineWidth - 1) / iLineWidth);
		}
		if (lineCount > iMaxLines)
		{
			NetLog.Log.e(iKind + " の文章が長すぎます (" + lineCount + "/" + iMaxLines + " 行):", iText);
		}
	}

	/// <summary>
	/// バナーやピックアップに設定されたシーン名 (iOpt はシーンごとの引数: ガチャの種類、エリア ID など) でシーンを開く
	/// </summary>
	public static void ShowSceneBySceneName(string iSceneName, string iOpt)
	{
		int intOpt = 0;
		// An option that does not parse leaves intOpt at 0, which is what the scenes taking a
		// number receive.
		int.TryParse(iOpt, out intOpt);
		switch (iSceneName)
		{
			case "MainScene":
				MainScene.Show();
				break;
			case "GachaScene":
				GachaScene.GachaType gachaType = GachaScene.GachaType.shimobe;
				// An empty option, or one that is not a GachaType name or number, opens the
				// shimobe gacha.
				if (!string.IsNullOrEmpty(iOpt) && !Enum.TryParse<GachaScene.GachaType>(iOpt, out gachaType))
				{
					gachaType = GachaScene.GachaType.shimobe;
				}
				GachaScene.Show(gachaType);
				break;
			case "GachaMenuScene":
				GachaMenuScene.Show();
				break;
			case "GemShopScene":
				GemShopScene.Show();
				break;
			case "GemShopDialog":
				GemShopDialog.Show();
				break;
			case "EnergyShopScene":
				EnergyShopScene.Show();
				break;
			case "ShopMenuScene":
				ShopMenuScene.Show();
				break;
			case "PackageScene":
				PackageScene.Show();
				break;
			case "ItemExchangeScene":
				ItemExchangeScene.Show();
				break;
			case "ItemListScene":
				ItemListScene.Show();
				break;
			case "MissionScene":
				MissionScene.Show();
				break;
			case "MissionRankRewardScene":
				MissionRankRewardScene.Show();
				break;
			case "FriendScene":
				FriendScene.Show();
				break;
			case "SupporterScene":
				SupporterScene.Show();
				break;
			case "MessageScene":
				MessageScene.Show();
				break;
			case "MenuScene":
				MenuScene.Show();
				break;
			case "OtherMenuScene":
				OtherMenuScene.Show();
				break;
			case "OptionScene":
				OptionScene.Show();
				break;
			case "OmikujiScene":
				OmikujiScene.Show();
				break;
			case "ShimobeMenuScene":
				ShimobeMenuScene.Show();
				break;
			case "DungeonMenuScene":
				DungeonMenuScene.Show();
				break;
			case "DungeonMenuChallengeScene":
				DungeonMenuChallengeScene.Show();
				break;
			case "DungeonMenuAreaSelectorScene":
				// This scene takes the option as text and not as the parsed number; null is turned
				// into an empty string.
				DungeonMenuAreaSelectorScene.Show(false, iOpt != null ? iOpt : string.Empty);
				break;
			case "DungeonMenuDungeonSelectorScene":
				DungeonMenuDungeonSelectorScene.Show(false, intOpt);
				break;
			case "DungeonMenuDungeonSelectorEvent1Scene":
				DungeonMenuDungeonSelectorEvent1Scene.Show(false, intOpt);
				break;
			case "DungeonMenuDungeonSelectorEvent2Scene":
				DungeonMenuDungeonSelectorEvent2Scene.Show(false, intOpt);
				break;
			case "DungeonMenuDungeonSelectorEvent3Scene":
				DungeonMenuDungeonSelectorEvent3Scene.Show(false, intOpt);
				break;
			case "EventRankingScene":
				EventRankingScene.Show(0, false, intOpt);
				break;
			case "RankingRewardScene":
				RankingRewardScene.Show(0, false, intOpt);
				break;
			case "PointRewardScene":
				PointRewardScene.Show(intOpt);
				break;
			default:
				// An unknown name only logs an error and leaves the current scene as it is.
				NetLog.Log.e("SGUtils.ShowSceneBySceneName: unknown scene", iSceneName, iOpt);
				break;
		}
	}

	#endregion
}
