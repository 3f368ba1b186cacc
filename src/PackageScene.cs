/*
 * Package shop scene that builds its list of package units one at a time and grants package
 * contents after a purchase. PreInitialize holds initialization open with a wait count and may
 * save reset buy data before ShowPackageList starts a chain. In that chain, each unit's completion
 * callback places the next unit below it and grows the scroll content. After a purchase, OnBought
 * adds the package's non-gem items, records the buy and saves user data, plus accessory data if an
 * accessory was included. It then shows each item in turn in a dialog and redraws the units.
 */
using UnityEngine;
using System.Collections.Generic;

public class PackageScene : BaseScene, APIBase.IAPIBaseEventHandler
{

    public static PackageScene Instance;

    /// <summary>
    /// Top margin in pixels, also used as the starting value of SumHeight.
    /// </summary>
    private const int UNIT_OFFSET_Y = 20;

    [SerializeField]
    private GameObject AttachPackageUnitTarget;

    [SerializeField]
    RectTransform ScrollContent;

    /// <summary>
    /// Price of the last bought package, passed to the purchase analytics call.
    /// </summary>
    private int SelectedGemPrice = 0;

    /// <summary>
    /// InitializeIndex is the next package to build and SumHeight the running content height;
    /// ShowPackageList resets both.
    /// </summary>
    private int InitializeIndex;
    private int SumHeight;
    List<PackageMaster.Package> PackageList;



    #region unity events

    public void Awake()
    {
        Instance = this;
    }

    #endregion

    #region static method

    /// <summary>
    /// シーン生成
    /// </summary>
    /// <param name="iIsDeleteAllScene"></param>
    public static void Show(bool iIsDeleteAllScene = false)
    {

        const string TARGET_SCENE = "PackageScene";
        GameObject prefab;
        GameObject obj;
        PackageScene target;

        prefab = Resources.Load("Prefabs/UI/Scene/" + TARGET_SCENE) as GameObject;
        obj = GameObject.Instantiate(prefab) as GameObject;
        target = obj.GetComponent<PackageScene>();
        target.BaseShow(TARGET_SCENE, iIsDeleteAllScene);
    }

    #endregion

    /// <summary>
    /// 初期化準備
    /// </summary>
    public override void PreInitialize()
    {

        NetLog.Log.d(SceneName + ".PreInitialize");

        Disabler.Instance.Show();

        // Initialization starts with one pending step for the unit list, and a buy-data reset adds
        // a second for the save. Each is released by a matching DecWaitInitializeCount: one in
        // OnSavedUserDataAtInitialize and one when the last unit is built.
        IncWaitInitializeCount();

        bool isBuyReset = MyStatus.status.CheckAndResetBuyData(true);
        if (isBuyReset)
        {
            IncWaitInitializeCount();
            MyStatus.status.UpdateFreeData();
            // In this branch the list is built only from the save callback, after the reset data
            // has been saved.
            APIUserSave.Exec("PackageScene", null, OnSavedUserDataAtInitialize);
        }
        else
        {
            ShowPackageList();
        }
        PurchaseIAB.Instance.SetListener(gameObject);
    }


    private void ShowPackageList()
    {
        NetLog.Log.d("PackageScene.ShowPackageList");

        // Old units are removed first, so a rebuild does not stack on top of earlier ones.
        SGUtils.DestroyChildren(AttachPackageUnitTarget);

        PackageList = PackageMaster.GetShowablePackageList(false);

        InitializeIndex = 0;
        SumHeight = UNIT_OFFSET_Y;

        InitializePackageUnitOne();
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public override void Initialize()
    {

        Disabler.Instance.Hide();

        if (PurchaseIAB.Instance.GetQueue() > 0) {
            MessageReceiveDialog.Show(message: SystemSettings.Words.Descriptions.GEM_SHOP_PROCESS_QUEUE, iDelegate: OnGotAndroidQueue);
        }

        // The stored close time and the current time are both epoch milliseconds, converted to
        // DateTime and shifted by nine hours. The dialog shows again when their day of month
        // differs, and only for age types 0, 1 and 2.
        System.DateTime dt = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
        System.DateTime dialogCloseDate = dt.AddMilliseconds(UserFreeData.freeData.ageDialogCloseDate);
        System.DateTime dateNow = dt.AddMilliseconds(APIBase.GetEpochMills());

        dialogCloseDate = dialogCloseDate.AddHours(9);
        dateNow = dateNow.AddHours(9);

        if (dialogCloseDate.Day != dateNow.Day)
        {
            if (UserFreeData.freeData.ageType == 0 || UserFreeData.freeData.ageType == 1 || UserFreeData.freeData.ageType == 2)
            {
                AgeVerificationDialog.Show();
            }
        }
    }

    private void OnSavedUserDataAtInitialize(bool iSuccess)
    {
        DecWaitInitializeCount();
        ShowPackageList();
    }

    /// <summary>
    /// Returning to this scene redraws the existing units without rebuilding them.
    /// </summary>
    public override void Active()
    {
        RedrawPackageUnits();
    }

    #region network events

    public void APIEventHandler(APIBase iSender, bool iSuccess)
    {

        if (iSuccess)
        {
            if (iSender is APIGachaList)
            {
            }
        }
        else
        {
            Disabler.Instance.Hide();
        }
    }

    #endregion

    #region data operation

    private void InitializePackageUnitOne()
    {
        NetLog.Log.d("PackageScene.InitializePackageUnitOne", InitializeIndex, SumHeight);

        // Units grow downward: heights 100 and 150 place the first unit at y -20 and the second at
        // -120, leaving SumHeight at 270.
        Vector3 iOffset = new Vector3(0, -SumHeight, 0);
        PackageUnit.Initialize(AttachPackageUnitTarget.transform, iOffset, PackageList[InitializeIndex], OnInitializedPackageUnit);
    }

    private void OnInitializedPackageUnit(int iHeight)
    {
        NetLog.Log.d("PackageScene.OnInitializedPackageUnit", InitializeIndex, PackageList.Count);

        InitializeIndex++;
        SumHeight += iHeight;

        // The content width stays 720; only its height follows the units added so far.
        ScrollContent.sizeDelta = new Vector2(720, SumHeight);

        // After the last unit, the wait count is released instead of chaining another call.
        if (InitializeIndex >= PackageList.Count)
        {
            DecWaitInitializeCount();
        }
        else
        {
            InitializePackageUnitOne();
        }
    }

    private void RedrawPackageUnits()
    {
        PackageUnit[] units = AttachPackageUnitTarget.transform.GetComponentsInChildren<PackageUnit>();
        foreach(PackageUnit unit in units)
        {
            unit.Redraw();
        }
    }

    #endregion

    #region callbacks
    // キューがあるとき
    void OnGotIOSQueue()
    {
        PurchaseStoreKit.Instance.ProcessQueue();
    }

    void OnGotAndroidQueue()
    {
        PurchaseIAB.Instance.ProcessQueue();
    }

    // 購入キャンセル
    void OnPurchaseCancelled()
    {
        Disabler.Instance.Hide();
        NetLog.Log.d("PackageScene.OnPurchaseCancelled");
        MessageReceiveDialog.Show(SystemSettings.Words.Descriptions.PURCHASE_CANCELLED);
    }

    // 購入成功
    void OnPurchaseSuccessful(object paidGem)
    {
        Disabler.Instance.Hide();
        NetLog.Log.d("PackageScene.OnPurchaseSuccessful");
        IGAWorks.Buy(APIPaymentCheck.productId);
        FabricManager.Buy(SelectedGemPrice, APIPaymentCheck.productId);
        HeaderAndFooter.Instance.Header.Initialize();
        PurchaseIAB.Instance.Prepare(gameObject);
        OnBought();
    }

    public void OnBought()
    {
        // The package is looked up from the product id kept by the payment check; an unknown id
        // does nothing.
        PackageMaster.Package pkg = PackageMaster.GetPackageByProductId(APIPaymentCheck.productId);
        if (pkg != null) {
            PackageScene.Instance.SetSelectedGemPrice(pkg.price);
            IsSaveAccessory = false;
            for (int i = 0; i < pkg.items.Length; i++) {
                // Gem items are skipped here, and every other item is added to the status before
                // the single user save below.
                if (pkg.items[i].type != Types.ITEMTYPE_GEM) {
                    MyStatus.status.AddItem(pkg.items[i], false);
                }
                // Any accessory sets IsSaveAccessory, so OnSavedUserData runs a second save for
                // accessory data.
                if (pkg.items[i].type == Types.ITEMTYPE_ACCESSORY) {
                    IsSaveAccessory = true;
                }
            }

            MyStatus.status.SetPackageBuyData(pkg.id);

            Disabler.Instance.Show();
            MyStatus.status.UpdateFreeData();
            APIUserSave.Exec("PackageScene", this, OnSavedUserData);
        }
    }

    bool IsSaveAccessory = false;

    /// <summary>
    /// This runs the same way whether the user save succeeded or failed.
    /// </summary>
    void OnSavedUserData(bool iSuccess)
    {
        if (IsSaveAccessory)
        {
            UserAccessoryData.Instance.SaveAccessoryData(OnSaveAccessoryData);
        }
        else
        {
            OnSavedAll();
        }
    }

    void OnSaveAccessoryData()
    {
        OnSavedAll();

    }

    void OnSavedAll()
    {
        Disabler.Instance.Hide();
        // Items, gems included, are shown one dialog at a time. Each dialog's close callback
        // advances the index, and the units are redrawn after the last one.
        ShowGotItemsIndex = 0;
        ShowGotItem();
    }

    int ShowGotItemsIndex = 0;

    private void ShowGotItem()
    {
        PackageMaster.Package pkg = PackageMaster.GetPackageByProductId(APIPaymentCheck.productId);
        GotItemDialog.Show(pkg.items[ShowGotItemsIndex], OnShownGotItemOne);
    }

    private void OnShownGotItemOne()
    {
        PackageMaster.Package pkg = PackageMaster.GetPackageByProductId(APIPaymentCheck.productId);
        ShowGotItemsIndex++;
        if (ShowGotItemsIndex < pkg.items.Length)
        {
            ShowGotItem();
        }
        else
        {
            RedrawPackageUnits();
        }
    }

    // 購入失敗
    void OnPurchaseError(object errorCode)
    {
        Disabler.Instance.Hide();
        NetLog.Log.d("PackageScene.OnPurchaseError");
    }

    public void OnPreparedFaild(object errorCode)
    {
        // Prepare failures also hide the API blocker, which the purchase callbacks above do not.
        Disabler.Instance.Hide();
        APIDisabler.Instance.Hide();
        NetLog.Log.d("PackageScene.OnPreparedFaild");
    }

    public void OnPurchaseFailed(object errorCode)
    {
        Disabler.Instance.Hide();
        NetLog.Log.d("PackageScene.OnPurchaseFailed");
        MessageReceiveDialog.Show(SystemSettings.Words.Descriptions.PURCHASE_FAILED);
    }

    public void OnPurchasePreparedError()
    {
        Disabler.Instance.Hide();
        APIDisabler.Instance.Hide();
        NetLog.Log.d("PackageScene.OnPurchasePreparedError");
        MessageReceiveDialog.Show(SystemSettings.Words.Descriptions.PREPARED_FAILD);
    }

    #endregion

    public void OnPressRule1()
    {
        LongTextDialog.Show("資金決済法に基づく表記", SettlementData.settlement);
    }

    public void OnPressRule2()
    {
        LongTextDialog.Show("特定商取引に基づく表記", CommercialData.commercial);
    }

    public void SetSelectedGemPrice(int iPrice)
    {
        SelectedGemPrice = iPrice;
    }
}
