// Stand-in for Prime31's GoogleIAB (Google Play billing). No account can pay here: billing is supported, the
// inventory holds no purchases and each product asked for is priced, but a purchase is cancelled. Only a
// test's own call to TestGrantNextPurchase makes the next purchase succeed; a consumed purchase leaves the
// inventory. The answers come as GoogleIABManager's events on the next frame.
using System.Collections.Generic;
using UnityEngine;

public static class GoogleIAB
{
	/// <summary>
	/// The price the store shows for every product.
	/// </summary>
	private const string Price = "$0.99";

	/// <summary>
	/// Kept for the game, which sets it while a consume is under way.
	/// </summary>
	public static bool consumingSomething;

	/// <summary>
	/// For tests only: the next purchaseProduct succeeds and the product is owned until consumed.
	/// </summary>
	public static void TestGrantNextPurchase()
	{
		GoogleIABManager.Instance.grantNextPurchase = true;
	}

	public static void init(string publicKey)
	{
		Debug.Log("GoogleIAB.init");
		GoogleIABManager.Instance.BillingSupported();
	}

	/// <summary>
	/// Signatures are not checked here: nothing is signed.
	/// </summary>
	public static void setAutoVerifySignatures(bool shouldVerify)
	{
	}

	public static void queryInventory(string[] skus)
	{
		GoogleIABManager manager = GoogleIABManager.Instance;
		List<GoogleSkuInfo> skuInfos = new List<GoogleSkuInfo>();
		foreach (string sku in skus)
		{
			if (!string.IsNullOrEmpty(sku))
				skuInfos.Add(new GoogleSkuInfo(sku, Price));
		}
		Debug.Log("GoogleIAB.queryInventory: " + skuInfos.Count + " products, " + manager.owned.Count + " owned");
		manager.QueryInventorySucceeded(new List<GooglePurchase>(manager.owned), skuInfos);
	}

	public static void purchaseProduct(string sku)
	{
		GoogleIABManager manager = GoogleIABManager.Instance;
		if (manager.grantNextPurchase)
		{
			manager.grantNextPurchase = false;
			GooglePurchase purchase = new GooglePurchase(sku, string.Empty, "{\"productId\":\"" + sku + "\"}");
			manager.owned.Add(purchase);
			Debug.Log("GoogleIAB.purchaseProduct " + sku + ": granted by the test");
			manager.PurchaseSucceeded(purchase);
		}
		else
		{
			Debug.Log("GoogleIAB.purchaseProduct " + sku + ": cancelled, no account can pay");
			manager.PurchaseFailed("User cancelled the purchase");
		}
	}

	public static void consumeProduct(string sku)
	{
		GoogleIABManager manager = GoogleIABManager.Instance;
		GooglePurchase purchase = manager.owned.Find(p => p.productId == sku);
		if (purchase != null)
		{
			manager.owned.Remove(purchase);
			manager.ConsumePurchaseSucceeded(purchase);
		}
		else
		{
			manager.ConsumePurchaseFailed("Item not owned: " + sku);
		}
	}

	public static void consumeProducts(string[] skus)
	{
		foreach (string sku in skus)
			consumeProduct(sku);
	}

	public static void unbindService()
	{
		Debug.Log("GoogleIAB.unbindService");
	}
}
