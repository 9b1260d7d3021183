// Stand-in for Prime31's AmazonItem (Amazon Appstore billing): a product the store sells, with its price as
// the store shows it.
#if UNITY_ANDROID

public class AmazonItem
{
	public string sku { get; private set; }
	public string price { get; private set; }

	public AmazonItem(string sku, string price)
	{
		this.sku = sku;
		this.price = price;
	}

	public override string ToString()
	{
		return "AmazonItem " + sku + " " + price;
	}
}
#endif
