/*
 * Loads a fixed sequence of JSON master tables one at a time and hands each to the master type
 * that parses it. For each entry, Load looks for a cached file named by entry and version. If the
 * file exists, LoadFileCoroutine decrypts it. Otherwise APIConfig.Exec fetches it, and
 * APIEventHandler has SaveFile write it encrypted before reading it back through the same
 * coroutine. InitializeLoadedJson dispatches on the entry name and calls LoadNext, which either
 * loads the next entry or calls the completion delegate. currentIndex and currentJsonVersion are
 * shared by every step, so each step works on the entry Load last chose.
 */
using UnityEngine;
using System.Collections;
using AvoEx;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;

public class JsonLoader : MonoBehaviour,
							APIBase.IAPIBaseEventHandler
{
	
	public delegate void OnLoadComplete();
	
	/// <summary>
	/// Loading order. The first entry is the only one whose version comes from
	/// APIVersion.ResourceVersion, and ResourceJsonData is initialized from it before any later
	/// entry asks ResourceJsonData.GetVersion for a version. For that reason it has to stay first.
	/// Every other name is matched literally in InitializeLoadedJson; a name with no branch there
	/// is still loaded and cached but is passed to no master.
	/// </summary>
	private string[] jsonList =
	{
		"res_json_resource",
		URLs.JSON_URL + "shimobeMaster",
		URLs.JSON_URL + "itemMaster",
		URLs.JSON_URL + "spMaster",
		URLs.JSON_URL + "featureMaster",
		URLs.JSON_URL + "systemSettings",
		URLs.JSON_URL + "gameSettings",
		URLs.JSON_URL + "enemyData",
		URLs.JSON_URL + "dungeonData",
		URLs.JSON_URL + "dungeonDataNormal",
		URLs.JSON_URL + "dungeonDataEvent",
		URLs.JSON_URL + "dungeonDataSpecial",
		URLs.JSON_URL + "dungeonDataChallenge",
		URLs.JSON_URL + "dungeonPlayData",
		URLs.JSON_URL + "userRankMaster",
		URLs.JSON_URL + "bannerData",
		URLs.JSON_URL + "tips",
		URLs.JSON_URL + "pointRewardMaster",
		URLs.JSON_URL + "eventDataMaster",	// イベント判定データ
		URLs.JSON_URL + "enemyAttackData", // 敵の攻撃データ
		URLs.JSON_URL + "dappiStarMaster",
		URLs.JSON_URL + "shimobeRankMaster",
		URLs.JSON_URL + "news",
		URLs.JSON_URL + "scenarioData",
		URLs.JSON_URL + "dappiLockItemMaster",
		URLs.JSON_URL + "accessoryRankMaster",
		URLs.JSON_URL + "accessoryMaster",
		URLs.JSON_URL + "itemExchangeMaster",
		URLs.JSON_URL + "energyShopItem",
		URLs.JSON_URL + "copyright",
		URLs.JSON_URL + "terms",
		URLs.JSON_URL + "privacy",
		URLs.JSON_URL + "settlement",
		URLs.JSON_URL + "commercial",
		URLs.JSON_URL + "notification",
		URLs.JSON_URL + "packageMaster",
		URLs.JSON_URL + "omikujiData",
		URLs.JSON_URL + "missionMaster",
		URLs.JSON_URL + "missionRankMaster",

	};

	// Json
	public static string dungeonPlayDataJson = null;

	// デリゲート
	public	OnLoadComplete	onLoadCompleteDelegate;

	// プロパティ ----------------------------------------
	private int 	currentIndex   		   = 0;
	/// <summary>
	/// Version of the entry at currentIndex, set by Load and used in the cache file name by
	/// LoadFileCoroutine and SaveFile.
	/// </summary>
	private int 	currentJsonVersion	   = 0;
	private int 	resourceVersion   	   = 0;
	private bool	isPause		 		   = false;
	/// <summary>
	/// Set when Load returns early during a pause, so Resume knows that a request is still owed.
	/// </summary>
	private bool	isLoadSkipped		   = false;
	private float	t;

	// ---------------------------------------------------
	public int GetJsonCount()
	{
		// While not logged in, LoadNext adds one title step per finished entry, so a full run adds
		// this many steps.
		return jsonList.Length;
	}

	void Start()
	{
		isPause = false;
	}
	
	// Json読み込み
	public void StartLoad(OnLoadComplete iOnLoadComplete = null)
	{
		NetLog.Log.d("JsonLoader.StartLoad");
		onLoadCompleteDelegate = iOnLoadComplete;
		
		currentIndex = 0;
		isPause = false;
		isLoadSkipped = false;
		t = Time.realtimeSinceStartup;
		
		Load();		
	}
	
	void LoadNext()
	{
		// Advances first, so the title step and the end check count the entry just finished. With
		// 39 entries, finishing index 38 makes currentIndex 39 and fires the delegate; a null
		// delegate means completion calls nothing.
		currentIndex ++;
		
		if ( Loader.Instance.IsLogin == false && Title.Instance != null) {
			Title.Instance.AddStep (1);
		}

		if (currentIndex >= jsonList.Length) {
			if (onLoadCompleteDelegate != null) {
				onLoadCompleteDelegate ();
			}
		} else {
			Load ();
		}
	}
	
	private void Load()
	{
		// While paused nothing is requested. Resume calls Load again with the same currentIndex,
		// so the paused entry is loaded then, not skipped.
		if ( isPause == true ) {
			isLoadSkipped = true;
			return;
		}
		
		t = Time.realtimeSinceStartup;
		// The first entry's version comes from APIVersion rather than ResourceJsonData, and it is
		// also kept in resourceVersion for GetVersion.
		if( jsonList[currentIndex] == "res_json_resource" ) {
			resourceVersion   = APIVersion.ResourceVersion;
			currentJsonVersion = APIVersion.ResourceVersion;
		} else {
				currentJsonVersion = ResourceJsonData.GetVersion(jsonList[currentIndex]);
		}

		// Cache files are named entry + "_" + version, so version 7 gives the entry string
		// followed by _7, and a new version never reads an older file.
		string fileName  = jsonList[currentIndex] + "_" + currentJsonVersion;
		string cacheDir  = Application.persistentDataPath + "/cache/";
		// A cached file for this exact version skips the network. Otherwise the request goes out
		// with this object as the handler, and APIEventHandler continues the sequence.
		if( System.IO.File.Exists(cacheDir + fileName ) ) {
			StartCoroutine(LoadFileCoroutine());
		} else {
			APIConfig.Exec(this, jsonList [currentIndex], currentJsonVersion);
		}
	}

	IEnumerator LoadFileCoroutine()
	{
		// キャッシュを使う場合
		string fileName  = jsonList[currentIndex] + "_" + currentJsonVersion;
		string cacheDir  = WWWUtils.GetCacheDir();
		
		// A failed save leaves no file: SaveFile has shown the failure, and nothing is read.
		if( System.IO.File.Exists( cacheDir + fileName ) == false) {
			yield break;
		}

		WWW www = new WWW("file://" + cacheDir + fileName);
		yield return www;
		if( www.isDone == false ) {
			yield return www;
		}
		
		try{
			// An exception from decryption, or from InitializeLoadedJson and the master Initialize
			// it calls, lands in the catch below.
			string loadStr = AesEncryptor.DecryptString(www.text);

			InitializeLoadedJson(loadStr);
		}
		catch( Exception e ){
			// The sequence stops at this entry. Removing the file means a later load of the same
			// entry finds no cache and requests it from the server again.
			NetLog.Log.e("Composite Failed", e.Message, e.StackTrace);
			
			// キャッシュを削除
			System.IO.File.Delete(cacheDir + fileName);

			// ダイアログを出してリトライ
			if (Loader.Instance.IsLogin) {
				APIRetryDialog.Show (12);
			} else {
				string errorMessage =  APIBase.GetErrorMessageByErrorCode (102);
				Title.Instance.InitializeStartTitleScreen (errorMessage + "\n(" + currentIndex + ")");
			}
		}
		www.Dispose();
		yield return null;
	}
	
	
	// -------------------------------------------------------------
	public void APIEventHandler(APIBase iSender, bool iSuccess)
	{		
		// SaveFile runs synchronously, so the coroutine finds the new file only if the write
		// succeeded.
		if (iSuccess) {
			SaveFile ();

			StartCoroutine (LoadFileCoroutine ());
		}
	}

	// jsonの内容をマスタに設定する
	public void InitializeLoadedJson(string json)
	{
		string jsonName = jsonList[currentIndex];

		if (jsonName == "res_json_resource") {
			ResourceJsonData.Initialize (json);
		} else if (jsonName == URLs.JSON_URL + "shimobeMaster") {
			ShimobeMaster.Initialize (json);
		} else if (jsonName == URLs.JSON_URL + "itemMaster") {
			ItemMaster.Initialize (json);
		} else if (jsonName == URLs.JSON_URL + "spMaster") {
			SpMaster.Initialize (json);
		} else if (jsonName == URLs.JSON_URL + "featureMaster") {
			FeatureMaster.Initialize (json);
		} else if (jsonName == URLs.JSON_URL + "systemSettings") {
			SystemSettings.Initialize (json);
		} else if (jsonName == URLs.JSON_URL + "gameSettings") {
			GameSettings.Initialize (json);
		} else if (jsonName == URLs.JSON_URL + "dungeonData") {
            DungeonData.Initialize (json);
        } else if (jsonName == URLs.JSON_URL + "dungeonDataNormal") {
            DungeonData.InitializeNormal (json);
        } else if (jsonName == URLs.JSON_URL + "dungeonDataEvent") {
            DungeonData.InitializeEvent (json);
        } else if (jsonName == URLs.JSON_URL + "dungeonDataSpecial") {
            DungeonData.InitializeSpecial (json);
        } else if (jsonName == URLs.JSON_URL + "dungeonDataChallenge") {
            DungeonData.InitializeChallenge (json);
        } else if (jsonName == URLs.JSON_URL + "dungeonPlayData") {
			dungeonPlayDataJson = json;
		} else if (jsonName == URLs.JSON_URL + "enemyData") {
			EnemyData.Initialize (json);
		} else if (jsonName == URLs.JSON_URL + "userRankMaster") {
			UserRankMaster.Initialize (json);
		} else if (jsonName == URLs.JSON_URL + "bannerData") {

			// Compares against the version stored by the last banner load: stored 3 and current 4
			// sets isVersionUp to true and stores 4, while reloading the same version sets it to
			// false.
			BannerData.isVersionUp = (BannerData.jsonVersion == currentJsonVersion) ? false : true;
			BannerData.jsonVersion = currentJsonVersion;
			BannerData.Initialize (json);
		} else if (jsonName == URLs.JSON_URL + "tips") {
			TipsData.Initialize (json);
		} else if (jsonName == URLs.JSON_URL + "pointRewardMaster") {
			PointRewardMaster.Initialize (json);
		} else if (jsonName == URLs.JSON_URL + "eventDataMaster") {
			EventDataMaster.Initialize (json);
		} else if (jsonName == URLs.JSON_URL + "enemyAttackData") {
			EnemyAttackData.Initialize (json);
		} else if (jsonName == URLs.JSON_URL + "dappiStarMaster") {
			DappiStarMaster.Initialize (json);
		} else if (jsonName == URLs.JSON_URL + "shimobeRankMaster") {
			ShimobeRankMasterData.Initialize (json);
		} else if (jsonName == URLs.JSON_URL + "news") {
			NewsList.Initialize (json);
		} else if (jsonName == URLs.JSON_URL + "scenarioData") {
			Scenario.Instance.Initialize (json);
		} else if (jsonName == URLs.JSON_URL + "dappiLockItemMaster") {
			DappiLockItemMaster.Initialize (json);
		} else if (jsonName == URLs.JSON_URL + "accessoryMaster") {
			AccessoryMaster.Initialize (json);
		} else if (jsonName == URLs.JSON_URL + "accessoryRankMaster") {
			AccessoryRankMasterData.Initialize (json);
		} else if (jsonName == URLs.JSON_URL + "itemExchangeMaster") {
			ItemExchangeMaster.Initialize (json);
		} else if (jsonName == URLs.JSON_URL + "energyShopItem") {
			EnergyShopItem.Initialize (json);
		} else if (jsonName == URLs.JSON_URL + "copyright") {
            CopyRightData.Initialize(json);
        } else if (jsonName == URLs.JSON_URL + "terms") {
            TermsData.Initialize(json);
        } else if (jsonName == URLs.JSON_URL + "privacy") {
            PrivacyPolicyData.Initialize(json);
		} else if (jsonName == URLs.JSON_URL + "settlement") {
            SettlementData.Initialize(json);
		} else if (jsonName == URLs.JSON_URL + "commercial") {
            CommercialData.Initialize(json);
        } else if (jsonName == URLs.JSON_URL + "notification") {
            NotificationData.Initialize(json);
        } else if (jsonName == URLs.JSON_URL + "packageMaster") {
            PackageMaster.Initialize(json);
        } else if (jsonName == URLs.JSON_URL + "omikujiData") {
            OmikujiMaster.Initialize(json);
		} else if (jsonName == URLs.JSON_URL + "missionMaster") {
			MissionMaster.Initialize(json);
		} else if (jsonName == URLs.JSON_URL + "missionRankMaster") {
			MissionRankMaster.Initialize(json);
		}

		// Every entry, matched or not, moves the sequence on from here, so a master that throws
		// stops the chain at its own entry.
		LoadNext();		
	}

	/// <summary>
	/// Parses the response text held in APIConfig.res and rejects it when it carries
	/// response.common.errorCode or has no top-level members. Otherwise it writes the raw text,
	/// encrypted, to the cache under the current entry's name and version.
	/// </summary>
	public void SaveFile()
	{					
		string fileName  = jsonList[currentIndex] + "_" + currentJsonVersion;
		string cacheDir  = WWWUtils.GetCacheDir();		
		
		try {	
			LitJson.JsonData jsonData = JsonMapper.ToObject(APIConfig.res);
			if (jsonData.Keys.Contains("response") && jsonData ["response"] ["common"] ["errorCode"] != null) {
				throw new FormatException ();
			}
			// An empty result holds no table: it is not written to the cache, and fails as an error does.
			if (jsonData.Count > 0) {
				string enc = AesEncryptor.Encrypt (APIConfig.res);
				File.WriteAllText (cacheDir + fileName, enc);
				
				// 前のバージョンのキャッシュを削除
				int versionNum = currentJsonVersion - 1;
				// Removes versions 1 through currentJsonVersion-1 of this entry. At version 5 it
				// deletes the files ending in _1 to _4; at version 0 or 1 the loop does not run.
				for (int i = 1; i <= versionNum; ++i) {
					if (System.IO.File.Exists (cacheDir + jsonList [currentIndex] + "_" + i)) {
						System.IO.File.Delete (cacheDir + jsonList [currentIndex] + "_" + i);
					}
				}
			} else {
				throw new FormatException ();
			}
		}
		catch(Exception e){
			// The sequence stops here either way. The number shown in parentheses is currentIndex,
			// so "(5)" means the sixth entry.
			NetLog.Log.e("Save Failed", e.Message, e.StackTrace);
			
			// 取得失敗
			// ログインしている場合は、エラー表示して、タイトルに戻る
			// ログインしていない場合は、エラーメッセージを表示。
			if (Loader.Instance.IsLogin) {
				APIDisabler.Instance.Hide();
				MessageReceiveDialog.Show ("ゲームデータの取得に失敗しました。\nタイトルに戻ります。", () => {
					Loader.Instance.SceneLoad ("Title");
				});
			} else {
				// エラーメッセージを取得
				string errorMessage =  APIBase.GetErrorMessageByErrorCode (102);
				Title.Instance.InitializeStartTitleScreen (errorMessage + "\n(" + currentIndex + ")");
			}
		}
	}
	
	public void Pause()
	{
		// Only Load reads this flag, so pausing stops the chain at the next entry boundary.
		isPause = true;
	}
	
	public void Resume()
	{
		isPause = false;
		// Requests the entry whose Load was skipped while paused. An entry already in flight when
		// Pause was called goes on by itself and is not requested twice.
		if (isLoadSkipped) {
			isLoadSkipped = false;
			Load();
		}
	}
	
	public int GetVersion()
	{
		// Returns the ResourceVersion captured when the first entry was loaded, or 0 before then.
		return resourceVersion;	
	}
}
