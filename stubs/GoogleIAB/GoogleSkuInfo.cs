// Stand-in for Prime31's GoogleSkuInfo: a store product's id, title and price text.
public class GoogleSkuInfo
{
	public string productId { get; private set; }
	public string title { get; private set; }
	public string price { get; private set; }

	internal GoogleSkuInfo(string productId, string title, string price)
	{
		this.productId = productId;
		this.title = title;
		this.price = price;
	}
}
