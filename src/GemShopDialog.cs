/*
 * Lists the gem products on sale and handles the store's purchase results. PreInitialize builds
 * one unit per product from the list PurchaseIAB already holds. If that list is empty, it raises
 * the initialize wait count, shows a blocking overlay, starts a timeout and asks PurchaseIAB to
 * prepare. OnPurchasePrepared then rebuilds the units from the delivered list, or closes the shop
 * if it gets null from the timeout. Initialize runs its body once: it reveals the rule buttons,
 * offers to process queued purchases and may show the age check. The purchase handlers hide the
 * loading overlays and show a result message. A successful purchase also refreshes the header and
 * prepares the product list again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class GemShopDialog : BaseDialog, APIBase.IAPIBaseEventHandler
{
    [SerializeField]
    private GameObject gemUnitPrefab;
    [SerializeField]
    private GameObject content;
    [SerializeField]
    private GameObject[] ruleButton;
    /// <summary>
    /// Set through SetSelectedGemPrice before a purchase, and reported together with the product id
    /// when the purchase succeeds.
    /// </summary>
    private int SelectedGemPrice;
    /// <summary>
    /// Holds the unit objects that were created, so that a later OnPurchasePrepared can destroy
    /// them before it builds new ones.
    /// </summary>
    private List<GameObject> unitList = new List<GameObject>();
    /// <summary>
    /// True only between the start of the prepare wait and its first result; the timeout acts only
    /// while it is still true.
    /// </summary>
    private bool isWaitAndroidPrepare;
    /// <summary>
    /// Reset in PreInitialize so that Initialize runs its body once after each PreInitialize.
    /// </summary>
    private Boolean isInitialized;

    /// <summary>
    /// Points at the most recently awakened shop dialog and is never cleared here.
    /// </summary>
    public static GemShopDialog Instance { get; private set; }

    public void Awake()
    {
        Instance = this;
    }

    public static void Show()
    {
        NetLog.Log.d("DeckInfoDialog.Show");


        GameObject obj = Instantiate(Resources.Load("Prefabs/UI/Dialog/GemShopDialog")) as GameObject;
        DialogManager.Instance.Show(obj, true, null, 0, true, false);
    }

    public override void PreInitialize()
    {
        NetLog.Log.d("GemShopDialog.PreInitialize");

        isWaitAndroidPrepare = false;
        isInitialized = false;

        unitList.Clear();
        // The rule buttons stay hidden until Initialize shows them.
        for (int i = 0; i < ruleButton.Length; i++)
        {
            ruleButton[i].SetActive(false);
        }

        // 商品情報受信
        NetLog.Log.d("GemShopDialog.PreInitialize GetProductList");
        List<IxsavelProductList.Product> list = new List<IxsavelProductList.Product>();
        list = PurchaseIAB.Instance.GetProductLists;
        NetLog.Log.d("GemShopDialog.PreInitialize GetProductList OK list:", list);

        // 商品情報が取得できている
        if (list != null && list.Count > 0)
        {

            NetLog.Log.d("GemShopDialog.PreInitialize SetListener");
            // Registers this dialog's GameObject to receive the purchase handlers below.
            PurchaseIAB.Instance.SetListener(gameObject);
            NetLog.Log.d("GemShopDialog.PreInitialize SetListener OK");
            // 商品表示に追加
            NetLog.Log.d("GemShopDialog.PreInitialize ProductList Initialize");
            int count = InitializeGemUnits(list);
            NetLog.Log.d("GemShopDialog.PreInitialize ProductList Initialize OK");
            // Content height is 160 per unit plus 20, which matches the 160 spacing used in
            // InitializeGemUnits. For example, 3 units give a height of 500.
            content.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 160 * count + 20);

        }
        else
        {
            // 商品情報なし
            // GooglePlayへの接続中で商品情報にアクセスしないとだめなようだ

            // Prepared時呼ぶまで初期化しないようにしておく
            IncWaitInitializeCount();


            /* wait を始める */
            isWaitAndroidPrepare = true;
            // The wait count raised just above holds initialization back. When IAB_TIMEOUT passes,
            // OnTimeoutGetAndroidPrepare sends a null result if no list has arrived yet.
            UITimerController.Instance.AddTimer(SystemSettings.Parameters.IAB_TIMEOUT, OnTimeoutGetAndroidPrepare, gameObject);
            PurchaseIAB.Instance.Prepare(gameObject);

            // Blocks input while the store prepares; both the timeout path and OnPurchasePrepared
            // hide it again.
            APIDisabler.Instance.Show(false, true);

        }
    }

    public override void Initialize()
    {
        // A second call after the first does nothing until PreInitialize resets the flag.
        if (isInitialized)
            return;
        else
            isInitialized = true;



        for (int i = 0; i < ruleButton.Length; i++)
        {
            ruleButton[i].SetActive(true);
        }

        APIDisabler.Instance.Hide();
        Disabler.Instance.Hide();


        //未処理分があるか調べる
        String processMessage = SystemSettings.Words.Descriptions.GEM_SHOP_PROCESS_QUEUE;

        // If the store still has unprocessed purchases, the player is asked whether to process
        // them through androidGetQueue.
        if (PurchaseIAB.Instance.GetQueue() > 0)
        {
            MessageReceiveDialog.Show(processMessage, androidGetQueue, true, false, false);
        }

        //ageWindowを表示しているかの確認
        // 日付を取得
        System.DateTime baseDate = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
        // Both the saved close time and the current time are milliseconds counted from 1970-01-01.
        System.DateTime getTime = baseDate.AddMilliseconds(UserFreeData.freeData.ageDialogCloseDate);
        System.DateTime todayDate = baseDate.AddMilliseconds(APIBase.GetEpochMills());

        // ローカルタイムに変換
        getTime = getTime.AddHours(9.0f);
        // Both values get the same 9-hour shift before their day-of-month is compared.
        todayDate = todayDate.AddHours(9.0f);

        // Only the day-of-month is compared. When it differs from the day the age dialog was last
        // closed, and the age type is NONE, AGE_1 or AGE_2, the age dialog is shown again.
        if (getTime.Day != todayDate.Day)
        {
            if (UserFreeData.freeData.ageType == (int)UserFreeData.AgeType.NONE ||
                UserFreeData.freeData.ageType == (int)UserFreeData.AgeType.AGE_1 ||
                UserFreeData.freeData.ageType == (int)UserFreeData.AgeType.AGE_2)
            {
                AgeVerificationDialog.Show();
            }
        }
    }

    private void iOSGetQueue()
    {

        PurchaseStoreKit.Instance.ProcessQueue();
    }

    private void androidGetQueue()
    {
        PurchaseIAB.Instance.ProcessQueue();
    }

    /***** wait 処理 *****/

    private void OnTimeoutGetAndroidPrepare(UITimerController.TIMER iTimer)
    {

        // A timer that fires after the product list has already arrived is ignored.
        if (isWaitAndroidPrepare)
        {
            APIDisabler.Instance.Hide();

            // Passing null makes OnPurchasePrepared treat the timeout as a failure.
            OnPurchasePrepared(null);
        }
    }

    public void OnPurchasePrepared(object obj)
    {
        NetLog.Log.d("GemShopDialog.OnPurchasePrepared");

        if (isWaitAndroidPrepare)
            // wait 終了
            isWaitAndroidPrepare = false;


        // With no product list, the shop closes itself and shows the product error message.
        if (obj == null)
        {
            OnPressBack();

            MessageReceiveDialog.Show(SystemSettings.Parameters.IAB_PRODUCTERROR, null, true, false, false);
            return;
        }

        List<IxsavelProductList.Product> list = obj as List<IxsavelProductList.Product>;

        // 商品表示に追加
        if (unitList.Count > 0)
        {
            for (int i = 0; i < unitList.Count; i++)
            {
                Destroy(unitList[i]);
            }
            unitList.Clear();
        }
        int count = InitializeGemUnits(list);
        APIDisabler.Instance.Hide();



        /*良く分からないけど、サイズ予め設定しておくと崩れない
         * 
         * もともと高さは計算して0にしておいた
         */

        content.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 160 * count + 20);

        // Lowers the wait count raised by IncWaitInitializeCount.
        DecWaitInitializeCount();
    }

    /// <summary>
    /// Creates one unit for each product that PackageMaster does not know, placed 160 units lower
    /// than the previous one, and returns how many it created. For example, with 4 products where 1
    /// is a known package, units go to y 0, -160 and -320, and the method returns 3.
    /// </summary>
    private int InitializeGemUnits(List<IxsavelProductList.Product> iList)
    {
        int count = 0;

        foreach (var item in iList)
        {
            if (PackageMaster.GetIsExistProduct(item.productId))
            {
                continue;
            }

            GameObject unit = Instantiate(gemUnitPrefab);

            unit.transform.SetParent(content.transform);
            unit.transform.localPosition = new Vector3(0, -160 * count, 0);
            unit.transform.localScale = Vector3.one;
            unit.GetComponent<GemUnit>().Initialize(item);
            unitList.Add(unit);
            count++;


        }
        return count;
    }

    void OnPurchaseCancelled()
    {
        //読み込みを閉じる
        Disabler.Instance.Hide();
        NetLog.Log.d("GemShopDialog.OnPurchaseCancelled");
        MessageReceiveDialog.Show(SystemSettings.Words.Descriptions.PURCHASE_CANCELLED, null, true, false, false);
    }

    void OnPurchaseSuccessful(object paidGem)
    {
        // 購入成功時
        // 読み込みを閉じる
        Disabler.Instance.Hide();
        NetLog.Log.d("GemShopDialog.OnPurchaseSuccessful");
        IGAWorks.Buy(APIPaymentCheck.productId);
        FabricManager.Buy(SelectedGemPrice, APIPaymentCheck.productId);
        HeaderAndFooter.Instance.Header.Initialize();
        MessageReceiveDialog.Show(SystemSettings.Words.Descriptions.PURCHASE_SUCCESSFUL, null, true, false, false);
        // Asks for the product list again; OnPurchasePrepared then replaces the shown units.
        PurchaseIAB.Instance.Prepare(gameObject);

        // When a GameManager instance exists, its retry confirmation dialog is hidden and shown
        // again.
        if (GameManager.Instance != null)
        {
            GameManager.Instance.HideAndShowRetryConfirmDialog();
        }

        APIInfo.Exec(this);
    }

    void OnPurchaseError(object errorCode)
    {
        // 購入エラー時
        // 読み込みを閉じる
        Disabler.Instance.Hide();
        NetLog.Log.d("GemShopDialog.OnPurchaseError");

    }

    public void OnPreparedFaild(object errorCode)
    {
        Disabler.Instance.Hide();
        APIDisabler.Instance.Hide();
        NetLog.Log.d("GemShopDialog.OnPreparedFaild");
    }

    public void OnPurchaseFailed(object errorCode)
    {
        //読み込みを閉じる
        Disabler.Instance.Hide();
        NetLog.Log.d("GemShopDialog.OnPurchaseFailed");
        MessageReceiveDialog.Show(SystemSettings.Words.Descriptions.PURCHASE_FAILED, null, true, false, false);
    }

    public void OnPurchasePreparedError()
    {
        //読み込みを閉じる
        Disabler.Instance.Hide();
        APIDisabler.Instance.Hide();
        NetLog.Log.d("GemShopDialog.OnPurchasePreparedError");
        MessageReceiveDialog.Show(SystemSettings.Words.Descriptions.PREPARED_FAILD, null, true, false, false);
    }

    public void OnPressRule1()
    {
        LongTextDialog.Show("資金決済法に基づく表記", SettlementData.settlement);
    }

    public void OnPressRule2()
    {
        LongTextDialog.Show("特定商取引に基づく表記", CommercialData.commercial);
    }

    /// <summary>
    /// Must be called before a purchase, so that OnPurchaseSuccessful reports the right price.
    /// </summary>
    public void SetSelectedGemPrice(int iPrice)
    {
        SelectedGemPrice = iPrice;
    }

    public void APIEventHandler(APIBase iSender, bool iSuccess)
    {
    }

}
