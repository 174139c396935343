// Stand-in for Prime31's GooglePurchase: an owned product as the billing stand-in reports it.
public class GooglePurchase
{
	public string productId { get; private set; }
	public string originalJson { get; private set; }
	public string signature { get; private set; }

	internal GooglePurchase(string productId, string originalJson, string signature)
	{
		this.productId = productId;
		this.originalJson = originalJson;
		this.signature = signature;
	}
}
