/*
 * Fetches the system version and copies clientVersion, resourceVersion, gachaVersion and
 * downloadMode from the SystemVersionResponse part into static fields. The gacha version is also
 * published to APIBase.GACHA_VERSION.
 */
using UnityEngine;
using MiniJSON;
using LitJson;

public class APIVersion : APIBase
{
	//ダウンロードモードIDに関する列挙　PlayerPrefsにてIDが保存されている
	public enum DOWNLOAD_MODE
	{
		/// <summary>
		/// Enum values count from 0, so a stored DownloadMode of 2 corresponds to menu.
		/// </summary>
		blank,
		titleandmenu,//タイトルとメニュー
		menu,//メニューのみ
		none //全てオンデマンド
	};
	
	public static string ClientVersion;
	public static int ResourceVersion;
	public static int GachaVersion;
	/// <summary>
	/// Holds the raw integer from the reply; compare it with DOWNLOAD_MODE by casting.
	/// </summary>
	public static int DownloadMode;
	public static bool ForceDownloadMode;

	protected override string GetUrl() { return URLs.GetAPIURL("system/version"); }

	/// <summary>
	/// This request reports false to the base class for SetSessionKey.
	/// </summary>
	protected override bool SetSessionKey { get { return false; } }

	public static APIVersion Exec( IAPIBaseEventHandler iHandler  )
	{
		return Create<APIVersion>( iHandler );
	}

	protected override void process()
	{
		JsonData responseJsonData = JsonMapper.ToObject( responseJson );
		
		ClientVersion = responseJsonData["response"]["parts"]["SystemVersionResponse"]["clientVersion"].ToString();
		ResourceVersion = int.Parse( responseJsonData["response"]["parts"]["SystemVersionResponse"]["resourceVersion"].ToString() );
		GachaVersion = int.Parse( responseJsonData["response"]["parts"]["SystemVersionResponse"]["gachaVersion"].ToString() );
		DownloadMode = int.Parse( responseJsonData["response"]["parts"]["SystemVersionResponse"]["downloadMode"].ToString() );
		APIBase.GACHA_VERSION = GachaVersion;

	}
}
