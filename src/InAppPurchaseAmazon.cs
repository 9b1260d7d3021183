#if UNITY_ANDROID

using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using OnePF;

public class InAppPurchaseAmazon : InAppPurchaseProvider
{
	private StoreItem currentProduct;

	protected bool sdkOnline = false;
	protected string amazonUser;
	protected bool isSandboxed;

	protected List<string> restoredPurchases = new List<string>();

	public override void Init()
	{
		if("Amazon" == GameConstants.app_platform)
			RequestProductList();
	}

	public override void StartPurchase(StoreItem product)
	{
		currentProduct = product;

		if(sdkOnline == false)
		{
			InAppPurchase.instance.NotifyPurchaseFailed("There was an error contacting the store, try again in a few seconds.", true);
			RequestProductList();
		}
		else
		{
			AmazonIAP.initiatePurchaseRequest(product.appleProductId);
		}
	}
	
	public override bool DoConsumeBeforeAdding(StoreItem product)
	{
		return false;
	}

	public override void ReportPurchase (FLIPCurrencyValues productValues, FLIPCurrencyValues inventoryValues, StoreItem product, string receipt, string signedData)
	{
	}

	public override void RequestProductList()
	{
		AmazonIAP.initiateItemDataRequest(new List<string>() { InAppPurchase.instance.buy5SuperFoods.appleProductId,
															   InAppPurchase.instance.unlockRestOfGame.appleProductId }.ToArray() );
	}
	
	private void itemDataRequestFailedEvent()
	{
		InAppPurchase.instance.NotifyPriceUpdateFailed();
	}

	private void itemDataRequestFinishedEvent(List<string> unavailableSkus, List<AmazonItem> availableItems)
	{
		InAppPurchase.instance.productToPrice.Clear();
		foreach (var item in availableItems)
		{
			string price = item.price;
			InAppPurchase.instance.productToPrice.Add(ForAmazonSku(item.sku), price);
		}
		
		InAppPurchase.instance.NotifyPriceUpdateDelegates();
	}

	private void purchaseFailedEvent(string reason)
	{
		//amazon says already puchased, but for some reason can't fund transaction
		if(reason.Contains("Already Entitled"))
		{
			//give purchase anyway, either this is first time making purchase on this device and it will go through
			//or user already bought and we have purchase record
			InventoryManager.instance.PurchaseItem(currentProduct, InventoryManager.PurchaseType.RestoredPurchase);
			InAppPurchase.instance.NotifyPurchaseSuccess();
		}
		else
			InAppPurchase.instance.NotifyPurchaseFailed(reason, false);
	}

	private void purchaseSuccessfulEvent(AmazonReceipt receipt)
	{
		InAppPurchase.instance.PurchaseSuccessful(ForAmazonSku(receipt.sku), receipt.token);
	}

	private void onSdkAvailableEvent(bool isTestMode)
	{
		sdkOnline = true;

		UtilScript.Log("onSdkAvailableEvent. isTestMode: " + isTestMode);
		
		isSandboxed = isTestMode;
		AmazonIAP.initiateGetUserIdRequest();
	}
	
	private void onGetUserIdResponseEvent(string userId)
	{
		amazonUser = userId;
	}
	
	private void purchaseUpdatesRequestSuccessfulEvent(List<string> revokedSkuList, List<AmazonReceipt> purchaseReceiptList)
	{
		restoredPurchases.Clear();
		foreach (var receipt in purchaseReceiptList)
		{
			UnityEngine.Debug.Log("purchaseUpdatesRequestSuccessfulEvent:"+receipt.sku);
			restoredPurchases.Add(receipt.sku);
		}
	}
	
	private void purchaseUpdatesRequestFailedEvent()
	{
	}
	
	public List<string> GetRestoredPurchaseList()
	{
		return restoredPurchases;
	}
	
	private StoreItem ForAmazonSku(string sku)
	{
		if(sku == InAppPurchase.instance.unlockRestOfGame.appleProductId)
			return InAppPurchase.instance.unlockRestOfGame;
		else
			return InAppPurchase.instance.buy5SuperFoods;
	}
	
	#region Events

	void OnEnable()
	{
		if("Amazon" == GameConstants.app_platform)
		{
			// Listens for the result of calling initiateItemDataRequest.
			AmazonIAPManager.itemDataRequestFailedEvent += itemDataRequestFailedEvent;
			AmazonIAPManager.itemDataRequestFinishedEvent += itemDataRequestFinishedEvent;
			
			// Listens for the result of calling initiatePurchaseRequest.
			AmazonIAPManager.purchaseFailedEvent += purchaseFailedEvent;
			AmazonIAPManager.purchaseSuccessfulEvent += purchaseSuccessfulEvent;
			
			// Listens for confirmation that the Amazon Appstore SDK is initialized.
			AmazonIAPManager.onSdkAvailableEvent += onSdkAvailableEvent;
			AmazonIAPManager.onGetUserIdResponseEvent += onGetUserIdResponseEvent;
			
			// Listens for the result of calling initiatePurchaseUpdatesRequest.
			AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent += purchaseUpdatesRequestSuccessfulEvent;
			AmazonIAPManager.purchaseUpdatesRequestFailedEvent += purchaseUpdatesRequestFailedEvent;
		}
	}
	
	void OnDisable()
	{
		if("Amazon" == GameConstants.app_platform)
		{
			
			AmazonIAPManager.itemDataRequestFailedEvent -= itemDataRequestFailedEvent;
			AmazonIAPManager.itemDataRequestFinishedEvent -= itemDataRequestFinishedEvent;
			
			// Remove listening for the result of calling initiatePurchaseRequest.
			AmazonIAPManager.purchaseFailedEvent -= purchaseFailedEvent;
			AmazonIAPManager.purchaseSuccessfulEvent -= purchaseSuccessfulEvent;
			
			// Remove listening for confirmation that the Amazon Appstore SDK is initialized.
			AmazonIAPManager.onSdkAvailableEvent -= onSdkAvailableEvent;
			AmazonIAPManager.onGetUserIdResponseEvent -= onGetUserIdResponseEvent;
			
			// Remove listening for the result of calling initiatePurchaseUpdatesRequest.
			AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent -= purchaseUpdatesRequestSuccessfulEvent;
			AmazonIAPManager.purchaseUpdatesRequestFailedEvent -= purchaseUpdatesRequestFailedEvent;
		}
	}
	
	#endregion
}
#endif
