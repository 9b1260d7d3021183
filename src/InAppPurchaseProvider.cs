/*
 * Base store provider whose virtual members have neutral defaults: purchase and report do nothing,
 * no consume is needed, purchases are allowed and no init is running. Platform providers override
 * only what their store needs. Its one real behavior is error display: ShowErrorDialog looks up a
 * dialog, from the game flow or else from the Game object's main menu dialog, caches it, and shows
 * the message after a short frame delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InAppPurchaseProvider : MonoBehaviour
{
    protected InAppPurchase.OnPricesUpdated pricesUpdatedDelegate;
    protected InAppPurchase.OnPurchaseSuccessfull purchaseSuccessfullDelegate;
    protected InAppPurchase.OnPurchaseCancel purchaseCanceledDelegate;

    /// <summary>
    /// Cached after the first successful lookup, so later error dialogs reuse it without searching
    /// again.
    /// </summary>
    private GenericDialog dialog;

    protected float purchaseTimeOut = 20f;

    protected Dictionary<string, string> productIdToPrice = new Dictionary<string, string>();

    public InAppPurchaseProvider()
    {
    }

    public virtual bool InitOnAwake()
    {
        return true;
    }

    public virtual void StartPurchase(StoreItem storeItem)
    {
    }

    public virtual bool DoConsumeBeforeAdding(StoreItem product)
    {
        return false;
    }

    public virtual void ReportPurchase(FLIPCurrencyValues productValues, FLIPCurrencyValues inventoryValues, StoreItem product, string receipt, string signedData)
    {
    }

    public virtual bool DoConsumeBeforeAdding()
    {
        return false;
    }

    public virtual void ReportPurchase(FLIPCurrencyValues productValues, FLIPCurrencyValues inventoryValues, string productIdentifier, string receipt, string signedData)
    {
    }

    public virtual bool CanMakePurchase()
    {
        return true;
    }

    /// <summary>
    /// If neither source has a dialog, nothing is shown and the lookup is retried on the next call.
    /// </summary>
    public virtual void ShowErrorDialog(string title, string body, string ok)
    {
        if (dialog == null)
        {
            UnityEngine.Debug.Log("  dialog null, try to find one");
            if (GameGUI.GetGameFlow() != null)
            {
                dialog = GameGUI.GetGameFlow().dialog;
            }
            else
            {
                GameObject gameObj = GameObject.Find("Game");
                if (gameObj != null)
                {
                    Game game = gameObj.GetComponent<Game>();
                    if ((game != null) && (game.mainMenuDialog != null))
                    {
                        dialog = game.mainMenuDialog;
                    }
                }
            }
        }
        if (dialog != null)
        {
            base.StartCoroutine(ShowDialogDelayed(title, body));
        }
        else
        {
            UnityEngine.Debug.Log("  couldn't find dialog");
        }
    }

    /// <summary>
    /// Yields ten end-of-frame waits, about ten rendered frames, before calling ShowOk with no
    /// callback.
    /// </summary>
    private IEnumerator ShowDialogDelayed(string title, string body)
    {
        int i = 0;
        while (i < 10)
        {
            yield return new WaitForEndOfFrame();
            i++;
        }
        UnityEngine.Debug.Log("Show ok with title: " + title);
        this.dialog.ShowOk(title, body, null, true);
    }

    /// <summary>
    /// Default makes no store query and only notifies price listeners with whatever prices are
    /// already known.
    /// </summary>
    public virtual void RequestProductList()
    {
        InAppPurchase.instance.NotifyPriceUpdateDelegates();
    }

    public virtual void Init()
    {
    }

    public virtual bool IsIniting()
    {
        return false;
    }
}
