/*
 * Keeps the player's inventory in PlayerPrefs as one integer per key: consumables use their
 * ComsumableType name and owned items use their productKey set to 1. A single instance survives
 * scene loads and is reached through the static instance field. AddItemCount writes the new total.
 * The consumable paths also call the change delegates, and the ComsumableType overload updates
 * that type's InventoryListener list. PurchaseItem turns a StoreItem into these writes and then
 * saves PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InventoryManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; the static helpers and other classes rely on it being assigned.
    /// </summary>
    public static InventoryManager instance;

    public List<StoreItem> products;

    private bool initialized;

    /// <summary>
    /// Listeners grouped by consumable type, each listener held at most once per type.
    /// </summary>
    private Dictionary<ComsumableType, List<InventoryListener>> inventoryListeners = new Dictionary<ComsumableType, List<InventoryListener>>();
    private List<OnConsumableChanged> consumableChangeDelegates = new List<OnConsumableChanged>();

    private static string NO_ADS_KEY = "NoAdsPurcashed";
    private static string PREFS_INITIALIZED_PREFIX = "pRfInit";

    public static int GetConsumableCount(ComsumableType key)
    {
        return InventoryManager.instance.GetItemCount (key.ToString ());
    }

    public enum UpgradeableType
    {
        NONE
    }

    public enum ComsumableType
    {
        None,
        Coins,
        Bucks,
        MegaFood,
        RestOfGame,
    }

    public enum NonStoreInventoryItems
    {
        Quarter
    }

    public delegate void OnConsumableChanged();

    public enum PurchaseType
    {
        RealCash,
        RestoredPurchase,
        InGameCurrency,
        Achievement,
        Level,
        SpinnerReward,
        Bundle
    }

    public enum TransactionType
    {
        Earned,
        Spent,
        IAP
    }

    /// <summary>
    /// Pairs a fixed integer id with the matching ComsumableType: Bucks is 0 and Coins is 1. The
    /// two implicit conversions let one value serve both as a FLIPCurrencyValues index and as an
    /// inventory key.
    /// </summary>
    public sealed class CurrencyType
    {
        private readonly int Value;
        public static readonly CurrencyType Bucks = new CurrencyType(0, ComsumableType.Bucks);
        public static readonly CurrencyType Coins = new CurrencyType(1, ComsumableType.Coins);
        private readonly ComsumableType EnumValue;

        private CurrencyType(int val, ComsumableType enumVal)
        {
            this.Value = val;
            this.EnumValue = enumVal;
        }

        public static implicit operator int(InventoryManager.CurrencyType value)
        {
            return value.Value;
        }

        public static implicit operator InventoryManager.ComsumableType(InventoryManager.CurrencyType value)
        {
            return value.EnumValue;
        }
    }

    private static string DOUBLE_COINS_KEY = "DoubleCoinsIAP";

    /// <summary>
    /// Any later manager destroys its own GameObject, so the first one remains the only instance.
    /// </summary>
    private void Awake()
    {
        if (instance != null)
        {
            UnityEngine.Object.Destroy(gameObject);
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(this);
        }
    }

    /// <summary>
    /// On the first run for each app platform, a marker key is written. Both paths add zero coins,
    /// which creates the Coins key at 0 if it is missing and pushes the current coin total to
    /// registered listeners and change delegates.
    /// </summary>
    private void Start()
    {
        if (!PlayerPrefs.HasKey(PREFS_INITIALIZED_PREFIX + GameConstants.app_platform))
        {
            this.AddItemCount(InventoryManager.ComsumableType.Coins, 0, InventoryManager.TransactionType.Earned);
            PlayerPrefs.SetInt(PREFS_INITIALIZED_PREFIX + GameConstants.app_platform, 1);
        }
        this.AddItemCount(InventoryManager.ComsumableType.Coins, 0, InventoryManager.TransactionType.Earned);
    }

    /// <summary>
    /// Adding an equal delegate a second time does nothing, so each change calls it once.
    /// </summary>
    public void AddConsumableChangeDelegate(OnConsumableChanged del)
    {
        if (!this.consumableChangeDelegates.Contains(del))
            this.consumableChangeDelegates.Add(del);
    }

    public void RemoveConsumableChangeDelegate(OnConsumableChanged del)
    {
        if (this.consumableChangeDelegates.Contains(del))
            this.consumableChangeDelegates.Remove(del);
    }

    public int GetItemCount(ComsumableType key)
    {
        return GetItemCount(key.ToString());
    }

    public int GetItemCount(UpgradeableType key)
    {
        return GetItemCount(key.ToString());
    }

    /// <summary>
    /// A missing key reads as 0, so an item that was never stored counts as none.
    /// </summary>
    public int GetItemCount(string prodKey)
    {
        if (PlayerPrefs.HasKey(prodKey))
        {
            return PlayerPrefs.GetInt(prodKey);
        }
        return 0;
    }

    /// <summary>
    /// Needs a positive count, so a negative stored value is not owned here, while IsPurchased
    /// treats any nonzero value as purchased.
    /// </summary>
    public bool OwnsItem(string prodKey)
    {
        if (PlayerPrefs.HasKey(prodKey))
        {
            return PlayerPrefs.GetInt(prodKey) > 0;
        }
        return false;
    }

    /// <summary>
    /// A new listener gets the current count at once. Registering the same listener again neither
    /// adds it twice nor sends it another update.
    /// </summary>
    public void RegisterInventoryListener(ComsumableType cType, InventoryListener invListener)
    {
        if (!inventoryListeners.ContainsKey(cType))
        {
            inventoryListeners.Add(cType, new List<InventoryListener>());
        }
        if (!inventoryListeners[cType].Contains(invListener))
        {
            inventoryListeners[cType].Add(invListener);
            invListener.UpdateInventory(GetConsumableCount(cType));
        }
    }

    public void UnregisterInventoryListener(ComsumableType cType, InventoryListener invListener)
    {
        if (inventoryListeners.ContainsKey(cType) == false)
        {
            return;
        }

        if (inventoryListeners[cType].Contains(invListener))
        {
            inventoryListeners[cType].Remove(invListener);
        }
    }

    /// <summary>
    /// Writes through the string overload, then pushes the new total to that type's listeners.
    /// Example: with 40 Coins stored, AddItemCount(Coins, -15, Spent) stores 25 and each Coins
    /// listener receives 25.
    /// </summary>
    public int AddItemCount(ComsumableType key, int count, TransactionType transactionType)
    {
        int newCount = AddItemCount(key.ToString(), count, isConsumable: true);

        if (inventoryListeners.ContainsKey(key))
        {
            foreach (InventoryListener invListener in inventoryListeners[key])
            {
                invListener.UpdateInventory(newCount);
            }
        }

        FLIPCurrencyValues changeAmount = null;
        switch (key)
        {
            case ComsumableType.Bucks:
                changeAmount = new FLIPCurrencyValues((int)CurrencyType.Bucks, count);
                break;
            case ComsumableType.Coins:
                changeAmount = new FLIPCurrencyValues((int)CurrencyType.Coins, count);
                break;
        }

        if (count != 0 && changeAmount != null)
        {
            FLIPCurrencyValues inventoryTotal = new FLIPCurrencyValues();
            inventoryTotal.SetAmount((int)CurrencyType.Bucks, GetItemCount((InventoryManager.ComsumableType)CurrencyType.Bucks));
            inventoryTotal.SetAmount((int)CurrencyType.Coins, GetItemCount((InventoryManager.ComsumableType)CurrencyType.Coins));
        }

        return newCount;
    }

    /// <summary>
    /// Sets the count to 0 and tells the listeners, but unlike AddItemCount it does not call the
    /// change delegates.
    /// </summary>
    public void ResetInventory(InventoryManager.ComsumableType type)
    {
        PlayerPrefs.SetInt(type.ToString(), 0);
        if (inventoryListeners != null && inventoryListeners.ContainsKey(type))
        {
            foreach (InventoryListener invListener in inventoryListeners[type])
            {
                invListener.UpdateInventory(0);
            }
        }
    }

    public int AddItemCount(UpgradeableType key, int count)
    {
        int newCount = AddItemCount(key.ToString(), count, isConsumable: false);
        return newCount;
    }

    /// <summary>
    /// Adds count to the stored value with no bound, so negative results are stored as they are.
    /// Only consumable writes call the change delegates, and they run after the new value is
    /// stored.
    /// </summary>
    public int AddItemCount(string inventoryItemType, int count, bool isConsumable)
    {
        int currCount = GetItemCount(inventoryItemType);
        PlayerPrefs.SetInt(inventoryItemType, currCount + count);

        if (isConsumable == true && consumableChangeDelegates != null)
        {
            foreach (OnConsumableChanged del in consumableChangeDelegates)
            {
                del();
            }
        }

        return currCount + count;
    }

    private void SaveNewUpgradeValue(UpgradeableType key, float val)
    {
        PlayerPrefs.SetFloat(key.ToString() + "Value", val);
    }

    public float GetUpgradeValue(UpgradeableType key)
    {
        if (PlayerPrefs.HasKey(key.ToString()) == true)
        {
            return PlayerPrefs.GetFloat(key.ToString() + "Value");
        }
        return 0.0f;
    }

    /// <summary>
    /// Flag writes come first: a no-ads item sets the shared no-ads key, otherwise a simple on/off
    /// item sets its own key, and the DoubleCoins subcategory also sets its flag. A ConsumableItem
    /// then adds both of its amounts, counting RealCash and RestoredPurchase as IAP and every other
    /// purchase type as Earned. Any other item is marked owned by setting productKey to 1. The
    /// transaction log is committed and PlayerPrefs is saved last.
    /// </summary>
    public void PurchaseItem(StoreItem item, PurchaseType purchaseType)
    {
        if (item.isNoAds)
        {
            PlayerPrefs.SetInt(NO_ADS_KEY, 1);
        }
        else if (item.isSimpleOffOn)
        {
            PlayerPrefs.SetInt(item.productKey, 1);
        }

        if (item.subCategory == "DoubleCoins")
        {
            PlayerPrefs.SetInt(DOUBLE_COINS_KEY, 1);
        }

        if (item is ConsumableItem)
        {
            ConsumableItem consumableItem = (ConsumableItem)item;
            TransactionType transactionType = TransactionType.Earned;
            switch (purchaseType)
            {
                case PurchaseType.RealCash:
                case PurchaseType.RestoredPurchase:
                    transactionType = TransactionType.IAP;
                    break;
            }

            AddItemCount(consumableItem.consumableType, consumableItem.numberOfConsumables, transactionType);
            AddItemCount(consumableItem.consumableType2, consumableItem.numberOfConsumables2, transactionType);
        }
        else
        {
            PlayerPrefs.SetInt(item.productKey, 1);
        }
        StatsTracking.CommitLogTransaction();

        PlayerPrefs.Save();
    }

    public bool IsPurchased(string key)
    {
        if (PlayerPrefs.HasKey(key))
        {
            return PlayerPrefs.GetInt(key) != 0;
        }
        return false;
    }

    public bool IsNoAdsPurchased()
    {
        if (PlayerPrefs.HasKey(NO_ADS_KEY))
        {
            return PlayerPrefs.GetInt(NO_ADS_KEY) == 1;
        }
        return false;
    }

    public bool IsDoubleEarnedCoinsBought()
    {
        return PlayerPrefs.GetInt(DOUBLE_COINS_KEY, 0) == 1;
    }

    /// <summary>
    /// Consumables are granted on every completion, but other items only if not yet owned, so a
    /// repeated achievement does not grant them again. On the "Amazon" platform value a garbage
    /// collection is forced afterwards.
    /// </summary>
    public void AchievementComplete(StoreItem item)
    {
        if (item.isConsumable || !OwnsItem(item.productKey))
        {
            PurchaseItem(item, InventoryManager.PurchaseType.Achievement);
        }

        if ("Amazon" == GameConstants.app_platform)
        {
            GC.Collect();
        }
    }
}
