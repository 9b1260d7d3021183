/*
 * Grants a bundle: CompletePurchase adds the soft amount as Coins and the premium amount as Bucks,
 * both as IAP, then buys each award as a Bundle purchase and finally records the bundle itself.
 */
using UnityEngine;

public class ProductBundle : StoreItem
{
    public int softCurrencyAmount = 0;
    public int premiumCurrencyAmount = 0;

    public StoreItem[] productAwards;
    public int[] productCounts;

    public bool canBuyMultiple = false;

    public void CompletePurchase()
    {
        Debug.Log("ProductBundle.CompletePurchase() Purchasing ProductBundle " + this.name + ", curr1: " + softCurrencyAmount + ", curr2: " + premiumCurrencyAmount);

        InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Coins, softCurrencyAmount, InventoryManager.TransactionType.IAP);
        InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Bucks, premiumCurrencyAmount, InventoryManager.TransactionType.IAP);

        // Null entries are logged and skipped, so the remaining awards are still granted.
        foreach (StoreItem item in productAwards)
        {
            if (item == null)
            {
                Debug.LogError("Why the fuck is a prod null?");
            }
            else
            {
                Debug.Log("ProductBundle.CompletePurchase() Adding product: " + item.productKey);
                InventoryManager.instance.PurchaseItem(item, InventoryManager.PurchaseType.Bundle);
            }
        }

        // ProductBundle is not a ConsumableItem, so PurchaseItem marks it owned by setting its
        // productKey to 1, after its contents are granted.
        InventoryManager.instance.PurchaseItem(this, InventoryManager.PurchaseType.Bundle);
    }
}
