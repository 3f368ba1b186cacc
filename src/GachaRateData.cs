/*
 * Turns a gacha's drop rates into display rows for its rate list. Initialize maps the JSON, keeps
 * each shimobe or accessory drop whose master data is found, sorts the rows by rarity descending
 * while keeping server order within a rarity, then inserts a header row before each run of one
 * rarity carrying the summed rate of that rarity. isShimobe records whether any shimobe drop was
 * seen and picks which master data the sort and headers read.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using LitJson;

/// <summary>
/// ガチャレートデータ
/// </summary>
public class GachaRateData
{
	/// <summary>
	/// ガチャのレートデータ
	/// </summary>
	public class RateData
	{
		/// <summary>
		/// 化身マスターデータ
		/// </summary>
		public ShimobeMaster.ShimobeMasterData shimobeMasterData;
		/// <summary>
		/// 特性マスターデータ
		/// </summary>
		public AccessoryMaster.ACCESSORY_DATA accessoryMasterData;
		/// <summary>
		/// 確率（％）
		/// </summary>
		public float rate;
		/// <summary>
		///  ガチャタブ上部レア度表示データフラグ
		/// </summary>
		public bool header;
		/// <summary>
		/// レアリティ
		/// </summary>
		public int rarity;
		/// <summary>
		/// ソートに使ったオーダーを代入するよ
		/// </summary>
		public int orderId;
		/// <summary>
		/// キャンペーン表示
		/// </summary>
		public int campaign;
	}
	
	public struct DropRate
	{
		/// <summary>
		/// アイテムのタイプ
		/// </summary>
		public int messageType;
		/// <summary>
		/// アイテムのID
		/// </summary>
		public int itemId;
		/// <summary>
		/// 個数
		/// </summary>
		public int num;

		/// <summary>
		/// キャンペーン表示
		/// </summary>
		public int campaign;
		/// <summary>
		/// 出現確率
		/// </summary>
		public float rate;
	}

	public static DropRate[]			dropRates;
	public static List<RateData>	rateDataList	= new List<RateData>();
	public static bool				isShimobe;
	public static void Initialize(string json)
	{
		JsonMapper.ToObject<GachaRateData>(json);
		rateDataList.Clear();
		isShimobe = false;

		for(int i = 0; i < dropRates.Length; i ++)
		{
			if(dropRates[i].messageType == Types.ITEMTYPE_SHIMOBE)
			{
				isShimobe = true;
				RateData rateData = new RateData();
				rateData.shimobeMasterData = ShimobeMaster.GetShimobeDataById(dropRates[i].itemId);
				
				// A shimobeId of 0 from the lookup means no master entry, so the drop is left out;
				// orderId keeps its position in dropRates for the sort.
				if(rateData.shimobeMasterData.shimobeId != 0)
				{
					rateData.rate	= dropRates[i].rate;
					rateData.campaign	= dropRates[i].campaign;
					rateData.orderId = i;
					rateDataList.Add(rateData);
				}
			}
			else if(dropRates[i].messageType == Types.ITEMTYPE_ACCESSORY)
			{
				RateData rateData = new RateData();
				rateData.accessoryMasterData = AccessoryMaster.GetAccessoryDataById(dropRates[i].itemId);
				
				if(rateData.accessoryMasterData != null)
				{
					rateData.rate	= dropRates[i].rate;
					rateData.campaign	= dropRates[i].campaign;
					rateData.orderId = i;
					rateDataList.Add(rateData);
				}
			}
		}
		if(isShimobe)
		{
			rateDataList.Sort((RateData aItem, RateData bItem)=>{
				// Key is rarity times 100000 plus 10000 minus orderId, compared descending: rarity
				// 3 at order 2 gives 309998 and at order 5 gives 309995, so order 2 comes first,
				// and any rarity 4 row outranks both. This holds while orderId stays at most
				// 10000.
				int aSortvalue = aItem.shimobeMasterData.rarity * 100000;
				int bSortValue = bItem.shimobeMasterData.rarity * 100000;
				int aOrder = 10000 - aItem.orderId;
				int bOrder = 10000 - bItem.orderId;
				aSortvalue += aOrder;
				bSortValue += bOrder;
				return (bSortValue - aSortvalue);
			});
		}
		else
		{
			rateDataList.Sort((RateData aItem, RateData bItem)=>{
				int aSortvalue = aItem.accessoryMasterData.rarity * 100000;
				int bSortValue = bItem.accessoryMasterData.rarity * 100000;
				int aOrder = 10000 - aItem.orderId;
				int bOrder = 10000 - bItem.orderId;
				aSortvalue += aOrder;
				bSortValue += bOrder;
				return (bSortValue - aSortvalue);
			});
		}
		
		for (int i = 0; i < rateDataList.Count; i ++) {
			int tempRarity = (isShimobe)? rateDataList[i].shimobeMasterData.rarity : rateDataList[i].accessoryMasterData.rarity;
			
			// The first row always gets a header for its rarity, inserted at 0; the loop's next
			// step then lands on that original first row.
			if(i == 0)
			{
				RateData rateData	= new RateData();
				rateData.header		= true;
				rateData.rarity	= tempRarity;
				float allRate		= 0;

				for(int j = 0; j < rateDataList.Count ; j ++)
				{
					int tempInnerRarity = (isShimobe)? rateDataList[j].shimobeMasterData.rarity : rateDataList[j].accessoryMasterData.rarity;
					if(rateData.rarity == tempInnerRarity )
					{
						allRate += rateDataList[j].rate;
					}
				}
				rateData.rate	= allRate;
				rateDataList.Insert(0, rateData);
			}
			else
			{
				// The last row has no successor, so no header follows it. Example: rarities 5, 5,
				// 4 with rates 1, 2, 10 end as header 5 (3), 5 (1), 5 (2), header 4 (10), 4 (10).
				if(i + 1 < rateDataList.Count)
				{
					int nextrarity = 0;
					if(isShimobe)
					{
						nextrarity = rateDataList[i + 1].shimobeMasterData.rarity;
					}
					else
					{
						// Header rows have no accessory master data, so for them nextrarity stays
						// 0 instead of being read.
						if(rateDataList[i + 1].accessoryMasterData != null)
						{
							nextrarity = rateDataList[i + 1].accessoryMasterData.rarity;
						}
					}

					if(tempRarity != nextrarity)
					{
						RateData rateData	= new RateData();
						rateData.header 	= true;
						rateData.rarity = nextrarity;
						float allRate		= 0;
						for(int j = 0; j < rateDataList.Count ; j ++)
						{
							int tempInnerRarity = 0;
							if(isShimobe)
							{
								tempInnerRarity = rateDataList[j].shimobeMasterData.rarity;
							}
							else 
							{
								if(rateDataList[j].accessoryMasterData != null)
								{
									tempInnerRarity = rateDataList[j].accessoryMasterData.rarity;
								}
							}
							if(rateData.rarity == tempInnerRarity )
							{
									allRate += rateDataList[j].rate;
							}
						}
						rateData.rate = allRate;
						rateDataList.Insert(i + 1, rateData);
						// Skips the header just inserted so it is not compared as a data row.
						i ++;
					} // if(tempRarity != nextrarity)
				} // if(i + 1 < rateDataList.Count)
			} //if(i == 0)
		} // for (int i < rateDataList)
	}
}
