// Stand-in for Prime31's AmazonReceipt (Amazon Appstore billing): the receipt of a purchase.
#if UNITY_ANDROID

public class AmazonReceipt
{
	public string sku { get; private set; }
	public string token { get; private set; }

	public AmazonReceipt(string sku, string token)
	{
		this.sku = sku;
		this.token = token;
	}

	public override string ToString()
	{
		return "AmazonReceipt " + sku;
	}
}
#endif
