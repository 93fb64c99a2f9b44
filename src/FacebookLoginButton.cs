/*
 * Keeps a login button's caption in step with the login flow through Messenger messages:
 * "connecting" when login starts, and the login prompt when permissions are missing or
 * authentication fails. On success the button fades out over half a second and then deactivates
 * itself.
 */
using UnityEngine;

public class FacebookLoginButton: MonoBehaviour {
	public UILabel label;
	public AnimationCurve curve;

	private void OnEnable() {
		Messenger.AddListener("NoFacebookPermissions", new Callback(this.ConnectState));
		Messenger.AddListener("FacebookLoginStarted", new Callback(this.ConnectingState));
		Messenger.AddListener<bool>("OnAuthentication", new Callback<bool>(this.OnAuthentication));
	}

	private void OnDisable() {
		Messenger.RemoveListener("NoFacebookPermissions", new Callback(this.ConnectState));
		Messenger.RemoveListener("FacebookLoginStarted", new Callback(this.ConnectingState));
		Messenger.RemoveListener<bool>("OnAuthentication", new Callback<bool>(this.OnAuthentication));
		// Restoring alpha and removing the fade tween makes the button fully visible when it is
		// enabled again.
		this.GetComponent<UIWidget>().alpha = 1f;
		Object.Destroy(this.GetComponent<TweenAlpha>());
	}

	private void OnAuthentication(bool isAuthenticated) {
		if(isAuthenticated) {
			TweenAlpha alpha = TweenAlpha.Begin(this.gameObject, 0.5f, 0f);
			alpha.from = 1f;
			alpha.SetOnFinished(new EventDelegate.Callback(this.ResetAfterTween));
		} else {
			this.ConnectState();
		}
	}

	/// <summary>
	/// Runs when the fade finishes; alpha goes back to 1 after deactivation so a later activation
	/// starts opaque.
	/// </summary>
	private void ResetAfterTween() {
		this.gameObject.SetActive(false);
		this.GetComponent<UIWidget>().alpha = 1f;
		Object.Destroy(this.GetComponent<TweenScale>());
	}

	private void ConnectingState() {
		this.label.text = Localization.Get("lbl_connecting");
	}

	private void ConnectState() {
		this.label.text = Localization.Get("lbl_facebook_login");
	}
}
