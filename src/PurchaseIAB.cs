/*
 * Runs in-app purchases through the Prime31 GoogleIAB plugin, with a game server confirming each
 * step through API calls whose results all come back to APIEventHandler. Prepare asks the server
 * for products, then queries the store inventory and reports the products whose store price
 * matches the local list. A purchase goes payment check, store purchase, server purchase call,
 * then consume. currentPurchase_ carries the transaction map through these callbacks until
 * FinishTransaction clears it. Purchases the store still holds at inventory time land in queue_
 * and are replayed one at a time through ProcessQueue.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31;

public class PurchaseIAB : IxsavelPurchase, APIBase.IAPIBaseEventHandler
{
    /// <summary>
    /// Response codes for the response argument of purchaseFailedEvent; only USER_CANCELLED is
    /// compared, to choose between the cancelled and failed paths.
    /// </summary>
    private const int ERROR_BASE = -1000;
    private const int REMOTE_EXCEPTION = -1001;
    private const int BAD_RESPONSE = -1002;
    private const int VERIFICATION_FAILED = -1003;
    private const int SEND_INTENT_FAILED = -1004;
    private const int USER_CANCELLED = -1005;
    private const int UNKNOWN_PURCHASE_RESPONSE = -1006;
    private const int MISSING_TOKEN = -1007;
    private const int UNKNOWN_ERROR = -1008;
    private const string PUBLIC_KEY = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

    /// <summary>
    /// Hides the base Instance and is assigned in Start, so it stays null until this component has
    /// started.
    /// </summary>
    public static new PurchaseIAB Instance;

    /// <summary>
    /// Set to null by Prepare; stays null until a successful inventory query rebuilds it.
    /// </summary>
    private List<IxsavelProductList.Product> products_;

    public List<IxsavelProductList.Product> GetProductLists
    {
        get { return products_; }
    }

    /// <summary>
    /// Store purchases still held at the last inventory query; ProcessQueue takes them from the
    /// front, one at a time.
    /// </summary>
    private List<GooglePurchase> queue_;


    private void Start()
    {
        NetLog.Log.d("PurchaseIAB.Start");

        Instance = this;

        initialize();

        NetLog.Log.d("PurchaseIAB.Start Initialized");

        queue_ = new List<GooglePurchase>();
        NetLog.Log.d("PurchaseIAB.Start Initialized queue...", queue_);

        NetLog.Log.d("PurchaseIAB.Start Initialized GoogleIAB.Init");
        GoogleIAB.init(PUBLIC_KEY);
        NetLog.Log.d("PurchaseIAB.Start Initialized GoogleIAB.Init OK");
    }

    /// <summary>
    /// Handlers are attached here and detached in OnDisable, so store callbacks that arrive while
    /// the component is disabled go unhandled.
    /// </summary>
    void OnEnable()
    {
        GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
    }


    void OnDisable()
    {
        // Remove all event handlers
        GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
    }




    void billingSupportedEvent() { NetLog.Log.d("billingSupportedEvent"); }
    void billingNotSupportedEvent(string error) { NetLog.Log.d("billingNotSupportedEvent: " + error); }
    /// <summary>
    /// Builds the product list in the order of IxsavelProductList.productList, keeping an entry
    /// only when a SKU with the same id also has the same price; an entry whose id matches but
    /// whose price differs is left out.
    /// </summary>
    void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        NetLog.Log.d(string.Format("queryInventorySucceededEvent. total purchases: {0}, total skus: {1}", purchases.Count, skus.Count));

        this.products_ = new List<IxsavelProductList.Product>();

        for (int i = 0; i < IxsavelProductList.productList.Length; ++i)
        {
            foreach (var sku in skus)
            {
                if (IxsavelProductList.productList[i].productId == sku.productId)
                {
                    NetLog.Log.d("SkuTitle:" + sku.title + " SkuProduct:" + sku.productId + " ProductListProductId:" + IxsavelProductList.productList[i].productId + " SkuPrice:" + sku.price);

                    char yen = '¥';
                    // Strips full-width and half-width yen signs and commas before parsing, so
                    // "¥1,200" becomes "1200" and then 1200; any other leftover character, such as
                    // a decimal point or another currency symbol, makes int.Parse throw a
                    // FormatException.
                    int storePrice = int.Parse(sku.price.Replace("￥", string.Empty).Replace(",", string.Empty).Replace(yen.ToString(), string.Empty));

                    NetLog.Log.d("ProductListPrice:", IxsavelProductList.productList[i].price, "storePrice:", storePrice, (storePrice == IxsavelProductList.productList[i].price));

                    if (storePrice == IxsavelProductList.productList[i].price)
                    {
                        IxsavelProductList.productList[i].price = storePrice;
                        this.products_.Add(IxsavelProductList.productList[i]);

                        break;
                    }

                }
            }
        }

        this.queue_ = purchases;

        NetLog.Log.d("SuccessProductsCount:", products_.Count);

        SendMsg(OnPrepared, this.products_);
    }
    void queryInventoryFailedEvent(string error)
    {
        NetLog.Log.d("queryInventoryFailedEvent: " + error);

        SendMsg(OnPreparedFaild, null);
    }
    void purchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature) { NetLog.Log.d("purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature); }
    /// <summary>
    /// Adds the store's purchase data to the map made in Purchase, sends it to the server, then
    /// hands the map to AddPurchase. Dictionary.Add throws when a key is already present, so the
    /// map must not have been through this handler before.
    /// </summary>
    void purchaseSucceededEvent(GooglePurchase purchase)
    {
        NetLog.Log.d("purchaseSucceededEvent: " + purchase);

        if (this.currentPurchase_ == null)
        {
            return;
        }




        // IxsavelTransactionId must already be in the map from the APIPaymentCheck success;
        // otherwise the indexer throws.
        var map = this.currentPurchase_;
        map.Add("ProductId", purchase.productId);
        map.Add("JSON", purchase.originalJson);
        map.Add("Signature", purchase.signature);

        APIPurchase.Exec(this, long.Parse(map["IxsavelTransactionId"]), map["JSON"], map["Signature"]);
        this.AddPurchase(map);
    }
    /// <summary>
    /// A user cancel only reports the cancel. Any other failure first consumes the product last
    /// stored in APIPaymentCheck.productId, then reports the failure. With a transaction open, the
    /// server is told to abort it with reason 1 for a cancel and 2 otherwise, and the map is
    /// released.
    /// </summary>
    void purchaseFailedEvent(string error, int response)
    {
        NetLog.Log.d("purchaseFailedEvent: " + error + ", response: " + response);
        if (response == USER_CANCELLED)
        {
            SendMsg(OnPurchaseCancelled, error);
        }
        else
        {
            GoogleIAB.consumeProduct(APIPaymentCheck.productId);

            SendMsg(OnPurchaseFailed, error);
        }

        if (this.currentPurchase_ != null)
        {
            APIAbortTransaction.Exec(this, long.Parse(this.currentPurchase_["IxsavelTransactionId"]), (response == USER_CANCELLED) ? 1 : 2, error);
            this.FinishTransaction(this.currentPurchase_);
        }
    }
    /// <summary>
    /// Last step of a successful purchase: the listener receives APIPurchase.totalGem and the
    /// transaction map is released.
    /// </summary>
    void consumePurchaseSucceededEvent(GooglePurchase purchase)
    {
        NetLog.Log.d("consumePurchaseSucceededEvent: " + purchase + " " + this.currentPurchase_);
        if (this.currentPurchase_ == null)
        {
            return;
        }


        SendMsg(OnPurchaseSuccessful, APIPurchase.totalGem);


        this.FinishTransaction(this.currentPurchase_);
    }
    /// <summary>
    /// The transaction is released even though the consume failed; with no open transaction this
    /// passes null to FinishTransaction.
    /// </summary>
    void consumePurchaseFailedEvent(string error)
    {
        NetLog.Log.d("consumePurchaseFailedEvent: " + error);



        NetLog.Log.d("OnPurchaseFailed 3");
        SendMsg(OnPurchaseFailed, error);


        this.FinishTransaction(this.currentPurchase_);
    }

    /// <summary>
    /// The chain continues in APIEventHandler once APIPaymentProducts succeeds.
    /// </summary>
    override public void Prepare(GameObject listener)
    {
        NetLog.Log.d("PurchaseIAB.Prepare...", listener);

        base.Prepare(listener);

        products_ = null;

        APIPaymentProducts.Exec(this);
    }
    override public int GetQueue()
    {
        return queue_.Count;
    }

    /// <summary>
    /// Returns false while a transaction is open or nothing is queued, so only one queued purchase
    /// runs at a time. A queued purchase with a stored map is re-sent with its saved transaction
    /// id, JSON and signature. One without a stored map gets a new map holding only its product id
    /// and is sent with transaction id 0 and the store's JSON and signature. Either way, the
    /// APIPurchase success path then consumes it.
    /// </summary>
    override public bool ProcessQueue()
    {
        if (currentPurchase_ != null || queue_.Count == 0) { return false; }

        var googlePurchase = queue_[0];
        queue_.Remove(googlePurchase);

        var map = currentPurchase_ = GetPurchaseWithProductId(googlePurchase.productId);

        Disabler.Instance.Show();

        IsRetry = true;

        if (map != null)
        {
            NetLog.Log.d("ProcessQueue (1)");

            APIPurchase.Exec(this, long.Parse(map["IxsavelTransactionId"]), map["JSON"], map["Signature"]);
        }
        else
        {
            NetLog.Log.d("ProcessQueue (2)");
            this.currentPurchase_ = new Dictionary<string, string>();
            this.currentPurchase_.Add("ProductId", googlePurchase.productId);
            APIPurchase.Exec(this, 0, googlePurchase.originalJson, googlePurchase.signature);
        }

        return true;
    }

    /// <summary>
    /// Clearing currentPurchase_ lets ProcessQueue and the store callbacks start a new transaction.
    /// </summary>
    private void FinishTransaction(Dictionary<string, string> p = null)
    {
        RemovePurchase(p);
        currentPurchase_ = null;
    }

    /// <summary>
    /// Starts with an empty transaction map and a server payment check; the store purchase is
    /// requested only after that check succeeds. The campaign id comes from the last list entry
    /// with this product id, or is 0 when none matches.
    /// </summary>
    override public bool Purchase(string productIdentifier)
    {
        NetLog.Log.d("Purchase");

        Disabler.Instance.Show();

        this.currentPurchase_ = new Dictionary<string, string>();

        var campaignId = 0;
        for (int i = 0; i < IxsavelProductList.productList.Length; i++)
        {
            if (productIdentifier == IxsavelProductList.productList[i].productId)
            {
                campaignId = IxsavelProductList.productList[i].campaignId;
            }
        }

        APIPaymentCheck.Exec(this, productIdentifier, campaignId);

        return true;
    }

    public void APIEventHandler(APIBase iSender, bool iSuccess)
    {
        // IsRetry is set by ProcessQueue, whose Disabler is hidden here whenever the server
        // answers.
        if (IsRetry)
        {
            Disabler.Instance.Hide();
        }

        if (!iSuccess)
        {
            // For these four error codes, the product of the open transaction is consumed on the
            // store.
            if (iSender.ErrorCode == 10035 ||
                iSender.ErrorCode == 10065 ||
                iSender.ErrorCode == 10073 ||
                iSender.ErrorCode == 10081)
            {
                if (currentPurchase_ != null)
                {
                    var map = currentPurchase_;
                    NetLog.Log.d("10035 Error consume product: " + map["ProductId"]);
                    GoogleIAB.consumeProduct(map["ProductId"]);
                }
            }

            IsRetry = false;
        }

        if (iSuccess)
        {
            NetLog.Log.d("AppPurchase.APIEventHandler sender = ", iSender, ", success = ", iSuccess);

            // Only a VERSION_CODE of 0 continues the purchase flow; any other value closes
            // whichever gem shop is open and offers the update link.
            if (APIBase.VERSION_CODE == 0)
            {
                if (iSender is APIPaymentProducts)
                {
                    string[] productIdentifiers = new string[IxsavelProductList.productList.Length];

                    for (int i = 0; i < IxsavelProductList.productList.Length; i++)
                    {
                        productIdentifiers[i] = IxsavelProductList.productList[i].productId;
                    }

                    NetLog.Log.d("preparing to request product data");

                    // Send product information requests
                    GoogleIAB.queryInventory(productIdentifiers);
                }
                else if (iSender is APIPaymentCheck)
                {
                    if (this.currentPurchase_ != null)
                    {
                        var map = this.currentPurchase_;
                        // Add throws if the map already holds a transaction id, so this expects
                        // the fresh map made in Purchase.
                        map.Add("IxsavelTransactionId", APIPaymentCheck.transactionId.ToString());

                        // If a map for this product is already stored, it replaces the current one
                        // and is re-sent to the server instead of buying again, which drops the
                        // transaction id just added.
                        var checkMap = GetPurchaseWithProductId(APIPaymentCheck.productId);
                        if (checkMap == null)
                        {
                            NetLog.Log.d("preparing to purchase product: " + APIPaymentCheck.productId);

                            // Send purchase request
                            GoogleIAB.purchaseProduct(APIPaymentCheck.productId);
                        }
                        else
                        {
                            map = this.currentPurchase_ = checkMap;
                            APIPurchase.Exec(this, long.Parse(map["IxsavelTransactionId"]), map["JSON"], map["Signature"]);
                        }
                    }
                }
                else if (iSender is APIPurchase)
                {
                    if(this.currentPurchase_ != null)
                    {
                        var map = currentPurchase_;
                        NetLog.Log.d("preparing to consume product: " + map["ProductId"]);

                        // Consuming on the store leads to consumePurchaseSucceededEvent, which
                        // completes the transaction; the product id is also stored where
                        // purchaseFailedEvent reads it.
                        GoogleIAB.consumeProduct(map["ProductId"]);
                        APIPaymentCheck.productId = map["ProductId"];
                    }
                }
                else if (iSender is APIAbortTransaction)
                {

                }
            }
            else
            {
                if (GemShopScene.Instance != null)
                {
                    GemShopScene.Instance.OnPressBack();
                }
                else if (GemShopDialog.Instance != null)
                {
                    GemShopDialog.Instance.OnPressBack();
                }

                QueryDialog.Show(SystemSettings.Words.Descriptions.ARBITARY_APP_UPDATE_GEM_SHOP,
                                delegate(bool iPositive)
                                {
                                    if (iPositive)
                                    {
                                        Application.OpenURL(URLs.GetVerUpURL());
                                    }

                                },
                                true,
                                true,
                                false,
                                false,
                                false,
                                    string.Empty,
                                    string.Empty);
            }
        }
    }
}
