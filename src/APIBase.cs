using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using LitJson;
using MiniJSON;
using System.Security.Cryptography;
using System.Text;
using AvoEx;

/// <summary>
/// APIの基本となるクラス
/// </summary>
public class APIBase
{
	protected const int CLIENT_VERSION = 38;
	public static string GAME_VERSION = "2.2.5";
	protected const string AppleReviewCode = "YOUR_APPLE_REVIEW_CODE";

	private const int ARBITARY_APP_UPDATE = 1;
	private const int FORCING_APP_UPDATE = 2;

	private const int RETURN_TITLE_BEHAVIOR_CODE = 2;
	private const int SHOW_DIALOG_BEHAVIOR_CODE = 1;

	public static bool arbitaryUpdate = false;

	private static long DiffTime = 0;

	protected static DateTime BASETIME1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	public const string PrefixKey = "YOUR_PREFIX_KEY";
	public const string V1SecretKey = "YOUR_V1_SECRET_KEY";
	public const string V2SecretKey = "YOUR_V2_SECRET_KEY";

	public static int RES_VERSION = 1;
	public static int GACHA_VERSION = 1;

	public static string sessionKey = string.Empty;
	public static long ExpirationDate = 0;
	public static int VERSION_CODE = 0;

	/// <summary>
	/// イベントラベル
	/// </summary>
	public interface IAPIBaseEventHandler
	{
		void APIEventHandler(APIBase iSender, bool iSuccess);
	}
	/// <summary>
	/// イベントハンドラ
	/// </summary>
	public delegate void APIEventHandler(APIBase iSender, bool iSuccess);

	/// <summary>
	/// Post用データ
	/// </summary>
	public Dictionary<string, object> postData = new Dictionary<string, object>();

	/// <summary>
	/// API用サーバーコネクター
	/// </summary>
	protected static ServerConnector ServerConnector { get; private set; }

	/// <summary>
	/// パラメータ（URLのスラッシュ以下)
	/// </summary>
	public Dictionary<string, List<string>> parameters;

	/// <summary>
	/// 成功判定
	/// </summary>
	public bool Success { get; private set; }

	/// <summary>
	/// コールバック用
	/// </summary>
	public List<APIBase.APIEventHandler> EventHandler = new List<APIBase.APIEventHandler>();

	/// <summary>
	/// 一度きりで消すハンドラ
	/// </summary>
	List<APIBase.APIEventHandler> autoRemoveHandlers;

	/// <summary>
	/// リトライ用のハンドラ
	/// </summary>
	List<APIBase.APIEventHandler> retryHandlers;

	/// <summary>
	/// 通信中かどうか
	/// </summary>
	public bool Busy { get; set; }

	/// <summary>
	/// サーバーレスポンス
	/// </summary>
	WWW apiWWW;

	/// <summary>
	/// JsonをStringにしてパースしやすくした物
	/// </summary>
	protected string responseJson;

	/// <summary>
	/// {"response":{"common":{~~~}, "parts": ここからここまで}}
	/// </summary>
	protected string responseJsonParts;

	/// <summary>
	/// エラーコード
	/// </summary>
	public int ErrorCode { get; set; }

	/// <summary>
	/// タイムアウト時間
	/// </summary>
	public float endTime { get; set; }
	private float timeOut = 10; // Default

	/// <summary>
	/// タイムアウトしたかどうか
	/// </summary>
	public bool isTimeOut { get; set; }

	/// <summary>
	/// 通信を行うURL
	/// </summary>
	public string url { get; set; }

	/// <summary>
	/// SessionKeyを設定するかどうか
	/// </summary>
	protected virtual bool SetSessionKey { get { return true; } }

	protected virtual bool IsConfig { get { return false; } }

	public static void SetServerConnector(ServerConnector iServerConnector)
	{
		ServerConnector = iServerConnector;
	}

	/// <summary>
	/// URLを返す処理
	/// </summary>
	/// <returns>URL</returns>
	protected virtual string GetUrl()
	{
		return string.Empty;
	}

	protected virtual bool GetCallable()
	{
		return true;
	}

	/// <summary>
	/// ミリ秒の値を返す
	/// </summary>
	public static long GetEpochMills()
	{
		long nowTimeStamp = (long)(DateTime.UtcNow - BASETIME1970).TotalMilliseconds;
		return nowTimeStamp + DiffTime;
	}

	public static void SetDiffTime(long epochTime)
	{
		long baseTime = (long)(DateTime.UtcNow - BASETIME1970).TotalMilliseconds;
		DiffTime = epochTime - baseTime;
	}

	/// <summary>
	/// 生成
	/// </summary>
	public static T Create<T>(IAPIBaseEventHandler iCallBack) where T : APIBase, new()
	{
		return CreateEx<T>(iCallBack, null, true, true);
	}

	public static T Create<T>(IAPIBaseEventHandler iCallBack, Dictionary<string, List<string>> iParams) where T : APIBase, new()
	{
		return CreateEx<T>(iCallBack, iParams, true, true);
	}

	public static T Create<T>(IAPIBaseEventHandler iCallBack, bool iAutoRemove, bool iNeedCall) where T : APIBase, new()
	{
		return CreateEx<T>(iCallBack, null, iAutoRemove, iNeedCall);
	}

	public static T CreateEx<T>(IAPIBaseEventHandler iCallBack, Dictionary<string, List<string>> iParams, bool iAutoRemove, bool iNeedCall) where T : APIBase, new()
	{
		var aAPI = new T();
		aAPI.Init(iCallBack, iParams, iAutoRemove, iNeedCall);
		return aAPI;
	}

	/// <summary>
	/// 派生先でのInit追加したい場合はここを使用する
	/// </summary>
	protected virtual void Init()
	{
	}

	/// <summary>
	/// 初期化
	/// </summary>
	protected void Init(IAPIBaseEventHandler iCallBack, Dictionary<string, List<string>> iParams, bool iAutoRemove, bool iNeedCall)
	{
		autoRemoveHandlers = new List<APIBase.APIEventHandler>();
		retryHandlers = new List<APIBase.APIEventHandler>();
		if (iCallBack != null)
		{
			EventHandler.Add(new APIEventHandler(iCallBack.APIEventHandler));
			if (iAutoRemove == true)
			{
				autoRemoveHandlers.Add(new APIEventHandler(iCallBack.APIEventHandler));
			}
		}
		parameters = iParams;
		Init();
		if (iNeedCall == true && GetCallable() == true)
		{
			ServerConnector.Push(this);
		}
	}

	/// <summary>
	/// Key, Valueのパラメータ生成
	/// </summary>
	public static Dictionary<string, List<string>> CreateParams(params string[] iParams)
	{
		Dictionary<string, List<string>> aParams = new Dictionary<string, List<string>>();
		for (int i = 0; i < iParams.Length; i += 2)
		{
			string aKeyStr = iParams[i];
			string aValueStr = iParams[i + 1];
			if (aKeyStr == null)
			{
				continue;
			}
			if (aValueStr == null)
			{
				aValueStr = string.Empty;
			}
			List<string> aValues = null;
			aParams.TryGetValue(aKeyStr, out aValues);
			if (aValues == null)
			{
				aValues = new List<string>();
			}
			if (aValueStr.IndexOf('\b') > -1)
			{
				string[] aValueStrs = aValueStr.Split('\b');
				foreach (string str in aValueStrs)
				{
					aValues.Add(str);
				}
			}
			else
			{
				aValues.Add(aValueStr);
			}
			if (!aParams.ContainsKey(aKeyStr))
			{
				aParams.Add(aKeyStr, aValues);
			}
		}
		return aParams;
	}

	/// <summary>
	/// レスポンスを受け取った後のプロセス
	/// </summary>
	protected virtual void preProcess(string iResponse, bool cancel=false)
	{
		bool skipProcess = true;

		if (!IsConfig)
		{
			JsonData jsonData = JsonMapper.ToObject(iResponse);
			if (JsonMapper.HasKey(jsonData, "response"))
			{
				// バージョンチェック
				int versionCode = ((LitJson.IJsonWrapper)jsonData["response"]["common"]["versionCode"]).GetInt();
				VERSION_CODE = versionCode;
				string message = string.Empty;
				if (versionCode == ARBITARY_APP_UPDATE)
				{
					if (arbitaryUpdate == false)
					{
						skipProcess = false;
						if (SystemSettings.Words != null)
						{
							SystemSettings.WORDS.DESCRIPTIONS lDesc = SystemSettings.Words.Descriptions;
#if UNITY_IOS
							message = lDesc.ARBITARY_APP_UPDATE_IOS;
#else
							message = lDesc.ARBITARY_APP_UPDATE_ANDROID;
#endif
						}
						else
						{
							message = "新しいバージョンのアプリが公開されています。\nアプリを更新しますか？";
						}
						AppUpdateConfirmDialog.ShowAppUpdateConfirmDialog(
							message,
							// どちらが押されたか引数で取る
							(bool iPotive) => {
							if (!iPotive)
							{
								arbitaryUpdate = true;
								if (Success && !cancel)
								{
									process();
								}
								InvokeEvent(Success);
								retryHandlers.Clear();
								if (Success && !cancel)
								{
									foreach (var aHandler in autoRemoveHandlers)
									{
										retryHandlers.Add(aHandler);
									}
								}
								foreach (var aHandler in autoRemoveHandlers)
								{
									EventHandler.Remove(aHandler);
								}
								autoRemoveHandlers.Clear();
							}
							else
							{
								Application.OpenURL(URLs.GetVerUpURL());
							}
						}, true, true, true, false, true);
					}
				}
				else if (versionCode == FORCING_APP_UPDATE)
				{
					skipProcess = false;
					if (SystemSettings.Words != null)
					{
#if UNITY_IOS
						message = SystemSettings.Words.Descriptions.APP_UPDATE_IOS;
#else
						message = SystemSettings.Words.Descriptions.APP_UPDATE_ANDROID;
#endif
					}
					else
					{
#if UNITY_IOS
						message = "新しいバージョンのアプリが公開されています。\nApp Storeよりアプリのアップデートを\nお願い致します。";
#else
						message = "新しいバージョンのアプリが公開されています。\nストアページよりアプリのアップデートを\nお願い致します。";
#endif
					}
					ForcingUpdateShow(message);
				}
				responseJsonParts = jsonData["response"]["parts"].ToJson();
			}
		}
		// API応答を設定
		responseJson = iResponse;
		if (skipProcess)
		{
			if (Success && !cancel)
			{
				process();
			}
			InvokeEvent(Success);
			retryHandlers.Clear();
			if (Success && !cancel)
			{
				foreach (var aHandler in autoRemoveHandlers)
				{
					retryHandlers.Add(aHandler);
				}
			}
			foreach (var aHandler in autoRemoveHandlers)
			{
				EventHandler.Remove(aHandler);
			}
			autoRemoveHandlers.Clear();
		}
	}

	/// <summary>
	/// イベントを呼ぶ
	/// </summary>
	protected void InvokeEvent(bool iSuccess)
	{
		foreach (var aHandler in EventHandler)
		{
			aHandler.Invoke(this, iSuccess);
		}
	}

	/// <summary>
	/// WWW実行
	/// </summary>
	public virtual IEnumerator Exec()
	{
		bool isReachable = false;

		url = GetUrl();

		// 通信接続確認
		switch (Application.internetReachability)
		{
			case NetworkReachability.NotReachable:
				isReachable = false;
				break;
			case NetworkReachability.ReachableViaCarrierDataNetwork:
				isReachable = true;
				break;
			case NetworkReachability.ReachableViaLocalAreaNetwork:
				isReachable = true;
				break;
		}

		if (isReachable == false)
		{
			Busy = false;
			if (Loader.Instance.IsLogin)
			{
				APIRetryDialog.Show(13);
			}
			else
			{
				MessageReceiveDialog.Show("通信エラーです。時間を置いてアクセスしてください。");
				if (Loader.Instance.IsLogin == false)
				{
					Title.Instance.InitializeStartTitleScreen(string.Empty);
				}
			}
			isTimeOut = true;
			yield break;
		}

		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic["Content-Type"] = "application/json; charset=utf-8";

		postData["clientVersion"] = CLIENT_VERSION;

        Base64Str bs = new Base64Str("UTF-8");
		string decryptSecretKey = AvoEx.AesEncryptor.DecryptString(V2SecretKey);
        HMACSHA256 sha256 = new HMACSHA256(System.Text.Encoding.UTF8.GetBytes(decryptSecretKey));
        
		long time = APIBase.GetEpochMills();
		string uid = string.Empty;
		if (MyStatus.status.uid != 0)
		{
			uid = MyStatus.status.uid.ToString();
		}
		else if (!string.IsNullOrEmpty(SessionData.SessionResponse.uid.ToString()))
		{
			uid = SessionData.SessionResponse.uid.ToString();
		}
		else if (!string.IsNullOrEmpty(APISignUp.uId))
		{
			uid = APISignUp.uId;
		}
		
		postData["uid"]=uid;
		if (SetSessionKey)
		{
			postData["sessionKey"] = sessionKey;
		}
		else
		{
			postData["sessionKey"] = string.Empty;
		}

		
		postData["requestTime"] = time;
        postData["deviceCode"] = SGUtils.GetDeviceCode();

		if (parameters != null)
		{
            foreach (var kvp in parameters)
            {
				// A key with several values (CreateParams) is sent as the list of them, one value as itself.
				postData[kvp.Key] = kvp.Value.Count == 1 ? (object)kvp.Value[0] : kvp.Value;
            }
		}
		string postJson = MiniJSON.Json.Serialize(postData);
        byte[] byteToEncode = System.Text.Encoding.UTF8.GetBytes(postJson);
        byte[] hash = sha256.ComputeHash(byteToEncode);

        string signature = BitConverter.ToString(hash).Replace("-", "").ToLower();

        byte[] postBytes = System.Text.Encoding.Default.GetBytes(postJson);
		//Headerの挿入
		dic["X-Signature"] = signature;
        apiWWW = new WWW(GetUrl(), postBytes, dic);
		

		yield return apiWWW;
		if (Busy)
		{
			ErrorCode = 0;
			if (apiWWW.responseHeaders.Count == 0)
			{ // 送信先が存在しない場合
				ErrorCode = -1;
			}
			if (ErrorCode == 0)
			{
				string statusStr = apiWWW.responseHeaders["STATUS"];
				if (statusStr.Contains("200") == false)
				{
					string[] statusStrs = statusStr.Split(' ');
					if (statusStrs.Length > 1)
					{
						try
						{
							ErrorCode = int.Parse(statusStrs[1]);
						}
						catch
						{
							ErrorCode = -2;
						}
					}
					else
					{
						ErrorCode = -3;
					}
				}
			}
			string res = string.Empty;
			JsonData data = new JsonData();
			if (ErrorCode == 0)
			{
				res = apiWWW.text;
				if (string.IsNullOrEmpty(res))
				{
					ErrorCode = -4;
				}
				else
				{
					// Config以外は設定情報の項目例外があるので
					if (!IsConfig)
					{
						// サーバ側のエラー（JSonがうまく取得できないため）
						if (res.Contains("503 Service Temporarily Unavailable"))
						{
							ErrorCode = 503;
						}
						else
						{
							data = JsonMapper.ToObject(res);
							ErrorCode = ((LitJson.IJsonWrapper)data["response"]["common"]["errorCode"]).GetInt();
							if (ErrorCode == 10052)
							{
								// リトライ不可能なエラーの場合はここでフラグを立てておく
								Loader.Instance.isForceReturnTitle = true;

								DungeonPlayDataManager.ClearDungeonPlayData();
							}
						}
					}
				}
			}
			if (ErrorCode == 0)
			{
				string xSignature = null;
				apiWWW.responseHeaders.TryGetValue("X-SIGNATURE", out xSignature);
				byte[] byteToEncode2 = System.Text.Encoding.UTF8.GetBytes(res);
				byte[] hash2 = sha256.ComputeHash(byteToEncode2);
				string signature2 = BitConverter.ToString(hash2).Replace("-", "").ToLower();
				if (string.IsNullOrEmpty(xSignature) || xSignature != signature2)
				{
					NetLog.Log.d(new object[] { "X-SIGNATURE ERROR" });
					ErrorCode = 999;
					Loader.Instance.SceneLoad("Title", 0.5f, 0.5f);
				}
			}
			Success = ErrorCode == 0;
			if (Success)
			{
				Busy = false;
				preProcess(res);
			}
			else
			{
				Busy = false;
				
				if (string.IsNullOrEmpty(res))
				{
					if (Loader.Instance.IsLogin == true)
					{
						APIRetryDialog.Show(14); 
					}
					else
					{
						Title.Instance.InitializeStartTitleScreen(GetErrorMessageByErrorCode(ErrorCode));
					}
				}
				else
				{
					ErrorResponce(res, ErrorCode);
				}
			}
		}
	}
	
	/// <summary>
	/// 通信の進捗を取得
	/// </summary>
	/// <returns>通信の進捗</returns>
	public float GetWWWProgress()
	{
		if (apiWWW != null)
		{
			return apiWWW.progress;
		}
		return 0;
	}
	
	/// <summary>
	/// エラーレスポンスの処理
	/// </summary>
	public void ErrorResponce(string iResponse, int iErrorCode)
	{
		NetLog.Log.d(new object[] { "APIBase.ErrorResponce:", iResponse, iErrorCode });
		JsonData data = JsonMapper.ToObject(iResponse);
		int behaviorCode = ((LitJson.IJsonWrapper)data["response"]["common"]["behaviorCode"]).GetInt();
		string messageBody = string.Empty;
		if (behaviorCode == RETURN_TITLE_BEHAVIOR_CODE)
		{
			InvokeEvent(false);
			messageBody = data["response"]["common"]["clientMessage"].ToString();
			messageBody = messageBody.Replace("\\n", "\n");
			messageBody = "Error [" + data["response"]["common"]["errorCode"] + "]" + "\n" + messageBody;
			string message = messageBody;
			if (gc == null)
			{
				gc = () =>
				{
					if (Loader.Instance.IsGame == true)
					{
						GameManager.Instance.ForceReturnToTitle();
					}
					else
					{
						Loader.Instance.SceneLoad("Title", 0.5f, 0.5f);
					}
				};
			}
			MessageReceiveDialog.Show(message, gc);
		}
		else if (behaviorCode == SHOW_DIALOG_BEHAVIOR_CODE)
		{
			messageBody = data["response"]["common"]["clientMessage"].ToString();
			messageBody = messageBody.Replace("\\n", "\n");
			messageBody = "Error [" + data["response"]["common"]["errorCode"] + "]" + "\n" + messageBody;
			MessageReceiveDialog.Show(
			messageBody,
			() =>
			{
				InvokeEvent(false);
				if (Loader.Instance.IsLogin == false)
				{
					Title.Instance.InitializeStartTitleScreen(GetErrorMessageByErrorCode(100));
				}
			});
		}
		else
		{
			//レスポンスを使用しない時のCallback呼び出し
			InvokeEvent(false);
		}
	}

	/// <summary>
	/// エラーコードごとのエラーメッセージ
	/// </summary>
	public static string GetErrorMessageByErrorCode(int iErrorCode)
	{
		string messageBody = string.Empty;
		if (iErrorCode >= 500 && iErrorCode < 600)
		{
			if (SystemSettings.Words != null)
			{
				messageBody = SystemSettings.Words.Descriptions.LOGIN_RETRY_MESSAGE + "\n(" + iErrorCode + ")";
			}
			else
			{
				messageBody = "サーバーから応答がありませんでした。"
							+ "\n"
							+ "しばらく時間を置いてスタートしてください。"
							+ "\n"
							+ "(" + iErrorCode + ")";
			}
		}
		else
		{
			if (SystemSettings.Words != null)
			{
				messageBody = SystemSettings.Words.Descriptions.LOGIN_RETRY_MESSAGE + "\n(" + iErrorCode + ")";
			}
			else
			{
				messageBody = "通信に失敗しました。"
							+ "\n"
							+ "しばらく時間を置いてアクセスしてください。"
							+ "\n"
							+ "(" + iErrorCode + ")";
			}
		}
		return messageBody;
	}

	// 各API内
	protected virtual void process()
	{
	}

	/// <summary>
	/// リトライ用の再呼び出し
	/// </summary>
	public void Retry()
	{
		Call();
	}

	public virtual void Call()
	{
		if (SystemSettings.Parameters != null)
		{
			timeOut = SystemSettings.Parameters.TIME_OUT_SEC;
		}
		endTime = Time.realtimeSinceStartup + timeOut;
		Busy = true;
		isTimeOut = false;

		// to retry
		foreach (var aHandler in retryHandlers)
		{
			autoRemoveHandlers.Add(aHandler);
		}

		ServerConnector.StartCoroutine(Exec());
	}

	private static BaseDialog.OnCloseDelegate gc = null;
	private void ForcingUpdateShow(string message)
	{
		MessageReceiveDialog.Show(message, () => {
			Application.OpenURL(URLs.GetVerUpURL());
			ForcingUpdateShow(message);
		}, true, true, true);
	}
}
