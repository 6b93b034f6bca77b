// Stand-in for the Android Native plug-in's Google Play billing; for now it only compiles: it never connects and never reports a purchase.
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
	public GoogleProductTemplate GetProductDetails(string sku) => null;
	public bool IsProductPurchased(string sku) => false;
}

public class AndroidInAppPurchaseManager
{
	public static readonly AndroidInAppPurchaseManager Client = new AndroidInAppPurchaseManager();
	public static event Action<BillingResult> ActionBillingSetupFinished;
	public static event Action<BillingResult> ActionRetrieveProducsFinished;
	public static event Action<BillingResult> ActionProductPurchased;

	public readonly List<string> products = new List<string>();
	public AndroidInventory Inventory = new AndroidInventory();

	public void AddProduct(string sku) { products.Add(sku); }
	public void Connect() { }
	public void RetrieveProducDetails() { }
	public void Purchase(string sku) { }
}
