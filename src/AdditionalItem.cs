/*
 * One row in the extra-items shop. UpdateInformation binds it to an OtherPurchase and a click
 * callback, then fills the title, button text, icon and price. Free items hide the price, and a
 * "remove_ads" row turns itself off once it is owned or ads are already removed. The row listens
 * for "PurchaseAdditionalItem" while enabled, refreshes from its stored purchase, and passes
 * clicks to the callback given by its owner.
 */
using System;
using UnityEngine;
using EasyEditorFeatures;

public class AdditionalItem : MonoBehaviour
{
    /// <summary>
    /// Receives the OtherPurchase bound to the row when the button is pressed.
    /// </summary>
    public delegate void CallbackHandler(OtherPurchase purchase);

    public UILabel title;
    public UILabel price;
    public UILabel buttonName;
    public UISprite iconButton;
    public GameObject priceBG;

    private CallbackHandler click;

    private OtherPurchase thisPurchase;

    public virtual CallbackHandler onClick
    {
        get { return click; }
        set { click = value; }
    }

    void OnEnable()
    {
        Messenger.AddListener("PurchaseAdditionalItem", UpdateInformation);
        // The labels are refreshed on each enable so text and price follow the current
        // localization and store prices. Nothing happens before a purchase is bound.
        OnUpdateLabels();
    }

    void OnDisable()
    {
        try
        {
            Messenger.RemoveListener("PurchaseAdditionalItem", UpdateInformation);
        }
        catch (Exception ex)
        {
            Debug.Log("Exception in purchase additional item onDisable");
            Debug.LogException(ex);
            // The exception is logged and then thrown again, so disabling still fails, but with
            // context in the log.
            throw;
        }
    }

    public OtherPurchase ThisPurchase
    {
        get { return thisPurchase; }
        set { thisPurchase = value; }
    }

    void UpdateInformation()
    {
        // Broadcast handler: rows with no bound purchase ignore the event.
        if (thisPurchase == null) return;

        UpdateInformation(thisPurchase);
    }

    public void UpdateInformation(OtherPurchase target, CallbackHandler clickButton)
    {
        if (target == null)
        {
            return;
        }

        // A null callback keeps the one set earlier, so rebinding the data alone does not drop the
        // click handler.
        if (clickButton != null)
        {
            onClick = clickButton;
        }
        UpdateInformation(target);
    }


    void UpdateInformation(OtherPurchase target)
    {
        thisPurchase = target;
        if (target.purcaseInfo.isFree == 1)
        {
            priceBG.SetActive(false);
            price.gameObject.SetActive(false);
        }
        else
        {
            priceBG.SetActive(true);
            price.gameObject.SetActive(true);
            price.text = ShopManager.Instance.GetPriceBySku(target.purcaseInfo.sku);
        }
        // The workName drives the icon sprite and the localization keys. Example: workName "x"
        // uses "btn_x" and "lbl_x".
        iconButton.spriteName = target.purcaseInfo.workName;
        buttonName.text = Localization.Get("btn_" + target.purcaseInfo.workName);
        title.text = Localization.Get("lbl_" + target.purcaseInfo.workName);
        // The row deactivates itself and asks the shop list to reposition, so the gap left by the
        // hidden row closes.
        if (thisPurchase.purcaseInfo.sku == "remove_ads" && (thisPurchase.isBought == 1 || UnityAdsController.Instance.IsAdsRemoved))
        {
            Messenger.Broadcast("RepositionAdittionalShop");
            this.gameObject.SetActive(false);
        }
    }

    void OnUpdateLabels()
    {
        if (thisPurchase != null)
        {
            buttonName.text = Localization.Get("btn_" + thisPurchase.purcaseInfo.workName);
            title.text = Localization.Get("lbl_" + thisPurchase.purcaseInfo.workName);
            if (thisPurchase != null)
            {
                if (thisPurchase.purcaseInfo.isFree == 1)
                {
                    priceBG.SetActive(false);
                    price.gameObject.SetActive(false);
                }
                else
                {
                    priceBG.SetActive(true);
                    price.gameObject.SetActive(true);
                    price.text = ShopManager.Instance.GetPriceBySku(thisPurchase.purcaseInfo.sku);
                }
            }
        }
    }

    public void OnClicButton()
    {
        // Clicks are ignored until both a purchase and a callback are bound.
        if (thisPurchase != null && onClick != null)
        {
            onClick(thisPurchase);
        }
    }
}
