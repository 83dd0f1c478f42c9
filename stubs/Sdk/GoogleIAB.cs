// Stands in for Prime31's Google In-App Billing plugin (GoogleIAB, GoogleIABManager, GoogleSkuInfo, GooglePurchase) as
// AndroidBankManager calls it. The store lists every product asked for, at one price; a purchase answers as the player
// cancelling it (unpaid), unless a test's own call set GoogleIAB.TestPays: then it is paid and the product is owned
// until consumed. Answers come as GoogleIABManager events on a later frame, as the plugin's messages from Java did.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GoogleSkuInfo
{
	public string productId;
	public string price;
}

public class GooglePurchase
{
	public string packageName;
	public string productId;
	public string purchaseToken;
}

public static class GoogleIAB
{
	// Set only by a test's own call; nothing in the game or the host sets it.
	public static bool TestPays;

	static Dictionary<string, GooglePurchase> bought;   // made on first use: a reset of the statics empties it
	static Dictionary<string, GooglePurchase> owned { get { return bought ?? (bought = new Dictionary<string, GooglePurchase>()); } }

	public static void init(string publicKey)
	{
		Debug.Log("GoogleIAB: init");
		GoogleIABManager.Later(() => GoogleIABManager.billingSupportedEvent?.Invoke());
	}

	public static void queryInventory(string[] skus)
	{
		Debug.Log("GoogleIAB: queryInventory " + string.Join(", ", skus));
		var purchases = owned.Values.ToList();
		var infos = skus.Select(sku => new GoogleSkuInfo { productId = sku, price = "$0.99" }).ToList();
		GoogleIABManager.Later(() => GoogleIABManager.queryInventorySucceededEvent?.Invoke(purchases, infos));
	}

	public static void purchaseProduct(string sku)
	{
		Debug.Log("GoogleIAB: purchaseProduct " + sku);
		if (owned.ContainsKey(sku))
			GoogleIABManager.Later(() => GoogleIABManager.purchaseFailedEvent?.Invoke("Unable to buy item (response: 7:Item Already Owned)", 7));
		else if (!TestPays)
			GoogleIABManager.Later(() => GoogleIABManager.purchaseFailedEvent?.Invoke("User canceled. (response: -1005:User cancelled)", -1005));
		else
		{
			// the game's package, as its Play store URL (ResultWindow) names it
			var purchase = owned[sku] = new GooglePurchase { packageName = "com.garmerel.barunner", productId = sku, purchaseToken = Guid.NewGuid().ToString("N") };
			GoogleIABManager.Later(() => GoogleIABManager.purchaseSucceededEvent?.Invoke(purchase));
		}
	}

	public static void consumeProduct(string sku)
	{
		Debug.Log("GoogleIAB: consumeProduct " + sku);
		GooglePurchase purchase;
		if (owned.TryGetValue(sku, out purchase) && owned.Remove(sku))
			GoogleIABManager.Later(() => GoogleIABManager.consumePurchaseSucceededEvent?.Invoke(purchase));
		else
			GoogleIABManager.Later(() => GoogleIABManager.consumePurchaseFailedEvent?.Invoke("Item not owned: " + sku));
	}
}

public class GoogleIABManager : MonoBehaviour
{
	public static Action billingSupportedEvent;
	public static Action<string> billingNotSupportedEvent;
	public static Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static Action<string> queryInventoryFailedEvent;
	public static Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static Action<GooglePurchase> purchaseSucceededEvent;
	public static Action<string, int> purchaseFailedEvent;
	public static Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static Action<string> consumePurchaseFailedEvent;

	static GoogleIABManager instance;
	readonly Queue<Action> answers = new Queue<Action>();

	internal static void Later(Action answer)
	{
		if (instance == null)
		{
			var go = new GameObject("GoogleIABManager");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<GoogleIABManager>();
		}
		instance.answers.Enqueue(answer);
	}

	void Update()
	{
		for (int n = answers.Count; n > 0; n--)
			answers.Dequeue()();
	}
}
