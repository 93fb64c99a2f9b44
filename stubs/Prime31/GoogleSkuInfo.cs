// Stand-in for Prime31's Google Play product details: the product id and its price, in
// millionths of the currency unit.
public class GoogleSkuInfo
{
    public string productId { get; set; }
    public string priceCurrencyCode { get; set; }
    public long priceAmountMicros { get; set; }
}
