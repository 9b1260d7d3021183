/*
 * Runs purchases through the GoogleIAB billing calls, which answer asynchronously through
 * GoogleIABManager events; OnEnable subscribes to them and OnDisable unsubscribes, both only when
 * the app platform is "Google". StartPurchase stores the item in toPurchaseOnInit and requests a
 * fresh init. The billing-supported event then either sends that pending purchase or queries
 * inventory for the two known product ids. The inventory result consumes leftover buy5SuperFoods
 * purchases, grants an unlockRestOfGame that is not recorded as owned, fills the shared price
 * table and marks the store ready. The asyncCallInProgress flag is set before store calls and
 * cleared by the result handlers, and it blocks a new purchase while it is set.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InAppPurchaseGoogle : InAppPurchaseProvider
{
    /// <summary>
    /// True from InitGoogle until billing is reported supported or unsupported, or until an
    /// inventory query fails or succeeds. While it is true, further InitGoogle calls do nothing.
    /// </summary>
    private bool googleIniting;
    private bool googleInited;
    /// <summary>
    /// StartPurchaseAfterReInit refuses to buy while this is set, so every path that sets it needs
    /// a handler that clears it.
    /// </summary>
    private bool asyncCallInProgress;
    /// <summary>
    /// Becomes true only in googleQueryInventorySuccess and is never reset to false. Both
    /// CanMakePurchase and StartPurchaseAfterReInit require it.
    /// </summary>
    protected bool productsLoaded;
    protected bool sdkOnline;
    protected bool isSandboxed;

    /// <summary>
    /// Item waiting for the re-init to finish. billingSupportedEvent sends it,
    /// billingNotSupportedEvent drops it as failed, and it is nulled once the purchase call is sent
    /// or abandoned.
    /// </summary>
    private StoreItem toPurchaseOnInit;

    public InAppPurchaseGoogle()
    {
    }

    public override bool InitOnAwake()
    {
        return true;
    }

    public override void Init()
    {
        if ("Google" == GameConstants.app_platform)
        {
            this.InitGoogle();
        }
    }

    public override bool IsIniting()
    {
        return this.googleIniting;
    }

    /// <summary>
    /// Does not buy directly; the purchase is sent from billingSupportedEvent. If an init is
    /// already running, InitGoogle returns early and the stored item waits for that init's billing
    /// event.
    /// </summary>
    public override void StartPurchase(StoreItem product)
    {
        this.toPurchaseOnInit = product;
        UnityEngine.Debug.Log("InAppPurchaseGoogle re-init google to make sure store is connected:");
        this.InitGoogle();
    }

    /// <summary>
    /// Reached from billingSupportedEvent. Without a loaded product list, it drops the pending
    /// item, reports a failure and starts another init; because nothing is pending now, that init
    /// queries inventory. If a store call is still marked in progress, it reports a failure but
    /// leaves toPurchaseOnInit set.
    /// </summary>
    public void StartPurchaseAfterReInit()
    {
        if (!this.productsLoaded)
        {
            InAppPurchase.instance.NotifyPurchaseFailed("Contacting store to refresh product list, try again in a few seconds.", true);
            this.toPurchaseOnInit = null;
            this.InitGoogle();
            return;
        }
        if (this.asyncCallInProgress)
        {
            InAppPurchase.instance.NotifyPurchaseFailed("Waiting for store refresh to finish, try again in a few seconds.", true);
            return;
        }
        UnityEngine.Debug.Log("InAppPurchaseGoogle StartPurchase - purchaseProduct " + this.toPurchaseOnInit.googleProductId);
        // Marked before the call so that purchaseSucceeded or purchaseFailed clears it.
        this.asyncCallInProgress = true;
        GoogleIAB.purchaseProduct(this.toPurchaseOnInit.googleProductId);
        this.toPurchaseOnInit = null;
    }

    /// <summary>
    /// Only ConsumableItem purchases are consumed on the store before being credited. Returning
    /// true means a consume call was sent, and the crediting then happens in
    /// googleConsumeSuccessful.
    /// </summary>
    public override bool DoConsumeBeforeAdding(StoreItem product)
    {
        if (product is ConsumableItem)
        {
            this.asyncCallInProgress = true;
            UnityEngine.Debug.Log("InAppPurchaseGoogle call consumeProduct:" + product.googleProductId);
            GoogleIAB.consumeProduct(product.googleProductId);
            return true;
        }
        return false;
    }

    public override void ReportPurchase(FLIPCurrencyValues productValues, FLIPCurrencyValues inventoryValues, StoreItem product, string receipt, string signedData)
    {
    }

    /// <summary>
    /// Both flags are set together only after a successful inventory query, so a failed or
    /// unfinished init returns false.
    /// </summary>
    public override bool CanMakePurchase()
    {
        UnityEngine.Debug.Log("InAppPurchaseGoogle.CanMakePurchase: googleInited = " + this.googleInited + ", productsLoaded: " + this.productsLoaded);
        return this.googleInited && this.productsLoaded;
    }

    private void googleVerifiedEvent(string signedData, string signature)
    {
        this.asyncCallInProgress = false;
        UnityEngine.Debug.Log("InAppPurchaseGoogle google verified:" + signedData);
    }

    /// <summary>
    /// Only an exact match on unlockRestOfGame's id returns that item. Any other id, including one
    /// the game does not know, returns buy5SuperFoods.
    /// </summary>
    private StoreItem ForGoogleId(string googleId)
    {
        if (googleId == InAppPurchase.instance.unlockRestOfGame.googleProductId)
            return InAppPurchase.instance.unlockRestOfGame;

        return InAppPurchase.instance.buy5SuperFoods;
    }

    private void googlePurchaseSuccessful(GooglePurchase googlePurchase)
    {
        this.asyncCallInProgress = false;
        UnityEngine.Debug.Log("InAppPurchaseGoogle google successful:" + googlePurchase.productId);
        InAppPurchase.instance.PurchaseSuccessful(this.ForGoogleId(googlePurchase.productId), googlePurchase.signature, googlePurchase.originalJson);
    }

    private void googleConsumeSuccessful(GooglePurchase googlePurchase)
    {
        this.asyncCallInProgress = false;
        UnityEngine.Debug.Log("InAppPurchaseGoogle google consume successful:" + googlePurchase.productId);
        GoogleIAB.consumingSomething = false;

        // Only buy5SuperFoods is finalized here; any other consumed id is logged as an error and
        // not credited.
        if (googlePurchase.productId == InAppPurchase.instance.buy5SuperFoods.googleProductId)
        {
            InAppPurchase.instance.FinalizePurchase(this.ForGoogleId(googlePurchase.productId), googlePurchase.originalJson, googlePurchase.signature);
        }
        else
        {
            UtilScript.LogError("InAppPurchaseGoogle COULD NOT FIND ITEM - " + googlePurchase.productId);
        }
    }

    private void googleConsumeFailed(string reason)
    {
        this.asyncCallInProgress = false;
        UnityEngine.Debug.Log("InAppPurchaseGoogle google consume failed: " + reason);
        GoogleIAB.consumingSomething = false;
    }

    /// <summary>
    /// Ends the init. If a purchase is waiting, it is sent now and the inventory query is skipped,
    /// so productsLoaded must already be true from an earlier query or the purchase is refused.
    /// Otherwise the two known ids are queried, and the result arrives in
    /// googleQueryInventorySuccess or googleQueryInventoryFailed.
    /// </summary>
    private void billingSupportedEvent()
    {
        this.googleIniting = false;
        UnityEngine.Debug.Log("InAppPurchaseGoogle google billing supported, starting inventory query");
        this.sdkOnline = true;
        if (this.toPurchaseOnInit != null)
        {
            UnityEngine.Debug.Log("InAppPurchaseGoogle purchase pending, complete that now");
            // InitGoogle set this flag for the init itself. Without clearing it here,
            // StartPurchaseAfterReInit would see its own init as a call in progress and refuse the
            // purchase.
            this.asyncCallInProgress = false;
            this.StartPurchaseAfterReInit();
            return;
        }
        string[] array = new List<string>
        {
            InAppPurchase.instance.buy5SuperFoods.googleProductId,
            InAppPurchase.instance.unlockRestOfGame.googleProductId
        }.ToArray();
        GoogleIAB.queryInventory(array);
    }

    /// <summary>
    /// Resets all init state. A pending purchase is dropped and reported as failed with the store's
    /// reason, while a plain init failure notifies no one.
    /// </summary>
    private void billingNotSupportedEvent(string reason)
    {
        UnityEngine.Debug.LogError("InAppPurchaseGoogle GOOGLE BILLING NOT SUPPORTED - " + reason);
        this.asyncCallInProgress = false;
        this.googleInited = false;
        this.googleIniting = false;
        this.sdkOnline = false;
        if (this.toPurchaseOnInit != null)
        {
            this.toPurchaseOnInit = null;
            InAppPurchase.instance.NotifyPurchaseFailed(reason, true);
        }
    }

    /// <summary>
    /// Sends one bulk consume for every given item, then waits 0.2 seconds before the coroutine
    /// ends; the result of the consume call is not read here.
    /// </summary>
    private IEnumerator ConsumeItems(List<StoreItem> items)
    {
        List<string> skus = new List<string>();
        foreach (StoreItem item in items)
        {
            skus.Add(item.googleProductId);
        }
        this.asyncCallInProgress = true;
        UnityEngine.Debug.Log("InAppPurchaseGoogle ConsumeItems bulk consume " + string.Join(",", skus.ToArray()));
        GoogleIAB.consumeProducts(skus.ToArray());
        yield return new UnityEngine.WaitForSeconds(0.2f);
        yield break;
    }

    /// <summary>
    /// Clears the init flags but leaves productsLoaded unchanged, so a product list loaded by an
    /// earlier query still lets CanMakePurchase pass after a later failed init.
    /// </summary>
    private void googleQueryInventoryFailed(string reason)
    {
        UnityEngine.Debug.Log("InAppPurchaseGoogle google query inventory failed: " + reason);
        this.asyncCallInProgress = false;
        this.googleInited = false;
        this.googleIniting = false;
        this.asyncCallInProgress = false;
    }

    /// <summary>
    /// Example: if purchases holds a buy5SuperFoods entry and an unlockRestOfGame entry the player
    /// does not own, the first is queued for a bulk consume and the second is granted at once as a
    /// RealCash purchase. Owned unlocks and unrelated ids are skipped.
    /// </summary>
    private void googleQueryInventorySuccess(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        this.asyncCallInProgress = false;
        UnityEngine.Debug.Log("InAppPurchaseGoogle google inventory query success");
        List<StoreItem> list = new List<StoreItem>();
        if (purchases.Count > 0)
        {
            foreach (GooglePurchase googlePurchase in purchases)
            {
                if (googlePurchase.productId == InAppPurchase.instance.buy5SuperFoods.googleProductId)
                {
                    UnityEngine.Debug.Log("Found unconsumed product, consume now");
                    list.Add(InAppPurchase.instance.buy5SuperFoods);
                }
                else if (googlePurchase.productId == InAppPurchase.instance.unlockRestOfGame.googleProductId
                 && !InventoryManager.instance.IsPurchased(InAppPurchase.instance.unlockRestOfGame.productKey))
                {
                    UnityEngine.Debug.Log("Found product with incomplete purchase, complete purchase now");
                    InventoryManager.instance.PurchaseItem(InAppPurchase.instance.unlockRestOfGame, InventoryManager.PurchaseType.RealCash);
                }
            }
            if (list.Count > 0)
            {
                base.StartCoroutine(this.ConsumeItems(list));
            }
        }
        // Prices are added only for items not yet in productToPrice, so a later query never
        // overwrites a price stored earlier.
        if (skus.Count > 0)
        {
            foreach (GoogleSkuInfo skuInfo in skus)
            {
                StoreItem key = this.ForGoogleId(skuInfo.productId);
                if (!InAppPurchase.instance.productToPrice.ContainsKey(key))
                {
                    InAppPurchase.instance.productToPrice.Add(key, skuInfo.price);
                }
            }
        }
        // These flags are set even when the query returned no purchases and no skus.
        this.googleInited = true;
        this.googleIniting = false;
        this.productsLoaded = true;
    }

    private void purchaseFailedEvent(string reason)
    {
        this.asyncCallInProgress = false;
        UnityEngine.Debug.Log("InAppPurchaseGoogle purchaseFailedEvent: " + reason);
        // A reason containing the lowercase text "cancel" is reported with false instead of true.
        // The match is case-sensitive, so "Cancel" takes the other branch.
        if (reason.Contains("cancel"))
        {
            InAppPurchase.instance.NotifyPurchaseFailed(reason, false);
            return;
        }
        InAppPurchase.instance.NotifyPurchaseFailed(reason, true);
    }

    /// <summary>
    /// Removal in OnDisable works because delegates built from the same instance method compare
    /// equal, so a disabled component stops receiving billing events.
    /// </summary>
    private void OnEnable()
    {
        if ("Google" == GameConstants.app_platform)
        {
            GoogleIABManager.billingSupportedEvent += new Action(this.billingSupportedEvent);
            GoogleIABManager.billingNotSupportedEvent += new Action<string>(this.billingNotSupportedEvent);
            GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += new Action<string, string>(this.googleVerifiedEvent);
            GoogleIABManager.purchaseSucceededEvent += new Action<GooglePurchase>(this.googlePurchaseSuccessful);
            GoogleIABManager.purchaseFailedEvent += new Action<string>(this.purchaseFailedEvent);
            GoogleIABManager.queryInventorySucceededEvent += new Action<List<GooglePurchase>, List<GoogleSkuInfo>>(this.googleQueryInventorySuccess);
            GoogleIABManager.queryInventoryFailedEvent += new Action<string>(this.googleQueryInventoryFailed);
            GoogleIABManager.consumePurchaseSucceededEvent += new Action<GooglePurchase>(this.googleConsumeSuccessful);
            GoogleIABManager.consumePurchaseFailedEvent += new Action<string>(this.googleConsumeFailed);
        }
    }

    private void OnDisable()
    {
        if ("Google" == GameConstants.app_platform)
        {
            GoogleIABManager.billingSupportedEvent -= new Action(this.billingSupportedEvent);
            GoogleIABManager.billingNotSupportedEvent -= new Action<string>(this.billingNotSupportedEvent);
            GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= new Action<string, string>(this.googleVerifiedEvent);
            GoogleIABManager.purchaseSucceededEvent -= new Action<GooglePurchase>(this.googlePurchaseSuccessful);
            GoogleIABManager.purchaseFailedEvent -= new Action<string>(this.purchaseFailedEvent);
            GoogleIABManager.queryInventorySucceededEvent -= new Action<List<GooglePurchase>, List<GoogleSkuInfo>>(this.googleQueryInventorySuccess);
            GoogleIABManager.queryInventoryFailedEvent -= new Action<string>(this.googleQueryInventoryFailed);
            GoogleIABManager.consumePurchaseSucceededEvent -= new Action<GooglePurchase>(this.googleConsumeSuccessful);
            GoogleIABManager.consumePurchaseFailedEvent -= new Action<string>(this.googleConsumeFailed);
        }
    }

    /// <summary>
    /// Guarded by googleIniting, so overlapping calls start only one init. The store answers
    /// through billingSupportedEvent or billingNotSupportedEvent, which clear the guard.
    /// </summary>
    private void InitGoogle()
    {
        if (!this.googleIniting)
        {
            UnityEngine.Debug.Log("InAppPurchaseGoogle InitGoogle - do it!");
            this.googleIniting = true;
            this.asyncCallInProgress = true;
            GoogleIAB.init(GameConstants.googlePublicKey);
            GoogleIAB.setAutoVerifySignatures(true);
            return;
        }
        UnityEngine.Debug.Log("InAppPurchaseGoogle InitGoogle - already initing?!");
    }

    /// <summary>
    /// The service is unbound both on quit and on destroy, and only on the Google platform.
    /// </summary>
    private void OnApplicationQuit()
    {
        if ("Google" == GameConstants.app_platform)
        {
            GoogleIAB.unbindService();
        }
    }

    private void OnDestroy()
    {
        if ("Google" == GameConstants.app_platform)
        {
            GoogleIAB.unbindService();
        }
    }
}
