/*
 * Forwards the player animation's landing and fly-out events to the player and the game
 * controller.
 */
using UnityEngine;

public class PlayerAnimEventControl : MonoBehaviour {
	
	public void OnPlayerLanded() {
		Player.Instance.PlayIdle();
		GameController.Instance.OnPlayerLandedToCenter();

	}
	
	public void OnPlayerFlyedOut() {
		GameController.Instance.OnPlayerFliedToShip();
	}
}
