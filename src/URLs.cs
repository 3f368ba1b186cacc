/*
 * Builds server addresses: API endpoints from API_URL and resource addresses from
 * RESOURSE_BASE_URL, both replaced by ChangeServer for all later calls. Most resource getters
 * build a key from TEXTURE_URL, JSON_URL or VOICE_URL plus a category prefix and an id, pass it
 * through ResourceJsonData.GetURL, and prepend the resource base. GetResourceURL skips that
 * lookup.
 */
using MiniJSON;
using System;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.Utils;
using LitJson;


public class URLs
{
	/// <summary>
	/// Concatenating an enum uses its name, so large produces keys such as "shimobe_large_"
	/// followed by the resource name.
	/// </summary>
	public enum TEXTURE_SIZE
	{
		large,
		middle,
		small
	}
	
	public const string PRODUCTION_BASE_URL = "https://api.game.example/v1/";
	private const string URL_ITUNES = "https://itunes.apple.com/jp/app/ixsavel/id1082959360";
	/// <summary>
	/// Store link returned by GetVerUpURL.
	/// </summary>
	private const string URL_GOOGLEPLAY = "market://details?id=jp.co.minotra.ixsavel";

	// ベースURL
	private static string BASE_URL = PRODUCTION_BASE_URL;

	// リソースベース
	public const string PRODUCTION_RES_URL = "http://res.game.example/";

	// APIのURL
	private static string API_URL = BASE_URL + "api/";

	// 基本リソースのURL
	private static string RESOURSE_BASE_URL = BASE_URL + "ixsavel/";

	/// <summary>
	/// Key prefixes that every lookup key passed to ResourceJsonData.GetURL starts with, one per
	/// resource kind.
	/// </summary>
	public static string TEXTURE_URL = "res_texture_v2_";
	public static string JSON_URL = "res_json_v2_";
	public static string VOICE_URL = "res_voice_v2_";

	/// <summary>
	/// Resets the base and derives the API and resource bases from it. Before any call, the static
	/// initializers build API_URL as PRODUCTION_BASE_URL plus "api/".
	/// </summary>
	public static void ChangeServer( string iBase )
	{
		BASE_URL = iBase;
		// For production, API_URL becomes PRODUCTION_BASE_URL itself without "api/", and resources
		// come from the separate PRODUCTION_RES_URL.
		if( iBase == PRODUCTION_BASE_URL )
		{
			RESOURSE_BASE_URL = PRODUCTION_RES_URL;
			API_URL = PRODUCTION_BASE_URL;
		}else{
			// For any other base, resources are served from iBase itself and endpoints from iBase
			// plus "api/".
			RESOURSE_BASE_URL = iBase;
			API_URL = BASE_URL + "api/";
		}
	}

	public static string URL_SUPPORT {
		// Read from SystemSettings.Parameters on every access rather than cached here.
		get { return SystemSettings.Parameters.URL_SUPPORT; }
	}

	public static string URL_GAMEHELP {
		get { return SystemSettings.Parameters.URL_GAMEHELP; }
	}

	public static string URL_HELP {
		get { return SystemSettings.Parameters.URL_HELP; }
	}

	public static string URL_LOSERHELP{
		get{return SystemSettings.Parameters.URL_LOSERHELP;}
	}

	public static string GetVerUpURL()
	{
		// Returns the Google Play market link on every call.
		return URL_GOOGLEPLAY;
	}

	public static string GetAPIURL( string iURL ){
		// Plain concatenation: API_URL already ends with a slash, so GetAPIURL("user/save")
		// appends "user/save" with no slash in front.
		return API_URL + iURL;
	}

	// シモベ
	public static string GetShimobeTextureURL( string iResourceName, TEXTURE_SIZE iSize )
	{
		// With TEXTURE_SIZE.small and name "a1", the lookup key is TEXTURE_URL +
		// "shimobe_small_a1".
		return RESOURSE_BASE_URL + ResourceJsonData.GetURL( TEXTURE_URL + "shimobe_"+iSize+"_" + iResourceName );
	}

	public static string GetAccessoryTextureURL( string iResourceName, TEXTURE_SIZE iSize )
	{
		return RESOURSE_BASE_URL + ResourceJsonData.GetURL( TEXTURE_URL + "accessory_" + iSize + "_" + iResourceName );
	}

	public static string GetCharacterURL( int iDressId, int iCharacterIndex, int iFaceIndex )
	{
		// Index and face are concatenated as text: dress 3, index 1, face 2 give TEXTURE_URL +
		// "character_3_12".
		return RESOURSE_BASE_URL + ResourceJsonData.GetURL( TEXTURE_URL + "character_"+iDressId+"_" + iCharacterIndex + iFaceIndex );
	}

	public static string GetCharacterLargeURL( int iDressId , int iCharacterIndex )
	{
		// Large variant: dress 3, index 1 give "character_3_l10", with a fixed "0" after the
		// index.
		return RESOURSE_BASE_URL + ResourceJsonData.GetURL( TEXTURE_URL + "character_"+iDressId+"_l" + iCharacterIndex + "0" );
	}

	public static string GetCharacterSPURL( int iDressId, int iCharacterIndex )
	{
		// Dress 3, index 1 give "character_3_sp1".
		return RESOURSE_BASE_URL + ResourceJsonData.GetURL( TEXTURE_URL + "character_"+iDressId+"_" + "sp" + iCharacterIndex );
	}

	public static string GetVoiceURL( string iVoiceID ){
		
		// Voices use the VOICE_URL prefix, and iVoiceID is appended unchanged.
		return RESOURSE_BASE_URL + ResourceJsonData.GetURL( VOICE_URL + iVoiceID );
	}
	
	//JSON
	//-----------------------------------------------------------------------------------
	public static string GetJsonUrl( string iKey )
	{
		// JSON resources use the JSON_URL prefix instead of TEXTURE_URL.
		return RESOURSE_BASE_URL + ResourceJsonData.GetURL( JSON_URL + iKey );
	}
	
	// ダンジョンマップ
	//--------------------------------------------------------------------------------
	public static string GetDungeonPlanetTextureURL( int iId )
	{
		string id = string.Empty;
		// Concatenating the int gives its decimal text, so id 7 yields the same key as the string
		// overload given "7".
		id += iId;
		return RESOURSE_BASE_URL + ResourceJsonData.GetURL( TEXTURE_URL + "dungeon_areathumb_" + id );
	}
	
		//常設ダンジョンマップ
		//----------------------------------------------------------------------
		public static string GetDungeonEventBannerTextureURL( int iId )
		{	string id = string.Empty;
			id += iId;
			// Id 4 gives the key TEXTURE_URL + "dungeon_areabanner_4".
			return RESOURSE_BASE_URL + ResourceJsonData.GetURL( TEXTURE_URL + "dungeon_areabanner_" + id );
		}

		//限定ダンジョンマップ
		//----------------------------------------------------------------------
		public static string GetDungeonEventInfoBalloonTextureURL( int iId )
		{	
			// The int is concatenated directly, so id 9 gives "dungeon_balloon_9".
			return RESOURSE_BASE_URL + ResourceJsonData.GetURL( TEXTURE_URL + "dungeon_balloon_" + iId );
		}
	
	// ダンジョンユニット
	//--------------------------------------------------------------------------------
	public static string GetDungeonUnitBaseImageTextureURL(  string iImage )
	{
		// iImage is appended as given, so it must already match the resource's key suffix.
		return RESOURSE_BASE_URL + ResourceJsonData.GetURL( TEXTURE_URL + "dungeon_unitimage_" + iImage );
	}
	
	//ダンジョンマップ
	//----------------------------------------------------------------------
	public static string GetDungeonPlanetTextureURL( string iSpecialId )
	{
		// String overload for ids that are not plain numbers; it shares the "dungeon_areathumb_"
		// prefix with the int overload.
		return RESOURSE_BASE_URL + ResourceJsonData.GetURL( TEXTURE_URL + "dungeon_areathumb_" + iSpecialId );
	}
	
	//エナジー回復URL
	//------------------------------------------------------------------------
	public static string GetEnergyTextureURL( string iName )
	{
		// iName is appended after "energy_" with no other change.
		return RESOURSE_BASE_URL + ResourceJsonData.GetURL( TEXTURE_URL + "energy_" + iName );
	}
	
	// ガチャ
	//---------------------------------------------------------------
	public static string GetGachaBannerMain( string iType )
	{
		// Main gacha banners are keyed by a type string; large banners below are keyed by a
		// numeric id.
		return RESOURSE_BASE_URL + ResourceJsonData.GetURL( TEXTURE_URL + "gacha_banner_main_" + iType );
	}
	public static string GetGachaBannerLarge( int iId )
	{
		return RESOURSE_BASE_URL + ResourceJsonData.GetURL( TEXTURE_URL + "gacha_banner_large_" + iId );
	}

	//限定パッケージ一覧
	//-----------------------------------------------------------------------
	public static string GetPackageURL( int iId )
	{
		// Id 5 gives the key TEXTURE_URL + "package_5".
		return RESOURSE_BASE_URL + ResourceJsonData.GetURL( TEXTURE_URL + "package_" + iId );
	}

	//限定パッケージ一覧　ボタン
	//-----------------------------------------------------------------------
	public static string GetPackageButtonURL( int iId )
	{
		// The button image appends "b" right after the id, so id 5 gives "package_5b".
		return RESOURSE_BASE_URL + ResourceJsonData.GetURL( TEXTURE_URL + "package_" + iId + "b" );
	}

	//メダル
	//-----------------------------------------------------------------------
	public static string GetMedal( int iId )
	{
		
		// Id 2 gives "medal_2".
		return RESOURSE_BASE_URL + ResourceJsonData.GetURL( TEXTURE_URL + "medal_" + iId );
	}

	// ニュース
	//----------------------------------------------------------------------
	public static string GetNewsTextureURL( string iName )
	{
		// iName is appended after "news_" unchanged.
		return RESOURSE_BASE_URL + ResourceJsonData.GetURL( TEXTURE_URL + "news_" + iName );
	}

	// バナー
		public static string GetBannerURL( int iId )
		{
			return RESOURSE_BASE_URL + ResourceJsonData.GetURL( TEXTURE_URL + "banner_" + iId );
		}//ガチャTOP用
		
		public static string GetPickupURL( string iId )
		{
			// The pickup key takes a string id, unlike the int-keyed banners above.
			return RESOURSE_BASE_URL + ResourceJsonData.GetURL( TEXTURE_URL + "pickup_" + iId );//ガチャ結果用
		}

	// アイテム
	public static string GetItemLargeURL( int iId )
	{
		// The three item getters differ only in the size word in the key, so item 10 gives
		// "item_large_10", "item_middle_10" or "item_small_10".
		return RESOURSE_BASE_URL + ResourceJsonData.GetURL( TEXTURE_URL + "item_large_" + iId );
	}

	public static string GetItemMiddleURL( int iId )
	{
		return RESOURSE_BASE_URL + ResourceJsonData.GetURL( TEXTURE_URL + "item_middle_" + iId );
	}

	public static string GetItemSmallURL( int iId )
	{
		return RESOURSE_BASE_URL + ResourceJsonData.GetURL( TEXTURE_URL + "item_small_" + iId );
	}

	// ゲーム 画面
	//---------------------------------------------------------------
	public static string GetScenarioCharacterURL( string iId )
	{
		// Ids containing "shimobe" are served from the large shimobe textures instead of scenario
		// images.
		if( !iId.Contains("shimobe") )
		{
			return RESOURSE_BASE_URL + ResourceJsonData.GetURL( TEXTURE_URL + "scenario_images_" + iId );
		}else
		{
		
			// Drops the first 7 characters, the length of "shimobe", so "shimobe12" becomes "12"
			// and the key is "shimobe_large_12".
			string id = iId.Substring( 7 );
			return RESOURSE_BASE_URL + ResourceJsonData.GetURL( TEXTURE_URL + "shimobe_large_" + id );
		}
	}

	public static string GetScenarioImagesURL( string iImageName )
	{
		// The same key GetScenarioCharacterURL builds for ids without "shimobe".
		return RESOURSE_BASE_URL + ResourceJsonData.GetURL( TEXTURE_URL + "scenario_images_" + iImageName );
	}

	// FACEBOOK
	//-------------------------------------------------------------------------------
	public static string GetFacebookTextureURL( string iURL )
	{
		// iURL is used as a key suffix after "facebook_", not as a full address.
		return RESOURSE_BASE_URL + ResourceJsonData.GetURL( TEXTURE_URL + "facebook_" + iURL );
	}
	
	// TOPガイド
	//------------------------------------------------------------------------------
	public static string GetMessageURL( string iName )
	{
		return RESOURSE_BASE_URL + ResourceJsonData.GetURL( TEXTURE_URL + "message_" + iName );
	}
	
	// ゲームの遊び方
	//------------------------------------------------------------------------
	public static string GetGameHelpImageURL()
	{
		// Fixed key with no parameter.
		return RESOURSE_BASE_URL + ResourceJsonData.GetURL( TEXTURE_URL + "gamehelp" );
	}

	public static string GetDungeonMapTextureURL( string iId )
	{
		// iId is appended after "dungeon_battle_" unchanged.
		return RESOURSE_BASE_URL + ResourceJsonData.GetURL( TEXTURE_URL + "dungeon_battle_" + iId );
	}
	
	//機種変更
	//-------------------------------------------------------------------------
	public static string GetChangePhoneTextureURL( string iURL )
	{
		// iURL is a key suffix after "changephone_", not an address.
		return RESOURSE_BASE_URL + ResourceJsonData.GetURL( TEXTURE_URL + "changephone_" + iURL );
	}
	
	//クレジット
	//------------------------------------------------------------------------  
	public static string GetCreditTextureURL()
	{  
		// Fixed key with no parameter.
		return RESOURSE_BASE_URL + ResourceJsonData.GetURL( TEXTURE_URL + "credit_credit" );
	}
	
	// ランキング
	//---------------------------------------------------------
	public static string GetNameEntryTextureURL()
	{  
		// The ranking getters take no id, so each always resolves one fixed key.
		return RESOURSE_BASE_URL + ResourceJsonData.GetURL( TEXTURE_URL + "ranking_nameEntry" );
	}
	public static string GetRankingPresentTextureURL()
	{
		return RESOURSE_BASE_URL + ResourceJsonData.GetURL( TEXTURE_URL + "ranking_present" );
	}

	// 期間限定ボーナス
	//---------------------------------------------------------
	public static string GetLimitedLoginBonusTextureURL( string iId )
	{
		// iId is appended after "limitedbonus_" unchanged.
		return RESOURSE_BASE_URL + ResourceJsonData.GetURL( TEXTURE_URL + "limitedbonus_" + iId );
	}

	// 期間限定アイテム購入
	//---------------------------------------------------------
	public static string GetLimitedBuyItemsTextureURL( string iId )
	{
		// iId is appended after "limitedbuyitems_" unchanged.
		return RESOURSE_BASE_URL +  ResourceJsonData.GetURL( TEXTURE_URL + "limitedbuyitems_" + iId );
	}
	
	// ビギナーボーナス
	//-------------------------------------------------------------------------------
	public static string GetBeginnerBonusTextureURL()
	{
		return RESOURSE_BASE_URL + ResourceJsonData.GetURL( TEXTURE_URL + "beginnerbonus" ); 
	}

	// 交換所
	//---------------------------------------------------------------------------------------------
	public static string GetItemExchangeInfoTextureURL( string iId )
	{
		// iId is appended after "itemexchange_" unchanged.
		return RESOURSE_BASE_URL + ResourceJsonData.GetURL( TEXTURE_URL + "itemexchange_" + iId ); 
	}

	// 宝箱
	//---------------------------------------------------------------------------------------------
	public static string GetTreasureTextureURL( string iName )
	{
		// iName is appended after "omikuji_".
		return RESOURSE_BASE_URL + ResourceJsonData.GetURL( TEXTURE_URL + "omikuji_" + iName ); 
	}

	public static string GetTreasureTextureIconURL( string iName )
	{
		// No separator follows "omikuji_icon", so name "a" gives "omikuji_icona".
		return RESOURSE_BASE_URL + ResourceJsonData.GetURL( TEXTURE_URL + "omikuji_icon" + iName ); 
	}
	public static string GetTreasureHelpTextureURL(  )
	{
		return RESOURSE_BASE_URL + ResourceJsonData.GetURL( TEXTURE_URL + "omikuji_help" ); 
	}

	//　背景画像
	//--------------------------------------------------------------------------------------------
	public static string GetSceneBgTextureURL( string iBgName )
	{
		// Background "town" gives the key TEXTURE_URL + "bg_town".
		return RESOURSE_BASE_URL + ResourceJsonData.GetURL( TEXTURE_URL + "bg_" + iBgName );
	}

	// チャレンジ説明画像
	//--------------------------------------------------------------------------------------------
	public static string GetChallengeInfoTextureURL( string iInfoName )
	{
		// iInfoName is appended after "challengeinfo_" unchanged.
		return RESOURSE_BASE_URL + ResourceJsonData.GetURL( TEXTURE_URL + "challengeinfo_" + iInfoName );
	}
	
	// リソース書きだし用
	public static string GetResourceURL( string iName )
	{
		// Skips ResourceJsonData.GetURL, so iName is appended to the resource base as given.
		return RESOURSE_BASE_URL + iName;
	}
	
	public static string GetLargeResourceURLByReward( Reward iReward )
	{
		// Shimobe rewards resolve their resource name through ShimobeMaster at index 0, and
		// accessories use the id as text. Every other type falls through to the large item texture
		// for the reward id.
		if(iReward.type == Types.ITEMTYPE_SHIMOBE)
		{
			var resource_name = ShimobeMaster.GetShimobeResourceName( iReward.id, 0);
			return GetShimobeTextureURL( resource_name, URLs.TEXTURE_SIZE.large);
		}
		else if( iReward.type == Types.ITEMTYPE_ACCESSORY )
		{
			return GetAccessoryTextureURL( iReward.id.ToString(), TEXTURE_SIZE.large);
		}

		return GetItemLargeURL(iReward.id);
	}
}
