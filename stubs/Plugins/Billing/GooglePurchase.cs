// Stand-in for Prime31's GooglePurchase (Google Play billing): one purchase the store holds for the player.

public class GooglePurchase
{
	public string productId { get; private set; }
	public string signature { get; private set; }
	public string originalJson { get; private set; }

	public GooglePurchase(string productId, string signature, string originalJson)
	{
		this.productId = productId;
		this.signature = signature;
		this.originalJson = originalJson;
	}

	public override string ToString()
	{
		return "GooglePurchase " + productId;
	}
}
