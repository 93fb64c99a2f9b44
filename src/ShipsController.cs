/*
 * Owns the persistent list of Ship objects and the currently selected ship. The list is rebuilt
 * from GameSettings.shipsData whenever new settings arrive, and the selection is kept in the
 * "currentShip" PlayerPrefs key. When the levels view opens, ships unlocked by a passed level or
 * flagged available get a one-time unlock popup. Buying a ship either marks it bought at once
 * (free ships) or starts a store purchase, and the store later reports back through
 * OnPurchaseComplete. After login, the next "PrefsUpdated" marks every unlocked ship as shown and
 * bought.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShipsController : MonoBehaviour
{
    /// <summary>
    /// Rebuilt in full by UpdateShipList, so Ship objects held elsewhere go stale after a settings
    /// download.
    /// </summary>
    public List<Ship> shipList = new List<Ship>();
    /// <summary>
    /// Set to the old selection on each assignment to CurrentShip.
    /// </summary>
    public Ship previousShip;

    private Ship currentShip;
    public bool showMessFailPur = false;
    public bool showMessSucPur = true;

    private static ShipsController _instance;
    /// <summary>
    /// One-shot flag: set when settings download, cleared the first time IsLoadNewSettings reads
    /// it.
    /// </summary>
    private bool isLoadNewSettings = false;
    /// <summary>
    /// True from a store purchase request until the matching purchase-complete callback.
    /// </summary>
    private bool isByInProcess = false;
    private bool onClickToBuyShip;
    /// <summary>
    /// Armed by a successful authentication and used up by the next UpdateShipPrefs, so the bulk
    /// unlock runs once per login.
    /// </summary>
    private bool allowUnlockShip = false;

    public static ShipsController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType(typeof(ShipsController)) as ShipsController;
            }
            return _instance;
        }
    }

    /// <summary>
    /// Reading the flag clears it: it returns true once after a settings download and false after
    /// that.
    /// </summary>
    public bool IsLoadNewSettings
    {
        get {
            if (this.isLoadNewSettings)
            {
                this.isLoadNewSettings = false;
                return true;
            }
            return isLoadNewSettings;
        }
    }

    void Awake()
    {
        if (_instance == null)
        {
            DontDestroyOnLoad(this.gameObject);
            _instance = this;
            // The list is built in Awake so CurrentShip and the lookups in Start already have
            // ships to search.
            _instance.UpdateShipList();
        }
        else if (_instance != this) Destroy(this.gameObject);
    }

    void Start()
    {
        // The saved ship is restored only when a user is stored under "currentUser" and the saved
        // name still matches a ship in the list.
        if (!string.IsNullOrEmpty(PlayerPrefs.GetString("currentUser", string.Empty)))
        {
            if (shipList.Find(p => p.shipData.workName == PlayerPrefs.GetString("currentShip")) != null)
            {
                CurrentShip = shipList.Find(p => p.shipData.workName == PlayerPrefs.GetString("currentShip"));
            }
        }
    }

    public Ship CurrentShip
    {
        get 
        {
            // Lazy rebuild: the first read after ClearAllHistory, or before any list exists,
            // reloads the ships and picks the selection.
            if (this.currentShip == null)
            {
                UpdateShipList();
            }
            return currentShip; 
        }
        set 
        {
            // The value must be non-null, because its workName is stored. Every assignment
            // broadcasts "ChoseNewShip", even when the same ship is picked again.
            previousShip = currentShip;
            currentShip = value;
            Messenger.Broadcast<Ship>("ChoseNewShip", currentShip);
            PlayerPrefs.SetString("currentShip", currentShip.shipData.workName);
        }
    }

    public bool OnClickToBuyShip
    {
        get { return onClickToBuyShip; }
        set { onClickToBuyShip = value; }
    }

// ==================================================================================================
#region MonoHandle

    void OnEnable()
    {
        Messenger.AddListener("LevelsViewOpen", LevelViewOpen);
        Messenger.AddListener("SettingsDownloaded", OnSettingsDownload);
        Messenger.AddListener("PrefsUpdated", UpdateShipPrefs);
		Messenger.AddListener<bool>("OnAuthentication", UpdateFreeShips);
    }

    void OnDisable()
    {
        Messenger.RemoveListener("LevelsViewOpen", LevelViewOpen);
        // The selection is saved on disable so it survives the app closing.
        if (currentShip != null)
        {
            PlayerPrefs.SetString("currentShip", currentShip.shipData.workName);
            PlayerPrefs.Save();
        }
        Messenger.RemoveListener("SettingsDownloaded", OnSettingsDownload);
        Messenger.RemoveListener("PrefsUpdated", UpdateShipPrefs);
		Messenger.RemoveListener<bool>("OnAuthentication", UpdateFreeShips);
    }

    void LevelViewOpen()
    {
        // The list may be empty if settings were not loaded in Awake, so it is built before
        // unlocks are checked.
        if (shipList.Count == 0)
        {
            UpdateShipList();
        }
        TriggerNewShip();
    }

    #endregion
// ==================================================================================================
#region Update

    void OnSettingsDownload()
    {
        UpdateShipList();
        isLoadNewSettings = true;
    }

    public void UpdateShipList()
    {
        shipList.Clear();
        foreach (ShipData shipData in GameSettings.shipsData.shipList)
        {
            shipList.Add(new Ship(shipData, this.isShipAlreadyBought(shipData.workName)));
        }
        
        
        // With no saved selection, or one missing from the new list, the first ship in the
        // settings is picked; otherwise the saved workName is looked up in the new list.
        if (string.IsNullOrEmpty(PlayerPrefs.GetString("currentShip", string.Empty)))
        {
            CurrentShip = shipList[0];
        }
        else
        {
            CurrentShip = shipList.Find(p => p.shipData.workName == PlayerPrefs.GetString("currentShip")) ?? shipList[0];
        }

    }

    private void TriggerNewShip(bool openWithDelay = true)
    {
        foreach (Ship ship in shipList)
        {
            if (LevelStateManager.Instance.IsLevelPassed(ship.shipData.levelAvailable) || ship.available)
            {
                // "_show" is 0 until the popup has been opened for that ship, so each unlock is
                // announced only once.
                if (PlayerPrefs.GetInt(ship.shipData.workName + "_show", 0) == 0)
                {
                    if (openWithDelay)
                    {
                        // The 0.2 s delay lets the levels view finish opening before the popup
                        // checks which view is current.
                        StartCoroutine(OpenUnlockItemPopupWithDelay(ship, 0.2f));
                    }
                    else
                    {
                        OpenUnlockItemPopup(ship);
                    }
                }
            }
        }
    }

    private IEnumerator OpenUnlockItemPopupWithDelay(Ship shipItem, float delay=1.0f)
    {
        yield return new WaitForSeconds(delay);
        while (MainViewManager.Instance.IsViewChanging) yield return null;
        OpenUnlockItemPopup(shipItem);
    }

    private void OpenUnlockItemPopup(Ship shipItem = null)
    {
        if (shipItem == null)
        {
            return;
        }

        // "Ship_1" is owned from the start, so it never gets an unlock popup.
        if (shipItem.shipData.workName == "Ship_1")
        {
            return;
        }

        // The popup opens only over the levels view and never on top of a PlayerSelectPopup. A
        // skipped ship keeps "_show" at 0 and is offered again next time.
        if (MainViewManager.Instance.currentView != MainViewManager.Instance.LevelsView)
        {
            return;
        }
        
        if (PopupStack.CurrentPopup != null && PopupStack.CurrentPopup.GetComponent<PlayerSelectPopup>() != null)
        {
            return;
        }

        MainViewManager.Instance.OnUnlockShipView(shipItem, UnlockShipBuy);
        // Unlocked ships become owned as soon as the popup is shown, not only when the player
        // confirms. UnlockShipBuy then just selects the ship.
        shipItem.isShow = 1;
        shipItem.isBought = 1;
        shipItem.available = true;
    }

    private void UnlockShipBuy(Ship shipItem)
    {
        shipItem.isBought = 1;
        CurrentShip = shipItem;
    }

    private int isShipAlreadyBought(string workName)
    {
        ShipData temp = GameSettings.shipsData.shipList.Find(p => p.workName == workName);

        // "Ship_1" always counts as bought. Other ships count as bought only when their "_buy"
        // pref is 1.
        if (temp != null && temp.workName == "Ship_1")
            return 1;

        if (PlayerPrefs.GetInt(workName + "_buy") == 1)
            return 1;

        return 0;        
    }

    /// <summary>
    /// Lookup by sku that treats only "Ship_1" as owned. PriceShipBySku uses it, so only that
    /// ship's label reads free.
    /// </summary>
    private int isShipAlreadyBought(string sku, bool change) 
    {
        ShipData temp = GameSettings.shipsData.shipList.Find(p => p.sku == sku);
        if (temp != null && temp.workName == "Ship_1")
            return 1;
        return 0;
    }

    public string PriceShipBySku(string sku)
    {
        Product temp = ShopManager.Instance.Find(sku);
        if (temp != null && isShipAlreadyBought(sku,true) == 0)
        {
            // Example: a product with quantity 0.99 and currency "USD" gives "0.99 USD". A missing
            // product or "Ship_1" gives the localized free label.
            return temp.externalPrice.quantity + " " + temp.price_currency;
        }
        return Localization.Get("lbl_price_free");
    }

#endregion
// ==================================================================================================
#region Purchase

    public void PurchaseShipItem(Ship shipInfo)
    {
        OnBoughtCallback(shipInfo);
    }


    private void OnBoughtCallback(Ship shipInfo) 
    {
        if (GameSettings.debugMode)
        {
            Debug.Log("OnBoughtCallback from shiItem.");
        }
        if (shipInfo == null)
        {
            return;
        }

        // Free ships skip the store: the copy in shipList is marked bought, the ship is selected,
        // and listeners are told through "PurchaseShip".
        if (shipInfo.shipData.isFree == 1)
        {
            PopupStack.Instance.ClosePopup();
            shipList.Find(p => p.shipData.workName == shipInfo.shipData.workName).isBought = 1;
            ShipsController.Instance.CurrentShip = shipInfo;
            Messenger.Broadcast("PurchaseShip");
            return;
        }

        Product temp = ShopManager.Instance.Find(shipInfo.shipData.sku);
        if (temp != null)
        {
            ShopManager.Instance.Purchase(temp);
            // Marks the purchase as started by the player, so OnPurchaseComplete will also select
            // the ship.
            onClickToBuyShip = true;
            isByInProcess = true;
        }
        else
        {
            PopupStack.Instance.ClosePopup();
            PopupStack.Instance.ShowMessage(Localization.Get("const_error_noAccess"));
        }
    }

    public void OnPurchaseFailCancel()
    {
        onClickToBuyShip = false;
    }


    public void OnPurchaseComplete(Product product)
    {
        // Ships are matched by store sku. Restores and purchases from elsewhere also arrive here.
        Ship target = shipList.Find(p => p.shipData.sku == product.sku);
        if (target != null)
        {

            if (target.isBought == 0)
            {
                target.isBought = 1;
                target.isShow = 1;
                Messenger.Broadcast("PurchaseShip");

                // A ship that comes back during a restore is marked owned but is not selected.
                if (onClickToBuyShip && !ShopManager.Instance.RestorePurchaseFinish)
                {
                    ShipsController.Instance.CurrentShip = target;
                    onClickToBuyShip = false;
                }

                ShopManager.Instance.CheckSomeRestore(false);

                if (isByInProcess)
                {
                    // isByInProcess is cleared in every branch, so a finished, duplicate or
                    // unknown purchase all end the pending state.
                    isByInProcess = !isByInProcess;
                }
            }
            else if (isByInProcess)
            {
                isByInProcess = !isByInProcess;
            }
        }
        else
        {
            if (isByInProcess)
            {
                isByInProcess = !isByInProcess;
            }
            if (showMessFailPur)
            {
                PopupStack.Instance.ShowMessage("Ship is not found, sku is: " + product.sku);
            }
        }
    }

    #endregion
// ==================================================================================================
#region ShopItems

    public void ClearAllHistory()
    {
        foreach (Ship ship in shipList)
        {
            ship.ClearHistory();
        }
        PlayerPrefs.DeleteKey("currentShip");
        // The field is cleared first so that the CurrentShip getter rebuilds the list. With
        // "currentShip" deleted, the rebuild selects shipList[0].
        currentShip = null;
        currentShip = CurrentShip;
        Messenger.Broadcast <Ship>("ChoseNewShip", currentShip);
    }

    public void BuyAllShip()
    {
        foreach (Ship ship in shipList)
        {
            ship.isBought = 1;
        }
    }

    private void UpdateShipPrefs()
    {
        // The bulk unlock runs only on the first "PrefsUpdated" after a login, because the flag is
        // cleared straight away.
        if (allowUnlockShip)
        {
            allowUnlockShip = false;
            foreach (Ship shipItem in shipList)
            {
                if (LevelStateManager.Instance.IsLevelPassed(shipItem.shipData.levelAvailable) || shipItem.available)
                {
                    shipItem.isShow = 1;
                    shipItem.isBought = 1;
                }
            }
            // Broadcast only when the unlock ran, so listeners can react to the changed ship
            // prefs.
            Messenger.Broadcast("UpdatePlayerShipPrefs");
        }
    }

	private void UpdateFreeShips(bool authenticated)
	{
		if (authenticated)
		{
			this.allowUnlockShip = true;
		}
		else
		{
			this.allowUnlockShip = false;
		}
	}

#endregion

}
