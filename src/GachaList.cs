/*
 * Builds the gacha menu from the server's gacha list and keeps it in static state. Initialize maps
 * the JSON, drops gachas that should be hidden, gathers the rest into groups by groupId, files
 * each group under the tab given by its head entry, sorts each tab by that entry's ordinalNum and
 * copies the friend point into MyStatus. GetGachaDataByGroupId and AddCurrentFeverPoint walk
 * ArrangedGachaList, so they need Initialize to have run first.
 */
using System.Collections.Generic;
using System;
using LitJson;
using CodeStage.AntiCheat.ObscuredTypes;

public class GachaList
{

	public class Gacha
	{
		public int gachaId;				// ガチャID
		public string name;				// 名前
		public string description;		// 説明文
		public int groupId;				// 表示グループID
		public int tabId;				// 種別（タブ）ID
		public int type;				// 種別ID
		public int itemId;				// アイテムID
		public int price;				// 価格
		public int display;				// 表示状態
		public int contents;			// 排出数
		public int ordinalNum;			// 序数（表示順）
		public int consecutiveNum;		// 連続対象
		public int limitedNum;			// 最大配布数
		public int remainingNum;		// 残在庫数
		public int feverGachaId;		// フィーバーガチャID
		public int requiredFeverPoint;	// 次フィーバー開始に必要なポイント
		public int currentFeverPoint;	// 現在のポイント
		public int feverPoint;			// フィーバーポイント
		public int feverPointAverage;	// 平均フィーバーポイント
		public GachaContent[] contentItems;		// 排出物
		public BonusItem[] bonusItems;			// おまけ
		public long endTime;						// 終了日時
		public bool IsShimobeGacha()
		{
			return tabId == 0;
		}
		/// <summary>
		/// Collects item ids of pickup entries in two passes, each walking contentItems from the
		/// end: first those with pickup 1, then those above 1. For pickups 0, 2, 1, 1 on ids 10,
		/// 20, 30, 40 the result is 40, 30, 20.
		/// </summary>
		public List<int> GetPickupList()
		{
			List<int> pickupChildIdList = new List<int> ();
			for(int i = contentItems.Length - 1; i >= 0; i --)
			{
				if(contentItems[i].pickup == 1)
				{
					pickupChildIdList.Add (contentItems[i].itemId);
				}
			}
			
			for(int i = contentItems.Length - 1; i >=0 ; i --)
			{
				if(contentItems[i].pickup > 1)
				{
					pickupChildIdList.Add (contentItems[i].itemId);
				}
			}
			return pickupChildIdList;
		}
	}
	// 排出物
	public class GachaContent
	{
		public int messageType;		// 種別ID
		public int itemId;			// ID
		public int num;				// 数量
		public int feverPoint;		// フィーバーポイント
		public int pickup;			// ピックアップ状態
	}
	// おまけ
	public class BonusItem
	{
		public int messageType;		// 種別ID
		public int num;				// 数量
		public int itemId;			// ID
	}
	
	public struct GachaResponseData
	{
		public int friendPoint;		//フレンドポイント
		public Gacha[] gachaList;	//ガチャリスト
	}

	public static GachaResponseData GachaResponse;

	public static List<List<List<Gacha>>> ArrangedGachaList = new List<List<List<Gacha>>>();

	public static void Initialize(string json = "")
	{
		int maxGroupId = 0;
		JsonMapper.ToObject<GachaList>(json);
		
		Dictionary<int, List<Gacha>> groupList = new Dictionary<int, List<Gacha>>();
		// 表示ガチャリスト取得
		List<Gacha> dispGachaList = new List<Gacha>();
		for (int i = 0; i < GachaResponse.gachaList.Length; i++)
		{
            // Item-type gachas marked NotDisplay stay only while the player's count of the item
            // they use is above TicketHaveCount.NeverHave; other types marked NotDisplay are
            // always dropped.
            if (GachaResponse.gachaList[i].type == Types.ITEMTYPE_ITEM)
            {
                //スカウトチケットの場合
                if (GachaResponse.gachaList[i].display == (int)GachaScene.GachaDisplayType.NotDisplay)
                {
                    int itemHaveCount = SGUtils.GetHaveCountByPriceType(GachaResponse.gachaList[i].type, GachaResponse.gachaList[i].itemId);
                    if (itemHaveCount <= (int)GachaScene.TicketHaveCount.NeverHave)
                    {
                        //持っていないので処理しない
                        continue;
                    }
                }
            }
            else
            {
                if (GachaResponse.gachaList[i].display == (int)GachaScene.GachaDisplayType.NotDisplay)
                {
                    continue;
                }
            }

			dispGachaList.Add(GachaResponse.gachaList[i]);
		}
		
		for (int i = 0; i < dispGachaList.Count; i++)
		{
			// Builds each group once, on the first gacha seen with its groupId, by scanning the
			// whole list again; the group always holds at least that gacha and is sorted by
			// ordinalNum ascending.
			if (groupList.ContainsKey(dispGachaList[i].groupId) == false)
			{
				List<Gacha> targetList = new List<Gacha>();
				for (int j = 0; j < dispGachaList.Count; j++)
				{
					if (dispGachaList[i].groupId == dispGachaList[j].groupId)
					{
						targetList.Add(dispGachaList[j]);
					}
				}
				if (targetList.Count > 0)
				{
					//化身ガチャ一覧の入れ替え
					targetList.Sort((Gacha aItem, Gacha bItem) => {
						int aSortValue = aItem.ordinalNum;
						int bSortValue = bItem.ordinalNum;
						
						return(aSortValue - bSortValue);
					});
					
					// maxGroupId bounds the placement loops below, which only visit ids from 0 up
					// to it, so a group with a negative id is never placed.
					if (maxGroupId < dispGachaList[i].groupId)
					{
						maxGroupId = dispGachaList[i].groupId;
					}
					
					groupList.Add(dispGachaList[i].groupId, targetList);
				}
			}
		}
		
		// 格納初期化
		ArrangedGachaList.Clear();

		// One list per GachaType name; a group's tabId is used as the index into these, so it must
		// fall below that count.
		int gachaTypeCount = Enum.GetNames(typeof(GachaScene.GachaType)).Length;
		for (int i = 0; i < gachaTypeCount; i++)
		{
			ArrangedGachaList.Add(new List<List<Gacha>>());
		}
		// タブ、グループ毎に格納
		for (int i = 0; i <= maxGroupId; i++)
		{
			if (groupList.ContainsKey(i) == true)
			{
                // The entry at the GachaDataIndex.Head position decides type and tab for its whole
                // group; non-item groups are appended here and item-type groups in the next loop,
                // before each tab is sorted.
                if (groupList[i][(int)GachaScene.GachaDataIndex.Head].type != Types.ITEMTYPE_ITEM)
				{
					ArrangedGachaList[groupList[i][(int)GachaScene.GachaDataIndex.Head].tabId].Add(groupList[i]);
				}
			}
		}
		// スカウトチケットガチャだけ後に回す
		for (int i = 0; i <= maxGroupId; i++)
		{
			if (groupList.ContainsKey(i) == true)
			{
                if (groupList[i][(int)GachaScene.GachaDataIndex.Head].type == Types.ITEMTYPE_ITEM)
				{
					ArrangedGachaList[groupList[i][(int)GachaScene.GachaDataIndex.Head].tabId].Add(groupList[i]);
				}
			}
		}
		// タブ毎にIDで並び替え
		for (int i = 0; i < gachaTypeCount; i++)
		{
			if (ArrangedGachaList[i].Count > 0)
			{
				
				// Reorders each tab's groups by their head entry's ordinalNum, ascending, using
				// subtraction as the comparison.
				ArrangedGachaList[i].Sort((List<Gacha> aItem, List<Gacha> bItem) => {
					return aItem[(int)GachaScene.GachaDataIndex.Head].ordinalNum - bItem[(int)GachaScene.GachaDataIndex.Head].ordinalNum;
				});
				
				
				
			}
		}
		
		MyStatus.status.friendPoint = GachaResponse.friendPoint;
	}

	/// <summary>
	/// Returns the whole arranged group holding an entry with this groupId, with isTicket always
	/// false, or null when none matches, including when that gacha was dropped as hidden.
	/// </summary>
	public static GachaResultData GetGachaDataByGroupId(int iGroupId)
	{
		GachaResultData gachaResultData = new GachaResultData();
		int gachaTypeCount = Enum.GetNames(typeof(GachaScene.GachaType)).Length;
		
		for (int i = 0; i < gachaTypeCount; i ++)
		{
			for (int j = 0; j < ArrangedGachaList[i].Count; j++)
			{
				for (int k = 0 ; k < ArrangedGachaList[i][j].Count; k ++)
				{
					if(ArrangedGachaList[i][j][k].groupId == iGroupId)
					{
						gachaResultData.gachaList = ArrangedGachaList[i][j];
						gachaResultData.isTicket = false;
						return gachaResultData;
					}
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// フィーバーポイントを加算するよ
	/// </summary>
	/// <param name="iGachaGroupId">I gacha group identifier.</param>
	/// <param name="iFeverPoint">I fever point.</param>
	public static void AddCurrentFeverPoint(int iGachaGroupId, int iFeverPoint)
	{
		// Assigns iFeverPoint as the new currentFeverPoint rather than adding it, first in the raw
		// response and then in the arranged lists; both hold the same Gacha objects unless
		// GachaResponse was replaced after Initialize.
		for(int j = 0; j < GachaResponse.gachaList.Length ; j++)
		{
			if(GachaResponse.gachaList[j].groupId == iGachaGroupId)
			{
				GachaResponse.gachaList[j].currentFeverPoint = iFeverPoint;
			}
		}
		int gachaTypeCount = Enum.GetNames(typeof(GachaScene.GachaType)).Length;
		for (int i = 0; i < gachaTypeCount; i ++)
		{
			for (int j = 0; j < ArrangedGachaList[i].Count; j++)
			{
				for (int k = 0 ; k < ArrangedGachaList[i][j].Count; k ++)
				{
					if(ArrangedGachaList[i][j][k].groupId == iGachaGroupId)
					{
						ArrangedGachaList[i][j][k].currentFeverPoint = iFeverPoint;
					}
				}
			}
		}
	}
	
	public class GachaResultData
	{
		public List<Gacha> gachaList;
		public bool isTicket;
	}


	/// <summary>
	/// 直近で引いたガチャの結果
	/// </summary>
	public static Gacha turnGachaData;
	/// <summary>
	/// True only when the first contentItems entry matching both type and id has a pickup above 0;
	/// false when no gacha is recorded or nothing matches.
	/// </summary>
	public static bool GetIsHit(int iItemType, int iItemId)
	{
		if(turnGachaData != null)
		{
			for(int i = 0; i < turnGachaData.contentItems.Length ; i ++)
			{
				if(turnGachaData.contentItems[i].messageType == iItemType && turnGachaData.contentItems[i].itemId == iItemId)
				{
					return turnGachaData.contentItems[i].pickup > 0;
				}
			}
		}
		return false;
	}
} // class GachaList
