/*
 * Handles the one-time unlock purchase through Android in-app billing. Start registers the product
 * and connects. The setup callback requests product details, and that callback marks the manager
 * ready, builds the button label from the price and notes whether the product is already owned. A
 * tap on Unlock before then only records the wish, which the details callback carries out as Buy
 * or Restore. Either path ends with isUnlocked saved and MainScene reloaded behind an overlay.
 */
using UnityEngine;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Text.RegularExpressions;
using GameAnalyticsSDK;


public class PurchaseManager : MonoBehaviour
{
	public static PurchaseManager Instance {get; private set;}
	public string localizedPrice;
	private bool isInit = false;
	private bool wantsToPurchase = false;
	private bool hasPurchased = false;

	public const string UNLOCK = "com.melnorix.enyo.unlock";
	public OverlayController overlayController;

	void Awake()
	{
		if (Instance != null && Instance != this) { Destroy(gameObject); }
		Instance = this;

		// Once isUnlocked is saved the manager removes itself on the next load, so it exists only
		// while the game is still locked.
		if(ObscuredPrefs.GetBool("isUnlocked"))
			Destroy(gameObject);
		else
			DontDestroyOnLoad(gameObject);
	}

	void OnDestroy()
	{
		Instance = null;
	}

	void Start()
	{
		AndroidInAppPurchaseManager.Client.AddProduct (UNLOCK);

		AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;
		AndroidInAppPurchaseManager.Client.Connect(); 
	}

	public void Unlock()
	{
		wantsToPurchase = true;

		// Before details arrive, Unlock restarts the connection, and the details callback sees
		// wantsToPurchase and continues.
		if(!isInit)
			Start();
		else if(isInit && hasPurchased)
			Restore();
		else if (isInit && !hasPurchased)
			Buy();
	}

	private void Buy()
	{
		AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
		AndroidInAppPurchaseManager.Client.Purchase(UNLOCK);

	}

	public void Restore()
	{
		ObscuredPrefs.SetBool("isUnlocked", true);
		ObscuredPrefs.Save();

		// The message appears only when the player asked to unlock; the unlock itself is saved
		// either way.
		if (wantsToPurchase) {
			AndroidMessage.Create (LanguageManager.GetText ("unlock.restore.title"), LanguageManager.GetText ("unlock.restore.message"));
		}
		UIUtility.ToggleButtons(true);

		StartCoroutine(CoChangeScene("MainScene"));
	}

	private IEnumerator CoChangeScene(string scene){
		// The overlay fades in over 0.3 s at sorting order 99, so it covers the scene during the
		// one-second wait before loading.
		overlayController.DisplayOverlay(99, new Color32(16, 10, 8, 255));
		yield return new WaitForSeconds(1);
		LoadManager.LoadScene(scene);

	}

	private void OnBillingConnected(BillingResult result)
	{
		AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;
		
		if (result.IsSuccess) {
			AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrieveProductsFinised;
			AndroidInAppPurchaseManager.Client.RetrieveProducDetails();
		} else {
			Debug.Log ("Error: " + result.Response.ToString() + " --- " + result.Message);
			UIUtility.ToggleButtons(true);
		}
	}
	
	private void OnRetrieveProductsFinised(BillingResult result)
	{
		AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetrieveProductsFinised;

		if (result.IsSuccess) {
			// Only the first successful retrieval fills the label and acts on a pending request.
			if(!isInit){
				isInit = true;

				string unlockPrice = AndroidInAppPurchaseManager.Client.Inventory.GetProductDetails(UNLOCK).Price.ToString();
				string unlockPriceCode = AndroidInAppPurchaseManager.Client.Inventory.GetProductDetails(UNLOCK).PriceCurrencyCode;

				// Keeps only the digits, dots and commas of the price, so "$1.99" becomes "1.99";
				// the currency code is appended after it.
				unlockPrice = Regex.Replace(unlockPrice, "[^.,0-9]+", string.Empty);
				localizedPrice = LanguageManager.GetText("unlock.button.buy") + " " + unlockPrice + " " + unlockPriceCode;

				if(AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(UNLOCK)){
					localizedPrice = LanguageManager.GetText("unlock.button.restore");
					hasPurchased = true;
				}

				// The label goes to the main menu's unlock button only when MainScene is active.
				if(LoadManager.GetCurrentScene() == "MainScene")
					GameObject.Find("MainController").GetComponent<MainController>().unlockButtonText.SetText(localizedPrice);

				if(wantsToPurchase)
				{
					if(AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(UNLOCK))
						Restore();
					else
						Buy();
				}
			}
		} else {
			Debug.Log ("Error: " + result.Message + " " + result.Response.ToString());
			if (wantsToPurchase) {
				AndroidMessage.Create (LanguageManager.GetText ("unlock.error.title"), LanguageManager.GetText ("unlock.error.message"));
			}
			UIUtility.ToggleButtons(true);
		}
	}
	
	void OnProductPurchased (BillingResult result) {
		AndroidInAppPurchaseManager.ActionProductPurchased -= OnProductPurchased;


		UIUtility.ToggleButtons(true);

		if (result.IsSuccess) {
			// Only a result for the unlock SKU is recorded and saved; the buttons were already
			// re-enabled whatever the outcome.
			if(result.Purchase.SKU == UNLOCK)
			{
				GameAnalytics.NewBusinessEventGooglePlay("USD", 199, "Unlock", "Unlock", string.Empty, result.Purchase.OriginalJson, result.Purchase.Signature);
				ObscuredPrefs.SetBool("isUnlocked", true);
				ObscuredPrefs.Save();
				AndroidMessage.Create(LanguageManager.GetText("unlock.complete.title"), LanguageManager.GetText("unlock.complete.message"));
				StartCoroutine(CoChangeScene("MainScene"));
			}
		} else {
			AndroidMessage.Create(LanguageManager.GetText("unlock.error.title"), LanguageManager.GetText("unlock.error.message"));
		}
		Debug.Log ("Purchased Responce: " + result.Response.ToString() + " " + result.Message);
	}
}
