/*
 * Holds the inspector data for one purchasable item: descriptions, prices, flags, store product
 * ids and display colors. The sale price applies only while isOnSale is set. Sorting follows
 * displayOrder through IComparable, and ownership and counts are read from InventoryManager by
 * productKey.
 */
using System;
using UnityEngine;

public class StoreItem : MonoBehaviour, IComparable
{
    public enum ActionType
    {
        None,
        Offers,
        FacebookConnect
    }
    public string productKey;
    public string productName;
    public string productDesc;
    public string lockedDesc;
    public string alreadyBoughtDesc;
    public GameObject buttonPrefab;
    public string subCategory;
    public float displayOrder;
    public bool isVisible = true;
    public int regularPrice;

    /// <summary>
    /// Hidden from the inspector, so it is not set there. GetCurrentPrice uses it only while
    /// isOnSale is true.
    /// </summary>
    [HideInInspector]
    public int salePrice;
    public bool isOnSale;
    public string saleDesc;
    public string priceString;
    public bool isInventoried;
    public bool isDefault;
    public bool isFeatured;
    public bool allowPriceColoring = true;
    public Color uncolouredPriceColor = Color.yellow;
    public Color affordablePriceColor = Color.green;
    public Color unaffordablePriceColor = Color.red;
    public Color featuredPriceColor = Color.blue;
    public bool isHiddenIfOwned;
    public bool isNoAds;
    public bool isSimpleOffOn;
    public ActionType actionType;

    public string appleProductId;
    public string googleProductId;

    public Texture2D buttonIcon;
    public Texture2D buttonIconLocked;

    public bool isConsumable;

    public bool usesInGameCurrency = true;
    public InventoryManager.ComsumableType currencyUsed = InventoryManager.ComsumableType.Coins;

    public float unlockedAtLevel;

    public StoreItem()
    {
    }

    private void Start()
    {
    }

    public virtual string GetDescription()
    {
        return productDesc;
    }

    public virtual string GetLockedDescription()
    {
        return lockedDesc;
    }

    /// <summary>
    /// Example: with regularPrice 100 and salePrice 60, this returns 60 while isOnSale is true and
    /// 100 otherwise.
    /// </summary>
    public virtual int GetCurrentPrice()
    {
        if (isOnSale)
        {
            return salePrice;
        }
        return regularPrice;
    }

    public virtual InventoryManager.ComsumableType GetCurrencyUsed()
    {
        return this.currencyUsed;
    }

    /// <summary>
    /// Sorts ascending by displayOrder, so 1.0 comes before 2.5. Equal orders return 0 and keep no
    /// fixed relative order under the unstable List.Sort.
    /// </summary>
    public int CompareTo(object otherObj)
    {
        StoreItem otherItem = (StoreItem)otherObj;
        if (displayOrder > otherItem.displayOrder)
        {
            return 1;
        }
        if (displayOrder < otherItem.displayOrder)
        {
            return -1;
        }
        return 0;
    }

    public bool IsBuyable(int currency = -1)
    {
        if (currency > -1)
        {
            if (!isOnSale || salePrice >= currency)
            {
                if (regularPrice >= currency)
                {
                    return false;
                }
            }
        }
        // Regardless of the currency check, default items and hidden items are not buyable.
        if (isDefault || !isVisible)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Owned means IsPurchased, which accepts any nonzero value stored under productKey.
    /// </summary>
    public bool isOwned()
    {
        return InventoryManager.instance.IsPurchased(productKey);
    }

    /// <summary>
    /// Only inventoried items show a count, read from PlayerPrefs under productKey. Other items
    /// return an empty string.
    /// </summary>
    public virtual string GetInventoryText()
    {
        if (isInventoried)
        {
            return "You have: " + InventoryManager.instance.GetItemCount((productKey)).ToString();
        }
        return string.Empty;
    }

    public virtual string GetPriceString()
    {
        return GetCurrentPrice().ToString();
    }
}
