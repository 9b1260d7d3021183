// Stand-in for Prime31's AmazonIAP (Amazon Appstore billing). No account can pay here: each product asked for
// is priced, but a purchase fails (never as "Already Entitled"). Only a test's own call to
// TestGrantNextPurchase makes the next purchase succeed. The answers come as AmazonIAPManager's events on the
// next frame.
#if UNITY_ANDROID
using System.Collections.Generic;
using UnityEngine;

public static class AmazonIAP
{
	/// <summary>
	/// The price the store shows for every product.
	/// </summary>
	private const string Price = "$0.99";

	/// <summary>
	/// For tests only: the next initiatePurchaseRequest succeeds.
	/// </summary>
	public static void TestGrantNextPurchase()
	{
		AmazonIAPManager.Instance.grantNextPurchase = true;
	}

	public static void initiateItemDataRequest(string[] skus)
	{
		List<AmazonItem> items = new List<AmazonItem>();
		foreach (string sku in skus)
		{
			if (!string.IsNullOrEmpty(sku))
				items.Add(new AmazonItem(sku, Price));
		}
		Debug.Log("AmazonIAP.initiateItemDataRequest: " + items.Count + " products");
		AmazonIAPManager.Instance.ItemDataRequestFinished(new List<string>(), items);
	}

	public static void initiatePurchaseRequest(string sku)
	{
		AmazonIAPManager manager = AmazonIAPManager.Instance;
		if (manager.grantNextPurchase)
		{
			manager.grantNextPurchase = false;
			Debug.Log("AmazonIAP.initiatePurchaseRequest " + sku + ": granted by the test");
			manager.PurchaseSuccessful(new AmazonReceipt(sku, string.Empty));
		}
		else
		{
			Debug.Log("AmazonIAP.initiatePurchaseRequest " + sku + ": failed, no account can pay");
			manager.PurchaseFailed("Purchase failed: no account can pay");
		}
	}

	/// <summary>
	/// No account is signed in: the user id is empty.
	/// </summary>
	public static void initiateGetUserIdRequest()
	{
		AmazonIAPManager.Instance.GetUserIdResponse(string.Empty);
	}
}
#endif
