using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class BannerData
{
    public struct Pickup
    {
        public string image;
        public string url;
        public string dialog;
        public string dialogopt;
    }

    public struct Banner
    {
        public int id;
        public string url;
        public string dialog;
        public string dialogOpt;
        public Pickup[] pickups;
        public int autopickup;
        public long startDate;
        public long endDate;
        public int[] weekLimits;
        public bool hideAtIOS;
        public bool hideAtAndroid;
        public string pickup;
        public string pickupurl;
        public string pickupdialog;
        public string pickupdialogopt;
        public int intervalLimitDay;
        public int intervalLimitIntervalDay;
    }

    private static string bannerIds;
    public static Banner[] bannerList;
    public static int jsonVersion;
    public static bool isVersionUp;

    private static DateTime ServerDateTime;

    /// <summary>
    /// Local time is not applied. Nine hours are added to the offset explicitly in IsOKCycle.
    /// </summary>
    private static DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, 0);

    public static void Initialize(string json)
    {
        bannerIds = string.Empty;
        JsonMapper.ToObject<BannerData>(json);
        InitializeBannerList();
    }

    public static List<Banner> bannerDataList = new List<Banner>();
    /// <summary>
    /// Rebuilds the visible list. bannerIds joins the shown ids with "_", e.g. "3_7_", which
    /// VersionUp uses to spot changes.
    /// </summary>
    public static void InitializeBannerList()
    {
        bannerDataList.Clear();
        ServerDateTime = SGUtils.GetServerDateTime();
        bannerIds = string.Empty;
        for (int i = 0; i < bannerList.Length; i++)
        {
            //開始日時、終了日時、週毎の表示日時、サイクル表示期間の条件(intervalLimit)がマッチしている場合のみに表示する
            if (bannerList[i].startDate <= APIBase.GetEpochMills() && APIBase.GetEpochMills() < bannerList[i].endDate && IsOKWeekLimit(bannerList[i]) && IsOKOS(bannerList[i]) && IsOKCycle(bannerList[i]))
            {
                bannerDataList.Add(bannerList[i]);
                bannerIds += bannerList[i].id + "_";
            }
        }
    }

    private static bool IsOKWeekLimit(Banner iBannerData)
    {
        if(iBannerData.weekLimits == null)
        {
            return true;
        }
        if (iBannerData.weekLimits.Length == 0)
        {
            return true;
        }

        DateTime serverTime = SGUtils.GetServerDateTime();
        for (int i = 0; i < iBannerData.weekLimits.Length; ++i)
        {
            // Compares against .NET DayOfWeek, where Sunday is 0 and Saturday is 6. A null or
            // empty weekLimits shows the banner every day.
            if ((int)serverTime.DayOfWeek == iBannerData.weekLimits[i])
            {
                return true;
            }
        }
        return false;
    }

    private static bool IsOKOS(Banner iBannerData)
    {
        // The iOS build checks hideAtIOS; every other build checks hideAtAndroid.
#if UNITY_IOS || UNITY_IPHONE
        return !(iBannerData.hideAtIOS);
#else
        return !(iBannerData.hideAtAndroid);
#endif
    }

    private static bool IsOKCycle(Banner iBannerData)
    {
        // Shows the banner for intervalLimitDay days and then hides it for
        // intervalLimitIntervalDay days, repeating from startDate. With 3 and 4, days 0 to 2 of
        // every 7 are shown.
        if (iBannerData.intervalLimitDay > 0 && iBannerData.intervalLimitIntervalDay > 0)
        {
            DateTime startDataTime = UNIX_EPOCH.AddMilliseconds((double)iBannerData.startDate);
            startDataTime = startDataTime.AddHours(9);
            TimeSpan timeDif = ServerDateTime - startDataTime;
            // TimeSpan.Days truncates toward zero. Before the start time it can be negative, and
            // the negative remainder below then passes the check.
            int day = timeDif.Days;

            int diffCycle = day % (iBannerData.intervalLimitDay + iBannerData.intervalLimitIntervalDay);
            if (diffCycle >= iBannerData.intervalLimitDay)
            {
                return false;
            }
        }
        return true;
    }

    public static bool PickUpShow
    {
        get
        {
            for (int i = 0; i < bannerDataList.Count; i++)
            {
                if (bannerDataList[i].autopickup != 0)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// This getter has side effects. It rebuilds the list, and it clears isVersionUp after
    /// returning true once for it.
    /// </summary>
    public static bool VersionUp
    {
        get
        {
            bool isVersionUp2 = false;
            string befIds = bannerIds;
            InitializeBannerList();
            isVersionUp2 = (befIds != bannerIds);
            if (isVersionUp)
            {
                isVersionUp = false;
                isVersionUp2 = true;
            }
            return isVersionUp2;
        }
    }
}
