/*
 * Models extra store items, such as ad removal or restore, and drives buying them. OtherPurchase
 * wraps one settings entry and reads or writes its bought state directly in PlayerPrefs under
 * workName + "_buy". AdditionalController is a persistent singleton that rebuilds its list from
 * GameSettings on enable and on every settings download. It sends free items to an immediate
 * unlock and paid items to ShopManager. Completed purchases come back through OnPurchaseComplete,
 * which records them and broadcasts "UpdateAdditionalPurchaseList" for the shop view.
 */
using System.Collections.Generic;
using UnityEngine;

public class OtherPurchase
{
    public OtherPurchaseData purcaseInfo;

    public OtherPurchase()
    {
    }

    public OtherPurchase (OtherPurchaseData info)
    {
        this.purcaseInfo = info;
    }

    /// <summary>
    /// Nothing is cached, so every read reflects the latest PlayerPrefs value, including changes
    /// made through other instances with the same workName.
    /// </summary>
    public int isBought
    {
        get
        {
            return PlayerPrefs.GetInt(purcaseInfo.workName + "_buy", 0);
        }
        set
        {
            // Writes and saves only when the value differs, so repeated marking is cheap.
            if (value != PlayerPrefs.GetInt(purcaseInfo.workName + "_buy", 0))
            {
                PlayerPrefs.SetInt(purcaseInfo.workName + "_buy", value);
                PlayerPrefs.Save();
            }
        }
    }

    public string price
    {
        get
        {
            if (this.purcaseInfo.isFree == 0)
            {
               return ShopManager.Instance.GetPriceBySku(this.purcaseInfo.sku);
            }
            // Free items show a fixed "0 USD" instead of asking the store.
            return "0 USD";
        }
    }
}

public class AdditionalController : MonoBehaviour
{
    public List<OtherPurchase> otherPurchaseList = new List<OtherPurchase>();
    /// <summary>
    /// When true, items not flagged as present in game are also listed.
    /// </summary>
    public bool applyAllPurchase = false;
    public bool showMessFailPur;
    public bool showMessSucPur = true;
    private bool isLoadNewSettings = false;

    private static AdditionalController _instance;

    /// <summary>
    /// One-shot flag: it reads true once after a settings download, and AdditionalShopManager
    /// relies on that to rebuild its item rows only once.
    /// </summary>
    public bool IsLoadNewSettings
    {
        get
        {
            if (this.isLoadNewSettings)
            {
                this.isLoadNewSettings = false;
                return true;
            }
            return isLoadNewSettings;
        }
    }

    public static AdditionalController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType(typeof(AdditionalController)) as AdditionalController;
                // When no controller exists in the scene, one is created on a new GameObject. Its
                // Awake then registers it and loads the list.
                if (_instance == null)
                {
                    GameObject controller = new GameObject(typeof(AdditionalController).ToString());
                    _instance = controller.AddComponent(typeof(AdditionalController)) as AdditionalController;
                }
            }
            return _instance;
        }
    }

    void Awake()
    {
        if (_instance == null)
        {
            DontDestroyOnLoad(this.gameObject);
            _instance = this;
            _instance.UpdateOtherPurchase();
        }
        else if (_instance != this) Destroy(this.gameObject);
    }

    #region Mono Handle

    void OnEnable()
    {
        // The list is also rebuilt on every enable, so it follows the settings current at that
        // moment.
        UpdateOtherPurchase();
        Messenger.AddListener("SettingsDownloaded", OnSettingsDownload);
    }

    void OnDisable()
    {
        Messenger.RemoveListener("SettingsDownloaded", OnSettingsDownload);
    }

    void OnSettingsDownload()
    {
        UpdateOtherPurchase();
        isLoadNewSettings = true;
        Messenger.Broadcast("UpdateAdditionalPurchaseList");
    }

    #endregion

    void UpdateOtherPurchase()
    {
        otherPurchaseList.Clear();
        foreach (OtherPurchaseData purchaseData in GameSettings.otherPurchasesData.otherPurchaseList)
        {
            // Items need isPresentInGame == 1 unless applyAllPurchase is set.
            if (purchaseData.isPresentInGame == 1 || applyAllPurchase)
            {
                otherPurchaseList.Add(new OtherPurchase(purchaseData));
            }
        }
    }

    public void PurchaseOther (OtherPurchase otherPurchase)
    {
        if (GameSettings.debugMode)
        {
            Debug.Log("OnBoughtCallback from AdditionalItem.");
        }
        if (otherPurchase == null)
        {
            return;
        }
        if (otherPurchase.purcaseInfo.isFree == 1)
        {
            // The matching entry is looked up in the controller's own list by workName, so a click
            // on an item from an older list still updates the current entry.
            OtherPurchase target = otherPurchaseList.Find(p => p.purcaseInfo.workName == otherPurchase.purcaseInfo.workName);
            if (target != null)
            {
                target.isBought = 1;
            }
            // The free "restore" item starts a store restore instead of showing the success
            // message.
            if (target != null && target.purcaseInfo.sku == "restore")
            {
                ShopManager.Instance.RestorePurchase();
            }
            else
            {
                PopupStack.Instance.ShowMessage("You successfully buy \n " + otherPurchase.purcaseInfo.name);
            }
            //Update our view
            Messenger.Broadcast("PurchaseAdditionalItem");
        }
        else
        {
            Product newProduct = null;

            newProduct = ShopManager.Instance.Find(otherPurchase.purcaseInfo.sku);

            // Paid items finish through ShopManager. If the product is unknown there, the popup
            // closes and an access error is shown.
            if (newProduct != null)
            {
                ShopManager.Instance.Purchase(newProduct);
            }
            else
            {
                PopupStack.Instance.ClosePopup();
                PopupStack.Instance.ShowMessage(Localization.Get("const_error_noAccess"));
            }
        }
    }

    public void OnRestorePurchaseClick()
    {
        ShopManager.Instance.RestorePurchase();
    }

    public void OnPurchaseComplete(Product otherPurchase)
    {
        if (otherPurchase == null)
        {
            return;
        }

        // Matched by sku. A product with no entry in this list is ignored.
        OtherPurchase target = otherPurchaseList.Find(p => p.purcaseInfo.sku == otherPurchase.sku);
        if (target != null)
        {
            //If not bought --> bought
            if (target.isBought == 0)
            {
                target.isBought = 1;
                if (target.purcaseInfo.sku == "remove_ads")
                {
                    // Buying "remove_ads" also switches the ads off at once, not only in prefs.
                    UnityAdsController.Instance.IsAdsRemoved = true;
                }
                ShopManager.Instance.CheckSomeRestore(false);
            }
            //BroadcastMessage
            Messenger.Broadcast("UpdateAdditionalPurchaseList");
        }
    }
}
