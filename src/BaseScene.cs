using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
#if UNITY_EDITOR||UNITY_ANDROID||UNITY_IOS
using Prime31;
#endif

/// <summary>
/// シーンの基本クラス.
/// </summary>
public class BaseScene : MonoBehaviour
{

    public delegate void OnEndHideAnimation();
    public delegate void OnEndShowAnimation();
    public delegate void OnInitializedForActive();

    [SerializeField]
    string ///< BGM名.
        BGMName;

    [SerializeField]
    bool
        Header = true, ///< ヘッダの有無.
        Footer = true;///< フッタの有無.

    [SerializeField]
    Image
        Bg; ///< 背景画像.

    [SerializeField]
    Image[]
        Bgs; ///< 背景画像.(1枚では足りない時のために)

    [SerializeField]
    SGButton
        BackButton; //<! バックボタン

    [SerializeField]
    protected GameObject
        Overlay; ///< オーバーレイ。 

    [SerializeField]
    Text
        Title; //<! タイトル

    [SerializeField]
    bool
        IsActiveAtHide; ///< 隠したときにActive状態にするかどうか.

    string
        exchangeBgName; ///< 背景画像を変更する場合はここにファイル名をセットしてください.

    bool
        IsNotAutoLoadBG; ///< 背景画像を自動でロードしない場合はTRUE.

    [SerializeField]
    Text
        BottomMsg; ///< シーンのそこにMsgを入れる場合はTextを入れて下さい.

    int
        WaitInitializeCount; ///< Initializeにて子が待つ数.

    bool
        IsPreInitialized; ///< PreInitialzeがコールされたかどうか.

    int
        WaitInitializeCountForActive; ///< Initializeにて子がActive時に待つ数.

    bool
        IsInitializedForActive; ///< SetAsSecondSiblingAndShowの中でInitializeが完了したかどうか.

    OnEndHideAnimation
        OnEndHideAnimationDelegate; ///< HideAnimationMが終わった時に呼ばれるデレゲート.

    OnEndShowAnimation
        OnEneShowAnimationDelegate; ///< ShowAnimationMが終わった時に呼ばれるデレゲート.

    OnInitializedForActive
        OnInitializedForActiveDelegate; ///< SetAsSecondSiblingAndShowの中でInitializeが完了した時に呼ばれるデレゲート.


    bool Initialized;
    bool IsShow;

    public string SceneName { get; private set; }

    void Awake()
    {
        IsPreInitialized = false;

        exchangeBgName = string.Empty;
    }

    // Use this for initialization
    void Start()
    {
    }

    void OnDestroy()
    {
        // 死ぬ前にStopするようにする.
        LeanTween.cancel(gameObject);

        OnHide();
    }

    /// <summary>
    /// 初期化関数
    /// </summary>
    virtual public void Initialize()
    {
        // 基本クラスでは何もしていない. 子クラスで必要なら実装する.
    }

    /// <summary>
    /// 初期化開始からPreInitializeが呼ばれるまでの前処理のフック
    /// </summary>
    virtual public void PreInitialize()
    {
        // 基本クラスでは何もしていない. 子クラスで必要なら実装する.
    }

    /// <summary>
    /// 初期化開始してからのPreInitialize
    /// </summary>
    virtual public void OnPreInitialized()
    {
        // 基本クラスでは何もしていない.
    }


    /// <summary>
    /// これが呼ばれたら、アニメーションを開始しても良い.
    /// </summary>
    virtual public void OnStartAnimation()
    {
        // 基本クラスでは何もしていない.
    }

    /// <summary>
    /// シーンがActive化された時に実行する.
    /// </summary>
    virtual public void PreActive()
    {
        // 基本クラスでは何もしていない. 子クラスで必要なら実装する.
    }

    /// <summary>
    /// シーンがActive化された時に実行する.
    /// </summary>
    virtual public void Active()
    {
        // 基本クラスでは何もしていない. 子クラスで必要なら実装する.
    }

    /// <summary>
    /// シーンがHideされた時に呼ばれます。
    /// </summary>
    virtual public void OnHidden()
    {
        // 基本クラスでは何もしていない. 子クラスで必要なら実装する.
    }

    /// <summary>
    /// シーンがHideになる開始になれば呼ばれます.
    /// </summary>
    virtual public void StartHide()
    {

    }

    /// <summary>
    /// シーンが破棄された時に実行する.
    /// </summary>
    virtual public void OnHide()
    {
        // 基本クラスでは何もしていない. 子クラスで必要なら実装する.
    }

    /// <summary>
    /// SetAsSecondSiblingAndShowで再表示が完了した時に呼ばれます.
    /// </summary>
    virtual public void OnActivate()
    {
    }


    /// <summary>
    /// ヘッダフッタの表示非表示.
    /// </summary>
    public void InitializeHeaderAndFooter(bool iHeader, bool iFooter)
    {
        Header = iHeader;
        Footer = iFooter;
    }

    /// <summary>
    /// ヘッダフッタの表示非表示.
    /// </summary>
    public void UpdateHeaderAndFooter()
    {
        if (Header)
        {
            HeaderAndFooter.Instance.ShowHeaderWithAnimtion();
        }
        else
        {
            HeaderAndFooter.Instance.HideHeaderWithAnimtion();
        }

        if (Footer)
        {
            HeaderAndFooter.Instance.ShowFooterWithAnimtion();
        }
        else
        {
            HeaderAndFooter.Instance.HideFooterWithAnimtion();
        }
    }

    /// <summary>
    /// 初期化の後に更に初期化したい物がある場合はこれを使います.
    /// </summary>
    /// <param name="iOnEndShowAnimation">初期化が終わってシーンがShowになった時に呼ばれる.</param>
    public void StartShowAnimation(OnEndShowAnimation iOnEndShowAnimation)
    {
        SceneManager.Instance.SetIsEnableBack(false);

        UpdateHeaderAndFooter();

        OnEneShowAnimationDelegate = iOnEndShowAnimation;

        StartCoroutine(StartShowAnimationCo());
    }

    IEnumerator StartShowAnimationCo()
    {
        yield return new WaitForEndOfFrame();

        OnStartAnimation();

        LeanTween.value(gameObject, 0, 1, 0.25f).setEase(LeanTweenType.easeInOutSine).setOnUpdate(OnShowing).setOnComplete(OnShownAnimation);
    }

    /// <summary>
    /// シーンのフェードアウトを開始する.
    /// </summary>
    /// <param name="iOnEndHideAnimation">フェードアウト完了後にコールされるデレゲート関数.</param>
    public void StartHideAnimation(OnEndHideAnimation iOnEndHideAnimation)
    {
        SceneManager.Instance.SetIsEnableBack(false);

        StartHide();

        OnEndHideAnimationDelegate = iOnEndHideAnimation;

        StartCoroutine(StartHideAnimationCo());
    }

    IEnumerator StartHideAnimationCo()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        LeanTween.value(gameObject, 0, 1, 0.2f).setEase(LeanTweenType.easeInOutSine).setOnUpdate(OnHidding).setOnComplete(OnHidedAnimation);
    }

    /// <summary>
    /// SetsecondSiblingAndShow
    /// </summary>
    /// <param name="iOnInitializedForActive">SetAsSecondSiblingAndShowの中でInitializeが完了した時に呼ばれるデレゲート.</param>
    public void SetAsSecondSiblingAndShow(OnInitializedForActive iOnInitializedForActive)
    {
        OnInitializedForActiveDelegate = iOnInitializedForActive;
        WaitInitializeCountForActive = 0;
        IsInitializedForActive = false;

        gameObject.SetActive(true);

        Active();

        if (WaitInitializeCountForActive == 0)
        {
            InitializedForActive();
        }
        else
        {
            Disabler.Instance.Show();
        }
    }

    private void InitializedForActive()
    {
        Disabler.Instance.Hide();

        IsInitializedForActive = true;

        UpdateHeaderAndFooter();

        Show();

        if (OnInitializedForActiveDelegate != null)
        {
            OnInitializedForActiveDelegate();
            OnInitializedForActiveDelegate = null;
        }

        OnActivate();
    }

    /// <summary>
    /// 背景画像を変更する場合はそのたびにここに画像をセットしないと現在表示されている画像になります.
    /// </summary>
    /// <param name="iBgName">背景.</param>
    public void SetExchangeBgName(string iBgName)
    {
        exchangeBgName = iBgName;
    }

    /// <summary>
    /// データの読み込みのためにシーン遷移前にシーンを開く場合などに使います.
    /// </summary>
    /// <param name="iValue">If set to <c>true</c> value.</param>
    public void SetIsNotAutoLoadBG(bool iValue)
    {
        IsNotAutoLoadBG = iValue;
    }

    private void SetBGAlpha(float iAlpha)
    {
        if (Bgs == null || Bgs.Length == 0)
        {
            Bg.color = new Color(Bg.color.r, Bg.color.g, Bg.color.b, iAlpha);

            RawImage bgRaw = Bg.GetComponentInChildren<RawImage>();

            if (bgRaw != null)
            {
                bgRaw.color = Bg.color;
            }
        }
        else
        {
            for (int i = 0; i < Bgs.Length; ++i)
            {
                Bgs[i].color = new Color(Bgs[i].color.r, Bgs[i].color.g, Bgs[i].color.b, iAlpha);
            }
        }
    }

    /// <summary>
    /// シーンを完全に表示.
    /// </summary>
    public void Show()
    {
        gameObject.SetActive(true);

        IsShow = true;

        Overlay.transform.localPosition = Vector3.zero;
        SetBGAlpha(1);
    }

    /// <summary>
    /// シーンを完全に非表示.
    /// </summary>
    public void Hide()
    {
        IsShow = false;

        if (!IsActiveAtHide)
        {
            gameObject.SetActive(false);
        }

        Overlay.transform.localPosition = new Vector3(-1280, 0, 0);
        SetBGAlpha(0);

        SceneManager.Instance.SetIsEnableBack(true);
    }

    private void OnShowing(float iValue)
    {
        SetBGAlpha(iValue);
        Overlay.transform.localPosition = new Vector3(1280 - iValue * 1280, 0, 0);
    }

    private void OnShownAnimation()
    {
        Show();

        if (OnEneShowAnimationDelegate != null)
        {
            OnEneShowAnimationDelegate();
        }

        SceneManager.Instance.SetIsEnableBack(true);
    }

    private void OnHidding(float iValue)
    {
        SetBGAlpha(1 - iValue);
        Overlay.transform.localPosition = new Vector3(iValue * 1280, 0, 0);
    }

    private void OnHidedAnimation()
    {
        OnHidden();

        StartCoroutine(StartUnloadUnusedAssetsCo());

        Hide();

        if (OnEndHideAnimationDelegate != null)
        {
            OnEndHideAnimationDelegate();
            OnEndHideAnimationDelegate = null;
        }
    }

    private IEnumerator StartUnloadUnusedAssetsCo()
    {
        yield return Resources.UnloadUnusedAssets();
    }


    /// <summary>
    /// シーンを開かずに使いたいときにまず実行してください.
    /// </summary>
    public void StartInitialize(bool iIsDeleteAllScene = false)
    {
        StartCoroutine(StartInitializeCo());
    }

    private IEnumerator StartInitializeCo()
    {
        yield return new WaitForEndOfFrame();

        WaitInitializeCount = 0;

        PreInitialize();

        if (BackButton != null)
        {
            BackButton.transform.Find("Text").GetComponent<Text>().text = "戻る";
        }

        string bgName;

        if (!string.IsNullOrEmpty(exchangeBgName))
        {
            bgName = exchangeBgName;
        }
        else
        {
            bgName = SystemSettings.GetSceneBySceneName(SceneName);
        }

        if (BottomMsg != null)
        {
            string bottomMsg = SystemSettings.GetBottomMsgBySceneName(SceneName);

            BottomMsg.text = bottomMsg;
        }

        if (Bg != null && bgName != string.Empty && Bg.GetComponent<TextureLoader>() != null && !IsNotAutoLoadBG)
        {
            IncWaitInitializeCount();
            Bg.GetComponent<TextureLoader>().LoadImage(URLs.GetSceneBgTextureURL(bgName), OnLoadedSceneBg);
        }

        if (WaitInitializeCount == 0)
        {
            PreInitialized();
        }

        if (Bg != null && Bg.GetComponent<SGButton>() == null)
        {
            Bg.gameObject.AddComponent<SGButton>();

            SGButton button = Bg.GetComponent<SGButton>();

            if (button != null)
            {
                button.ScaleAnimationEnable = false;

                button.onClick.RemoveAllListeners();

                button.onClick.AddListener(OnClickBg);

                button.SetAsLastSibling = false;
                button.IsForceEnableClickTime = true;
            }

        }

    }
    /// <summary>
    /// Bgをクリック、アイテムのボトムBarを表示しているならhideする
    /// Bgとはシーン一番背後の画像
    /// </summary>
    void OnClickBg()
    {
        ItemInfoUnit.HideItemInfo();
    }

    private void OnLoadedSceneBg(bool success, UnityEngine.Object obj)
    {
        GameObject prefab = obj as GameObject;
        var rectTransform = prefab.GetComponent<RectTransform>();

        rectTransform.sizeDelta = new Vector2(1280, 1280);

        DecWaitInitializeCount();
    }

    /// <summary>
    /// シーンを開くときはこれを実行してください.
    /// </summary>
    public void BaseShow(string iSceneName, bool iIsDeleteAllScene = false)
    {
        SceneManager.Instance.SetIsEnableBack(false);

        // このシーンの名前を覚えておく
        SceneName = iSceneName;

        SceneManager.Instance.AddScene(this, iIsDeleteAllScene);

        StartInitialize(iIsDeleteAllScene);

        SetBGAlpha(0);
        Overlay.transform.localPosition = new Vector3(1280, 0, 0);
    }

    /// <summary>
    /// シーンを開く場合などにロードするものが複数などの場合はこれを実行してください.
    /// </summary>
    /// <param name="iAdd">Add.</param>
    public void IncWaitInitializeCount(int iAdd = 1)
    {
        if (!Initialized)
        {
            WaitInitializeCount += iAdd;
        }


    }

    /// <summary>
    /// ロード終わったら実行してください.
    /// </summary>
    /// <param name="iDec">Dec.</param>
    public void DecWaitInitializeCount(int iDec = 1)
    {
        if (!Initialized)
        {
            WaitInitializeCount -= iDec;

            if (WaitInitializeCount <= 0)
            {
                Initialized = true;
                PreInitialized();
            }
        }
    }

    /// <summary>
    /// ロードが何個待機か調べます.
    /// </summary>
    /// <returns>The wait initialize count.</returns>
    public int GetWaitInitializeCount()
    {
        return WaitInitializeCount;
    }

    private void PreInitialized()
    {
        if (IsPreInitialized)
        {
            return;
        }

        IsPreInitialized = true;
        StartCoroutine(PreInitializedCo());
    }

    private IEnumerator PreInitializedCo()
    {
        OnPreInitialized();

        yield return new WaitForEndOfFrame(); // BaseSceneの処理の後に処理したいことがあるので１フレーム内で待機させる.

        SceneManager.Instance.StartShowAnimation(OnEndAnimation);
    }

    /// <summary>
    /// OnInitializedForActive時のロードを増加させる.
    /// OnInitializedForActiveは、シーンがActive化される時に呼ばれるデレゲート.
    /// シーンがActive化された時に、遷移前のデータも欲しいときなどに使います.
    /// </summary>
    /// <param name="iAdd">Add.</param>
    public void IncWaitInitializeCountForActive(int iAdd = 1)
    {
        if (!IsInitializedForActive)
        {
            WaitInitializeCountForActive += iAdd;
        }
    }

    /// <summary>
    /// The dec wait initialize count for active.
    /// </summary>
    /// <param name="iDec">Dec.</param>
    public void DecWaitInitializeCountForActive(int iDec = 1)
    {
        if (!IsInitializedForActive)
        {
            WaitInitializeCountForActive -= iDec;

            if (WaitInitializeCountForActive <= 0)
            {
                InitializedForActive();
            }
        }
    }

    public int GetWaitInitializeCountForActive()
    {
        return WaitInitializeCountForActive;
    }

    private void OnEndAnimation()
    {
        StartCoroutine(OnShown());
    }

    private IEnumerator OnShown()
    {
        yield return new WaitForEndOfFrame(); // BaseSceneの処理の後に処理したいことがあるので１フレーム内で待機させる.

        if (BGMName != null && BGMName != string.Empty)
        {
            BGMManager.Instance.Play(BGMName);
        }

        Initialize();

        SceneManager.Instance.AddedScene();
        Scenario.Instance.InitializedScene();
        Scenario.Instance.PlaySceneScenario(SceneName);
    }

    /// <summary>
    /// BroadCast.
    /// </summary>
    virtual public void BroadCast()
    {
        // 基本クラスでは何もしていない. 子クラスで必要なら実装する.
    }

    /// <summary>
    /// 戻るボタンを押した時に実行.
    /// </summary>
    virtual public void OnPressBack()
    {
        SceneManager.Instance.StartHideAnimationAndDeleteScene(null);
    }

    public bool GetIsShow()
    {
        return IsShow;
    }

    /// <summary>
    /// タイトル変更
    /// </summary>
    /// <param name="iTitle">title</param>
    protected void ChangeTitle(string iTitle)
    {
        Title.text = iTitle;
    }

    /// <returns>The title.</returns>
    public Text GetTitle()
    {
        return Title;
    }

}
