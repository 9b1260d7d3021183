// Stand-in for Prime31's GoogleSkuInfo (Google Play billing): a product the store sells, with its price as the
// store shows it.

public class GoogleSkuInfo
{
	public string productId { get; private set; }
	public string price { get; private set; }

	public GoogleSkuInfo(string productId, string price)
	{
		this.productId = productId;
		this.price = price;
	}

	public override string ToString()
	{
		return "GoogleSkuInfo " + productId + " " + price;
	}
}
