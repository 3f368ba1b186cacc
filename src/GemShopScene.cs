/*
 * Runs the gem shop screen, which lists store products as gem rows and reacts to store purchase
 * events. PreInitialize builds the rows at once when PurchaseIAB already holds a product list.
 * Otherwise it raises the scene's wait count, starts a timeout, and asks the store to prepare;
 * OnPurchasePrepared, or the timeout with null, then rebuilds the rows and lowers the count.
 * Initialize runs after that and is guarded so it acts once. The purchase handlers hide the input
 * blockers and show result dialogs, and a success uses the price that GemUnit stored through
 * SetSelectedGemPrice.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ジェムショップシーン
/// </summary>
public class GemShopScene : BaseScene, APIBase.IAPIBaseEventHandler
{
    [SerializeField]
    private GameObject gemUnitPrefab;       // 表示プレハブ
    [SerializeField]
    private GameObject content;             // 表示内容を格納するコンテナー
    [SerializeField]
    private GameObject[] ruleButton;
    /// <summary>
    /// Set by GemUnit through SetSelectedGemPrice and read only when a purchase succeeds, so it
    /// holds the last row the user picked.
    /// </summary>
    private int SelectedGemPrice;          // 選択されたジェムの値段
    /// <summary>
    /// True only between starting Prepare in PreInitialize and the first OnPurchasePrepared call.
    /// The timeout handler checks it, so a timer that fires after the result has arrived does
    /// nothing.
    /// </summary>
    private bool isWaitAndroidPrepare;      // Android は起動後、IAB.Prepareが必要だが、通信エラーで終わった場合のフラグ
    private bool isInitialized;             // 初期化たか

    /// <summary>
    /// 作成されたユニットリストを管理
    /// </summary>
    private List<GameObject> unitList = new List<GameObject>();

    /// <summary>
    /// 自身のインスタンスへの参照
    /// </summary>
	public static GemShopScene Instance { get; private set;}

    //----------------------------------------------------------------




    /// <summary>
    /// 通常はシーン遷移用に Showを使用
    /// </summary>
    public void Awake()
    {
        // Later shop scenes overwrite this static reference; it is not cleared here.
        Instance = this;
    }

    /// <summary>
    /// シーンのステータスを作成してから、引数のシーンを表示する
    /// </summary>
    public static void Show(bool iIsDeleteAllScene = false)
    {
        string tPrefabName = "GemShopScene";
        GameObject tObject = Instantiate(Resources.Load("Prefabs/UI/Scene/" + tPrefabName)) as GameObject;
        BaseScene tScene = tObject.GetComponent<BaseScene>();
        // 表示する
        tScene.BaseShow(tPrefabName, iIsDeleteAllScene);
    }

    // このシーンが開始準備に入ったときに呼ばれる
    public override void PreInitialize()
    {
        // デバッグログ
        NetLog.Log.d(SceneName + ".PreInitialize");
        // Flags and the row list are reset so that a reused instance starts clean before either
        // branch below runs.
        isWaitAndroidPrepare = false;
        isInitialized = false;
        unitList.Clear();

        // The legal-notice buttons stay hidden until Initialize, so they cannot be pressed while
        // the product list is still loading.
        for (int i = 0; i < ruleButton.Length; ++i)
            ruleButton[i].SetActive(false);

        NetLog.Log.d("GemShopScene.PreInitialize GetProductList");

        // Purchaseで持っている商品リストを取得。
        List<IxsavelProductList.Product> productList = new List<IxsavelProductList.Product>();
        productList = PurchaseIAB.Instance.GetProductLists;
        NetLog.Log.d("GemShopScene.PreInitialize GetProductList OK list:", productList);

        // A null or empty list both take the prepare path, so an empty cached list still triggers
        // a fresh store request.
        if (productList != null && productList.Count > 0)
        {
            // ＩＡＢ.Listener
            NetLog.Log.d("GemShopScene.PreInitialize SetListener");
            PurchaseIAB.Instance.SetListener(gameObject);
            NetLog.Log.d("GemShopScene.PreInitialize SetListener OK");

            // 販売、購入ＵＩ作成
            NetLog.Log.d("GemShopScene.PreInitialize ProductList Initialize");
            int tAddedCount = InitializeGemUnits(productList);
            NetLog.Log.d("GemShopScene.PreInitialize ProductList Initialize OK");

            // Each row is 160 units tall, plus a 20 margin; for example, 3 rows give a content
            // height of 3*160+20 = 500.
            content.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 160 * tAddedCount + 20);
        }
        else
        {
            // 無い場合、通信を行う、その通信終了を自身が待つようにする
            IncWaitInitializeCount(1);
            // The wait count, flag, timer and blocker are all set up before Prepare, so a reply
            // from Prepare finds the scene already waiting.
            isWaitAndroidPrepare = true;
            UITimerController.Instance.AddTimer(SystemSettings.Parameters.IAB_TIMEOUT, OnTimeoutGetAndroidPrepare, gameObject);
            PurchaseIAB.Instance.Prepare(gameObject);
            APIDisabler.Instance.Show(false, true);
        }
    }

    /// <summary>
    /// ShowしたあとAddSceneした直後に１回呼ばれる
    /// </summary>
    public override void Initialize()
    {
        // Initialize can be reached more than once, and this guard keeps the dialogs below from
        // appearing twice.
        if (isInitialized) return;  // すでに初期化終わってるならなにもしない
        isInitialized = true;

        for (int i = 0; i < ruleButton.Length; ++i)
            ruleButton[i].SetActive(true);

        // ここでEnable
        APIDisabler.Instance.Hide();
        Disabler.Instance.Hide();

        // 起動時にストアからのキューを持っていたら実行するかをユーザーに求める
        if (PurchaseIAB.Instance.GetQueue() > 0)
        {
            MessageReceiveDialog.Show(SystemSettings.Words.Descriptions.GEM_SHOP_PROCESS_QUEUE,
                                      OnGotAndroidQueue,
                                      true, false, false);
        }

        System.DateTime tBaseDate = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
        // ageDialogCloseDate is read as milliseconds since 1970-01-01, the same base used for the
        // current time on the next line.
        System.DateTime tBeforeDate = tBaseDate.AddMilliseconds((double)UserFreeData.freeData.ageDialogCloseDate);
        System.DateTime tNowDate = tBaseDate.AddMilliseconds(APIBase.GetEpochMills());

        // Both instants get the same 9-hour shift, which moves where the day boundary falls before
        // the Day values are compared.
        tBeforeDate = tBeforeDate.AddHours(9.0);
        tNowDate = tNowDate.AddHours(9.0);

        // Only Day is compared, so a close time on the 5th and a current time on the 5th of a
        // later month count as the same day. The dialog appears only for ageType 0, 1 or 2.
        if (tBeforeDate.Day != tNowDate.Day && (UserFreeData.freeData.ageType == 0 || UserFreeData.freeData.ageType == 1 || UserFreeData.freeData.ageType == 2))
        {
            AgeVerificationDialog.Show();
        }
    }

    /// <summary>
    /// 起動時、Storeに持っているキューをiOSに処理してもらう
    /// </summary>
    private void OnGotIOSQueue()
    {
        PurchaseStoreKit.Instance.ProcessQueue();
    }

    /// <summary>
    /// 起動時、Storeに持っているキューをAndroidに処理してもらう
    /// </summary>
    private void OnGotAndroidQueue()
    {
        PurchaseIAB.Instance.ProcessQueue();
    }

    /// <summary>
    /// Android は起動後、IAB.Prepareが必要だが、それがタイムアウトになった場合のハンドラ
    /// </summary>
    /// <param name="iTimer"></param>
    private void OnTimeoutGetAndroidPrepare(UITimerController.TIMER iTimer)
    {
        // Forwarding null sends the timeout down the same error path as a failed prepare: the
        // scene backs out and shows the product error dialog.
        if (isWaitAndroidPrepare)
        {
            APIDisabler.Instance.Hide();
            // 処理失敗として処理
            OnPurchasePrepared(null);
        }
    }

    //-----------------      Purchase系     ------------------------

    /// <summary>
    /// PurchaseIAB.Prepared のハンドラ
    /// </summary>
    /// <param name="obj"></param>
    public void OnPurchasePrepared(object obj)
    {
        NetLog.Log.d("GemShopScene.OnPurchasePrepared");
        if (isWaitAndroidPrepare)
        {
            isWaitAndroidPrepare = false;
        }

        // On a null result the method returns before DecWaitInitializeCount, and leaves through
        // OnPressBack instead.
        if (obj == null)
        {
            // エラー対応
            OnPressBack();
            MessageReceiveDialog.Show(SystemSettings.Parameters.IAB_PRODUCTERROR, null, true, false, false);
            return;
        }

        List<IxsavelProductList.Product> productList = obj as List<IxsavelProductList.Product>;

        int i;
        // Any rows already built, for example from the cached list, are destroyed first, so the
        // list is never shown twice.
        if (unitList.Count > 0)
        {
            for (i = 0; i < unitList.Count; i++)
            {
                Destroy(unitList[i]);
            }
            unitList.Clear();
        }

        int tAddedCount = InitializeGemUnits(productList);

        // Enable
        APIDisabler.Instance.Hide();

        content.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 160 * tAddedCount + 20);

        // This matches the IncWaitInitializeCount(1) in PreInitialize's prepare branch.
        DecWaitInitializeCount(1);
    }

    /// <summary>
    /// ジェムユニットを作り、リストに加えるのと、アイテムとして含まれていないジェムの数を数える
    /// </summary>
    /// <param name="iList"></param>
    private int InitializeGemUnits(List<IxsavelProductList.Product> iList)
    {
        // tCount counts only the rows actually created, so skipped products leave no gap: the n-th
        // shown row sits at y = -160*n.
        int tCount = 0;

        foreach (IxsavelProductList.Product tProduct in iList)
        {
            // アイテムとしてすでにジェムが含まれている場合は表示を弾く
            if (PackageMaster.GetIsExistProduct(tProduct.productId)) continue;

            // Products that PackageMaster reports as existing are skipped above; for example, 5
            // products with 2 skipped give 3 rows and a return value of 3.
            GameObject tGemUnit = Instantiate(gemUnitPrefab);
            tGemUnit.transform.SetParent(content.transform);
            tGemUnit.transform.localPosition = new Vector3(0, -160 * tCount, 0);
            tGemUnit.transform.localScale = Vector3.one;
            tGemUnit.GetComponent<GemUnit>().Initialize(tProduct);

            unitList.Add(tGemUnit);

            ++tCount;
        }
        return tCount;
    }


    // 購入キャンセル時のハンドラ
    void OnPurchaseCancelled()
    {
        Disabler.Instance.Hide();
        NetLog.Log.d("GemShopScene.OnPurchaseCancelled");
        MessageReceiveDialog.Show(SystemSettings.Words.Descriptions.PURCHASE_CANCELLED, null, true, false, false);
    }

    // 購入成功時のハンドラ
    void OnPurchaseSuccessful(object paidGem)
    {
        Disabler.Instance.Hide();
        NetLog.Log.d("GemShopScene.OnPurchaseSuccessful");

        // The product id is read from APIPaymentCheck, not from this scene, while the price comes
        // from SetSelectedGemPrice.
        IGAWorks.Buy(APIPaymentCheck.productId);
		FabricManager.Buy(SelectedGemPrice, APIPaymentCheck.productId);
		
        // ヘッダのジェム数を更新
        HeaderAndFooter.Instance.Header.Initialize();
        MessageReceiveDialog.Show(SystemSettings.Words.Descriptions.PURCHASE_SUCCESSFUL, null, true, false, false);

        // ここでもう一度Prepareをしておくと、Androidだと購入後、Prepare Errorが発生しても、この後の成功ハンドラが呼ばれない
        PurchaseIAB.Instance.Prepare(gameObject);

        // ダイアログ表示
        APIInfo.Exec(this);
    }

    // 購入失敗時のハンドラ
    void OnPurchaseError(object errorCode)
    {
        // Unlike the cancelled and failed handlers, this one shows no dialog.
        Disabler.Instance.Hide();
        NetLog.Log.d("GemShopScene.OnPurchaseError");
    }

    /// <summary>
    /// PurchaseIAB.Prepared が失敗した場合のハンドラ
    /// </summary>
    /// <param name="errorCode"></param>
    public void OnPreparedFaild(object errorCode)
    {
        // Both blockers are hidden, because a prepare can start while either one is shown.
        Disabler.Instance.Hide();
        APIDisabler.Instance.Hide();
        NetLog.Log.d("GemShopScene.OnPreparedFaild");
    }

    /// <summary>
    /// 購入が別の原因で失敗した場合のハンドラ 
    ///    Android使用？
    /// </summary>
    /// <param name="errorCode"></param>
    public void OnPurchaseFailed(object errorCode)
    {
        Disabler.Instance.Hide();
        NetLog.Log.d("GemShopScene.OnPurchaseFailed");
        MessageReceiveDialog.Show(SystemSettings.Words.Descriptions.PURCHASE_FAILED, null, true, false, false);
    }

    /// <summary>
    /// Initialize でエラーが発生したときのハンドラ
    /// 商品リストが取得できないとかAPIDisableは早いのでたかが通信だけで解除。
    /// </summary>
    public void OnPurchasePreparedError()
    {
        Disabler.Instance.Hide();
        APIDisabler.Instance.Hide();
        NetLog.Log.d("GemShopScene.OnPurchasePreparedError");
        MessageReceiveDialog.Show(SystemSettings.Words.Descriptions.PREPARED_FAILD, null, true, false, false);
    }

    //============================================================

    //-----------------      Button系     ------------------------

    public void OnPressRule1()
    {
        LongTextDialog.Show("資金決済法に基づく表記", SettlementData.settlement, null, 0, false, false);
    }

    public void OnPressRule2()
    {
        LongTextDialog.Show("特定商取引に基づく表記", CommercialData.commercial, null, 0, false, false);
    }

    /// <summary>
    /// 選択されたジェムの値段登録
    /// GemUnitから呼
    /// </summary>
    /// <param name="iPrice">値段</param>
    public void SetSelectedGemPrice(int iPrice)
    {
        // No range check is done here; the value is passed to FabricManager.Buy unchanged.
        SelectedGemPrice = iPrice;
    }


    //============================================================

    public void APIEventHandler(APIBase iSender, bool iSuccess)
    {
    }

    //-----------------      Button     ------------------------

    public void OnPressPackage()
    {
        // パッケージシーンを表示
        PackageScene.Show(false);
    }

	//============================================================
}
