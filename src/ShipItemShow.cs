/*
 * Card view for one ship in the selection screen: it fills the labels, a 3D preview, a price and
 * an action button from a Ship record, and reacts to clicks. A caller binds the card through an
 * UpdateShipItem overload that takes callbacks and stores the Ship; after that, OnEnable and the
 * 'PurchaseShip' and 'ChoseNewShip' messages redraw the card from the stored Ship. The button
 * takes one of three looks: selected (collider off), bought (choose), or not bought (buy, or early
 * unlock with a price, depending on level progress). OnClick passes unbought ships to the click
 * callback or makes a bought ship current.
 */
using UnityEngine;

public class ShipItemShow : MonoBehaviour
{
  public UILabel titleLabel;
  public UILabel descriptionLabel;
  public UITexture shipTexture;

  public Ship shipItem;

  public UILabel buttonLabel;
  public UISprite buttonSprite;
  public UISprite buttonBackgroundSprite;
  public Collider2D buttonCollider;
  public UISprite buttonActiveSprite;
  public UILabel buuttonActiveLabel;
  public UIButton uiButton;

  public UILabel unlockViewLabel;
  public UILabel priceShip;

  /// <summary>
  /// Set once the preview prefab has been spawned, so later redraws reuse that preview instead of
  /// creating another one under shipTexture.
  /// </summary>
  private bool WasInstantiated { get; set; }

  public bool withPurchasePopup = false;

  //Callbacks
  public delegate void CallbackHandler(ShipItemShow itemShip);
  private CallbackHandler click;
  private CallbackHandler tap;

  public GameObject shipBackground;
  public virtual CallbackHandler onClick
  {
    get { return this.click; }
    set { this.click = value; }
  }

  public virtual CallbackHandler onTap
  {
    get { return this.tap; }
    set { this.tap = value; }
  }

  public void OnEnable()
  {
    Messenger.AddListener("PurchaseShip", UpadteInformnationAboutShip);
    Messenger.AddListener<Ship>("ChoseNewShip", UpadteInformnationAboutShip);

    UpadteInformnationAboutShip();
    UpdateLocalization();
  }

  public void OnDisable()
  {
    Messenger.RemoveListener("PurchaseShip", UpadteInformnationAboutShip);

    Messenger.RemoveListener<Ship>("ChoseNewShip", UpadteInformnationAboutShip);
  }

  /// <summary>
  /// Ignores the argument and redraws from the stored shipItem, because a change of current ship
  /// can change this card's selected state.
  /// </summary>
  private void UpadteInformnationAboutShip(Ship currentShip)
  {
    if (shipItem == null) return;

    UpdateShipItem(shipItem);
  }

  private void UpadteInformnationAboutShip()
  {
    if (shipItem == null) return;

    UpdateShipItem(shipItem);
  }

  /// <summary>
  /// The level check in the not-bought branch reads the stored shipItem rather than shipInfo; the
  /// callback overloads set both to the same Ship before they call here.
  /// </summary>
  public void UpdateShipItem(Ship shipInfo)
  {
    if (string.IsNullOrEmpty(shipInfo.shipData.workName) && GameSettings.debugMode)
    {
      Debug.Log("TitleNameForShipIsNull");
    }

    // Keys are built from workName: 'Ship_3' gives 'lbl_Ship_3_name' here and
    // 'lbl_Ship_3_Description' below.
    titleLabel.text = Localization.Get("lbl_" + shipInfo.shipData.workName + "_name");

    if (!this.WasInstantiated)
    {
      // get resource
      GameObject prefab = (GameObject) Resources.Load(shipInfo.shipData.workName);
      // create a copy
      GameObject shipViewItem = (GameObject)Object.Instantiate(prefab);
      // save local scale
      Vector3 size = shipViewItem.transform.localScale;

      // The preview is parented under the texture, tilted 20 degrees about the X axis, placed at
      // local z -1000 and scaled to twice the prefab's own scale.
      shipViewItem.transform.parent = shipTexture.transform;
      shipViewItem.transform.localRotation = Quaternion.identity;
      shipViewItem.transform.RotateAround(shipTexture.transform.position, Vector3.left, 20.0f);
      shipViewItem.transform.localPosition = new Vector3(0, 0, -1000);
      shipViewItem.transform.localScale = size * 2;

      WasInstantiated = true;
    }

    // Translations
    descriptionLabel.text = Localization.Get("lbl_"+ shipInfo.shipData.workName + "_Description");

    priceShip.text = ShopManager.Instance.GetPriceBySku(shipInfo.shipData.sku);

    // Compares shipData references to decide whether this card shows the current ship.
    if (shipInfo.shipData == ShipsController.Instance.CurrentShip.shipData)
    {
      buttonLabel.gameObject.SetActive(false);
      buttonBackgroundSprite.gameObject.SetActive(true);

      buttonSprite.gameObject.SetActive(false);
      buttonActiveSprite.gameObject.SetActive(true);
      buuttonActiveLabel.gameObject.SetActive(true);
      buuttonActiveLabel.text = Localization.Get("lbl_playerselected_active");

      priceShip.gameObject.SetActive(false);

      ActivateBackground(true);

      // With the collider disabled, the selected ship's button takes no clicks.
      buttonCollider.enabled = false;

      unlockViewLabel.transform.parent.gameObject.SetActive(false);
    }
    else
    {
      // isBought is an int flag: 1 is treated as bought here, and 0 as not bought in OnClick.
      if (shipInfo.isBought == 1)
      { // Ship purchased
        // button gameobject activate
        buttonLabel.gameObject.SetActive(true);

        buttonActiveSprite.gameObject.SetActive(false);
        buuttonActiveLabel.gameObject.SetActive(false);

        buttonLabel.text = Localization.Get("btn_playerselected_choose");

        buttonSprite.spriteName = "button_big_blue";
        uiButton.normalSprite = "button_big_blue";

        buttonSprite.gameObject.SetActive(true);
        buttonBackgroundSprite.gameObject.SetActive(false);

        priceShip.gameObject.SetActive(false);

        ActivateBackground(false);

        buttonCollider.enabled = true;

        unlockViewLabel.transform.parent.gameObject.SetActive(false);
      }
      else
      { // Ship blocked
        // button gameobject activate
        buttonLabel.gameObject.SetActive(true);

        buttonActiveSprite.gameObject.SetActive(false);
        buuttonActiveLabel.gameObject.SetActive(false);

        buttonSprite.spriteName = "button_big_green";
        uiButton.normalSprite = "button_big_green";

        buttonSprite.gameObject.SetActive(true);
        buttonBackgroundSprite.gameObject.SetActive(false);
        // check if player already open current level
        if (LevelStateManager.Instance.IsLevelPassed(shipItem.shipData.levelAvailable))
        {
          unlockViewLabel.transform.parent.gameObject.SetActive(false);
          priceShip.gameObject.SetActive(false);

          buttonLabel.text = Localization.Get("btn_buy_shipselected_popup");
        }
        else
        {
          unlockViewLabel.transform.parent.gameObject.SetActive(true);

          unlockViewLabel.text = string.Format(Localization.Get("lbl_ship_unlock_available"), shipInfo.shipData.levelAvailable);

          priceShip.gameObject.SetActive(true);
          priceShip.text = ShopManager.Instance.GetPriceBySku(shipInfo.shipData.sku);

          buttonLabel.text = Localization.Get("btn_early_unlock");
        }

        ActivateBackground(false);

        buttonCollider.enabled = true;
      }
    }
  }

  private void UpdateLocalization()
  {
    if (shipItem == null) return;

    titleLabel.text = Localization.Get("lbl_" + shipItem.shipData.workName + "_name");

    descriptionLabel.text = Localization.Get("lbl_" + shipItem.shipData.workName + "_Description");
  }

  /// <summary>
  /// Calls SetActive only when the state actually changes.
  /// </summary>
  public void ActivateBackground(bool activate = false)
  {
    if (shipBackground.activeSelf != activate)
    {
      shipBackground.SetActive(activate);
    }
  }

  /// <summary>
  /// The callbacks and the Ship are stored before the redraw, because later message-driven redraws
  /// depend on the stored Ship.
  /// </summary>
  public void UpdateShipItem(Ship shipInfo, CallbackHandler click)
  {
    onClick = click;

    shipItem = shipInfo;

    UpdateShipItem(shipInfo);
  }

  public void UpdateShipItem(Ship shipInfo, CallbackHandler click, CallbackHandler tap)
  {
    onClick = click;
    onTap = tap;

    shipItem = shipInfo;

    UpdateShipItem(shipInfo);
  }

  public void OnClick()
  {
    if (shipItem == null) return;

    // An unbought ship goes to the click callback. A bought ship that is not the current one,
    // compared by Ship reference, becomes current. Any other case only logs in debug mode.
    if (shipItem.isBought == 0)
    {
      if (onClick != null)
      {
        onClick(this);
      }
    }
    else
      if (shipItem.isBought == 1 && shipItem != ShipsController.Instance.CurrentShip)
    {
      if (GameSettings.debugMode)
      {
        Debug.LogWarning("Ship chose");
      }
      // set current ship
      ShipsController.Instance.CurrentShip = shipItem;
    } else
    {
      if (GameSettings.debugMode)
      {
        Debug.LogWarning("Ship lock");
      }
    }
  }

  /// <summary>
  /// Tap is separate from click and fires whatever the purchase state is.
  /// </summary>
  public void OnTapShipItem()
  {
    if (onTap != null)
    {
      onTap(this);
    }
  }
}
