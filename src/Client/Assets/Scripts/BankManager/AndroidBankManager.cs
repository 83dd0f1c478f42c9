/*
 * Wraps the Google Play billing plugin in a lazily created singleton that loads product info, buys
 * and consumes products, and answers through caller callbacks. Init subscribes handlers to the
 * plugin's static events and starts billing setup. Until the billing-supported event sets
 * BankManager.isInited, each public call stores a deferred action in initCallback and calls Init
 * instead of acting. Purchase and consume keep only the latest callback and product id in fields,
 * so the event handlers answer whichever request was made last.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class AndroidBankManager
{
	#region General

	private static AndroidBankManager _instance;

	/// <summary>
	/// Product details from the last successful inventory query; null until one succeeds, and every
	/// filtered result is taken from it.
	/// </summary>
	private List<GoogleSkuInfo> products;
	private Action<string> purchaseCallback;
	private Action<string, BankManager.productPurchaseResults> restoreTransactionCallback;
	private Action<BankManager.productPurchaseResults, string> consumeCallback;
	/// <summary>
	/// Product ids saved by Purchase and Consume so the plugin's events, which come back later, can
	/// name the product they finished.
	/// </summary>
	private string purchaseCallbackProductIdentifier;
	private string consumeCallbackProductIdentifier;

	/// <summary>
	/// Single deferred action, run once when billing setup reports either outcome; a second call
	/// made before that replaces the first.
	/// </summary>
	private Action initCallback;
	/// <summary>
	/// Callbacks waiting for the outstanding inventory query, each keyed to the product ids it
	/// asked for.
	/// </summary>
	private Dictionary<Action<BankManager.productRetrieveResults, List<GoogleSkuInfo>>, string[]> productRequestQueue = new Dictionary<Action<BankManager.productRetrieveResults, List<GoogleSkuInfo>>, string[]>();

	public static AndroidBankManager instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new AndroidBankManager();
			}
			return _instance;
		}
	}

	#endregion

	public void Init()
	{
		if (BankManager.isInited)
			return;

		Debug.Log("Bank Manager Init");

		GoogleIABManager.billingSupportedEvent += BillingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += BillingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent += QueryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent += QueryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += PurchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent += PurchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += PurchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent += ConsumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent += ConsumePurchaseFailedEvent;

		// The outcome arrives through BillingSupportedEvent or BillingNotSupportedEvent, both of
		// which run initCallback.
		GoogleIAB.init("YOUR_GOOGLE_PLAY_LICENSE_KEY");
	}

	public bool IsCanMakePayments
    {
        get 
        {
            // Constant result: no check against the device or store is made.
            return true;
        }
    }
	
	public void GetProducts(Action<BankManager.productRetrieveResults, List<GoogleSkuInfo>> clback, string[] productIdentifiers)
	{
		if(!BankManager.isInited)
		{
			// Retries once setup answers; if billing stayed unsupported, it instead reports
			// success with entries filtered from products.
			initCallback = () =>
            {
                if(BankManager.isInited)
                {
                    GetProducts(clback, productIdentifiers);
                }
                else
                {
                    if(clback != null)
                        clback(BankManager.productRetrieveResults.success, products.Where(a => productIdentifiers.Contains(a.productId)).ToList());
                }
            };
            Init();
			return;
		}

		// After a successful query, requests are served from products without a new query, e.g.
		// cached ids a, b, c and a request for a and c yield those two entries.
		if(BankManager.productRequestState == BankManager.productRetrieveStates.success)
		{
			Debug.Log("Product request already done. Calling callback with success result");
            // Product request already done. Just call success callback.
			if(clback != null)
                clback(BankManager.productRetrieveResults.success, products.Where(a => productIdentifiers.Contains(a.productId)).ToList());
			return;
		}
		
		// Only a fresh or failed state starts a query; while one is pending, a further call only
		// logs, and its callback is neither queued nor called.
		if(BankManager.productRequestState == BankManager.productRetrieveStates.not_called || BankManager.productRequestState == BankManager.productRetrieveStates.failed)
		{
			if(productIdentifiers == null)
				return;

			if(clback == null)
				return;

			Debug.Log("starting bank products request");

			GoogleIAB.queryInventory( productIdentifiers);
			BankManager.productRequestState = BankManager.productRetrieveStates.pending;
			productRequestQueue.Add(clback, productIdentifiers);
		}
        else
        {
            Debug.Log("Product retrieve state: " + BankManager.productRequestState);
        }
	}
	
	public void Purchase(Action<string> clback, string sku)
	{
		if(!BankManager.isInited)
		{
            // If billing turns out unsupported, the purchase is only logged as failed and clback
            // is never called.
            initCallback = () =>
            {
                if (BankManager.isInited)
                {
                    Purchase(clback, sku);
                }
                else
                {
                    OnPurchaseFail(sku);
                }
            };
            Init();
            return;
		}

		Debug.Log("Purchase!!!");
		// Clears the restore callback and overwrites any earlier purchase callback and id, so only
		// the latest purchase is answered.
		restoreTransactionCallback = null;		
		purchaseCallback = clback;
        purchaseCallbackProductIdentifier = sku;        
        Debug.Log(sku);
        GoogleIAB.purchaseProduct(sku);
    }
    
    public void Consume(string sku, Action<BankManager.productPurchaseResults, string> clback)
    {
		if(!BankManager.isInited)
		{
			// If billing is unsupported, the callback is stored and ConsumePurchaseFailedEvent is
			// called directly so clback still receives a failed result.
			initCallback = ()=>
            {
                if(BankManager.isInited)
                {
                    Consume(sku, clback);
                }
                else
                {
                    consumeCallback = clback;
                    consumeCallbackProductIdentifier = sku;
                    ConsumePurchaseFailedEvent(string.Empty);
                }
            };
			Init();
			return;
        }
        consumeCallback = clback;
        consumeCallbackProductIdentifier = sku;
        GoogleIAB.consumeProduct(sku);
    }

	#region Event handlers

	void BillingSupportedEvent()
	{
        Debug.Log("_billingSupportedEvent");
		
		// Setting the flag before running initCallback lets the deferred call take its inited
		// branch instead of the fallback.
		BankManager.isInited = true;
		if(initCallback != null)
		{
			initCallback();
			initCallback = null;
		}
	}
	
	void BillingNotSupportedEvent(string msg)
	{
        Debug.Log("_billingNotSupportedEvent: " + msg);
		if(initCallback != null)
		{
			initCallback();
			initCallback = null;
		}
	}

	void QueryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skuInfos)
	{
        Debug.Log("_queryInventorySucceededEvent");

		// Replaces the cache with the full list returned, then answers each queued callback with
		// only the entries matching its own ids, and empties the queue.
		products = skuInfos;
		BankManager.productRequestState = BankManager.productRetrieveStates.success;
		foreach (var clback in productRequestQueue.Keys)
		{
			clback(BankManager.productRetrieveResults.success, products.Where(a => productRequestQueue[clback].Contains(a.productId)).ToList());
		}
		productRequestQueue.Clear();
    }

	void QueryInventoryFailedEvent(string msg)
	{
        Debug.Log("_queryInventoryFailedEvent: " + msg);

		// The failed state lets the next GetProducts call start a new query; queued callbacks get
		// cant_purchase and an empty list.
		BankManager.productRequestState = BankManager.productRetrieveStates.failed;
		foreach (var clback in productRequestQueue.Keys)
		{
			clback(BankManager.productRetrieveResults.cant_purchase, new List<GoogleSkuInfo>());
		}
		productRequestQueue.Clear();
    }

    void PurchaseCompleteAwaitingVerificationEvent(string msg1, string msg2)
    {
        Debug.Log("_purchaseCompleteAwaitingVerificationEvent");
    }

    void PurchaseSucceededEvent(GooglePurchase purchase)
	{
        Debug.Log("_purchaseSucceededEvent");
	    // Sends the package name, product id and purchase token to the game server; the reply is
	    // logged, then the stored product id, not purchase.productId, is reported as bought.
	    Garmerel.Server.RequestBilling.Default(purchase.packageName, purchase.productId, purchase.purchaseToken, (status, result) =>
        {
            Debug.Log(result);
            OnPurchaseServerCallback();
        });
    }

    void OnPurchaseServerCallback()
    {
        Debug.Log("_purchaseSucceededEvent");
        OnPurchaseSuccesful(purchaseCallbackProductIdentifier);
    }

    void PurchaseFailedEvent(string msg, int response)
	{
        Debug.Log("_purchaseFailedEvent:" + msg + " / response: " + response); 
        // Only this exact message text counts as a cancel; any other failure consumes the stored
        // product and, through OnProductConsumeRequestDone, tries the purchase again.
        if(msg == "User canceled. (response: -1005:User cancelled)")
        {
            OnPurchaseCancel(null);
        }
        else
        {
            Consume(purchaseCallbackProductIdentifier, OnProductConsumeRequestDone);
        }
    }

    void ConsumePurchaseSucceededEvent(GooglePurchase purchase)
	{
        Debug.Log("_consumePurchaseSucceededEvent");
		if(consumeCallback != null)
		{
			consumeCallback(BankManager.productPurchaseResults.success, consumeCallbackProductIdentifier);
		}
		consumeCallback = null;
    }
    
    void ConsumePurchaseFailedEvent(string msg)
	{
        Debug.Log("_consumePurchaseFailedEvent");
		if(consumeCallback != null)
		{
			consumeCallback(BankManager.productPurchaseResults.failed, consumeCallbackProductIdentifier);
		}
		consumeCallback = null;
    }

    void OnProductConsumeRequestDone(BankManager.productPurchaseResults purchaseResult, string productIdentifier)
    {
        switch(purchaseResult)
        {
            case BankManager.productPurchaseResults.success:
                // Purchase again!
                AndroidBankManager.instance.Purchase(purchaseCallback, productIdentifier);
                break;
            default:
                OnPurchaseFail(productIdentifier);
                break;
        }
    }
	
	void OnPurchaseFail(string productIdentifier)
	{
        Debug.Log("purchase failed. message: " + productIdentifier);
	}

	void OnPurchaseCancel(string cancelMessage)
	{
        Debug.Log("purchase canceled. ");
    }

	void OnPurchaseSuccesful(string productIdentifier)
    {
		if (purchaseCallback != null)
		{
			purchaseCallback(productIdentifier);
		}

	    // Revenue is reported with the price from BankLibrary's entry for this product id.
	    BankLibItem temp = BankLibrary.instance.GetByIdentifier(productIdentifier);
	    AppsFlyerHelper.SendRevenue(temp.price.ToString(), productIdentifier);
    }
	#endregion
}
