// Stand-in for Prime31's GoogleIAB billing calls: answers unpaid; purchases exist only where a test set one.
using System.Collections.Generic;
using System.Linq;

public static class GoogleIAB
{
	const int BillingUnavailable = 3;

	static readonly Dictionary<string, GoogleSkuInfo> mProducts = new Dictionary<string, GoogleSkuInfo>();
	static readonly Dictionary<string, GooglePurchase> mPurchases = new Dictionary<string, GooglePurchase>();

	// For tests only: a product the store lists, so queryInventory answers with its SKU info.
	public static void RegisterProduct(string productId, string title, string price)
	{
		mProducts[productId] = new GoogleSkuInfo(productId, title, price);
	}

	// For tests only: an owned, not yet consumed purchase (as after a crash between paying and consuming).
	public static void SetPurchase(string productId, string originalJson, string signature)
	{
		mPurchases[productId] = new GooglePurchase(productId, originalJson, signature);
	}

	public static void init(string publicKey)
	{
		GoogleIABManager.PostBillingSupported();
	}

	public static void unbindService()
	{
	}

	public static void queryInventory(string[] skus)
	{
		var found = skus.Where(mProducts.ContainsKey).Select(x => mProducts[x]).ToList();
		GoogleIABManager.PostQueryInventorySucceeded(mPurchases.Values.ToList(), found);
	}

	public static void purchaseProduct(string sku)
	{
		GoogleIABManager.PostPurchaseFailed("Billing unavailable", BillingUnavailable);
	}

	public static void consumeProduct(string sku)
	{
		GooglePurchase purchase;
		if (mPurchases.TryGetValue(sku, out purchase))
		{
			mPurchases.Remove(sku);
			GoogleIABManager.PostConsumePurchaseSucceeded(purchase);
		}
		else
		{
			GoogleIABManager.PostConsumePurchaseFailed("Item not owned: " + sku);
		}
	}

	public static void consumeProducts(string[] skus)
	{
		foreach (var sku in skus)
		{
			consumeProduct(sku);
		}
	}
}
