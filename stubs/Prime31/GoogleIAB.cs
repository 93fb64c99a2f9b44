// Stand-in for Prime31's Google Play billing calls. Billing is supported; the inventory query
// answers the asked products with the prices in the catalogue the game ships
// (Resources "ShopConfig", its external price items) in the store's currency, and fails without
// network; the player owns nothing, and every purchase ends unpaid (purchaseFailedEvent).
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

public static class GoogleIAB
{
    // The currency of the store account the stand-in plays.
    private const string currency = "USD";
    // Google Play's BILLING_RESPONSE_RESULT_ERROR: the payment did not go through.
    private const int unpaidResponse = 6;
    // Google Play's BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED.
    private const int notOwnedResponse = 8;

    public static void init(string publicKey)
    {
        GoogleIABManager.BillingSupported();
    }

    public static void unbindService()
    {
        // No connection to a billing service is held, so there is nothing to release.
    }

    public static void queryInventory(string[] skus)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            GoogleIABManager.QueryInventoryFailed("Store unreachable: no network");
            return;
        }
        TextAsset catalogue = Resources.Load("ShopConfig") as TextAsset;
        if (catalogue == null)
        {
            GoogleIABManager.QueryInventoryFailed("No product list in the store");
            return;
        }

        Dictionary<string, decimal> prices = new Dictionary<string, decimal>();
        using (JsonDocument doc = JsonDocument.Parse(catalogue.text))
        {
            foreach (JsonElement product in doc.RootElement.GetProperty("d").EnumerateArray())
            {
                foreach (JsonElement price in product.GetProperty("pr").EnumerateArray())
                {
                    if (price.GetProperty("ex").GetInt32() < 1) continue;
                    foreach (JsonElement item in price.GetProperty("it").EnumerateArray())
                    {
                        prices[item.GetProperty("s").GetString()] = item.GetProperty("q").GetDecimal();
                    }
                }
            }
        }

        List<GoogleSkuInfo> found = new List<GoogleSkuInfo>();
        foreach (string sku in skus ?? new string[0])
        {
            decimal amount;
            if (prices.TryGetValue(sku, out amount))
            {
                found.Add(new GoogleSkuInfo { productId = sku, priceCurrencyCode = currency, priceAmountMicros = (long)(amount * 1000000m) });
            }
        }
        GoogleIABManager.QueryInventorySucceeded(new List<GooglePurchase>(), found);
    }

    public static void purchaseProduct(string sku)
    {
        Debug.Log("GoogleIAB.purchaseProduct " + sku + ": not paid");
        GoogleIABManager.PurchaseFailed("Purchase of " + sku + " was not paid", unpaidResponse);
    }

    public static void consumeProduct(string sku)
    {
        Debug.Log("GoogleIAB.consumeProduct " + sku + ": not owned");
        GoogleIABManager.ConsumePurchaseFailed(notOwnedResponse + ": " + sku + " is not owned");
    }
}
