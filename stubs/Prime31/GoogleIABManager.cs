// Stand-in for Prime31's Google Play billing event manager: the static events through which the
// store answers. Only GoogleIAB (the stand-in store) raises them here; they stay ordinary static
// events so a test can raise them as the store would.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoogleIABManager : MonoBehaviour
{
    public static event Action billingSupportedEvent;
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
    public static event Action<GooglePurchase> purchaseSucceededEvent;
    public static event Action<string, int> purchaseFailedEvent;
    public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
    public static event Action<string> consumePurchaseFailedEvent;
    public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
    public static event Action<string> queryInventoryFailedEvent;

    internal static void BillingSupported()
    {
        if (billingSupportedEvent != null) billingSupportedEvent();
    }

    internal static void PurchaseFailed(string error, int response)
    {
        if (purchaseFailedEvent != null) purchaseFailedEvent(error, response);
    }

    internal static void ConsumePurchaseFailed(string error)
    {
        if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(error);
    }

    internal static void QueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(purchases, skus);
    }

    internal static void QueryInventoryFailed(string error)
    {
        if (queryInventoryFailedEvent != null) queryInventoryFailedEvent(error);
    }
}

// CharacterShopManager imports the vendor's namespace; the billing types themselves are global,
// as ShopGoogle uses them without it.
namespace Prime31
{
}
