/*
 * Keeps a level-map HUD in step with the player's characters: a sprite shows the current character
 * and a counter shows how many characters have fully restored energy. Messenger subscriptions are
 * added in OnEnable and removed in OnDisable with the same handlers, so both lists must stay
 * paired. 'ChoseNewCharacter' is heard twice: once to swap the icon and once, through the
 * one-argument overload, to refresh the counter.
 */
using UnityEngine;

public class PlayerIconTrigger : MonoBehaviour
{
  public UISprite currentPlayerIcon;
  public LevelMapUI levelMapUI;
  public UILabel possibleCaharacter;

  void Start()
  {
    if (PlayersController.Instance.CurrentCharacter == null)
    {
      return;
    }

    ChangeIcon(PlayersController.Instance.CurrentCharacter);
  }

  private void OnEnable()
  {
    Messenger.AddListener<PlayerCharacter>("ChoseNewCharacter", ChangeIcon);

    Messenger.AddListener("PurchaseCharacter", UpdatePosibleItem);

    Messenger.AddListener("PlayerCharacterListUpdated", UpdatePosibleItem);

    Messenger.AddListener("RestoredPlayerEnergy", UpdatePosibleItem);
    Messenger.AddListener<PlayerCharacter>("ChoseNewCharacter", UpdatePosibleItem);

    // Refreshes the counter right away, because events raised while this object was disabled were
    // not heard.
    UpdatePosibleItem();

    if (PlayersController.Instance.CurrentCharacter == null)
    {
      return;
    }

    ChangeIcon(PlayersController.Instance.CurrentCharacter);
  }

  private void OnDisable()
  {
    Messenger.RemoveListener<PlayerCharacter>("ChoseNewCharacter", ChangeIcon);

    Messenger.RemoveListener("PurchaseCharacter", UpdatePosibleItem);

    Messenger.RemoveListener("PlayerCharacterListUpdated", UpdatePosibleItem);

    Messenger.RemoveListener("RestoredPlayerEnergy", UpdatePosibleItem);
    Messenger.RemoveListener<PlayerCharacter>("ChoseNewCharacter", UpdatePosibleItem);
  }

  private void ChangeIcon(PlayerCharacter characterInfo)
  {

    if (currentPlayerIcon == null)
    {
      return;
    }

    if (GameSettings.debugMode)
    {
      Debug.Log("Change current player icon in Level scene");
    }
    // The sprite name is taken straight from the character's workName, so the atlas needs a sprite
    // with that exact name.
    currentPlayerIcon.spriteName = characterInfo.characterData.workName;
  }

  public void OnClikBackButton()
  {
    UpdatePosibleItem();
  }

  /// <summary>
  /// Drops the argument so the counter refresh can subscribe to the typed 'ChoseNewCharacter'
  /// event.
  /// </summary>
  private void UpdatePosibleItem(PlayerCharacter player)
  {
    UpdatePosibleItem();
  }

  private void UpdatePosibleItem()
  {
    int fullCharactersCount = PlayersController.Instance.CurrentFullyRestoredEnergy;

    // A count of zero hides the counter's parent object rather than showing 0; a count of 3 shows
    // the parent with the text '3'.
    if (fullCharactersCount == 0)
    {
      possibleCaharacter.transform.parent.gameObject.SetActive(false);
    }
    else
    {
      possibleCaharacter.transform.parent.gameObject.SetActive(true);

      possibleCaharacter.text = fullCharactersCount.ToString();
    }
  }
}
