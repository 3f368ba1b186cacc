using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using LitJson;

public class GachaResultData
{
	public struct GachaResult
	{
		/// <summary>
		/// ガチャ実行後コイン数
		/// </summary>
		public int afterCoin;
		/// <summary>
		/// ガチャ実行後宝石数
		/// </summary>
		public int afterTotalGem;
		/// <summary>
		/// ガチャ実行後フレンドポイント数
		/// </summary>
		public int afterFriendPoint;
		/// <summary>
		/// ガチャ実行後のしもべリスト
		/// </summary>
		public GachaResultData.GachaItem[] resultItems;
		/// <summary>
		/// Holds the full item inventory after the draw.
		/// </summary>
		public Item[] afterItems;
		/// <summary>
		/// おまけ報酬
		/// </summary>
		public BonusItem[] bonusItems;
	}


	public struct GachaItem
	{
		/// <summary>
		/// 当選した商品のメッセージタイプ
		/// </summary>
		public int messageType;
		/// <summary>
		/// 当選した商品のコンテンツID
		/// </summary>
		public int itemId;
		/// <summary>
		/// 当選した商品の数量、又は経験値
		/// </summary>
		public int num;
		public int feverPoint;


		public int pickup;
		/// <summary>
		/// 当選した商品の重複により、付与できなかった際のメッセージ
		/// </summary>
		public Reward GotConfrictMaxItem;
	}
	
	public struct Item
	{
		/// <summary>
		/// 商品ID
		/// </summary>
		public int itemId;
		/// <summary>
		/// 商品数
		/// </summary>
		public int num;
	}

	
	/// <summary>
	/// おまけアイテムの定義
	/// </summary>
	public struct BonusItem
	{
		/// <summary>
		/// おまけの報酬の種類
		/// </summary>
		public int messageType;
		/// <summary>
		/// おまけの報酬のID
		/// </summary>
		public int itemId;
		/// <summary>
		/// 付与数量
		/// </summary>
		public int num;
	}
	/// <summary>
	/// Not filled or cleared by Initialize.
	/// </summary>
	public static System.Collections.Generic.List<ShimobeData.AddShimobeResult> gachaResultList = new System.Collections.Generic.List<ShimobeData.AddShimobeResult>();

	public static GachaResult DrawResponse;

	/// <summary>
	/// Called with the raw draw response JSON. Readers use DrawResponse.
	/// </summary>
	public static void Initialize(string json)
	{
		JsonMapper.ToObject<GachaResultData>(json);

		
		// Currency totals are overwritten with the server's post-draw values, not adjusted
		// locally.
		MyStatus.status.totalGem      = DrawResponse.afterTotalGem;
		MyStatus.status.coin           = DrawResponse.afterCoin;
		MyStatus.status.friendPoint = DrawResponse.afterFriendPoint;
        // The item list is rebuilt from afterItems. A null afterItems throws after the list is
        // already cleared.
        MyStatus.status.itemDataList.Clear();
        for (int i = 0; i < DrawResponse.afterItems.Length; i++)
        {
            MyStatus.ItemData tItem = new MyStatus.ItemData();
            tItem.num = DrawResponse.afterItems[i].num;
            tItem.id = DrawResponse.afterItems[i].itemId;
            MyStatus.status.itemDataList.Add(tItem);
        }
	}
}
