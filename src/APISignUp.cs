/*
 * Registers a new user at user/signup, sending challenge and response tokens plus the device model
 * and OS through CreateParams. It stores the returned uid, uuid and user ID in static fields.
 */
using UnityEngine;

public class APISignUp : APIBase
{

	public static string uId;

	public static string uuid;

	public static string friendCode;

	public APISignUp() : base() { }

	protected override string GetUrl()
	{
		return URLs.GetAPIURL("user/signup");
	}

	public static APISignUp Exec(IAPIBaseEventHandler iHandler, string challengeToken, string responseToken, string deviceModel, string operatingSystem)
	{
		return Create<APISignUp>(iHandler, CreateParams(
			"challengeToken", challengeToken, 
			"responseToken", responseToken,
			"deviceModel", deviceModel,
			"operatingSystem", operatingSystem));
	}

	/// <summary>
	/// Overridden to false, as in APIGetChallengeToken and APIStart.
	/// </summary>
	protected override bool SetSessionKey { get { return false; } }

	protected override void process()
	{
		LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(responseJson);
		// The uid is read as an int and kept as its decimal string.
		uId = ((LitJson.IJsonWrapper)jsonData["response"]["parts"]["SignUpResponse"]["uid"]).GetInt().ToString();
		uuid = ((LitJson.IJsonWrapper)jsonData["response"]["parts"]["SignUpResponse"]["uuid"]).GetString();
		// friendCode is taken from the "userId" key.
		friendCode = ((LitJson.IJsonWrapper)jsonData["response"]["parts"]["SignUpResponse"]["userId"]).GetString();
	}
}
