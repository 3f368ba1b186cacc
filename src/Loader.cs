/*
 * A persistent root object that boots the app, routes the back key, switches between the menu view
 * and the in-game view, and schedules local push notifications while the app is paused. Awake sets
 * defaults and keeps the object across scene loads. Start selects the production server and loads
 * the splash scene, and Instance exposes the single object to other code. Scene changes go through
 * SceneLoad, which resets the menu UI and the login flag when the title scene loads.
 * APIEventHandler chains the account-link and friend-ranking requests, and LoadStatusData rebuilds
 * the owned shimobe and deck lists from server status.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using LitJson;

/// <summary>
/// Loader
/// </summary>
public class Loader : MonoBehaviour, APIBase.IAPIBaseEventHandler
{
    /// <summary>
    /// Base ids for plugin push events. Dungeon and login notifications add their list index to the
    /// base, and the cancel loops in OnApplicationPause clear ids 200–299 and 300–399 to match.
    /// </summary>
    public const int PUSH_ENERGY_MAX_PRIMARY_KEY = 100;
    public const int PUSH_TIMEDUNGEON_OK_PRIMARY_KEY = 200;
    public const int PUSH_LOGIN_NOTIFICATION_PRIMARY_KEY = 300;
    public const int PUSH_TREASURE_MAX_PRIMARY_KEY = 400;
    public const int PUSH_LOGIN_NOTIFICATION_COUNT = 100;
    const int PUSH_TIMEDUNGEON_OK_COUNT = 100;
    public const int TITLE_FRAMERATE = 60;
    public const int MAIN_FRAMERATE = 60;
    public const int GAME_FRAMERATE = 60;
    public const string SCENE_SPLASH = "Splash";
    public const string SCENE_LOADER = "Loader";
    public const string SCENE_TITLE = "Title";
    public const string SCENE_GAME = "Game";
    public const string SCENE_SCENEMANAGER = "SceneManager";
    public const int MainMode_SYSTEM = 0; //< システム関係画面（ただし光の画面のみ）
    public const int MainMode_GAME = 1; //< ゲーム
    public const int MainMode_TITLE = 2; //< タイトル
    private static Loader instance_;

    public bool IsGame { get; private set; }
    public bool IsLogin { get; set; }
    public static bool IsDevMode { get; private set; }
    public GameObject debugCanvas;
    public GameObject releaseCanvas;
    public GameObject UICamera;
    public GameObject GameCamera;
    public GameObject GameUICanvas;
    public InputField ipText;
    public GameObject jsonLoader;
    public GameObject TreasureManagers;		//!< 宝箱関係のマネージャーのルート
	public Text verInfo;		//!< version情報

	public bool isInitFirstAPIs { get; set; }       //!< 起動後にAPIを初回実行中かどうか
    public long refreshTime { get; set; }           //!< サーバから正規データを取得した時刻

    /// <summary>
    /// Records whether the last SwitchMainMode played the transition. OnShownUFOTransition runs
    /// either as the transition's completion callback or directly.
    /// </summary>
    private bool IsExistUFOTransition = false;
    /// <summary>
    /// Holds one completion callback. Each SwitchMainMode call replaces it, so only the latest
    /// caller is notified.
    /// </summary>
    private OnSwitchedMainMode OnSwitchedMainModeDelegate = null;
    /// <summary>
    /// On resume, true here or a positive REVIEW_PRESENT pref makes OnApplicationPause grant the
    /// REVIEW_ITEM reward once and then reset both.
    /// </summary>
    public bool reviewBack = false;
    /// <summary>
    /// Decides which login notifications are scheduled on pause: type 1 entries only when true,
    /// type 2 entries only when false.
    /// </summary>
    public bool isCreateUser = false;
    public bool isForceReturnTitle = false;

    public bool isFirstTimeMainInitialize { get; set; } // Mainシーンを初めて読み込んだ場合はtrue

    public static Loader Instance
    {
        get
        {
            return instance_;
        }
    }
		
	void Awake()
	{
        refreshTime = 0;
        isInitFirstAPIs = false;
        isFirstTimeMainInitialize = true;

        releaseCanvas.SetActive(true);
        debugCanvas.SetActive(false);

		// Awake needs the releaseCanvas, debugCanvas and verInfo references set in the inspector.
		// With no transition, OnShownUFOTransition runs at once and hides the game camera and game
		// UI, even before instance_ is assigned.
		SwitchMainMode( MainMode_SYSTEM, false, null );

        instance_ = this;

        IsGame = false;
        IsLogin = false;

		restore = false;

        verInfo.text = "Ver." + APIBase.GAME_VERSION;

		// Initialize
		WWWUtils.Initialize();
		WWWUtils.ClearFbCache();

		Application.targetFrameRate = MAIN_FRAMERATE;
		Input.multiTouchEnabled = false;
		// Keeps this object, and therefore Instance, alive across every LoadLevel call made here.
		DontDestroyOnLoad(this);
	}

    private void OnReceiveDeepLink(string deeplink)
    {
        Debug.Log("deepLink:" + deeplink);
    }

	void Start()
	{
		NetLog.Log.i("***Loader Start DEBUG:NO***");

        // The production endpoint and the prefs prefix are set before any API or prefs access;
        // startup then continues from the splash scene.
        URLs.ChangeServer("https://api.game.example/v1/");

		IsDevMode = false;
		PlayerPrefsKey.SetPrifix(PlayerPrefsKey.PrifixProduction);

        SoundManager.Instance.Enable();

        debugCanvas.SetActive(false);
        releaseCanvas.SetActive(false);

		Application.LoadLevel (SCENE_SPLASH);

        // タイマー Initialize
        UITimerController.Instance.Initialize();
	}

	void Update()
	{
        // Advances the shared timer controller by this frame's delta time in every scene and mode.
        UITimerController.Instance.UpdateGameManager (UnityEngine.Time.deltaTime);

		// The back key is handled in priority order. The scenario, disabler, API disabler and UFO
		// transition swallow the press, and an open input canvas is cancelled. After that the top
		// dialog gets it, then stacked scenes or the pause dialog, and last a quit confirmation.
		if (Input.GetKeyDown(KeyCode.Escape)) {
			if (Scenario.Instance.IsShow == true) {
				return;
			}
			if (Disabler.Instance.IsShow) {
				return;
			}
			if (APIDisabler.Instance.IsShow) {
				return;
			}
			if (InputCanvas.Instance.isShow) {
				InputCanvas.Instance.OnCancel();
				return;
			}
            if (UFOTransition.Instance.IsShow) {
                return;
            }

			if( DialogManager.Instance.DialogCount > 0 ){
				DialogManager.Instance.OnPressBack ();
			} else if ((SceneManager.Instance != null) && (! SceneManager.Instance.GetIsExistMainSceneOnly())) {
				if (IsGame == false) {
					if (SceneManager.Instance.GetIsEnableBack()) {
						SceneManager.Instance.StartHideAnimationAndDeleteScene(null);
					}
				} else {
					GameManager.Instance.ShowPauseDialog ();
				}
			} else {
                if (IsGame == true) {
                    GameManager.Instance.ShowPauseDialog();
                } else {

                    string messageStr = "";
                    // Uses the words table when it is loaded, and the built-in literal otherwise.
                    if (SystemSettings.Words != null)
                    {
                        messageStr = SystemSettings.Words.EXIT_IXSAVEL_MESSAGE;
                    }
                    else
                    {
                        messageStr = "ピタッチ！を終了しますか？";
                    }

                    // Only a positive answer quits; cancelling leaves the app running.
                    QueryDialog.Show(messageStr,
                        delegate(bool iPositive)
                        {
                            if (iPositive)
                            {
                                Application.Quit();
                            }
                        }, true, true, false, true, false, "", "");
                }
			}
		}
	}

    public void OnTitle()
	{
        // Reloads the splash scene directly, without SceneLoad's title reset.
        debugCanvas.SetActive(false);
        Application.LoadLevel(SCENE_SPLASH);
	}

	/// <summary>
	/// Ons the click production button.
	/// </summary>
	public void OnClickProduction()
	{
		// Repeats Start's production setup for a button press: the same endpoint, prefs prefix and
		// sound enable, then a restart from the splash scene.
		NetLog.Log.i("***Production***");
        URLs.ChangeServer("https://api.game.example/v1/");

		IsDevMode = false;
		PlayerPrefsKey.SetPrifix(PlayerPrefsKey.PrifixProduction);

        SoundManager.Instance.Enable();

        debugCanvas.SetActive(false);
        Application.LoadLevel(SCENE_SPLASH);
	}

    /// <summary>
    /// Ons the clear player prefs button.
    /// </summary>
    public void OnClearPlayerPrefs()
    {
        // Wipes both Unity prefs and BigPrefs, so keys read here, such as INSTALL_TIME,
        // FRIEND_CODE and IMEI, are lost as well.
        PlayerPrefs.DeleteAll();
        BigPrefs.Clear();
    }

    /// <summary>
    /// Ons the clear cache button.
    /// </summary>
    public void OnClearCache()
    {
        WWWUtils.ClearCache();
    }

    /// <summary>
    /// Ons the api callback.
    /// </summary>
    /// <param name="iSender">I sender.</param>
    /// <param name="iSuccess">If set to <c>true</c> i success.</param>
    private bool restore = false;
	/// <summary>
	/// Dispatches results by request type. On failure, a gacha draw with error 10080 blocks input
	/// and refetches the gacha list, and that list's success unblocks it. On success, verify leads
	/// to the confirm dialog or a link, and the link leads to a main UI refresh. A friend list
	/// result starts the friend ranking request, whose result invokes OnFacebookDelegate when one
	/// is set.
	/// </summary>
	public void APIEventHandler(APIBase iSender, bool iSuccess)
	{
		if (!iSuccess) {
            if (iSender is APIGachaDraw) {
                if (iSender.ErrorCode == 10080) {   // DBに存在しないデータが指定された
                    Disabler.Instance.Show();
                    APIGachaList.Exec(this, false);
                }
            }
        }
		if (iSuccess){
			if (iSender is APIGachaList)
			{
				Disabler.Instance.Hide();
			}
			else if (iSender is APIVerify)
			{
				if (APIVerify.alreadyLinked) {
					ShowLinkConfirmDialog ();
				} else {
					APILink.Exec (this, MyStatus.status.fuid, false);
				}
			}
			else if (iSender is APILink)
			{
				GetFriendData ();
			}
            else if (iSender is APIFriendList)
            {
                APIEventFriendRanking.Exec(this);
            }
            else if (iSender is APIEventFriendRanking)
            {
                if (OnFacebookDelegate != null)
                {
                    OnFacebookDelegate();
                }
            }
            else if (iSender is APIStart)
            {
                // Saves the id from the link response as FRIEND_CODE, which IgaworksInitialize
                // later uses as the plugin user id. The title scene reloads once the message is
                // dismissed.
                PlayerPrefs.SetString(PlayerPrefsKey.FRIEND_CODE, LinkData.AssociateResponse.afterUserId);
                PlayerPrefs.Save();

				MessageReceiveDialog.Show (SystemSettings.Words.Descriptions.FACEBOOK_LINK_ANOTHER_DEVICE, delegate() {
					// 画面を再開してもらう
                	SceneLoad(SCENE_TITLE);
				}, true, false, true);
			}
		}
	}

	private void GetFriendData(){
		// Requires MainScene.Instance to be non-null when a link succeeds.
		MainScene.Instance.UpdateUI();
	}

    public void OnGame()
    {
		debugCanvas.SetActive(false);
        SceneLoad(SCENE_GAME, 0.5f, 0.5f);
    }

    private void OnConnection(bool iSuccess)
    {
        if (iSuccess == true)
        {
            // The remote log host is saved only after a successful connection, so a failed address
            // is never stored.
            PlayerPrefs.SetString("host", ipText.text);
            PlayerPrefs.Save();

            NetLog.Log.d("LogSender OnConnection Success.");
        }
    }

    /// <summary>
    /// Loading the title also resets the header, the footer selection, dialogs, the scenario, the
    /// server connector and both disablers, and clears IsLogin. With IsLogin false,
    /// OnApplicationPause skips all push and resume handling until the flag is set again.
    /// </summary>
    public void SceneLoad(string sceneName, float fadeTime1 = 0.5f, float fadeTime2 = 0.5f)
    {
        NetLog.Log.d("SceneLoad:" + sceneName);

        if (sceneName == SCENE_TITLE)
        {
            HeaderAndFooter.Instance.Hide();
            HeaderAndFooter.Instance.Footer.InitializeSelectedIdToHome();

            DialogManager.Instance.Clear();
            Scenario.Instance.Hide(true);
            ServerConnector.Instance.Initialize();
            APIDisabler.Instance.Hide();
            Disabler.Instance.Hide();
            IsLogin = false;
        }

        FadeManager.Instance.LoadLevel(sceneName, fadeTime1, fadeTime2);
    }

    public void SceneLoadWithoutFade(string sceneName)
    {
        NetLog.Log.d("SceneLoad(no fade):" + sceneName);
        // Same load as SceneLoad with zero fade times, but without the title reset.
        FadeManager.Instance.LoadLevel(sceneName, 0.0f, 0.0f);
    }

    public void OnEditSenderIp()
    {
        // Enables remote logging and connects to the host typed in ipText; the result arrives in
        // OnConnection.
        NetLog.Log.Enabled = true;
        NetLog.Log.StartRemoteLogEz(ipText.text, OnConnection, gameObject);
    }

    public delegate void OnFacebook();   //!< facebookFirendの取得完了コールバック
    private OnFacebook OnFacebookDelegate = null; //!< facebookFirendの取得完了コールバックのdelegate

    public delegate void OnSwitchedMainMode();

    /// <summary>
    /// Sets IsGame and the frame rate for the mode, then swaps views in OnShownUFOTransition, after
    /// the transition when one is requested. Title mode also loads the title scene through
    /// SceneLoad. An unknown mode leaves IsGame and the frame rate unchanged but still runs the
    /// swap and the callback.
    /// </summary>
    public void SwitchMainMode(int iMode, bool iShowUFOTransition, OnSwitchedMainMode iOnSwitchedMainMode)
	{
        NetLog.Log.d("Loader.SwitchMainMode <", iMode, ">");

        OnSwitchedMainModeDelegate = iOnSwitchedMainMode;

		switch (iMode) {
        case MainMode_SYSTEM:
			IsGame = false;
			Application.targetFrameRate = MAIN_FRAMERATE;
			break;
		case MainMode_GAME:
			IsGame = true;
			Application.targetFrameRate = GAME_FRAMERATE;
			break;
		case MainMode_TITLE:
			IsGame = false;
			SceneLoad (SCENE_TITLE);
			Application.targetFrameRate = MAIN_FRAMERATE;
			break;
		}

        IsExistUFOTransition = iShowUFOTransition;
        if (IsExistUFOTransition == true)
        {
            UFOTransition.Instance.ShowUFOTransition(OnShownUFOTransition);
        }
        else
        {
            OnShownUFOTransition();
        }
	}

    private void OnShownUFOTransition()
    {
        // Game mode shows the game camera and UI and hides the menu scene, header and footer.
        // Other modes show the menu scene and hide the game view. The stored callback fires last,
        // after the swap.
        if (IsGame == true)
        {
            GameCamera.SetActive(true);
            GameUICanvas.SetActive(true);

            if (SceneManager.Instance != null)
            {
                SceneManager.Instance.HideScene();
            }

            HeaderAndFooter.Instance.Header.Hide();
            HeaderAndFooter.Instance.Footer.Hide();
        }
        else
        {
            if (SceneManager.Instance != null) {
                SceneManager.Instance.ShowScene();
            }
            GameCamera.SetActive(false);
            GameUICanvas.SetActive(false);
        }

        if (OnSwitchedMainModeDelegate != null)
        {
            OnSwitchedMainModeDelegate();
        }
    }

    private void onReviewDelegate(bool iSuccess)
    {
        // Completion of the save started on resume. It unblocks input and rebuilds the header; the
        // completion message shows only on success.
        Disabler.Instance.Hide();
        HeaderAndFooter.Instance.Header.Initialize();
        if (iSuccess == true)
        {
            MessageReceiveDialog.Show(SystemSettings.Words.Descriptions.REVIEW_COMPLETE, null, true, false, false);
        }
    }

    private int GetSecondByTime(long time)
    {
        // Turns an epoch-millisecond target into whole seconds from now and drops leftover
        // milliseconds. Example: a target 90,500 ms ahead becomes 1 min 30.5 s and returns 90. A
        // target already past returns zero or a negative number.
        long sa = (time - APIBase.GetEpochMills()) ;
        
        // One millisecond equals 10,000 TimeSpan ticks.
        System.TimeSpan t = new System.TimeSpan(sa * 10000);
        int hourToSeconds = (t.Days * 24 + t.Hours) * 60 * 60;
        int minutesToSeconds = t.Minutes * 60;

        return hourToSeconds + minutesToSeconds + t.Seconds;
    }

    /// <summary>
    /// Load status datas
    /// </summary>
    /// <param name="response">Response.</param>
    public void LoadStatusData(string response)
    {
        // Order matters here. The status must be parsed before its freeData string is read, and
        // the owned shimobe list must be rebuilt before the decks look shimobe up by id.
        UserStatusData.Initialize(response);
		UserFreeData.Initialize (MyStatus.status.freeData);

		//フリーデータのmd5sumを取得しておく
		APIUserSave.UpdateFreeDataMd5();

		MyStatus.status.TotalDappiCount = UserFreeData.freeData.totalDappiCount;

        //シモベデータを作成
        MyStatus.status.userShimobeData.Clear ();
        // Builds one ShimobeData per saved entry, in stored order; the empty-deck defaults below
        // take the first entries in this order.
        for (int i = 0; i < UserFreeData.freeData.shimobe.Length; i++) {
            
            ShimobeData sdata = new ShimobeData ();
            sdata.Init (UserFreeData.freeData.shimobe [i].id);
            MyStatus.status.userShimobeData.Add (sdata);

        }

		MyStatus.status.deckDataList.Clear ();
		// Always produces exactly DECK_MAX decks. Saved decks beyond that count are ignored, and
		// missing ones become default decks.
		for (int i = 0; i < SystemSettings.Parameters.DECK_MAX; i++) {
			MyStatus.DeckData deckData = new MyStatus.DeckData ();
			bool isEmptyDeck = true;
			if (i < UserFreeData.freeData.deckArray.Length) {
				UserFreeData.Deck deckArrange = UserFreeData.freeData.deckArray [i];
				deckData.name = deckArrange.name;
				// Each saved deck is read as four slots, so decks and chars need at least four
				// entries. An id unknown to the shimobe master adds null to both lists as a
				// placeholder.
				for (int j = 0; j < 4; j++) {
					if (ShimobeMaster.IsExist (deckArrange.decks [j])) {//指定シモベがシモベマスタにて設定されている
                        if (MyStatus.status.GetIsUserShimobe (deckArrange.decks [j])) {//指定オブジェクトがシモベ
							// A single owned shimobe in any slot is enough to keep the saved deck
							// instead of the default.
							isEmptyDeck = false;
							for (int k = 0; k < MyStatus.status.userShimobeData.Count; k++) {
								if (MyStatus.status.userShimobeData [k].shimobeId == deckArrange.decks [j]) {
									deckData.shimobeList.Add (MyStatus.status.userShimobeData [k]);
									break;
								}
							}
						}
					} else {
                        //指定オブジェクトの設定がない
						deckData.shimobeList.Add (null);
						deckData.charList.Add (null);
						continue;
					}
					deckData.charList.Add (new CharacterData (deckArrange.chars [j]));
				}
			}
			//何もしてなかったら通常モードのデッキを読ませてしまう
			if (isEmptyDeck) {
                // A default deck copies the size of deck 0's list, or 4 when it is deck 0 itself,
                // capped by the owned count. Example: deck 0 holds 4 and the user owns 3, so the
                // empty deck gets the first 3 shimobe with CharacterData 0 to 2.
                int defaultCount = (MyStatus.status.deckDataList.Count > 0) ? MyStatus.status.deckDataList[0].shimobeList.Count : 4;
                for (int j = 0; j < defaultCount && j < MyStatus.status.userShimobeData.Count; j++) {
                    deckData.shimobeList.Add (MyStatus.status.userShimobeData[j]);
                    deckData.charList.Add (new CharacterData (j));
                }

				// The name is the default deck name plus the one-based position; the third deck
				// gets suffix 3.
				int deckNum = MyStatus.status.deckDataList.Count + 1;
				deckData.name = SystemSettings.Words.DEFALT_DECK_NAME + deckNum;
			}
			MyStatus.status.deckDataList.Add (deckData);
		}

        // The UI refresh is skipped when no main scene instance exists.
        if(MainScene.Instance != null) {
            MainScene.Instance.UpdateUI();
        }
    }

    #region HANDERED_EVENTS_BY_IGAWORKS_UNITY_AOS
    //! Live Ops Eventハンドラー
    public bool igaworksInitialized = false;
    public void IgaworksInitialize() {
        // The plugin needs a stable numeric id. A positive stored value is reused; otherwise a
        // random nine-digit value is drawn and saved for later launches.
        int imei = 0;
        if (PlayerPrefs.GetInt(PlayerPrefsKey.IMEI, 0) > 0)
        {
            imei = PlayerPrefs.GetInt(PlayerPrefsKey.IMEI);
        }
        else
        {
            imei = UnityEngine.Random.Range(100000000, 999999999);
            PlayerPrefs.SetInt(PlayerPrefsKey.IMEI,imei);
            PlayerPrefs.Save();
        }


        // Deep links go to OnReceiveDeepLink, which only logs them.
        IgaworksUnityAOS.IgaworksUnityPluginAOS.OnReceiveDeeplinkData = new IgaworksUnityAOS.IgaworksUnityPluginAOS.onReceiveDeeplinkData(OnReceiveDeepLink);
        IgaworksUnityAOS.IgaworksUnityPluginAOS.InitPlugin();
        IgaworksUnityAOS.IgaworksUnityPluginAOS.Common.startApplication(imei.ToString());
        IgaworksUnityAOS.IgaworksUnityPluginAOS.Common.startSession();
        // The plugin user id is the stored friend code once a link has saved one, and a fixed
        // placeholder otherwise.
        if (PlayerPrefs.HasKey(PlayerPrefsKey.FRIEND_CODE)) {
            string uuid = PlayerPrefs.GetString(PlayerPrefsKey.FRIEND_CODE);
            IgaworksUnityAOS.IgaworksUnityPluginAOS.Common.setUserId(uuid);
        } else {
            IgaworksUnityAOS.IgaworksUnityPluginAOS.Common.setUserId("PushUser");
        }

        Debug.Log("liveOps init start");
		IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.initialize();
		IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.setNotificationIconStyle("small", "app_icon", "808080");

        // OnApplicationPause checks the plugin's own IsInitialized rather than this flag.
        igaworksInitialized = true;
    }

    private void OnApplicationPause(bool pause)
    {
        // Unity passes true when the app goes to the background and false when it returns. Plugin
        // sessions end on pause and restart on resume; everything after that runs only while
        // IsLogin is true.
        if (pause)
        {
            if (IgaworksUnityAOS.IgaworksUnityPluginAOS.IsInitialized()) {
                IgaworksUnityAOS.IgaworksUnityPluginAOS.Common.endSession();
            }
        }
        else
        {
            //resume
            ServerConnector.Instance.ResetForApplicationResume();

            if (IgaworksUnityAOS.IgaworksUnityPluginAOS.IsInitialized()) {
                IgaworksUnityAOS.IgaworksUnityPluginAOS.Common.startSession();
                IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.resume();
            }
        }

        if (IsLogin)
        {
            //Cancel PUSHs
            if (IgaworksUnityAOS.IgaworksUnityPluginAOS.IsInitialized()) {
                // Clears the energy key and the 100 dungeon and 100 login keys before new ones are
                // scheduled, so a repeated pause does not leave earlier events behind.
                IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.cancelClientPushEvent(PUSH_ENERGY_MAX_PRIMARY_KEY);
                for(int i=0; i<PUSH_TIMEDUNGEON_OK_COUNT; i++){
                    IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.cancelClientPushEvent(PUSH_TIMEDUNGEON_OK_PRIMARY_KEY + i);
                }
                for (int i = 0; i < PUSH_LOGIN_NOTIFICATION_COUNT; i++)
                {
                    IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.cancelClientPushEvent(PUSH_LOGIN_NOTIFICATION_PRIMARY_KEY + i);
                }
            }

            if (pause)
            {
                // Without the player's push flag nothing is scheduled, though the pushes above
                // were still cancelled.
                if (UserFreeData.freeData.pushFlag > 0)
                {
                    if (MyStatus.status.energy < MyStatus.status.maxEnergy)
                    {
                        // The time when energy becomes full: the next recovery time plus one
                        // interval for each further missing point. Example: max 10 and energy 7
                        // give healingTime + 2 × ENERGY_TIME_M_SEC; at energy 9 it is healingTime
                        // alone.
                        long pushTime = MyStatus.status.healingTime;

                        if (MyStatus.status.maxEnergy - (MyStatus.status.energy + 1) >= 1)
                        {
                            pushTime += (MyStatus.status.maxEnergy - (MyStatus.status.energy + 1)) * SystemSettings.Parameters.ENERGY_TIME_M_SEC;
                        }
                        int sec = GetSecondByTime(pushTime);
                        if (sec > 0)
                        {
                            NetLog.Log.d("Android Energy Pushtime:" + pushTime);
                            if (IgaworksUnityAOS.IgaworksUnityPluginAOS.IsInitialized()) {
                                IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.setNormalClientPushEvent(sec, SystemSettings.Words.Descriptions.PUSH_ENERGY_MAX, PUSH_ENERGY_MAX_PRIMARY_KEY, false);
                            }
                        }
                    }

                    List<MyStatus.DUNGEON_DATA> dungeonList = MyStatus.status.GetWaitNextPlayDungeonList();
                    // Each waiting dungeon that passes GetIsShowableDungeon gets a push at now +
                    // NextLeftTime, keyed by its list index. GetSecondByTime therefore yields
                    // NextLeftTime in whole seconds.
                    for (var i = 0; i < dungeonList.Count; i++)
                    {
                        MyStatus.DUNGEON_DATA dungeonData = dungeonList[i];
                        DungeonData.DUNGEON_DATA data = DungeonData.GetDungeonDataByDungeonId(dungeonData.DungeonId);
                        if (data != null)
                        {
                            if (DungeonData.GetIsShowableDungeon(data, 0, dungeonList[i].NextLeftTime) == true)
                            {
                                MyStatus.DUNGEON_DATA item = dungeonList[i];
                                string title = SGUtils.GetRemovedColorTag(item.DungeonName) + " " + SystemSettings.Words.Descriptions.PUSH_TIMEDUNGEON_OK;
                                long pushTime = APIBase.GetEpochMills() + dungeonList[i].NextLeftTime;
                                int sec = GetSecondByTime(pushTime);
                                NetLog.Log.d("Loader.OnApplicationPause Alert++", title, pushTime + "ms", sec + "s");
                                NetLog.Log.d("Android Pushtime:" + pushTime);
                                if (IgaworksUnityAOS.IgaworksUnityPluginAOS.IsInitialized()) {
                                    IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.setNormalClientPushEvent(sec, title, (PUSH_TIMEDUNGEON_OK_PRIMARY_KEY + i), false);
                                }
                            }
                        }
                    }

                    if (UserFreeData.freeData.treasureBoxes != null && UserFreeData.freeData.treasureBoxes.Count > 0)
                    {
                        // Box i takes its name from chest master entry i. All boxes share one push
                        // key, and a box is skipped when its stock time is below -1 or less than a
                        // second ahead.
                        for (var i = 0; i < UserFreeData.freeData.treasureBoxes.Count;i++ ) {
                            if (UserFreeData.freeData.treasureBoxes[i] != null)
                            {
                                string title = OmikujiMaster.ChestMaster.chestData[i].name + SystemSettings.Words.Descriptions.PUSH_TREASURE_MAX;
                                if (TreasureManager.GetTreasureStockTime(i) >= -1) {
                                    long pushTime = APIBase.GetEpochMills() + TreasureManager.GetTreasureStockTime(i);
                                    int sec = GetSecondByTime(pushTime);
                                    NetLog.Log.d("Loader.OnApplicationPause Alert++", title, pushTime + "ms", sec + "s");
                                    if (sec > 0) {
                                        NetLog.Log.d("Android Pushtime:" + pushTime);
                                        if (IgaworksUnityAOS.IgaworksUnityPluginAOS.IsInitialized()) {
                                            IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.setNormalClientPushEvent(sec, title, PUSH_TREASURE_MAX_PRIMARY_KEY, false);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Entries come from the notification table. Type 1 fires min minutes after
                    // install, only for a new user and only while that moment is still ahead. Type
                    // 2 fires min × 60 seconds from now, only for an existing user. Any other type
                    // leaves sec at 0 and is skipped. Example: min 60, installed 20 minutes ago →
                    // 2,400 s.
                    for (int i = 0; i < NotificationData.Notifications.Length; i++) {

                        int sec = 0;
                        string text = NotificationData.Notifications[i].body;

                        switch (NotificationData.Notifications[i].type)
                        {
                            case 1:
                                if(isCreateUser)
                                {
                                    // A missing install time parses as 0, which puts the target in
                                    // the past, so no push is scheduled.
                                    long target = long.Parse( PlayerPrefs.GetString(PlayerPrefsKey.INSTALL_TIME, "0") );
                                    target += NotificationData.Notifications[i].min * 60 * 1000;
                                    if (APIBase.GetEpochMills() < target) {
                                        sec = GetSecondByTime(target);
                                    }
                                }
                                break;
                            case 2:
                                if (isCreateUser == false)
                                {
                                    // 指定時間（秒指定に変更）
                                    sec = NotificationData.Notifications[i].min * 60;
                                }
                                break;
                        }


                        if (sec > 0)
                        {
                            NetLog.Log.d("Android PushSecond:" + sec);
                            if (IgaworksUnityAOS.IgaworksUnityPluginAOS.IsInitialized()) {
                                IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.setNormalClientPushEvent(sec, text, (PUSH_LOGIN_NOTIFICATION_PRIMARY_KEY + i), false);
                            }
                        }
                    }
                }

                // In the game, the pause dialog opens as the app goes to the background.
                if (IsGame == true)
                {
                    GameManager.Instance.ShowPauseDialog();
                }
            }
            else
            {
                NetLog.Log.d("ResetRefreshTime");

                // Clearing refreshTime marks the server data as not fetched since this resume.
                refreshTime = 0;
                if (reviewBack || PlayerPrefs.GetInt(PlayerPrefsKey.REVIEW_PRESENT) > 0)
                {
                    // Types 1 and 2 grant REVIEW_ITEM.price through a Reward built from that type,
                    // and type 3 grants the configured item itself. Any other type grants nothing
                    // but still clears the flags and saves.
                    switch (SystemSettings.Parameters.REVIEW_ITEM.type)
                    {
                        case 1:
                            MyStatus.status.AddItem(new Reward(1, 0, SystemSettings.Parameters.REVIEW_ITEM.price), false);
                            break;
                        case 2:
                            MyStatus.status.AddItem(new Reward(2, 0, SystemSettings.Parameters.REVIEW_ITEM.price), false);
                            break;
                        case 3:
                            MyStatus.status.AddItem(new Reward(SystemSettings.Parameters.REVIEW_ITEM), true);
                            break;
                    }

                    reviewBack = false;
                    PlayerPrefs.SetInt(PlayerPrefsKey.REVIEW_PRESENT, 0);
                    PlayerPrefs.Save();

                    // Free data is updated before the save request so it includes the reward;
                    // input stays blocked until onReviewDelegate runs.
                    MyStatus.status.UpdateFreeData();

                    Disabler.Instance.Show();
                    APIUserSave.Exec("Loader.OnPause", null, onReviewDelegate, false);
                }
                else
                {
                    // With no dialog open, resume refreshes the main scene when it is the only
                    // scene, or resumes the game; with a dialog open, neither happens.
                    if (DialogManager.Instance.DialogCount <= 0)
                    {
                        if ((IsGame == false) && (MainScene.Instance != null) && (SceneManager.Instance.GetIsExistMainSceneOnly()))
                        {
                            MainScene.Instance.Refresh(null);
                        }

                        if (IsGame == true)
                        {
                            GameManager.Instance.ResumeGame();
                        }
                    }
                }
            }
        }
    }

    #endregion

    public void HandleOnRewardRequestResult(string rewardRequestResult)
    {
        // Expects at least eight '&'-separated fields, the seventh in key=value form; the value is
        // the reward key passed to DidGiveRewardItemWithRewardKey. Fewer fields or a missing '='
        // throws IndexOutOfRangeException.
        string[] tokens = rewardRequestResult.Split('&');
        Debug.Log("IgaworksSample : OnRewardRequestResult : " + tokens[0] + ", " + tokens[1] + ", " + tokens[2] + ", " + tokens[3] + ", " + tokens[4] + ", " + tokens[5] + ", " + tokens[6] + ", " + tokens[7]);

        string[] split = tokens[6].Split('=');

		string rewardKey = split[1];
		Debug.Log("IgaworksSample : OnRewardRequestResult : rewardKey : " + rewardKey);

		AdPopcornOfferwallPluginIOS.DidGiveRewardItemWithRewardKey(rewardKey);
    }

    public void HandleOnRewardCompleteResult(string rewardCompleteResult)
    {
        // Only logs; needs at least four '&'-separated fields.
        string[] tokens = rewardCompleteResult.Split('&');
        Debug.Log("IgaworksSample : OnRewardCompleteResult " +tokens[0]+", "+tokens[1]+", "+tokens[2]+", "+tokens[3]);

    }

    public void HandleDidSaveConversionKey(string conversionInfo)
    {
        // Only logs; needs at least two comma-separated fields.
        string[] tokens = conversionInfo.Split(',');
        Debug.Log("IgaworksSample : HandleDidSaveConversionKey " + tokens[0] + ", " + tokens[1]);
    }

    public void HandleLiveOpsPopupGetPopupsResponded()
    {
        Debug.Log("IgaworksADSample HandleLiveOpsPopupGetPopupsResponded");

        // Shows the popups once the plugin reports that they have been fetched.
        LiveOpsPluginIOS.LiveOpsPopupShowPopups("haha");
    }

    public void HandleLiveOpsPopupSetPopupLinkListenerCalled(string popupLinkListenerResult)
    {
        string[] tokens = popupLinkListenerResult.Split(',');
        Debug.Log("IgaworksADSample : HandleLiveOpsPopupSetPopupLinkListenerCalled " + tokens[0] + ", " + tokens[1]);

        // After logging, any popup link call closes the popup; needs at least two fields.
        LiveOpsPluginIOS.LiveOpsPopupDestroyPopup();
    }

    public void HandleLiveOpsPopupSetPopupCloseListenerCalled(string popupCloseListenerResult)
    {
        string[] tokens = popupCloseListenerResult.Split(',');
        // Only logs; needs at least four comma-separated fields.
        Debug.Log("IgaworksADSample : HandleLiveOpsPopupSetPopupCloseListenerCalled " + tokens[0] + ", " + tokens[1] + ", " + tokens[2] + ", " + tokens[3]);
    }

    //Anti Cheat
    public void ObstractCheatingEvent()
    {
        Debug.LogError("ObstractCheatingEvent");

        // Both detection handlers send the player back to the title: through GameManager in the
        // game, otherwise through SceneLoad's title reset.
        if (IsGame == true)
        {
            GameManager.Instance.ForceReturnToTitle();
        }
        else
        {
            SceneLoad(SCENE_TITLE);
        }
    }

    public void SpeedUpDectedEvent()
    {
        Debug.LogError("SpeedUpDectedEvent");

        if (IsGame == true)
        {
            GameManager.Instance.ForceReturnToTitle();
        }
        else
        {
            SceneLoad(SCENE_TITLE);
        }
    }

    public void  ShowLinkConfirmDialog ()
    {
        // Yes sets restore to true and links with it. No opens the cancel confirmation and leaves
        // restore false.
        QueryDialog.Show(
            SystemSettings.Words.Descriptions.FACEBOOK_LINK_CONFIRM,
            delegate (bool iPositive) {
                restore=iPositive;
                if (iPositive) {
                    APILink.Exec (this, MyStatus.status.fuid, restore);
                } else {
                    ShowLinkCancelConfirmDialog ();
                }
            }, true, true, false, false, true, "", "");
    }

    public void  ShowLinkCancelConfirmDialog ()
    {
        // Confirming the cancel links with the restore value the first dialog left false.
        // Declining returns to the first dialog, so the two alternate until one is confirmed.
        QueryDialog.Show(
			SystemSettings.Words.Descriptions.TRANSFER_CANCEL_CONFIRM,
            delegate (bool iPositive) {
                if (iPositive) {
                    APILink.Exec (this, MyStatus.status.fuid, restore);
                } else {
                    ShowLinkConfirmDialog ();
                }
            }, true, true, false, true, false, "", "");
    }


//garbage collection
public void GCCollect()
{
    // StartCoroutine cannot run on an inactive object, so nothing is collected while this object
    // is inactive.
    if (gameObject.activeSelf == true)
    {
        StartCoroutine(StartUnloadUnusedAssetsCo());
    }
}
private IEnumerator StartUnloadUnusedAssetsCo() {
    // Waits until the end of the frame before forcing the managed collection.
    yield return new WaitForEndOfFrame();
    
    // 「シモべ検索」→「タップ数」→「ログインボーナス」を複数回連続で行い、ゲームが重くなる問題を緩和する為に明示的なガベージ手動を実行
    System.GC.Collect();
    // Yielding the AsyncOperation keeps the coroutine alive until the asset unload finishes.
    yield return Resources.UnloadUnusedAssets();
}
}
