// Stand-in for Prime31's Google Play purchase record: the product id, the purchase data as the
// store signed it (a JSON text) and its signature.
public class GooglePurchase
{
    public string productId { get; set; }
    public string originalJson { get; set; }
    public string signature { get; set; }
}
