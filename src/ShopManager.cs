/*
 * Runs a persistent in-app store singleton. It loads the product catalog from a PlayerPrefs cache
 * or a config asset, then refreshes it from the server and persists each accepted response.
 * Purchases go to the platform shop or the internal shop, and both report back through events
 * handled here. Completed purchases are applied to ships, players, ads, moves, time or energy.
 * Restores use markRestorePurchase, whileRestore and restorePurchaseFinish together with a timeout
 * coroutine, so that one outcome message is shown per request. OnEnable subscribes to the shop
 * components created in Awake, so that creation must come first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using P31RestKit.MiniJSON;

public class ShopManager : MonoBehaviour
{
	/// <summary>
	/// Fallback catalog JSON, read by LoadCache only when PlayerPrefs holds no cached inventory.
	/// </summary>
	public TextAsset config;

	public const string METHOD_SHOP = "shop";
	private const string _firstPurchaseKey = "FirstIAPConfirmed";

	private static ShopManager _instance;
	
	public delegate void ProductPurchasedAction(Product product);
	/// <summary>
	/// Raised near the end of OnPurchaseCompleted, after grants; OnEnable subscribes
	/// SoundEffectPurchased to it.
	/// </summary>
	public static event ProductPurchasedAction OnProductPurchased;
	
	public List<EventDelegate> productsLoadedEvent = new List<EventDelegate>();
	public bool verifyPurchaseByServer = true;
	public List<EventDelegate> onSuccesPurchase = new List<EventDelegate>();
	public List<EventDelegate> onFailPurchase = new List<EventDelegate>();

	private ShopBase shop;
	private ShopInternal shopInternal;
	/// <summary>
	/// Holds the catalog and its lastUpdate stamp, which is sent to the server as field "z"; it is
	/// persisted as JSON under "inventory_cached".
	/// </summary>
	public ProductsCache currentInventory;

	public AudioSource purchasedEffect;
	public AnaliticsEventTrigger outOfMovesAnalit;
	public AnaliticsEventTrigger outOfTimeAnalit;
	public AnaliticsEventTrigger fillTrigger;

	/// <summary>
	/// Set when a restore is requested; CheckRestorePurchase acts only while it is set and clears
	/// it, so each request gets one message.
	/// </summary>
	private bool markRestorePurchase;
	/// <summary>
	/// Set by the store's restore event and reset by CheckRestorePurchase; while set, the purchase
	/// sound is muted.
	/// </summary>
	private bool restorePurchaseFinish;
	/// <summary>
	/// True while WhilePurchaseRestore waits; CheckSomeRestore reports only inside this window.
	/// </summary>
	private bool whileRestore;
	/// <summary>
	/// Latches once any product has a price currency, after which OnVerifyProducts stops
	/// re-verifying.
	/// </summary>
	private bool verifyCompleted;

	/// <summary>
	/// Lazy access: AddComponent runs Awake on the new component, which assigns _instance before
	/// the getter returns it.
	/// </summary>
	public static ShopManager Instance
	{
		get {
			if (_instance == null) {
				GameObject go  = new GameObject();
				_instance = go.AddComponent<ShopManager>();
			} 
			return _instance;
		}
    }

	public bool RestorePurchaseFinish{
		get{ return restorePurchaseFinish;}
    }
    /// <summary>
    /// The first instance claims the singleton and survives scene loads; later copies destroy
    /// themselves before adding shop components. Awake runs before OnEnable, so shop exists when
    /// OnEnable subscribes.
    /// </summary>
    void Awake ()
    {
		if (_instance == null) { 
			_instance = this;
			gameObject.name = this.GetType().ToString();
			DontDestroyOnLoad(gameObject);
		} else {
			Destroy(gameObject);
			return;
		}

        shop         = gameObject.AddComponent<ShopGoogle>();
		shopInternal = gameObject.AddComponent<ShopInternal>();

        LoadCache();
        FetchProducts();
    }

    void OnEnable()
    {
		// Completions from both shop components go to the same handler.
		shop.purchaseCompleteEvent  += OnPurchaseCompleted;
		shop.purchaseFailEvent      += OnPurchaseFail;
        shop.purchaseCancelEvent    += OnPurchaseCancel;
        shop.purchaseRestoreEvent   += OnrestorePurchaseFinish;
		shopInternal.purchaseCompleteEvent += OnPurchaseCompleted;
		ShopManager.OnProductPurchased += SoundEffectPurchased;
		PopupStack.Instance.HideBlocker();
    }

    /// <summary>
    /// The null checks cover a copy that Awake destroyed before its shop components were added.
    /// </summary>
    public void OnDisable()
    {
		if (shop != null) {
			shop.purchaseCompleteEvent -= OnPurchaseCompleted;
			shop.purchaseFailEvent -= OnPurchaseFail;
			shop.purchaseCancelEvent -= OnPurchaseCancel;
			shop.purchaseRestoreEvent -= OnrestorePurchaseFinish;
		}
		if (shopInternal != null) {
			shopInternal.purchaseCompleteEvent -= OnPurchaseCompleted;
		}
			
		if (ShopManager.OnProductPurchased != null) {
			ShopManager.OnProductPurchased -= SoundEffectPurchased;
		}
    }
    
	/// <summary>
	/// Purchases that complete after a store restore has reported finishing play no sound, until
	/// CheckRestorePurchase resets the flag.
	/// </summary>
	public void SoundEffectPurchased(Product prod){
		if (!restorePurchaseFinish) {
			purchasedEffect.PlayEffect(true);
		}
	}

    private void Load(ShopResponse response)
    {
        currentInventory.lastUpdate = response.time;
		currentInventory.products   = response.products;
        // The cache is written before listeners run, so the next launch starts from this catalog
        // and sends its lastUpdate.
        PlayerPrefs.SetString("inventory_cached", MiniJSON.jsonEncode(currentInventory));
        PlayerPrefs.Save();
        
        OnProductsLoaded(true);
    }

    /// <summary>
    /// A cached inventory takes precedence over the config asset; if both are missing,
    /// currentInventory keeps its serialized value.
    /// </summary>
    private void LoadCache()
    {
        string cache = PlayerPrefs.GetString("inventory_cached");
        if (!string.IsNullOrEmpty(cache)) {
            currentInventory = cache.toObject<ProductsCache>();
        }
        else if (config != null){
            currentInventory = config.text.toObject<ProductsCache>();
        }
    }

    /// <summary>
    /// Asks the platform shop to verify the current products, then fires productsLoadedEvent when
    /// that list is valid.
    /// </summary>
    private void OnProductsLoaded(bool effect)
    {
		if (shop != null) {
			if (GameSettings.debugMode) {
				Debug.Log ("OnVerifyProducts:" + currentInventory.products.Length);
			}
			shop.VerifyProducts (currentInventory.products);
		}

        if (productsLoadedEvent.IsValid()){
            EventDelegate.Execute(productsLoadedEvent);
        }
    }

    /// <summary>
    /// The server replies through OnGetProducts.
    /// </summary>
    private void FetchProductsCont()
    {
		StopCoroutine(RefreshCurrencyAndPrice());
        Request request = NetworkController.Instance.CreateRequest();
        request.AddField("z", currentInventory.lastUpdate);
        NetworkController.Instance.GenericSend<ShopResponse>(request, NetworkController.BASE_URL + METHOD_SHOP, OnGetProducts);
    }

	/// <summary>
	/// When offline, RefreshCurrencyAndPrice polls once a second and fetches once the network is
	/// reachable.
	/// </summary>
	public void FetchProducts()
	{
		if (!DeviceUtils.IsNetworkReachable) { 
			StartCoroutine(RefreshCurrencyAndPrice());
		}
		else {
			FetchProductsCont();
		}
	}

    private void OnGetProducts(ShopResponse response)
    {
		if (response == null)return;
		string msg = string.Empty;
		if (GameSettings.debugMode)
			Debug.Log ("ShopResponse response :" + response.code.ToString ());
		// Only 200 replaces the catalog; 304 keeps the cached one; every other code logs the
		// server message.
		switch (response.code){
		case 200: 
			LoadShop (response, ref msg);
			break;
		case 304://not modified
			break;
		case 401:
		case 500:
		default:
			Debug.LogError (response.message);
			break;
		}
		if (!string.IsNullOrEmpty (msg)) {
			Messenger.Broadcast<string, int>("ShowMessage", msg,response.error_code);
		}
    }

    /// <summary>
    /// Products with an externalPrice go to the platform store, and only when price_currency is set
    /// and the network is reachable. The blocker shown there is hidden by the completion, fail or
    /// cancel handlers. Products without an externalPrice go to the internal shop.
    /// </summary>
    public void Purchase(Product item)
    {
		if (item == null) {
			if (GameSettings.debugMode)
				Debug.LogWarning ("Undefined product");
			return;
		}
		
		if (item.externalPrice != null ) {
			if (shop != null) {
				if (!string.IsNullOrEmpty (item.price_currency)) {
					if (!DeviceUtils.IsNetworkReachable) {
						PopupStack.Instance.ShowMessage (Localization.Get ("const_error_noAccess"));
					} else {
						PopupStack.Instance.ShowBlocker ();
						shop.Purchase (item);
					}
				} else {
					PopupStack.Instance.ShowMessage (Localization.Get ("const_error_noAccess"));
				}
			} else {
				if (GameSettings.debugMode)
					Debug.LogWarning ("There is no shop defined for this pratform");
			}
		} else if (shopInternal != null) {
			shopInternal.Purchase (item, false);
		} else {
			if (GameSettings.debugMode)
				Debug.LogWarning ("There is no internal shop");
		}
    }
   
    private void LoadShop(ShopResponse response,ref string msg)
    {
        Load(response);
    }

    /// <summary>
    /// Matches the catalog sku; Array.Find yields null when nothing matches.
    /// </summary>
    public Product Find(string sku)
    {
        if (string.IsNullOrEmpty(sku))
            return null;

		return Array.Find<Product>(currentInventory.products, delegate(Product p) {
			return p.sku == sku;
		});
    }

	/// <summary>
	/// Matches the store-side sku in externalPrice, which is the fallback lookup used on
	/// completion.
	/// </summary>
	public Product FindByExternalSKU(string sku)
	{
		if (string.IsNullOrEmpty(sku))
			return null;

		return Array.Find<Product>(currentInventory.products, delegate(Product p) {
			return p.externalPrice != null && p.externalPrice != null && p.externalPrice.sku != null && p.externalPrice.sku == sku;
		});
	}

    public Product[] GetCurrentProducts()
    {
		return currentInventory.products;
    }

    public List<Product> GetProductsByCategory(string category)
    {
		// Returns a new list, so callers can change it without touching the inventory array.
		return new List<Product>(currentInventory.products).FindAll(p => p.categories.Contains(category));
    }

    #region restorePurchase

	/// <summary>
	/// Acts only inside the restore timeout window and clears whileRestore, so only the first call
	/// reports. Trace: a restore is requested, then an item completes before the timeout;
	/// OnPurchaseCompleted calls this with true, which reports NoItem.
	/// </summary>
	public void CheckSomeRestore(bool finish = false){
		if (finish && whileRestore) {
			whileRestore = false;
			CheckRestorePurchase (ShopManager.RestoreSate.NoItem);
		} else if (whileRestore) {
			whileRestore = false;
			CheckRestorePurchase (ShopManager.RestoreSate.Succeded);
		}
	}

	/// <summary>
	/// Resolves the SKU by catalog sku first, then by store sku. It logs a business event, applies
	/// non-consumable unlocks and item grants, notifies subscribers, and closes any restore window.
	/// </summary>
	private void OnPurchaseCompleted(string sku)
    {
		if (string.IsNullOrEmpty (sku)) {
			Debug.LogError ("OnPurchaseCompleted sku was null or empty !!!");
		}
		try{
			Product p = Find (sku);

			if (p == null) {
				p = FindByExternalSKU (sku);
			}

			// Logged only outside a restore, and only once per fireBussinesEvent arm, because the
			// flag is cleared after logging. The price goes in as hundredths: a quantity of 0.99
			// is sent as 99.
			if (!whileRestore && shop.fireBussinesEvent) {
				try{
					AnaliticsManager.Instance.LogGA_BusinessEvent (sku, p.price_currency, Convert.ToInt32 (p.externalPrice.quantity * 100f));
					shop.fireBussinesEvent = false;
				}
				catch (Exception e)
				{
					if (GameSettings.debugMode)
						Debug.LogError(e);
				}
			}
			
			PopupStack.Instance.HideBlocker();
			
			if (p == null) {
				if (GameSettings.debugMode)
					PopupStack.Instance.ShowMessage ("Product not found");
				if (GameSettings.debugMode)
					Debug.LogError ("OnPurchase Product Not found: " + sku);
			}
			
			// Routing is by substring, checked in order, so a sku containing both "ship" and
			// "char" goes to ShipsController. It must stay in step with isConsumable.
			if (p != null && !Instance.isConsumable (p)) {
				if (p.sku.Contains ("ship")) {
					ShipsController.Instance.OnPurchaseComplete (p);
				} else if (p.sku.Contains ("char")) {
					PlayersController.Instance.OnPurchaseComplete (p);
				} else if (p.sku.Contains ("remove_ads")) {
					if (GameSettings.debugMode) {
						Debug.Log ("OnPurchaseCompleted - remove_ads");
					}
					AdditionalController.Instance.OnPurchaseComplete (p);
					if (GameSettings.debugMode) {
						Debug.Log ("OnPurchaseCompleted - remove_ads");
					}
				}
			} 
			
			// Each item is granted by a substring of its sku, inside its own try, so a failure in
			// one item does not stop later ones.
			foreach (Item item in p.items) {
				if (string.IsNullOrEmpty (item.sku)) {
					if (GameSettings.debugMode) {
						Debug.LogError ("Item.sku is null");
					}
					continue;
				}
				try {
					if (item.sku.Contains ("move") && !string.IsNullOrEmpty ("move")) {
						if (GameSettings.debugMode)
							Debug.Log ("Moves bought");
						// give movements
						GameController.Instance.levelData.finishLevelUnderNSteps += item.quantity;
						CloseSaveMe ();
						try{			
							GameAnaliticsParametrProcessor.FirstSaveMovesCount++;
							// True only when this purchase brought the static counter to 1.
							GameAnaliticsParametrProcessor.FirstSaveMoves = GameAnaliticsParametrProcessor.FirstSaveMovesCount == 1;
							if (outOfMovesAnalit!=null){
								outOfMovesAnalit.TriggerEvent ();
							}
						}
						catch (Exception ex) {
							Debug.LogException (ex);
						}

						try{
							AnimatedText.Instance.QueueText (string.Format (Localization.Get ("lbl_+x_moves"), item.quantity));
						}
						catch (Exception ex) {
							Debug.LogException (ex);
						}
					} else if (item.sku.Contains ("time") && !string.IsNullOrEmpty ("time")) {
						if (GameSettings.debugMode)
							Debug.Log ("Time bought");
						// give time
						GameController.Instance.levelData.finishLevelUnderNSeconds += item.quantity + 1;
						CloseSaveMe ();
						try{			
							GameAnaliticsParametrProcessor.FirstSaveTimeCount++;
							GameAnaliticsParametrProcessor.FirstSaveTime = GameAnaliticsParametrProcessor.FirstSaveTimeCount == 1;
							if (outOfTimeAnalit != null) {
								outOfTimeAnalit.TriggerEvent ();
							}
						}
						catch (Exception ex) {
							Debug.LogException (ex);
						}

						try{
							AnimatedText.Instance.QueueText (string.Format (Localization.Get ("lbl_+y_seconds"), item.quantity));
						}
						catch (Exception ex) {
							Debug.LogException (ex);
						}
					} else if (item.sku.Contains ("bozon") && !string.IsNullOrEmpty ("bozon")) {

						// Refills to maximum, clears the restore timer, pushes both new values to
						// listeners, and closes the refill popup.
						EnergySystem.Instance.currentEnergy = EnergySystem.GetMaxEnergy ();
						EnergySystem.Instance.ClearTime ();
						EnergySystem.Instance.energyChangedEvent.Invoke (EnergySystem.Instance.currentEnergy);
						EnergySystem.Instance.restoreTimerChangedEvent.Invoke (EnergySystem.Instance.RestoreTimer);
						PopupStack.Instance.ClosePopup<EnergyRefillPopup> ();
						PopupStack.Instance.ShowMessage (Localization.Get ("lbl_successful_buy_energy"));

						try{						
							if (fillTrigger != null) {
								fillTrigger.TriggerEvent ();
							}
						}
						catch (Exception ex) {
							Debug.LogException (ex);
						}
					}
				} catch (Exception ex) {
					if (GameSettings.debugMode)
						Debug.Log ("Error in Shop manager methop foreach \n error: " + ex.Message);
					Debug.LogException (ex);
				}
			}
			
			if (OnProductPurchased != null) {
				OnProductPurchased.Invoke (p);
			}
			// Ends an open restore window with the NoItem outcome.
			CheckSomeRestore(true);
		}
		catch (Exception ex)
		{
			if (GameSettings.debugMode)
				PopupStack.Instance.ShowMessage("Error in Shop manager methop OnPurchaseCompleted \n error:" + ex.Message.ToString());
			if (GameSettings.debugMode)
				Debug.Log("Error in Shop manager methop OnPurchaseCompleted \n error: ");
			return;
		}
    }

	/// <summary>
	/// Refreshes the HUD, closes all popups, then restarts the level timer and runs CheckBurn, so
	/// play resumes with the new moves or time.
	/// </summary>
	private void CloseSaveMe(){
		if (GameController.RefreshHUD != null) {
			GameController.RefreshHUD();
		}
		if (GameSettings.debugMode)
			Debug.Log ("Close saveMePopup");
		PopupStack.Instance.CloseAllPopup();
		GameController.Instance.StartTimer ();
		GameController.Instance.CheckBurn ();
	}

    /// <summary>
    /// Formats the price as "quantity currency", so 0.99 with "USD" gives "0.99 USD". When the
    /// currency is not known yet, it starts a refetch and returns the localized n/a label; an
    /// unknown sku also returns that label.
    /// </summary>
    public string GetPriceBySku(string sku)
    {
        Product item = Find(sku);
        if (item != null)
        {
			if (item.price_currency !=null){
				return item.externalPrice.quantity + " " + item.price_currency;
			}else{
				if (GameSettings.debugMode)
					Debug.Log("p.price_currency == null)");
				FetchProductsCont();
			}
        }
		if (GameSettings.debugMode)
			Debug.Log("p.price_currency == null-2)");
        return Localization.Get("lbl_price_n_a");
    }
    /// <summary>
    /// SKUs containing "ship", "char" or "remove_ads" are non-consumable; everything else counts as
    /// consumable.
    /// </summary>
    public bool isConsumable(Product p)
    {
        if (p.sku.Contains("ship") || p.sku.Contains("char")|| p.sku.Contains("remove_ads")) { return false; }
        return true;
    }
	/// <summary>
	/// Cancels pending ship and player purchases first. When online, it marks the request, blocks
	/// the UI, asks the store to restore, and starts the timeout with GameSettings.restoreTimeOut.
	/// </summary>
	public void RestorePurchase ()
	{
		ShipsController.Instance.OnPurchaseFailCancel();
		PlayersController.Instance.OnCancelFaildePurchase();
		if (!DeviceUtils.IsNetworkReachable) {
			PopupStack.Instance.ShowMessage (Localization.Get ("const_error_noAccess"));
		} else {
			StopCoroutine (WhilePurchaseRestore ());
			markRestorePurchase = true;
			PopupStack.Instance.ShowBlocker ();
			shop.RestoreCompleatedPurchase ();
			StartCoroutine (WhilePurchaseRestore (GameSettings.restoreTimeOut));
		}
	}

	private void OnrestorePurchaseFinish(string state){
		restorePurchaseFinish = true;
	}

	/// <summary>
	/// Reports the first outcome only, because later calls find markRestorePurchase cleared. It
	/// hides the blocker, shows the message for the state, and resets restorePurchaseFinish.
	/// </summary>
	private void CheckRestorePurchase(RestoreSate restoreState = RestoreSate.NoItem)
	{
		if (!markRestorePurchase) {
			return;
		}
		markRestorePurchase = false;
		StopCoroutine (WhilePurchaseRestore ());
		PopupStack.Instance.HideBlocker();

		 if(restoreState == RestoreSate.Succeded) {
			PopupStack.Instance.ShowMessage(Localization.Get("const_all_purchase_restore_succeded"));
		} else if (restoreState == RestoreSate.NoItem){
			PopupStack.Instance.ShowMessage(Localization.Get("const_all_purchase_no_item"));
		}else if (restoreState == RestoreSate.Fail) {
			PopupStack.Instance.ShowMessage(Localization.Get("const_all_purchase_fail"));
		} else if (restoreState == RestoreSate.Cancel) {
			PopupStack.Instance.ShowMessage (Localization.Get ("const_all_purchase_cancel"));
		} else if (restoreState == RestoreSate.TimeOut) {

			if (restorePurchaseFinish) {
				PopupStack.Instance.ShowMessage(Localization.Get("const_all_purchase_no_item"));
			} else {
				PopupStack.Instance.ShowMessage(Localization.Get("const_all_purchase_no_item"));
			}
		}
		restorePurchaseFinish = false;
	}

	#endregion

	#region purchase

	/// <summary>
	/// Overload without a sku; it only refetches the catalog.
	/// </summary>
	private void OnPurchaseCompleted()
	{
		FetchProducts ();
	}

    /// <summary>
    /// Runs the fail delegates and hides the blocker. An error code of "7" starts a restore instead
    /// of reporting Fail.
    /// </summary>
    private void OnPurchaseFail(string error_code)
    {
		EventDelegate.Execute(onFailPurchase);
		PopupStack.Instance.HideBlocker();
		if (error_code == "7") {
			RestorePurchase();
		} else {
			CheckRestorePurchase (RestoreSate.Fail);
		}
    }

	private void OnPurchaseCancel(string sku)
	{
		PopupStack.Instance.HideBlocker();
		CheckRestorePurchase(RestoreSate.Cancel);
    }

    /// <summary>
    /// Keeps whileRestore true for the wait, then reports TimeOut; if an outcome was already
    /// reported, that report has no effect.
    /// </summary>
    IEnumerator WhilePurchaseRestore(float time = 13f)
    {
        whileRestore = true;
		yield return new WaitForSeconds (time);
		CheckRestorePurchase (RestoreSate.TimeOut);
		whileRestore = false;
    }
    #endregion

    /// <summary>
    /// Re-requests verification until at least one product has a price currency.
    /// </summary>
    public void OnVerifyProducts()
	{
		if(!verifyCompleted){
			Product p = Array.Find<Product>(currentInventory.products, delegate(Product _p) { return !string.IsNullOrEmpty(_p.price_currency);});
			if(p != null){
				verifyCompleted = true;
			}else{
				if (GameSettings.debugMode) {
					Debug.Log ("OnVerifyProducts:" + currentInventory.products.Length);
				}
				shop.VerifyProducts (currentInventory.products);
			}
		}
	}

	public void VerifyProductsStart(){
		if (GameSettings.debugMode) {
			Debug.Log("VerifyProductsStart:"+ currentInventory.products.Length);
		}
		shop.VerifyProducts (currentInventory.products);
	}


	/// <summary>
	/// Checks only the first product; if its currency is still null, the catalog is fetched again.
	/// </summary>
	public void RefreshProductPrice(){
		if (currentInventory.products.Length > 0 && currentInventory.products [0] != null
				&& currentInventory.products [0].price_currency == null) {
			FetchProducts ();
		}

	}

	/// <summary>
	/// Retries every second and stops after sending one request.
	/// </summary>
	IEnumerator RefreshCurrencyAndPrice(){
		while (true) {
			yield return new WaitForSeconds (1);
			if (GameSettings.debugMode) {
				Debug.Log ("SendResponce again");
			}
			if (DeviceUtils.IsNetworkReachable) {
				FetchProductsCont();
				break;
			}
		}
	}

	/// <summary>
	/// Passes straight through to the platform shop.
	/// </summary>
	public void AutoConsumeTransactin(bool activate){
		shop.AutoConsumeTransAct (activate);
	}

	public void AutoConsumeTransactinForce(){
		shop.ComleteAllTransAction ();
	}
		
	/// <summary>
	/// Selects which message CheckRestorePurchase shows.
	/// </summary>
	private enum RestoreSate{
		Fail = 0, 
		Succeded = 1, 
		Cancel = 2, 
		NoItem = 3, 
		TimeOut = 4
	};

}
