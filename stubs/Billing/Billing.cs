// Stand-in for the Android Native plug-in's Google Play billing: connects, lists the added products at the store's price, answers every purchase unpaid; only a test's own call marks a product bought.
using System;
using System.Collections.Generic;

public class GooglePurchaseTemplate
{
	public string SKU = "";
	public string OriginalJson = "";
	public string Signature = "";
}

public class GoogleProductTemplate
{
	public string SKU = "";
	public float Price;
	public string PriceCurrencyCode = "";
}

public class BillingResult
{
	public int Response;
	public string Message = "";
	public GooglePurchaseTemplate Purchase;
	public bool IsSuccess => Response == 0;
}

public class AndroidInventory
{
	internal readonly List<GoogleProductTemplate> products = new List<GoogleProductTemplate>();

	public GoogleProductTemplate GetProductDetails(string sku) => products.Find(p => p.SKU == sku);
	public bool IsProductPurchased(string sku) => AndroidInAppPurchaseManager.Bought.Contains(sku);
}

public class AndroidInAppPurchaseManager
{
	public static readonly AndroidInAppPurchaseManager Client = new AndroidInAppPurchaseManager();
	public static event Action<BillingResult> ActionBillingSetupFinished;
	public static event Action<BillingResult> ActionRetrieveProducsFinished;
	public static event Action<BillingResult> ActionProductPurchased;

	// The store's price for every product, and what the account has bought: only a test adds to it.
	const float StorePrice = 1.99f;
	const string StoreCurrency = "USD";
	public static readonly HashSet<string> Bought = new HashSet<string>();

	public readonly List<string> products = new List<string>();
	public AndroidInventory Inventory = new AndroidInventory();

	public void AddProduct(string sku) { products.Add(sku); }

	public void Connect() { ActionBillingSetupFinished?.Invoke(new BillingResult { Message = "connected" }); }

	public void RetrieveProducDetails()
	{
		Inventory = new AndroidInventory();
		foreach (string sku in products)
			Inventory.products.Add(new GoogleProductTemplate { SKU = sku, Price = StorePrice, PriceCurrencyCode = StoreCurrency });
		ActionRetrieveProducsFinished?.Invoke(new BillingResult { Message = "inventory" });
	}

	// Response 6 is billing's ERROR: no payment is ever made here.
	public void Purchase(string sku)
	{
		ActionProductPurchased?.Invoke(new BillingResult { Response = 6, Message = "unpaid" });
	}
}
