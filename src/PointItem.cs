/*
 * A list entry that can stand for either a character card or a ship card and forwards clicks to a
 * callback supplied with that card. UpdateItem stores the card and its callback, then resets the
 * background to the unselected color; a later SetActive(true) marks the entry as selected.
 * OnClickitem invokes each callback whose card is also set, so if both a character and a ship were
 * assigned, both fire in that order.
 */
using UnityEngine;

public class PointItem : MonoBehaviour {

	
  //Callbacks delegates
  public delegate void CallbackHandler(CharacterItemShow playerCharacter);
  public delegate void CallbackHandlerSecond(ShipItemShow ShipItem);
  private CallbackHandler click;
  private CharacterItemShow characterItemShow;
  private CallbackHandlerSecond clickSecond;
  private ShipItemShow shipItem;
  public UISprite backgroundSprite;

  public virtual CallbackHandler onClick
  {
    get { return this.click; }
    set { this.click = value; }
  }

  public CharacterItemShow CharacterItemShow
  {
    get
    {
      return characterItemShow;
    }
    set
    {
      if (characterItemShow != value)
      {
        characterItemShow = value;
      }
    }
  }

  public virtual CallbackHandlerSecond onClickSecond
  {
    get { return this.clickSecond; }
    set { this.clickSecond = value; }
  }

  public ShipItemShow shipItemShow
  {
    get
    {
      return shipItem;
    }
    set
    {
      if (shipItem != value)
      {
        shipItem = value;
      }
    }
  }

  /// <summary>
  /// A null ship returns early and leaves the previous card and callback in place.
  /// </summary>
  public void UpdateItem(ShipItemShow itemShip, CallbackHandlerSecond clickButton)
  {
    if (itemShip == null)
    {
      return;
    }

    shipItem = itemShip;

    onClickSecond = clickButton;

    SetActive();
  }

  public void UpdateItem(CharacterItemShow characterItem, CallbackHandler clickButton)
  {
    if (characterItem == null)
    {
      return;
    }

    characterItemShow = characterItem;

    onClick = clickButton;

    SetActive();
  }

  /// <summary>
  /// The default false means a plain SetActive() call shows the unselected color; nothing happens
  /// if no background sprite is assigned.
  /// </summary>
  public void SetActive(bool isActive = false)
  {
    if (backgroundSprite == null)
    {
      return;
    }

    if (isActive)
    {
      backgroundSprite.color = new Color32(255, 229, 78, 255);
    }
    else
    {
      backgroundSprite.color = new Color32(26, 156, 227, 255);
    }
  }

  public void OnClickitem()
  {
    if (onClick != null && characterItemShow != null)
    {
      onClick(characterItemShow);
    }

    if (onClickSecond != null && shipItemShow != null)
    {
      onClickSecond(shipItemShow);
    }
  }
}
