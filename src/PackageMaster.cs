/*
 * Holds purchasable packages parsed from JSON and filters them for display and purchase lookups.
 * GetShowablePackageList first stores the server time in ServerDateTime, which IsOKCycle then
 * reads. A package is shown when the current time is inside its start/end window, its sale cycle
 * is open, and, if asked, the player can still buy it. GetPackageByProductId matches by product id
 * at the recorded purchase time.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

public class PackageMaster
{
    public class Package
    {
        public int id;
		public string productid;
		public string name;
		public long startdate;
		public long enddate;
		public Interval interval;
        public int count;
        public int price;
        public int userrank;
        public Reward[] items;
        public int intervalLimitDay;		//該当日の間は購入できない間隔日数(0のときは制限なし)
        public int intervalLimitIntervalDay;		//購入した日から次に購入できる日までの間隔日数(0のときは制限なし)
        public bool    pickup;        //お買い得なら true       
    }
    
    public enum Interval
    {
        none,
        day,
        week,
        month,
    };
    
    public static List<Package> packageData;
    
    public static void Initialize(string json)
    {
        PackageMaster data = JsonMapper.ToObject<PackageMaster>(json);
    }


    public static List<Package> GetShowablePackageList( bool iIsThinkLeftCount )
    {
        List<Package> data = new List<Package>();
        // This must be set before the loop, because IsOKCycle counts elapsed days against this
        // value.
        ServerDateTime = SGUtils.GetServerDateTime();
        
        for (var i = 0; i < packageData.Count; i++) 
        {
            bool bNow = SGUtils.GetIsWithinTimePeriod( APIBase.GetEpochMills(), packageData[i].startdate, packageData[i].enddate, 0, 0);
            
            if (bNow)
            {
                bNow = (bNow && IsOKCycle( packageData[i] ));            
            }
            
            if (bNow)
            {
			    if( iIsThinkLeftCount )
			    {
			        int buyableCount = MyStatus.status.GetBuyableCountByPackageId(packageData[i].id);
			        bNow &= ( buyableCount > 0 );
			    }
		    }
		    
		    if (bNow)
		    {
				data.Add( packageData[i] );
			}
		}

        return data;
    }

    // 現在日時からインターバルを元に考えて購入可能ならtrueを返す
    private static bool IsOKCycle(PackageMaster.Package iPackageData)
    {
        // 日数制御が有効でないなら購入OK
        if (iPackageData.intervalLimitDay <= 0 ||
            iPackageData.intervalLimitIntervalDay <= 0)
            return true;

		// 開始日
		DateTime start = UNIX_EPOCH.AddMilliseconds(iPackageData.startdate * 1000);
        // startdate is multiplied by 1000 and added as milliseconds, then shifted by nine hours,
        // so days are counted from that shifted start.
        start = start.AddHours(9.0);

        // 開始日からの日数を算出
        TimeSpan span = ServerDateTime - start;
        // Counts whole days, truncated. For example, with intervalLimitDay 3 and
        // intervalLimitIntervalDay 4 the cycle is 7 days. Day 9 gives 9 % 7 = 2, which is below 3,
        // so buying is allowed. Day 12 gives 5, so it is refused.
        int count = span.Days;

        // セール開始日から何個違いか？
        int cycleCount = count % (iPackageData.intervalLimitDay + iPackageData.intervalLimitIntervalDay);

        // セール期間を超えている場合は購入NG
        if (cycleCount >= iPackageData.intervalLimitDay)
            return false;


        return true;
    }


    public static Package GetPackageById(int iId)
    {
        for (int i = 0; i < packageData.Count; i++)
        {
            if (packageData[i].id == iId)
                return packageData[i];
        }
        return null;
    }
    
    public static Package GetPackageByProductId(string iProductId)
    {
        // If "debug_" appears anywhere in the id, the first six characters are dropped, which
        // strips a leading "debug_".
        if (iProductId.Contains("debug_"))
            iProductId = iProductId.Substring(6);

        for (int i = 0; i < packageData.Count; i++)
        {
			if ( SGUtils.GetIsWithinTimePeriod( APIPaymentCheck.buyDateByPackage, packageData[i].startdate, packageData[i].enddate, packageData[i].intervalLimitDay, packageData[i].intervalLimitIntervalDay) &&
			     packageData[i].productid == iProductId )
            {
                return packageData[i];               
            }            
        }
        return null;
    }

    public static bool GetIsExistProduct(string iProductName)
    {
        for (int i = 0; i < packageData.Count; i++)
        {
            // Matches when the given name contains a package's productid as a substring, not only
            // when the two are equal.
            if (iProductName.Contains(packageData[i].productid))
            {
				return true;
			}
		}
		
        return false;
    }

    static private DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, 0);
    static private DateTime ServerDateTime;


}
