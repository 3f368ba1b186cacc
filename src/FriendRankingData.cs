/*
 * Declares the shape of a friend ranking response, one page of rankers plus the player's own
 * entry, and keeps three of them in static fields for the overall, weekly and star rankings;
 * Initialize hands the JSON to LitJson.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using LitJson;

//--------------------
// FriendRankingData
// クラス： フレンドランキング情報
//--------------------
public class FriendRankingData
{
	// ----------------------------------------- 
	// 構造体
	// ----------------------------------------- 
	public struct Content
	{
		// ユーザーID
		public int uid;
		// ユーザーネーム
		public string userName;
		// 総合力などの順位
		public int rank;
		// スコア
		public int score;
		// 螢
		public int star;
		// フレ短ID
		public string fuid;
		// サムネ
		public string thumbnail;
		// 経験値
		public int exp;
		// サムネイルプラスだそうです
		public int plus;
    }
    

    /// <summary>
    /// Int-keyed lookups of ranking entries, one per ranking kind; this class neither fills nor
    /// clears them.
    /// </summary>
    public static Dictionary<int, Content> rankingDic = new Dictionary<int, Content>();
    public static Dictionary<int, Content> weeklyRankingDic = new Dictionary<int, Content>();
    public static Dictionary<int, Content> starRankingDic = new Dictionary<int, Content>();

	public struct Rankers
	{
		// ユーザーIDリスト
		public Content[] content;
		public int totalElements;
		public bool last;
		public bool first;
		// 現在のコンテンツ数
		public int numberOfElements;
	}

	/// <summary>
	/// selfInfo has the same Content shape as each ranker, so the player's own row carries the same
	/// fields as the others.
	/// </summary>
	public struct Ranking
	{
		public Rankers rankers;
		public Content selfInfo;
	}

	// ----------------------------------------- 
	// クラス変数
	// ----------------------------------------- 
	/// <summary>
	/// ランキングレスポンス
	/// </summary>
	public static Ranking RankingResponse;
	/// <summary>
	/// 週間ランキングレスポンス
	/// </summary>
	public static Ranking WeeklyRankingResponse;
	/// <summary>
	/// 螢ランキングレスポンス
	/// </summary>
	public static Ranking StarRankingResponse;

	// ----------------------------------------- 
	// クラス関数
	// ----------------------------------------- 
	
	public static void Initialize(string json)
	{
		JsonMapper.ToObject<FriendRankingData>(json);
	}
}
