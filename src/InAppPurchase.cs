/*
 * Persistent purchase front end that uses the Amazon provider when the platform is "Amazon" and
 * the Google provider otherwise, and passes store calls through it. A purchase goes through
 * StartPurchase, which stores the caller's success and cancel delegates, and then
 * PurchaseAfterStoreInit, which waits for the provider to finish initialising before handing the
 * item over. The provider reports back through PurchaseSuccessful, NotifyPurchaseSuccess or
 * NotifyPurchaseFailed, which invoke those stored delegates. Prices live in productToPrice, filled
 * by providers and read through the GetPrice overloads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Facade class for IN APP PURCHASE, this class will be passed around rather then the original Openiab instance.
/// It provides the full functionality for an OnIapPanel (IMPORTANT, animator.cs MUST call OnIapPanelOpen).
/// This is a Unity singleton and it persists between scenes.  
/// To use you simply have to set unlockRestOfGame and buy5SuperFoods StoreItem prefabs then
/// add the StoreItems you want to sell to the ProductBundles resource dir, the remaining logic should be the same for all games.
/// </summary>
public class InAppPurchase : MonoBehaviour 
{
	public delegate void OnPricesUpdated();
	public delegate void OnPurchaseSuccessfull();
	public delegate void OnPurchaseCancel();

	public static string directOrigin=null;
	private InAppPurchaseProvider provider;

	[SerializeField] private InAppPurchaseProvider iosProvider;
	[SerializeField] private InAppPurchaseProvider editorProvider;
	[SerializeField] private InAppPurchaseProvider googleProvider;
	[SerializeField] private InAppPurchaseProvider amazonProvider;

	public OnPricesUpdated pricesUpdatedDelegate;
	public OnPurchaseSuccessfull purchaseSuccessfullDelegate;
	public OnPurchaseCancel purchaseCanceledDelegate;

	public static InAppPurchase instance;

	public StoreItem buy5SuperFoods;
	public StoreItem unlockRestOfGame;

	public static System.Action OnPurchaseListener = delegate { };

	public Dictionary<StoreItem, string> productToPrice = new Dictionary<StoreItem, string>();
	private string[] productIdsArray;

	private float timeWaited = 0;

	/// <summary>
	/// Only the duplicate component is destroyed, not its GameObject; the first instance wins and
	/// survives scene loads. The iOS and editor providers are never selected here.
	/// </summary>
	void Awake()
	{
		if (instance != null)
		{
			Destroy(this);
			return;
		}
		instance = this;

		if("Amazon" == GameConstants.app_platform)
			provider = amazonProvider;
		else
			provider = googleProvider;

		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Providers that initialise on awake start here; the rest wait for OnIapPanelOpen.
	/// </summary>
	void Start()	
	{
		if(provider.InitOnAwake())
		{
			provider.Init();			
		}
	}
	
	//Must be called from animator.cs
	public void OnIapPanelOpen()
	{
		if(!provider.InitOnAwake())
			provider.Init();			
	}

	/// <summary>
	/// Collects the appleProductId of each real-money item from both the Products and
	/// ProductBundles resource folders, keeping duplicates. The result is cached, but an empty
	/// result is rebuilt on every call.
	/// </summary>
	public string[] GetProductIdsArray()
	{
		if (productIdsArray != null && productIdsArray.Length > 0)
			return productIdsArray;

		List<string> productIds = new List<string>();

		Object[] storeItemObjs= Resources.LoadAll("Products", typeof(StoreItem));
		foreach(Object storeItemObj in storeItemObjs)
		{
			StoreItem si = (StoreItem)storeItemObj;
			if(!si.usesInGameCurrency && !string.IsNullOrEmpty(si.appleProductId))
				productIds.Add(si.appleProductId);
		}
		
		Object[] storeBundleObjs= Resources.LoadAll("ProductBundles", typeof(StoreItem));
		foreach(Object storeItemObj in storeBundleObjs)
		{
			StoreItem si=(StoreItem)storeItemObj;
			if(!si.usesInGameCurrency && !string.IsNullOrEmpty(si.appleProductId))
				productIds.Add(si.appleProductId);
		}

		productIdsArray = productIds.ToArray();
		return productIdsArray;
	}

	/// <summary>
	/// The delegate is kept so that NotifyPriceUpdateDelegates can call it when the provider
	/// reports prices.
	/// </summary>
	void RequestProductList(OnPricesUpdated del)
	{
		pricesUpdatedDelegate = del;
		provider.RequestProductList();
	}

	/// <summary>
	/// A failed price request wipes all cached prices, so GetPrice then returns empty strings.
	/// </summary>
	public void NotifyPriceUpdateFailed()
	{
		productToPrice.Clear();
	}

	public void NotifyPriceUpdateDelegates()
	{
		if(pricesUpdatedDelegate != null)
			pricesUpdatedDelegate();
	}

	public void NotifyPurchaseSuccess()
	{
		OnPurchaseListener();
		if(purchaseSuccessfullDelegate != null)
			purchaseSuccessfullDelegate();
	}

	public void NotifyPurchaseFailed(string msg, bool showDialog = false)
	{
		Debug.LogError("NotifyPurchaseFailed: " + msg);
		
		if(showDialog)
			provider.ShowErrorDialog("Purchase Failed", msg, "OK");
		
		if(purchaseCanceledDelegate != null)
			purchaseCanceledDelegate();
	}

	public string GetPrice(StoreItem prod)
	{
		if (productToPrice.ContainsKey(prod))
			return productToPrice[prod];
		else
			return string.Empty;
	}
	
	/// <summary>
	/// Linear search by Apple product id over the priced items; an unpriced or unknown id gives an
	/// empty string, never null.
	/// </summary>
	public string GetPrice(string appleProdId)
	{
		foreach(StoreItem storeItem in productToPrice.Keys)
		{
			if(storeItem.appleProductId == appleProdId)
				return productToPrice[storeItem];
		}
		
		return string.Empty;
	}
	
	/// <summary>
	/// Matches either store's id, checking buy5SuperFoods first; only these two items can be
	/// resolved.
	/// </summary>
	public StoreItem GetStoreItemFromID(string itemId)
	{
		if(buy5SuperFoods.googleProductId == itemId ||
			buy5SuperFoods.appleProductId == itemId)
			return buy5SuperFoods;
		
		if(unlockRestOfGame.googleProductId == itemId ||
			unlockRestOfGame.appleProductId == itemId)
			return unlockRestOfGame;
		
		return null;
	}

	/// <summary>
	/// An offline request shows an error, calls cancel at once and leaves the stored delegates
	/// untouched. Otherwise each call overwrites the delegates from any earlier purchase.
	/// </summary>
	public virtual void StartPurchase(StoreItem product, OnPurchaseSuccessfull successDel, OnPurchaseCancel cancelDel, string origin=null)
	{
		Debug.Log("InAppPurchase.StartPurchase - google id: "+product.googleProductId+", apple id: "+product.appleProductId + ", use provider: " + provider.name);
		
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			provider.ShowErrorDialog("Not Connected", "You Need An Internet Connection In Order To Make Purchases", "Ok");
			
			if(cancelDel != null)
				cancelDel ();
			
			return;
		}

		Debug.Log ("InAppPurchase.StartPurchase - set up delegates ");
		
		purchaseSuccessfullDelegate = successDel;
		purchaseCanceledDelegate 	= cancelDel;
		
		StartCoroutine(PurchaseAfterStoreInit(product));
	}
	
	/// <summary>
	/// Polls every 0.1 seconds while the provider is initialising and gives up after about 9
	/// seconds (90 polls). If purchases are still impossible, the failure message depends on
	/// whether initialisation is still running.
	/// </summary>
	IEnumerator PurchaseAfterStoreInit(StoreItem product)
	{
		timeWaited = 0;

		Debug.Log ("InAppPurchase.StartPurchase - contacting store ");
		//Wait a moment for the store to init, if it will not init after a LITTLE bit, we exit in line below
		while(provider.IsIniting() && timeWaited < 9)
		{
			yield return new WaitForSeconds(0.1f);
			timeWaited += 0.1f;
		}
		
		Debug.Log ("InAppPurchase.StartPurchase - check if we can make purchase (still initing = "+provider.IsIniting()+")");
		//Check that we can make purchase (or we are stuck on initing)
		if(!provider.CanMakePurchase())
		{
			Debug.Log ("InAppPurchase.StartPurchase - apparently we can't make purchase ");
			
			if (provider.IsIniting())
				NotifyPurchaseFailed("Unable to contact store at this time");
			else
				NotifyPurchaseFailed("Please Enable In App Purchasing On Your Device");
			
			yield break;
		}
		
		Debug.Log ("InAppPurchase.StartPurchase - start purchase on provider "+provider.name);
		//Start purchase on specific provider
		provider.StartPurchase(product);
	}

	/// <summary>
	/// When the provider needs no consume step first, the item is granted here; either way, the
	/// stored success delegate fires and then OnPurchaseListener.
	/// </summary>
	public void PurchaseSuccessful(StoreItem product, string receipt, string signedData=null)
	{
		Debug.Log("InAppPurchase.PurchaseSuccessful - "+product.googleProductId);

		if(!provider.DoConsumeBeforeAdding(product))
			FinalizePurchase(product, receipt, signedData);
	
		Debug.Log ("Purchase successful, call success delegate/action");
		if(purchaseSuccessfullDelegate != null)
			purchaseSuccessfullDelegate();
		
		OnPurchaseListener();
	}

	/// <summary>
	/// Snapshots the purchase's currency and the current inventory before granting, so the report
	/// carries the balances from before this purchase. The finally block grants the item even when
	/// reporting throws.
	/// </summary>
	public void FinalizePurchase(StoreItem product, string receipt, string signedData=null)
	{
		Debug.Log("InAppPurchase.FinalizePurchase - "+product.googleProductId);
		FLIPCurrencyValues currencyValues 	= GetCurrencyValuesFor(product);
		FLIPCurrencyValues inventoryValues 	= GetInventoryCurrencyValues();
		StatsTracking.logEvent("IAP Purchase", "productName", product.productName);
		StatsTracking.CommitLogTransaction();
		try
		{
			provider.ReportPurchase(currencyValues, inventoryValues, product, receipt, signedData);
		}
		catch
		{
			UtilScript.LogError("ERROR SENDING PURCHASE DATA TO SERVER");
		}
		finally
		{
			InventoryManager.instance.PurchaseItem(product, InventoryManager.PurchaseType.RealCash);
		}
	}
	
	/// <summary>
	/// Maps a store item to currency amounts. A consumable with 100 Bucks first and 500 Coins
	/// second yields Bucks 100 and Coins 500. A bundle uses premiumCurrencyAmount as Bucks and
	/// softCurrencyAmount as Coins, and any other item yields empty values.
	/// </summary>
	private FLIPCurrencyValues GetCurrencyValuesFor(StoreItem storeItem)
	{
		FLIPCurrencyValues currencyValues = null;
		if(storeItem is ConsumableItem)
		{
			ConsumableItem consumable = (ConsumableItem)storeItem;
			if(consumable.consumableType == InventoryManager.ComsumableType.Bucks)
			{
				currencyValues = new FLIPCurrencyValues((int)InventoryManager.CurrencyType.Bucks, consumable.numberOfConsumables);
			}
			else if(consumable.consumableType == InventoryManager.ComsumableType.Coins)
			{
				currencyValues = new FLIPCurrencyValues((int)InventoryManager.CurrencyType.Coins, consumable.numberOfConsumables);
			}
			
			if(consumable.numberOfConsumables2 > 0)
			{
				if(consumable.consumableType2 == InventoryManager.ComsumableType.Bucks)
				{
					currencyValues.SetAmount((int)InventoryManager.CurrencyType.Bucks, consumable.numberOfConsumables2);
				}
				else if(consumable.consumableType2 == InventoryManager.ComsumableType.Coins)
				{
					currencyValues.SetAmount((int)InventoryManager.CurrencyType.Coins, consumable.numberOfConsumables2);
				}
			}
		}
		else if(storeItem is ProductBundle)
		{
			ProductBundle productBundle = (ProductBundle)storeItem;
			currencyValues = new FLIPCurrencyValues();
			currencyValues.SetAmount((int)InventoryManager.CurrencyType.Bucks, productBundle.premiumCurrencyAmount);
			currencyValues.SetAmount((int)InventoryManager.CurrencyType.Coins, productBundle.softCurrencyAmount);
		}
		else
		{
			currencyValues = new FLIPCurrencyValues();
		}
		return currencyValues;
	}
	
	/// <summary>
	/// Each CurrencyType is cast to ComsumableType by its numeric value, so the counts read here
	/// depend on the two enums sharing those values.
	/// </summary>
	private FLIPCurrencyValues GetInventoryCurrencyValues()
	{
		InventoryManager inventoryManager = InventoryManager.instance;
		int bucks = inventoryManager.GetItemCount((InventoryManager.ComsumableType)InventoryManager.CurrencyType.Bucks);
		int coins = inventoryManager.GetItemCount((InventoryManager.ComsumableType)InventoryManager.CurrencyType.Coins);
		FLIPCurrencyValues inventoryValues = new FLIPCurrencyValues();
		inventoryValues.SetAmount((int)InventoryManager.CurrencyType.Bucks, bucks);
		inventoryValues.SetAmount((int)InventoryManager.CurrencyType.Coins, coins);
		return inventoryValues;
	}

}
