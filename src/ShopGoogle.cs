/*
 * Connects the shop to Google Play in-app billing through the GoogleIAB plugin. OnEnable
 * subscribes to the plugin's events, creates the GoogleIABManager object that receives them, and
 * initialises billing. VerifyProducts gathers SKUs and queries inventory once billing is known to
 * be supported, and the inventory result copies store prices onto shop products. Each purchase is
 * sent to the game server for validation; a consumable is consumed only after a 200 reply, and a
 * non-consumable is routed to a controller by its SKU.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class ShopGoogle : ShopBase
{
	/// <summary>
	/// Path appended to NetworkController.BASE_URL for the server validation request.
	/// </summary>
	public const string METHOD_GOOGLEVERIFY = "shop/google/validate";
	/// <summary>
	/// Static, so it is shared by every instance; billing events set it, and VerifyProducts and
	/// RestoreCompleatedPurchase read it.
	/// </summary>
	static bool GPbillingSupported = false;
	/// <summary>
	/// False until the first inventory query succeeds. The first query only loads prices; later
	/// queries also re-send each owned purchase for validation.
	/// </summary>
	private bool startVarification;
	private string[] skus;
	/// <summary>
	/// Set when VerifyProducts ran the query itself, so billingSupportedEvent does not query a
	/// second time.
	/// </summary>
	private bool isVarified;


	void OnEnable()
	{
		GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
		GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;

		// the manager must exist so that our receiver methods get called from Java
		new GameObject( "GoogleIABManager" ).AddComponent<GoogleIABManager>();

		var GooglePayKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
		GoogleIAB.init(GooglePayKey);
	}

	void OnDisable()
	{
		// Remove all event handlers
		GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
		GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;

		GoogleIAB.unbindService();
	}

	#region Raised

	void billingSupportedEvent()
	{
		if (GameSettings.debugMode)
			Debug.Log ("Android In-App Billing supported");

		GPbillingSupported = true;

		// Covers VerifyProducts running before billing support was reported: the SKUs were stored
		// but not yet queried.
		if (!isVarified && skus != null && skus.Length > 0) {
			GoogleIAB.queryInventory (skus);
		}
	}


	void billingNotSupportedEvent( string error )
	{
		GPbillingSupported = false;
		if (GameSettings.debugMode)
			Debug.LogWarning ("Billing NOT supported! We should shut down all shop functionality.");
	}

	void purchaseCompleteAwaitingVerificationEvent( string signedData, string signature )
	{
		if (GameSettings.debugMode)
			Debug.Log( "purchaseSignatureVerifiedEvent. signedData: " + signedData + ", signature: " + signature );
	}

	void purchaseSignatureVerificationFailedEvent(Hashtable payload)
	{
		if (GameSettings.debugMode)
			Debug.LogWarning ("purchaseSignatureVerificationFailedEvent");
	}

	/// <summary>
	/// Also called for each owned purchase from queryInventorySucceededEvent. The request carries
	/// the token and the signed purchase data. A SKU the shop cannot find takes the non-consumable
	/// path. On a network failure either branch goes to OnVerificationUnavailable.
	/// </summary>
	void purchaseSucceededEvent( GooglePurchase purchase )
	{
		if (GameSettings.debugMode)
			Debug.Log( "purchaseSucceededEvent: " + purchase );


		Request request = NetworkController.Instance.CreateRequest ();
		request.UseToken ();
		request.AddField ("signedData", purchase.originalJson);
		request.AddField ("signature", purchase.signature);
		Product product = ShopManager.Instance.FindByExternalSKU (purchase.productId);
		if(product!= null && ShopManager.Instance.isConsumable(product)){
				if (GameSettings.debugMode) {
					Debug.Log("Consume");
				}
				NetworkController.Instance.GenericSend<ShopPurchaseResponse> (request, NetworkController.BASE_URL + METHOD_GOOGLEVERIFY, OnPurchase, () => {
						OnVerificationUnavailable (purchase);
				} );			
		}else {
			if (GameSettings.debugMode) {
				Debug.Log("Not Consume");
			}
			NetworkController.Instance.GenericSend<ShopPurchaseResponse> (request, NetworkController.BASE_URL + METHOD_GOOGLEVERIFY, OnPurchaseNonConsume, ()=> {
					OnVerificationUnavailable (purchase);
			});
			
		}
	}

	void purchaseFailedEvent( string error,int error_code )
	{
		if (GameSettings.debugMode)
			Debug.Log( "purchaseFailedEvent: " + error );
		// Cleared so that a failed purchase does not count as one started by Purchase.
		fireBussinesEvent = false;
		purchaseFailEvent(error_code.ToString());
	}

	void consumePurchaseSucceededEvent( GooglePurchase purchase )
	{
		if (GameSettings.debugMode)
			Debug.Log("consumptionSucceededEvent: " + purchase);
	}

	void consumePurchaseFailedEvent(string error)
	{
		if (GameSettings.debugMode)
			Debug.Log("consumptionFailedEvent: " + error);
	}


	void queryInventorySucceededEvent(  List<GooglePurchase> purchases, List<GoogleSkuInfo> catalogue )
	{
		if (GameSettings.debugMode)
			Debug.Log( "queryInventorySucceededEvent");
		if (GameSettings.debugMode)
			Debug.Log( "purchases.Count" + purchases.Count);

		// With startVarification false, the first successful query skips this step and only fills
		// in prices.
		if (startVarification)
			purchases.ForEach (
				obj => {
					purchaseSucceededEvent(obj);
			});

		startVarification = true;

		if (GameSettings.debugMode)
			Debug.Log( "ShopManager Count:" + ShopManager.Instance.currentInventory.products.Length);
		if (GameSettings.debugMode)
			Debug.Log( "catalogue Count:" + catalogue.Count);

		catalogue.ForEach (
			obj => {
				if (GameSettings.debugMode)
					Debug.Log( "FindByExternalSKU: " + obj.productId);
				Product product = ShopManager.Instance.FindByExternalSKU (obj.productId);
				if (GameSettings.debugMode && product != null)
					Debug.Log( "Product: "+  product.sku);
				if (GameSettings.debugMode)
					Debug.Log( "Product: "+  obj.priceCurrencyCode);
				if (product != null){
					product.price_currency = obj.priceCurrencyCode;
				}
				if (product != null){
					// Play reports prices in micros, so 990000 becomes 0.99.
					product.externalPrice.quantity = (float)(obj.priceAmountMicros / 1000000.0);
				}
			});
		  // Broadcast once after the whole catalogue is processed, even if no product matched.
		  Messenger.Broadcast("OnProductsVerified");
	}

	void queryInventoryFailedEvent( string error )
	{
		if (GameSettings.debugMode)
			Debug.LogError( "queryInventoryFailedEvent: " + error );
	}

	void transactionsRestoredEvent()
	{
		if (GameSettings.debugMode)
			Debug.Log( "transactionsRestoredEvent" );
	}

	void transactionRestoreFailedEvent( string error )
	{
		if (GameSettings.debugMode)
			Debug.Log( "transactionRestoreFailedEvent: " + error );
	}

	#endregion

	/// <summary>
	/// Base bookkeeping runs first. The result arrives later through purchaseSucceededEvent or
	/// purchaseFailedEvent.
	/// </summary>
	public override void Purchase (Product item)
	{
		base.Purchase (item);
		fireBussinesEvent = true;
		GoogleIAB.purchaseProduct(item.externalPrice.sku);

	}

	/// <summary>
	/// Flattens each product's GetItemsSKU into one array and keeps it for later queries. The local
	/// list hides the field, hence the this. prefix.
	/// </summary>
	public override void VerifyProducts (Product[] items)
	{
		base.VerifyProducts (items);
		List<string> skus = new List<string> ();
		foreach (Product item in items) {
			skus.AddRange(item.GetItemsSKU ());
		}
		this.skus = skus.ToArray ();
		if (GPbillingSupported) {
			isVarified = true;
			GoogleIAB.queryInventory (this.skus);
		}
	}

	public void OnPurchase (ShopPurchaseResponse response) {
		if (GameSettings.debugMode)
			Debug.Log("OnPurchase" + response.code);
			// Consumes by the store SKU so the item can be bought again, then completes by the
			// internal SKU. On any other code the purchase stays unconsumed.
			if (response.code == 200) {
				GoogleIAB.consumeProduct (response.externalSku);
				purchaseCompleteEvent (response.sku);
			} else {
				PopupStack.Instance.ShowMessage(Localization.Get("const_transaction_not_valid"));
			}
	}
	
	private void OnVerificationUnavailable (GooglePurchase purchase) {
		// The purchase is left unconsumed so it is verified again on the next inventory query.
		if (GameSettings.debugMode)
			Debug.Log("OnVerificationUnavailable" + purchase.productId);
		PopupStack.Instance.ShowMessage(Localization.Get("const_transaction_not_valid"));
	}

	/// <summary>
	/// Consumes and completes without asking the server; the purchase's productId is used as the
	/// store SKU.
	/// </summary>
	public void OnPurchaseWithoutServer (GooglePurchase purchase, Product p) {
		if (GameSettings.debugMode)
			Debug.Log("OnPurchaseWithoutServer" + purchase.productId);
			GoogleIAB.consumeProduct (purchase.productId);
			purchaseCompleteEvent (p.sku);
	}
	
	public void OnPurchaseNonConsume (ShopPurchaseResponse response) {
		if (response.code == 200) {
			if (GameSettings.debugMode)
				Debug.Log("OnPurchaseNonConsume" + response.sku);
			// If Find returns null, ExecuteNonConsumablePurchase does nothing, yet
			// purchaseCompleteEvent still fires.
			ExecuteNonConsumablePurchase (ShopManager.Instance.Find(response.sku));
			purchaseCompleteEvent (response.sku);
		} 
		else
		{
			PopupStack.Instance.ShowMessage(Localization.Get("const_transaction_not_valid"));
		}
	}
	public void OnPurchaseNonConsumeWithoutServer (Product p) {
		if (GameSettings.debugMode)
			Debug.Log("OnPurchaseNonConsumeWithoutServer" + p.sku);
			ExecuteNonConsumablePurchase (p);
			purchaseCompleteEvent (p.sku);
	}

	private void ExecuteNonConsumablePurchase (Product p) {
		if (GameSettings.debugMode && p != null)
			Debug.Log("ExecuteNonConsumablePurchase" + p.sku);
		if (p != null) {
			// The first matching substring wins, so a SKU holding both "ship" and "char" goes only
			// to ShipsController. A SKU matching none is ignored.
			if (p.sku.Contains("ship")) {
				ShipsController.Instance.OnPurchaseComplete (p);
			} else if (p.sku.Contains("char")) {
				PlayersController.Instance.OnPurchaseComplete (p);
			} else if (p.sku.Contains("remove_ads")) {
				AdditionalController.Instance.OnPurchaseComplete (p);
			}
		}
	}

	/// <summary>
	/// Re-queries inventory with the SKUs stored by VerifyProducts. Once the first query has set
	/// startVarification, each owned purchase is sent for validation again. Nothing happens while
	/// billing is unsupported.
	/// </summary>
	public override void RestoreCompleatedPurchase ()
	{
		if (GameSettings.debugMode)
			Debug.Log("GoogleIAB.queryInventory(skus);-1");
		if (GPbillingSupported) {
			{
				fireBussinesEvent = false;
				if (GameSettings.debugMode)
					Debug.Log("GoogleIAB.queryInventory(skus);-2");
				GoogleIAB.queryInventory (skus);
			}
		}
	}
}
