/*
 * Opens a session at user/session/start with the given uuid. From the response it passes the
 * server epoch time to SetDiffTime, records an install time if none is stored, and fills
 * SessionData. It then sets the base sessionKey and ExpirationDate.
 */
using UnityEngine;
/// <summary>
/// API Start
/// </summary>
public class APIStart : APIBase
{
	public APIStart() : base() { }

	protected override string GetUrl()
	{
		return URLs.GetAPIURL("user/session/start");
	}

	public static APIStart Exec(IAPIBaseEventHandler iHandler, string uuId)
	{
		return Create<APIStart>(iHandler, CreateParams("uuid", uuId));
	}

	protected override bool SetSessionKey { get { return false; } }
	
	/// <summary>
	/// レスポンスデータの処理
	/// </summary>
	protected override void process()
	{
		// 通信内容をもとにデータを初期化、実際はHandlerから呼ばれる
		LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(responseJson);
		long epochTime = ((LitJson.IJsonWrapper)jsonData["response"]["common"]["epochTime"]).GetLong();
		// Called before GetEpochMills below.
		APIBase.SetDiffTime(epochTime);
		// A missing key reads as "0", so the install time is written only once; a non-numeric
		// stored string makes long.Parse throw.
		long installTime = long.Parse(PlayerPrefs.GetString(PlayerPrefsKey.INSTALL_TIME, "0"));
		if (installTime <= 0)
		{
			long currentTime = APIBase.GetEpochMills();
			PlayerPrefs.SetString(PlayerPrefsKey.INSTALL_TIME, currentTime.ToString());
		}
		SessionData.Initialize(responseJsonParts);

		// Both values come from SessionData, so this must follow SessionData.Initialize.
		sessionKey = SessionData.SessionResponse.sessionKey;
		ExpirationDate = SessionData.SessionResponse.expirationDate;
	}
}
