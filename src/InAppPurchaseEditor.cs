/*
 * Completes each purchase at once through InAppPurchase with an empty signature and null data. It
 * never asks for a consume step, always allows purchasing, and answers product list requests by
 * notifying price listeners without querying any store.
 */
using UnityEngine;

public class InAppPurchaseEditor : InAppPurchaseProvider
{
    public InAppPurchaseEditor()
    {
    }

public override void StartPurchase(StoreItem storeItem)
    {
        InAppPurchase.instance.PurchaseSuccessful(storeItem, string.Empty, null);
    }

    public override bool DoConsumeBeforeAdding(StoreItem product)
    {
        return false;
    }

    public override void ReportPurchase(FLIPCurrencyValues productValues, FLIPCurrencyValues inventoryValues, StoreItem product, string receipt, string signedData)
    {
    }

    public override bool CanMakePurchase()
    {
        return true;
    }

    public override void RequestProductList()
    {
        InAppPurchase.instance.NotifyPriceUpdateDelegates();
    }
}
