/*
 * Declares its own Instance and ignores every API callback it receives.
 */
using UnityEngine;

public class PurchaseStoreKit : IxsavelPurchase, APIBase.IAPIBaseEventHandler
{
    public static new PurchaseStoreKit Instance;

    public void APIEventHandler(APIBase sender, bool success)
    {
    }
}
