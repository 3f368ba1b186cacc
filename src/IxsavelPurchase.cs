/*
 * Keeps a list of pending purchase records, each a string dictionary with fields such as
 * ProductId, TransactionId and IxsavelTransactionId. The list is stored as JSON in PlayerPrefs
 * under one key and reloaded when initialize runs. AddPurchase and RemovePurchase rewrite the
 * whole stored list on every change. Outcomes reach a listener object through SendMsg, using the
 * message-name constants. The purchase entry points are virtual, and in this class they do
 * nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

public class IxsavelPurchase : MonoBehaviour
{
    /// <summary>
    /// Method names delivered through Unity SendMessage, so a receiver needs a method with exactly
    /// this name.
    /// </summary>
    public const string OnPrepared = "OnPurchasePrepared";
    public const string OnPurchaseFailed = "OnPurchaseFailed";
    public const string OnPurchaseCancelled = "OnPurchaseCancelled";
    public const string OnPurchaseSuccessful = "OnPurchaseSuccessful";
    public const string OnError = "OnPurchaseError";
    public const string OnPreparedFaild = "OnPurchasePreparedError";
    /// <summary>
    /// Used both as the PlayerPrefs key and as the single top-level field of the stored JSON
    /// object, giving {"Purchases":[...]}.
    /// </summary>
    private const string KEY = "Purchases";

    private List<Dictionary<string, string>> purchaseItems_;
    private GameObject listener_;

    /// <summary>
    /// Reset by initialize; not read anywhere else in this class.
    /// </summary>
    protected Dictionary<string, string> currentPurchase_;
    protected bool IsRetry;


    /// <summary>
    /// Must run before AddPurchase: until then purchaseItems_ is null, the lookups return null and
    /// the list Add throws. The empty list created here is replaced at once by the one
    /// LoadPurchaseItems builds.
    /// </summary>
    protected void initialize()
    {
        IsRetry = false;
        currentPurchase_ = null;
        purchaseItems_ = new List<Dictionary<string, string>>();
        LoadPurchaseItems();
    }

    public void SetListener(GameObject listener)
    {
        NetLog.Log.d("IxsavelPurchase.SetListener...", listener);
        this.listener_ = listener;
    }

    /// <summary>
    /// Base version only stores the listener, as SetListener does, and sends no OnPrepared message.
    /// </summary>
    public virtual void Prepare(GameObject listener)
    {
        NetLog.Log.d("IxsavelPurchase.Prepare...", listener);
        this.listener_ = listener;
    }
    
    /// <summary>
    /// Base version reports success without starting any purchase.
    /// </summary>
    public virtual bool Purchase(string productIdentifier)
    {
        return true;
    }

    // キューの要素数を返す
    public virtual int GetQueue()
    {
        return 0;
    }

    // 要素処理
    public virtual bool ProcessQueue()
    {
        return false;
    }

    /// <summary>
    /// Delivers msg through Unity SendMessage to the listener set by SetListener or Prepare. With
    /// no listener it falls back to the open GemShopDialog, and the message is dropped silently if
    /// neither exists.
    /// </summary>
    protected void SendMsg(string msg, object obj = null)
    {
        NetLog.Log.d("IxsavelPurchase SendMsg...", msg, obj, listener_);
        if (this.listener_ == null)
        {
            if (GemShopDialog.Instance != null)
            {
                GemShopDialog.Instance.gameObject.SendMessage(msg, obj);
            }
            return;
        }
        this.listener_.SendMessage(msg, obj);

    }

    /// <summary>
    /// Replaces the in-memory list even when nothing is stored, so missing or unparsable JSON
    /// leaves an empty list. Only the six known fields are copied. Entries that are not JSON
    /// objects are skipped, and a field whose value is not a string is stored as null.
    /// </summary>
    protected List<Dictionary<string, string>> LoadPurchaseItems()
    {
        purchaseItems_ = new List<Dictionary<string, string>>();
        if (PlayerPrefs.HasKey(KEY))
        {
            string str = PlayerPrefs.GetString(KEY);
            var json = Json.Deserialize(str) as Dictionary<string, object>;
            if (json != null && json.ContainsKey(KEY))
            {
                var members = json[KEY] as List<object>;
                if (members != null)
                {
                    Dictionary<string, string> item;
                    foreach (object obj in members)
                    {
                        var member = obj as Dictionary<string, object>;
                        if (member != null)
                        {
                            item = new Dictionary<string, string>();
                            if (member.ContainsKey("ProductId"))
                            {
                                item.Add("ProductId", member["ProductId"] as string);
                            }
                            if (member.ContainsKey("TransactionId"))
                            {
                                item.Add("TransactionId", member["TransactionId"] as string);
                            }
                            if (member.ContainsKey("Receipt"))
                            {
                                item.Add("Receipt", member["Receipt"] as string);
                            }
                            if (member.ContainsKey("IxsavelTransactionId"))
                            {
                                item.Add("IxsavelTransactionId", member["IxsavelTransactionId"] as string);
                            }
                            if (member.ContainsKey("JSON"))
                            {
                                item.Add("JSON", member["JSON"] as string);
                            }
                            if (member.ContainsKey("Signature"))
                            {
                                item.Add("Signature", member["Signature"] as string);
                            }
                            purchaseItems_.Add(item);
                        }
                    }
                }
            }
        }
        return purchaseItems_;
    }

    /// <summary>
    /// Serializes the entire list, not just the change, and calls PlayerPrefs.Save so the record is
    /// written out before the caller continues.
    /// </summary>
    protected void SavePurchaseItems()
    {
        Dictionary<string, object> dic = new Dictionary<string, object>();
        dic.Add(KEY, purchaseItems_);

        string jsonString = Json.Serialize(dic);
        PlayerPrefs.SetString(KEY, jsonString);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Returns the first stored record whose ProductId equals the argument by ordinal string
    /// comparison, or null. The result is the stored dictionary itself, so edits to it are
    /// persisted by the next SavePurchaseItems.
    /// </summary>
    protected Dictionary<string, string> GetPurchaseWithProductId(string productId)
    {
        if (purchaseItems_ == null)
        {
            return null;
        }
        foreach (var item in purchaseItems_)
        {
            if (item.ContainsKey("ProductId"))
            {
                if (item["ProductId"] == productId)
                {
                    return item;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Same first-match search as GetPurchaseWithProductId, applied to TransactionId.
    /// </summary>
    protected Dictionary<string, string> GetPurchaseWithTransactionId(string transactionId)
    {
        if (purchaseItems_ == null)
        {
            return null;
        }
        foreach (var item in purchaseItems_)
        {
            if (item.ContainsKey("TransactionId"))
            {
                if (item["TransactionId"] == transactionId)
                {
                    return item;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Same first-match search, applied to IxsavelTransactionId; this is the key AddPurchase and
    /// RemovePurchase use to identify a record.
    /// </summary>
    protected Dictionary<string, string> GetPurchaseWithIxsavelTransactionId(string ixsavelTransactionId)
    {
        if (purchaseItems_ == null)
        {
            return null;
        }
        foreach (var item in purchaseItems_)
        {
            if (item.ContainsKey("IxsavelTransactionId"))
            {
                if (item["IxsavelTransactionId"] == ixsavelTransactionId)
                {
                    return item;
                }
            }
        }
        return null;
    }

    protected bool AddPurchase(Dictionary<string, string> purchase)
    {
        if (purchase == null)
        {
            return false;
        }
        // Duplicates are detected by IxsavelTransactionId only. The purchase must contain that
        // key, or the indexer throws KeyNotFoundException.
        if (GetPurchaseWithIxsavelTransactionId(purchase["IxsavelTransactionId"]) == null)
        {
            // A new record is persisted at once. A duplicate id leaves both memory and PlayerPrefs
            // unchanged and returns false.
            purchaseItems_.Add(purchase);
            SavePurchaseItems();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Removes the stored record with the same IxsavelTransactionId, which need not be the same
    /// instance as the argument. Returns false when the argument is null, lacks the id, or matches
    /// no record.
    /// </summary>
    protected bool RemovePurchase(Dictionary<string, string> purchase)
    {
        if (purchase == null)
        {
            return false;
        }
        if (!purchase.ContainsKey("IxsavelTransactionId"))
        {
            return false;
        }

        var item = GetPurchaseWithIxsavelTransactionId(purchase["IxsavelTransactionId"]);
        if (item != null)
        {
            purchaseItems_.Remove(item);
            SavePurchaseItems();
            return true;
        }
        return false;
    }

}
