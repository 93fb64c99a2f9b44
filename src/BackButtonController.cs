/*
 * Turns the Escape key, which is also the Android back button, into a back action that depends on
 * context. An open popup comes first. Next, the current view picks the action. The last fallback
 * returns to the previous view, unless that view is the game view.
 */
using UnityEngine;

public class BackButtonController : MonoBehaviour {
	public GameObject exitGameObjectPopup;

	void Update(){
		if (Input.GetKeyDown (KeyCode.Escape)) {
			BackButtonPressed();
		}
	}

	void BackButtonPressed(){
		if (CheckPopupOpen ()) {
			// A pause popup is resumed through its own continue handler rather than closed by the
			// generic "ClosePopupManual" message.
			if(PopupStack.CurrentPopup.GetComponent<PauseLevelPopup>() != null){
				PopupStack.CurrentPopup.GetComponent<PauseLevelPopup>().OnContinueEvent();
			}else{
				Messenger.Broadcast("ClosePopupManual");
			}
		} else if (MainViewManager.Instance.GetCurrentView () == MainViewManager.Instance.gameView) {
				HUD.Instance.OnQuitLevelEvent ();
		} else if (MainViewManager.Instance.GetCurrentView () == MainViewManager.Instance.infoView) {
				MainViewManager.Instance.infoView.GetComponent<InfoView> ().OnCloseInfoEvent ();
		} else if (MainViewManager.Instance.GetCurrentView () == MainViewManager.Instance.mainScreenView) {
				OnApplicationQuite ();
		} else if (MainViewManager.Instance.GetCurrentView () == MainViewManager.Instance.levelsView) {
				MainViewManager.Instance.OnMainScreenViewEvent ();
		} else if (MainViewManager.Instance.GetPreviuosView () != null && MainViewManager.Instance.GetPreviuosView () != MainViewManager.Instance.gameView) {
				MainViewManager.Instance.OnPreviousViewButton ();
		} else {
			if(GameSettings.debugMode){
				Debug.Log ("Error back button");
			}
		}
	}

	bool CheckPopupOpen(){
		return PopupStack.popupsOpen;
	}

	void OnApplicationQuite(){
		// The exit prompt is parented to this object, not to the current view.
		GameObject popup = NGUITools.AddChild(gameObject, exitGameObjectPopup);
		
		PopupStack.Instance.OpenPopup(popup);
	}
}
