/*
 * Login popup: the login button runs the owning Popup's first-choice callback, and closing pops it
 * only when it is on top.
 */
using UnityEngine;

public class LoginFacebookPopup : MonoBehaviour
{
	public Popup popup;

	public void OnLoginEvent()
	{
		if (popup != null)
		{
			popup.onChoice1.Invoke();
		}
	}

	public void OnCloseEvent()
	{
		if (PopupStack.CurrentPopup == base.gameObject)
		{
			PopupStack.Instance.ClosePopup();
		}
	}

	private void OnEnable()
	{
		Messenger.AddListener("ClosePopupManual", OnCloseEvent);
	}

	private void OnDisable()
	{
		Messenger.RemoveListener("ClosePopupManual", OnCloseEvent);
	}
}
