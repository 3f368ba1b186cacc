/*
 * Runs the title screen and the login sequence that leads into the main game. Pressing start calls
 * APIResolver. From there a chain of API calls moves through APIEventHandler, each success
 * starting the next request, while a step counter fills the loading gauge. After the API chain,
 * the GameManager is initialized and purchasing is prepared, with a timeout. The user may be asked
 * for a name, and a sun image then fades in before the "SceneManager" scene loads. New-user,
 * transfer and sign-up flags set by button handlers steer which branch each response takes.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

using Facebook.Unity;

public class Title : MonoBehaviour, APIBase.IAPIBaseEventHandler
{
	/// <summary>
	/// Number of API calls counted into the gauge's total when Initialize runs.
	/// </summary>
	private const int API_TOTAL = 8;

	public const int TITLE_ERROR_RESPONSE = 100	; // エラーレスポンス	
	public const int TITLE_ERROR_INVOKEEVENT = 101	; // InvokeEvent失敗	
	public const int TITLE_ERROR_CRYPTONGRAPHICSEXCEPTION = 102	; // CryptographicException	
	public const int TITLE_ERROR_CATCH_RESPONSE = 103; // 知らないエラー	

	/// <summary>
	/// Update redraws the loading gauge at most once per this many seconds.
	/// </summary>
	private const float UpdateTextCycle = 0.3f;		// ローディングテキストアップデート時間
	private const int SCENARIO_PER_RATE = 0;

	//----------------------

	[SerializeField]
	private Text userId;
	[SerializeField]
	private NumberGauge LoadingGauge;
	[SerializeField]
	private Text VersionText;
	[SerializeField]
	private Text DebugText;

	[SerializeField]
	private StopAnimationObserver CanvasObserver;
	[SerializeField]
	private SGButton StartButton;

	[SerializeField]
	private SGButton CacheClearButton;

	[SerializeField]
	private GameObject Sun;
    [SerializeField]
    private InputField ipText;
    [SerializeField]
    private GameObject debugObj;

    [SerializeField]
    private GameObject initButtons;

    [SerializeField]
    private ResourceLoader ResourceLoader;

	[SerializeField]
	Canvas TitleCanvas;

	static private Title instance_;
	//----------------------
	// private
	int TotalWaitCount;			// 最大待ち回数
	/// <summary>
	/// Numerator of the gauge percentage, advanced by AddStep as each API response arrives.
	/// </summary>
	int StepCount;				// ステップ数のカウント

	/// <summary>
	/// Set when no stored UUID exists, so the APIInfo response takes the account-creation or
	/// transfer branch.
	/// </summary>
	bool userCreate;           // ユーザー作成
    /// <summary>
    /// Set when the UUID came only from BigPrefs, so it is copied back into PlayerPrefs after
    /// APIInfo succeeds.
    /// </summary>
    bool bigprefsLogin;

	/// <summary>
	/// Time of the last gauge redraw; any value at or below zero switches the periodic redraw in
	/// Update off.
	/// </summary>
	float lastUpdateTime;       // 最終更新時間
    float lastUpdateTextTime;   // 最終テキスト更新時間
    int updateTextCount;        // テキスト更新カウント
    int senderCnt = 0;
    float debugLastTime;
    string friendCode;
    bool isNewUser;
    bool isTransfer;        // 引継ぎ中
    bool isFBTransfer;      // 引継ぎFB

    int startStepCountForScenarioCharacterLoad;
    int scenarioCharacterCount;
    int loadedScenarioCharacterCount;

    /// <summary>
    /// True while waiting for purchase preparation; whichever of the prepare callback or the
    /// timeout arrives first clears it, so initialization continues once.
    /// </summary>
    bool isWaitAndroidPrepare;
	//----------------------

	// こいつはシングルトン
	static public Title Instance
	{
		get { return Title.instance_; }
	}

	// Use this for initialization
	void Awake()
	{
        NetLog.Log.d("Title.Awake");
		// Stored in Awake so Instance is available to other objects' Start methods.
		Title.instance_ = this;
	}
	void Start()
	{
        NetLog.Log.d("Title.Start");
		Application.targetFrameRate = Loader.TITLE_FRAMERATE;
        StartButton.gameObject.SetActive(false);
        LoadingGauge.gameObject.SetActive(false);

        CacheClearButton.gameObject.SetActive(false);

		// BGM停止
		SoundManager.Instance.StopBgm();

		// 以前のダイアログ削除
		DialogManager.Instance.Clear();
		// ヘッダー/フッターを消去
		HeaderAndFooter.Instance.Header.Hide();
		// API有効ブロック利用不可
		APIDisabler.Instance.Hide();
		// CircleBlockerを消去
		Disabler.Instance.Hide();

        lastUpdateTextTime = Time.realtimeSinceStartup;

        // A stored friend code marks a returning player; without one the player is treated as new
        // and OnMain stops after APIResolver to show the new/transfer buttons.
        if (PlayerPrefs.HasKey(PlayerPrefsKey.FRIEND_CODE))
        {
            friendCode = PlayerPrefs.GetString(PlayerPrefsKey.FRIEND_CODE);
            this.userId.text = "id:" + friendCode;
        }
        else
        {
            this.userId.text = string.Empty;
            isNewUser = true;
        }
        this.VersionText.text = "Ver." + APIBase.GAME_VERSION;

		// The start and cache-clear buttons stay hidden until the title animation reports that it
		// has stopped.
		this.CanvasObserver.GetComponent<StopAnimationObserver>().OnStop = OnStopTitleAnimation;

		this.StartButton.GetComponent<SGButton>().ScaleAnimationEnable = false;

		IGAWorks.FirstTimeExperience("TitleInitialized");

        if (Loader.Instance.isForceReturnTitle)
        {
            // Shown once, and the flag is cleared so a later visit to the title does not show it
            // again.
            MessageReceiveDialog.Show(SystemSettings.Words.Descriptions.FORCE_RETURN_TITLE, null, true, false, false);
            Loader.Instance.isForceReturnTitle = false;
        }

        DebugText.text = string.Empty;
	}

	void OnStopTitleAnimation()
	{
		this.StartButton.gameObject.SetActive(true);

        this.CacheClearButton.gameObject.SetActive(true);
	}

	public void Initialize()
	{
		// Resets the gauge counters and rebuilds the expected total. For example, 30 JSON files
		// with an uninitialized GameManager and a returning user give 30 + 8 + 15 + 20 + 0 + 1 =
		// 74 steps.
		this.TotalWaitCount = 0;
		this.StepCount = 0;
		// Negative value keeps Update from redrawing until a flow sets lastUpdateTime to the
		// current time.
		this.lastUpdateTime = -1.0f;
		this.updateTextCount = 0;

		LoadingGauge.InitializeByPer(0, 0);
		AddTotalWaitCount(Loader.Instance.jsonLoader.GetComponent<JsonLoader>().GetJsonCount());
		AddTotalWaitCount(API_TOTAL);

        if (!GameManager.Instance.GetIsInitializedGameManager())
        {
            AddTotalWaitCount(15);
            AddTotalWaitCount(20);
        }

        if (isNewUser)
        {
            AddTotalWaitCount(1);
        }
        AddTotalWaitCount(0);
        AddTotalWaitCount(1);
		RedrawStep();
	}

    public void InitializeStartTitleScreen(string iErrorMessage = "")
    {
		// Returns the screen to its pre-login state. Initialize resets the counters, and a dialog
		// shows only when a non-empty message is passed.
		this.StartButton.gameObject.SetActive(true);

		this.CacheClearButton.gameObject.SetActive(true);

		this.LoadingGauge.gameObject.SetActive(false);
        initButtons.SetActive(false);

        this.Initialize();
        this.lastUpdateTime = -1.0f;
		if (iErrorMessage != string.Empty)
		{
            MessageReceiveDialog.Show(iErrorMessage, null, true, true, false);
		}
    }

    private void Update()
    {
        // With StepCount 12 and TotalWaitCount 74 the gauge shows (int)(12/74*100) = 16%; the
        // value is capped at TITLE_ERROR_RESPONSE, whose value is 100.
        if (lastUpdateTime > 0.0f && Time.time - lastUpdateTime >= UpdateTextCycle)
        {
            updateTextCount++;
            var per = (int)(((float)StepCount / (float)TotalWaitCount) * 100f);
            if (per > TITLE_ERROR_RESPONSE)
            {
                per = TITLE_ERROR_RESPONSE;
            }
            LoadingGauge.InitializeByPer(per / 100.0f, per + "%");
            lastUpdateTime = Time.time;
        }
    }

    // ボタンを押した
    public void OnMain()
	{
        // Hides the start button and begins the chain; APIResolver's response arrives in
        // APIEventHandler.
        this.StartButton.gameObject.SetActive(false);
        LoadingGauge.gameObject.SetActive(true);

		LoadingGauge.InitializeByPer(0, 0);
		APIResolver.Exec(this);
    }

	#region APIレスポンスハンドラ
	public void APIEventHandler(APIBase iSender, bool iSuccess)
	{
		// Each branch matches the responding API type and starts the next request, so the order of
		// calls is fixed by this dispatch rather than by a list.
		if (iSuccess)
		{
			if (iSender is APIResolver)
			{
				// New users stop here until OnPressNew or a transfer handler restarts the chain at
				// APIVersion.
				if (isNewUser)
				{
                    initButtons.SetActive(true);
                    LoadingGauge.gameObject.SetActive(false);
				}
				else
				{
					// Rebuilds the total before counting the first step, so the gauge starts from
					// a fresh count.
					Initialize();
					AddStep();

                    this.CacheClearButton.gameObject.SetActive(false);

                    this.debugObj.SetActive(false);

                    this.lastUpdateTime = Time.time;

					APIVersion.Exec(this);
				}
			}
			else if (iSender is APIVersion)
			{
				AddStep();

                // リソースバージョン保存
				APIBase.RES_VERSION = APIVersion.ResourceVersion;
				APIBase.GACHA_VERSION = APIVersion.GachaVersion;
				Loader.Instance.jsonLoader.GetComponent<JsonLoader>().StartLoad(onResourceLoadComp);
			}
			else if (iSender is APIGetChallengeToken)
			{
				AddStep();
                ShowDebugTime("APIGetChallengeToken");

                string udid = string.Empty;
                udid = SystemInfo.deviceModel;
				// The signup request passes the challenge, a response derived from it, the device
				// model and the OS string.
				APISignUp.Exec(this, APIGetChallengeToken.Challenge, APIGetChallengeToken.GetResponse("YOUR_APP_KEY"), udid, SystemInfo.operatingSystem);
			}
			else if (iSender is APISignUp)
			{
				AddStep();
                // The UUID is written to PlayerPrefs and BigPrefs so onResourceLoadComp can log in
                // with either store on a later launch.
                PlayerPrefs.SetString(PlayerPrefsKey.UUID, APISignUp.uuid);
                PlayerPrefs.SetString(PlayerPrefsKey.FRIEND_CODE, APISignUp.friendCode);
                PlayerPrefs.Save();
                BigPrefs.SetString(PlayerPrefsKey.UUID, APISignUp.uuid);
                BigPrefs.Save();

                ShowDebugTime("APISignUp");

				APIStart.Exec(this, APISignUp.uuid);
			}
			else if (iSender is APIStart)
			{
				AddStep();
                ShowDebugTime("APIStart");

                // If the server reports a user id different from the stored friend code, the
                // displayed id and the stored code are replaced with the server's.
                if (!string.IsNullOrEmpty(SessionData.SessionResponse.userId) && 
                    SessionData.SessionResponse.userId != PlayerPrefs.GetString(PlayerPrefsKey.FRIEND_CODE))
                {
                    friendCode = SessionData.SessionResponse.userId;
                    this.userId.text = "id:" + friendCode;
                    PlayerPrefs.SetString(PlayerPrefsKey.FRIEND_CODE, SessionData.SessionResponse.userId);
                    PlayerPrefs.Save();
                }


				APIInfo.Exec(this);
			}
			else if (iSender is APIInfo)
			{
				AddStep();
                DungeonData.InitializeBeginnerDungeonEndData();
                // Account creation either begins a Facebook transfer or goes straight to user
                // status with Loader marked as creating a user; returning players continue at
                // APIEventInfo.
                if (userCreate)
                {
                    if (isTransfer && isFBTransfer)
                    {
                        // Facebook引継ぎ実行
                        isTransfer = false;

                        var readPermissions = new List<string> { "public_profile", "email", "user_friends" };
                        FB.LogInWithReadPermissions(readPermissions, OnFBLogin);
                    }
                    else
                    {
                        Loader.Instance.isCreateUser = true;
                        APIUserStatus.Exec(this);
                    }
                }
                else
                {
                    if (bigprefsLogin)
                    {
                        PlayerPrefs.SetString(PlayerPrefsKey.UUID, BigPrefs.GetString(PlayerPrefsKey.UUID));
                        PlayerPrefs.Save();
                    }
                    APIEventInfo.Exec(this);
                }
			}
            else if (iSender is APIEventInfo)
            {
                AddStep();
				// The replay bonus call is added only when APIInfo reports one is receivable; both
				// paths rejoin at APIUserStatus.
				if (APIInfo.ReceivableReplayBonus)
				{
					APIReplayBonus.Exec(this);
				}
				else
				{
					APIUserStatus.Exec(this);
				}
            }
			else if (iSender is APIReplayBonus)
			{
				APIUserStatus.Exec(this);
			}
			else if (iSender is APIUserStatus)
			{
				AddStep();
                APIAccessoryStatus.Exec(this);
			}
			else if (iSender is APIAccessoryStatus)
			{
				AddStep();
                APIMissionStatus.Exec(this);
			}
			else if (iSender is APIMissionStatus)
			{
				AddStep();
                APIFriendList.Exec(this, FriendScene.FriendListType.game);
			}
			else if (iSender is APIFriendList)
			{
				AddStep();
                APIEventSchedule.Exec(this);
			}
			else if (iSender is APIEventSchedule)
			{
                ShowDebugTime("APIEventSchedule");
				// Named players fetch event ranking first, and the ranking handler below then
				// reaches GetFBFriendData; unnamed players go there directly.
				if (APIInfo.Named)
				{
					APIEventRanking.Exec(this, 0);
				}
				else
				{
                    GetFBFriendData();
                }
            }
            else if (iSender is APIVerify)
            {
                // A Facebook id already linked to an account triggers APILink; otherwise the
                // transfer is abandoned and the player continues as new.
                if (APIVerify.alreadyLinked)
                {
                    APILink.Exec(this, (string)MyStatus.status.fuid, true);
                }
                else
                {
                    FailedTransfer();
                }
            }
            else if (iSender is APILink)
            {
                // After linking, userCreate is cleared so the repeated APIStart and APIInfo take
                // the returning-player branch with the linked uid.
                userCreate = false;
                MyStatus.status.uid = LinkData.AssociateResponse.afterUid;
                APIStart.Exec(this, PlayerPrefs.GetString(PlayerPrefsKey.UUID));
            }
            else if (iSender is APIUserNameSave)
            {
                OnInitializedAll2();
            }
		}
		else if (iSender is APIUserNameSave)
		{
			// A failed name save returns to OnInitializedAll, which prompts for the name again
			// while APIInfo.Named is false.
			OnInitializedAll();
		}

		// Checked regardless of success, so a failed ranking request still lets initialization
		// continue.
		if (iSender is APIEventRanking)
		{
            GetFBFriendData();
		}
	}
    #endregion

	private void onResourceLoadComp()
	{
		System.GC.Collect();
        // Login order is the PlayerPrefs UUID, then the BigPrefs UUID, and only with neither
        // present a new account via the challenge-token signup.
        if (PlayerPrefs.HasKey(PlayerPrefsKey.UUID))
		{
			APIStart.Exec(this, PlayerPrefs.GetString(PlayerPrefsKey.UUID));
        }
		else if (BigPrefs.GetString(PlayerPrefsKey.UUID) != string.Empty)
		{
            bigprefsLogin = true;
            APIStart.Exec(this, BigPrefs.GetString(PlayerPrefsKey.UUID));
        }
		else
		{
			userCreate = true;
            debugLastTime = Time.time;
			APIGetChallengeToken.Exec(this);
		}
	}

    public void ShowResourceLoader()
    {
		this.ResourceLoader.Show();
    }
    public void HideResourceLoader()
    {
    }

    #region FBAPI
    private void GetFBFriendData()
    {
        ShowDebugTime("faceBookInitComp");
		// Starts GameManager initialization, whose callback leads to scenario loading and purchase
		// preparation.
		if(APIInfo.Linked)
		{
	        GameManager.Instance.InitializeGameManager(OnInitializedGameManager);
		}
		else
		{
	        GameManager.Instance.InitializeGameManager(OnInitializedGameManager);
		}
    }
		#endregion

    private void ShowDebugTime(string p)
    {
        // Logs seconds since the previous mark and resets the mark, so each log shows the time of
        // one stage.
        NetLog.Log.d("***** Debug [", p, "]", (Time.time - debugLastTime) + "s *****");
        debugLastTime = Time.time;
    }

    private void getFriendDataCallback()
    {
        GameManager.Instance.InitializeGameManager(OnInitializedGameManager);
    }

    void onHideUnity(bool isUnityShown)
    {
    }

    void OnInitializedGameManager()
    {
        OnLoadedAllScenarioCharacters();
    }

    void ForceRedrawIndicator()
    {
        // Any positive value below Time.time - 0.3 makes Update redraw on the next frame, and also
        // re-enables periodic redraws if they were off.
        this.lastUpdateTime = 1.0f;
    }

    void OnLoadedAllScenarioCharacters()
    {
        NetLog.Log.d("Title.OnLoadedAllScenarioCharacters",
                startStepCountForScenarioCharacterLoad,
                    (0));

        // The flag is set before the timer and Prepare start, so either callback can proceed.
        this.isWaitAndroidPrepare = true;

        NetLog.Log.d("Title.OnLoadedAllScenarioCharacters Start Purchase");
        UITimerController.Instance.AddTimer(SystemSettings.Parameters.IAB_TIMEOUT, OnTimeoutGetAndroidPrepare, gameObject);
        PurchaseIAB.Instance.Prepare(gameObject);
    }

    void OnTimeoutGetAndroidPrepare(UITimerController.TIMER iTimer)
    {
        AddDebugDot("+");
        // On timeout the flow continues as if preparation finished, with a null result, unless the
        // prepare callback already cleared the flag.
        if (this.isWaitAndroidPrepare)
        {
            OnPurchasePrepared(null);
        }
    }

    // WalletAPIのPrepare
    public void OnPurchasePrepared(object obj)
    {
        AddDebugDot("@");

		NetLog.Log.d("Title.OnPurchasePrepared...",obj);

        // The flag check keeps the second of the two callbacks from counting a step and running
        // OnInitializedAll again.
        if (this.isWaitAndroidPrepare)
        {

            this.isWaitAndroidPrepare = false;
            AddStep();

            OnInitializedAll();
        }
    }

    public void AddDebugDot(string iDot = ".")
    {
    }

    void OnInitializedAll()
    {
		// ユーザー名入力
		if(!APIInfo.Named)
		{
			// The title canvas is hidden while the name input is open and shown again in
			// OnInputedUserName.
			this.TitleCanvas.enabled = false;

			InputCanvas.Instance.Show("ユーザー名を入力して下さい\n(後から変更出来ます)", "名無しさん", 10, OnInputedUserName, "決定", "スキップ", OnCancelInputName);
		}
		// Init終了
		else
		{
			OnInitializedAll2();
		}
    }

    void OnInputedUserName(string inputStr)
    {
        this.TitleCanvas.enabled = true;

        // Blank or whitespace-only input saves nothing and reopens the prompt through
        // OnInitializedAll.
        if (inputStr.Length > 0 && inputStr.Trim() != string.Empty)
        {
            Disabler.Instance.Show(false, true);
            APIUserNameSave.Exec(this, inputStr);
        }
        else
        {
            OnInitializedAll();
        }
    }

    void OnCancelInputName()
    {
        // Skipping submits the default name shown in the prompt, so it is saved like a typed name.
        OnInputedUserName("名無しさん");
    }

	void OnInitializedAll2()
    {
        NetLog.Log.d("Title.OnInitializedAll2");
        AddDebugDot();

        // Stops gauge redraws now that loading is done.
        this.lastUpdateTime = -1.0f;

        AddDebugDot(",");
        // Loader's IgaworksInitialize is skipped when APIResolver reports review mode.
        if(!APIResolver.IsReview)
        {
			AddDebugDot(",");
			Loader.Instance.IgaworksInitialize();
		}

		AddDebugDot(",");
        IGAWorks.InitializeCohort();
        AddDebugDot(",");
        SoundManager.Instance.PlaySe("SE_PIRON");

        NetLog.Log.d("Title.OnInitializedAll TweenStart");
        // Tweens a value from 0 to 1 over 1.5 seconds as the sun's alpha; its completion leaves
        // the title scene.
        LeanTween.value(0.0f, 1.0f, 1.5f).setOnUpdate(OnUpdateSun).setOnComplete(OnShownSun).setEase(LeanTweenType.easeOutQuad);
        NetLog.Log.d("Title.OnInitializedAll TweenEnd");

    }

    void OnUpdateSun(float obj)
    {
        // Alpha follows the tween value while RGB stays white.
        Sun.GetComponent<Image>().color = new Color(1, 1, 1, obj);
    }

    void OnShownSun()
    {
        NetLog.Log.d("Title.OnShownSun");
        // IsLogin is set before the scene load begins.
        Loader.Instance.IsLogin = true;
        NetLog.Log.d("Title.OnShownSun SceneLoad:SceneManager");
        Loader.Instance.SceneLoad("SceneManager", 0.0f, 0.5f);
        NetLog.Log.d("Title.OnShownSun SceneLoaded:SceneManager");
    }
	//--------------------------------------
	// StepChanger

	//最大待ち回数を加算する
	public void AddTotalWaitCount(int iCount)
	{
		this.TotalWaitCount = this.TotalWaitCount + iCount;
	}

	//ステップ数を1進める
	public void AddStep(int iStepCount = 1)
	{
		// Goes through SetStep so each step also forces an immediate gauge redraw.
		SetStep(this.StepCount+ iStepCount);
	}

	//ステップ数を指定する
	public void SetStep(int iStep)
	{
		this.StepCount = iStep;
		ForceRedrawIndicator();
		RedrawStep();
	}

	private void RedrawStep()
	{
	}

    public void OnCacheClear()
    {
        WWWUtils.ClearCache();
    }

    public void OnPressSenderIp()
    {
        // The hidden debug panel can be opened only before Initialize has set a wait total; the
        // twentieth press opens it.
        if (this.TotalWaitCount > 0)
            return;
        if (++senderCnt == 20)
        {
            debugObj.SetActive(true);
        }
    }

    void OnConnection(bool iSuccess)
    {
        if (iSuccess)
        {
            // Only a successful connection saves the typed host and closes the debug panel.
            PlayerPrefs.SetString("host", this.ipText.text);
            PlayerPrefs.Save();
            debugObj.SetActive(false);
            NetLog.Log.d("LogSender OnConnection Success.");
        }
    }

    public void OnEditSenderIp()
    {

        // Logging is enabled before the remote connection starts; OnConnection receives the
        // result.
        NetLog.Log.Enabled = true;
        NetLog.Log.StartRemoteLogEz(this.ipText.text, OnConnection, Loader.Instance.gameObject);
    }

	public void OnPressNew()
	{
        NetLog.Log.d("Title.OnPressNew");
		QueryDialog.Show("新規でゲームを始めてよろしいですか？",OnPressNewDialogButton,true, true, false,false, false, string.Empty, string.Empty);
	}

    void OnPressNewDialogButton(bool iPositive)
    {
        if (iPositive)
        {
            // Confirming a new game clears the new-user flag and enters the chain at APIVersion,
            // as a returning player would after APIResolver.
            Initialize();
            isNewUser = false;
            initButtons.SetActive(false);
            LoadingGauge.gameObject.SetActive(true);
            CacheClearButton.gameObject.SetActive(false);
            debugObj.SetActive(false);
            lastUpdateTime = Time.time;
            APIVersion.Exec(this);
        }
    }

	public void OnPressTransfer()
	{
        NetLog.Log.d("Title.OnPressTransfer");
		OnPressChangePhoneOther();
	}

    private void TransferForFacebookDelegate(bool iPositive)
    {
        if (iPositive)
        {
            // Sets both transfer flags, so APIInfo starts a Facebook login if this becomes a
            // new-account login.
            Initialize();
            userId.text = string.Empty;
            isNewUser = false;
            isTransfer = true;
            isFBTransfer = true;
            initButtons.SetActive(false);
            LoadingGauge.gameObject.SetActive(true);
            CacheClearButton.gameObject.SetActive(false);
            debugObj.SetActive(false);
            lastUpdateTime = Time.time;
            APIVersion.Exec(this);
        }
    }

	public void TransferForIDPWDelegate()
	{
        Initialize();
        // Shows the user id from the transfer response, then enters the chain at APIVersion with
        // the Facebook flag cleared.
        userId.text = DeviceTransferData.TransferResponse.userId;
        isNewUser = false;
        isTransfer = true;
        isFBTransfer = false;
        initButtons.SetActive(false);
        LoadingGauge.gameObject.SetActive(true);
        CacheClearButton.gameObject.SetActive(false);
        debugObj.SetActive(false);
        lastUpdateTime = Time.time;
        APIVersion.Exec(this);
	}

    void OnFBLogin(ILoginResult result)
    {
        // Once login finishes, the user's own profile is requested, and callAssociate reads the id
        // from it.
        FB.API("me?locale=ja_JP", HttpMethod.GET, callAssociate);
    }

    void callAssociate(IGraphResult result)
    {
        bool isFound = false;
        if (!string.IsNullOrEmpty(result.RawResult))
        {
            // Only the "id" key is read; an empty result or one without it ends the transfer.
            Dictionary<string, object> dict = (Dictionary<string, object>)Facebook.MiniJSON.Json.Deserialize(result.RawResult);
            if (dict.ContainsKey("id"))
            {               
                MyStatus.status.fuid = (string)dict["id"];
                APIVerify.Exec(this, (string)MyStatus.status.fuid);
                isFound = true;
            }
        }
        if (!isFound)
        {
            FailedTransfer();
        }
    }

    void OnPressChangePhoneFaceBook()
    {
        QueryDialog.Show("引き継ぎでゲームを始めてよろしいですか？", TransferForFacebookDelegate, true, true, false, false, false, string.Empty, string.Empty);
    }

    void OnPressChangePhoneOther()
    {
        ChangePhoneIdPwDialog.Show();
    }

    public void FailedTransfer()
    {
        // After the message is closed, the chain continues at APIUserStatus as it would for a new
        // account.
        MessageReceiveDialog.Show("引き継ぎができるユーザーが見つかりませんでした。\n新規でゲームを始めます。", delegate (){ APIUserStatus.Exec(this); }, true, false, false);
    }

    public void ReviewInitialize()
    {
        // Recomputes the new-user flag from the stored friend code, as Start does.
        SoundManager.Instance.Enable();

        if (PlayerPrefs.HasKey(PlayerPrefsKey.FRIEND_CODE))
        {
            friendCode = PlayerPrefs.GetString(PlayerPrefsKey.FRIEND_CODE);
            this.userId.text = "id:" + friendCode;
            this.isNewUser = false;
        }
        else
        {
            this.userId.text = string.Empty;
            this.isNewUser = true;
        }

    }
}
