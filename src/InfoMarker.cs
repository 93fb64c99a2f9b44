/*
 * Clicking the marker plays the button sound and opens the tutorial popup for its BaseObject.
 */
using UnityEngine;

public class InfoMarker: MonoBehaviour {
	public UISprite sprite;
	public BaseObject obj;

	private void Start() {
	}

	private void OnClick() {
		MusicController.Instance.ButtonSoundPlay(true);
		PopupStack.Instance.OpenTutorialPopup(this.obj, true);
	}

	/// <summary>
	/// Uses the UISprite on the view's root, otherwise the first one among its children, inactive
	/// ones included.
	/// </summary>
	private UISprite GetFirstUISprite(BaseObject ob) {
		UISprite sprite = ob.view.GetComponent<UISprite>();
		if(sprite == null) {
			sprite = ob.view.GetComponentsInChildren<UISprite>(true)[0];
		}
		return sprite;
	}
}
