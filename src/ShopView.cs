/*
 * Shop screen that switches its tab manager to the ship tab or the character tab. It asks the
 * store to verify products once when it starts.
 */
using UnityEngine;

public class ShopView : BaseView {

    public ShopTabManager shopTabManager;

    public void OnShipTabOpen ()
    {
        shopTabManager.OnCickTabs(shopTabManager.shipItemTab);
    }
    
    public void OnCharacterTabOpen ()
    {
        shopTabManager.OnCickTabs( shopTabManager.charactersItemTab);
    }

    void OnDisable()
    {
        // Flushes the PlayerPrefs changes made while the shop was open before the base view's
        // disable logic runs.
        PlayerPrefs.Save();
        base.OnDisable();
    }

    void Start()
    {
        ShopManager.Instance.OnVerifyProducts();
    }
}
