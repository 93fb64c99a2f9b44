/*
 * Makes an avatar clickable. A click plays the button sound, opens the shop and recentres it on
 * the ship owner or else the character owner. Drags are forwarded to the level map camera at half
 * strength, so dragging over an avatar still scrolls the map.
 */
using UnityEngine;

public class CharShipAvatar : MonoBehaviour
{
	private Ship ship;
	private PlayerCharacter player;

	public void SetOwner(Ship s = null, PlayerCharacter p = null)
	{
		this.ship = s;
		this.player = p;
	}

	private void OnClick()
	{
		MusicController.Instance.ButtonSoundPlay();

		// The ship wins when both owners are set. With neither set, only the sound plays.
		if (ship != null)
		{
			MainViewManager.Instance.OnShopWithShipViewEvent();
			Messenger.Broadcast<Ship>("RecenterShipOn", ship); 
		}
		else if(player != null)
		{
			MainViewManager.Instance.OnShopViewEvent();
			Messenger.Broadcast<PlayerCharacter>("RecenterCharacterOn", player); 
		}
	}

	private void OnDrag(Vector2 offset)
	{
		if (LevelMapCamera.OnDragCallback != null)
		{
			LevelMapCamera.OnDragCallback(offset / 2f);
		}
	}
}
