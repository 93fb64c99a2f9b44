/*
 * Turns a drag from a player onto a tile into a tile click. A press on an object with a Player in
 * its children stores it as the target. On release, the Tile under the current touch gets
 * OnClickTile, and the target is then cleared in every case.
 */
using UnityEngine;
using System;

public class TapController : MonoBehaviour {

	private GameObject gameObjTarget;

	void OnEnable ()
	{
		UICamera.onPress += OnPress;
		gameObjTarget = null;
	}
	
	void OnDisable ()
	{
		UICamera.onPress -= OnPress;
		gameObjTarget = null;
	}

	void OnPress(GameObject go,bool state){

		if (state) {
			if (go != null && go.GetComponentInChildren<Player>() != null) {
				gameObjTarget = go;
			}
	
		}else{
			if (gameObjTarget != null){
				try{
					// Exceptions from the touch lookup are caught and logged only in debug mode.
					Tile tile = UICamera.GetTouch(UICamera.currentTouchID).current.GetComponentInChildren<Tile>();
					if (tile != null){
						tile.OnClickTile(UICamera.GetTouch(UICamera.currentTouchID).current);
					}
				}catch(Exception e){
					if (GameSettings.debugMode)
						UnityEngine.Debug.LogError("Exception: " + e.Message);
					gameObjTarget = null;
				}
			}
			gameObjTarget = null;
		}
}
}
