/*
 * Displays a reward message and closes via SM_ClosePopup on its own GameObject, or on a
 * ClosePopupManual broadcast while it is the top popup.
 */
using UnityEngine;

public class EnergyRewardPopup : MonoBehaviour 
{
	public UILabel message;
	
	public void SetText(string text)
	{
		message.text = text;
	}
	
	public void Close()
	{
		SendMessage("SM_ClosePopup");
	}
	
	public void OnCloseEvent()
	{
		if(PopupStack.CurrentPopup == gameObject)
		{
			PopupStack.Instance.ClosePopup();
		}
	}
	
	void OnEnable()
	{
		Messenger.AddListener("ClosePopupManual", OnCloseEvent);
	}
	
	void OnDisable()
	{
		Messenger.RemoveListener("ClosePopupManual", OnCloseEvent);
	}
}
